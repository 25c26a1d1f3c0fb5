namespace Brarerix
{
    /// <summary>
    /// Delegate dos eventos de exceção (classe da exceção e mensagem).
    /// </summary>
    public delegate void ExcecaoDelegate(string classeExcecao, string msgExcecao);

    /// <summary>
    /// Delegate do evento de desconexão de um equipamento.
    /// </summary>
    public delegate void DesconectaDelegate(string numeroEquipamento, int indiceEquipamento);

    /// <summary>
    /// Delegate do evento de solicitação de acesso recebida de um equipamento.
    /// </summary>
    public delegate void SolicitarAcessoDelegate(string numeroEquipamento, int indiceEquipamento, string numeroCracha, int periferico, int operacao, string dataHora, string crachaMestre, ref byte[] template);

    /// <summary>
    /// Delegate do evento de status de finalização do acesso.
    /// </summary>
    public delegate void StatusAcessoDelegate(string numeroEquipamento, int indiceEquipamento, int status);
}
