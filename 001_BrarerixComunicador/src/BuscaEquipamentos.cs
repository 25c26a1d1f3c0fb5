using System;
using System.Collections.Generic;
using System.Threading;
using Brarerix.Net;

namespace Brarerix.Comunicador
{
    /// <summary>
    /// Classe que efetua a operação de busca de equipamentos na rede.
    /// </summary>
    public class BuscaEquipamentos
    {
        private List<string> equipamentos;
        ComunicadorObjetos comunicadorObjetos;
        Mutex mtx = new Mutex();

        /// <summary>
        /// Construtor da classe.
        /// </summary>
        /// <param name="comunicadorObjetos">Objeto a ser utilizado para acessar os atributos da classe Comunicador</param>
        public BuscaEquipamentos(object comunicadorObjetos)
        {
            this.comunicadorObjetos = (ComunicadorObjetos)comunicadorObjetos;
            equipamentos = new List<string>();
        }

        /// <summary>
        /// Método para receber informações dos modulos da busca.
        /// </summary>
        /// <param name="modulo"></param>
        internal void Adicionar(TibboInfo modulo)
        {
            mtx.WaitOne();

            try
            {
                // O numero do equipamento, esta dentro do campo Serial Number.
                string numeroEquipamento = modulo.NumeroEquipamento.Substring(12, 4);                
                string linha = string.Format("{0};{1};{2};{3};{4}",
                        modulo.IP,
                        modulo.Porta.ToString(),
                        modulo.StatusConexao,
                        numeroEquipamento,
                        modulo.StatusIP);

                equipamentos.Add(linha);

            }
            finally
            {
                mtx.ReleaseMutex();
            }
        }

        /// <summary>
        /// Obtém o item da lista a partir do indice informado.
        /// </summary>
        public string this[int index]
        {
            get { return equipamentos[index]; }
        }

        /// <summary>
        /// Obtém a quantidade de itens na lista.
        /// </summary>
        public int Count
        {
            get { return equipamentos.Count; }
        }

        /// <summary>
        /// Método que efetua a busca dos equipamentos na rede.
        /// </summary>
        /// <returns></returns>
        public int ListarEquipamentos(int tempoBusca)
        {
            try
            {
                Tibbo tibbo = new Tibbo(32767);

                tibbo.OnModuloLocalizado += Adicionar;
                equipamentos.Clear();
                string prefixos = "00006".Replace(";00", ";PRV");
                prefixos = "PRV" + prefixos.Substring(2);
                tibbo.ListarModulos(tempoBusca, prefixos.Split(';'));
                return 0;
            }
            catch (Exception erro)
            {
                comunicadorObjetos.LogEventos.AdicionarExcecao("Erro ao localizar equipamentos na rede.", erro);
                return 2;
            }
        }       
    }
}
