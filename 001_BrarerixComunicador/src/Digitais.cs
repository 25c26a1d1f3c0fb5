/*
 * Loads a binary data file into a Paginas collection, one page per record read through
 * ArquivoDigitais, and tags the collection with TipoAtualizacao.Digitais. AtualizarArquivo returns
 * 103 when the file is missing, 101 when reading does not end normally and 0 otherwise.
 * SetcomunicadorObjetos must be called first, because both the log and the reader use
 * comunicadorObjetos.
 */
using Brarerix.Util;
using Brarerix.Comunicador.Atualizacao;

namespace Brarerix.Comunicador
{
    class Digitais : StrategyAtualizacao
    {
        private string arquivo = "";
        private ComunicadorObjetos comunicadorObjetos;
        
        private bool LerValidarArquivo(Paginas paginas, string arquivo)
        {
        
            paginas.Clear();
            byte[] dadosLido;

            ArquivoDigitais arquivoDigital= new ArquivoDigitais(comunicadorObjetos);
            // Only the directory part of the full path is passed to AbrirArquivo, and the pages
            // are already cleared even if opening fails.
            if(!arquivoDigital.AbrirArquivo(System.IO.Path.GetDirectoryName(arquivo)))
                return false;
            try
            {
                int ret=0;
                do
                {
                    ret=arquivoDigital.LerRegistro(out dadosLido);
                    if(ret==0)
                    {
                        int novoIndice=paginas.AdicionaPagina(dadosLido.Length);
                        paginas[novoIndice].DadosPagina=dadosLido;
                    }
                }while(ret==0);
                // Each record read with code 0 becomes its own page, sized to the data. The loop
                // stops on the first other code, and only 105 counts as a successful end; the
                // finally closes the reader either way.
                return (ret== 105);
            }
            finally
            {
                arquivoDigital.FecharArquivo();            
            }
        }
        
        public int AtualizarArquivo(string caminhoArquivo,string nomeArquivo, Paginas paginas)
        {
            bool resultado=Util.VerificarExisteArquivo(caminhoArquivo, nomeArquivo,comunicadorObjetos.LogEventos);
            arquivo="";
            if(resultado)
            {
                arquivo=Util.PutSlash(caminhoArquivo)+nomeArquivo;
            }
            else
            {
                comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("O arquivo de digitais não foi localizado no caminho {0}. ", caminhoArquivo));
                return 103;
            }
            paginas.ComandoDados=(byte)TipoAtualizacao.Digitais;    
            if(!this.LerValidarArquivo(paginas, arquivo))
                return 101;
            return 0;
        }
        public void SetcomunicadorObjetos(ComunicadorObjetos comunicadorObjetos)
        {
            this.comunicadorObjetos=comunicadorObjetos;
        }        
    }
}
