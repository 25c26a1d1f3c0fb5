using System;

namespace Brarerix.Comunicador.ActiveX
{
    /// <summary>   Interface equivalente a lista de equipamentos. </summary>
    public interface IListaEquipamento
    {
        /// <summary>   Propriedade referente a quantidade de equipamentos da lista. </summary>
        int QuantidadeEquipamentos { get; }


        /// <summary>   Indexador do conteúdo da lista de equipamentos. </summary>
        Equipamento this[int index]{ get; }


        /// <summary>   Adiciona um equipamento na lista de equipamentos. </summary>
        /// <param name="numeroEquipamento"> Número do Equipamento </param>
        /// <param name="ip"> Ip do Equipamento </param>
        /// <param name="porta"> Porta utilizada para comunicar com o Equipamento </param>
        /// <param name="indice"> Parâmetro de saída que retorna o indice do equipamento da lista, será utilizado para criar a instância do objeto Equipamento dos métodos do Equipamento</param>
        /// <returns> Retorna a situacao da operacao </returns>
        int AdicionarEquipamento(string numeroEquipamento, string ip, Int16 porta, out int indice);

        /// <summary>   Remove um equipamento na lista de equipamentos </summary>
        /// <param name="indice"> Número do indice referente ao equipamento desejado </param>
        /// <returns> Retorna a situacao da operacao </returns>
        int RemoverEquipamento(int indice);

        /// <summary>   Procura o indice de um equipamento na lista de equipamentos filtrando por seu número. </summary>
        /// <param name="numeroEquipamento"> Número do indice referente ao equipamento desejado </param>
        /// <returns> indice do equipamento </returns>
        int IndiceEquipamento(string numeroEquipamento);
    }
}
