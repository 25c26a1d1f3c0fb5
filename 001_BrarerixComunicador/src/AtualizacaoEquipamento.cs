/*
 * Sends the equipment update files to the device in a fixed order: Configuracao.ini, then
 * Usuarios.prv, then Digitais.bin. For each file, a Context with the matching strategy reads the
 * file into a shared Paginas collection. Each page is then handed to the OnGravaAtualizacao
 * delegate, together with the page command and a first-page flag. When a progress form is shown,
 * its item list is filled in the same order as the file list, so index i refers to the same file
 * in both. The first failure stops the run, and its code is returned.
 */
using System;
using System.Collections.Generic;

namespace Brarerix.Comunicador
{
    class AtualizacaoEquipamento
    {
        private List<String> listaArquivo;
        private String caminhoArquivo;
        private ComunicadorObjetos comunicadorObjetos;
        private FProgressoAtualizacao fProgressoAtualizacao;

        /// <summary>
        /// Write callback invoked once per page; a nonzero result aborts the update with 102.
        /// </summary>
        internal GravarAtualizacao OnGravaAtualizacao;

        internal AtualizacaoEquipamento(ComunicadorObjetos comunicadorObjetos)
        {
            this.comunicadorObjetos = comunicadorObjetos;
            listaArquivo = new List<String>();

            listaArquivo.Add("Configuracao.ini");
            listaArquivo.Add("Usuarios.prv");
            listaArquivo.Add("Digitais.bin");
        }

        /// <summary>
        /// With showForm, the form's ShowModoAtualizacaoArquivos supplies the result; otherwise
        /// AtualizarEquipamento runs directly without progress updates. The form field is cleared
        /// afterwards, so later direct runs skip every progress call.
        /// </summary>
        internal int IniciarAtualizacaoEquipamento(String caminhoArquivo, String numSerie, bool showForm = true)
        {
            this.caminhoArquivo = caminhoArquivo;
            if (showForm)
            {
                fProgressoAtualizacao = new FProgressoAtualizacao("Atualização", numSerie);
                ConfiguraFormularioAtualizacao(numSerie);
                int retorno = fProgressoAtualizacao.ShowModoAtualizacaoArquivos(this);
                fProgressoAtualizacao = null;
                return retorno;
            }
            return AtualizarEquipamento();
        }

