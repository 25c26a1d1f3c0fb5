using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Brarerix.Net;
using Brarerix.Net.Protocolo;
using Brarerix.Util;
using Brarerix.LogEventos;

#pragma warning disable 1591

namespace Brarerix.Comunicador
{
    internal class BiometriaCamaStrategy : StrategyBiometria
    {
        /// <summary>
        /// Número do protocolo de pacotes da biometria CAMA
        /// </summary>
        private const short PROTOCOLO_BIOMETRIA_CAMA = 1;

        /// <summary>
        /// Comando de status enviado pelo leitor Virdi
        /// </summary>
        private const byte COMANDO_VIRDI_STATUS_IS = 0x56;

        /// <summary>
        /// Comandos do leitor biométrico CAMA
        /// </summary>
        private const byte COMANDO_LER_INFO_LEITOR = 0x00;
        private const byte COMANDO_APAGAR_DIGITAIS = 0x01;
        private const byte COMANDO_LER_REGISTRO = 0x02;
        private const byte COMANDO_GRAVAR_REGISTRO = 0x03;
        private const byte COMANDO_LER_LISTA_USUARIOS = 0x04;
        private const byte COMANDO_EXCLUIR_DIGITAIS_USUARIO = 0x05;

        /// <summary>
        /// Códigos de retorno das operações
        /// </summary>
        private const int ERRO_COMUNICACAO = 2;
        private const int TIMEOUT_COMUNICACAO = 3;
        private const int ERRO_PARAMETROS_INVALIDOS = 33;
        private const int EQUIPAMENTO_OCUPADO = 34;
        private const int EQUIPAMENTO_NAO_LOGADO = 35;

        /// <summary>
        /// Quantidade máxima de digitais por funcionário
        /// </summary>
        private const int DIGITAIS_POR_FUNCIONARIO = 5;

        /// <summary>
        /// Nome do parâmetro do firmware
        /// </summary>
        private const string CPARAMETRO_FIRMWARE = "FIRMWARE";

        /// <summary>
        /// Pacotes da biometria CAMA
        /// </summary>
        private ProtocoloPacotes protocoloPac = null;

        /// <summary>
        /// Instância do protocolo de biometria CAMA
        /// </summary>
        private ProtocoloCama protocoloBio = null;

        /// <summary>
        /// Componente de contagem de tempo
        /// </summary>
        private TimeCount tmrLocal;

        /// <summary>
        /// Propriedade do delegate a ser chamado para informar os usuário
        /// </summary>
        private UsuarioBiometriaDelegate onUsuarioBiometria;

        /// <summary>
        /// Numero do equipamento em comunicação
        /// </summary>
        private string numeroEquipamento;

        /// <summary>
        /// Indica se existe um pacote sendo enviado ao equipamento
        /// </summary>
        private int enviandoPacote = 0;

        /// <summary>
        /// Usuários bio lidos no leitor biométrico
        /// </summary>
        private UsuariosBio usuariosBio;

        /// <summary>
        /// Total de Alertas gerados na transferência
        /// </summary>
        private int totalAlerta = 0;

        /// <summary>
        /// Lista com usuários
        /// </summary>
        private List<Funcionario> listaFuncionariosBiometricos = new List<Funcionario>();

        /// <summary>
        /// Log de registros do aplicativo
        /// </summary>
        private Log logEventos;

        /// <summary>
        /// Mutex para controlar a recepção dos pacotes biométrico
        /// </summary>
        private Mutex mtx = new Mutex();

        /// <summary>
        /// Foi tomado timeOut na recepção do comando biométrico
        /// </summary>
        private bool TimeOut = false;

        /// <summary>
        /// Estrutura utilizada para detectar retorno de confirmação de envio de comando ao leitor
        /// </summary>
        private RetornoRecebimentoPacote retornoRecebimentoPacote;

        /// <summary>
        /// Dalegate para configurar o progresso da operação
        /// </summary>
        private ProgressoBiometriaDelegate onProgressoBiometria;

        /// <summary>
        /// Dalegate para configurar o progresso da operação
        /// </summary>
        private ProgressoBiometriaDelegate onConfiguraProgresso;

        /// <summary>
        /// Estrutura dos retornos esperados do leitro biométrico cama
        /// </summary>
        private RetornoComandoRequisicao retornoComandoCama;

        /// <summary>
        /// Tempo de espera por respostas
        /// </summary>
        private int ESPERA_RESPOSTA = 5000;

        /// <summary>
        /// Assinatura do Delegate que retornar a quantidade de pacotes que serão recebidos, quantidade de
        /// pacotes recebido e os bytes recebidos
        /// </summary>
        /// <param name="quantidadePacotesReceber">quantidade de pacotes a serem recebidos</param>
        /// <param name="quantidadePacotesRecebido">quantidade de pacotes recebidos</param>
        /// <param name="pacoteVirdi">ponteiro para o pacote virdi recebido</param>
        /// <returns>retorna 0 se sucesso e 1 se falha</returns>
        internal delegate int DadosPacote(int quantidadePacotesReceber, int quantidadePacotesRecebido, ref PacoteVirdi pacoteVirdi);

        /// <summary>
        /// Método trata o retorno do protocolo de pacotes
        /// </summary>
        /// <param name="retorno">retorno do protocolo de pacotes</param>
        private void TratarRetorno(PacoteRetornos retorno)
        {
            //Dados do retorno
            retornoRecebimentoPacote.pacoteRetornos = retorno;

            //Trocar o valor para confirmar o recebimento do pacote
            Interlocked.CompareExchange(ref retornoRecebimentoPacote.respostaConfirmacaoEnviaPacote, 1, 0);
        }

        /// <summary>
        /// Finalizar a classe biométrica
        /// </summary>
        public void Finalizar()
        {
            //Remover os eventos da instância do protocolo de pacotes
            protocoloPac.OnRecebeRetorno -= new PacoteRetornoRecebidoDelegate(TratarRetorno);
            protocoloPac.OnRecebePacote -= new PacoteRecebidoDelegate(TratarPacoteRecebidoBio);

            //Excluir valores das propriedades
            protocoloPac = null;
            tmrLocal = null;
            logEventos = null;
            protocoloBio = null;
            mtx.Close();
            mtx = null;
        }

