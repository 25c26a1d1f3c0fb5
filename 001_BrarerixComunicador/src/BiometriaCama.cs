/*
 * Reads and writes a binary file of employee badges and their fingerprint templates, named by
 * default after the device serial number with a .bcm extension. The file starts with a 10-byte
 * header of five little-endian UInt16 counts. One record per employee follows: 8 BCD badge bytes,
 * a one-byte template count and that many 500-byte templates. Writing runs CriarArquivo, then
 * setting the counts and GravarCabecalho, then GravarRegistro per employee and FecharArquivo.
 * Reading runs AbrirArquivoLeitura, LerCabecalho, then LerRegistro until it reports the end, and
 * FecharArquivo; both open methods zero the shared header counters.
 */
using System;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using Brarerix.LogEventos;
using System.Reflection;

namespace Brarerix.Comunicador
{
    class BiometriaCama
    {
        /// <summary>
        /// Header size in bytes: five UInt16 fields of 2 bytes each, as written by GravarCabecalho
        /// and checked by LerCabecalho.
        /// </summary>
        private const int TAM_CABECALHO = 10;
        public const int TAM_DIGITAL = 498;
        /// <summary>
        /// Bytes per fingerprint template in a record; readers consume exactly this many per
        /// template and writers size their buffers by it.
        /// </summary>
        public const int TAM_REGISTRO_BIO = 500;
        private const int QTD_MAX_DIGITAIS = 5;
        //Criando a classe Writer
        BinaryWriter sw;
        /// <summary>
        /// Each open method sets only its own stream, and FecharArquivo closes whichever of the two
        /// is set.
        /// </summary>
        BinaryReader sr;

        //Definição do cabeçalho
        private UInt16 qtdResponsaveis;
        private UInt16 qtdDigitais;
        private UInt16 qtdFuncionarios;
        private UInt16 qtdDigitaisPorFuncionario;
        private UInt16 tamanhoTemplate;

        /// <summary>
        /// Count of employee records already consumed by LerRegistro, compared against
        /// qtdFuncionarios to detect the end of the file.
        /// </summary>
        private short qtdFuncionariosLidos;
        private Log logEventos;
        private string caminhoArquivo;
        private string numeroSerie;

        public BiometriaCama(Log logEventos, string numSerie)
        {
            this.logEventos = logEventos;
            numeroSerie = numSerie;
        }

        public UInt16 QtdResponsaveis
        {
            get { return qtdResponsaveis; }
            set { qtdResponsaveis = value; }
        }

        public UInt16 QtdDigitais
        {
            get { return qtdDigitais; }
            set { qtdDigitais = value; }
        }

        public UInt16 QtdFuncionarios
        {
            get { return qtdFuncionarios; }
            set { qtdFuncionarios = value; }
        }

        public UInt16 QtdDigitaisPorFuncionario
        {
            get { return qtdDigitaisPorFuncionario; }
            set { qtdDigitaisPorFuncionario = value; }
        }

        public UInt16 TamanhoTemplate
        {
            get { return tamanhoTemplate; }
            set { tamanhoTemplate = value; }
        }

