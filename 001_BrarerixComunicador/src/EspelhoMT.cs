/*
 * Produces a memory image of a device by reading 4096 pages through a page-reading delegate and
 * writing them in order to <numeroEquipamento>.MT in the storage folder. Executar either shows a
 * progress form, whose ShowModoGeracaoEspelho returns the result, or calls GerarEspelhoMT
 * directly. The form field is set only during the form run, and each progress update checks it.
 * The result is 0 on success and 2 on an invalid folder, a missing delegate or an exception. When
 * a page read fails, the result is the delegate's nonzero code for that first failing page.
 */
using System;
using System.IO;
using Brarerix.LogEventos;
using System.Windows.Forms;

namespace Brarerix.Comunicador
{

    class EspelhoMT
    {
        private LerPaginaEquipamentoDelegate delLerPaginaEquipamento;
        private FProgressoAtualizacao form;

        private string localArmazenamentoArquivo;
        private string numeroEquipamento;
        private Log logEventos;

        public EspelhoMT(string localArmazenamentoArquivo, string numeroEquipamento, LerPaginaEquipamentoDelegate delLerPaginaEquipamento, Log logEventos)
        {
            this.logEventos = logEventos;
            this.delLerPaginaEquipamento = delLerPaginaEquipamento;
            this.localArmazenamentoArquivo = localArmazenamentoArquivo;
            this.numeroEquipamento = numeroEquipamento;
        }

        public int Executar(bool exibeFormulario)
        {
            int codResultado;

            if (exibeFormulario)
            {
                ItemAtualizacao itemAtualizacao = new ItemAtualizacao();
                itemAtualizacao.NomeItem = "Geração espelho da memória";
                itemAtualizacao.Mensagem = "";
                itemAtualizacao.StatusAtualizacao = StatusAtualizacao.SemStatus;

                // The single item added here is the one that GerarEspelhoMT updates as
                // ListaAtualizacao[0].
                form = new FProgressoAtualizacao("Espelho da Memória", numeroEquipamento);
                
                form.ListaAtualizacao.Add(itemAtualizacao);

                codResultado = form.ShowModoGeracaoEspelho(this);

                form = null;
            }
            else
            {
                codResultado = GerarEspelhoMT();
            }

            return codResultado;
        }

        internal int GerarEspelhoMT()
        {
            byte[] Dados = null;
            if (!Util.VerificarExisteDiretorio(this.localArmazenamentoArquivo, logEventos))
            {
                if (form != null)
                {
                    form.ListaAtualizacao[0].Mensagem = "Local de armazenamento inválido.";
                    form.ListaAtualizacao[0].StatusAtualizacao = StatusAtualizacao.Erro;
                    form.AtualizarLista();
                }
                return 2; 
            }

            logEventos.AdicionarInformacao(string.Format("Iniciando geração do espelho da memória do equipamento {0}.", numeroEquipamento));
            try
            {
                if (form != null) 
                    form.ConfiguraProgresso(4096);

                int CodRetorno;
                // File.Create replaces any existing image, and the finally block closes the file
                // on every exit, so a failed run leaves a partial file.
                BinaryWriter fr = new BinaryWriter(File.Create(Util.PutSlash(localArmazenamentoArquivo) + numeroEquipamento + ".MT"), System.Text.Encoding.Default);
                try
                {
                    for (int i = 0; i < 4096; i++)
                    {
                        if (delLerPaginaEquipamento != null)
                        {
                            // The delegate is checked on each iteration; when it is missing, the
                            // run stops at the first page.
                            CodRetorno = delLerPaginaEquipamento(i, out Dados);
                        }
                        else
                        {
                            logEventos.AdicionarErro(string.Format("O evento para a leitura da pagina do equipamento {0} não esta corretamente configurado.", numeroEquipamento));

                            if (form != null)
                            {
                                form.ListaAtualizacao[0].Mensagem = "Evento para leitura da MT não configurado.";
                                form.ListaAtualizacao[0].StatusAtualizacao = StatusAtualizacao.Erro;
                                form.AtualizarLista();
                            }
                            return 2;
                        }

                        if (CodRetorno != 0)
                        {
                            // The failing page index and the bytes returned are logged in hex to
                            // locate the failed read.
                            string msgLog = string.Format("Erro ao ler as informações do equipamento {0}\r\nCod. Retorno: 0x{1:x2}\r\nPágina: {2}\r\nDados Lidos: {3}", numeroEquipamento, CodRetorno, i, BitConverter.ToString(Dados));
                            logEventos.AdicionarErro(msgLog);

                            if (form != null)
                            {
                                form.ListaAtualizacao[0].Mensagem = "Falha na leitura da memória.";
                                form.ListaAtualizacao[0].StatusAtualizacao = StatusAtualizacao.Erro;
                                form.AtualizarLista();
                            }
                            return CodRetorno;
                        }

                        if (form != null)                        
                            form.SetInfoAtualizacao(i + 1, "Lendo memória ...");

                        // The first and last byte of each page reply are dropped, so a 10-byte
                        // reply adds 8 bytes to the image; replies must be at least 2 bytes long.
                        fr.Write(Dados, 1, Dados.Length - 2);
                        // Flushing after every page keeps the file up to date with the pages read
                        // so far.
                        fr.Flush();
                    }
                }
                finally
                {
                    fr.Close();
                }

                logEventos.AdicionarInformacao(string.Format("Espelho da memória do equipamento {0} realizado com sucesso.", numeroEquipamento));
                
                if (form != null)
                {
                    form.SetInfoAtualizacao(0, "Espelho da memória realizado com sucesso!");
                    form.ListaAtualizacao[0].Mensagem = "Espelho gerado com sucesso.";
                    form.ListaAtualizacao[0].StatusAtualizacao = StatusAtualizacao.Ok;
                    form.AtualizarLista();
                }
                
                return 0;
            }
            catch (Exception ex)
            {
                logEventos.AdicionarExcecao(string.Format("Erro ao gerar o espelho da MT para o equipamento {0}.", numeroEquipamento), ex);
                return 2;
            }
        }

        
    }
}