        /// <summary>
        /// Método trata o recebimento dos pacotes biométricos
        /// </summary>
        /// <param name="protocolo">número do protocolo</param>
        /// <param name="pacote">pacote enviado pelo leitor biométrico</param>
        private void TratarPacoteRecebidoBio(short protocolo, byte[] pacote)
        {
            //Bloquear o mutex
            mtx.WaitOne();

            try
            {
                if (protocolo == PROTOCOLO_BIOMETRIA_CAMA)
                {
                    //Verifica se o pacote devolvido pelo equipamento
                    if (pacote[0x01] == COMANDO_VIRDI_STATUS_IS && pacote[0x00] == 0x02 && pacote.Length == 20)
                    {
                        logEventos.AdicionarErro("BIO_VIRDI_CMD_IS");
                        Thread.Sleep(1);
                    }
                    else
                    {
                        //enquanto nao pode efetuar a confirmação do comando (no máximo o tempo de espera da resposta)
                        for (int espera = 0; retornoComandoCama.aguardandoRespostaComando == 0 && espera < ESPERA_RESPOSTA; espera++)
                            Thread.Sleep(1);

                        //Ninguém espera por este pacote: descartar
                        if (retornoComandoCama.aguardandoRespostaComando == 0)
                            return;

                        // Se pacote é nulo, aconteceu algo muito errado. Log.
                        if (pacote == null)
                            logEventos.AdicionarErro("Pacote NULL.");

                        //Atualizar os dados de retorno
                        retornoComandoCama.dadosRecebidos = pacote;

                        // Marca que o processo saiu do estágio de espera pela resposta
                        Interlocked.CompareExchange(ref retornoComandoCama.aguardandoRespostaComando, 0, 1);
                    }
                }
                else
                    Thread.Sleep(1);
            }
            finally
            {
                mtx.ReleaseMutex();
            }
        }

        /// <summary>
        /// Método realiza o envio de um pacote para o leitor biométrico
        /// </summary>
        /// <param name="pacote">pacote a ser enviado</param>
        /// <param name="aguardaACK">true para aguardar o comando ACK enviado pelo leitor biométrico</param>
        /// <returns>retorna 0 para SUCESSO
        ///          retorna 2 para ERRO_COMUNICAÇÃO ERRO AO ENVIAR PARA O EQUIPAMENTO
        ///          retorna 3 para TIMEOUT ENVIO DE COMANDO AO EQUIPAMENTO
        ///          retorna 33(ERRO_PARAMETROS_INVALIDOS) QUANDO O PACOTE ESTÁ INVÁLIDO
        ///          retorna 34(EQUIPAMENTO_OCUPADO) para EQUIPAMENTO OCUPADO
        ///          retorna 35(EQUIPAMENTO_NAO_LOGADO) EQUIPAMENTO NAO LOGADO</returns>
        private int EnviaPacoteEquipamento(byte[] pacote, bool aguardaACK)
        {
            //verificar se possui algum comando de biometria sendo enviado, caso contrario sinalizar o inicio do envio do comando
            //Iniciar o processo de envio do comando para o equipamento -> valor default no equipamento eh 0 e o valor 1 indica que o envio eh de um comando biométrico
            if (Interlocked.CompareExchange(ref enviandoPacote, 1, 0) == 1)
                //Equipamento ocupado enviando outro comando codigo do retorno eh baseado no esquema de retorno em modo online mas equipamento ocupado
                return EQUIPAMENTO_OCUPADO;

            try
            {
                if (protocoloPac != null)
                {
                    //Efetuar o envio do pacote
                    try
                    {
                        //Iniciar dados do retorno
                        if (pacote != null)
                        {
                            retornoComandoCama.comandoEsperado = pacote[0];
                            retornoComandoCama.dadosRecebidos = null;
                        }

                        //Enviar o pacote
                        protocoloPac.EnviarPacote(PROTOCOLO_BIOMETRIA_CAMA, pacote);
                    }
                    catch (Exception ex)
                    {
                        logEventos.AdicionarExcecao(
                            string.Format("Não foi possível enviar a requisição para o equipamento {0}.",
                                          numeroEquipamento), ex);
                        return ERRO_COMUNICACAO;
                    }

                    // Se o método indicou que nao precisa de ACK, retornar
                    if (aguardaACK == false)
                    {
                        return (int)PacoteRetornos.Ok;
                    }

                    // Esperar pela resposta
                    tmrLocal.Inicializar();
                    TimeOut = false;
                    while (retornoRecebimentoPacote.respostaConfirmacaoEnviaPacote == 0 && TimeOut == false)
                        TimeOut = tmrLocal.VerificarTimeOut(ESPERA_RESPOSTA);

                    if (TimeOut == true)
                    {
                        logEventos.AdicionarErro(string.Format("Timeout no envio do comando Virdi {0} ao equipamento {1}.",
                                                               pacote != null ? pacote[1] : 0, numeroEquipamento));

                        return TIMEOUT_COMUNICACAO;
                    }

                    if (retornoRecebimentoPacote.pacoteRetornos == PacoteRetornos.Ok)
                        return (int)PacoteRetornos.Ok;

                    //EQUIPAMENTO OCUPADO
                    if (retornoRecebimentoPacote.pacoteRetornos == PacoteRetornos.EquipamentoOcupado)
                    {
                        logEventos.AdicionarErro(string.Format("O comando Virdi {0} enviado foi recebido, porém o equipamento {1} está ocupado.", pacote[1], numeroEquipamento));
                        return EQUIPAMENTO_OCUPADO;
                    }

                    //EQUIPAMENTO NÃO LOGADO
                    if (retornoRecebimentoPacote.pacoteRetornos == PacoteRetornos.UsuarioNaoLogado)
                    {
                        logEventos.AdicionarErro(string.Format("O comando Virdi {0} enviado foi recebido, porém não foi efetuado o login no equipamento {1}.", pacote[1], numeroEquipamento));
                        return EQUIPAMENTO_NAO_LOGADO;
                    }

                    logEventos.AdicionarErro(string.Format("O conteúdo do comando Virdi {0} enviado para equipamento {1} esta inválido.", pacote[1], numeroEquipamento));

                    //PARÂMETROS INVÁLIDOS
                    return ERRO_PARAMETROS_INVALIDOS;
                }
                else
                {
                    logEventos.AdicionarErro(string.Format("Classe BiometriaVirdi - Protocolo de Pacotes é NULL. Não é possível tratar a comunicação com o equipamento {0}.", numeroEquipamento));
                }
                return ERRO_COMUNICACAO;
            }
            finally
            {
                //Indicar que é para desconsiderar o recebimento do pacote
                Interlocked.CompareExchange(ref retornoRecebimentoPacote.respostaConfirmacaoEnviaPacote, 0, 1);

                //Indicar que o envio a fase de envio foi finalizada
                Interlocked.CompareExchange(ref enviandoPacote, 0, 1);
            }
        }

        /// <summary>
        /// O método aguarda a resposta da do comando ao leitor biométrico e retorna se houve timeout
        /// </summary>
        /// <param name="milisegundos">tempo de espera</param>
        /// <returns>retorna 0 para SUCESSO
        ///          retorna 2 para ERRO_COMUNICAÇÃO ERRO AO ENVIAR PARA O EQUIPAMENTO
        ///          retorna 3 para TIMEOUT ENVIO DE COMANDO AO EQUIPAMENTO</returns>
        private int EsperarResposta(int milisegundos)
        {
            try
            {
                //Começar o ticket de contagem de tempo
                tmrLocal.Inicializar();
                TimeOut = false;

                //Esperar o comando ser recebido pela thread de recepção dos pacotes
                while (retornoComandoCama.aguardandoRespostaComando == 1 && TimeOut == false)
                    TimeOut = tmrLocal.VerificarTimeOut(milisegundos);

                //Se estourou o tempo de espera, retornar código
                if (TimeOut == true)
                {
                    //Indicar que é para desconsiderar o pacote recebido e retornar erro
                    Interlocked.CompareExchange(ref retornoComandoCama.aguardandoRespostaComando, 0, 1);

                    logEventos.AdicionarErro(string.Format("Timeout no recebimento da resposta do comando {0:x2} no equipamento {1}.", retornoComandoCama.comandoEsperado, numeroEquipamento));
                    return TIMEOUT_COMUNICACAO;
                }

                return (int)PacoteRetornos.Ok;
            }
            catch (Exception ex)
            {
                logEventos.AdicionarExcecao("ERRO", ex);
            }

            return ERRO_COMUNICACAO;
        }

