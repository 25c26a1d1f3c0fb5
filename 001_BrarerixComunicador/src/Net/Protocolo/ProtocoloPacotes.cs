using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Brarerix.Net.Protocolo
{
    /// <summary>
    /// Delegate do evento de pacote de dados recebido (canal 0 catraca, 1 leitor biométrico).
    /// </summary>
    public delegate void PacoteRecebidoDelegate(short protocolo, byte[] dados);

    /// <summary>
    /// Delegate do evento de retorno (confirmação) recebido para um pacote enviado.
    /// </summary>
    public delegate void PacoteRetornoRecebidoDelegate(PacoteRetornos retorno);

    /// <summary>
    /// Delegate do evento de desconexão do protocolo.
    /// </summary>
    public delegate void DesconectaProtocoloDelegate();

    /// <summary>
    /// Protocolo de pacotes sobre TCP. Quadro: 0x02 | tipo | canal | tamanho (2 bytes) | dados | checksum | 0x03,
    /// tipo 0 dados e 1 retorno; checksum é o XOR de tipo até o último byte de dados.
    /// Cada quadro de dados recebido é respondido com um quadro de retorno no mesmo canal.
    /// </summary>
    public class ProtocoloPacotes
    {
        private const byte INICIO = 0x02;
        private const byte FIM = 0x03;
        private const byte TIPO_DADOS = 0x00;
        private const byte TIPO_RETORNO = 0x01;

        private TcpClient cliente;
        private NetworkStream stream;
        private Thread leituraThread;
        private object travaEnvio = new object();
        private int conectado;
        private Monitor monitor;

        /// <summary>
        /// Evento disparado para cada pacote de dados recebido.
        /// </summary>
        public event PacoteRecebidoDelegate OnRecebePacote;

        /// <summary>
        /// Evento disparado para cada quadro de retorno recebido.
        /// </summary>
        public event PacoteRetornoRecebidoDelegate OnRecebeRetorno;

        /// <summary>
        /// Evento disparado uma vez quando a conexão é fechada pelo equipamento ou falha.
        /// </summary>
        public event DesconectaProtocoloDelegate OnDesconecta;

        /// <summary>
        /// Monitor que grava os quadros enviados e recebidos, ou null.
        /// </summary>
        public Monitor Monitor
        {
            get { return monitor; }
            set { monitor = value; }
        }

        /// <summary>
        /// Conecta ao equipamento.
        /// </summary>
        /// <param name="ip">IP do equipamento</param>
        /// <param name="porta">Porta TCP</param>
        /// <param name="timeoutMs">Tempo máximo da conexão em milissegundos</param>
        public void Conectar(string ip, int porta, int timeoutMs)
        {
            Desconectar();

            TcpClient novoCliente = new TcpClient();
            IAsyncResult conexao = novoCliente.BeginConnect(ip, porta, null, null);
            if (!conexao.AsyncWaitHandle.WaitOne(timeoutMs))
            {
                novoCliente.Close();
                throw new TimeoutException(string.Format("Tempo esgotado na conexão com {0}:{1}.", ip, porta));
            }
            try
            {
                novoCliente.EndConnect(conexao);
            }
            catch
            {
                novoCliente.Close();
                throw;
            }

            novoCliente.NoDelay = true;
            cliente = novoCliente;
            stream = novoCliente.GetStream();
            conectado = 1;

            leituraThread = new Thread(Ler);
            leituraThread.IsBackground = true;
            leituraThread.Name = "ProtocoloPacotes " + ip + ":" + porta;
            leituraThread.Start(stream);
        }

        /// <summary>
        /// Fecha a conexão. Pode ser chamado mais de uma vez; não dispara OnDesconecta.
        /// </summary>
        public void Desconectar()
        {
            if (Interlocked.Exchange(ref conectado, 0) == 1 && cliente != null)
            {
                cliente.Close();
            }
        }

        /// <summary>
        /// Envia um pacote de dados, sem aguardar o retorno.
        /// </summary>
        /// <param name="tipoProtocolo">Canal (0 catraca, 1 leitor biométrico)</param>
        /// <param name="dados">Dados do pacote</param>
        public void EnviarPacote(short tipoProtocolo, byte[] dados)
        {
            EnviarQuadro(TIPO_DADOS, (byte)tipoProtocolo, dados);
        }

        private void EnviarQuadro(byte tipo, byte canal, byte[] dados)
        {
            byte[] quadro = new byte[dados.Length + 7];
            quadro[0] = INICIO;
            quadro[1] = tipo;
            quadro[2] = canal;
            quadro[3] = (byte)(dados.Length >> 8);
            quadro[4] = (byte)dados.Length;
            Array.Copy(dados, 0, quadro, 5, dados.Length);
            byte checksum = 0;
            for (int i = 1; i < dados.Length + 5; i++)
            {
                checksum ^= quadro[i];
            }
            quadro[dados.Length + 5] = checksum;
            quadro[dados.Length + 6] = FIM;

            lock (travaEnvio)
            {
                NetworkStream saida = stream;
                if (conectado == 0 || saida == null)
                    throw new IOException("O protocolo não está conectado.");

                saida.Write(quadro, 0, quadro.Length);
            }

            if (monitor != null)
                monitor.Registrar("ENVIO   ", quadro);
        }

        private static void LerBytes(NetworkStream entrada, byte[] destino)
        {
            int lidos = 0;
            while (lidos < destino.Length)
            {
                int n = entrada.Read(destino, lidos, destino.Length - lidos);
                if (n <= 0)
                    throw new EndOfStreamException();
                lidos += n;
            }
        }

        /// <summary>
        /// Dispara um evento sem deixar que uma exceção do tratador interrompa a leitura.
        /// </summary>
        private static void Disparar(ThreadStart evento)
        {
            try
            {
                evento();
            }
            catch (Exception)
            {
            }
        }

        private void Ler(object estado)
        {
            NetworkStream entrada = (NetworkStream)estado;
            byte[] inicio = new byte[1];
            byte[] cabecalho = new byte[4];
            byte[] final = new byte[2];

            try
            {
                while (true)
                {
                    LerBytes(entrada, inicio);
                    if (inicio[0] != INICIO)
                        continue;

                    LerBytes(entrada, cabecalho);
                    byte[] dados = new byte[(cabecalho[2] << 8) | cabecalho[3]];
                    LerBytes(entrada, dados);
                    LerBytes(entrada, final);

                    byte checksum = 0;
                    foreach (byte b in cabecalho)
                        checksum ^= b;
                    foreach (byte b in dados)
                        checksum ^= b;

                    if (monitor != null)
                    {
                        byte[] quadro = new byte[dados.Length + 7];
                        quadro[0] = INICIO;
                        Array.Copy(cabecalho, 0, quadro, 1, 4);
                        Array.Copy(dados, 0, quadro, 5, dados.Length);
                        Array.Copy(final, 0, quadro, dados.Length + 5, 2);
                        monitor.Registrar("RECEBIDO", quadro);
                    }

                    bool valido = checksum == final[0] && final[1] == FIM;

                    if (cabecalho[0] == TIPO_RETORNO)
                    {
                        if (valido && dados.Length > 0 && OnRecebeRetorno != null)
                            Disparar(delegate { OnRecebeRetorno((PacoteRetornos)dados[0]); });
                        continue;
                    }

                    EnviarQuadro(TIPO_RETORNO, cabecalho[1], new byte[] { valido ? (byte)PacoteRetornos.OK : (byte)PacoteRetornos.InvalidIO });

                    if (valido && dados.Length > 0 && OnRecebePacote != null)
                        Disparar(delegate { OnRecebePacote(cabecalho[1], dados); });
                }
            }
            catch (Exception)
            {
                // Conexão fechada pelo equipamento, falha de rede, ou fechada por Desconectar.
            }

            if (stream == entrada && Interlocked.Exchange(ref conectado, 0) == 1)
            {
                cliente.Close();
                if (OnDesconecta != null)
                    OnDesconecta();
            }
        }
    }
}
