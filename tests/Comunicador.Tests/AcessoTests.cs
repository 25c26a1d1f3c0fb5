using System.Collections.Generic;
using System.Threading;
using Brarerix.Comunicador;
using Brarerix.Net;
using EquipamentoStandIn;
using Xunit;

namespace Comunicador.Tests
{
    public class AcessoTests : IClassFixture<Ambiente>
    {
        [Fact]
        public void SolicitacaoRespostaEStatus()
        {
            using (Catraca catraca = Ambiente.NovaCatraca())
            {
                Brarerix.Comunicador.Comunicador comunicador = Ambiente.NovoComunicador();
                List<string> eventos = new List<string>();
                comunicador.OnSolicitarAcesso += delegate(string numero, int indice, string cracha, int periferico, int operacao, string dataHora, string mestre, ref byte[] template)
                {
                    lock (eventos) eventos.Add(string.Join("|", numero, indice, cracha, periferico, operacao, dataHora.Length, mestre));
                    comunicador.ListaEquipamentos[indice].ResponderSolicitacaoAcesso(1, 0, "Bem-vindo", "Entrada", 5);
                };
                comunicador.OnStatusAcesso += (numero, indice, status) => { lock (eventos) eventos.Add("status " + status); };
                int outrosAssinantes = 0;
                comunicador.OnSolicitarAcesso += delegate(string numero, int indice, string cracha, int periferico, int operacao, string dataHora, string mestre, ref byte[] template) { Interlocked.Increment(ref outrosAssinantes); };
                comunicador.OnStatusAcesso += (numero, indice, status) => Interlocked.Increment(ref outrosAssinantes);
                Equipamento equipamento;
                Assert.Equal(0, Ambiente.Conectar(comunicador, catraca, out equipamento, "100001s"));

                Assert.Null(catraca.Executar("cracha 1234 3 2 12345678901"));
                Assert.True(Ambiente.Esperar(() => catraca.Executar("passa") == null));
                Assert.True(Ambiente.Esperar(() => eventos.Count == 2));
                Assert.Equal("0001|0|0000000000001234|3|2|17|0000012345678901", eventos[0]);
                Assert.Equal("status 1", eventos[1]);
                Assert.True(Ambiente.Esperar(() => outrosAssinantes == 2));

                int dia, mes, ano, hora, minuto, segundo;
                Assert.Equal(0, equipamento.ObterDataHora(out dia, out mes, out ano, out hora, out minuto, out segundo));
            }
        }

        [Fact]
        public void LiberarAcessoEStatusEArgumentosInvalidos()
        {
            using (Catraca catraca = Ambiente.NovaCatraca())
            {
                Brarerix.Comunicador.Comunicador comunicador = Ambiente.NovoComunicador();
                int status = -1;
                comunicador.OnStatusAcesso += (numero, indice, s) => status = s;
                Equipamento equipamento;
                Assert.Equal(0, Ambiente.Conectar(comunicador, catraca, out equipamento));

                Assert.Equal((int)StatusIOPortaTibbo.Failure, equipamento.LiberarAcesso(4, "", "", 5));
                Assert.Equal((int)StatusIOPortaTibbo.Failure, equipamento.LiberarAcesso(1, "", "", 100));
                Assert.Equal((int)StatusIOPortaTibbo.Failure, equipamento.ResponderSolicitacaoAcesso(1, 2, "", "", 5));
                Assert.Equal((int)StatusIOPortaTibbo.Failure, equipamento.ResponderSolicitacaoAcesso(1, 0, "texto com mais de 16", "", 5));

                Assert.Equal(0, equipamento.LiberarAcesso(2, "Saída", "liberada", 5));
                Assert.True(Ambiente.Esperar(() => catraca.Executar("passa") == null));
                Assert.True(Ambiente.Esperar(() => status == 1));

                int dia, mes, ano, hora, minuto, segundo;
                Assert.Equal(0, equipamento.ObterDataHora(out dia, out mes, out ano, out hora, out minuto, out segundo));
            }
        }
    }
}