        /// <summary>
        /// Método envia o comando biométrico para o equipamento e espera o seu retorno em tempo social
        /// </summary>
        /// <param name="comando">comando a ser enviado</param>
        /// <param name="dados">dados complementares do comando</param>
        /// <returns>retorna 0 para SUCESSO
        ///          retorna 2 para ERRO_COMUNICAÇÃO ERRO AO ENVIAR PARA O EQUIPAMENTO
        ///          retorna 3 para TIMEOUT ENVIO DE COMANDO AO EQUIPAMENTO</returns>
        private int EnviarComandoBiometria(byte comando, byte[] dados)
        {
            return EnviarComandoBiometria(comando, dados, ESPERA_RESPOSTA);
        }

        /// <summary>
        /// Método envia o comando biométrico para o equipamento e espera o seu retorno em uma forma customizada
        /// </summary>
        /// <param name="comando">comando a ser enviado</param>
        /// <param name="dados">dados complementares do comando</param>
        /// <param name="tempoAguardaResposta">tempo de aguardo da resposta em mili-segundos</param>
        /// <returns>retorna 0 para SUCESSO
        ///          retorna 2 para ERRO_COMUNICAÇÃO ERRO AO ENVIAR PARA O EQUIPAMENTO
        ///          retorna 3 para TIMEOUT ENVIO DE COMANDO AO EQUIPAMENTO</returns>
        private int EnviarComandoBiometria(byte comando, byte[] dados, int tempoAguardaResposta)
        {
            //Limpar o protocolo
            protocoloBio.Pacote.Limpar();
            protocoloBio.Pacote.Comando = comando;
            protocoloBio.Pacote.Dados = dados;
            protocoloBio.Pacote.Tamanho = dados.Length + 1;

            int retorno;
            byte[] pacote = protocoloBio.Empacotar();

            //sinalozar que o ack esta sendo gerado
            Interlocked.CompareExchange(ref retornoComandoCama.aguardandoRespostaComando, 0, 1);

            //Solicitar o envio do pacote e esperar o ACK
            retorno = EnviaPacoteEquipamento(pacote, true);

            //resetar a estrutura de validação de recebimento do ack
            Interlocked.CompareExchange(ref retornoComandoCama.aguardandoRespostaComando, 1, 0);

            if (retorno != (int)PacoteRetornos.Ok)
            {
                logEventos.AdicionarInformacao(string.Format("<== O Comando 0x{0:x2} retornou 0x{1:x2} .", comando, retorno));
                return retorno;
            }

            //Esperar pela resposta
            retorno = EsperarResposta(tempoAguardaResposta);
            if (retorno != (int)PacoteRetornos.Ok)
                return retorno;

            //Gravar dados na estrutura do protocoloBio
            retorno = protocoloBio.Desempacotar(retornoComandoCama.dadosRecebidos);
            if (retorno != (int)PacoteRetornos.Ok)
            {
                logEventos.AdicionarErro("Pacote inválido");
                return retorno;
            }

            //se o comando recebido for diferente do comando esperado
            if (retornoComandoCama.comandoEsperado != protocoloBio.Pacote.Comando)
            {
                logEventos.AdicionarErro(string.Format("Comando recebido diferente do comando esperado. Recebido {0:x2}, esperado {1:x2}.", protocoloBio.Pacote.Comando, retornoComandoCama.comandoEsperado));
                return ERRO_COMUNICACAO;
            }

            return (int)PacoteRetornos.Ok;
        }

        /// <summary>
        /// Envia o progresso da operação
        /// </summary>
        /// <param name="increases">progresso</param>
        /// <param name="textoProgresso">texto do progresso</param>
        private void SetProgress(int increases, string textoProgresso)
        {
            if (onProgressoBiometria != null)
                onProgressoBiometria(increases, textoProgresso);
        }

        /// <summary>
        /// Envia o progresso da operação
        /// </summary>
        /// <param name="increases">progresso</param>
        private void SetProgress(int increases)
        {
            SetProgress(increases, "");
        }

        /// <summary>
        /// Envia o progresso da operação
        /// </summary>
        /// <param name="textoProgresso">texto do progresso</param>
        private void SetProgress(string textoProgresso)
        {
            SetProgress(-1, textoProgresso);
        }

        /// <summary>
        /// Configura o progresso da operação
        /// </summary>
        /// <param name="totalProgress">total do progresso</param>
        /// <param name="textoProgresso">texto do progresso</param>
        private void ConfigurarProgresso(int totalProgress, string textoProgresso)
        {
            if (onConfiguraProgresso != null)
                onConfiguraProgresso(totalProgress, textoProgresso);
        }

        /// <summary>
        /// Ler as informações do leitor biometrico, para determinar o firmware do leitor
        /// </summary>
        /// <param name="usuariosBio">estrutura com as informações de usuário</param>
        /// <returns>retorna 0 para SUCESSO
        ///          retorna 2 para ERRO_COMUNICAÇÃO ERRO AO ENVIAR PARA O EQUIPAMENTO
        ///          retorna 3 para TIMEOUT ENVIO DE COMANDO AO EQUIPAMENTO</returns>
        internal int LerInformacaoLeitor(UsuariosBio usuariosBio)
        {
            //Montar pacote enviado ao leitor
            byte[] vetorDados = new byte[0];
            int suces = EnviarComandoBiometria(COMANDO_LER_INFO_LEITOR, vetorDados);
            if (suces != 0)
            {
                logEventos.AdicionarErro(string.Format("Erro ao tentar ler o valor do comando 0x{0:x2} do leitor biométrico.", COMANDO_LER_INFO_LEITOR));
                return suces;
            }

            //Gravar dado do firmware no BioFuncionário
            MemoryStream vetorDadosPacote = new MemoryStream(protocoloBio.Pacote.Dados);
            BinaryReader leitorStream = new BinaryReader(vetorDadosPacote);
            usuariosBio.TotalDigitaisCadastradas = leitorStream.ReadInt16();
            usuariosBio.QuantidadeDigitaisDisponiveis = leitorStream.ReadInt16();
            usuariosBio.QuantidadeTemplatesCadastardas = usuariosBio.TotalDigitaisCadastradas;
            usuariosBio.Firmware = leitorStream.ReadInt16();
            return 0;
        }

        #region StrategyBiometria Members

