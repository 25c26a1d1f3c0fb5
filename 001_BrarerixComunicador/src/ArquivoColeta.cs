/*
 * Writes collected access records as delimited text lines, one line per record, into a collection
 * file for one piece of equipment. The constructor opens the file for appending, or creates it. It
 * then loads the field layout from PersonalizacaoColetaDalrorel.xml in the application folder, or
 * builds a default layout in memory when that file is absent. AdicionarRegistro walks the layout's
 * field rows in order, has MontaValorCampo render each field from the record, and joins them with
 * the configured separator. Lines stay buffered until SalvarArquivo flushes or FecharArquivo
 * closes. Public methods return 0 on success, 2 on an exception and
 * RESULTADO.FALHACOLETA_FALHAARQUIVO when no file was opened.
 */
using System;
using System.IO;
using System.Reflection;
using Brarerix.LogEventos;
using System.Data;

namespace Brarerix.Comunicador
{
    class ArquivoColeta
    {
        /// <summary>
        /// Null when the target directory is missing or opening failed; each public method checks
        /// it and returns RESULTADO.FALHACOLETA_FALHAARQUIVO instead of writing.
        /// </summary>
        private StreamWriter stream;
        /// <summary>
        /// Equipment serial, used in log messages and as the value written for the Coletor field.
        /// </summary>
        private string numEquipamento;
        private Log logEventos;
        /// <summary>
        /// Chooses between the HHmm and HHmmss default time layouts; it only has an effect when
        /// MontaXMLPadrao builds the default layout, not when the XML file is loaded.
        /// </summary>
        private bool HabilitaSegundos = false;

