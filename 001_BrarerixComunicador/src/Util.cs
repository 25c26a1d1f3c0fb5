/*
 * Static helpers for the communicator: a zero test, a four-character equipment number check,
 * trailing-backslash normalisation and folding of accented Latin characters to plain ASCII. They
 * also include file and directory existence checks that report their outcome to the supplied Log
 * as an error or an information entry. Each helper stands alone and keeps no state.
 */
using System;
using Brarerix.LogEventos;

namespace Brarerix.Comunicador
{
    static class Util
    {
        /// <summary>
        /// Zero is treated as the "not set" value for integers; any other value, negative included,
        /// returns false.
        /// </summary>
        internal static bool IsIntNullorEmpty(int valor)
        {
            if (valor == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Requires a non-null string of exactly four characters that ulong.TryParse accepts: 0123
        /// passes, 12a4 fails. The default number style allows leading whitespace and a leading
        /// plus sign, so " 123" and "+123" also pass.
        /// </summary>
        internal static bool ValidarNumeroEquipamento(string numEquipamento)
        {
            if (numEquipamento.Length != 4)
                return false;

            ulong equipamento;
            if (!ulong.TryParse(numEquipamento, out equipamento))
                return false;

            return true;
        }

        /// <summary>
        /// Appends a backslash when the last character is not one, so C:\Logs becomes C:\Logs\. An
        /// empty string makes Substring throw, so callers must pass a non-empty path.
        /// </summary>
        internal static string PutSlash(string caminhoArquivo)
        {
            // Verificando se a barra "\" foi passada no caminho do arquivo do TPA
            if (caminhoArquivo.Substring(caminhoArquivo.Length - 1) != "\\")
                return caminhoArquivo = caminhoArquivo + "\\";

            return caminhoArquivo;
        }

        /// <summary>
        /// Folds a character to a low-ASCII equivalent, or returns '\0' when it has none.
        /// Characters up to '}' pass unchanged except ';', which falls through every test and
        /// becomes '\0'. É becomes E and å becomes a, but Å, ñ and '~' become '\0'.
        /// </summary>
        internal static char GetLowASCIIValidChar(char caracter)
        {
            // Desconsiderando caractere válido
            if (caracter <= System.Convert.ToChar("}") && caracter != System.Convert.ToChar(";"))
                return caracter;
            

            // Buscando e atribuindo o respectivo caracter da lista abaixo

            // Acentos
            if (caracter >= System.Convert.ToChar("À") && caracter <= System.Convert.ToChar("Ä"))
                return System.Convert.ToChar("A");
            if (caracter >= System.Convert.ToChar("È") && caracter <= System.Convert.ToChar("Ë"))
                return System.Convert.ToChar("E");
            if (caracter >= System.Convert.ToChar("Ì") && caracter <= System.Convert.ToChar("Ï"))
                return System.Convert.ToChar("I");
            if (caracter >= System.Convert.ToChar("Ò") && caracter <= System.Convert.ToChar("Ö"))
                return System.Convert.ToChar("O");
            if (caracter >= System.Convert.ToChar("Ù") && caracter <= System.Convert.ToChar("Ü"))
                return System.Convert.ToChar("U");

            if (caracter >= System.Convert.ToChar("à") && caracter <= System.Convert.ToChar("å"))
                return System.Convert.ToChar("a");
            if (caracter >= System.Convert.ToChar("è") && caracter <= System.Convert.ToChar("ë"))
                return System.Convert.ToChar("e");
            if (caracter >= System.Convert.ToChar("ì") && caracter <= System.Convert.ToChar("ï"))
                return System.Convert.ToChar("i");
            if (caracter >= System.Convert.ToChar("ò") && caracter <= System.Convert.ToChar("ö"))
                return System.Convert.ToChar("o");
            if (caracter >= System.Convert.ToChar("ù") && caracter <= System.Convert.ToChar("ü"))
                return System.Convert.ToChar("u");
            
            if (caracter == System.Convert.ToChar("Ý"))
                return System.Convert.ToChar("Y");
            if (caracter == System.Convert.ToChar("ý"))
                return System.Convert.ToChar("y");

            // Cedilha
            if (caracter == System.Convert.ToChar("Ç"))
                return System.Convert.ToChar("C");
            // The else belongs only to the ç test, but every earlier match returns, so it is the
            // fallback for all unmatched characters.
            if (caracter == System.Convert.ToChar("ç"))
                return System.Convert.ToChar("c");

            else
                return System.Convert.ToChar("\0");
        }

        /// <summary>
        /// Checks the folder first, so a missing folder and a missing file are logged as distinct
        /// errors. The file path goes through PutSlash, so the folder may be given with or without
        /// a trailing backslash.
        /// </summary>
        internal static bool VerificarExisteArquivo(string caminhoArquivo, string nomeArquivo, Log logEventos)
        {
            string nomeCaminhoArquivo = "";

            // Verificando se o caminho do arquivo passado existe
            if (System.IO.Directory.Exists(caminhoArquivo) == false)
            {
                logEventos.AdicionarErro(string.Format("O diretório, {0}, não foi localizado.", caminhoArquivo));
                return false;
            }

            // Verificando se a barra "\" foi passada no caminho do arquivo do TPA
            nomeCaminhoArquivo = PutSlash(caminhoArquivo) + nomeArquivo;

            // Verificando se o arquivo existe
            if (System.IO.File.Exists(nomeCaminhoArquivo) == false)
            {
                logEventos.AdicionarErro(string.Format("O arquivo, {0}, não foi localizado.", nomeCaminhoArquivo));
                return false;
            }

            logEventos.AdicionarInformacao(string.Format("O arquivo, {0}, foi localizado.", nomeCaminhoArquivo));
            return true;
        }

        internal static bool VerificarExisteDiretorio(string caminhoNomeArquivo, Log logEventos)
        {
            string caminhoArquivo = "";

            caminhoArquivo = System.IO.Path.GetDirectoryName(caminhoNomeArquivo);

            System.IO.DirectoryInfo diretorio = new System.IO.DirectoryInfo(caminhoArquivo);

            // Verificando se o diretorio existe
            if (System.IO.Directory.Exists(caminhoNomeArquivo) == false)
            {
                logEventos.AdicionarErro(string.Format("O diretório, {0}, não foi localizado.", caminhoNomeArquivo));
                return false;
            }

            logEventos.AdicionarInformacao(string.Format("O diretório, {0}, foi localizado.", caminhoNomeArquivo));
            return true;
        }
    }
}