        /// <summary>
        ///  Configurar a classe de biometria
        /// </summary>
        /// <param name="protocolo">Classe de protocolo</param>
        /// <param name="tempoEsperaRespostaBio">tempo de espera por resposta do leitor em segundos</param>
        /// <param name="numeroEquipamento">número do equipamento que esta sendo comunicado</param>
        public void ConfiguraClasse(ProtocoloPacotes protocolo, int tempoEsperaRespostaBio, string numeroEquipamento, Log logEventos)
        {
            //Configurar os tempos de aguardo de resposta
            ESPERA_RESPOSTA = tempoEsperaRespostaBio;
            this.numeroEquipamento = numeroEquipamento;
            this.logEventos = logEventos;
            //Atribui a instância
            protocoloPac = protocolo;

            //Eventos do Pacote
            protocoloPac.OnRecebeRetorno += TratarRetorno;
            protocoloPac.OnRecebePacote += TratarPacoteRecebidoBio;
            retornoRecebimentoPacote.respostaConfirmacaoEnviaPacote = 0;

            protocoloBio = new ProtocoloCama();
            protocoloBio.Log = logEventos;
            tmrLocal = new TimeCount();
        }

        /// <summary>
        /// Método estabelece o método de delegate para estar informando os usuários biométricos
        /// </summary>
        /// <param name="onUsuarioBiometria">método de delegate</param>
        public void SetUsuarioBiometriaDelegate(UsuarioBiometriaDelegate onUsuarioBiometria)
        {
            this.onUsuarioBiometria = onUsuarioBiometria;
        }

        /// <summary>
        /// Método estabelece o método de delegate para estar informando o progresso da operação
        /// </summary>
        /// <param name="onProgressoBiometria">método de delegate</param>
        public void SetProgressoOperacao(ProgressoBiometriaDelegate onProgressoBiometria)
        {
            this.onProgressoBiometria = onProgressoBiometria;
        }

        /// <summary>
        /// Configura o delegate que configura o progresso da operação
        /// </summary>
        /// <param name="configuraProgresso">progresso da operação</param>
        public void SetConfiguraProgresso(ProgressoBiometriaDelegate configuraProgresso)
        {
            this.onConfiguraProgresso = configuraProgresso;
        }

        /// <summary>
        /// Método lê as informações do leitor biometrico e retorna o firmware do leitor
        /// </summary>
        /// <returns>Retorna 0 se sucesso retorna 2 indicando erro de excessão 3 Timeout para resposat do leitor biométrico</returns>
        public int ReadInfoBiometricReader(UsuariosBio usuariosBio)
        {
            ConfigurarProgresso(3, "Obtendo informações da biometria.");

            try
            {
                usuariosBio.TamanhoTemplate = 803;                //atribui o tamanho do template

                //Ler as informações do leitor
                int sucesso = LerInformacaoLeitor(usuariosBio);
                if (sucesso != 0)
                {
                    logEventos.AdicionarErro(string.Format("Não foi possível carregar a informação da biometria do equipamento {0}. Parâmetro: {1}.", numeroEquipamento, CPARAMETRO_FIRMWARE));
                    return sucesso;
                }
                SetProgress(1);
                return 0;
            }
            catch (Exception ex)
            {
                logEventos.AdicionarExcecao(string.Format("Não foi possível carregar as informações do leitor biométrico do equipamento {0}.", numeroEquipamento), ex);
                return ERRO_COMUNICACAO;
            }
        }

        /// <summary>
        /// Listar os usuários do leitor biométrico
        /// </summary>
        /// <returns>
        /// retorna 0 para SUCESSO
        ///          retorna 2 para ERRO_COMUNICAÇÃO ERRO AO ENVIAR PARA O EQUIPAMENTO
        ///          retorna 3 para TIMEOUT ENVIO DE COMANDO AO EQUIPAMENTO</returns>
        public int ListarUsuarios()
        {
            int retorno;
            byte[] aux = new byte[1];
            DadosUsuarios dadosUsuarios = new DadosUsuarios();

            logEventos.AdicionarInformacao("Carregando lista de usuários...");
            listaFuncionariosBiometricos.Clear();

            usuariosBio = new UsuariosBio();

            retorno = LerInformacaoLeitor(usuariosBio);
            if (retorno != (int)PacoteRetornos.Ok)
                return retorno;

            logEventos.AdicionarInformacao(string.Format("Total de usuários a serem carregados {0}.", usuariosBio.QuantidadeTemplatesCadastardas));
            dadosUsuarios.TotalDados = usuariosBio.QuantidadeTemplatesCadastardas + 1;
            dadosUsuarios.IdBio = 0;

            if (usuariosBio.QuantidadeTemplatesCadastardas > 0)
            {
                string stringAux;
                byte i = 1;
                while (i < 92)
                {
                    aux[0] = i;
                    retorno = EnviarComandoBiometria(COMANDO_LER_LISTA_USUARIOS, aux);
                    if (retorno != (int)PacoteRetornos.Ok)
                    {
                        logEventos.AdicionarErro(string.Format("Erro ao tentar ler a lista de usuários 0x{0:x2} do leitor biométrico.", COMANDO_LER_LISTA_USUARIOS));
                        return retorno;
                    }

                    MemoryStream vetorDadosPacote = new MemoryStream(protocoloBio.Pacote.Dados);
                    BinaryReader leitorStream = new BinaryReader(vetorDadosPacote);
                    for (int j = 1; j < 34; j++)
                    {
                        dadosUsuarios.IdBio++;

                        byte[] registro = leitorStream.ReadBytes(8);
                        stringAux = Regex.Replace(BitConverter.ToString(registro), "-", "").ToUpper();

                        //caso o registro seja diferente de FFFFFFFFFFFFFFFF
                        if (!stringAux.Equals("FFFFFFFFFFFFFFFF") && !string.IsNullOrEmpty(stringAux))
                        {
                            //converter do BCD para int
                            stringAux = Conversor.BcdToInt(registro).ToString();
                            dadosUsuarios.IdUsuarioL = 0;
                            if (!stringAux.Equals("0"))
                            {
                                dadosUsuarios.IdUsuarioL = long.Parse(stringAux);

                                //Chamar método
                                onUsuarioBiometria(dadosUsuarios, dadosUsuarios.IdBio == 1);
                            }
                        }
                    }
                    //Incrementar aux
                    i++;
                }
            }

            logEventos.AdicionarInformacao("Usuários carregados com sucesso.");
            return 0;
        }

