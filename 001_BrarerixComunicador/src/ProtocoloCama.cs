/*
 * Converts between raw byte arrays and the one shared pacote. Desempacotar checks a reply and
 * copies its data bytes into pacote.Dados, while Empacotar writes pacote.Comando and then
 * pacote.Dados into a buffer of pacote.Tamanho bytes.
 */
using Brarerix.LogEventos;
using System;

namespace Brarerix.Comunicador
{
    class ProtocoloCama
    {
        #region Atributos
        private PacoteCama pacote;
        private Log log;
        #endregion

        #region Propriedades
        internal PacoteCama Pacote { get => pacote; set => pacote = value; }
        public Log Log { get => log; set => log = value; }
        #endregion

        #region Construtores
        public ProtocoloCama()
        {
            pacote = new PacoteCama();
        }
        #endregion

        #region Metodos

        /// <summary>
        /// Byte 1 holds the status: zero gives 129, and fewer than two bytes gives 131.
        /// </summary>
        int ValidarDados(byte[] dados)
        {
            if (dados == null || dados.Length < 2)
                return 131; //Quantidade de dados inválida
            if (dados[1] == 0)
                return 129; //Status de erro             
            return 0;
        }

        internal int Desempacotar(byte[] dados)
        {
            if (ValidarDados(dados) != 0)
                return ValidarDados(dados);

            // For example, a 5-byte reply yields 3 data bytes taken from index 2. A 2-byte reply
            // leaves the earlier pacote.Dados in place.
            if (dados.Length > 2)  //quando enviado somente o comado + status no pacote, logo ele não possui dados no pacote
            {
                pacote.Dados = new byte[dados.Length - 2];
                Array.Copy(dados, 2, pacote.Dados, 0, pacote.Dados.Length);
            }

            return 0;
        }

        internal byte[] Empacotar()
        {

            byte[] pacoteEnviado = new byte[pacote.Tamanho];
            pacoteEnviado[0] = pacote.Comando;

            // Data starts at index 1, so Tamanho must be at least Dados.Length + 1 or Array.Copy
            // throws.
            if (pacote.Tamanho > 1)
                Array.Copy(pacote.Dados, 0, pacoteEnviado, 1, pacote.Dados.Length);

            return pacoteEnviado;
        }
        #endregion
    }
}
