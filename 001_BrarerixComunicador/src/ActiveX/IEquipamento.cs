using System;
using System.Runtime.InteropServices;

namespace Brarerix.Comunicador.ActiveX
{
    /// <summary>   Interface referente à comunicação com o equipamento. </summary>
    public interface IEquipamento
    {
        /// <summary>   Propriedade que retorna o ip do equipamento. </summary>
        string Ip { get; }


        /// <summary>   Propriedade que retorna a porta do equipamento. </summary>
        int Porta { get; }

        /// <summary>   Propriedade que retorna o número do equipamento. </summary>
        string NumeroEquipamento { get; }


        /// <summary>   Propriedade que retorna o status atual da comunicação com o equipamento. </summary>
        StatusEquipamento Status { get; }

        /// <summary>   Conecta com o equipamento se existir placa ethernet e se os parêmetros de ip e porta setados estiverem corretos. </summary>
        /// <param name="senhaComunicacao"> Parâmetro que contém a senha de comunicação com o Equipamento </param>
        /// <returns> Retorna a situacao da operacao </returns>
        int Conectar(string senhaComunicacao);

        /// <summary>   Desconecta a comunicação com o equipamento. </summary>
        /// <returns> Retorna a situacao da operacao </returns>
        int Desconectar();

        /// <summary>   Atualiza o Equipamento com o firmware que resta no caminho setado. </summary>
        /// <param name="caminhoArquivo"> Caminho onde está o arquivo de atualização do Equipamento</param>
        /// <param name="mostraTelaProgresso"> Parâmetro que indica se deve ou não mostrar barra de progresso de atualização</param>
        /// <returns> Retorna a situacao da operacao </returns>
        int AtualizarEquipamento(String caminhoArquivo, Boolean mostraTelaProgresso = true);

        /// <summary>   Gerenciador de digitais do equipamento. </summary>
        /// <returns> Retorna a situacao da operacao </returns>
        int GerenciadorBiometrico();

        /// <summary>   Exporta todos os templates do equipamento para o servidor. </summary>
        /// <param name="mostraTelaProgresso"> Parâmetro que indica se deve ou não mostrar barra de progresso de exportação</param>
        /// <returns> Retorna a situacao da operacao </returns>
        int ExportarDigitais(Boolean mostraTelaProgresso = true);

        /// <summary>   Atualiza a data e hora do Equipamento. </summary>
        /// <param name="dia"> Dia que se deseja setar no relógio do Equipamento </param>
        /// <param name="mes"> Mês que se deseja setar no relógio do Equipamento </param>
        /// <param name="ano"> Ano que se deseja setar no relógio do Equipamento </param>
        /// <param name="hora"> Hora que se deseja setar no relógio do Equipamento </param>
        /// <param name="minuto"> Minuto que se deseja setar no relógio do Equipamento </param>
        /// <param name="segundo"> Segundo que se deseja setar no relógio do Equipamento </param>
        /// <returns> Retorna a situacao da operacao </returns>
        int AjustarDataHora(int dia, int mes, int ano, int hora, int minuto, int segundo);

        /// <summary>   Busca a data e hora do Equipamento. </summary>
        /// <param name="dia"> Dia que se deseja setar no relógio do Equipamento </param>
        /// <param name="mes"> Mês que se deseja setar no relógio do Equipamento </param>
        /// <param name="ano"> Ano que se deseja setar no relógio do Equipamento </param>
        /// <param name="hora"> Hora que se deseja setar no relógio do Equipamento </param>
        /// <param name="minuto"> Minuto que se deseja setar no relógio do Equipamento </param>
        /// <param name="segundo"> Segundo que se deseja setar no relógio do Equipamento </param>
        /// <returns> Retorna a situacao da operacao </returns>
        int ObterDataHora(out int dia, out int mes, out int ano, out int hora, out int minuto, out int segundo);

        /// <summary>   Envia informações para o Equipamento para responder a solicitação de acesso. </summary>
        /// <param name="acaoAcesso">       Parâmetro que indica se a solicitação de acesso será liberada ou bloqueada. </param>
        /// <param name="exigeBiometria">   Exige biometria configura se o equipamento vai exigir ou não biometria.</param>
        /// <param name="textolinha1">      Texto 1 de acordo com a tela Layout Padrão. </param>
        /// <param name="textolinha2">      Texto 2 de acordo com a tela Layout Padrão. </param>
        /// <param name="tempoLiberacao">   Tempo que se mantem o acesso aberto </param>
        /// <returns> Retorna a situacao da operacao </returns>
        int ResponderSolicitacaoAcesso(int acaoAcesso, int exigeBiometria, String textolinha1, String textolinha2, int tempoLiberacao);

        /// <summary>   Coleta os registros do Equipamento e cria arquivo na pasta e nome escolhidos como parâmetro. </summary>
        /// <param name="localArmazenamentoArquivo"> Local de armazenamento do arquivo</param>
        /// <param name="nomeArquivo"> Nome do arquivo gerado da coleta dos registros do Equipamento </param>
        /// <param name="exibeFormulario">   Exibe tela de progresso da operacao </param>
        /// <returns> Retorna a situacao da operacao </returns>
        int ColetarRegistros(String localArmazenamentoArquivo, String nomeArquivo, Boolean exibeFormulario = true);