        internal bool GravarArquivoUsuariosExportados(FileStream arquivoDestino, UsuariosBio usuariosBio)
        {
            int size, templateSize, quantidadeDigitais, pos;
            byte[] buffer = new byte[0];
            try
            {
                if (usuariosBio.QuantidadeTemplatesListaUsr > 0 && usuariosBio.TamanhoTemplate > 0)
                {
                    templateSize = usuariosBio.TamanhoTemplate - 3;
                    size = usuariosBio.TotalDigitaisCadastradas * templateSize + (7 * usuariosBio.QuantidadeUsuarios);
                    buffer = new byte[size];
                    int count = 0;
                    for (int i = 0; i < usuariosBio.QuantidadeUsuarios; i++)
                    {
                        buffer[count++] = (byte)(usuariosBio[i].UserID & 0xFF);
                        buffer[count++] = (byte)((usuariosBio[i].UserID >> 8) & 0xFF);
                        buffer[count++] = (byte)((usuariosBio[i].UserID >> 16) & 0xFF);
                        buffer[count++] = (byte)((usuariosBio[i].UserID >> 24) & 0xFF);

                        quantidadeDigitais = usuariosBio[i].NumOfTemplates / 2;
                        buffer[count++] = (byte)(quantidadeDigitais & 0xFF);
                        buffer[count++] = (byte)(templateSize & 0xFF);
                        buffer[count++] = (byte)((templateSize >> 8) & 0xFF);

                        pos = 3;
                        for (int j = 0; j < quantidadeDigitais; j++)
                        {
                            Array.Copy(usuariosBio[i].TemplatesData, pos, buffer, count, templateSize);
                            count += templateSize;
                            pos += usuariosBio.TamanhoTemplate;
                        }
                    }
                }
                arquivoDestino.Write(buffer, 0, buffer.Length);
            }
            catch (Exception ex)
            {
                logEventos.AdicionarExcecao(string.Format("Erro ao gerar o arquivo de digitais de exportação das digitais do equipamento {0}", numeroEquipamento), ex);
                return false;
            }
            return true;
        }

        public int ApagarTodosTemplates()
        {
            ConfigurarProgresso(2, "Apagando todas as digitais do leitor biométrico...");

            try
            {
                //Montar pacote enviado ao leitor
                byte[] vetorDados = new byte[0];

                int suces = EnviarComandoBiometria(COMANDO_APAGAR_DIGITAIS, vetorDados);
                if (suces != 0)
                {
                    logEventos.AdicionarErro(string.Format("Não foi possível carregar a informação da biometria do equipamento {0}. Parâmetro: {1}.", numeroEquipamento, CPARAMETRO_FIRMWARE));
                    return suces;
                }

                SetProgress(1);
                return 0;
            }
            catch (Exception ex)
            {
                logEventos.AdicionarExcecao(string.Format("Não foi possível carregar as informações do leitor biométrico do equipamento {0}.", numeroEquipamento), ex);
                return ERRO_COMUNICACAO;
            }
        }

        public bool GravarArquivoUsuarios(FileStream arquivoDestino, UsuariosBio usuariosBio)
        {
            int size, soma;
            byte[] buffer = new byte[0];

            try
            {
                if (usuariosBio.QuantidadeTemplatesListaUsr > 0 && usuariosBio.TamanhoTemplate > 0)
                {
                    size = usuariosBio.TotalDigitaisCadastradas * usuariosBio.TamanhoTemplate + (64 * usuariosBio.QuantidadeUsuarios);
                    buffer = new byte[size + 20];

                    int count = 0;
                    buffer[count++] = 0x6f;
                    buffer[count++] = 0x5f;
                    buffer[count++] = 0x4f;
                    buffer[count++] = 0x2f;
                    buffer[count++] = (byte)(usuariosBio.QuantidadeUsuarios & 0xFF);
                    buffer[count++] = (byte)((usuariosBio.QuantidadeUsuarios >> 8) & 0xFF);
                    buffer[count++] = (byte)((usuariosBio.QuantidadeUsuarios >> 16) & 0xFF);
                    buffer[count++] = (byte)((usuariosBio.QuantidadeUsuarios >> 24) & 0xFF);
                    buffer[count++] = (byte)(usuariosBio.QuantidadeTemplatesListaUsr & 0xFF);
                    buffer[count++] = (byte)((usuariosBio.QuantidadeTemplatesListaUsr >> 8) & 0xFF);
                    buffer[count++] = (byte)((usuariosBio.QuantidadeTemplatesListaUsr >> 16) & 0xFF);
                    buffer[count++] = (byte)((usuariosBio.QuantidadeTemplatesListaUsr >> 24) & 0xFF);
                    buffer[count++] = (byte)(usuariosBio.TamanhoTemplate & 0xFF);
                    buffer[count++] = (byte)((usuariosBio.TamanhoTemplate >> 8) & 0xFF);
                    buffer[count++] = (byte)((usuariosBio.TamanhoTemplate >> 16) & 0xFF);
                    buffer[count++] = (byte)((usuariosBio.TamanhoTemplate >> 24) & 0xFF);
                    buffer[count++] = (byte)(size & 0xFF);
                    buffer[count++] = (byte)((size >> 8) & 0xFF);
                    buffer[count++] = (byte)((size >> 16) & 0xFF);
                    buffer[count++] = (byte)((size >> 24) & 0xFF);
                    for (int i = 0; i < usuariosBio.QuantidadeUsuarios; i++)
                    {
                        soma = 0;
                        soma += usuariosBio[i].AdminLevel;
                        soma += usuariosBio[i].SecurityLevel;
                        for (int j = 0; j < usuariosBio[i].RegistroUsuario.Length; j++)
                        {
                            soma += usuariosBio[i].RegistroUsuario[j];
                        }
                        for (int j = 0; j < usuariosBio[i].TemplatesData.Length; j++)
                        {
                            soma += usuariosBio[i].TemplatesData[j];
                        }
                        buffer[count++] = (byte)(usuariosBio[i].UserID & 0xFF);
                        soma += (byte)(usuariosBio[i].UserID & 0xFF);
                        buffer[count++] = (byte)((usuariosBio[i].UserID >> 8) & 0xFF);
                        soma += (byte)((usuariosBio[i].UserID >> 8) & 0xFF);
                        buffer[count++] = (byte)((usuariosBio[i].UserID >> 16) & 0xFF);
                        soma += (byte)((usuariosBio[i].UserID >> 16) & 0xFF);
                        buffer[count++] = (byte)((usuariosBio[i].UserID >> 24) & 0xFF);
                        soma += (byte)((usuariosBio[i].UserID >> 24) & 0xFF);

                        buffer[count++] = (byte)(usuariosBio[i].AdminLevel & 0xFF);
                        Array.Copy(usuariosBio[i].RegistroUsuario, 0, buffer, count, usuariosBio[i].RegistroUsuario.Length);
                        count += usuariosBio[i].RegistroUsuario.Length;

                        buffer[count++] = (byte)(usuariosBio[i].NumOfTemplates);
                        buffer[count++] = 0x00;
                        buffer[count++] = 0x00;
                        buffer[count++] = 0x00;
                        buffer[count++] = (byte)(soma & 0xFF);
                        buffer[count++] = (byte)((soma >> 8) & 0xFF);
                        buffer[count++] = (byte)((soma >> 16) & 0xFF);
                        buffer[count++] = (byte)((soma >> 24) & 0xFF);

                        Array.Copy(usuariosBio[i].TemplatesData, 0, buffer, count, usuariosBio[i].TemplatesData.Length);
                        count += usuariosBio[i].TemplatesData.Length;
                    }
                }
                arquivoDestino.Write(buffer, 0, buffer.Length);
            }
            catch (Exception ex)
            {
                logEventos.AdicionarExcecao(string.Format("Erro ao gravar o arquivo de backup do equipamento {0}", numeroEquipamento), ex);
                return false;
            }
            return true;
        }