        /// <summary>
        /// Packs a string of decimal digits into BCD, two digits per byte. Big-endian keeps the
        /// digit order, so "1234" gives {0x12, 0x34}; little-endian takes digit pairs from the end,
        /// so the same input gives {0x34, 0x12}.
        /// </summary>
        public static byte[] ConvertToBinaryCodedDecimal(bool isLittleEndian, string bcdString)
        {
            Boolean isValidRequest = true;
            isValidRequest = isValidRequest && !string.IsNullOrEmpty(bcdString);
            // The input must be non-empty and made of an even number of decimal digits; anything
            // else raises ArgumentException.
            isValidRequest = isValidRequest && Regex.IsMatch(bcdString, @"^([0-9]{2})+$");
            byte[] bcdBytes;

            // Convert a BCD string to a byte array
            if (isValidRequest)
            {
                char[] chars = bcdString.ToCharArray();
                int byteArraySize = chars.Length / 2;
                bcdBytes = new byte[byteArraySize];
                if (isLittleEndian)
                {
                    for (int byteIndex = 0; byteIndex < byteArraySize; byteIndex++)
                    {
                        // With byteArraySize 2, byteIndex 0 reads chars[2] and chars[3], the last
                        // digit pair, and byteIndex 1 reads chars[0] and chars[1].
                        byte x = Byte.Parse(chars[(2 * (byteArraySize - 1)) - (2 * byteIndex)].ToString());
                        byte y = Byte.Parse(chars[(2 * (byteArraySize - 1)) - (2 * byteIndex) + 1].ToString());
                        // The first digit of the pair fills the high nibble and the second the low
                        // nibble.
                        bcdBytes[byteIndex] = (byte)(((byte)(x << 4)) | y);
                    }
                }
                else
                {
                    for (int byteIndex = 0; byteIndex < byteArraySize; byteIndex++)
                    {
                        byte x = Byte.Parse(chars[2 * byteIndex].ToString());
                        byte y = Byte.Parse(chars[2 * byteIndex + 1].ToString());
                        bcdBytes[byteIndex] = (byte)(((byte)(x << 4)) | y);
                    }
                }
            }
            else
            {
                throw new ArgumentException(string.Format("Input string ({0}) was invalid.", bcdString));
            }
            return bcdBytes;
        }

        /// <summary>
        /// Opens the file for writing, truncating an existing file so no old records survive, and
        /// resets all header counters.
        /// </summary>
        public void CriarArquivo(string pastaDestino, String nomeArquivo)
        {
            caminhoArquivo = pastaDestino;

            // An empty folder falls back to the folder of the running assembly; a given folder is
            // created if it is missing.
            if (String.IsNullOrEmpty(caminhoArquivo))
                caminhoArquivo = Path.GetDirectoryName(
                    Assembly.GetExecutingAssembly().Location);
            else
                Directory.CreateDirectory(caminhoArquivo);

            if (String.IsNullOrEmpty(nomeArquivo))
                nomeArquivo = String.Format("{0}.bcm", numeroSerie);

            // Joins folder and name with a backslash unless the folder already ends with one.
            nomeArquivo = caminhoArquivo + (caminhoArquivo.EndsWith("\\") == true ? "" : "\\") + nomeArquivo;

            if (File.Exists(nomeArquivo))
            {
                //Abrindo o arquivo para escrita
                sw = new BinaryWriter(File.Open(nomeArquivo, FileMode.Truncate), Encoding.GetEncoding(1252));
            }
            else
            {
                sw = new BinaryWriter(File.Open(nomeArquivo, FileMode.CreateNew), Encoding.GetEncoding(1252));
            }

            qtdResponsaveis = 0;
            qtdDigitais = 0;
            qtdFuncionarios = 0;
            qtdDigitaisPorFuncionario = 0;
            tamanhoTemplate = 0;

            qtdFuncionariosLidos = 0;
        }

        /// <summary>
        /// Opens an existing file read-only and resets the counters; a missing file raises
        /// FileNotFoundException carrying the full path.
        /// </summary>
        public void AbrirArquivoLeitura(string pastaDestino, String nomeArquivo)
        {
            caminhoArquivo = pastaDestino;

            if (String.IsNullOrEmpty(caminhoArquivo))
                caminhoArquivo = Path.GetDirectoryName(
                    Assembly.GetExecutingAssembly().Location);
            else
                Directory.Exists(caminhoArquivo);

            if (String.IsNullOrEmpty(nomeArquivo))
                nomeArquivo = String.Format("{0}.bcm", numeroSerie);

            nomeArquivo = caminhoArquivo + (caminhoArquivo.EndsWith("\\") == true ? "" : "\\") + nomeArquivo;

            if (File.Exists(nomeArquivo))
            {
                //Abrindo o arquivo para leitura
                sr = new BinaryReader(File.Open(nomeArquivo, FileMode.Open, FileAccess.Read), Encoding.GetEncoding(1252));
            }
            else
                throw new FileNotFoundException(string.Format("O arquivo {0} não existe.", nomeArquivo), nomeArquivo);

            qtdResponsaveis = 0;
            qtdDigitais = 0;
            qtdFuncionarios = 0;
            qtdDigitaisPorFuncionario = 0;
            tamanhoTemplate = 0;
            qtdFuncionariosLidos = 0;
        }

