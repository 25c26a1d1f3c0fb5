using System.Collections.Generic;

namespace Brarerix.Comunicador
{
    /// <summary>
    /// Página de dados a ser gravada no equipamento.
    /// </summary>
    class Pagina
    {
        private byte[] dadosPagina;

        /// <summary>
        /// Cria uma página zerada com o tamanho informado.
        /// </summary>
        /// <param name="tamanho">Tamanho da página em bytes</param>
        public Pagina(int tamanho)
        {
            dadosPagina = new byte[tamanho];
        }

        /// <summary>
        /// Dados da página.
        /// </summary>
        public byte[] DadosPagina
        {
            get { return dadosPagina; }
            set { dadosPagina = value; }
        }
    }

    /// <summary>
    /// Páginas montadas a partir de um arquivo de atualização, com o comando que as grava.
    /// </summary>
    class Paginas
    {
        private List<Pagina> lista = new List<Pagina>();
        private byte comandoDados;

        /// <summary>
        /// Remove todas as páginas.
        /// </summary>
        public void Clear()
        {
            lista.Clear();
        }

        /// <summary>
        /// Adiciona uma página zerada do tamanho informado.
        /// </summary>
        /// <param name="tamanho">Tamanho da página em bytes</param>
        /// <returns>Índice da página adicionada</returns>
        public int AdicionaPagina(int tamanho)
        {
            lista.Add(new Pagina(tamanho));
            return lista.Count - 1;
        }

        /// <summary>
        /// Comando do equipamento que grava as páginas (0x0A usuários, 0x0B configuração, 0xFF digitais).
        /// </summary>
        public byte ComandoDados
        {
            get { return comandoDados; }
            set { comandoDados = value; }
        }

        /// <summary>
        /// Quantidade de páginas.
        /// </summary>
        public int QuantidadePaginas
        {
            get { return lista.Count; }
        }

        /// <summary>
        /// Obtém a página do índice informado.
        /// </summary>
        public Pagina this[int indice]
        {
            get { return lista[indice]; }
        }
    }

    /// <summary>
    /// Estratégia de leitura de um arquivo de atualização para páginas.
    /// </summary>
    interface StrategyAtualizacao
    {
        int AtualizarArquivo(string caminhoArquivo, string nomeArquivo, Paginas paginas);

        void SetcomunicadorObjetos(ComunicadorObjetos comunicadorObjetos);
    }

    /// <summary>
    /// Delegate que grava uma página no equipamento.
    /// </summary>
    delegate int GravarAtualizacao(byte[] dadosPagina, byte comando, string arquivo, bool inicioEnvio);

    /// <summary>
    /// Cabeçalho de um registro do arquivo de digitais.
    /// </summary>
    struct ATRecord
    {
        public int idUsuario;
        public byte qtdDigitais;
        public short tamDigital;
    }
}

namespace Brarerix.Comunicador.Atualizacao
{
    /// <summary>
    /// Tipo de atualização, com o comando do equipamento que a grava.
    /// </summary>
    enum TipoAtualizacao : byte { Usuarios = 0x0A, Configuracoes = 0x0B, Digitais = 0xFF }
}
