/*
 * Forwards file updates to the strategy given at construction, first handing it the shared
 * ComunicadorObjetos so the strategy has them before any AtualizarArquivo call.
 */
using System;

namespace Brarerix.Comunicador
{
    class Context
    {
        private StrategyAtualizacao _StrategyAtualizacao;

        public Context(StrategyAtualizacao Strategy, ComunicadorObjetos comunicadorObjetos)
        {
            _StrategyAtualizacao = Strategy;
            _StrategyAtualizacao.SetcomunicadorObjetos(comunicadorObjetos);
        }

        public int AtualizarArquivo(String caminhoArquivo, String nomeArquivo, Paginas paginas)
        {
            return _StrategyAtualizacao.AtualizarArquivo(caminhoArquivo, nomeArquivo, paginas);
        }
    }
}
