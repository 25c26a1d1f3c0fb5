using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Brarerix.Comunicador;

namespace Brarerix.Net
{
    /// <summary>
    /// Dados de um módulo de rede encontrado na busca.
    /// </summary>
    public class TibboInfo
    {
        /// <summary>
        /// Número de série do módulo: PRV006 seguido de 10 dígitos (os 4 últimos são o número do equipamento).
        /// </summary>
        public string NumeroEquipamento;
        public string IP;
        public int Porta;
        /// <summary>
        /// "Aberta" quando um cliente TCP está conectado ao módulo, senão "Fechada".
        /// </summary>
        public string StatusConexao;
        public string StatusIP;
    }

    /// <summary>
    /// Delegate do evento de módulo localizado.
    /// </summary>
    public delegate void ModuloLocalizadoDelegate(TibboInfo modulo);

    /// <summary>
    /// Busca dos módulos de rede por UDP. A busca é enviada ao endereço de Comunicador.ini [REDE] EnderecoBusca.
    /// </summary>
    public class Tibbo
    {
        private const string COMANDO_BUSCA = "BUSCA";
        private const string COMANDO_CONECTADO = "CONECTADO";

        private int portaUdp;

        /// <summary>
        /// Evento disparado para cada módulo localizado.
        /// </summary>
        public event ModuloLocalizadoDelegate OnModuloLocalizado;

        /// <summary>
        /// Construtor da classe.
        /// </summary>
        /// <param name="portaUdp">Porta UDP dos módulos (Comunicador.ini [REDE] PortaBusca, quando informada, a substitui)</param>
        public Tibbo(int portaUdp)
        {
            this.portaUdp = ComunicadorDefs.Config.PortaBusca > 0 ? ComunicadorDefs.Config.PortaBusca : portaUdp;
        }

        /// <summary>
        /// Busca os módulos da rede durante o tempo informado.
        /// </summary>
        /// <param name="tempoBusca">Tempo da busca em milissegundos</param>
        /// <param name="prefixos">Prefixos aceitos do número de série</param>
        public void ListarModulos(int tempoBusca, string[] prefixos)
        {
            ListarModulos(tempoBusca, prefixos, null);
        }

        /// <summary>
        /// Busca os módulos da rede durante o tempo informado, só os do número de série informado.
        /// </summary>
        /// <param name="tempoBusca">Tempo da busca em milissegundos</param>
        /// <param name="prefixos">Prefixos aceitos do número de série</param>
        /// <param name="numeroSerie">Número de série procurado</param>
        public void ListarModulos(int tempoBusca, string[] prefixos, string numeroSerie)
        {
            List<string> respostas = new List<string>();

            foreach (TibboInfo modulo in Buscar(ComunicadorDefs.Config.EnderecoBusca, tempoBusca, false))
            {
                string chave = modulo.NumeroEquipamento + ";" + modulo.IP + ";" + modulo.Porta;
                if (respostas.Contains(chave))
                    continue;
                respostas.Add(chave);

                if (numeroSerie != null && !string.Equals(modulo.NumeroEquipamento, numeroSerie, StringComparison.OrdinalIgnoreCase))
                    continue;

                bool prefixoValido = false;
                foreach (string prefixo in prefixos)
                {
                    if (modulo.NumeroEquipamento.StartsWith(prefixo, StringComparison.OrdinalIgnoreCase))
                        prefixoValido = true;
                }

                if (prefixoValido && OnModuloLocalizado != null)
                    OnModuloLocalizado(modulo);
            }
        }

        /// <summary>
        /// Busca o módulo de um IP.
        /// </summary>
        /// <param name="ip">IP do módulo</param>
        /// <param name="timeout">Tempo máximo de espera em milissegundos</param>
        /// <param name="info">Dados do módulo, ou null</param>
        /// <returns>Sucess, ou NoData quando nenhum módulo responder</returns>
        public StatusIOPortaTibbo BuscaModulo(string ip, int timeout, out TibboInfo info)
        {
            info = null;
            List<TibboInfo> modulos = Buscar(ip, timeout, true);
            if (modulos.Count == 0)
                return StatusIOPortaTibbo.NoData;

            info = modulos[0];
            return StatusIOPortaTibbo.Sucess;
        }

        /// <summary>
        /// Obtém o IP do cliente TCP conectado ao módulo.
        /// </summary>
        /// <param name="ip">IP do módulo</param>
        /// <param name="timeout">Tempo máximo de espera em milissegundos</param>
        /// <returns>O IP do cliente conectado, ou vazio</returns>
        public string ObterIPModuloConectado(string ip, int timeout)
        {
            List<byte[]> respostas = Receber(ip, COMANDO_CONECTADO, timeout, true);
            return respostas.Count == 0 ? "" : Encoding.ASCII.GetString(respostas[0]).Trim();
        }

        /// <summary>
        /// Envia o comando por UDP e recebe as respostas até o tempo acabar (ou até a primeira).
        /// </summary>
        private List<byte[]> Receber(string endereco, string comando, int tempo, bool primeira)
        {
            List<byte[]> respostas = new List<byte[]>();

            using (UdpClient udp = new UdpClient(0))
            {
                udp.EnableBroadcast = true;
                byte[] dados = Encoding.ASCII.GetBytes(comando);
                udp.Send(dados, dados.Length, new IPEndPoint(IPAddress.Parse(endereco), portaUdp));

                DateTime limite = DateTime.Now.AddMilliseconds(tempo);
                while (DateTime.Now < limite && !(primeira && respostas.Count > 0))
                {
                    udp.Client.ReceiveTimeout = Math.Max(1, (int)(limite - DateTime.Now).TotalMilliseconds);
                    try
                    {
                        IPEndPoint origem = new IPEndPoint(IPAddress.Any, 0);
                        respostas.Add(udp.Receive(ref origem));
                    }
                    catch (SocketException)
                    {
                    }
                }
            }
            return respostas;
        }

        /// <summary>
        /// Busca os módulos: cada resposta é "serie;ip;porta;statusConexao;statusIP".
        /// </summary>
        private List<TibboInfo> Buscar(string endereco, int tempo, bool primeiro)
        {
            List<TibboInfo> modulos = new List<TibboInfo>();

            foreach (byte[] resposta in Receber(endereco, COMANDO_BUSCA, tempo, primeiro))
            {
                string[] campos = Encoding.ASCII.GetString(resposta).Trim().Split(';');
                int porta;
                if (campos.Length < 5 || campos[0].Length != 16 || !int.TryParse(campos[2], out porta))
                    continue;

                TibboInfo modulo = new TibboInfo();
                modulo.NumeroEquipamento = campos[0];
                modulo.IP = campos[1];
                modulo.Porta = porta;
                modulo.StatusConexao = campos[3];
                modulo.StatusIP = campos[4];
                modulos.Add(modulo);
            }
            return modulos;
        }
    }
}