        /// <summary>
        /// Returns 0 when every file is written or had nothing to update. It returns 2 for an empty
        /// list, an unknown file or a missing callback, 102 when a page write fails, and the
        /// strategy's own code when reading a file fails.
        /// </summary>
        internal int AtualizarEquipamento()
        {
            // One Paginas instance is passed to each strategy in turn, so each file's reading
            // fills it before that file's pages are written.
            Paginas paginas = new Paginas();
            Context contexto = null;
            String nomeArquivo = "";
            int retorno = 0;

            if (listaArquivo.Count == 0)
            {
                return 2;
            }

            for (int i = 0; i < listaArquivo.Count; i++)
            {
                if (listaArquivo[i].ToString() == "Configuracao.ini")
                {
                    contexto = new Context(new Configuracoes(), comunicadorObjetos);
                    comunicadorObjetos.LogEventos.AdicionarInformacao(String.Format("Gravando as configurações do equipamento."));
                }
                if (listaArquivo[i].ToString() == "Usuarios.prv")
                {
                    contexto = new Context(new Usuarios(), comunicadorObjetos);
                    comunicadorObjetos.LogEventos.AdicionarInformacao(String.Format("Gravando os usuários do equipamento.")); 
                }

                if (listaArquivo[i].ToString() == "Digitais.bin")
                {
                    contexto = new Context(new Digitais(), comunicadorObjetos);
                    comunicadorObjetos.LogEventos.AdicionarInformacao(String.Format("Atualizando o banco de digitais no equipamento."));
                }

                if (contexto == null)
                {
                    comunicadorObjetos.LogEventos.AdicionarInformacao(String.Format("O arquivo {0} inválido.", listaArquivo[i].ToString()));
                    return 2;
                }

                nomeArquivo = listaArquivo[i];
                if (fProgressoAtualizacao != null)
                    fProgressoAtualizacao.SetInfoAtualizacao(0, String.Format("Lendo as informações do arquivo de {0} ...", nomeArquivo));

                retorno = contexto.AtualizarArquivo(caminhoArquivo, listaArquivo[i].ToString(), paginas);


                // 103 from the strategy means the file has nothing to send: the item is marked
                // informational and the loop moves on to the next file as a success.
                if (retorno == 103)
                {
                    if (fProgressoAtualizacao != null)
                    {
                        fProgressoAtualizacao.ListaAtualizacao[i].Mensagem = "Não há dados a serem atualizados.";
                        fProgressoAtualizacao.ListaAtualizacao[i].StatusAtualizacao = StatusAtualizacao.Informacao;
                        fProgressoAtualizacao.AtualizarLista();
                    }
                    retorno = 0;
                    continue;
                }
                else if (retorno != 0)
                {
                    if (fProgressoAtualizacao != null)
                    {
                        fProgressoAtualizacao.ListaAtualizacao[i].Mensagem = "Falha na verificação do arquivo.";
                        fProgressoAtualizacao.ListaAtualizacao[i].StatusAtualizacao = StatusAtualizacao.Erro;
                        fProgressoAtualizacao.AtualizarLista();
                    }
                    return retorno;
                }

                if (fProgressoAtualizacao != null)
                    fProgressoAtualizacao.ConfiguraProgresso(paginas.QuantidadePaginas);

                // A nonzero ComandoDados with no callback attached fails before any page is sent.
                if ((paginas.ComandoDados != 0) && (OnGravaAtualizacao == null))
                {
                    if (fProgressoAtualizacao != null) fProgressoAtualizacao.SetInfoAtualizacao(listaArquivo.Count, "Falha na atualização, favor entrar em contato com o suporte técnico.");
                    return 2;
                }

                for (int j = 0; j < paginas.QuantidadePaginas; j++)
                {
                    if (fProgressoAtualizacao != null)
                        fProgressoAtualizacao.SetInfoAtualizacao(j, String.Format("Gravando as informações de {0} ...", nomeArquivo));

                    // The last argument is true only for page 0, marking the start of each file's
                    // data for the callback.
                    retorno = OnGravaAtualizacao(paginas[j].DadosPagina, paginas.ComandoDados, listaArquivo[i].ToString(), j == 0);
                    if (retorno != 0)
                    {
                        if (fProgressoAtualizacao != null)
                        {
                            fProgressoAtualizacao.ListaAtualizacao[i].Mensagem = "Falha ao gravar dados.";
                            fProgressoAtualizacao.ListaAtualizacao[i].StatusAtualizacao = StatusAtualizacao.Erro;
                            fProgressoAtualizacao.AtualizarLista();
                        }
                        return 102;
                    }
                }

                if (fProgressoAtualizacao != null)
                {
                    fProgressoAtualizacao.ListaAtualizacao[i].StatusAtualizacao = StatusAtualizacao.Ok;
                    fProgressoAtualizacao.ListaAtualizacao[i].Mensagem = "Atualizado(a) com sucesso.";
                    fProgressoAtualizacao.AtualizarLista();
                    fProgressoAtualizacao.SetInfoAtualizacao(paginas.QuantidadePaginas, String.Format("{0} gravada com sucesso.", nomeArquivo));
                }
            }

            // Holds 0 whenever the loop finishes, since every nonzero code has already returned
            // earlier.
            return retorno;
        }

        /// <summary>
        /// The three items must stay in the same order as listaArquivo, because
        /// AtualizarEquipamento updates ListaAtualizacao[i] by file index.
        /// </summary>
        internal void ConfiguraFormularioAtualizacao(String numSerie)
        {
            ItemAtualizacao itemAtualizacao = new ItemAtualizacao();
            itemAtualizacao.NomeItem = "Configuração";
            itemAtualizacao.Mensagem = "";
            itemAtualizacao.StatusAtualizacao = StatusAtualizacao.SemStatus;

            
            fProgressoAtualizacao.ListaAtualizacao.Add(itemAtualizacao);

            itemAtualizacao = new ItemAtualizacao();
            itemAtualizacao.NomeItem = "Usuários";
            itemAtualizacao.Mensagem = "";
            itemAtualizacao.StatusAtualizacao = StatusAtualizacao.SemStatus;

            fProgressoAtualizacao.ListaAtualizacao.Add(itemAtualizacao);

            itemAtualizacao = new ItemAtualizacao();
            itemAtualizacao.NomeItem = "Digitais";
            itemAtualizacao.Mensagem = "";
            itemAtualizacao.StatusAtualizacao = StatusAtualizacao.SemStatus;

            fProgressoAtualizacao.ListaAtualizacao.Add(itemAtualizacao);
        }
    }
}
