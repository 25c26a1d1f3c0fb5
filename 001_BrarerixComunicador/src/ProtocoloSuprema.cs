using System;
using Brarerix.LogEventos;

namespace Brarerix.Comunicador
{
    /// <summary>
    /// Classe responsável por empacotar e desempacotar o protocolo de comunicação Suprema.
    /// </summary>
    internal class ProtocoloSuprema
    {
        #region Atributos

        private PacoteSuprema pacote;
        private Log log;

        #endregion

        #region Propriedades

        /// <summary>
        /// Obtém os dados do pacote.
        /// </summary>
        internal PacoteSuprema Pacote
        {
            get { return this.pacote; }
            set { this.pacote = value; }
        }

        /// <summary>
        /// Obtém ou atribui o log de eventos.
        /// </summary>
        public Log Log
        {
            get { return this.log; }
            set { this.log = value; }
        }

        #endregion

        #region Construtor

        /// <summary>
        /// Construtor da classe.
        /// </summary>
        public ProtocoloSuprema()
        {
            this.pacote = new PacoteSuprema();
        }

        #endregion

        #region Metodos Internos

        /// <summary>
        /// Desempacota os dados passados como parâmetro no objeto pacote da classe ProtocoloSuprema.
        /// </summary>
        /// <param name="dados">Os dados a serem desempacotados.</param>
        internal int Desempacotar(byte[] dados, bool dadosExtendidos)
        {
            int retorno = this.ValidarDados(dados,dadosExtendidos);
            if (retorno != RESULTADO.SUCESSO)
                return retorno;

            // Desempacota os dados
            if (dadosExtendidos == false)
            {
                this.pacote.Comando = dados[1];
                this.pacote.Parametro = dados[2] + (dados[3] << 8) + (dados[4] << 16) + (dados[5] << 24);
                this.pacote.Tamanho = dados[6] + (dados[7] << 8) + (dados[8] << 16) + (dados[9] << 24);
                this.pacote.Flag = dados[10];
                this.pacote.Dados = null;
            }
            else
            {
                this.pacote.Dados = new byte[dados.Length - 4];
                Array.Copy(dados, this.pacote.Dados, dados.Length - 4);
            }

            return RESULTADO.SUCESSO;
        }

        /// <summary>
        /// Empacota os dados.
        /// </summary>
        /// <returns>Os dados empacotados.</returns>
        internal byte[] Empacotar()
        {
            byte[] dados;
            if (this.pacote.Dados != null)
                dados = new byte[13 + this.pacote.Dados.Length + 4];
            else
                dados = new byte[13];

            dados[0] = 64; // 0x40
            dados[1] = this.pacote.Comando;
            dados[2] = (byte)(this.pacote.Parametro & 0xFF);
            dados[3] = (byte)((this.pacote.Parametro >> 8) & 0xFF);
            dados[4] = (byte)((this.pacote.Parametro >> 16) & 0xFF);
            dados[5] = (byte)((this.pacote.Parametro >> 24) & 0xFF);
            dados[6] = (byte)(this.pacote.Tamanho & 0xFF);
            dados[7] = (byte)((this.pacote.Tamanho >> 8) & 0xFF);
            dados[8] = (byte)((this.pacote.Tamanho >> 16) & 0xFF);
            dados[9] = (byte)((this.pacote.Tamanho >> 24) & 0xFF);
            dados[10] = this.pacote.Flag;
            int soma = 0;
            for (int x = 0; x < 11; x++)
                soma += dados[x];
            dados[11] = (byte)(soma % 256); // Código verificador
            dados[12] = 10; // 0x0A

            if (this.pacote.Dados != null)
            {
                soma = 0;
                for (int x = 0; x < this.pacote.Dados.Length; x++)
                {
                    dados[x + 13] = this.pacote.Dados[x];
                    soma += this.pacote.Dados[x];
                }
                dados[dados.Length - 4] = (byte)(soma & 0xFF);
                dados[dados.Length - 3] = (byte)((soma >> 8) & 0xFF);
                dados[dados.Length - 2] = (byte)((soma >> 16) & 0xFF);
                dados[dados.Length - 1] = (byte)((soma >> 24) & 0xFF);
            }

            return dados;
        }

        /// <summary>
        /// Valida o pacote em relação a tamanho e cheksum.
        /// </summary>
        /// <param name="dados">O pacote a ser validado.</param>
        /// <returns>0 em caso de Sucesso ou código de erro caso contrário.</returns>
        private int ValidarDados(byte[] dados, bool dadosExtendidos)
        {
            if (dadosExtendidos == false)
            {
                // Verifica o tamanho do pacote de dados recebidos
                if (dados.Length < 13) // pelo protocolo, o menor tamanho de um pacote é de 13 bytes (sem o campo dados)
                    return RESULTADO.PROTOCOLO_TAMDADOSINVALIDO;

                // Valida o checksum do cabeçalho do pacote recebido
                int soma = 0;
                for (int x = 0; x < 11; x++)
                    soma += dados[x];
                if ((byte)(soma % 256) != dados[11])
                    return RESULTADO.PROTOCOLO_CHECKSUMCABECALHOINVALIDO;

                // Verifica os delimitadores do pacote
                if (dados[0] != 64 || dados[12] != 10)
                    return RESULTADO.PROTOCOLO_TAMDADOSINVALIDO;
            }
            else
            {
                // Verifica o tamanho do pacote de dados recebidos
                if (dados.Length < 5) // pelo protocolo, o menor tamanho de um pacote é de 5 bytes
                    return RESULTADO.PROTOCOLO_TAMDADOSINVALIDO;

                // Valida o checksum dos dados do pacote recebido
                int checksumCabecalho = dados[dados.Length - 4];
                checksumCabecalho += (dados[dados.Length - 3] << 8);
                checksumCabecalho += (dados[dados.Length - 2] << 16);
                checksumCabecalho += (dados[dados.Length - 1] << 24);

                int soma = 0;
                for (int x = 0; x < dados.Length - 4; x++)
                    soma += dados[x];
                if (soma != checksumCabecalho)
                    return RESULTADO.PROTOCOLO_CHECKSUMINVALIDO;
            }

            return RESULTADO.SUCESSO;
        }

        #endregion

    }

}
