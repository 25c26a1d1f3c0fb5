using System;
using Brarerix.Net;

namespace Brarerix.Comunicador
{
    /// <summary>
    /// Status da conexão de um equipamento.
    /// </summary>
    public enum StatusEquipamento : int { Conectado, Desconectado };

    /// <summary>
    /// Resultado das operações da lista de equipamentos.
    /// </summary>
    public enum ResultadoOperacao
    {
        Sucesso = 0,
        Nao_Permitido = 1,
        Nr_Equipamento_Invalido = 2,
        Equipamento_Ja_Existe = 3,
        IP_Invalido = 4,
        Erro_Inesperado = 5,
        Equipamento_Nao_Existe = 6
    }

    /// <summary>
    /// Delegate que trata um pacote de acesso recebido de um equipamento.
    /// </summary>
    delegate void TratarPacoteDelegate(byte[] dados, StatusPacote status, int indiceEquipamento);

    /// <summary>
    /// Status de um pacote recebido.
    /// </summary>
    enum StatusPacote { OK }

    /// <summary>
    /// Tipo do comando enviado ao equipamento. Login pode ser enviado antes da conexão estar estabelecida.
    /// </summary>
    enum TipoComando { Login, Requisicao, Acesso }

    /// <summary>
    /// Estado do protocolo durante uma solicitação de acesso.
    /// </summary>
    enum StatusProtocolo { Desocupado, Processando }

    /// <summary>
    /// Tipo do leitor biométrico do equipamento ('N', 'S', 'V' ou 'C' na apresentação).
    /// </summary>
    enum LeitorBio { Nenhum, Suprema, Virdi, Cama }

    /// <summary>
    /// Confirmação de recebimento (retorno) de um pacote enviado.
    /// </summary>
    struct RetornoRecebimentoPacote
    {
        public int respostaConfirmacaoEnviaPacote;
        public PacoteRetornos pacoteRetornos;
    }

    /// <summary>
    /// Resposta aguardada de um comando enviado.
    /// </summary>
    struct RetornoComandoRequisicao
    {
        public byte comandoEsperado;
        public byte[] dadosRecebidos;
        public int aguardandoRespostaComando;
    }

    /// <summary>
    /// Delegate que envia um comando de coleta e devolve a resposta.
    /// </summary>
    delegate int EnviarComandoColetaDelegate(byte[] dadosEnviados, out byte[] dadosRecebidos);

    /// <summary>
    /// Delegate que lê uma página da memória do equipamento.
    /// </summary>
    delegate int LerPaginaEquipamentoDelegate(int numeroPagina, out byte[] dados);

    /// <summary>
    /// Delegate de evento recebido pelo filtro de mensagens.
    /// </summary>
    delegate void RecebeuEventoDelegate(string mensagem);

    /// <summary>
    /// Tipo de coleta: todos os registros (0x00) ou só os novos (0x01).
    /// </summary>
    enum TipoColeta { Total, Parcial }

    /// <summary>
    /// Filtro de data aplicado aos registros coletados.
    /// </summary>
    class FiltroColeta
    {
        public bool Habilitado;
        public DateTime Inicio;
        public DateTime Fim;
    }

    /// <summary>
    /// Registro de acesso lido da memória do equipamento.
    /// </summary>
    class RegistroAcesso
    {
        public DateTime DataHora;
        public string Cracha;
        public int TipoRegistro;
        public int FonteRegistro;
        public string Sentido;
        public int Giro;
    }

    /// <summary>
    /// Códigos de resultado da coleta e dos protocolos dos leitores.
    /// </summary>
    static class RESULTADO
    {
        public const int SUCESSO = 0;
        public const int PROTOCOLO_CHECKSUMCABECALHOINVALIDO = 129;
        public const int PROTOCOLO_CHECKSUMINVALIDO = 130;
        public const int PROTOCOLO_TAMDADOSINVALIDO = 131;
        public const int COLETASUCESSO_NENHUM = 146;
        public const int FALHACOLETA_FALHAARQUIVO = 147;
    }

    /// <summary>
    /// Status de saída do login e códigos de data inválida.
    /// </summary>
    enum StatusSaida { Success = 0, PasswordIO = 1, InvalidData = 148, InvalidPointerEndDate = 149 }

    /// <summary>
    /// Status de gravação devolvido pelo equipamento.
    /// </summary>
    enum StatusGravacao { Success = 0, Failure = 1, PortaUsuariosCheia = 2, JaExiste = 3 }

    enum TipoLeitura : byte { AcessoMemoria = 5 }

    enum TipoDataHora : byte { AjustarDataHora = 8, ObterDataHora = 9 }

    enum TipoFormat : byte { Formatar = 0x12 }

    enum TipoDesconexao : byte { Desconectar = 2 }

    enum TipoAcesso : byte { RespostaSolitacao = 6, LiberarAcesso = 0x11 }

    enum TipoRespostaSolicitacao : byte { NaoLiberarAcesso = 0, LiberaCatracaEntrada = 1, LiberaCatracaSaida = 2, ExibirMensagemLCD = 3 }

    enum TipoBiometria : byte { NaoExigeBiometria = 0, ExigeBiometria = 1 }

    /// <summary>
    /// Item exibido na lista do formulário de progresso.
    /// </summary>
    class ItemAtualizacao
    {
        public string NomeItem;
        public string Mensagem;
        public StatusAtualizacao StatusAtualizacao;
    }

    /// <summary>
    /// Status de um item do formulário de progresso (índice da imagem).
    /// </summary>
    enum StatusAtualizacao { SemStatus, Ok, Erro, Informacao, Pausa }
}