        public int RestaurarPadrao(IniFile arquivoConfiguracaoBio, int quantidadeTemplatesCadastardas)
        {
            return ERRO_COMUNICACAO;
        }

        public bool CarregarUsuariosArquivo(FileStream arquivo, UsuariosBio usuariosBio)
        {
            return false;
        }

        public int GravarResolucao(bool baixaResolucao)
        {
            return ERRO_COMUNICACAO;
        }

        public int OnOffBiometricReader(bool enableBiometricReader)
        {
            return (int)PacoteRetornos.Ok;
        }

        /// <summary>
        /// Criar backup da comunicadora biometrica
        /// </summary>
        /// <param name="usuariosBioBKP">lista de funcionários biométricos</param>
        /// <param name="arquivoBackup">arquivo de Backup</param>
        /// <returns>Retorna 0 se sucesso retorna 2 indicando erro de excessão 3 Timeout para resposat do leitor biométrico</returns>
        public int CriarBackup(object usuariosBioBKP, FileStream arquivoBackup, bool exportacaoDigitais = false)
        {
            //Ler o path e chamar o próximo método
            string path = arquivoBackup.Name;

            //Fechar arquivo para criar o backup
            arquivoBackup.Close();

            return CriarBackup(usuariosBioBKP, path, exportacaoDigitais);
        }

        /// <summary>
        /// Método grava a digital informada na comunicadora
        /// </summary>
        /// <param name="crachaUsuario">cracha</param>
        /// <param name="templates">array com os templates a serem exportados</param>
        /// <returns>0-sucesso ou código de erro</returns>
        public int GravarTemplate(string crachaUsuario, string[] templates)
        {
            byte[] vetorDados;
            byte[][] arrayDigitais = null;

            #region Excluir Digitais
            //Excluir a digital do usuário, antes de efetuar a escrita,
            //caso não tenha a digital não impede a escrita das digitais a 
            //serem gravadas.
            ExcluirDigitaisUsuario(crachaUsuario);
            #endregion

            foreach (string templateByte64Encoded in templates)
            {
                byte[] templateCompacto = Convert.FromBase64String(templateByte64Encoded);

                //verifica se a diital contida possui multiplo de 499
                if ((templateCompacto.Length % 499) == 0)
                {
                    //Converter a digital em um array de bytes
                    int digitaisPreenchidas = templateCompacto.Length / 499;

                    // Verifica se existem mais digitais preenchidas do que o informado e joga qtd maxima.
                    if (digitaisPreenchidas > DIGITAIS_POR_FUNCIONARIO)
                        digitaisPreenchidas = DIGITAIS_POR_FUNCIONARIO;

                    //Dimensionar os bytes para as digitais totais suportadas pelo REP
                    arrayDigitais = new byte[digitaisPreenchidas][];

                    for (int i = 0; i < digitaisPreenchidas; i++)
                    {

                        arrayDigitais[i] = new byte[500];
                        Array.Copy(templateCompacto, i * 499 + 1, arrayDigitais[i], 2, 498);
                    }

                    //gravar todas as digitais do usuário no registro biométrico do REP
                    for (int index = 0; index < arrayDigitais.Length; index++)
                    {
                        //Capturar o pacote de envio
                        GetPacoteGravarRegistroBioFunc(arrayDigitais[index], crachaUsuario, out vetorDados);

                        //Enviar dados ao leitor
                        int retorno = EnviarComandoBiometria(COMANDO_GRAVAR_REGISTRO, vetorDados);
                        if (retorno != 0)
                            return retorno;
                    }
                }
                else
                    return ERRO_PARAMETROS_INVALIDOS;
            }

            return 0;
        }

        /// <summary>
        /// Métodos para ler as digitais do usuário
        /// </summary>
        /// <param name="cracha">cracha do funcionário</param>
        /// <param name="templatesIndividuias">vetor com os templates individuais</param>
        /// <param name="templatesConcatenados">string contendo os templates de todas as digitais do funcionários</param>
        /// <param name="quantDigitaisTemplate">quantidade de digitais a serem exportados</param>
        /// <returns>retorna o código de sucesso ou falha da operação</returns>
        public int lerDigitaisUsuario(Funcionario cracha, ref string[] templatesIndividuias, ref string templatesConcatenados, ref int quantDigitaisTemplate)
        {
            try
            {
                int i, j;
                int sucesso = 0;
                RegistroFuncionarioBioCama cracha_aux = new RegistroFuncionarioBioCama();
                for (i = 0; i < cracha.IdsBiometricos.Count; i++)
                {
                    sucesso = LerTemplates(cracha.IdsBiometricos[i], ref cracha_aux);
                    if (sucesso != 0)
                        logEventos.AdicionarInformacao(string.Format("Erro {0} ao ler a digitais do usuário {1}", sucesso, cracha.IdsBiometricos[i]));
                }
                if (cracha_aux.getDigitais().Count == 0)
                    return (int)ModuloBiometrico.Retorno.NaoExisteNenhumTemplateParaUsuario;

                quantDigitaisTemplate = 0;
                List<byte[]> digitais = cracha_aux.getDigitais();
                templatesIndividuias = new string[digitais.Count];
                templatesConcatenados = "";
                byte[] dadosTemplate = new byte[499];
                for (i = 0; i < digitais.Count; i++)
                {
                    dadosTemplate[0] = Convert.ToByte(i);
                    Array.Copy(digitais[i], 2, dadosTemplate, 1, 498);
                    templatesIndividuias[i] = Convert.ToBase64String(dadosTemplate);
                    quantDigitaisTemplate++;
                }

                byte[] vetorConcatenado = new byte[499];
                if (digitais.Count > 0)
                {
                    Array.Resize(ref vetorConcatenado, 499 * digitais.Count);
                    for (j = 0; j < digitais.Count; j++)
                    {
                        vetorConcatenado[j * 499] = Convert.ToByte(j);
                        Array.Copy(digitais[j], 2, vetorConcatenado, j * 499 + 1, 498);
                    }
                }

                quantDigitaisTemplate = digitais.Count;
                templatesConcatenados = Convert.ToBase64String(vetorConcatenado);

                return sucesso;

            }
            catch
            {
                return ERRO_COMUNICACAO;
            }

        }

        /// <summary>
        /// Excluir as digitais do usuário
        /// </summary>
        /// <param name="cracha">cracha do funcionário</param>
        /// <returns>retorna 0 se sucesso e 2 em caso de erro</returns>
        public int ExcluirDigitaisUsuario(string cracha)
        {
            // Para excluir, no protocolo cama, basta enviar o comando 0x05
            // com os bytes do crachá
            byte[] dadosCracha = new byte[8];
            Array.Copy(BiometriaCama.ConvertToBinaryCodedDecimal(false, cracha.PadLeft(0x10, '0')), 0, dadosCracha, 0, 0x08);

            int sucesso = EnviarComandoBiometria(COMANDO_EXCLUIR_DIGITAIS_USUARIO, dadosCracha);
            if (sucesso != 0)
            {
                return sucesso;
            }

            // O protocolo Cama retorna o resultado da exclusão:
            // 1 indica sucesso e 3 indica que a digital não existe
            if (retornoComandoCama.dadosRecebidos[1] == 0x01)
                return 0;
            else if (retornoComandoCama.dadosRecebidos[1] == 0x03)
                return (int)ModuloBiometrico.Retorno.NaoExisteNenhumTemplateParaUsuario;

            return ERRO_COMUNICACAO;
        }

