/*
 * Reads fingerprint update records one at a time from Digitais.bin and re-encodes each one into a
 * byte buffer. AbrirArquivo must run first to open the reader. LerRegistro is then called
 * repeatedly, building a fresh memory page on each call, and FecharArquivo closes the file. A
 * record is a header (Int32 user id, Byte count, Int16 template size) followed by that many
 * templates of that size. The output keeps the header and prefixes each template with a byte 1 and
 * its size. Return codes are 0 for a record, 105 at end of data, 101 on a short read and 104 on
 * other read errors.
 */
using System;
using System.IO;
using System.Text;

namespace Brarerix.Comunicador
{
    class ArquivoDigitais
    {
        private const string NOME_ARQUIVO_DIGITAIS = "Digitais.bin";
        private const int ATRECORD_SIZE = 7;

        #region DECLARAÇÃO VARIAVEIS

        private ComunicadorObjetos comunicadorObjetos;

        /// <summary>
        /// File reader kept open between LerRegistro calls; its position marks the start of the
        /// next record.
        /// </summary>
        private BinaryReader fr;
        /// <summary>
        /// Per-record output buffer with its reader and writer, recreated by CreateAndBindStreams
        /// on each LerRegistro call.
        /// </summary>
        private MemoryStream pagina;
        private BinaryReader pr;
        private BinaryWriter pw;

        private ATRecord cabecalhoAt;

#endregion

        public ArquivoDigitais(ComunicadorObjetos comunicadorObjetos)
        {
            this.comunicadorObjetos = comunicadorObjetos;
        }

        private void CreateAndBindStreams()
        {
            pagina = new MemoryStream();
            pr = new BinaryReader(pagina);
            pw = new BinaryWriter(pagina);
        }

        private int LerCabecalhoRegistroAtualizacao()
        {
            try
            {
                cabecalhoAt = new ATRecord();
                cabecalhoAt.idUsuario = fr.ReadInt32();
                cabecalhoAt.qtdDigitais = fr.ReadByte();
                cabecalhoAt.tamDigital = fr.ReadInt16();

                // The header is copied to the output unchanged, in BinaryWriter's little-endian
                // layout, 7 bytes in all.
                pw.Write(cabecalhoAt.idUsuario);
                pw.Write(cabecalhoAt.qtdDigitais);
                pw.Write(cabecalhoAt.tamDigital);

                return 0;
            }
            catch (EndOfStreamException e)
            {
                comunicadorObjetos.LogEventos.AdicionarExcecao("Erro ao ler as informações do arquivo de digitais.", e);
                return 101;
            }
            catch (Exception ex)
            {
                comunicadorObjetos.LogEventos.AdicionarExcecao("Arquivo de digitais inválido. Fim de arquivo encontrado antes do fim do registro.", ex);
                return 104;
            }
        }

        private int LerDigitais()
        {
            try
            {
                for (int i = 0; i < cabecalhoAt.qtdDigitais; i++)
                {
                    // Example: 2 templates of 400 bytes give 7 + 2 × (1 + 2 + 400) = 813 output
                    // bytes.
                    pw.Write((byte)1);
                    pw.Write(cabecalhoAt.tamDigital);
                    byte[] digital = fr.ReadBytes( cabecalhoAt.tamDigital);
                    // ReadBytes returns fewer bytes instead of throwing at end of file, so a short
                    // template is turned into EndOfStreamException to report 101.
                    if (digital.Length < cabecalhoAt.tamDigital)
                        throw new EndOfStreamException();
                    pw.Write(digital);
                }
                
                return 0;
            }
            catch (EndOfStreamException e)
            {
                comunicadorObjetos.LogEventos.AdicionarExcecao("Erro ao ler as informações do arquivo de digitais.", e);
                return 101;
            }
            catch (Exception ex)
            {
                comunicadorObjetos.LogEventos.AdicionarExcecao("Arquivo de digitais inválido. Fim de arquivo encontrado antes do fim do registro.", ex);
                return 104;
            }
        }

        public bool AbrirArquivo(string caminhoArquivo)
        {
            if (!Util.VerificarExisteArquivo(caminhoArquivo, NOME_ARQUIVO_DIGITAIS, comunicadorObjetos.LogEventos))
            {
                return false;
            }
            
            try
            {
                fr = new BinaryReader(File.Open(Util.PutSlash(caminhoArquivo) + NOME_ARQUIVO_DIGITAIS, FileMode.Open), Encoding.Default);
                return true;
            }
            catch (Exception ex)
            {
                comunicadorObjetos.LogEventos.AdicionarExcecao("Erro ao abrir o arquivo.", ex);
                return false;
            }
        }

        public int LerRegistro(out byte[] registro)
        {
            registro = null; 
            
            int codRetorno;
            
            this.CreateAndBindStreams();
            
            try
            {
                // Reading goes on only while at least two bytes remain; a shorter tail, or a
                // stream that cannot seek, reports 105 as end of data.
                if (fr.BaseStream.CanSeek && fr.BaseStream.Position < (fr.BaseStream.Length - 1))
                {
                    codRetorno = this.LerCabecalhoRegistroAtualizacao();
                    if (codRetorno != 0)
                    {
                        return codRetorno;
                    }

                    codRetorno = this.LerDigitais();
                    if (codRetorno != 0)
                    {
                        return codRetorno;
                    }

                    registro = pagina.ToArray();

                    return 0;
                }
                else
                {
                    return 105;
                }
            }
            finally
            {
                // The page is closed on every path; ToArray has already copied the record out, so
                // the returned array stays valid.
                pagina.Close();
            }
            
        }

        public void FecharArquivo()
        {
            // Closes the underlying file; AbrirArquivo has to be called again before more reads.
            fr.BaseStream.Close();
        }

    }
}
