/*
 * Reads a sectioned configuration file through IniFile, or uses built-in defaults when no file
 * exists, checks every known parameter against its type and accepted values, and packs the results
 * into one data page. AtualizarArquivo is the entry point: it resolves the path into the shared
 * arquivo field, then ValidarArquivo rebuilds the parameter table with ConfigurarParametros and
 * checks the entries in table order. Evento entries are handed to the Validar* handlers, and some
 * handlers read bytes already stored by entries registered before them, so registration order
 * matters. On success each entry's bytes are copied into the page at its memory position.
 * SetcomunicadorObjetos must be called first, because all logging goes through it.
 */
using System;
using System.Collections.Generic;
using Brarerix.Util;
using Brarerix.Comunicador.Atualizacao;

namespace Brarerix.Comunicador
{
    /// <summary>
    /// Each call to AtualizarArquivo overwrites arquivo and rebuilds parametros, so nothing from a
    /// previous call carries over into the next page.
    /// </summary>
    internal class Configuracoes : StrategyAtualizacao
    {
        /// <summary>
        /// Ordered table of parameter descriptors. It is cleared and refilled at the start of every
        /// validation, and each entry's ValorLidoArquivo receives the bytes that are later copied
        /// into the page. Handlers find entries by name with LocalizarItem.
        /// </summary>
        private List<ParametrosConfiguracoes> parametros;
        /// <summary>
        /// Supplies LogEventos for every error and information message. It is assigned only through
        /// SetcomunicadorObjetos, so it must be set before AtualizarArquivo runs.
        /// </summary>
        private ComunicadorObjetos comunicadorObjetos;
        /// <summary>
        /// Full path of the configuration file being processed, or empty when none was found.
        /// AtualizarArquivo sets it; handlers use it in their messages and as the folder in which
        /// the encryption file is looked up.
        /// </summary>
        string arquivo = "";

        //A posição no array é sempre a mesma do código de tamanho do byte quando se transmite.
        public Configuracoes()
        {
            // The list starts empty and is only filled by ConfigurarParametros during
            // ValidarArquivo.
            parametros = new List<ParametrosConfiguracoes>();
        }

        /// <summary>
        /// Linear scan that returns the index of the first entry whose Nome equals the given name
        /// by exact, case-sensitive string equality, or -1 when there is none. Several handlers
        /// index parametros with the result directly, which relies on ConfigurarParametros having
        /// registered that name.
        /// </summary>
        internal int LocalizarItem(string nomeParametro)
        {
            int posicao;

            for (posicao = 0; posicao < parametros.Count; posicao++)
            {
                if (parametros[posicao].Nome == nomeParametro)
                {
                    return posicao;
                }
            }

            return -1; //Item não localizado
        }

        /// <summary>
        /// Checks a 48-character mask of 16 three-character groups and, when it is valid, stores
        /// one byte per group in the MascaraCracha entry. A group is either a D or F prefix
        /// followed by two digits, or three digits that must be 000. The two-digit number must lie
        /// in 0..16 after D and in 0..9 after F. Unlike the other handlers, a failure here writes
        /// nothing to the log.
        /// </summary>
        internal bool ValidarCracha(string valorParametro)
        {
            int c = 0, numeroBits = 0;
            string valor = "", valorTaget = "", grupo = "";

            // Upper-casing lets lower-case d and f prefixes through the scan, although the prefix
            // tests below also ignore case.
            valor = valorParametro.ToUpper();

            //Primeiro valida a quantidade de caracteres.
            if ((valor.Length % 3 != 0) || (valor.Length != 48))
            {
                return false;
            }

            //Depois valida os dados de varredura.
            for (int x = 0; x < valor.Length; x += 3)
            {
                grupo = valor.Substring(x, 3);
                // Every group starts with a limit of 16, which drops to 9 only when the group
                // starts with F.
                numeroBits = 16;

                for (int k = 0; k < grupo.Length; k++)
                {
                    // Digits accumulate in valorTaget. A non-digit is accepted only at the first
                    // position and only when it is D or F; any other non-digit rejects the whole
                    // mask.
                    if (int.TryParse(grupo.Substring(k, 1), out c))
                    {
                        valorTaget += grupo.Substring(k, 1);
                    }
                    else
                    {

                        //Valida se o formato informado tem 9 bits.
                        if (k == 0)
                        {
                            if (grupo.Substring(k, 1).Equals("D", StringComparison.CurrentCultureIgnoreCase) ||
                                grupo.Substring(k, 1).Equals("F", StringComparison.CurrentCultureIgnoreCase))
                            {
                                if (grupo.Substring(k, 1).Equals("F", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    numeroBits = 9;
                                }

                                continue;
                            }
                        }

                        return false;
                    }
                }

                //Depois verifica o valor da varredura.
                if (valorTaget.Length == 3 && valorTaget != "000")
                {
                    return false;
                }

                // A group made of three digits passes only as 000, which parses to 0. For example,
                // D07 gives 7, within the limit of 16; F10 gives 10, which fails the limit of 9;
                // and 123 is rejected by the three-digit check.
                int.TryParse(valorTaget, out c);
                if (c < 0 || c > numeroBits)
                {
                    return false;
                }

                // Cleared so the next group's digits start from empty.
                valorTaget = "";
            }

            //Converte a string para um formato de array byte.
            int itemCracha = LocalizarItem("MascaraCracha");
            // The second pass turns each group into a byte. An F prefix adds the number to 0xF0;
            // any other first character adds the number minus one to 0xD0. Examples: D01 gives
            // 0xD0, D16 gives 0xDF, F05 gives 0xF5, and 000 gives 0xD0 + (0 - 1) = 0xCF.
            byte[] temp = new byte[16];
            c = 0;
            int pos = 0, valorHexa = 0;
            for (int x = 0; x < valorParametro.Length; x += 3)
            {
                valor = valorParametro.Substring(x, 3).ToUpper();
                // The two characters after the prefix are parsed as decimal, so "16" gives 16 and
                // not 0x16.
                valorHexa = Convert.ToInt16(valor.Substring(1, 2));

                if (valor.Substring(0, 1) == "F")
                {
                    valorHexa = 0xF0 + valorHexa;
                }
                else
                {
                    valorHexa = 0xD0 + (valorHexa - 1);
                }

                temp[pos] = Convert.ToByte(valorHexa);
                pos++;
            }

            // Replaces the MascaraCracha bytes with the 16 built here. AtualizarArquivo later
            // copies them into the page at that entry's memory position.
            parametros[itemCracha].ValorLidoArquivo = temp;
            return true;
        }

        /// <summary>
        /// Checks the badge digit count against the code type already stored in the
        /// TipoCodigoCracha entry, which is processed first because it is registered first. Codes
        /// 0x00 and 0x02 need an even count from 2 to 16, and code 0x01 accepts any count from 1 to
        /// 15. Codes 0x03 and 0x04 ignore the input and store 14 and 8. Any other stored code, such
        /// as 0xFF, stores nothing and still returns true.
        /// </summary>
        internal bool ValidarNumeroDigitoCracha(string valorParametro)
        {
            int itemCracha;
            long valor = 0;

            // Only one or two characters get past this check. For example, "10" passes and "100"
            // is rejected as the wrong size before any parsing.
            if (valorParametro.Length > 2 || valorParametro.Length < 1)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                          "Campo: {1} Motivo: {2}",
                                                                          arquivo, "NumeroDigitosCracha", "Tamanho inválido."));
                return false;
            }