        /// <summary>
        /// Restaura o backup das digitais do REP
        /// </summary>
        /// <param name="usuariosBioRestaurar">Estrutura Biometria não utilizada</param>
        /// <param name="fileName">Local do arquivo para restaurar o backup</param>
        /// <returns>Retorna 0 se sucesso retorna 2 indicando erro de excessão 3 Timeout para resposat do leitor biométrico</returns>
        public int RestauraBKPDigitais(object usuariosBioRestaurar, string fileName)
        {
            return RestauraBKPDigitais(fileName);
        }

        /// <summary>
        /// Método envia o firmware ao equipamento        
        /// </summary>
        /// <param name="arquivoFirmware">object contendo o file stream do firmware a ser enviado</param>
        /// <returns>retorna 0 se sucesso, retorna 2 se falha na comunicação e 3 para timeout na comunicação</returns>
        public int AtualizaFirmware(FileStream arquivoFirmware)
        {
            return ERRO_COMUNICACAO;
        }

        /// <summary>
        /// Método personaliza o leitor biométrico
        /// </summary>
        /// <param name="valorPersonalizado">valor do personalize</param>
        /// <returns>retorna 0 se sucesso, retorna 2 se falha na comunicação e 3 para timeout na comunicação</returns>
        public int PersonalizaLeitorBio(string valorPersonalizado)
        {
            return ERRO_COMUNICACAO;
        }

        /// <summary>
        /// Método grava o cracha e as digitas correspondentes ao funcionario a ser sincronizado no BANCO
        /// </summary>
        /// <param name="registro">objeto do registro biometrico virdi</param>
        /// <returns>0-sucesso ou código de erro</returns>
        public int GravarUsuarioDB(byte[] registro)
        {
            return ERRO_COMUNICACAO;
        }
        #endregion
        #region Métodos Auxiliares

        /// <summary>
        /// Método lê os templates do funcionario
        /// </summary>
        /// <param name="idBiometrico">id do funcionário</param>
        /// <param name="regFuncionario">registro do funcionário</param>
        /// <returns>retorna 0, caso positivo, ou o código de erro</returns>
        private int LerTemplates(int idBiometrico, ref RegistroFuncionarioBioCama regFuncionario)
        {
            //Gravar o número do biometrico do funcionario
            byte[] vetorDados = new byte[2];
            vetorDados[0] = (byte)(idBiometrico % 256);
            vetorDados[1] = (byte)(idBiometrico / 256);

            //Ler o registro do biometrico
            int sucesso = EnviarComandoBiometria(COMANDO_LER_REGISTRO, vetorDados);
            if (sucesso != 0)
            {
                logEventos.AdicionarErro(string.Format("Erro ao tentar ler a digital {0} do leitor biométrico.", idBiometrico));
                return sucesso;
            }

            //Interpretar os dados recebidos
            MemoryStream vetorDadosPacote = new MemoryStream(protocoloBio.Pacote.Dados);
            BinaryReader leitorStream = new BinaryReader(vetorDadosPacote);

            //Ler 500 bytes e adicionar na lista geral de templates
            regFuncionario.AddDigital(leitorStream.ReadBytes(500));

            return sucesso;
        }

