using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using Brarerix.Comunicador;
using EquipamentoStandIn;

namespace Comunicador.Tests
{
    /// <summary>
    /// Ambiente dos testes: Comunicador.ini ao lado da dll com a busca em 127.0.0.1 numa porta UDP própria desta execução,
    /// uma pasta temporária própria, e o stand-in do equipamento iniciado no mesmo processo em portas livres.
    /// Cada classe de testes o tem como fixture (IClassFixture), que o xunit cria antes dela e de seus Comunicadores.
    /// </summary>
    public class Ambiente
    {
        public static readonly string Pasta;
        public static readonly int PortaBusca;

        /// <summary>
        /// Pasta de log de Comunicador.ini ([LOG] Pasta), a mesma para todas as execuções, pois o arquivo é compartilhado
        /// (o comunicador a relê a cada uso).
        /// </summary>
        public static readonly string PastaLog = Path.Combine(Path.GetTempPath(), "comunicador-testes-log") + "/";

        static Ambiente()
        {
            Pasta = Path.Combine(Path.GetTempPath(), "comunicador-testes-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Pasta);
            Directory.CreateDirectory(PastaLog);
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                PortaBusca = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            string ini = Path.Combine(Path.GetDirectoryName(typeof(Brarerix.Comunicador.Comunicador).Assembly.Location), "Comunicador.ini");
            File.WriteAllText(ini, "[LOG]\nPasta=" + PastaLog + "\nTamMaximo=5\n[DEBUG]\nAtivo=0\n[REDE]\nEnderecoBusca=127.0.0.1\nPortaBusca=" + PortaBusca + "\n");
            if (PortaBuscaLida() != PortaBusca)
                throw new InvalidOperationException("Comunicador.ini alterado por outra execução.");
        }

        /// <summary>Cria a configuração do comunicador só agora (o Mono a cria ao compilar o método que a usa).</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int PortaBuscaLida()
        {
            return ComunicadorDefs.Config.PortaBusca;
        }

        /// <summary>Nova pasta vazia dentro da pasta dos testes.</summary>
        public static string NovaPasta()
        {
            string pasta = Path.Combine(Pasta, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            return pasta;
        }

        /// <summary>Inicia o stand-in do equipamento numa porta TCP livre e na porta UDP da busca.</summary>
        public static Catraca NovaCatraca(string numero = "0001", Action<Catraca> configurar = null)
        {
            Catraca catraca = new Catraca(numero, 0, PortaBusca);
            if (configurar != null)
                configurar(catraca);
            catraca.Iniciar();
            return catraca;
        }

        /// <summary>Cria e inicializa um Comunicador com o log na pasta dos testes.</summary>
        public static Brarerix.Comunicador.Comunicador NovoComunicador()
        {
            Brarerix.Comunicador.Comunicador comunicador = new Brarerix.Comunicador.Comunicador();
            string log = Path.Combine(Pasta, "ComunicadorTestes.log");
            comunicador.Inicializar(ref log);
            return comunicador;
        }

        /// <summary>Adiciona o equipamento do stand-in e conecta; devolve o código de Conectar.</summary>
        public static int Conectar(Brarerix.Comunicador.Comunicador comunicador, Catraca catraca, out Equipamento equipamento, string senha = "100001")
        {
            int indice;
            comunicador.ListaEquipamentos.AdicionarEquipamento(catraca.Numero, "127.0.0.1", (short)catraca.PortaTcp, out indice);
            equipamento = comunicador.ListaEquipamentos[indice];
            return equipamento.Conectar(senha);
        }

        /// <summary>Espera até a condição ser verdadeira ou o tempo acabar.</summary>
        public static bool Esperar(Func<bool> condicao, int tempoMs = 5000)
        {
            DateTime limite = DateTime.Now.AddMilliseconds(tempoMs);
            while (!condicao())
            {
                if (DateTime.Now > limite)
                    return false;
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
