/*
 * Checks comunicador setup and the equipment list it owns. One test covers where Inicializar
 * writes its log and the code a second call returns. The other covers the rule that devices are
 * added only after initialization, and the result codes and indexes returned when adding, finding
 * and removing devices.
 */
using System.IO;
using Brarerix.Comunicador;
using Xunit;

namespace Comunicador.Tests
{
    public class InicializacaoTests : IClassFixture<Ambiente>
    {
        [Fact]
        public void InicializarEscreveOLogNaPastaDoIniERepetidoResponde4()
        {
            Brarerix.Comunicador.Comunicador comunicador = new Brarerix.Comunicador.Comunicador();
            string log = "";
            // An empty log path is replaced by the default log file in Ambiente.PastaLog, and the
            // chosen path is passed back through ref.
            Assert.Equal(0, comunicador.Inicializar(ref log));
            Assert.Equal(Ambiente.PastaLog + "ComunicadorDalrorel.log", log);
            Assert.Contains("Comunicador iniciado com sucesso!", File.ReadAllText(log));
            // A second Inicializar on the same instance returns 4 instead of starting again.
            Assert.Equal(4, comunicador.Inicializar(ref log));
        }

        [Fact]
        public void ListaDeEquipamentos()
        {
            Brarerix.Comunicador.Comunicador comunicador = new Brarerix.Comunicador.Comunicador();
            ListaEquipamentos lista = comunicador.ListaEquipamentos;
            int indice;
            // Before Inicializar the list refuses additions with Nao_Permitido.
            Assert.Equal((int)ResultadoOperacao.Nao_Permitido, lista.AdicionarEquipamento("0001", "127.0.0.1", 5151, out indice));

            string log = Path.Combine(Ambiente.Pasta, "lista.log");
            comunicador.Inicializar(ref log);
            Assert.Equal(0, lista.AdicionarEquipamento("0001", "127.0.0.1", 5151, out indice));
            Assert.Equal(0, lista.AdicionarEquipamento("0002", out indice));
            Assert.Equal(0, lista.AdicionarEquipamento("0003", "127.0.0.1", 5153, out indice));
            // Indexes follow insertion order, so the third device added gets index 2.
            Assert.Equal(2, indice);
            Assert.Equal((int)ResultadoOperacao.Nr_Equipamento_Invalido, lista.AdicionarEquipamento("003", "127.0.0.1", 5151, out indice));
            Assert.Equal((int)ResultadoOperacao.IP_Invalido, lista.AdicionarEquipamento("0004", "999.1.1.1", 5151, out indice));
            // A duplicate number is rejected even with a different port, and the out index is set
            // to -1.
            Assert.Equal((int)ResultadoOperacao.Equipamento_Ja_Existe, lista.AdicionarEquipamento("0002", "127.0.0.1", 5151, out indice));
            Assert.Equal(-1, indice);
            Assert.Equal(3, lista.QuantidadeEquipamentos);
            // Device 0002 was added without a port and reads back 5151.
            Assert.Equal(5151, lista[lista.IndiceEquipamento("0002")].Porta);

            Assert.Equal(0, lista.RemoverEquipamento(lista.IndiceEquipamento("0001")));
            Assert.Equal(2, lista.QuantidadeEquipamentos);
            Assert.Equal(-1, lista.IndiceEquipamento("0001"));
            // Removing 0001 shifts later entries, so 0003 is found again through IndiceEquipamento
            // instead of its old index.
            Assert.Equal("0003", lista[lista.IndiceEquipamento("0003")].NumeroEquipamento);
            Assert.Equal((int)ResultadoOperacao.Equipamento_Nao_Existe, lista.RemoverEquipamento(7));
        }
    }
}