        /// <summary>
        /// Método para criar o backup das digitais
        /// </summary>
        /// <param name="listaUsrBiometricos">lista contendo os números dos biométricos</param>
        /// <param name="nomeArquivoBackup">arquivo onde será gravado o backup das digitais</param>
        /// <param name="exportacaoDigitais">flag de identificação da exportação do arquivo das digitais do funcionário</param>
        /// <returns>
        /// (0)Operação efetuada com sucesso.
        /// (2)Erro na comunicação com o equipamento.
        /// (33)Formato das informações não aceitas pela comunicadora
        /// (34)Existe outra thread efetuando envio de dados para esse equipamento
        /// (35)O equipamento não esta autorizado para realizar a operação
        /// (136)Registro(s) inválido(s) impede(m) a operação</returns>
        public int CriarBackup(object listaUsrBiometricos, string nomeArquivoBackup, bool exportacaoDigitais = false)
        {
            int sucesso = ERRO_COMUNICACAO;
            BiometriaCama arquivoBiometrico = new BiometriaCama(logEventos, numeroEquipamento);
            try
            {
                listaFuncionariosBiometricos = (List<Funcionario>)listaUsrBiometricos;

                if (listaFuncionariosBiometricos.Count == 0)
                {
                    SetProgress("Não existem usuários cadastrados no leitor biométrico.");
                    logEventos.AdicionarInformacao(string.Format("Não existem usuários cadastrados no leitor biométrico do equipamento {0}.", numeroEquipamento));
                    return 0;
                }

                logEventos.AdicionarInformacao(string.Format("Criando backup do leitor biométrico do equipamento {0}.", numeroEquipamento));

                arquivoBiometrico.CriarArquivo(Path.GetDirectoryName(nomeArquivoBackup), Path.GetFileName(nomeArquivoBackup));
                try
                {
                    RegistroFuncionarioBioCama regFunc = new RegistroFuncionarioBioCama();

                    if (!exportacaoDigitais)
                    {
                        arquivoBiometrico.QtdDigitais = (ushort)usuariosBio.QuantidadeTemplatesCadastardas;
                        arquivoBiometrico.QtdDigitaisPorFuncionario = DIGITAIS_POR_FUNCIONARIO;
                        arquivoBiometrico.QtdFuncionarios = (ushort)listaFuncionariosBiometricos.Count;
                        arquivoBiometrico.QtdResponsaveis = 0;
                        arquivoBiometrico.TamanhoTemplate = 498;
                        arquivoBiometrico.GravarCabecalho();
                    }

                    ConfigurarProgresso(listaFuncionariosBiometricos.Count + 1, "Lendo digitais do(s) usuário(s)...");
                    //efetuar a leitura de todos os templates do funcionario
                    for (int index = 0; index < listaFuncionariosBiometricos.Count; index++)
                    {
                        regFunc.Cracha = listaFuncionariosBiometricos[index].Cracha;
                        regFunc.ApagarDigitais();
                        SetProgress(1, "Lendo Digitais(" + index + ")...");
                        for (int i = 0; i < listaFuncionariosBiometricos[index].IdsBiometricos.Count; i++)
                        {
                            sucesso = LerTemplates(listaFuncionariosBiometricos[index].IdsBiometricos[i], ref regFunc);
                            if (sucesso != 0)
                            {
                                SetProgress(0, "Erro ao ler as digitais do leitor biométrico");
                                logEventos.AdicionarInformacao(string.Format("Erro {0} ao ler a digitais do usuário {1}", sucesso, listaFuncionariosBiometricos[index].IdsBiometricos[i]));
                                return sucesso;
                            }
                        }
                        if (exportacaoDigitais == true)
                        {
                            if (!arquivoBiometrico.GravarRegistroExportacao(regFunc))
                            {
                                SetProgress("Erro na exportação das digitais do leitor biométrico");
                                logEventos.AdicionarErro("Erro na gravação do arquivo de digitais exportadas do leitor biométrico.");
                                return ERRO_COMUNICACAO;
                            }
                        }
                        else
                        {
                            //Gravar o registro no arquivo de backup
                            if (!arquivoBiometrico.GravarRegistro(regFunc))
                            {
                                SetProgress("Erro no backup das digitais do leitor biométrico");
                                logEventos.AdicionarErro("Erro na gravação do arquivo de backup das digitais do leitor biométrico.");
                                return ERRO_COMUNICACAO;
                            }
                        }
                    }

                    SetProgress(listaFuncionariosBiometricos.Count + 1);

                    return 0;
                }
                finally
                {
                    arquivoBiometrico.FecharArquivo();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Método que preenche o vetor de dados com o crachá e a digital a serem gravados no leitor
        /// </summary>
        /// <param name="arrayDigital">dados da digital a ser gravada</param>
        /// <param name="cracha">crachá do funcionário</param>
        /// <param name="dados">vetor onde serão colocados o crachá e a digital</param>
        private void GetPacoteGravarRegistroBioFunc(byte[] arrayDigital, string cracha, out byte[] dados)
        {
            int offSet = 8;
            dados = new byte[offSet + arrayDigital.Length];
            Array.Copy(BiometriaCama.ConvertToBinaryCodedDecimal(false, cracha.PadLeft(0x10, '0')), 0, dados, 0, 0x08);
            Array.Copy(arrayDigital, 0, dados, offSet, arrayDigital.Length);
        }

        /// <summary>
        /// Método grava os registros biométricos dos funcionários lidos do arquivo
        /// </summary>
        /// <param name="arquivoBiometrico">instância do objeto (BiometriaCama) para ler do arquivo</param>
        /// <returns>Retorna true se sucesso e false se falha</returns>
        private bool GravarRegistroBioFuncionariosREP(BiometriaCama arquivoBiometrico)
        {
            try
            {
                if (arquivoBiometrico.QtdFuncionarios == 0)
                    return true;

                string pontos = ".";
                int retorno, i;
                int cont = 0;
                bool fimRegistro = false;
                byte[] dadosRegBioFun = new byte[2];

                logEventos.AdicionarInformacao(string.Format("Restaurando as digitais dos funcionários do equipamento.", numeroEquipamento));

                //Percorrer o arquivo
                RegistroFuncionarioBioCama regFuncionarioBioId = new RegistroFuncionarioBioCama();
                int quantFuncionariosRestaurados = 0;
                while (!fimRegistro)
                {
                    arquivoBiometrico.LerRegistro(regFuncionarioBioId, out fimRegistro);

                    //Verificar se existem digitais no arquivo
                    if (regFuncionarioBioId.getDigitais().Count == 0)
                    {
                        totalAlerta++;
                        logEventos.AdicionarInformacao(string.Format("O usuário {0} não possui digital no arquivo e por isso não foi restaurado.", regFuncionarioBioId.Cracha));
                        continue;
                    }

                    //Validar a quantidade de digitais, pois existe uma quantidade máxima por funcionário
                    if (regFuncionarioBioId.getDigitais().Count > DIGITAIS_POR_FUNCIONARIO)
                    {
                        totalAlerta++;
                        logEventos.AdicionarInformacao(string.Format("O usuário {0} possui mais de " + DIGITAIS_POR_FUNCIONARIO + " digitais no arquivo e por isso não foi restaurado.", regFuncionarioBioId.Cracha));
                        continue;
                    }

                    logEventos.AdicionarInformacao(string.Format("Gravando digital do usuário {0}", regFuncionarioBioId.Cracha));

                    //gravar todas as digitais do usuário no registro biométrico do REP
                    for (i = 0; i < regFuncionarioBioId.getDigitais().Count; i++)
                    {
                        //Capturar o pacote de envio
                        GetPacoteGravarRegistroBioFunc(regFuncionarioBioId.getDigitais()[i], regFuncionarioBioId.Cracha, out dadosRegBioFun);

                        //Enviar dados ao leitor
                        retorno = EnviarComandoBiometria(COMANDO_GRAVAR_REGISTRO, dadosRegBioFun);
                        if (retorno != 0)
                            return false;
                    }
                    cont += regFuncionarioBioId.getDigitais().Count;

                    SetProgress(regFuncionarioBioId.getDigitais().Count, "Gravando digitais(" + cont + ")" + pontos);
                    quantFuncionariosRestaurados++;

                    if (pontos.Length == 3) pontos = "";

                    pontos += ".";
                }

                SetProgress(cont);

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Método Restaura as digitais do REP
        /// </summary>
        /// <param name="fileName">Local do arquivo para restaurar o backup</param>
        /// <returns>Retorna 0 se sucesso retorna 2 indicando erro de excessão 3 Timeout para resposat do leitor biométrico</returns>
        public int RestauraBKPDigitais(string fileName)
        {
            totalAlerta = 0;
            try
            {
                logEventos.AdicionarInformacao(string.Format("Restaurando digitais do equipamento {0}.", numeroEquipamento));

                BiometriaCama arquivoBiometrico = new BiometriaCama(logEventos, numeroEquipamento);
                try
                {
                    arquivoBiometrico.AbrirArquivoLeitura(Path.GetDirectoryName(fileName), Path.GetFileName(fileName));
                    arquivoBiometrico.LerCabecalho();

                    ConfigurarProgresso(arquivoBiometrico.QtdDigitais, "Restaurando backup de digitais.");

                    //Caso não tenham digitais a serem restauradas retornar
                    if (arquivoBiometrico.QtdDigitais == 0 && arquivoBiometrico.QtdResponsaveis == 0)
                    {
                        SetProgress("Não há digitais a serem restauradas.");

                        logEventos.AdicionarInformacao(string.Format("Não há digitais a serem restauradas no equipamento {0}.", numeroEquipamento));
                        return 0;
                    }

                    if (!GravarRegistroBioFuncionariosREP(arquivoBiometrico))
                    {
                        SetProgress("Erro na restauração das digitais do leitor biométrico");
                        return ERRO_COMUNICACAO;
                    }

                    if (totalAlerta > 0)
                    {
                        SetProgress("As digitais foram restauradas parcialmente. Consulte log para detalhes.");
                        logEventos.AdicionarInformacao(string.Format("Digitais do equipamento {0} foram restauradas parcialmente.", numeroEquipamento));
                    }
                    else
                    {
                        SetProgress("Digitais restauradas com sucesso!!!");
                        logEventos.AdicionarInformacao(string.Format("A restauração de digitais do equipamento {0} foi realizada com sucesso.", numeroEquipamento));
                    }
                    return 0;
                }
                finally
                {
                    arquivoBiometrico.FecharArquivo();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        #endregion Métodos Auxiliares
    }
}
