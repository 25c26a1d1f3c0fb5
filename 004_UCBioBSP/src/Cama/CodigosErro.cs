using RALTATRA.SDK.UCBioBSP;

namespace UCBioBSP.Cama
{
    /// <summary>
    /// Códigos de retorno da camada biométrica Cama: os mesmos números dos erros da UCBioAPI.
    /// </summary>
    public enum CodigosErro : uint
    {
        ASO01_OK = UCBioAPI.Error.NONE,
        ASO01_DADOS_INVALIDOS = UCBioAPI.Error.INVALID_HANDLE,
        ASO01_ERRO_DLL = UCBioAPI.Error.FUNCTION_FAIL,
        ASO01_ERRO_LEITURA_BIO = UCBioAPI.Error.VALIDITY_FAIL,
        ASO01_ERRO_CONEXAO = UCBioAPI.Error.DEVICE_OPEN_FAIL,
        ASO01_ERRO_SENSOR_NAO_CONECTADO = UCBioAPI.Error.DEVICE_NOT_OPENED,
        ASO01_TIMEOUT_ESGOTADO = UCBioAPI.Error.CAPTURE_TIMEOUT,
        ASO01_ERRO_NAO_FOI_POSSIVEL_REMOVER_TEMPLATE = UCBioAPI.Error.FASTSEARCH_NOUSER_EXIST,
        ASO01_CANCELADO = UCBioAPI.Error.USER_CANCEL
    }
}
