namespace Brarerix.Net
{
    /// <summary>
    /// Códigos de retorno das operações com o equipamento.
    /// Failure não vale 1, o valor inicial da busca do equipamento na rede.
    /// </summary>
    public enum StatusIOPortaTibbo
    {
        Sucess = 0,
        Failure = 200,
        TimeOut,
        FailureLogin,
        Disconnected,
        EquipamentoOcupado,
        InvalidIO,
        EquipamentoMesmoNumero,
        NoData,
        InvalidParameter,
        IOConnected,
        ConnectException,
        UnsuportedVersion,
        UnsuportedLayout,
        PasswordEquipamento,
        LeitorBioNaoLigado,
        NotInBioMode,
        FailureGravacaoDigitais,
        UserCancel
    }

    /// <summary>
    /// Código do quadro de retorno (confirmação) de um pacote enviado. Os vários nomes de cada código são os usados
    /// pelo equipamento e por cada leitor biométrico.
    /// </summary>
    public enum PacoteRetornos
    {
        OK = 0,
        Ok = 0,
        SUCESSO = 0,
        BusyPortQueue = 1,
        EquipamentoOcupado = 1,
        NO_USER = 1,
        BusyPortCmd = 2,
        UsuarioNaoLogado = 2,
        NaoLogadoEquipamento = 2,
        NO_LOGUED = 2,
        InvalidIO = 3
    }
}