        /// <summary>
        /// Fills the counters from the start of the file. A file shorter than the header leaves
        /// every count at zero, so LerRegistro then reports the end at once.
        /// </summary>
        public void LerCabecalho()
        {
            qtdResponsaveis = 0;
            qtdDigitais = 0;
            qtdFuncionarios = 0;
            qtdDigitaisPorFuncionario = 0;
            tamanhoTemplate = 0;
            qtdFuncionariosLidos = 0;

            if (sr.BaseStream.Length < TAM_CABECALHO)
                return;

            //Lendo o cabeçalho
            qtdResponsaveis = (UInt16)sr.ReadInt16();
            // ReadInt16 followed by the cast keeps the same 16 bits in the default unchecked
            // context, so a stored value above 32767 comes back unchanged.
            qtdDigitais = (UInt16)sr.ReadInt16();
            qtdFuncionarios = (UInt16)sr.ReadInt16();
            qtdDigitaisPorFuncionario = (UInt16)sr.ReadInt16();
            tamanhoTemplate = (UInt16)sr.ReadInt16();
        }

        /// <summary>
        /// Reads one employee record into regFuncBio, replacing its templates. fimArquivo is true
        /// before reading once qtdFuncionarios records have been consumed, and after reading when
        /// that count is reached or the stream has no bytes left.
        /// </summary>
        public void LerRegistro(RegistroFuncionarioBioCama regFuncBio, out Boolean fimArquivo)
        {
            fimArquivo = qtdFuncionariosLidos >= qtdFuncionarios;

            if (fimArquivo)
                return;

            short quantidadeDigitaisRegFuncionario = 0;

            // The 8 badge bytes become 16 uppercase hex digits, e.g. bytes 00 00 00 00 00 12 34 56
            // give "0000000000123456", which undoes the BCD packing done in GravarRegistro.
            regFuncBio.Cracha = Regex.Replace(BitConverter.ToString(sr.ReadBytes(8)), "-", "").ToUpper();

            quantidadeDigitaisRegFuncionario = Convert.ToInt16(sr.ReadByte());
            qtdFuncionariosLidos++;

            regFuncBio.ApagarDigitais();

            for (int i = 0; i < quantidadeDigitaisRegFuncionario; i++)
            {
                // At the end of the stream ReadBytes returns a shorter array instead of throwing,
                // so a truncated file yields a short last template.
                regFuncBio.AddDigital(sr.ReadBytes(TAM_REGISTRO_BIO));
            }


            fimArquivo = qtdFuncionariosLidos >= qtdFuncionarios ? true : sr.BaseStream.Position >= sr.BaseStream.Length;
        }

