using System;
using System.IO;

namespace Brarerix.LogEventos
{
    /// <summary>
    /// Log de eventos do comunicador: linhas com data e hora num arquivo de tamanho limitado.
    /// Ao atingir o tamanho máximo o arquivo é renomeado para .old e um novo é iniciado.
    /// </summary>
    public class Log
    {
        private string caminhoNomeLog;
        private long tamanhoMaximo;
        private bool debugAtivo;
        private object trava = new object();

        /// <summary>
        /// Evento disparado a cada exceção registrada (classe da exceção e mensagem).
        /// </summary>
        public event Brarerix.ExcecaoDelegate OnExcecao;

        /// <summary>
        /// Configura o arquivo de log.
        /// </summary>
        /// <param name="caminhoNomeLog">Caminho e nome do arquivo</param>
        /// <param name="tamMaximoMB">Tamanho máximo do arquivo em MB</param>
        /// <param name="debugAtivo">Registra a pilha das exceções</param>
        public void ConfigurarLog(string caminhoNomeLog, int tamMaximoMB, bool debugAtivo)
        {
            string pasta = Path.GetDirectoryName(Path.GetFullPath(caminhoNomeLog));
            if (!Directory.Exists(pasta))
                Directory.CreateDirectory(pasta);

            lock (trava)
            {
                this.caminhoNomeLog = caminhoNomeLog;
                this.tamanhoMaximo = (tamMaximoMB > 0 ? tamMaximoMB : 5) * 1024L * 1024L;
                this.debugAtivo = debugAtivo;
            }
            using (File.AppendText(caminhoNomeLog)) { }
        }

        private void Adicionar(string tipo, string mensagem)
        {
            lock (trava)
            {
                if (caminhoNomeLog == null)
                    return;

                try
                {
                    FileInfo arquivo = new FileInfo(caminhoNomeLog);
                    if (arquivo.Exists && arquivo.Length >= tamanhoMaximo)
                    {
                        string antigo = caminhoNomeLog + ".old";
                        if (File.Exists(antigo))
                            File.Delete(antigo);
                        File.Move(caminhoNomeLog, antigo);
                    }

                    File.AppendAllText(caminhoNomeLog,
                        string.Format("{0:dd/MM/yyyy HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, tipo, mensagem, Environment.NewLine));
                }
                catch (IOException)
                {
                }
            }
        }

        public void AdicionarInformacao(string mensagem)
        {
            Adicionar("INFO", mensagem);
        }

        public void AdicionarAlerta(string mensagem)
        {
            Adicionar("ALERTA", mensagem);
        }

        public void AdicionarErro(string mensagem)
        {
            Adicionar("ERRO", mensagem);
        }

        /// <summary>
        /// Registra uma exceção e dispara OnExcecao.
        /// </summary>
        /// <param name="mensagem">Mensagem do erro</param>
        /// <param name="excecao">Exceção ocorrida</param>
        public void AdicionarExcecao(string mensagem, Exception excecao)
        {
            Adicionar("EXCECAO", string.Format("{0} {1}: {2}{3}", mensagem, excecao.GetType().FullName, excecao.Message,
                debugAtivo ? Environment.NewLine + excecao.StackTrace : ""));

            if (OnExcecao != null)
                OnExcecao(excecao.GetType().FullName, mensagem + " " + excecao.Message);
        }
    }
}
