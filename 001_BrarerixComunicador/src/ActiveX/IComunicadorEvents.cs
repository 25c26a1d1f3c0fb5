using System;
using System.Runtime.InteropServices;

namespace Brarerix.Comunicador.ActiveX
{
    /// <summary>   Eventos do Comunicador </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("0BC8293F-AC0E-422F-8CA9-8D06E753C00A")]
    public interface IComunicadorEvents
    {
        /// <summary>   Evento que retorna mensagem de solicitacao de acesso do Equipamento pc </summary>
        /// <remarks>
        /// Status possíveis: registro, desbloqueio
        /// </remarks>
        /// <param name="numeroEquipamento">    Número do Equipamento que enviou a solicitação </param>
        /// <param name="indiceEquipamento">    Indice do Equipamento que enviou a solicitação </param>
        /// <param name="numeroCracha">         Código do número do cartão solicitado </param>
        [DispId(3)]
        void OnSolicitarAcesso(string numeroEquipamento, int indiceEquipamento, string numeroCracha, int periferico, int operacao, string dataHora, string crachaMestre, [MarshalAs(UnmanagedType.SafeArray)] ref byte[] template);

        /// <summary>   Evento que retorna mensagem de status de acesso do Equipamento pc </summary>
        [DispId(4)]
        void OnStatusAcesso(string numeroEquipamento, int indiceEquipamento, int status);

        /// <summary>   Evento que retorna caso o Equipamento perca a comunicação com o Comunicador pc </summary>
        [DispId(1)]
        void OnDesconecta(string numeroEquipamento, int indiceEquipamento);

        /// <summary>   Evento de log dos erros detectados no Comunicador pc </summary>
        [DispId(2)]
        void OnExcecao(string classeExcecao, string msgExcecao);
    }
}