        /// <summary>
        /// Reads the response layout: 8 badge bytes, one skipped byte and exactly one template per
        /// record, with the end decided only by stream position and never by the header counts.
        /// </summary>
        public void LerRegistroResp(RegistroFuncionarioBioCama regFuncBio, out Boolean fimArquivo)
        {
            try
            {
                fimArquivo = sr.BaseStream.Position >= sr.BaseStream.Length;

                if (fimArquivo)
                    return;

                regFuncBio.ApagarDigitais();

                regFuncBio.Cracha = Regex.Replace(BitConverter.ToString(sr.ReadBytes(8)), "-", "").ToUpper();
                // Lê um caractere do final do cracha.
                sr.ReadByte();

                regFuncBio.AddDigital(sr.ReadBytes(TAM_REGISTRO_BIO));

                fimArquivo = sr.BaseStream.Position >= sr.BaseStream.Length;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes the counters in the order LerCabecalho reads them; set the properties first,
        /// because CriarArquivo zeroes them.
        /// </summary>
        public void GravarCabecalho()
        {
            //Montando o cabeçalho
            sw.Write(qtdResponsaveis);
            sw.Write(qtdDigitais);
            sw.Write(qtdFuncionarios);
            sw.Write(qtdDigitaisPorFuncionario);
            sw.Write(tamanhoTemplate);
        }

        /// <summary>
        /// Builds an export record with 11 bytes before the templates, a layout different from the
        /// one GravarRegistro writes and LerRegistro reads. Returns false after logging when any
        /// step throws.
        /// </summary>
        public Boolean GravarRegistroExportacao(RegistroFuncionarioBioCama regFuncBio)
        {
            try
            {
                // Templates start at offset 11, after the 8 BCD badge bytes, the template count at
                // offset 8 and the fixed bytes at offsets 9 and 10.
                int tamanhoCabecalho = 11;
                byte[] registroDigitaisFuncionario = new byte[TAM_CABECALHO + 1 + (regFuncBio.getDigitais().Count * TAM_REGISTRO_BIO)];
                int posicaoAtual = tamanhoCabecalho;

                //Monta uma nova linha com o crachá e respectivas digitais
                Array.Copy(ConvertToBinaryCodedDecimal(false, regFuncBio.Cracha.PadLeft(16, '0')), 0, registroDigitaisFuncionario, 0, 8);
                //Na serializacao 16 foi deslocado 1 byte à direita o que resultou em 8.

                registroDigitaisFuncionario[8] = Convert.ToByte(regFuncBio.getDigitais().Count);
                registroDigitaisFuncionario[9] = 0xF4;
                registroDigitaisFuncionario[10] = 0x01;


                for (int i = 0; i < regFuncBio.getDigitais().Count; i++)
                {
                    // Templates are copied at their own length, so a shorter one moves the
                    // following templates forward and leaves zeros at the end, and a total beyond
                    // the buffer makes Array.Copy throw.
                    Array.Copy(regFuncBio.getDigitais()[i], 0, registroDigitaisFuncionario, posicaoAtual, regFuncBio.getDigitais()[i].Length);
                    posicaoAtual += regFuncBio.getDigitais()[i].Length;
                }

                sw.Write(registroDigitaisFuncionario);

                return true;
            }
            catch (Exception ex)
            {
                logEventos.AdicionarExcecao("Erro ao gravar digital no arquivo", ex);
                return false;
            }
        }

        /// <summary>
        /// Writes a record in the layout LerRegistro reads back: 9 bytes of badge and count plus
        /// 500 per template. The badge is left-padded with zeros to 16 digits; a non-digit
        /// character or a null badge makes the conversion throw, ending in a false return.
        /// </summary>
        public Boolean GravarRegistro(RegistroFuncionarioBioCama regFuncBio)
        {
            try
            {
                int tamanhoCabecalho = 9;
                // Two templates give 9 + 1000 = 1009 bytes; more than 255 templates make
                // Convert.ToByte throw when the count is stored.
                byte[] registroDigitaisFuncionario = new byte[TAM_CABECALHO - 1 + (regFuncBio.getDigitais().Count * TAM_REGISTRO_BIO)];
                int posicaoAtual = tamanhoCabecalho;

                //Monta uma nova linha com o crachá e respectivas digitais
                Array.Copy(ConvertToBinaryCodedDecimal(false, regFuncBio.Cracha.PadLeft(16,'0')), 0, registroDigitaisFuncionario, 0, 8);
                //Na serializacao 16 foi deslocado 1 byte à direita o que resultou em 8.

                registroDigitaisFuncionario[8] = Convert.ToByte(regFuncBio.getDigitais().Count);

                for (int i = 0; i < regFuncBio.getDigitais().Count; i++)
                {
                    Array.Copy(regFuncBio.getDigitais()[i], 0, registroDigitaisFuncionario, posicaoAtual, regFuncBio.getDigitais()[i].Length);
                    posicaoAtual += regFuncBio.getDigitais()[i].Length;
                }

                sw.Write(registroDigitaisFuncionario);

                return true;
            }
            catch (Exception ex)
            {
                logEventos.AdicionarExcecao("Erro ao gravar digital no arquivo", ex);
                return false;
            }

        }

        /// <summary>
        /// Flushes the writer before closing it so buffered bytes reach the file; closing the
        /// reader or writer also closes its FileStream.
        /// </summary>
        public void FecharArquivo()
        {
            //Fechando o fluxo
            if (sw != null)
            {
                sw.Flush();
                sw.Close();
            }
            if (sr != null)
            {
                sr.Close();
            }
            
        }
    }
}
