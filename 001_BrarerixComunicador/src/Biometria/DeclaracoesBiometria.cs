/*
 * Declares the contract that every biometric reader strategy implements. ConfiguraClasse hands it
 * the packet protocol, the reply wait time, the equipment number and a log. The setters install
 * callbacks for per-user data and progress reporting. The rest of the file holds the data types
 * exchanged through those callbacks and the numeric tables that the strategies use as return codes
 * and as the command, parameter and response values of the Suprema and Virdi readers. The enums
 * with implicit members are numbered by position, so their order is part of the wire values.
 */
using System.IO;
using Brarerix.LogEventos;
using Brarerix.Net.Protocolo;
using Brarerix.Util;

namespace Brarerix.Comunicador
{
    /// <summary>
    /// Estratégia de comunicação com o leitor biométrico do equipamento (Cama, Suprema ou Virdi).
    /// </summary>
    interface StrategyBiometria
    {
        void ConfiguraClasse(ProtocoloPacotes protocolo, int tempoEsperaRespostaBio, string numeroEquipamento, Log logEventos);
        void SetUsuarioBiometriaDelegate(UsuarioBiometriaDelegate usuarioBiometria);
        void SetProgressoOperacao(ProgressoBiometriaDelegate progressoOperacao);
        void SetConfiguraProgresso(ProgressoBiometriaDelegate configuraProgresso);
        /// <summary>
        /// A single flag switches the reader on or off; like most members here, it returns an int
        /// result code.
        /// </summary>
        int OnOffBiometricReader(bool enableBiometricReader);
        int ReadInfoBiometricReader(UsuariosBio usuariosBio);
        int ListarUsuarios();
        bool CarregarUsuariosArquivo(FileStream arquivo, UsuariosBio usuariosBio);
        bool GravarArquivoUsuarios(FileStream arquivoDestino, UsuariosBio usuariosBio);
        int ApagarTodosTemplates();
        int GravarResolucao(bool baixaResolucao);
        int RestaurarPadrao(IniFile arquivoConfiguracaoBio, int quantidadeTemplatesCadastardas);
        /// <summary>
        /// exportacaoDigitais defaults to false, so a caller that omits it gets the plain backup
        /// behaviour.
        /// </summary>
        int CriarBackup(object usuariosBioBKP, FileStream arquivoBackup, bool exportacaoDigitais = false);
        int GravarTemplate(string crachaUsuario, string[] templates);
        int ExcluirDigitaisUsuario(string idUsuario);
        /// <summary>
        /// Individual templates, the concatenated form and the finger count all come back through
        /// ref parameters, so one call can fill either form that the caller wants.
        /// </summary>
        int lerDigitaisUsuario(Funcionario cracha, ref string[] templatesIndividuias, ref string templatesConcatenados, ref int quantDigitaisTemplate);
        int RestauraBKPDigitais(object usuariosBioRestaurar, string fileName);
        int AtualizaFirmware(FileStream arquivoFirmware);
        int PersonalizaLeitorBio(string valorPersonalizado);
        int GravarUsuarioDB(byte[] registro);
        void Finalizar();
    }

    /// <summary>
    /// Delegate chamado para cada usuário lido do leitor biométrico.
    /// </summary>
    delegate void UsuarioBiometriaDelegate(DadosUsuarios dadosUsuarios, bool inicioEnvio);

    /// <summary>
    /// Delegate de progresso das operações biométricas (0 só mensagem, -1 falha, n incremento ou total).
    /// </summary>
    delegate void ProgressoBiometriaDelegate(int valor, string texto);

    /// <summary>
    /// Dados de um usuário lido do leitor biométrico.
    /// </summary>
    class DadosUsuarios
    {
        /// <summary>
        /// TotalDados and QuantidadeDadosRecebidos together let a listener compute progress, for
        /// example 25 of 100.
        /// </summary>
        public int TotalDados;
        public int QuantidadeDadosRecebidos;
        public int IdUsuario;
        /// <summary>
        /// The user id exists in both int and long form.
        /// </summary>
        public long IdUsuarioL;
        public int IdBio;
        public int NumeroTemplates;
        public byte SecurityLevel;
        public byte AuthenticationMode;
        public byte AdministrationLevel;
    }

    /// <summary>
    /// Registro de usuário do leitor Virdi.
    /// </summary>
    struct TUserRecordVirdi
    {
        public byte UserFlag;
        public byte[] RegistroUsuario;
        public int QuantidadeDigitais;
    }

    /// <summary>
    /// Registros de digitais (N x 803 bytes) do leitor Virdi.
    /// </summary>
    struct TFPRecordVirdi
    {
        /// <summary>
        /// With the per-finger size in the summary, three fingers take 3 x 803 = 2409 bytes.
        /// </summary>
        public byte[] RegistroDigital;
    }

    enum TTipoConversao { tcAltaResolucao, tcBaixaResolucao }

    enum TipoFuncao { BACKUP, RESTORE, RESTPADRAO, ExportarDigitais, APAGARDIGITAIS, ALTERARRESOLUCAO, ATUALIZAFW, CONVERTERRESOLUCAO }

