using System;
using System.Collections.Generic;

namespace Brarerix.Comunicador
{
    /// <summary>
    /// Linha lida de um arquivo de atualização.
    /// </summary>
    class LinhaArquivo
    {
        public string ValorLidoArquivo;
    }

    /// <summary>
    /// Linhas lidas de um arquivo de atualização, com capacidade limitada.
    /// </summary>
    class LinhasArquivo
    {
        private List<LinhaArquivo> linhas = new List<LinhaArquivo>();
        private int capacidade;
        private const int TAMANHO_CHAVE = 16;

        /// <summary>
        /// Construtor da classe.
        /// </summary>
        /// <param name="capacidade">Quantidade máxima de linhas</param>
        /// <param name="tamanhoLinha">Tamanho dos dados da linha (não usado: a linha é guardada inteira)</param>
        public LinhasArquivo(int capacidade, int tamanhoLinha)
        {
            this.capacidade = capacidade;
        }

        /// <summary>
        /// Adiciona uma linha.
        /// </summary>
        /// <param name="linha">Linha lida do arquivo</param>
        /// <returns>O índice da linha, ou -1 se a capacidade foi atingida</returns>
        public int AdicionaLinha(string linha)
        {
            if (linhas.Count >= capacidade)
                return -1;

            LinhaArquivo item = new LinhaArquivo();
            item.ValorLidoArquivo = linha;
            linhas.Add(item);
            return linhas.Count - 1;
        }

        /// <summary>
        /// Quantidade de linhas.
        /// </summary>
        public int Count()
        {
            return linhas.Count;
        }

        /// <summary>
        /// Ordena as linhas pela chave (crachá, 16 primeiros caracteres).
        /// </summary>
        public void Ordenacao()
        {
            linhas.Sort(delegate(LinhaArquivo a, LinhaArquivo b)
            {
                return string.CompareOrdinal(a.ValorLidoArquivo.Substring(0, TAMANHO_CHAVE), b.ValorLidoArquivo.Substring(0, TAMANHO_CHAVE));
            });
        }

        public LinhaArquivo this[int indice]
        {
            get { return linhas[indice]; }
        }
    }
}