        /// <summary>
        /// Application folder with the trailing separator added by Util.PutSlash, so the XML file
        /// name can be appended directly.
        /// </summary>
        string caminhoAplicacao = Util.PutSlash(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
        /// <summary>
        /// Layout read by AdicionarRegistro: Tables[0] row 0 holds the Separador and Tables[1]
        /// lists the fields in output order. The code addresses the tables by index, so a loaded
        /// XML has to keep Geral before Campos.
        /// </summary>
        DataSet dadosPersonalizacao = new DataSet();

        /// <summary>
        /// HabilitaSegundos is stored before MontaXMLPadrao can run, because the default time
        /// fields read it.
        /// </summary>
        public ArquivoColeta(string nomeArquivo, string numSerie, Log logEventos, bool HabilitaSegundos = false)
        {
            this.numEquipamento = numSerie;
            this.logEventos = logEventos;
            this.HabilitaSegundos = HabilitaSegundos;

            // A missing directory is logged and leaves stream null rather than throwing, so the
            // caller gets an object whose methods all report a file failure.
            DirectoryInfo diretorio = new DirectoryInfo(Path.GetDirectoryName(nomeArquivo));
            if (!diretorio.Exists)
            {
                logEventos.AdicionarErro(string.Format("O diretório {0} informado para o equipamento {1} não foi localizado.", Path.GetDirectoryName(nomeArquivo), numEquipamento));
                stream = null;
                return;
            }

            try
            {
                if (!File.Exists(nomeArquivo))
                {
                    // New files are created and existing files are appended to; both are written
                    // with Encoding.Default.
                    stream = new StreamWriter(File.Create(nomeArquivo), System.Text.Encoding.Default);
                }
                else
                {
                    stream = new StreamWriter(nomeArquivo, true, System.Text.Encoding.Default);
                }
                // With AutoFlush off, written lines stay in the writer's buffer until
                // SalvarArquivo or FecharArquivo runs.
                stream.AutoFlush = false;

                // The layout is read for each instance; when the XML is absent the default layout
                // is built in memory only and nothing is written to disk.
                if (Util.VerificarExisteArquivo(caminhoAplicacao, "PersonalizacaoColetaDalrorel.xml", this.logEventos))
                {
                    dadosPersonalizacao.ReadXml(caminhoAplicacao  + "PersonalizacaoColetaDalrorel.xml");
                }
                else
                {
                    dadosPersonalizacao.DataSetName = "PersonalizacaoColetaDalrorel";
                    MontaXMLPadrao();
                }
            }
            catch(Exception ex)
            {
                // Any failure here closes the partly opened writer and leaves stream null before
                // the exception is logged and rethrown to the caller.
                if (stream != null)
                    stream.Close();
                stream = null;
                logEventos.AdicionarExcecao(string.Format("Erro ao criar\u0007brir o arquivo {0} do equipamento {1}.", nomeArquivo, numEquipamento), ex);
                throw ex;
            }
        }

        /// <summary>
        /// Builds the default layout: a Geral table with ';' as separator and a Campos table with
        /// ten fields in output order (CRACHA, DataRegistro, HorarioRegistro, Coletor,
        /// TipoRegistro, FonteRegistro, SentidoPassagem, InformacaoGiro, DataColeta,
        /// HorarioColeta). The columns are added without a type, so Digitos is stored as text and
        /// parsed back by MontaValorCampo.
        /// </summary>
        private void MontaXMLPadrao()
        {
            DataTable table;
            DataRow row;

            table = dadosPersonalizacao.Tables.Add("Geral");
            table.Columns.Add("Separador");
            // The DataSet is empty when this runs, so Tables[0] is the Geral table just added and
            // Tables[1] below is Campos.
            row = dadosPersonalizacao.Tables[0].NewRow();
            row["Separador"] = ";";
            dadosPersonalizacao.Tables[0].Rows.Add(row);

            table = dadosPersonalizacao.Tables.Add("Campos");
            table.Columns.Add("Nome");
            table.Columns.Add("Digitos");
            table.Columns.Add("Tipo");
            table.Columns.Add("Formato");
            table.Columns.Add("Valor_Separador");

            row = dadosPersonalizacao.Tables[1].NewRow();
            row["Nome"] = "CRACHA";
            row["Digitos"] = 16;
            row["Tipo"] = "Inteiro";
            row["Formato"] = "";
            row["Valor_Separador"] = "";
            dadosPersonalizacao.Tables[1].Rows.Add(row);

            row = dadosPersonalizacao.Tables[1].NewRow();
            row["Nome"] = "DataRegistro";
            row["Digitos"] = 10;
            row["Tipo"] = "Data";
            row["Formato"] = "ddMMyyyy";
            row["Valor_Separador"] = "/";
            dadosPersonalizacao.Tables[1].Rows.Add(row);


            // With seconds the time renders as HH:mm:ss, otherwise as HH:mm; Digitos does not cut
            // or pad Data fields.
            if (HabilitaSegundos)
            {
                row = dadosPersonalizacao.Tables[1].NewRow();
                row["Nome"] = "HorarioRegistro";
                row["Digitos"] = 7;
                row["Tipo"] = "Data";
                row["Formato"] = "HHmmss";
                row["Valor_Separador"] = ":";
                dadosPersonalizacao.Tables[1].Rows.Add(row);
            }
            else
            {
                row = dadosPersonalizacao.Tables[1].NewRow();
                row["Nome"] = "HorarioRegistro";
                row["Digitos"] = 5;
                row["Tipo"] = "Data";
                row["Formato"] = "HHmm";
                row["Valor_Separador"] = ":";
                dadosPersonalizacao.Tables[1].Rows.Add(row);
            }
            

            row = dadosPersonalizacao.Tables[1].NewRow();
            row["Nome"] = "Coletor";
            row["Digitos"] = 4;
            row["Tipo"] = "Inteiro";
            row["Formato"] = "";
            row["Valor_Separador"] = "";
            dadosPersonalizacao.Tables[1].Rows.Add(row);

            row = dadosPersonalizacao.Tables[1].NewRow();
            row["Nome"] = "TipoRegistro";
            row["Digitos"] = 1;
            row["Tipo"] = "Inteiro";
            row["Formato"] = "";
            row["Valor_Separador"] = "";
            dadosPersonalizacao.Tables[1].Rows.Add(row);

            
            row = dadosPersonalizacao.Tables[1].NewRow();
            row["Nome"] = "FonteRegistro";
            row["Digitos"] = 1;
            row["Tipo"] = "Inteiro";
            row["Formato"] = "";
            row["Valor_Separador"] = "";
            dadosPersonalizacao.Tables[1].Rows.Add(row);

            row = dadosPersonalizacao.Tables[1].NewRow();
            row["Nome"] = "SentidoPassagem";
            row["Digitos"] = 1;
            row["Tipo"] = "AlfaNumerico";
            row["Formato"] = "";
            row["Valor_Separador"] = "";
            dadosPersonalizacao.Tables[1].Rows.Add(row);

            row = dadosPersonalizacao.Tables[1].NewRow();
            row["Nome"] = "InformacaoGiro";
            row["Digitos"] = 1;
            row["Tipo"] = "Inteiro";
            row["Formato"] = "";
            row["Valor_Separador"] = "";
            dadosPersonalizacao.Tables[1].Rows.Add(row);

            row = dadosPersonalizacao.Tables[1].NewRow();
            row["Nome"] = "DataColeta";
            row["Digitos"] = 10;
            row["Tipo"] = "Data";
            row["Formato"] = "ddMMyyyy";
            row["Valor_Separador"] = "/";
            dadosPersonalizacao.Tables[1].Rows.Add(row);

            if (HabilitaSegundos)
            {
                row = dadosPersonalizacao.Tables[1].NewRow();
                row["Nome"] = "HorarioColeta";
                row["Digitos"] = 7;
                row["Tipo"] = "Data";
                row["Formato"] = "HHmmss";
                row["Valor_Separador"] = ":";
                dadosPersonalizacao.Tables[1].Rows.Add(row);
            }
            else
            {
                row = dadosPersonalizacao.Tables[1].NewRow();
                row["Nome"] = "HorarioColeta";
                row["Digitos"] = 5;
                row["Tipo"] = "Data";
                row["Formato"] = "HHmm";
                row["Valor_Separador"] = ":";
                dadosPersonalizacao.Tables[1].Rows.Add(row);
                }

            }

        /// <summary>
        /// Flushes buffered lines to disk without closing, so more records can still be added
        /// afterwards.
        /// </summary>
        public int SalvarArquivo()
        {
            try
            {
                if (stream == null)
                {
                    logEventos.AdicionarErro(string.Format("O Arquivo para o equipamento {0} não foi corretamente criado.", numEquipamento));
                    return RESULTADO.FALHACOLETA_FALHAARQUIVO;
                }

                stream.Flush();
                return 0;
            }
            catch (Exception ex)
            {
                logEventos.AdicionarExcecao(string.Format("Erro ao salvar o arquivo de coleta do equipamento {0}.", numEquipamento), ex);
                return 2;
            }
        }

        /// <summary>
        /// Closing also flushes the buffer; stream is not cleared, so later writes hit the
        /// exception path and return 2.
        /// </summary>
        public int FecharArquivo()
        {
            try
            {
                if (stream == null)
                {
                    // Unlike SalvarArquivo, this returns the failure code without logging.
                    return RESULTADO.FALHACOLETA_FALHAARQUIVO;
                }
                
                stream.Close();
                return 0;
            }
            catch (Exception ex)
            {
                logEventos.AdicionarExcecao(string.Format("Erro ao encerrar o arquivo de coleta do equipamento {0}.", numEquipamento), ex);
                return 2;
            }
        }

        /// <summary>
        /// Renders one record as a single line: each field row is formatted in Campos order and
        /// followed by the separator, then the trailing separator is removed. Example with ';':
        /// fields A, B and C give 'A;B;C;' and then 'A;B;C'.
        /// </summary>
        public int AdicionarRegistro(RegistroAcesso registro)
        {
            try
            {
                if (stream == null)
                {
                    return RESULTADO.FALHACOLETA_FALHAARQUIVO;
                }

                DataRow dt;
                dt = dadosPersonalizacao.Tables[0].Rows[0];

                string valorSeparador = dt["separador"].ToString();

                string LinhaArquivo = "";

                for (int i = 0; i < dadosPersonalizacao.Tables[1].Rows.Count; i++)
                {
                    LinhaArquivo += MontaValorCampo(dadosPersonalizacao.Tables[1].Rows[i], registro) + valorSeparador;
                }

                // Only the final character is compared with the separator text, which removes the
                // trailing separator when it is a single character such as the default ';'. An
                // empty Campos table leaves the line empty, and reading its last character throws,
                // which the catch turns into 2.
                if (LinhaArquivo[LinhaArquivo.Length -1].ToString().Equals(valorSeparador))
                {
                    LinhaArquivo = LinhaArquivo.Remove(LinhaArquivo.Length - 1);
                }

                stream.WriteLine(LinhaArquivo);
                return 0;
            }
            catch (Exception ex)
            {
                logEventos.AdicionarExcecao(string.Format("Erro ao adicionar um registro ao arquivo de coleta do equipamento {0}.", numEquipamento), ex);
                return 2;
            }
        }

        /// <summary>
        /// Formats one field from its layout row, with Tipo picking the rule. Inteiro values keep
        /// their rightmost Digitos characters or are left-padded with zeros. AlfaNumerico values
        /// are cut the same way or left-padded with spaces. Data values use the row's Formato after
        /// separators are inserted. Names and types match case-insensitively. A name not known for
        /// its type yields an empty value, which is still padded for Inteiro and AlfaNumerico, and
        /// an unknown Tipo yields an empty string.
        /// </summary>
        private string MontaValorCampo(DataRow row, RegistroAcesso registro)
        {
            string nomeCampo, tipoCampo, stringValor = "", formatoCampo = "";

            nomeCampo = row["Nome"].ToString();
            tipoCampo = row["Tipo"].ToString();
            // Digitos must parse as an integer; otherwise the exception reaches AdicionarRegistro,
            // which logs it and returns 2.
            int posicaoCorte, quantidadeDigitos = int.Parse(row["Digitos"].ToString());

            if (tipoCampo.Equals("Inteiro", StringComparison.CurrentCultureIgnoreCase) == true)
            {
                if (nomeCampo.Equals("Cracha", StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    stringValor = registro.Cracha;
                }

                if (nomeCampo.Equals("Coletor", StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    stringValor = numEquipamento;
                }

                if (nomeCampo.Equals("TipoRegistro", StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    stringValor = registro.TipoRegistro.ToString();
                }

                if (nomeCampo.Equals("FonteRegistro", StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    stringValor = registro.FonteRegistro.ToString();
                }

                if (nomeCampo.Equals("InformacaoGiro", StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    stringValor = registro.Giro.ToString();
                }

                // Example with Digitos 4: serial '123456' becomes '3456', and '7' becomes '0007'.
                if (stringValor.Length > quantidadeDigitos)
                {
                    posicaoCorte = stringValor.Length - quantidadeDigitos;
                    stringValor = stringValor.Substring(posicaoCorte, quantidadeDigitos);
                }
                else if (stringValor.Length < quantidadeDigitos)
                {
                    stringValor = stringValor.PadLeft(quantidadeDigitos, '0');
                }
            }

            if (tipoCampo.Equals("AlfaNumerico", StringComparison.CurrentCultureIgnoreCase) == true)
            {
                if (nomeCampo.Equals("SentidoPassagem", StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    stringValor = registro.Sentido;
                }

                // A FIXO field writes the text held in Valor_Separador as a constant column, cut
                // or space-padded to Digitos.
                if (nomeCampo.Equals("FIXO", StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    stringValor = row["Valor_Separador"].ToString();
                }

                if (stringValor.Length > quantidadeDigitos)
                {
                    posicaoCorte = stringValor.Length - quantidadeDigitos;
                    stringValor = stringValor.Substring(posicaoCorte, quantidadeDigitos);
                }
                else if (stringValor.Length < quantidadeDigitos)
                {
                    // Example with Digitos 3: 'E' becomes '  E'.
                    stringValor = stringValor.PadLeft(quantidadeDigitos, ' ');
                }
            }

            if (tipoCampo.Equals("Data", StringComparison.CurrentCultureIgnoreCase) == true)
            {
                formatoCampo = row["Formato"].ToString();
                // Formato is stored without separators, and they are inserted here. A format
                // containing yyyy is a date: 'ddMMyyyy' becomes 'dd/MMyyyy' and then 'dd/MM/yyyy',
                // while 'yyyyMMdd' becomes 'yyyy/MMdd' and then 'yyyy/MM/dd'. Anything else is a
                // time: 'HHmm' becomes 'HH:mm', and 'HHmmss' becomes 'HH:mmss' and then, being
                // longer than 5, 'HH:mm:ss'.
                if (formatoCampo.Contains("yyyy"))
                {
                    if (formatoCampo.Substring(0, 4).Equals("yyyy", StringComparison.CurrentCultureIgnoreCase) == true)
                    {
                        formatoCampo = formatoCampo.Insert(4, "/");
                        formatoCampo = formatoCampo.Insert(7, "/");
                    }
                    else
                    {
                        formatoCampo = formatoCampo.Insert(2, "/");
                        formatoCampo = formatoCampo.Insert(5, "/");
                    }
                }
                else
                {
                    formatoCampo = formatoCampo.Insert(2, ":");                    
                    if (formatoCampo.Length > 5)
                        formatoCampo = formatoCampo.Insert(5, ":");
                       
                }
                if (nomeCampo.Equals("DataRegistro", StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    // Under the invariant culture, '/' and ':' in the format render as those
                    // characters, and Replace then swaps them for the first character of
                    // Valor_Separador. Valor_Separador therefore must not be empty for Data
                    // fields, or indexing it throws and the record fails with 2.
                    stringValor = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:" + formatoCampo + "}", registro.DataHora);
                    stringValor = stringValor.Replace('/', row["Valor_Separador"].ToString()[0]);
                }

                if (nomeCampo.Equals("HorarioRegistro", StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    stringValor = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:" + formatoCampo + "}", registro.DataHora);
                    // Example: format 'HH:mm' at 9:05 with Valor_Separador 'h' gives '09h05'.
                    stringValor = stringValor.Replace(':', row["Valor_Separador"].ToString()[0]);
                }

                if (nomeCampo.Equals("DataColeta", StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    // DataColeta and HorarioColeta come from the local clock at the moment the
                    // line is built, not from the record.
                    stringValor = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:" + formatoCampo + "}", DateTime.Now);
                    stringValor = stringValor.Replace('/', row["Valor_Separador"].ToString()[0]);
                }

                if (nomeCampo.Equals("HorarioColeta", StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    stringValor = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:" + formatoCampo + "}", DateTime.Now);
                    stringValor = stringValor.Replace(':', row["Valor_Separador"].ToString()[0]);
                }
            }


            return stringValor;
        }
    }
}