    /// <summary>
    /// Módulo biométrico: códigos de retorno das operações.
    /// </summary>
    class ModuloBiometrico
    {
        /// <summary>
        /// The codes are sparse. Erro (2) and ModoManutencaoNaoHabilitado (34) share their numbers
        /// with ERRO_ENVIAR_COMANDO and ERRO_USUARIO_OCUPADO in Constantes, so a code's meaning
        /// depends on which table the caller reads it against.
        /// </summary>
        public enum Retorno
        {
            Sucesso = 0,
            Erro = 2,
            ModoManutencaoNaoHabilitado = 34,
            Falha = 134,
            NaoExisteNenhumTemplateParaUsuario = 136,
            ErroAoLerConfiguracoes = 138,
            NenhumTemplateCadastrado = 139,
            ParametroIvalido = 140,
            DigitaisUsuarioNaoEncontrada = 141
        }
    }

    /// <summary>
    /// Códigos de erro das estratégias biométricas.
    /// </summary>
    static class Constantes
    {
        /// <summary>
        /// These are plain int constants, so they compare directly with the int results of the
        /// StrategyBiometria methods.
        /// </summary>
        public const int ERRO_SUCESSO = 0;
        public const int ERRO_ENVIAR_COMANDO = 2;
        public const int ERRO_RESPOSTA_TIMEOUT = 3;
        public const int ERRO_DADOS_INVALIDOS = 33;
        public const int ERRO_USUARIO_OCUPADO = 34;
        public const int ERRO_USUARIO_NAO_LOGADO = 35;
    }

    enum ComandosSuprema
    {
        /// <summary>
        /// Implicit numbering runs from cmdSET_PARAM = 0x01 through rspSYNC = 0x09; inserting a
        /// member would shift every later value.
        /// </summary>
        cmdSET_PARAM = 0x01, cmdGET_PARAM, cmdSAVE_PARAM, cmdGET_TEMPLATE, cmdDEL_USER, cmdUPD_USER, cmdLIST_USER, cmdCLEAR_ALL, rspSYNC
    }

    enum ParametrosSuprema
    {
        /// <summary>
        /// Implicit numbering runs from 0x01 up to prmWDOG_TIMER = 0x1F. The two explicit values
        /// 0x32 and 0x42 equal dataEnrollModeLowRes and dataEnrollModeHighRes below.
        /// </summary>
        prmFIRMWARE = 0x01, prmSERIAL, prmBUILD_NUMBER, prmTYPE_OF_TEMPLATE, prmRESPONSE_DELAY, prmENROLL_MODE, prmNUM_OF_TEMPLATE,
        prmTEMPLATE_LEFT, prmTEMPLATE_SIZE, prmFREE_SCAN, prmENCRYPTION_MODE, prmTIMEOUT, prmSECURITY_LEVEL, prmIMAGE_FORMAT,
        prmDEVICE_ID, prmENABLE_SCAN_SUCCESS, prmBAUD_RATE, prmENABLE_ROT_IMAGE, prmROT_ANGLE, prmSENSITIVITY, prmIMAGE_QUALITY,
        prmAUTO_RESPONSE, prmNETWORK_MODE, prmENABLE_PROVISIONAL, prmPWR_WHEN_EMPTY, prmMATCHING_TIMEOUT, prmENROLL_DISPLACEMENT,
        prmLIGHTING_CONDITION, prmFREE_SCAN_DELAY, prmFAST_MODE, prmWDOG_TIMER,
        prmENROLL_MODE_ALL_DUAL_SCAN = 0x32, prmENROLL_MODE_DEFAULT_DUAL_SCAN = 0x42
    }

    enum RetornoComandosSuprema
    {
        flgCMD_SUCCESS = 0x10, flgCMD_SCAN_SUCCESS = 0x11, flgCMD_CONTINUE = 0x12, flgCMD_NO_USER = 0x13, flgCMD_DATA_OK = 0x83,
        /// <summary>
        /// dataOn and dataResponseDelay share 0x31, so a switch over this enum cannot use both as
        /// case labels, and converting 0x31 to a name can give either one.
        /// </summary>
        dataOff = 0x30, dataOn = 0x31, dataResponseDelay = 0x31, dataEnrollModeLowRes = 0x32, dataEnrollModeHighRes = 0x42
    }

    enum ComandoVirdi
    {
        /// <summary>
        /// Numbering runs from CMD_TEMPLATE_SEND = 0x01 to CMD_DB_PERSONALIZE_END = 0x14, by
        /// position.
        /// </summary>
        CMD_TEMPLATE_SEND = 0x01, CMD_TEMPLATE_RSP, CMD_ENQ, CMD_SYNC, CMD_LFD_CONTROL, CMD_GET_VALUE, CMD_SET_VALUE,
        CMD_GET_CONFIRM_VALUE, CMD_GET_TMP_INFO, CMD_DB_GET_ENROLLED_USER, CMD_DB_GET_ID_LIST_SUBID, CMD_DB_GET_REC, CMD_DB_ADD,
        CMD_DB_DEL, CMD_DB_DEL_ALL, CMD_USER_REG_MODE, CMD_MATCH_PROCESS_EX1, CMD_FLASH_DOWNLOAD, CMD_DB_PERSONALIZE_GET,
        CMD_DB_PERSONALIZE_END
    }

    enum ValoresBio
    {
        /// <summary>
        /// SECURITY_LEVEL starts at 1, and TEMPLATE_TYPE ends at 9.
        /// </summary>
        SECURITY_LEVEL = 1, USING_RELAY, SECURITY_LEVEL_IDENTIFY, LFD_LEVEL, ROTATE_CAPTURE, ROTATE_MATCHING, REGISTER_QUALITY,
        FAST_MODE, TEMPLATE_TYPE
    }
}
