using System.Collections.Generic;

namespace Brarerix.Comunicador
{
    /// <summary>
    /// Tipo do valor de um parâmetro do arquivo de configuração.
    /// </summary>
    enum TipoParametro { Hexa, Data, Bcd, Texto, Evento, DataDiaMes }

    /// <summary>
    /// Delegate que valida e converte um valor lido do arquivo de configuração.
    /// </summary>
    delegate bool ValidaParametro(string valor);

    /// <summary>
    /// Valor aceito por um parâmetro e o seu valor na memória do equipamento.
    /// </summary>
    class ValorParametro
    {
        public string ValorValido;
        public byte ValorMemoria;
    }

    /// <summary>
    /// Parâmetro do arquivo de configuração e a sua posição na página de configuração do equipamento.
    /// </summary>
    class ParametrosConfiguracoes
    {
        private string nome;
        private string secao;
        private string valorPadraoArquivo;
        private TipoParametro tipoParametroArquivo;
        private int tamanhoArquivo;
        private int tamanhoMemoria;
        private int posicaoMemoria;
        private byte[] valorLidoArquivo;
        private List<ValorParametro> valores = new List<ValorParametro>();

        /// <summary>
        /// Evento chamado para validar os parâmetros do tipo Evento.
        /// </summary>
        public event ValidaParametro OnValidaParametro;

        /// <summary>
        /// Cria um parâmetro.
        /// </summary>
        /// <param name="nome">Nome da chave no arquivo</param>
        /// <param name="tamanhoArquivo">Tamanho do valor no arquivo (0 = livre)</param>
        /// <param name="valorPadraoArquivo">Valor usado quando a chave não existe</param>
        /// <param name="tipo">Tipo do valor</param>
        /// <param name="tamanhoMemoria">Quantidade de bytes na memória</param>
        /// <param name="posicaoMemoria">Posição na página de configuração</param>
        /// <param name="secao">Seção do arquivo</param>
        /// <returns>O parâmetro criado</returns>
        public static ParametrosConfiguracoes AddParametro(string nome, int tamanhoArquivo, string valorPadraoArquivo, TipoParametro tipo, int tamanhoMemoria, int posicaoMemoria, string secao)
        {
            ParametrosConfiguracoes parametro = new ParametrosConfiguracoes();
            parametro.nome = nome;
            parametro.tamanhoArquivo = tamanhoArquivo;
            parametro.valorPadraoArquivo = valorPadraoArquivo;
            parametro.tipoParametroArquivo = tipo;
            parametro.tamanhoMemoria = tamanhoMemoria;
            parametro.posicaoMemoria = posicaoMemoria;
            parametro.secao = secao;
            parametro.valorLidoArquivo = new byte[tamanhoMemoria];
            return parametro;
        }

        public string Nome
        {
            get { return nome; }
        }

        public string Secao
        {
            get { return secao; }
            set { secao = value; }
        }

        public string ValorPadraoArquivo
        {
            get { return valorPadraoArquivo; }
        }

        public TipoParametro TipoParametroArquivo
        {
            get { return tipoParametroArquivo; }
        }

        public int TamanhoArquivo
        {
            get { return tamanhoArquivo; }
        }

        public int TamanhoMemoria
        {
            get { return tamanhoMemoria; }
        }

        public int PosicaoMemoria
        {
            get { return posicaoMemoria; }
        }

        /// <summary>
        /// Valor convertido para a memória do equipamento.
        /// </summary>
        public byte[] ValorLidoArquivo
        {
            get { return valorLidoArquivo; }
            set { valorLidoArquivo = value; }
        }

        /// <summary>
        /// Valores aceitos (para Bcd, o mínimo e o máximo).
        /// </summary>
        public List<ValorParametro> Valores
        {
            get { return valores; }
        }

        /// <summary>
        /// Adiciona um valor aceito pelo parâmetro.
        /// </summary>
        /// <param name="valorValido">Valor no arquivo</param>
        /// <param name="valorMemoria">Valor na memória do equipamento</param>
        public void AddValor(string valorValido, byte valorMemoria)
        {
            ValorParametro valor = new ValorParametro();
            valor.ValorValido = valorValido;
            valor.ValorMemoria = valorMemoria;
            valores.Add(valor);
        }

        /// <summary>
        /// Valida o valor pelo evento do parâmetro.
        /// </summary>
        /// <param name="valor">Valor lido do arquivo</param>
        /// <returns>Falso se o valor for inválido ou se não houver validação</returns>
        public bool ValidarParametro(string valor)
        {
            if (OnValidaParametro == null)
                return false;

            return OnValidaParametro(valor);
        }
    }
}
