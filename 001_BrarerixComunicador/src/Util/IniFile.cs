using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Brarerix.Util
{
    /// <summary>
    /// Leitura e gravação de arquivos .ini (seções [Secao] e linhas chave=valor).
    /// Uma seção ou chave ausente devolve o valor padrão; a gravação cria o arquivo.
    /// </summary>
    public class IniFile
    {
        private string caminho;
        private static object trava = new object();

        /// <summary>
        /// Construtor da classe.
        /// </summary>
        /// <param name="caminho">Caminho e nome do arquivo</param>
        public IniFile(string caminho)
        {
            this.caminho = caminho;
        }

        private List<string> LerLinhas()
        {
            if (!File.Exists(caminho))
                return new List<string>();

            return new List<string>(File.ReadAllLines(caminho, Encoding.Default));
        }

        private static string NomeSecao(string linha)
        {
            string texto = linha.Trim();
            if (texto.StartsWith("[") && texto.EndsWith("]"))
                return texto.Substring(1, texto.Length - 2).Trim();
            return null;
        }

        private static bool MesmaChave(string linha, string chave, out string valor)
        {
            valor = null;
            int igual = linha.IndexOf('=');
            if (igual < 0 || !string.Equals(linha.Substring(0, igual).Trim(), chave, StringComparison.OrdinalIgnoreCase))
                return false;
            valor = linha.Substring(igual + 1).Trim();
            return true;
        }

        /// <summary>
        /// Lê um valor texto.
        /// </summary>
        /// <param name="secao">Seção</param>
        /// <param name="chave">Chave</param>
        /// <param name="padrao">Valor devolvido quando a chave não existe</param>
        /// <returns>O valor lido ou o padrão</returns>
        public string IniReadValue(string secao, string chave, string padrao)
        {
            lock (trava)
            {
                string secaoAtual = null;
                foreach (string linha in LerLinhas())
                {
                    string nome = NomeSecao(linha);
                    if (nome != null)
                    {
                        secaoAtual = nome;
                        continue;
                    }

                    string valor;
                    if (string.Equals(secaoAtual, secao, StringComparison.OrdinalIgnoreCase) && MesmaChave(linha, chave, out valor))
                        return valor;
                }
                return padrao;
            }
        }

        /// <summary>
        /// Lê um valor lógico (1/0, true/false, sim/não).
        /// </summary>
        public bool IniReadValue(string secao, string chave, bool padrao)
        {
            string valor = IniReadValue(secao, chave, (string)null);
            if (string.IsNullOrEmpty(valor))
                return padrao;

            switch (valor.ToUpperInvariant())
            {
                case "1": case "TRUE": case "SIM": case "S":
                    return true;
                case "0": case "FALSE": case "NAO": case "NÃO": case "N":
                    return false;
            }
            return padrao;
        }

        /// <summary>
        /// Grava um valor texto, criando a seção, a chave ou o arquivo se não existirem.
        /// </summary>
        public void IniWriteValue(string secao, string chave, string valor)
        {
            lock (trava)
            {
                List<string> linhas = LerLinhas();
                string secaoAtual = null;
                int fimSecao = -1;
                for (int i = 0; i < linhas.Count; i++)
                {
                    string nome = NomeSecao(linhas[i]);
                    if (nome != null)
                    {
                        secaoAtual = nome;
                        if (string.Equals(nome, secao, StringComparison.OrdinalIgnoreCase))
                            fimSecao = i + 1;
                        continue;
                    }

                    if (string.Equals(secaoAtual, secao, StringComparison.OrdinalIgnoreCase))
                    {
                        string antigo;
                        if (MesmaChave(linhas[i], chave, out antigo))
                        {
                            linhas[i] = chave + "=" + valor;
                            File.WriteAllLines(caminho, linhas.ToArray());
                            return;
                        }
                        if (linhas[i].Trim().Length > 0)
                            fimSecao = i + 1;
                    }
                }

                if (fimSecao < 0)
                {
                    linhas.Add("[" + secao + "]");
                    fimSecao = linhas.Count;
                }
                linhas.Insert(fimSecao, chave + "=" + valor);
                File.WriteAllLines(caminho, linhas.ToArray());
            }
        }

        /// <summary>
        /// Grava um valor inteiro.
        /// </summary>
        public void IniWriteValue(string secao, string chave, int valor)
        {
            IniWriteValue(secao, chave, valor.ToString());
        }

        /// <summary>
        /// Grava um valor lógico (1 ou 0).
        /// </summary>
        public void IniWriteValue(string secao, string chave, bool valor)
        {
            IniWriteValue(secao, chave, valor ? "1" : "0");
        }
    }
}
