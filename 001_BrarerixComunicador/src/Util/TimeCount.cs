using System.Diagnostics;

namespace Brarerix.Util
{
    /// <summary>
    /// Contador de tempo para esperas com timeout. Começa a contar ao ser criado.
    /// </summary>
    public class TimeCount
    {
        private Stopwatch cronometro = Stopwatch.StartNew();

        /// <summary>
        /// Reinicia a contagem.
        /// </summary>
        public void Inicializar()
        {
            cronometro.Restart();
        }

        /// <summary>
        /// Verifica se o tempo informado já passou desde o início da contagem.
        /// </summary>
        /// <param name="tempoMs">Tempo em milissegundos</param>
        /// <returns>Verdadeiro se o tempo passou</returns>
        public bool VerificarTimeOut(int tempoMs)
        {
            return cronometro.ElapsedMilliseconds >= tempoMs;
        }
    }
}