            try
            {
                // Convert.ToInt64 throws on non-numeric text such as "AB", and the catch turns
                // that into a logged rejection.
                valor = Convert.ToInt64(valorParametro);
            }
            catch (Exception)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                          "Campo: {1} Motivo: {2}",
                                                                           arquivo, "NumeroDigitosCracha", "Não é um valor inteiro."));
                return false;
            }

            //Peso padrão, obtém a quantidade de digitos.
            itemCracha = LocalizarItem("TipoCodigoCracha");
            // If TipoCodigoCracha is not registered, the count is accepted without being stored.
            if (itemCracha > -1)
            {
                if (Object.Equals(parametros[itemCracha].ValorLidoArquivo[0], Convert.ToByte(0x00)) ||
                    Object.Equals(parametros[itemCracha].ValorLidoArquivo[0], Convert.ToByte(0x02)))
                {
                    // Example: with code type 0x00 (from "25"), an input of 10 passes both checks,
                    // 18 fails the range, and 7 fails the even test.
                    if (valor < 2 || valor > 16)
                    {
                        comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                                  "Campo: {1} Motivo: {2}",
                                                                                  arquivo, "NumeroDigitosCracha", "Valor inválido."));
                        return false;
                    }

                    if ((valor % 2) != 0)
                    {
                        comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                                  "Campo: {1} Motivo: {2}",
                                                                                  arquivo, "NumeroDigitosCracha", "Valor inválido."));
                        return false;
                    }

                    itemCracha = LocalizarItem("NumeroDigitosCracha");
                    // The stored bytes come from Conversor.InttoBcd, which is given the entry's
                    // TamanhoMemoria as its size argument.
                    parametros[itemCracha].ValorLidoArquivo = Brarerix.Util.Conversor.InttoBcd(valor, parametros[itemCracha].TamanhoMemoria);
                }
                else if (Object.Equals(parametros[itemCracha].ValorLidoArquivo[0], Convert.ToByte(0x01)))
                {
                    if (valor < 1 || valor > 15)
                    {
                        comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                                  "Campo: {1} Motivo: {2}",
                                                                                  arquivo, "NumeroDigitosCracha", "Valor inválido."));
                        return false;
                    }

                    itemCracha = LocalizarItem("NumeroDigitosCracha");
                    parametros[itemCracha].ValorLidoArquivo = Brarerix.Util.Conversor.InttoBcd(valor, parametros[itemCracha].TamanhoMemoria);
                }
                else if (Object.Equals(parametros[itemCracha].ValorLidoArquivo[0], Convert.ToByte(0x03)))
                {
                    itemCracha = LocalizarItem("NumeroDigitosCracha");
                    // For type 0x03 the file value is only checked for size and format above; the
                    // stored count is always 14.
                    parametros[itemCracha].ValorLidoArquivo = Brarerix.Util.Conversor.InttoBcd(14, parametros[itemCracha].TamanhoMemoria);
                }
                else if (Object.Equals(parametros[itemCracha].ValorLidoArquivo[0], Convert.ToByte(0x04)))
                {
                    itemCracha = LocalizarItem("NumeroDigitosCracha");
                    parametros[itemCracha].ValorLidoArquivo = Brarerix.Util.Conversor.InttoBcd(8, parametros[itemCracha].TamanhoMemoria);
                }
            }

            return true;
        }

        /// <summary>
        /// Maps the code name to its byte through the entry's Valores list, ignoring case, and
        /// stores it at once. It then checks that byte against the reader type held by the
        /// TipoLeitor entry, which is registered earlier. Reader 0x00 permits codes 0x00, 0x01 and
        /// 0x02; any other reader byte permits only 0x03 and 0x04. On a mismatch the stored code is
        /// overwritten with 0xFF and the method returns false.
        /// </summary>
        internal bool ValidarTipoCodigoCracha(string valorParametro)
        {
            int itemCracha;
            bool encontrarParametro = false;
            byte[] valorRetorno = new byte[1];

            itemCracha = LocalizarItem("TipoCodigoCracha");
            if (itemCracha < 0)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                          "Campo: {1} Motivo: {2}",
                                                                           arquivo, "TipoCodigoCracha", "Não localizado."));
                return false;
            }

            for (int x = 0; x < parametros[itemCracha].Valores.Count; x++)
            {
                if (parametros[itemCracha].Valores[x].ValorValido.Equals(valorParametro, StringComparison.CurrentCultureIgnoreCase))
                {
                    encontrarParametro = true;
                    valorRetorno[0] = parametros[itemCracha].Valores[x].ValorMemoria;
                    // The code is stored before the reader cross-check, so the entry already holds
                    // it when the check passes.
                    parametros[itemCracha].ValorLidoArquivo[0] = valorRetorno[0];
                    break;
                }
            }

            if (!encontrarParametro)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                          "Campo: {1} Motivo: {2}",
                                                                           arquivo, "TipoCodigoCracha", "Valor inválido."));
                return false;
            }

            itemCracha = LocalizarItem("TipoLeitor");
            if (itemCracha < 0)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                          "Campo: {1} Motivo: {2}",
                                                                          arquivo, "TipoLeitor", "Não localizado."));
                return false;
            }

            // Example: reader INFRAVERMELHO (0x00) with code ABA (0x03) falls through to the
            // rejection below; with PROXIMIDADE (0x01) the same code returns true.
            if (Object.Equals(parametros[itemCracha].ValorLidoArquivo[0], Convert.ToByte(0x00)))
            {
                if (Object.Equals(valorRetorno[0], Convert.ToByte(0x00)) ||
                    Object.Equals(valorRetorno[0], Convert.ToByte(0x02)) ||
                    Object.Equals(valorRetorno[0], Convert.ToByte(0x01)))

                {
                    return true;
                }
            }
            else
            {
                if (Object.Equals(valorRetorno[0], Convert.ToByte(0x03)) ||
                    Object.Equals(valorRetorno[0], Convert.ToByte(0x04)))
                {
                    return true;
                }
            }

            itemCracha = LocalizarItem("TipoCodigoCracha");
            // 0xFF matches none of the codes that ValidarNumeroDigitoCracha and
            // ValidarArquivoCriptografia test for.
            parametros[itemCracha].ValorLidoArquivo[0] = 0xFF;

            comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                      "Campo: {1} Motivo: {2}",
                                                                       arquivo, "TipoCodigoCracha", "Valor inválido para o tipo de leitor."));

            return false;
        }

        /// <summary>
        /// Resolves the check-digit mode name to its byte. When the reader type byte is 0x01, only
        /// 0x00 (DESABILITADO) is accepted. The byte is stored only after every check passes,
        /// unlike in ValidarTipoCodigoCracha, so a rejected value leaves the entry unchanged.
        /// </summary>
        internal bool ValidarDigitoVerificador(string valorParametro)
        {
            int itemCracha;
            bool encontrarParametro = false;
            byte[] valorRetorno = new byte[1];

            itemCracha = LocalizarItem("DigitoVerificador");
            if (itemCracha < 0)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                          "Campo: {1} Motivo: {2}",
                                                                          arquivo, "DigitoVerificador", "Não localizado."));
                return false;
            }

            for (int x = 0; x < parametros[itemCracha].Valores.Count; x++)
            {
                if (parametros[itemCracha].Valores[x].ValorValido.Equals(valorParametro, StringComparison.CurrentCultureIgnoreCase))
                {
                    encontrarParametro = true;
                    valorRetorno[0] = parametros[itemCracha].Valores[x].ValorMemoria;
                    break;
                }
            }

            if (!encontrarParametro)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                          "Campo: {1} Motivo: {2}",
                                                                           arquivo, "DigitoVerificador", "Valor inválido."));
                return false;
            }

            itemCracha = LocalizarItem("TipoLeitor");
            if (itemCracha < 0)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                          "Campo: {1} Motivo: {2}",
                                                                          arquivo, "TipoLeitor", "Não localizado."));
                return false;
            }

            // Example: a PROXIMIDADE reader with MODULO10 (0x01) is rejected, while with
            // INFRAVERMELHO any listed mode passes.
            if (Object.Equals(parametros[itemCracha].ValorLidoArquivo[0], Convert.ToByte(0x01)))
            {
                if (!Object.Equals(valorRetorno[0], Convert.ToByte(0x00)))
                {
                    comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                              "Campo: {1} Motivo: {2}",
                                                                              arquivo, "DigitoVerificador", "Valor inválido para o tipo de leitor."));
                    return false;
                }
            }

            itemCracha = LocalizarItem("DigitoVerificador");
            parametros[itemCracha].ValorLidoArquivo[0] = valorRetorno[0];

            return true;
        }

        /// <summary>
        /// Does its work only when TipoCodigoCracha holds 0x02 (from "25C"); for any other code it
        /// returns true and leaves VetorCriptografia untouched. Otherwise it loads the named file
        /// from the configuration file's folder and finds a data block near the end. It decodes 20
        /// characters and two two-character hex check values, validates them, and fills
        /// VetorCriptografia with ten decimal pairs followed by the two check values.
        /// </summary>
        internal bool ValidarArquivoCriptografia(string valorParametro)
        {
            byte[] arquivoCriptografia;
            int x, itemCracha;
            string agrupaCriptografia = "", hexa1, hexa2, agrupaUtilizado = "";

            // The code type entry is already filled here because it is registered before
            // VetorCriptografia.
            itemCracha = LocalizarItem("TipoCodigoCracha");
            if (!Object.Equals(parametros[itemCracha].ValorLidoArquivo[0], Convert.ToByte(0x02)))
            {
                return true;
            }

            if (String.IsNullOrEmpty(valorParametro))
            {
                comunicadorObjetos.LogEventos.AdicionarErro("Nome do arquivo de criptografia não informado.");
                return false;
            }

            // The name read from the configuration is relative to the configuration file's folder.
            // The existence check and the open below combine the same folder and name.
            if (!Util.VerificarExisteArquivo(System.IO.Path.GetDirectoryName(arquivo), valorParametro, comunicadorObjetos.LogEventos))
            {
                comunicadorObjetos.LogEventos.AdicionarErro(String.Format("Arquivo de criptografia, {0}, não encontrado. ",
                    Util.PutSlash(System.IO.Path.GetDirectoryName(arquivo)) + valorParametro));
                return false;
            }

            valorParametro = Util.PutSlash(System.IO.Path.GetDirectoryName(arquivo)) + valorParametro;

            // The whole file is read into memory. Close runs in finally, so the handle is released
            // even if the read throws.
            System.IO.FileStream arquivoLocal = new System.IO.FileStream(valorParametro, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            try
            {
                arquivoCriptografia = new byte[arquivoLocal.Length];

                arquivoLocal.Read(arquivoCriptografia, 0, arquivoCriptografia.Length);
            }
            finally
            {
                arquivoLocal.Close();
            }

            // Files shorter than 26 bytes are rejected before any scanning.
            if (arquivoCriptografia.Length < 26)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(String.Format("Erro do arquivo {0}. Motivo: {1}", valorParametro,
                                                                          "Tamanho do arquivo insuficiente para fornecer os dados necessários."));
                return false;
            }


            // Scans backward for a byte equal to 48, which marks the start of the block. If the
            // last byte is already 48, the loop never runs and the index stays at Length, which
            // the size check below rejects. If no such byte is found, the index stops at 0.
            int posicaoInicialDados = arquivoCriptografia.Length;
            int posicaoFinalDados = arquivoCriptografia[posicaoInicialDados - 1];

            while (posicaoFinalDados != 48 && posicaoInicialDados > 0)
            {
                posicaoInicialDados--;
                posicaoFinalDados = arquivoCriptografia[posicaoInicialDados];
            }

            // The block reads up to offset 48 from the marker, so at least 49 bytes must remain
            // from the marker to the end of the file. For example, a marker at index 10 needs a
            // file of at least 59 bytes.
            if (posicaoInicialDados + 48 >= arquivoCriptografia.Length)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(String.Format("Erro do arquivo {0}. Motivo: {1}", valorParametro,
                                                                          "Tamanho do arquivo insuficiente para fornecer os dados necessários."));
                return false;
            }

            //20 posições da criptografia
            for (x = posicaoInicialDados + 25; x <= posicaoInicialDados + 44; x++)
            {
                // Offsets 25 through 44 from the marker give 20 bytes, each XORed with 0x69 and
                // taken as a character. The two check values come from offsets 45–46 and 47–48,
                // decoded the same way.
                agrupaCriptografia += Convert.ToChar(arquivoCriptografia[x] ^ 0x69);
            }

            //Primeiro digito verificador
            hexa1 = Convert.ToString((Char)(arquivoCriptografia[posicaoInicialDados + 45] ^ 0x69)) +
                    Convert.ToString((Char)(arquivoCriptografia[posicaoInicialDados + 46] ^ 0x69));

            //Segundo digito verificador
            hexa2 = Convert.ToString((Char)(arquivoCriptografia[posicaoInicialDados + 47] ^ 0x69)) +
                    Convert.ToString((Char)(arquivoCriptografia[posicaoInicialDados + 48] ^ 0x69));

            //Agrupa os valores que serão utilizados, são 10 posições.
            for (x = 1; x < 20; x += 2)
            {
                // Takes the characters at odd indexes 1, 3, …, 19, giving ten characters for the
                // distinctness test.
                agrupaUtilizado += agrupaCriptografia[x];
            }

            //Valida se contem valores iguais.
            byte valorCriptografado;
            // Compares each earlier character z with the current character y: z must parse as a
            // one-digit byte and must differ from y. For example, "0123456789" passes, while any
            // repeated digit causes a logged rejection.
            for (int y = 0; y < 10; y++)
            {
                for (int z = 0; z < y; z++)
                {
                    if (!byte.TryParse(Convert.ToString(agrupaUtilizado[z]), out valorCriptografado))
                    {
                        comunicadorObjetos.LogEventos.AdicionarErro(String.Format("Erro do arquivo {0}. Motivo: valor {1} não é numéric",
                                                                                  valorParametro, agrupaUtilizado[z]));
                        return false;
                    }

                    if (agrupaUtilizado[z] == agrupaUtilizado[y] && z != y)
                    {
                        comunicadorObjetos.LogEventos.AdicionarErro(String.Format("Erro do arquivo {0}.", valorParametro));
                        return false;
                    }
                }
            }

            //Valida o digito vefificador.
            int h1, h2;

            try
            {
                // Both check values are parsed as hexadecimal. Text that is not hex throws, and
                // the catch below logs it as an exception.
                h1 = int.Parse(hexa1, System.Globalization.NumberStyles.AllowHexSpecifier);
                h2 = int.Parse(hexa2, System.Globalization.NumberStyles.AllowHexSpecifier);

                // Rejects either check value when it equals 0 or 0x0F, and rejects two identical
                // values. For example, "3A" with "3A" fails, while "3A" with "0B" passes.
                if (h1 == 0 || h2 == 0 || h1 == 0x0F || h2 == 0x0F)
                {
                    comunicadorObjetos.LogEventos.AdicionarErro(String.Format("Erro do arquivo {0}. Motivo: {1}", valorParametro,
                                                                              "Validação do digito verificador."));
                    return false;
                }

                if (hexa1 == hexa2)
                {
                    comunicadorObjetos.LogEventos.AdicionarErro(String.Format("Erro do arquivo {0}. Motivo: {1}", valorParametro,
                                                                              "Validação do digito verificador."));
                    return false;
                }

            }
            catch (Exception erro)
            {
                comunicadorObjetos.LogEventos.AdicionarExcecao(String.Format("Erro do arquivo {0}. Motivo: {1}", valorParametro,
                                                                              "Os digitos verificadores apresentam valores não numéricos."), erro);
                return false;
            }

            //Atualiza os dados.
            itemCracha = LocalizarItem("VetorCriptografia");
            // A new zeroed array of TamanhoMemoria bytes replaces any earlier content, and the two
            // check values go into its last two bytes.
            parametros[itemCracha].ValorLidoArquivo = new byte[parametros[itemCracha].TamanhoMemoria];
            parametros[itemCracha].ValorLidoArquivo[parametros[itemCracha].ValorLidoArquivo.Length - 2] = (byte)h1;
            parametros[itemCracha].ValorLidoArquivo[parametros[itemCracha].ValorLidoArquivo.Length - 1] = (byte)h2;

            //A memoria é sempre 1 para 1.
            int posicaoMemoria = 0;
            // Each adjacent pair of the 20 decoded characters is read as a decimal number and
            // stored as one byte, so the characters '4' and '7' give 47. The ten pairs fill
            // indexes 0 to 9.
            for (int h = 0; h < agrupaCriptografia.Length; h += 2)
            {
                parametros[itemCracha].ValorLidoArquivo[posicaoMemoria] = (byte)Convert.ToInt16(Convert.ToString(agrupaCriptografia[h]) +
                                                                                                Convert.ToString(agrupaCriptografia[h + 1]));
                posicaoMemoria++;
            }

            return true;
        }

        /// <summary>
        /// Registers every parameter with its default, type, section and other attributes, and
        /// lists the accepted words and their bytes for entries chosen from a fixed set. For Bcd
        /// entries the two AddValor calls hold the minimum and maximum that ValidarArquivo compares
        /// against, and the byte argument is not used there. Registration order is also validation
        /// order: TipoLeitor must stay ahead of TipoCodigoCracha, which must stay ahead of
        /// NumeroDigitosCracha, DigitoVerificador and VetorCriptografia.
        /// </summary>
        private void ConfigurarParametros()
        {
            //Dados ParametrosGerais
            ParametrosConfiguracoes parametro = ParametrosConfiguracoes.AddParametro("LayoutPadraoEquipamento", 3, "001",
                                                                                      TipoParametro.Hexa, 0x01, 0x0000, "ParametrosGerais");
            // The only accepted value is "001", which maps to byte 0x01.
            parametro.AddValor("001", 0x01);
            parametros.Add(parametro);

            // The default is today's date formatted dd/MM/yy with the invariant culture, so a file
            // without this key records the day of validation. That format matches the layout the
            // Data case checks.
            parametro = ParametrosConfiguracoes.AddParametro("DataGravacaoConfiguracao", 8, System.DateTime.Now.ToString("dd/MM/yy", System.Globalization.CultureInfo.InvariantCulture),
                                                             TipoParametro.Data, 0x03, 0x0001, "ParametrosGerais");
            parametros.Add(parametro);

            parametro = ParametrosConfiguracoes.AddParametro("SenhaEquipamento", 6, "100001", TipoParametro.Bcd, 0x03, 0x0004, "ParametrosGerais");
            // These two entries bound the password numerically to 0 through 999999.
            parametro.AddValor("00", 0xFF);
            parametro.AddValor("999999", 0xFF);
            parametros.Add(parametro);

            parametro = ParametrosConfiguracoes.AddParametro("ListaCadastral", 0, "NAO", TipoParametro.Texto, 0x01, 0x0007, "ParametrosGerais");
            parametro.AddValor("NAO", 0x00);
            parametro.AddValor("SIM", 0x01);
            parametros.Add(parametro);

            parametro = ParametrosConfiguracoes.AddParametro("HabilitaDigitacao", 0, "NAO", TipoParametro.Texto, 0x01, 0x0008, "ParametrosGerais");
            parametro.AddValor("NAO", 0x00);
            parametro.AddValor("SIM", 0x01);
            parametros.Add(parametro);

            parametro = ParametrosConfiguracoes.AddParametro("ExigeBiometria", 0, "LISTA", TipoParametro.Texto, 0x01, 0x0009, "ParametrosGerais");
            parametro.AddValor("NAO", 0x00);
            parametro.AddValor("LISTA", 0x01);
            parametro.AddValor("REMOTO", 0x02);
            parametros.Add(parametro);

            parametro = ParametrosConfiguracoes.AddParametro("ModoBiometria1N", 0, "SIM", TipoParametro.Texto, 0x01, 0x000A, "ParametrosGerais");
            parametro.AddValor("NAO", 0x00);
            parametro.AddValor("SIM", 0x01);
            parametros.Add(parametro);

            parametro = ParametrosConfiguracoes.AddParametro("OcultaDigitosTeclado", 0, "NAO", TipoParametro.Texto, 0x01, 0x000B, "ParametrosGerais");
            parametro.AddValor("NAO", 0x00);
            parametro.AddValor("SIM", 0x01);
            parametros.Add(parametro);

            parametro = ParametrosConfiguracoes.AddParametro("SentidoEntrada", 0, "ANTIHORARIO", TipoParametro.Texto, 0x01, 0x000C, "ParametrosGerais");
            parametro.AddValor("HORARIO", 0x00);
            parametro.AddValor("ANTIHORARIO", 0x01);
            parametros.Add(parametro);

            parametro = ParametrosConfiguracoes.AddParametro("LiberarUsuarios", 0, "CADASTRADOS", TipoParametro.Texto, 0x01, 0x000D, "ParametrosGerais");
            parametro.AddValor("NAOCADASTRADOS", 0x00);
            parametro.AddValor("CADASTRADOS", 0x01);
            parametros.Add(parametro);

            parametro = ParametrosConfiguracoes.AddParametro("GravacaoRegistros", 0, "TODOS", TipoParametro.Texto, 0x01, 0x000E, "ParametrosGerais");
            parametro.AddValor("TODOS", 0x00);
            parametro.AddValor("BLOQUEADOS", 0x01);
            parametro.AddValor("LIBERADOS", 0x02);
            parametro.AddValor("NAOGRAVAR", 0x03);
            parametros.Add(parametro);

            parametro = ParametrosConfiguracoes.AddParametro("ManterBracoLiberado", 0, "DESATIVADO", TipoParametro.Texto, 0x01, 0x000F, "ParametrosGerais");
            parametro.AddValor("DESATIVADO", 0x00);
            parametro.AddValor("ENTRADA", 0x01);
            parametro.AddValor("SAIDA", 0x02);
            parametro.AddValor("ENTRADASAIDA", 0x03);
            parametros.Add(parametro);

            parametro = ParametrosConfiguracoes.AddParametro("MemoriaCheia", 0, "SOBRESCREVER", TipoParametro.Texto, 0x01, 0x0010, "ParametrosGerais");
            parametro.AddValor("NAOREGISTRAR", 0x00);
            parametro.AddValor("BLOQUEAR", 0x01);
            parametro.AddValor("SOBRESCREVER", 0x02);
            parametros.Add(parametro);

            // Example: "05" and "99" pass, while "04" fails the minimum.
            parametro = ParametrosConfiguracoes.AddParametro("TimeOutRespostaSoftware", 2, "05", TipoParametro.Bcd, 0x01, 0x0011, "ParametrosGerais");
            parametro.AddValor("05", 0xFF);
            parametro.AddValor("99", 0xFF);
            parametros.Add(parametro);

            parametro = ParametrosConfiguracoes.AddParametro("AposTimeout", 0, "LIBERAR", TipoParametro.Texto, 0x01, 0x0012, "ParametrosGerais");
            parametro.AddValor("LIBERAR", 0x00);
            parametro.AddValor("BLOQUEAR", 0x01);
            parametros.Add(parametro);

            parametro = ParametrosConfiguracoes.AddParametro("TempoAcessoLiberado", 2, "05", TipoParametro.Bcd, 0x01, 0x0013, "ParametrosGerais");
            // Access time is accepted from 1 to 99.
            parametro.AddValor("01", 0x00);
            parametro.AddValor("99", 0x00);
            parametros.Add(parametro);

            //Dados Cracha
            parametro = ParametrosConfiguracoes.AddParametro("TipoLeitor", 0, "INFRAVERMELHO", TipoParametro.Texto, 0x01, 0x0015, "Cracha");
            parametro.Secao = "Cracha";
            parametro.AddValor("INFRAVERMELHO", 0x00);
            parametro.AddValor("PROXIMIDADE", 0x01);
            parametros.Add(parametro);

            parametro = ParametrosConfiguracoes.AddParametro("TipoCodigoCracha", 0, "25", TipoParametro.Evento, 0x01, 0x0016, "Cracha");
            parametro.Secao = "Cracha";
            parametro.AddValor("25", 0x00);
            parametro.AddValor("39", 0x01);
            parametro.AddValor("25C", 0x02);
            parametro.AddValor("ABA", 0x03);
            parametro.AddValor("WI", 0x04);
            // Evento entries leave validation to the attached handler, which writes the entry's
            // bytes itself.
            parametro.OnValidaParametro += new ValidaParametro(ValidarTipoCodigoCracha);
            parametros.Add(parametro);

            parametro = ParametrosConfiguracoes.AddParametro("NumeroDigitosCracha", 0, "10", TipoParametro.Evento, 0x01, 0x0014, "Cracha");
            parametro.Secao = "Cracha";
            parametro.OnValidaParametro += new ValidaParametro(ValidarNumeroDigitoCracha);
            parametros.Add(parametro);

            parametro = ParametrosConfiguracoes.AddParametro("DigitoVerificador", 0, "DESABILITADO", TipoParametro.Evento, 0x01, 0x0017, "Cracha");
            parametro.Secao = "Cracha";
            parametro.AddValor("DESABILITADO", 0x00);
            parametro.AddValor("MODULO10", 0x01);
            parametro.AddValor("MODULO10-1", 0x02);
            parametro.AddValor("MODULO11", 0x03);
            parametro.AddValor("MODULO11-1", 0x04);
            parametro.OnValidaParametro += new ValidaParametro(ValidarDigitoVerificador);
            parametros.Add(parametro);

            parametro = ParametrosConfiguracoes.AddParametro("ValidaQuantidadeDigitos", 0, "NAO", TipoParametro.Texto, 0x01, 0x0018, "Cracha");
            parametro.Secao = "Cracha";
            parametro.AddValor("NAO", 0x00);
            parametro.AddValor("SIM", 0x01);
            parametros.Add(parametro);

            // The default mask is D01 through D16, which the handler turns into bytes 0xD0 through
            // 0xDF.
            parametro = ParametrosConfiguracoes.AddParametro("MascaraCracha", 48, "D01D02D03D04D05D06D07D08D09D10D11D12D13D14D15D16",
                                                             TipoParametro.Evento, 0x10, 0x0019, "Cracha");
            parametro.OnValidaParametro += new ValidaParametro(ValidarCracha);
            parametros.Add(parametro);

            // The default file name is only used when the code type is 25C; otherwise the handler
            // returns before reading it.
            parametro = ParametrosConfiguracoes.AddParametro("VetorCriptografia", 11, "Cliente.cfg", TipoParametro.Evento, 0x0C, 0x0029,
                                                             "Cracha");
            parametro.OnValidaParametro += new ValidaParametro(ValidarArquivoCriptografia);
            parametros.Add(parametro);


            //Dados Horário verão
            parametro = ParametrosConfiguracoes.AddParametro("InicioVerao", 5, "00/00", TipoParametro.DataDiaMes, 0x02, 0x0035,
                                                             "HorarioVerao");
            parametros.Add(parametro);

            parametro = ParametrosConfiguracoes.AddParametro("FimVerao", 5, "00/00", TipoParametro.DataDiaMes, 0x02, 0x0037,
                                                             "HorarioVerao");
            parametros.Add(parametro);

            //Configurações dos periféricos
            parametro = ParametrosConfiguracoes.AddParametro("Leitor1", 0, "ENTRADASAIDA", TipoParametro.Texto, 0x01, 0x0039,
                                                             "Perifericos");
            parametro.AddValor("DESATIVADO", 0x00);
            parametro.AddValor("ENTRADASAIDA", 0x01);
            parametro.AddValor("ENTRADA", 0x02);
            parametro.AddValor("SAIDA", 0x03);
            parametro.AddValor("SAIDAENTRADA", 0x04);
            parametro.AddValor("AUTOMATICO", 0x05);
            parametro.AddValor("PERGUNTA", 0x06);
            parametros.Add(parametro);

            parametro = ParametrosConfiguracoes.AddParametro("Leitor2", 0, "SAIDA", TipoParametro.Texto, 0x01, 0x003A, "Perifericos");
            parametro.AddValor("DESATIVADO", 0x00);
            parametro.AddValor("ENTRADASAIDA", 0x01);
            parametro.AddValor("ENTRADA", 0x02);
            parametro.AddValor("SAIDA", 0x03);
            parametro.AddValor("SAIDAENTRADA", 0x04);
            parametro.AddValor("AUTOMATICO", 0x05);
            parametro.AddValor("PERGUNTA", 0x06);
            parametros.Add(parametro);

            parametro = ParametrosConfiguracoes.AddParametro("Biometria1", 0, "ENTRADASAIDA", TipoParametro.Texto, 0x01, 0x003B, "Perifericos");
            parametro.AddValor("DESATIVADO", 0x00);
            parametro.AddValor("ENTRADASAIDA", 0x01);
            parametro.AddValor("ENTRADA", 0x02);
            parametro.AddValor("SAIDA", 0x03);
            parametro.AddValor("SAIDAENTRADA", 0x04);
            parametro.AddValor("AUTOMATICO", 0x05);
            parametro.AddValor("PERGUNTA", 0x06);
            parametros.Add(parametro);

            parametro = ParametrosConfiguracoes.AddParametro("Biometria2", 0, "DESATIVADO", TipoParametro.Texto, 0x01, 0x003C,
                                                             "Perifericos");
            parametro.AddValor("DESATIVADO", 0x00);
            parametro.AddValor("ENTRADASAIDA", 0x01);
            parametro.AddValor("ENTRADA", 0x02);
            parametro.AddValor("SAIDA", 0x03);
            parametro.AddValor("SAIDAENTRADA", 0x04);
            parametro.AddValor("AUTOMATICO", 0x05);
            parametro.AddValor("PERGUNTA", 0x06);
            parametros.Add(parametro);

            parametro = ParametrosConfiguracoes.AddParametro("Teclado", 0, "PERGUNTA", TipoParametro.Texto, 0x01, 0x003D,
                                                             "Perifericos");
            // No DESATIVADO word is listed here, so the file cannot select 0x00 for the keypad.
            parametro.AddValor("ENTRADASAIDA", 0x01);
            parametro.AddValor("ENTRADA", 0x02);
            parametro.AddValor("SAIDA", 0x03);
            parametro.AddValor("SAIDAENTRADA", 0x04);
            parametro.AddValor("AUTOMATICO", 0x05);
            parametro.AddValor("PERGUNTA", 0x06);
            parametros.Add(parametro);

            // Registered under ParametrosGerais although it follows the peripheral entries; only
            // its section, not its place in the list, decides where it is read from.
            parametro = ParametrosConfiguracoes.AddParametro("TimeoutConexaoAtiva", 2, "02", TipoParametro.Bcd, 0x01, 0x003E, "ParametrosGerais");
            parametro.AddValor("01", 0x00);
            parametro.AddValor("99", 0x00);
            parametros.Add(parametro);

            parametro = ParametrosConfiguracoes.AddParametro("ReconhecimentoRemotoDigital", 0, "NAO", TipoParametro.Texto, 0x01, 0x003F, "ParametrosGerais");
            parametro.AddValor("NAO", 0x00);
            parametro.AddValor("SIM", 0x01);
            parametros.Add(parametro);

        }
        
        /// <summary>
        /// Rebuilds the parameter table, reads each value from the file or takes its default, and
        /// validates it by type. It stops at the first failure with a logged reason and returns
        /// false. Every case writes the resulting bytes into the entry's ValorLidoArquivo for
        /// AtualizarArquivo to copy. The success message is logged only after all entries pass.
        /// </summary>
        private bool ValidarArquivo(string arquivo)
        {
            string valueConfig;
            
            Brarerix.Util.IniFile iniFile = null;

            // Esse trecho do código foi colocado para que fosse possivel utilizar um comando de Atualizar Configuração
            // sem exigir um arquivo em branco
            if (!String.IsNullOrEmpty(arquivo))
            {
                // With no file, iniFile stays null and every entry falls back to its default
                // further down.
                iniFile = new Brarerix.Util.IniFile(arquivo);
            }

            // Clearing and re-registering discards bytes left from an earlier call, so each run
            // starts from the registered defaults.
            parametros.Clear();
            ConfigurarParametros();

            for (int x = 0; x < parametros.Count; x++)
            {
                //Valida se o valor informado esta de acordo.
                if (iniFile != null)
                {
                    // A missing key yields the entry's ValorPadraoArquivo, so a partial file is
                    // completed with defaults.
                    valueConfig = iniFile.IniReadValue(parametros[x].Secao, parametros[x].Nome, parametros[x].ValorPadraoArquivo);
                }
                else
                {
                    valueConfig = parametros[x].ValorPadraoArquivo;
                }

                switch (parametros[x].TipoParametroArquivo)
                {
                    case TipoParametro.Hexa:

                        // Hexa values must have exactly the configured length and then match one
                        // of the listed values.
                        if (valueConfig.Length != parametros[x].TamanhoArquivo)
                        {
                            comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                                      "Campo: {1} Motivo: {2}",
                                                                      arquivo, parametros[x].Nome, "Tamanho inválido."));

                            return false;
                        }

                        if (parametros[x].Valores.Count > 0)
                        {
                            bool encontrarParametro = false;
                            for (int y = 0; y < parametros[x].Valores.Count; y++)
                            {
                                if (parametros[x].Valores[y].ValorValido.Equals(valueConfig, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    encontrarParametro = true;
                                    parametros[x].ValorLidoArquivo[0] = parametros[x].Valores[y].ValorMemoria;
                                    break;
                                }
                            }

                            if (!encontrarParametro)
                            {
                                comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                                          "Campo: {1} Motivo: {2}",
                                                                          arquivo, parametros[x].Nome, "Valor inválido."));
                                return false;
                            }
                        }

                        break;

                    case TipoParametro.Bcd:

                        // Bcd values only have a minimum length; the numeric range from Valores[0]
                        // and Valores[1] then bounds them. Example for TimeOutRespostaSoftware:
                        // "5" fails the length check, "100" fails the range, and "07" is stored
                        // through InttoBcd.
                        if (valueConfig.Length < parametros[x].TamanhoArquivo)
                        {
                            comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                                      "Campo: {1} Motivo: {2}",
                                                                      arquivo, parametros[x].Nome, "Tamanho inválido."));
                            return false;
                        }

                        try
                        {
                            // Both the value and the bounds are compared as numbers, so "05" and
                            // "5" parse to the same value.
                            if ((Convert.ToInt64(valueConfig) < Convert.ToInt64(parametros[x].Valores[0].ValorValido)) ||
                                 (Convert.ToInt64(valueConfig) > Convert.ToInt64(parametros[x].Valores[1].ValorValido)))
                            {
                                comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                                          "Campo: {1} Motivo: {2}",
                                                                          arquivo, parametros[x].Nome, "Valor inválido."));
                                return false;
                            }

                            parametros[x].ValorLidoArquivo = Brarerix.Util.Conversor.InttoBcd(Convert.ToInt64(valueConfig),
                                                                                                     parametros[x].TamanhoMemoria);
                        }
                        catch (Exception)
                        {
                            // Reached for text such as "1A", or for any other conversion error,
                            // and reported as not an integer.
                            comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                                      "Campo: {1} Motivo: {2}",
                                                                      arquivo, parametros[x].Nome, "Não é um valor inteiro."));
                            return false;
                        }
                        break;

                    case TipoParametro.Texto:

                        // A Texto length is only enforced when the configured length is non-zero.
                        if ((parametros[x].TamanhoArquivo > 0) && (valueConfig.Length != parametros[x].TamanhoArquivo))
                        {
                            comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                                      "Campo: {1} Motivo: {2}",
                                                                      arquivo, parametros[x].Nome, "Tamanho inválido."));

                            return false;
                        }

                        if (parametros[x].Valores.Count > 0)
                        {
                            bool encontrarParametro = false;
                            for (int y = 0; y < parametros[x].Valores.Count; y++)
                            {
                                // The match ignores case, so "sim" selects the same byte as "SIM".
                                if (parametros[x].Valores[y].ValorValido.Equals(valueConfig, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    encontrarParametro = true;
                                    parametros[x].ValorLidoArquivo[0] = parametros[x].Valores[y].ValorMemoria;
                                    break;
                                }
                            }

                            if (!encontrarParametro)
                            {
                                comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                                          "Campo: {1} Motivo: {2}",
                                                                          arquivo, parametros[x].Nome, "Valor inválido."));
                                return false;
                            }
                        }

                        break;

                    case TipoParametro.DataDiaMes:
                        {
                            // Expects dd/mm: five characters with '/' at index 2, a day from 0 to
                            // 31 and a month from 0 to 12. Day and month each become one byte
                            // through InttoBcd with size 1, at indexes 0 and 1.
                            if (valueConfig.Length != parametros[x].TamanhoArquivo)
                            {
                                comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                                          "Campo: {1} Motivo: {2}",
                                                                          arquivo, parametros[x].Nome, "Tamanho inválido."));
                                return false;
                            }

                            try
                            {
                                if (valueConfig.Substring(2, 1) != "/")
                                {
                                    comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                                              "Campo: {1} Motivo: {2}",
                                                                              arquivo, parametros[x].Nome, "Valor inválido."));
                                    return false;
                                }

                                if ((Convert.ToInt16(valueConfig.Substring(0, 2)) < 0) || (Convert.ToInt64(valueConfig.Substring(0, 2)) > 31))
                                {
                                    comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                                              "Campo: {1} Motivo: {2}",
                                                                              arquivo, parametros[x].Nome, "Dia inválido."));
                                    return false;
                                }

                                if ((Convert.ToInt16(valueConfig.Substring(3, 2)) < 0) || (Convert.ToInt64(valueConfig.Substring(3, 2)) > 12))
                                {
                                    comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                                              "Campo: {1} Motivo: {2}",
                                                                              arquivo, parametros[x].Nome, "Mês inválido."));
                                    return false;
                                }

                                byte[] valorInt = new byte[0];
                                valorInt = Brarerix.Util.Conversor.InttoBcd(Convert.ToInt16(valueConfig.Substring(0, 2)), 0x01);
                                parametros[x].ValorLidoArquivo[0] = valorInt[0];

                                valorInt = Brarerix.Util.Conversor.InttoBcd(Convert.ToInt16(valueConfig.Substring(3, 2)), 0x01);
                                parametros[x].ValorLidoArquivo[1] = valorInt[0];
                            }
                            catch (Exception)
                            {
                                comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                                          "Campo: {1} Motivo: {2}",
                                                                          arquivo, parametros[x].Nome, "Não é um valor inteiro."));
                                return false;
                            }

                            break;
                        }

                    case TipoParametro.Data:
                        {
                            // Expects dd/mm/yy: eight characters with '/' at indexes 2 and 5, a
                            // day from 0 to 31, a month from 0 to 12 and a two-digit year. Day,
                            // month and year each go into one byte, at indexes 0, 1 and 2.
                            if (valueConfig.Length != parametros[x].TamanhoArquivo)
                            {
                                comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                                          "Campo: {1} Motivo: {2}",
                                                                          arquivo, parametros[x].Nome, "Tamanho inválido."));
                                return false;
                            }

                            try
                            {
                                if ((valueConfig.Substring(2, 1) != "/") ||
                                    (valueConfig.Substring(5, 1) != "/"))
                                {
                                    comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                                              "Campo: {1} Motivo: {2}",
                                                                              arquivo, parametros[x].Nome, "Valores inválidos."));
                                    return false;
                                }

                                if ((Convert.ToInt64(valueConfig.Substring(0, 2)) < 0) || (Convert.ToInt64(valueConfig.Substring(0, 2)) > 31))
                                {
                                    comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                                              "Campo: {1} Motivo: {2}",
                                                                              arquivo, parametros[x].Nome, "Dia inválido."));
                                    return false;
                                }

                                if ((Convert.ToInt64(valueConfig.Substring(3, 2)) < 0) || (Convert.ToInt64(valueConfig.Substring(3, 2)) > 12))
                                {
                                    comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                                              "Campo: {1} Motivo: {2}",
                                                                              arquivo, parametros[x].Nome, "Mês inválido."));
                                    return false;
                                }

                                if ((Convert.ToInt64(valueConfig.Substring(6, 2)) < 0) || (Convert.ToInt64(valueConfig.Substring(6, 2)) > 2060))
                                {
                                    comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                                              "Campo: {1} Motivo: {2}",
                                                                              arquivo, parametros[x].Nome, "Ano inválido."));
                                    return false;
                                }

                                byte[] valorInt = new byte[0];
                                Int16 valorInt16 = Convert.ToInt16(valueConfig.Substring(0, 2));
                                valorInt = Brarerix.Util.Conversor.InttoBcd(valorInt16, 0x01);
                                parametros[x].ValorLidoArquivo[0] = valorInt[0];

                                valorInt16 = Convert.ToInt16(valueConfig.Substring(3, 2));
                                valorInt = Brarerix.Util.Conversor.InttoBcd(valorInt16, 0x01);
                                parametros[x].ValorLidoArquivo[1] = valorInt[0];

                                valorInt16 = Convert.ToInt16(valueConfig.Substring(6, 2));
                                valorInt = Brarerix.Util.Conversor.InttoBcd(valorInt16, 0x01);
                                parametros[x].ValorLidoArquivo[2] = valorInt[0];
                            }
                            catch (Exception)
                            {
                                // Non-numeric parts such as "aa/01/24" throw during conversion and
                                // end up here.
                                comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                                          "Campo: {1} Motivo: {2}",
                                                                          arquivo, parametros[x].Nome, "Não é um valor inteiro."));
                                return false;
                            }


                            break;
                        }

                    case TipoParametro.Evento:

                        // Evento entries skip the length check when their configured length is 0.
                        if (valueConfig.Length != parametros[x].TamanhoArquivo && parametros[x].TamanhoArquivo != 0)
                        {
                            comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo de atualização {0} esta inválido. " +
                                                                                      "Campo: {1} Motivo: {2}",
                                                                      arquivo, parametros[x].Nome, "Tamanho inválido."));
                            return false;
                        }

                        // The handler logs its own reason, so nothing is logged here when it
                        // fails.
                        if (!parametros[x].ValidarParametro(valueConfig))
                        {
                            return false;
                        }

                        break;
                }
            }

            // Reached only when every registered entry has passed.
            comunicadorObjetos.LogEventos.AdicionarInformacao(String.Format("O arquivo, {0}, foi validado com sucesso.", arquivo));
            return true;
        }

        /// <summary>
        /// Entry point: resolves the configuration file, validates it and fills one data page. A
        /// missing file is not an error; arquivo becomes empty and every parameter takes its
        /// default. Returns 0x65 when validation fails, with paginas already cleared, and 0x00 on
        /// success.
        /// </summary>
        public int AtualizarArquivo(string caminhoArquivo, string nomeArquivo, Paginas paginas)
        {
            int paginaAdicionada = 0x108;
            bool arquivoLocalExistente;

            // The existence result decides between reading the file and using defaults only.
            arquivoLocalExistente = Util.VerificarExisteArquivo(caminhoArquivo, nomeArquivo, comunicadorObjetos.LogEventos);

            // Reset before the check, so a path from an earlier call is never reused.
            arquivo = "";
            if (arquivoLocalExistente)
            {
                arquivo = Util.PutSlash(caminhoArquivo) + nomeArquivo;
            }

            // Cleared before validation, so a failure leaves no pages from a previous run.
            paginas.Clear();

            if (!ValidarArquivo(arquivo))
                return (0x65);

            int posicao;

            // Adds the page identified as 0x108, and ComandoDados marks the page set as a
            // configuration update.
            posicao = paginas.AdicionaPagina(paginaAdicionada);
            paginas.ComandoDados = (byte)TipoAtualizacao.Configuracoes;

            for (int x = 0; x < parametros.Count; x++)
            {
                // Each entry's bytes are copied into the page at its PosicaoMemoria offset.
                // Copying follows list order, so where two ranges overlap the later entry's bytes
                // are the ones that remain.
                parametros[x].ValorLidoArquivo.CopyTo(paginas[posicao].DadosPagina, parametros[x].PosicaoMemoria);
            }

            return 0x00;
        }

        /// <summary>
        /// Must be called before AtualizarArquivo, because every handler and validation step logs
        /// through this object's LogEventos.
        /// </summary>
        public void SetcomunicadorObjetos(ComunicadorObjetos comunicadorObjetos)
        {
            this.comunicadorObjetos = comunicadorObjetos;
        }
    }
}
