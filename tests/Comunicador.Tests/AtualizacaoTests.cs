using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Brarerix.Comunicador;
using Brarerix.Net;
using EquipamentoStandIn;
using Xunit;

namespace Comunicador.Tests
{
    public class AtualizacaoTests : IClassFixture<Ambiente>
    {
        private static string Usuario(string cracha, string nome, string bio, string responsavel, int tipo)
        {
            return string.Format("{0};{1,-16};{2};{3};{4}", cracha, nome, bio, responsavel, tipo);
        }

        private static string Arquivos(string configuracao, params string[] usuarios)
        {
            string pasta = Ambiente.NovaPasta();
            if (configuracao != null)
                File.WriteAllText(Path.Combine(pasta, "Configuracao.ini"), configuracao);
            File.WriteAllLines(Path.Combine(pasta, "Usuarios.prv"), usuarios);
            return pasta;
        }

        private static byte[] Pagina(string configuracao, byte[] criptografia = null)
        {
            string pasta = Arquivos(configuracao);
            if (criptografia != null)
                File.WriteAllBytes(Path.Combine(pasta, "Cliente.cfg"), criptografia);
            Configuracoes configuracoes = new Configuracoes();
            configuracoes.SetcomunicadorObjetos(new ComunicadorObjetos(new Brarerix.Comunicador.Comunicador()));
            Paginas paginas = new Paginas();
            int retorno = configuracoes.AtualizarArquivo(pasta, "Configuracao.ini", paginas);
            return retorno == 0 ? paginas[0].DadosPagina : null;
        }

        /// <summary>Arquivo de criptografia: o marcador '0', 24 bytes e os caracteres dados, com XOR 0x69.</summary>
        private static byte[] Criptografia(string digitos)
        {
            byte[] arquivo = new byte[25 + digitos.Length];
            arquivo[0] = (byte)'0';
            for (int i = 0; i < digitos.Length; i++)
                arquivo[25 + i] = (byte)(digitos[i] ^ 0x69);
            return arquivo;
        }

        [Fact]
        public void AtualizarGravaConfiguracaoEUsuariosEANovaSenhaValeNoLogin()
        {
            using (Catraca catraca = Ambiente.NovaCatraca())
            {
                Brarerix.Comunicador.Comunicador comunicador = Ambiente.NovoComunicador();
                Equipamento equipamento;
                Assert.Equal(0, Ambiente.Conectar(comunicador, catraca, out equipamento));
                string pasta = Arquivos("[ParametrosGerais]\nSenhaEquipamento=123456\nSentidoEntrada=HORARIO\n",
                    Usuario("0000000000002222", "Bruno Lima", "NAO", "SIM", 2), Usuario("0000000000001111", "Ana Souza", "SIM", "NAO", 1));
                Assert.Equal(0, equipamento.AtualizarEquipamento(pasta, false));

                Assert.Equal(new byte[] { 0x12, 0x34, 0x56, 0x00 }, new ArraySegment<byte>(catraca.Memoria.LerPagina(0), 4, 4));
                Assert.Equal(2, catraca.Memoria.Usuarios);
                Assert.Equal("Ana Souza", System.Text.Encoding.ASCII.GetString(catraca.Memoria.LerUsuario(0), 8, 16).TrimEnd('\0'));

                Assert.Equal(0, equipamento.Desconectar());
                Assert.True(Ambiente.Esperar(() => !catraca.Conectado));
                Assert.Equal((int)StatusIOPortaTibbo.PasswordEquipamento, equipamento.Conectar("100001"));
                Assert.True(Ambiente.Esperar(() => !catraca.Conectado));
                Assert.Equal(0, equipamento.Conectar("123456"));
            }
        }

        [Fact]
        public void AtualizarRecusaArquivosInvalidosEMemoriaCheia()
        {
            using (Catraca catraca = Ambiente.NovaCatraca("0001", c => c.CapacidadeUsuarios = 5))
            {
                Equipamento equipamento;
                Assert.Equal(0, Ambiente.Conectar(Ambiente.NovoComunicador(), catraca, out equipamento));
                string repetido = Usuario("0000000000001111", "Ana", "SIM", "NAO", 1);
                Assert.Equal(101, equipamento.AtualizarEquipamento(Arquivos("", repetido, Usuario("0000000000002222", "Bruno", "SIM", "NAO", 1), repetido), false));
                Assert.Equal(0, catraca.Memoria.Usuarios);
                Assert.Equal(101, equipamento.AtualizarEquipamento(Arquivos("[ParametrosGerais]\nTimeOutRespostaSoftware=04\n", repetido), false));
                Assert.Equal(new byte[] { 0x10, 0x00, 0x01 }, new ArraySegment<byte>(catraca.Memoria.LerPagina(0), 4, 3));

                string[] seis = new string[6];
                for (int i = 0; i < 6; i++)
                    seis[i] = Usuario("000000000000100" + i, "Pessoa", "SIM", "NAO", 1);
                Assert.Equal(102, equipamento.AtualizarEquipamento(Arquivos("", seis), false));
            }
        }

