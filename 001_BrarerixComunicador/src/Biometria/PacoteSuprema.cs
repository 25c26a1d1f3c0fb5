namespace Brarerix.Comunicador
{
    /// <summary>
    /// Pacote do protocolo do leitor Suprema: comando, parâmetro, tamanho, flag e dados estendidos.
    /// </summary>
    class PacoteSuprema
    {
        private byte comando;
        private int parametro;
        private int tamanho;
        private byte flag;
        private byte[] dados;

        internal byte Comando { get { return comando; } set { comando = value; } }
        internal int Parametro { get { return parametro; } set { parametro = value; } }
        internal int Tamanho { get { return tamanho; } set { tamanho = value; } }
        internal byte Flag { get { return flag; } set { flag = value; } }
        internal byte[] Dados { get { return dados; } set { dados = value; } }

        public PacoteSuprema()
        {
            Limpar();
        }

        internal void Limpar()
        {
            comando = 0;
            parametro = 0;
            tamanho = 0;
            flag = 0;
            dados = null;
        }
    }
}
