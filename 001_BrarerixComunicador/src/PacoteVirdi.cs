namespace Brarerix.Comunicador
{
    /// <summary>
    /// Representa o pacote de dados utilizado no protocolo virdi.
    /// </summary>
    internal class PacoteVirdi
    {
        #region Atributos

        byte comando;
        int wparametro;
        int param1;
        int param2;
        int exDatalen;
        int erroCode;
        byte checkSum;
        byte exCheckSum;
        byte[] dados;

        #endregion

        #region Propriedades

        /// <summary>
        /// Obtém ou atribui o comando.
        /// </summary>
        internal byte Comando
        {
            get { return this.comando; }
            set { this.comando = value; }
        }

        /// <summary>
        /// Obtém ou atribui o parâmetro.
        /// </summary>
        internal int Wparametro
        {
            get { return this.wparametro; }
            set { this.wparametro = value; }
        }

        /// <summary>
        /// Obtém ou atribui o primeiro parâmetro.
        /// </summary>
        internal int Param1
        {
            get { return this.param1; }
            set { this.param1 = value; }
        }

        /// <summary>
        /// Obtém ou atribui o segundo parâmetro.
        /// </summary>
        internal int Param2
        {
            get { return this.param2; }
            set { this.param2 = value; }
        }

        /// <summary>
        /// Obtém ou atribui o tamanho da extensão dos dados.
        /// </summary>
        internal int ExDatalen
        {
            get { return this.exDatalen; }
            set { this.exDatalen = value; }
        }

        /// <summary>
        /// Obtém ou atribui o código de erro.
        /// </summary>
        internal int ErroCode
        {
            get { return this.erroCode; }
            set { this.erroCode = value; }
        }

        internal byte CheckSum
        {
            get { return this.checkSum; }
            set { this.checkSum = value; }
        }

        internal byte ExCheckSum
        {
            get { return this.exCheckSum; }
            set { this.exCheckSum = value; }
        }

        internal byte[] Dados
        {
            get { return this.dados; }
            set { this.dados = value; }
        }

        #endregion

        #region Construtor
        /// <summary>
        /// Construtor da classe.
        /// </summary>
        public PacoteVirdi()
        {
            this.Limpar();
        }

        #endregion

        internal void Limpar()
        {
            this.comando = 0;
            this.wparametro = 0;
            this.param1 = 0;
            this.param2 = 0;
            this.exDatalen = 0;
            this.erroCode = 0;
            this.checkSum = 0;
            this.exCheckSum = 0;
            this.dados = null;
        }
    }

}