        /// <summary>   Recupera os registros coletados do Equipamento e recuperados para o banco de dados do microterminal que estão localizados na pasta e nome escolhidos como parâmetro. </summary>
        /// <param name="localArmazenamentoArquivo"> Local de armazenamento do arquivo</param>
        /// <param name="nomeArquivo"> Nome do arquivo gerado da da coleta dos registros do Equipamento </param>
        /// <param name="anoInicial"> Ano inicial da recuperacao dos registros </param>
        /// <param name="mesInicial"> Mês inicial da recuperacao dos registros </param>
        /// <param name="diaInicial"> Dia inicial da recuperacao dos registros </param>
        /// <param name="anoFinal"> Ano final da recuperacao dos registros </param>
        /// <param name="mesFinal"> Mês final da recuperacao dos registros </param>
        /// <param name="diaFinal"> Dia final da recuperacao dos registros </param>
        /// <param name="exibeFormulario"> Exibe tela de progresso da operacao </param>
        /// <returns> Retorna a situacao da operacao </returns>
        int RecuperarRegistros(String localArmazenamentoArquivo, String nomeArquivo, int anoInicial, int mesInicial, int diaInicial, int anoFinal, int mesFinal, int diaFinal, Boolean exibeFormulario = true);

        /// <summary>   Gera um arquivo no diretório local de armazenamento com o nome escolhido como parâmetro que sera uma cópia de memoria do equipamento naquele momento. </summary>
        /// <param name="localArmazenamentoArquivo"> Local de armazenamento do arquivo</param>
        /// <param name="exibeFormulario"> Exibe tela de progresso da operacao </param>
        /// <returns> Retorna a situacao da operacao </returns>
        int GerarEspelhoMT(String localArmazenamentoArquivo, Boolean exibeFormulario);

        /// <summary>   Envia informações para o Equipamento para Liberar/Bloquear o acesso. </summary>
        /// <param name="acaoAcesso">       Parâmetro que indica se a solicitação de acesso será liberada ou bloqueada. </param>
        /// <param name="textolinha1">      Texto 1 de acordo com a tela Layout Padrão. </param>
        /// <param name="textolinha2">      Texto 2 de acordo com a tela Layout Padrão. </param>
        /// <param name="tempoLiberacao">   Tempo que se mantem o acesso aberto </param>
        /// <returns> Retorna a situacao da operacao </returns>
        Int32 LiberarAcesso(int acaoAcesso, String textolinha1, String textolinha2, int tempoLiberacao);

        /// <summary>   Formata o equipamento. </summary>
        /// <returns> Retorna a situacao da operacao </returns>
        int FormatarEquipamento();

        /// <summary>   Ativa o gerenciamento das digitais pelo microterminal. </summary>
        /// <returns> Retorna a situacao da operacao </returns>
        int AtivarGerencimentoBiometrico();

        /// <summary>   Desativa o gerenciamento das digitais pelo microterminal. </summary>
        /// <returns> Retorna a situacao da operacao </returns>
        int DesativarGerencimentoBiometrico();

        /// <summary>   Pega a lista de usuarios que possuem digitais gravadas no banco do equipamento e retorna o crachá e a quantidade de templates do usuário </summary>
        /// <param name="Lista_Cracha_QuantBiometrias"> Retorna de saida a lista de usuarios que possuem biometrias gravadas</param>
        /// <returns> Retorna a situacao da operacao </returns>
        int ListarUsuariosBiometria(out System.Collections.Generic.KeyValuePair<String, String>[] Lista_Cracha_QuantBiometrias);

        /// <summary>   Lê os templates do usuário através do crachá passado como parâmetro </summary>
        /// <param name="crachaUsuario"> Crachá do usuário que se deseja ler os tempaltes bio</param>
        /// <param name="templatesIndividuais"> Retorna de saida os templates do usuário </param>
        /// <returns> Retorna a situacao da operacao </returns>
        int LerTemplatesUsuario(String crachaUsuario, out String[] templatesIndividuais);

        /// <summary>   Lê os templates do usuário através do crachá passado como parâmetro, retornando quantidade de templates e uma string com os templates concatenados (usado para integração java e Protheus) </summary>
        /// <param name="crachaUsuario"> Crachá do usuário que se deseja ler os tempaltes bio</param>
        /// <param name="templatesConcatenados"> Retorna de saida os templates concatenados do usuário </param>
        /// <param name="quantDigitaisTemplate"> Retorna de saida a quantidade de templates</param>
        /// <returns> Retorna a situacao da operacao </returns>
        int LerTemplatesUsuario(String crachaUsuario, out String templatesConcatenados, out int quantDigitaisTemplate);

        /// <summary>   Exclui os templates do usuário através do crachá passado como parâmetro </summary>
        /// <param name="crachaUsuario"> Crachá do usuário que se deseja ler os tempaltes bio</param>
        /// <returns> Retorna a situacao da operacao </returns>
        int ExcluirTemplatesUsuario(String crachaUsuario);

        /// <summary>   Grava os templates passados como parâmetro do usuário através do crachá passado como parâmetro no equipamento </summary>
        /// <param name="crachaUsuario"> Crachá do usuário que se deseja ler os tempaltes bio</param>
        /// <param name="templatesIndividuais"> Retorna de saida os templates do usuário </param>
        /// <returns> Retorna a situacao da operacao </returns>
        int GravarTemplatesUsuario(String crachaUsuario, [MarshalAs(UnmanagedType.SafeArray)] ref string[] templatesIndividuais);

        /// <summary>   Grava os templates passados como parâmetro (em string concatenada) do usuário através do crachá passado como parâmetro no equipamento </summary>
        /// <param name="crachaUsuario"> Crachá do usuário que se deseja ler os tempaltes bio</param>
        /// <param name="templatesConcatenadas"> Retorna de saida os templates concatenados</param>
        /// <returns> Retorna a situacao da operacao </returns>
        int GravarTemplatesUsuario(String crachaUsuario, String templatesConcatenadas);
    }
}
