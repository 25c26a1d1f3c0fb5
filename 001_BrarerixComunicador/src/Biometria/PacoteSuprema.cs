namespace Brarerix.Comunicador
{
    /// <summary>
    /// Representa o pacote de dados utilizado no protocolo suprema.
    /// </summary>
    internal class PacoteSuprema
    {
        #region Atributos

        byte comando;
        int parametro;
        int tamanho;
        byte flag;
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
        internal int Parametro
        {
            get { return this.parametro; }
            set { this.parametro = value; }
        }

        /// <summary>
        /// Obtém ou atribui o tamanho dos dados.
        /// </summary>
        internal int Tamanho
        {
            get { return this.tamanho; }
            set { this.tamanho = value; }
        }

        /// <summary>
        /// Obtém ou atribui a flag.
        /// </summary>
        internal byte Flag
        {
            get { return this.flag; }
            set { this.flag = value; }
        }

        /// <summary>
        /// Obtém ou atribui os dados estendidos.
        /// </summary>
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
        public PacoteSuprema()
        {
            this.Limpar();
        }

        #endregion

        internal void Limpar()
        {
            this.comando = 0;
            this.parametro = 0;
            this.tamanho = 0;
            this.flag = 0;
            this.dados = null;
        }
    }
}