        [Fact]
        public void ParametrosDaConfiguracaoNaPagina()
        {
            byte[] padrao = Pagina(null);
            Assert.Equal(264, padrao.Length);
            Assert.Equal(new byte[] { 0x01, Conversor(DateTime.Now.Day), Conversor(DateTime.Now.Month), Conversor(DateTime.Now.Year % 100), 0x10, 0x00, 0x01 }, new ArraySegment<byte>(padrao, 0, 7));
            Assert.Equal(new byte[] { 0x01, 0x01, 0x00, 0x00, 0x02, 0x05, 0x00, 0x05, 0x10, 0x00, 0x00, 0x00 }, new ArraySegment<byte>(padrao, 0x0C, 12));
            Assert.Equal(new byte[] { 0xD0, 0xD1, 0xD2 }, new ArraySegment<byte>(padrao, 0x19, 3));
            Assert.Equal(new byte[] { 0x01, 0x03, 0x01, 0x00, 0x06, 0x02, 0x00 }, new ArraySegment<byte>(padrao, 0x39, 7));

            byte[] pagina = Pagina("[ParametrosGerais]\nDataGravacaoConfiguracao=05/06/24\nSenhaEquipamento=654321\nSentidoEntrada=horario\n" +
                "[Cracha]\nNumeroDigitosCracha=12\nDigitoVerificador=MODULO11\nMascaraCracha=D01D02D03D04D05D06D07D08D09D10D11D12f01f02F09000\n" +
                "[HorarioVerao]\nInicioVerao=15/10\nFimVerao=20/02\n[Perifericos]\nLeitor2=ENTRADA\n");
            Assert.Equal(new byte[] { 0x05, 0x06, 0x24, 0x65, 0x43, 0x21 }, new ArraySegment<byte>(pagina, 1, 6));
            Assert.Equal(0x00, pagina[0x0C]);
            Assert.Equal(new byte[] { 0x12, 0x00, 0x00, 0x03 }, new ArraySegment<byte>(pagina, 0x14, 4));
            Assert.Equal(new byte[] { 0xDB, 0xF1, 0xF2, 0xF9, 0xCF }, new ArraySegment<byte>(pagina, 0x24, 5));
            Assert.Equal(new byte[] { 0x15, 0x10, 0x20, 0x02, 0x01, 0x02 }, new ArraySegment<byte>(pagina, 0x35, 6));

            Assert.Null(Pagina("[ParametrosGerais]\nTimeOutRespostaSoftware=100\n"));
            Assert.Null(Pagina("[ParametrosGerais]\nSentidoEntrada=DIREITA\n"));
            Assert.Null(Pagina("[HorarioVerao]\nInicioVerao=32/10\n"));
            Assert.Null(Pagina("[Cracha]\nNumeroDigitosCracha=11\n"));
            Assert.Null(Pagina("[Cracha]\nTipoLeitor=PROXIMIDADE\nDigitoVerificador=MODULO10\n"));
            Assert.Null(Pagina("[Cracha]\nMascaraCracha=D17D02D03D04D05D06D07D08D09D10D11D12D13D14D15D16\n"));
            Assert.Null(Pagina("[Cracha]\nMascaraCracha=F10D02D03D04D05D06D07D08D09D10D11D12D13D14D15D16\n"));

            byte[] vetor = Pagina("[Cracha]\nTipoCodigoCracha=25C\n", Criptografia("001122334455667788991A2B"));
            Assert.Equal(new byte[] { 0, 11, 22, 33, 44, 55, 66, 77, 88, 99, 0x1A, 0x2B }, new ArraySegment<byte>(vetor, 0x29, 12));
            Assert.Null(Pagina("[Cracha]\nTipoCodigoCracha=25C\n", Criptografia("00112233445566778899ZZ2B")));
        }

        private static byte Conversor(int valor)
        {
            return Brarerix.Util.Conversor.InttoBcd(valor, 1)[0];
        }

        [Fact]
        public void ConfiguracaoEUsuariosLidosDeNovoPelaMesmaInstancia()
        {
            ComunicadorObjetos objetos = new ComunicadorObjetos(new Brarerix.Comunicador.Comunicador());
            Configuracoes configuracoes = new Configuracoes();
            configuracoes.SetcomunicadorObjetos(objetos);
            Usuarios usuarios = new Usuarios();
            usuarios.SetcomunicadorObjetos(objetos);
            string pasta = Arquivos("[Cracha]\nMascaraCracha=F01D02D03D04D05D06D07D08D09D10D11D12D13D14D15D16\n", Usuario("0000000000001111", "Ana", "SIM", "NAO", 1));
            for (int i = 0; i < 2; i++)
            {
                Paginas paginas = new Paginas();
                Assert.Equal(0, configuracoes.AtualizarArquivo(pasta, "Configuracao.ini", paginas));
                Assert.Equal(new byte[] { 0xF1, 0xD1 }, new ArraySegment<byte>(paginas[0].DadosPagina, 0x19, 2));
                Assert.Equal(0, usuarios.AtualizarArquivo(pasta, "Usuarios.prv", paginas));
                Assert.Equal(26, paginas[0].DadosPagina.Length);
            }
        }

