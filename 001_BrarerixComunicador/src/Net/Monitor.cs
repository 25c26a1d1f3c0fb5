using System;
using System.IO;

namespace Brarerix.Net
{
    /// <summary>
    /// Monitor de pacotes: grava cada quadro enviado e recebido, em hexadecimal e com data e hora, no seu arquivo.
    /// </summary>
    public class Monitor
    {
        private string caminhoNomeLog;
        private object trava = new object();

        /// <summary>
        /// Evento disparado quando não é possível gravar no arquivo.
        /// </summary>
        public event Brarerix.ExcecaoDelegate OnExcecao;

        /// <summary>
        /// Caminho e nome do arquivo do monitor.
        /// </summary>
        public string CaminhoNomeLog
        {
            get { return caminhoNomeLog; }
            set { caminhoNomeLog = value; }
        }

        /// <summary>
        /// Grava um quadro no arquivo.
        /// </summary>
        /// <param name="direcao">ENVIO ou RECEBIDO</param>
        /// <param name="quadro">Bytes do quadro</param>
        internal void Registrar(string direcao, byte[] quadro)
        {
            if (string.IsNullOrEmpty(caminhoNomeLog))
                return;

            lock (trava)
            {
                try
                {
                    File.AppendAllText(caminhoNomeLog, string.Format("{0:dd/MM/yyyy HH:mm:ss.fff} {1} {2}{3}",
                        DateTime.Now, direcao, Brarerix.Util.Conversor.ByteArrayToHexStr(quadro), Environment.NewLine));
                }
                catch (Exception ex)
                {
                    if (OnExcecao != null)
                        OnExcecao(ex.GetType().FullName, ex.Message);
                }
            }
        }
    }
}
