using System;
using System.Runtime.InteropServices;

namespace Brarerix.Comunicador.ActiveX
{
    /// <summary>   Interface Comunicador. </summary>
    public interface IComunicador
    {
        /// <summary>   Propriedade referente a lista de equipamentos adicionados. </summary>
        ListaEquipamentos ListaEquipamentos { get; }

        /// <summary>   Procura todos os Equipamentos conectados na rede independente se foram setados para controlar na microterminal. </summary>
        /// <param name="listaEquipamentos"> Lista de equipamentos que responderam na rede. </param>
        /// <returns> Retorna a situacao da operacao </returns>
        int LocalizarEquipamentos(out String listaEquipamentos);

        /// <summary>   Abre um socket para comunicar com as ativex. </summary>
        /// <param name="caminhoNomeLog"> Caminho até o arquivo de log do equipamento. </param>
        /// <returns> Retorna a situacao da operacao </returns>
        int Inicializar([Optional] ref String caminhoNomeLog);
    }
}