        [Fact]
        public void EspelhoFormatarEEspelhoAutomatico()
        {
            using (Catraca catraca = Ambiente.NovaCatraca("0937"))
            {
                Brarerix.Comunicador.Comunicador comunicador = Ambiente.NovoComunicador();
                Equipamento equipamento;
                Assert.Equal(0, Ambiente.Conectar(comunicador, catraca, out equipamento));
                Assert.Equal(0, equipamento.AtualizarEquipamento(Arquivos("[ParametrosGerais]\nSenhaEquipamento=123456\n", Usuario("0000000000001111", "Ana", "SIM", "NAO", 1)), false));

                string pasta = Ambiente.NovaPasta();
                Assert.Equal(0, equipamento.GerarEspelhoMT(pasta, false));
                byte[] espelho = File.ReadAllBytes(Path.Combine(pasta, "0937.MT"));
                Assert.Equal(4096 * 264, espelho.Length);
                Assert.Equal(catraca.Memoria.LerPagina(0), new ArraySegment<byte>(espelho, 0, 264));
                Assert.Equal(catraca.Memoria.LerPagina(1), new ArraySegment<byte>(espelho, 264, 264));

                bool formatado = false;
                Thread resposta = new Thread(() =>
                {
                    while (!formatado)
                    {
                        try
                        {
                            foreach (Form caixa in Application.OpenForms)
                                if (caixa.GetType().Name.Contains("MessageBox") && caixa.IsHandleCreated && caixa.Visible)
                                    caixa.BeginInvoke((MethodInvoker)(() => caixa.DialogResult = DialogResult.Yes));
                        }
                        catch (Exception)
                        {
                        }
                        Thread.Sleep(200);
                    }
                });
                resposta.IsBackground = true;
                resposta.Start();
                int formatar = equipamento.FormatarEquipamento();
                formatado = true;
                Assert.Equal(0, formatar);
                Assert.Equal(new byte[] { 0x10, 0x00, 0x01 }, new ArraySegment<byte>(catraca.Memoria.LerPagina(0), 4, 3));
                Assert.Equal(0, catraca.Memoria.Usuarios);
                Assert.Equal(0, equipamento.Desconectar());

                ComunicadorDefs.Config.EquipamentoEspelho = "0937;";
                Assert.True(Ambiente.Esperar(() => !catraca.Conectado));
                File.Delete(Path.Combine(Ambiente.PastaLog, "0937.MT"));
                Assert.Equal(0, equipamento.Conectar("100001"));
                Assert.True(Ambiente.Esperar(() => File.Exists(Path.Combine(Ambiente.PastaLog, "0937.MT")) && new FileInfo(Path.Combine(Ambiente.PastaLog, "0937.MT")).Length == 4096 * 264, 60000));
                Assert.Equal("", ComunicadorDefs.Config.EquipamentoEspelho);
            }
        }

        private static int LerUsuarios(Paginas paginas, params string[] linhas)
        {
            Usuarios usuarios = new Usuarios();
            usuarios.SetcomunicadorObjetos(new ComunicadorObjetos(new Brarerix.Comunicador.Comunicador()));
            return usuarios.AtualizarArquivo(Arquivos(null, linhas), "Usuarios.prv", paginas);
        }

        [Fact]
        public void RegrasDoArquivoDeUsuarios()
        {
            Paginas paginas = new Paginas();
            string[] linhas = new string[11];
            for (int i = 0; i < 11; i++)
                linhas[i] = Usuario((9000 - i).ToString().PadLeft(16, '0'), "Pessoa " + i, i == 0 ? "NAO" : "SIM", i == 0 ? "SIM" : "NAO", i % 8);
            Assert.Equal(0, LerUsuarios(paginas, linhas));
            Assert.Equal(10, paginas.ComandoDados);
            Assert.Equal(2, paginas.QuantidadePaginas);
            Assert.Equal(260, paginas[0].DadosPagina.Length);
            Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 0, 0x89, 0x90, (byte)'P' }, new ArraySegment<byte>(paginas[0].DadosPagina, 0, 9));
            byte[] ultimo = paginas[1].DadosPagina;
            Assert.Equal(new byte[] { 0x90, 0x00, 0x00, 0x03 }, new[] { ultimo[6], ultimo[7], ultimo[24], ultimo[25] });

            Assert.Equal(101, LerUsuarios(paginas, "0000000000001111;Ana;SIM;NAO;1"));
            Assert.Equal(101, LerUsuarios(paginas, Usuario("000000000000111A", "Ana", "SIM", "NAO", 1)));
            Assert.Equal(101, LerUsuarios(paginas, Usuario("0000000000001111", "Ana", "TAL", "NAO", 1)));
            Assert.Equal(101, LerUsuarios(paginas, Usuario("0000000000001111", "Ana", "SIM", "NAO", 8)));
        }
    }
}
