using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Brarerix.Comunicador.ActiveX;
using Brarerix.Comunicador.Atualizacao;
using Brarerix.Net;
using Brarerix.Net.Protocolo;
using Brarerix.Util;

namespace Brarerix.Comunicador
{
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class Equipamento : IEquipamento
    {
        #region Constantes

        /// <summary>
        /// Protocolo utilizado para comunicação
        /// </summary>
        private ProtocoloPacotes protocolo;
        
        /// <summary>
        /// Refencia do objeto ComunicadorObjetos
        /// </summary>
        private ComunicadorObjetos comunicadorObjetos;

        /// <summary>
        /// Lista de referências para os equipamentos gerenciados pelo comunicador
        /// </summary>
        private List<Equipamento> listEqts;

        /// <summary>
        /// Número do equipamento
        /// </summary>
        private string numeroEquipamento;

        /// <summary>
        /// Número do IP para conexão com o equipamento
        /// </summary>
        private string ip;

        /// <summary>
        /// Porta de conexão com o equipamento
        /// </summary>
        private int porta;

        /// <summary>
        /// Funções extras
        /// BIT 0 - Habilita segundos
        /// </summary>
        private byte funcaoExtra;

        /// <summary>
        /// Tipo de leitor biométrico do equipamento conectado
        /// </summary>
        private LeitorBio tipoLeitorBioEq;

        /// <summary>
        /// Status equipamento.
        /// </summary>
        private StatusEquipamento status;

        /// <summary>
        /// Mutex utilizada para enviar comando para o equipamento
        /// </summary>
        private Mutex mtxEnviaComando = new Mutex();

        /// <summary>
        /// Tempo de espera para giro
        /// </summary>
        private int tempoAguardaGiroAux = 5000;

        /// <summary>
        /// Flag que indica se ocorreu timeout na recepção da resposta.
        /// </summary>
        private bool timeoutResposta;     

        /// <summary>
        /// Indica se os segundos foram habilitados pelo usuário 
        /// </summary>
        private bool habilitaSegundos;

        /// <summary>
        /// Indica se o equipamento suporta segundos
        /// </summary>
        private bool comunicacaoSuportaSegundos;
        
        /// <summary>
        /// Bit 1 - Solicitar acesso
        /// Bit 2 - Status acesso
        /// Bit 3 - Requisição/Resposta
        /// </summary>
        private int processandoComando;

        /// <summary>
        /// Status do protocolo associado ao equipamento
        /// </summary>
        private StatusProtocolo statusProtocolo = StatusProtocolo.Desocupado;

        /// <summary>
        /// Variavel utilizada para indicar se a thread que controla o tempo de resposta para 
        /// solicitação de acesso deverá ser paralizada.
        /// </summary>
        private int stopVerificaTempoRespostaSolicitacaoAcesso;

        /// <summary>
        /// Tempo maximo para aguardar confirmação de resposta ao equipamento.
        /// </summary>
        private int tempoMsEsperaRespotaEquipamento = 1500;

        /// <summary>
        /// Retorno da busca do equipamento na rede
        /// </summary>
        private int retornoBuscaEquipamento = 1;

        /// <summary>
        /// Nova versão do Firmware do equipamento
        /// </summary>
        private int versaoCompatibilidade;

        /// <summary>
        /// Versão do Firmware do equipamento
        /// </summary>
        private string versaoFirmware;

        /// <summary>
        /// Layout de comunicação MT
        /// </summary>
        private int layoutMT;
     

        /// <summary>
        /// Objeto que encapsula o gerenciador Biométrico
        /// </summary>
        GerenciadorBiometrico gerenciadorBiometrico;

        /// <summary>
        /// Objeto utilizado para a busca do equipamento
        /// </summary>
        private TibboInfo tibboInfo;
    #endregion

        #region Threads public
        /// <summary>
        /// Thread que controla a manutenção da conexão com o equipamento
        /// </summary>
        private Thread ManterConexaoThread;

        /// <summary>
        /// Thread que controla a o espelho do mt
        /// </summary>
        private Thread EspelhoMTThread;

        #endregion

        #region Variaveis Bio Parado
        
        /// <summary>
        /// Retorno da rotina de recebimento de pacote
        /// </summary>
        private RetornoRecebimentoPacote retornoRecebimentoPacote;

        /// <summary>
        /// Retorno para o equipamento conectado, comandos de solicitação
        /// </summary>
        private RetornoComandoRequisicao retornoComandoRequisicao;

        /// <summary>
        /// Contador utilizado para aguardar resposta do equipamento
        /// </summary>
        private TimeCount tmrAguardarRespostaEquipamento;

        /// <summary>
        /// Contador responsável para enviar o manterConexao com o equipamento.
        /// </summary>
        private TimeCount tmrEnviaManterConexao;

        /// <summary>
        /// Contador para responder solicitação de acesso.
        /// </summary>
        private TimeCount tmrRespostaSolicitacaoAcesso;

        /// <summary>
        /// Thread AguardarRespostaEquipamento que controla resposta do tempo de resposta do equipamento
        /// </summary>
        private Thread VerificaTempoRespostaSolicitacaoAcessoThread;
      

        #endregion
        
        #region Properties Bio Parado

        /// <summary>
        /// Atualiza a indicação de timeout na recepção da resposta
        /// </summary>
        /// <param name="timeOut">True se ocorreu timeout</param>
        private void SetTimeOut(bool timeOut)
        {
            timeoutResposta = timeOut;
        }

        /// <summary>
        /// Posição do equipamento na lista de equipamentos gerenciados
        /// </summary>
        internal int Indice
        {
            get { return listEqts.IndexOf(this); }
        }

        /// <summary>
        /// Indica se os segundos foram habilitados pelo usuário 
        /// </summary>
        public bool HabilitaSegundos
        {
            get { return habilitaSegundos; }
            set { habilitaSegundos = value; }
        }

        /// <summary>
        /// Indica se o equipamento suporta segundos
        /// </summary>
        public bool ComunicacaoSuportaSegundos
        {
            get { return comunicacaoSuportaSegundos; }
            set { comunicacaoSuportaSegundos = value; }
        }

        /// <summary>
        /// Protocolo associado ao equipamento
        /// </summary>
        internal ProtocoloPacotes Protocolo
        {
            get { return protocolo; }
        }

        /// <summary>
        /// Retorna o tipo de leitor biométrico do equipamento conectado
        /// </summary>
        internal LeitorBio TipoLeitorBioEq
        {
            get { return tipoLeitorBioEq; }
            set { tipoLeitorBioEq = value; }
        }
        
        #endregion
        
        #region Metodos Bio Parado        
        /// <summary>
        /// Inicia thread para contar o tempo de resposta para de solcitação de acesso
        /// </summary>
        private void ControlaThreadRespostaSolicitacaoAcesso()
        {
            if (null != VerificaTempoRespostaSolicitacaoAcessoThread)
            {
                Interlocked.CompareExchange(ref stopVerificaTempoRespostaSolicitacaoAcesso, 1, 0);
                VerificaTempoRespostaSolicitacaoAcessoThread.Abort();

                while (VerificaTempoRespostaSolicitacaoAcessoThread.IsAlive)
                {
                    Thread.Sleep(1);
                }
            }
            Interlocked.CompareExchange(ref stopVerificaTempoRespostaSolicitacaoAcesso, 0, 1);

            VerificaTempoRespostaSolicitacaoAcessoThread = null;
            VerificaTempoRespostaSolicitacaoAcessoThread = new Thread(VerificaTempoRespostaSolicitacaoAcesso);
            VerificaTempoRespostaSolicitacaoAcessoThread.IsBackground = true;
            VerificaTempoRespostaSolicitacaoAcessoThread.Name = "VerificaTempoRespostaSolicitacaoAcesso" + numeroEquipamento;
            VerificaTempoRespostaSolicitacaoAcessoThread.Priority = ThreadPriority.Normal;
            VerificaTempoRespostaSolicitacaoAcessoThread.Start();
        }
        
        /// <summary>
        /// Tratar recebimento do comando 1 de biometria parado, deverá aguardar resposta da aplicação chamadora
        /// </summary>
        /// <param name="dados">Dados do pacote recebido</param>
        internal void TratarSolicitacaoAcesso(byte[] dados, StatusPacote statusPacote)
        {
            string numeroCracha;
            int crachaAux1;
            int crachaAux2;
            DateTime dataHoraPonto;

            int dia;
            int mes;
            int ano;
            int hora;
            int minuto;
            int segundo;

            byte[] dadosTemp;
            byte[] numero = new byte[8];

            string pisAux = "";

            try
            {
                if (dados.Length < 24 || dados.Length > 523)
                {
                    comunicadorObjetos.LogEventos.AdicionarErro(string.Format("O comando {0} recebido pelo equipamento {1} esta inválido.", dados[0], numeroEquipamento));
                    return;
                }

                numeroCracha = "";
                statusProtocolo = StatusProtocolo.Processando;

                // Inicializa thread para contar o tempo de resposta para de solcitação de acesso
                ControlaThreadRespostaSolicitacaoAcesso();

                //Cartão
                for (int i = 1; i < 9; i++)
                {
                    numero[i - 1] += dados[i];
                }
                numeroCracha = Convert.ToString(Conversor.BcdToInt(numero));
                numeroCracha = numeroCracha.PadLeft(16, '0');

                crachaAux1 = Convert.ToInt16(dados[9]);
                crachaAux2 = Convert.ToInt16(dados[10]);

                //Data
                //Dia
                dadosTemp = new byte[1] { dados[13] };
                dia = Convert.ToInt16(Conversor.BcdToInt(dadosTemp));
                //Mês
                dadosTemp[0] = dados[12];
                mes = Convert.ToInt16(Conversor.BcdToInt(dadosTemp));
                //Ano
                dadosTemp[0] = dados[11];
                ano = Convert.ToInt16(Conversor.BcdToInt(dadosTemp));
                //Hora
                dadosTemp[0] = dados[14];
                hora = Convert.ToInt16(Conversor.BcdToInt(dadosTemp));
                //Minuto
                dadosTemp[0] = dados[15];
                minuto = Convert.ToInt16(Conversor.BcdToInt(dadosTemp));

                int offset = 0;

                //Segundo
                if (ComunicacaoSuportaSegundos && dados.Length > 24)
                {
                    offset = 1;
                    dadosTemp[0] = dados[16];
                    segundo = Convert.ToInt16(Conversor.BcdToInt(dadosTemp));
                    dataHoraPonto = new DateTime(ano, mes, dia, hora, minuto, segundo);
                }
                else
                {
                    dataHoraPonto = new DateTime(ano, mes, dia, hora, minuto, 0);
                }

                //PIS/PASEP
                //Para 10 caracteres 
                for (int i = 16 + offset; i < 24 + offset; i++)
                {
                    pisAux += dados[i].ToString("X2");
                }
                //Limpa o dado para nada informado
                if (Convert.ToInt64(pisAux) == 0)
                {
                    pisAux = "";
                }

                //Nsr
                byte[] nsr = new byte[0];
                if (dados.Length > (24 + offset))
                {
                    Array.Resize(ref nsr, dados.Length - (24 + offset));
                    Array.Copy(dados, (24 + offset), nsr, 0, dados.Length - (24 + offset));
                }

                if (ComunicadorDefs.Config.DebugAtivo)
                {
                    comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("TratarSolicitacaoAcesso - Indice\\Equipamento {0} Crachá {1}.", Indice + ": " + numeroEquipamento, numeroCracha));
                }

                bool retorno = comunicadorObjetos.Comumicador.DispararSolicitarAcesso(numeroEquipamento, Indice, numeroCracha, crachaAux2, crachaAux1, string.Format("{0:dd/MM/yy HH:mm" + (HabilitaSegundos == true ? ":ss" : "") + "}", dataHoraPonto), pisAux, nsr);

                // Houve erro ao disparar método solicitrAcesso, então deve-se resetar o status do protocolo
                if (retorno == false)
                {
                    statusProtocolo = StatusProtocolo.Desocupado;
                    tempoMsEsperaRespotaEquipamento = tempoAguardaGiroAux;
                }
            }
            catch (Exception)
            {
                statusProtocolo = StatusProtocolo.Desocupado;
                throw;
            }
        }

        /// <summary>
        /// Recebe status de finalização do acesso (0 ou 1)
        /// </summary>
        /// <param name="dados">Dados do pacote recebido</param>
        internal void TratarStatusAcesso(byte[] dados)
        {
            if (dados.Length != 2)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(string.Format("O comando {0} recebido pelo equipamento {1} esta inválido.", dados[0], numeroEquipamento));
                return;
            }

            int status = Convert.ToInt16(dados[1]);
            comunicadorObjetos.Comumicador.DispararStatusAcesso(numeroEquipamento, Indice, status);
            statusProtocolo = StatusProtocolo.Desocupado;
            tempoMsEsperaRespotaEquipamento = tempoAguardaGiroAux;
        }
        
        /// <summary>
        /// Trata um pacote de dados recebido
        /// </summary>
        /// <param name="dados">dados contidos no pacote</param>
        private void TratarPacoteDados(byte[] dados)
        {
            ComandoProtocolo comando= comunicadorObjetos.ListaComandos.IndexOf(dados[0]);

            if (comando == null)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(string.Format("O comando {0} recebido pelo equipamento {1} não foi localizado.", dados[0], numeroEquipamento));
                return;
            }

            if (comando.TamanhoComando != dados.Length && comando.TamanhoComando != 0)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(string.Format("O comando {0} recebido pelo equipamento {1} esta inválido.", dados[0], numeroEquipamento));
                return;
            }
            
            if (comando.ComandoAcesso)
            {
                if (comando.Evento != null)
                {
                    if (ComunicadorDefs.Config.DebugAtivo)
                    {
                        comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("TratarPacoteDados - o Equipamento {0}, indice {1}, comando de acesso recebido", numeroEquipamento, Indice));
                    }

                    comando.Evento.BeginInvoke(dados, StatusPacote.OK, Indice, null, null);
                }
                return;
            }

            if (retornoComandoRequisicao.comandoEsperado.CompareTo(dados[0]) == 0)
            {
                retornoComandoRequisicao.dadosRecebidos = dados;
                Interlocked.CompareExchange(ref retornoComandoRequisicao.aguardandoRespostaComando, 0, 1);
            }
        }

        /// <summary>
        /// Evento chamado quando recebido um pacote.
        /// </summary>
        /// <param name="protocolo">Tipo de protocolo utilizado ( 0 - Login/Requisição, 5 - Acesso)</param>
        /// <param name="dados">Dados recebidos do pacote</param>
        private void TratarPacoteRecebido(short protocolo, byte[] dados)
        {
            if (protocolo == 0)
            {
                tmrEnviaManterConexao.Inicializar();
                TratarPacoteDados(dados);
            }
        }

        /// <summary>
        /// Evento de retorno recebido quando o pacote foi encaminhado.
        /// </summary>
        /// <param name="retorno">Descrição do evento recebido</param>
        private void ReceberRetorno(PacoteRetornos retorno)
        {
            retornoRecebimentoPacote.pacoteRetornos = retorno;
            Interlocked.CompareExchange(ref retornoRecebimentoPacote.respostaConfirmacaoEnviaPacote, 1, 0);
        }

        /// <summary>
        /// Utilizado para alterar o status do equipamento caso ocorra alguma desconexão na porta de comunicação
        /// </summary>
        /// <param name="statusModificado">Status para o qual o equipamento será modificado.</param>
        internal void AlterarStatusEquipamento(StatusEquipamento statusModificado)
        {
            if (status != statusModificado)
            {
                if (statusModificado == StatusEquipamento.Desconectado)
                {
                    Protocolo.Desconectar();
                    Status = statusModificado;

                    if (gerenciadorBiometrico != null)
                    {
                        gerenciadorBiometrico.AlteraStatusEquipamento(Status);
                    }
                    
                    comunicadorObjetos.Comumicador.DispararOnDesconecta(numeroEquipamento, Indice);
                    return;
                }
            }

            Status = statusModificado;
        }

        /// <summary>
        /// Verefica se pode entrar com a conexão ativa por não estar executando alguma função biométrica
        /// </summary>
        /// <returns>Retorna True se estiver usando a biometria.</returns>
        private bool VerificarEnvioConexaoAtivaPorBiometria()
        {
            // não ativado o gerenciamento biométrico
            if (gerenciadorBiometrico == null)
            {
                Thread.Sleep(1);
                return true;
            }

            // true -  sera feito um return False.
            return !gerenciadorBiometrico.ModoManutencaoBiometria();
        }

        /// <summary>
        /// Thread para contar o tempo de resposta para de solcitação de acesso
        /// </summary>
        private void VerificaTempoRespostaSolicitacaoAcesso()
        {
            tmrRespostaSolicitacaoAcesso.Inicializar();
            while (statusProtocolo == StatusProtocolo.Processando && stopVerificaTempoRespostaSolicitacaoAcesso == 0)
            {
                if (tmrRespostaSolicitacaoAcesso.VerificarTimeOut(tempoMsEsperaRespotaEquipamento))
                {
                    statusProtocolo = StatusProtocolo.Desocupado;
                    tempoMsEsperaRespotaEquipamento = tempoAguardaGiroAux;
                }

                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Thread chamada para manter a ativa a conexão com o equipamento.
        /// </summary>
        private void ManterConexaoAtiva()
        {
            int wResultResposta = 0;
            byte[] cmp = new byte[1];
            byte keepalivecontrol = 0;
            TimeCount esperaResposta = new TimeCount();

            cmp[0] = ComandosDefs.CMD_DADOS_CONEXAOATIVA;

            while (status == StatusEquipamento.Conectado)
            {
                bool bManterConexaoPorGerenciamentoBiometrico = this.VerificaManterConexaoAtivaGerenciamentoBiometrico();
                if (false == bManterConexaoPorGerenciamentoBiometrico)
                {
                    if (this.VerificarEnvioConexaoAtivaPorBiometria() || keepalivecontrol != 0)
                    {
                        
                        if (tmrEnviaManterConexao.VerificarTimeOut(ComunicadorDefs.Config.TempoReenvioComando))
                        {
                            if (statusProtocolo == StatusProtocolo.Desocupado || esperaResposta.VerificarTimeOut(1500))
                            {
                                wResultResposta = EnviarComandoEquipamento(keepalivecontrol, cmp, TipoComando.Acesso, 255);

                                if (wResultResposta == (int)StatusIOPortaTibbo.TimeOut || wResultResposta == (int)StatusIOPortaTibbo.FailureLogin || wResultResposta == (int)StatusIOPortaTibbo.Failure)
                                {
                                    AlterarStatusEquipamento(StatusEquipamento.Desconectado);
                                    comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("O equipamento {0} parou de responder e por isso a conexão foi encerrada.", NumeroEquipamento));
                                }
                                else
                                {
                                    tmrEnviaManterConexao.Inicializar();
                                }

                                esperaResposta.Inicializar();
                                continue;
                            }
                        }
                    }
                }


                //Timeout da thread biometrica, Desativar gerenciador Biométrico.
                if (bManterConexaoPorGerenciamentoBiometrico == true && tmrEnviaManterConexao.VerificarTimeOut(30000))
                {
                    this.DesativarGerencimentoBiometrico();
                }

                Thread.Sleep(100);
            }

            Status = StatusEquipamento.Desconectado;
        }

        private bool VerificaManterConexaoAtivaGerenciamentoBiometrico()
        {   
            if (null == gerenciadorBiometrico)
            {
                Thread.Sleep(1);
                return false;
            }

            return gerenciadorBiometrico.ModoManutencaoBioParaGernciamento();
        }

        /// <summary>
        /// Atualiza o protocolo quando o controle do equipamento é de múltiplos equipamentos
        /// </summary>
        /// <returns></returns>
        private int  UpdateProtocolo()
        {
            int retorno = 0;
            byte[] cmp = new byte[1];
            if (status == StatusEquipamento.Conectado)
            {
                byte keepalivecontrol;
                if (VerificaManterConexaoAtivaGerenciamentoBiometrico() == true)
                {
                    cmp[0] = ComandosDefs.CMD_DADOS_CONEXAOATIVA_BIO;
                    keepalivecontrol = 1;
                }
                else
                {
                    cmp[0] = ComandosDefs.CMD_DADOS_CONEXAOATIVA;
                    keepalivecontrol = 0;
                }

                if (this.VerificarEnvioConexaoAtivaPorBiometria() || keepalivecontrol != 0)
                {
                    if (statusProtocolo == StatusProtocolo.Desocupado)
                    {
                        retorno = EnviarComandoEquipamento(keepalivecontrol, cmp, TipoComando.Acesso, 255);
                    }
                }
                tmrEnviaManterConexao.Inicializar();
            }
            return retorno;
        }

        /// <summary>
        /// Controla envio do comando para o equipamento.
        /// </summary>
        /// <param name="tipoProtocolo">Tipo de protocolo utilizado ( 0 - Login/Requisição, 5 - Acesso)</param>
        /// <param name="dados">Dados a serem enviados</param>
        /// <param name="tipoComando">Tipo de comando a ser enviado</param>
        /// <param name="comandoEsperado">Comando que deverá retornar</param>
        /// <returns>Código de retorno da operação</returns>
        internal int EnviarComandoEquipamento(short tipoProtocolo, byte[] dados, TipoComando tipoComando, byte comandoEsperado)
        {
            mtxEnviaComando.WaitOne();
            try
            {
                int quantidadeTentativasEnvio = 12;
                bool repete;
                string strDebug = "";
                bool debugAtivado = false;

                do
                {
                    repete = false;
                    ComunicadorDefs.Config.TempoTimeoutConfirmarRecebimento = 600;

                    timeoutResposta = false;
                    TimeCount tmp = new TimeCount();
                    Interlocked.CompareExchange(ref retornoRecebimentoPacote.respostaConfirmacaoEnviaPacote, 0, 1);

                    if (status == StatusEquipamento.Desconectado && tipoComando != TipoComando.Login)
                    {
                        comunicadorObjetos.LogEventos.AdicionarAlerta(string.Format("O equipamento {0} esta desconectado.", NumeroEquipamento));
                        return (int)StatusIOPortaTibbo.Disconnected;
                    }

                    try
                    {
                        strDebug += "Enviou(" + (13 - quantidadeTentativasEnvio) + ") para equipamento " + NumeroEquipamento + " às: " + DateTime.Now.ToString("HH:mm:ss.fff") + Environment.NewLine;

                        //Envia comando ao equipamento
                        Protocolo.EnviarPacote(tipoProtocolo, dados);
                    }
                    catch (Exception ex)
                    {
                        comunicadorObjetos.LogEventos.AdicionarInformacao("Keep-Alive:" + System.Environment.NewLine + System.Environment.NewLine + strDebug);
                        debugAtivado = true;

                        if (this.status == StatusEquipamento.Conectado)
                        {
                            comunicadorObjetos.LogEventos.AdicionarExcecao(string.Format("Não foi possível enviar a requisição para o equipamento {0}.", NumeroEquipamento), ex);
                            return (int)StatusIOPortaTibbo.Failure;
                        }
                        else
                        {
                            return (int)StatusIOPortaTibbo.Failure;
                        }
                    }
                    tmp.Inicializar();

                    //Aguarda o status da comunicação.
                    while (retornoRecebimentoPacote.respostaConfirmacaoEnviaPacote == 0 && !timeoutResposta)
                    {
                        SetTimeOut(tmp.VerificarTimeOut(ComunicadorDefs.Config.TempoTimeoutConfirmarRecebimento));
                    };

                    if (timeoutResposta)
                    {
                        quantidadeTentativasEnvio--;
                        if (quantidadeTentativasEnvio >= 0)
                        {
                            repete = true;
                            comunicadorObjetos.LogEventos.AdicionarAlerta(string.Format("Nova tentativa({0}) feita para o equipamento {1}", 12 - quantidadeTentativasEnvio, NumeroEquipamento));
                            debugAtivado = true;
                        }
                        else
                        {
                            strDebug += "excedido limite Keep-Alive às: " + DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss.fff") + Environment.NewLine;
                            debugAtivado = true;
                        }
                    }
                    else
                    {
                        repete = false;
                        strDebug += "Recebeu de equipamento " + NumeroEquipamento + " às: " + DateTime.Now.ToString("HH:mm:ss.fff") + Environment.NewLine;
                    }

                } while (repete);

                if (debugAtivado == true)
                {
                    comunicadorObjetos.LogEventos.AdicionarInformacao("Keep-Alive:" + System.Environment.NewLine + System.Environment.NewLine + strDebug);
                }

                if (timeoutResposta)
                {
                    comunicadorObjetos.LogEventos.AdicionarErro(string.Format("O equipamento {0} não respondeu ao comando.", NumeroEquipamento));
                    AlterarStatusEquipamento(StatusEquipamento.Desconectado);
                    return (int)StatusIOPortaTibbo.TimeOut;
                }

                tmrEnviaManterConexao.Inicializar();

                if (retornoRecebimentoPacote.pacoteRetornos == PacoteRetornos.OK)
                {
                    return (int)StatusIOPortaTibbo.Sucess;
                }

                if (retornoRecebimentoPacote.pacoteRetornos == PacoteRetornos.BusyPortQueue)
                {
                    return (int)StatusIOPortaTibbo.EquipamentoOcupado;
                }

                if (retornoRecebimentoPacote.pacoteRetornos == PacoteRetornos.BusyPortCmd)
                {
                    comunicadorObjetos.LogEventos.AdicionarErro(string.Format("O comando enviado foi recebido porém, não foi efetuado o login no equipamento {0}.", NumeroEquipamento));
                    return (int)StatusIOPortaTibbo.FailureLogin;
                }

                comunicadorObjetos.LogEventos.AdicionarErro(string.Format("O conteúdo do comando enviado para equipamento {0} esta inválido.", NumeroEquipamento));
                return (int)StatusIOPortaTibbo.InvalidIO;
            }
            finally
            {
                Interlocked.CompareExchange(ref retornoRecebimentoPacote.respostaConfirmacaoEnviaPacote, 0, 1);
                mtxEnviaComando.ReleaseMutex();
            }            
        }

        /// <summary>
        /// Aguarda a finalização do processamento de acesso em andamento.
        /// </summary>
        /// <returns>Zero caso sucesso ou código de timeout</returns>
        private int AguardaFinalizarAcesso()
        {
            bool bFlag = false;
            while (statusProtocolo == StatusProtocolo.Processando)
            {
                if (timeoutResposta)
                    return (int)StatusIOPortaTibbo.TimeOut;

                Thread.Sleep(1);
                tmrAguardarRespostaEquipamento.Inicializar();
                bFlag = true;
            }

            if (bFlag)
                Thread.Sleep(150);

            return 0;
        }

        /// <summary>
        ///  Envia o comando ao equipamento e aguarda resposta 
        /// </summary>
        /// <param name="tipoProtocolo">Tipo de protocolo</param>
        /// <param name="dados">Comando a ser enviado</param>
        /// <param name="tipoComando">Tipo de comando a ser enviado</param>
        /// <param name="comandoEsperado">Comando que deverá retornar</param>
        /// <returns></returns>
        private int EnviarComandoSolicitacao(short tipoProtocolo, byte[] dados, TipoComando tipoComando, byte comandoEsperado)
        {
            //Enviar status ao equipamento
            if (tipoComando != TipoComando.Login)
            {
                //Processando comando - Aguarda confirmação de recebimento de comandos do tipo requisição e aguarda comandos de solicitação de acesso
                if (retornoComandoRequisicao.aguardandoRespostaComando == 1)
                {
                    return (int)StatusIOPortaTibbo.EquipamentoOcupado;
                }
            }

            int resposta = AguardaFinalizarAcesso();
            if (resposta != 0)
            {
                return resposta;
            }

            //Prepara a variável com o comando esperado e o status desejado.
            retornoComandoRequisicao.comandoEsperado = comandoEsperado;
            retornoComandoRequisicao.dadosRecebidos = null;
            Interlocked.Exchange(ref retornoComandoRequisicao.aguardandoRespostaComando, comandoEsperado == 255 ? 0 : 1);

            int retorno;
            //loop para verificar comando enviado, caso receba um comando diferente e seja de acesso, tratar o comando e fazer reenvio
            do
            {
                retorno = EnviarComandoEquipamento(tipoProtocolo, dados, tipoComando, comandoEsperado);

                //Equipamento livre
                //Envia comando de release ao equipamento
                if (retorno == (int)StatusIOPortaTibbo.EquipamentoOcupado)
                {
                    int res = AguardaFinalizarAcesso();
                    if (res != 0)
                    {
                        return res;
                    }
                    Thread.Sleep(150);
                }

            }
            while (retorno == (int)StatusIOPortaTibbo.EquipamentoOcupado);

            // Se houve algum retorno de erro no processamento do acesso...
            if (retorno != (int)StatusIOPortaTibbo.Sucess)
            {
                retornoComandoRequisicao.comandoEsperado = 255;
                Interlocked.CompareExchange(ref retornoComandoRequisicao.aguardandoRespostaComando, 0, 1);

                return retorno;
            }

            return AguardarRespostaEquipamento();
        }

        /// <summary>
        /// Aguarda resposta do equipamento, caso não exista para o tempo, seta retorno com erro de timeout
        /// </summary>
        /// <returns></returns>
        private int AguardarRespostaEquipamento()
        {
            bool timeout = false;
            int retorno = (int)StatusIOPortaTibbo.Sucess;

            //Reinicia o count
            tmrAguardarRespostaEquipamento.Inicializar();
               
            while (retornoComandoRequisicao.aguardandoRespostaComando == 1 & !timeout)
            {
                retorno = AguardaFinalizarAcesso();
                if (retorno != 0)
                {
                    return retorno; 
                }
                Thread.Sleep(1);
                timeout = tmrAguardarRespostaEquipamento.VerificarTimeOut(tempoMsEsperaRespotaEquipamento);
            }

            if (timeout)
            {
                retorno = (int)StatusIOPortaTibbo.TimeOut;
            }
            return retorno;
        }

        /// <summary>
        /// Formata o número do equipamento para que ele fique com formato que o equipamento utiliza em 13 posições.
        /// </summary>
        /// <param name="numeroEquipamento">Número de equipamento a ser formatado</param>
        /// <returns>Retorna o número de equipamento formatado.</returns>
        private string FormataNumeroEquipamentoTibbo(string numeroEquipamento)
        {
            //Verifica se o número foi formatado.
            if (numeroEquipamento.Length == 13)
            {
                return numeroEquipamento;
            }
            //O número não foi formatado e por isse será formatado com 10 ou mais zeros à esquerda.
            numeroEquipamento = "006" + numeroEquipamento.PadLeft(10, '0');
  
            return numeroEquipamento;
        }

        /// <summary>
        /// Trata o módulo localizado na busca de equipamentos da rede.
        /// </summary>
        /// <param name="modulo">Módulo localizado</param>
        private void ModuloLocalizado(TibboInfo modulo)
        {
            if (tibboInfo == null)
            {
                tibboInfo = modulo;
                retornoBuscaEquipamento = (int)StatusIOPortaTibbo.Sucess;
                return;
            }

            if (tibboInfo.NumeroEquipamento.CompareTo(modulo.NumeroEquipamento) == 0)
            {
                retornoBuscaEquipamento = (int)StatusIOPortaTibbo.EquipamentoMesmoNumero;
                comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("Equipamento {0} duplicado. Io do equipamento {1}.", modulo.NumeroEquipamento, modulo.IP));
            }
        }

        /// <summary>
        /// Verifica existência do equipamento na rede.
        /// </summary>
        /// <param name="ipConexao">IP de quipamento localizado na rede.</param>
        /// <param name="portaConexao">Porta de quipamento localizado na rede.</param>
        /// <returns>Se o equipamento for encontrado retorna zero, caso contrario retorna com erro.</returns>
        private int VerificarEquipamento(out string ipConexao, out int portaConexao)
        {

            int retorno = (int)StatusIOPortaTibbo.Failure;
            Tibbo tibbo = new Tibbo(32767);
            try
            {
                ipConexao = "";
                portaConexao = 0;
                portaConexao = porta;
                            
                if (Util.IsIntNullorEmpty(portaConexao))
                {
                    portaConexao = 5151;
                }
                
                ipConexao = Ip;
                while (retorno == (int)StatusIOPortaTibbo.Failure)
                {
                    if (string.IsNullOrEmpty(ipConexao))
                    {
                        string numSerieNat = "00006" + "";  //Formatar o número de série do equipamento
                        numSerieNat = numSerieNat.Replace(";00", ";PRV");
                        retornoBuscaEquipamento = 1;
                        numSerieNat = "PRV" + numSerieNat.Substring(2);
                        tibbo.OnModuloLocalizado += new ModuloLocalizadoDelegate(this.ModuloLocalizado); 
                        tibbo.ListarModulos(3500, numSerieNat.Split(';'), "PRV" + FormataNumeroEquipamentoTibbo(numeroEquipamento));

                        retorno = retornoBuscaEquipamento;
                    }
                    else
                    {
                        retorno = (int)tibbo.BuscaModulo(ipConexao, 2500, out tibboInfo);
                        if ((retorno == (int)StatusIOPortaTibbo.NoData || tibboInfo == null))
                        {
                            comunicadorObjetos.LogEventos.AdicionarAlerta(string.Format("O equipamento {0} não foi localizado na rede.\r\n Ele pode estar desligado/problema na rede ou a porta UDP esta bloqueada porém, a tentativa de conexão será realizada.", numeroEquipamento));
                            return (int)StatusIOPortaTibbo.Sucess;
                        }
                    }
                }

                if (retorno == (int)StatusIOPortaTibbo.NoData || tibboInfo == null)
                {
                    comunicadorObjetos.LogEventos.AdicionarErro(string.Format("O equipamento {0} não foi localizado na rede.", numeroEquipamento));
                    return (int)StatusIOPortaTibbo.InvalidParameter;
                }

                if (retorno == (int)StatusIOPortaTibbo.EquipamentoMesmoNumero)
                {
                    comunicadorObjetos.LogEventos.AdicionarErro(string.Format("Existe mais de um equipamento com o mesmo número na rede. Equipamento: {0}.", numeroEquipamento));
                    return retorno;
                }

                if (tibboInfo.NumeroEquipamento.Substring(3) != FormataNumeroEquipamentoTibbo(numeroEquipamento))
                {
                    comunicadorObjetos.LogEventos.AdicionarErro(string.Format("O equipamento {0} localizado no host {1} possui o número do equipamento diferente do informado. Número Equipamento do modulo {2}.", numeroEquipamento, ipConexao, tibboInfo.NumeroEquipamento));
                    return (int)StatusIOPortaTibbo.InvalidParameter;
                }

                if (tibboInfo.StatusConexao == "Aberta")
                {
                    ipConexao = tibbo.ObterIPModuloConectado(tibboInfo.IP, 2500);
                    comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("O equipamento {0} já encontra-se conectado ao host {1}.", numeroEquipamento, ipConexao));
                    return (int)StatusIOPortaTibbo.IOConnected;
                }


                ipConexao = tibboInfo.IP;
                portaConexao = tibboInfo.Porta;

                return (int)StatusIOPortaTibbo.Sucess;
            }
            finally
            {
                tibboInfo = null;   
            }
        }

        /// <summary>
        /// Grava informação na flash do equipamento no processo de atualização.
        /// </summary>
        /// <param name="dadosPagina">Dados a serem gravados.</param>
        /// <param name="comando">Tipo de processo</param>
        /// <param name="inicioEnvio">True se for inicio do envio da gravação.</param>
        /// <param name="arquivo">Nome do arquivo a ser atualizado.</param>
        /// <returns>Retorna valor inteiro referente ao status gravação.</returns>
        private int GravarAtualizacao(byte[] dadosPagina, byte comando, string arquivo, bool inicioEnvio)
        {
            int retorno = 0;

            if (dadosPagina == null)
            {
                return (int)StatusIOPortaTibbo.Failure;
            }

            if (status != StatusEquipamento.Conectado)
            {
                comunicadorObjetos.LogEventos.AdicionarAlerta(string.Format("A atualização não pode ser finalizada, o equipamento {0} não esta conectado.", NumeroEquipamento));
                return (int)StatusIOPortaTibbo.Disconnected;
            }

            switch (comando)
            {
                case (byte)TipoAtualizacao.Usuarios:
                    retorno = GravarUsuarios(dadosPagina,inicioEnvio);
                    break;
                case (byte)TipoAtualizacao.Configuracoes:
                    retorno = GravarConfiguracao(dadosPagina);
                    break;
                case (byte)TipoAtualizacao.Digitais:
                    retorno = GravarDigital(dadosPagina, inicioEnvio);
                    break;
                default:
                    retorno = (int)StatusIOPortaTibbo.Failure;
                    break;
            }

            return retorno;
        }

        /// <summary>
        /// Executor do processo de atualização dos usuários do equipamento.
        /// </summary>
        /// <param name="dadosPagina">Dado a ser atualizado.</param>
        /// <param name="inicioEnvio">True se for o inicio do envio.</param>
        /// <returns></returns>
        private int GravarUsuarios(byte[] dadosPagina, bool inicioEnvio)
        {
            int retorno;
            byte[] dadosEnviado = new byte[dadosPagina.Length + 3]; //Total de usuarios + usuarios
            try
            {
                //Mostra texto de atualização no equipamento.
                dadosEnviado[0] = (byte)TipoAtualizacao.Usuarios;
                dadosEnviado[1] = Convert.ToByte(dadosPagina.Length / 26);
                dadosEnviado[2] = Convert.ToByte(!inicioEnvio);
                dadosPagina.CopyTo(dadosEnviado, 3);

                retorno = EnviarComandoSolicitacao(0, dadosEnviado, TipoComando.Requisicao, (byte)TipoAtualizacao.Usuarios);

                if (retorno != (int)StatusIOPortaTibbo.Sucess)
                {
                    comunicadorObjetos.LogEventos.AdicionarErro(string.Format("Não foi possível atualizar a lista de usuários do equipamento {0}.", NumeroEquipamento));
                    return retorno;
                }

                if (retornoComandoRequisicao.dadosRecebidos[1] == (int)StatusGravacao.PortaUsuariosCheia)
                {
                    comunicadorObjetos.LogEventos.AdicionarAlerta(string.Format("A atualização do equipamento {0} não pode ser realizada. Erro: Mémoria do equipamento esta cheia.", NumeroEquipamento));
                }
                else if (retornoComandoRequisicao.dadosRecebidos[1] == (int)StatusGravacao.Failure)
                {
                    comunicadorObjetos.LogEventos.AdicionarAlerta(string.Format("A atualização do equipamento {0} não pode ser realizada. Erro: Falha na gravação do bloco.", NumeroEquipamento));
                }

                return retornoComandoRequisicao.dadosRecebidos[1];
            }
            finally
            {
                retornoComandoRequisicao.comandoEsperado = 255;
                retornoComandoRequisicao.dadosRecebidos = null;
                Interlocked.CompareExchange(ref retornoComandoRequisicao.aguardandoRespostaComando, 0, 1);
            }            
        }

        /// <summary>
        /// Executor do processo de atualiação das digitais do equipamento.
        /// </summary>
        /// <param name="dadosPagina">Dado a ser atualizado.</param>
        /// <param name="inicioEnvio">True se for o inicio do envio.</param>
        /// <returns></returns>
        private int GravarDigital(byte[] dadosPagina, bool inicioEnvio)
        {
            if (inicioEnvio && gerenciadorBiometrico == null)
            {
                int retorno = PrepararGerenciadorBiometrico();
                if (retorno != (int)StatusIOPortaTibbo.Sucess)
                {
                    return retorno;
                }
                gerenciadorBiometrico.InicializarTransacao();
            }

            return gerenciadorBiometrico.GravarRegistroUsuarioBD(dadosPagina);
        }
        
        /// <summary>
        /// Envio do comando de coleta para o equipamento.
        /// </summary>
        /// <param name="dadosEnviados">Dados a serem enviados</param>
        /// <param name="dadosRecebidos">Dados recebidos do equipamento caso sucesso no envio.</param>
        /// <returns></returns>
        private int EnviarComandoColeta(byte[] dadosEnviados, out byte[] dadosRecebidos)
        {
            dadosRecebidos = null;

            try
            {
                int retorno = EnviarComandoSolicitacao(0, dadosEnviados, TipoComando.Requisicao, dadosEnviados[0]);

                if (retorno != (int)StatusIOPortaTibbo.Sucess)
                {
                    byte codigoretorno = 0xff;
                    if (retornoComandoRequisicao.dadosRecebidos != null)
                        if (retornoComandoRequisicao.dadosRecebidos.Length > 1)
                            codigoretorno = retornoComandoRequisicao.dadosRecebidos[1];

                    comunicadorObjetos.LogEventos.AdicionarErro(string.Format("Não foi possível coletar os dados do equipamento {0}. Erro {1} - Dado: {2}.", NumeroEquipamento, retorno, codigoretorno));
                    return retorno;
                }

                if (retornoComandoRequisicao.dadosRecebidos == null || retornoComandoRequisicao.dadosRecebidos.Length == 0)
                {
                    comunicadorObjetos.LogEventos.AdicionarErro(string.Format("Dados recebidos vazio para o equipamento {0}.", NumeroEquipamento));
                    return (int)StatusIOPortaTibbo.Failure;
                }

                dadosRecebidos = retornoComandoRequisicao.dadosRecebidos;
                return (int)StatusIOPortaTibbo.Sucess;
            }
            catch (Exception ex)
            {
                comunicadorObjetos.LogEventos.AdicionarExcecao(string.Format("Erro enviar comando de coleta ao equipamento {0}.", NumeroEquipamento), ex);
                return (int)StatusIOPortaTibbo.Failure;
            }  
        }        
        /// <summary>
        /// Executor do processo de atualização da configuração do equipamento.
        /// </summary>
        /// <param name="dadosPagina">Dado a ser atualizado.</param>
        /// <returns></returns>
        private int GravarConfiguracao(byte[] dadosPagina)
        {
            int retorno;
            byte[] dadosEnviado = new byte[dadosPagina.Length + 1];
            try
            {
                //Envia o comando para o equipamento informando conteúdo de configuração
                dadosEnviado[0] = (byte)TipoAtualizacao.Configuracoes;
                dadosPagina.CopyTo(dadosEnviado, 1);

                retorno = EnviarComandoSolicitacao(0, dadosEnviado, TipoComando.Requisicao, (byte)TipoAtualizacao.Configuracoes);

                if (retorno != (int)StatusIOPortaTibbo.Sucess)
                {
                    comunicadorObjetos.LogEventos.AdicionarErro(string.Format("Não foi possível gravar as configurações do equipamento {0}", NumeroEquipamento));
                    return retorno;
                }

                tempoMsEsperaRespotaEquipamento = (int)Conversor.BcdToInt(dadosPagina[17]) * 1000;
                tempoMsEsperaRespotaEquipamento += 1000;
                tempoAguardaGiroAux = tempoMsEsperaRespotaEquipamento;

                if (retornoComandoRequisicao.dadosRecebidos[1] == (int)StatusGravacao.Failure)
                {
                    comunicadorObjetos.LogEventos.AdicionarAlerta(string.Format("A atualização do equipamento {0} não pode ser realizada. Erro: Falha na gravação na pagina.", NumeroEquipamento));
                }
                
                return retornoComandoRequisicao.dadosRecebidos[1];
            }
            finally
            {
                retornoComandoRequisicao.comandoEsperado = 255;
                retornoComandoRequisicao.dadosRecebidos = null;
                Interlocked.CompareExchange(ref retornoComandoRequisicao.aguardandoRespostaComando, 0, 1);
            }         
        }        
        /// <summary>
        /// Executor do processo de leitura de memória do equipamento.
        /// </summary>
        /// <param name="numeroPagina">Página a ser lida.</param>
        /// <param name="dadosLidos">Dados lidos do equipamento.</param>
        /// <returns></returns>
        private int LerPagina(int numeroPagina, out byte[] dadosLidos)
        {
            dadosLidos = null;
            byte[] dadosEnviado = new byte[3];
            try
            {
                //Envia o comando para o equipamento informando a página a ser lida
                dadosEnviado[0] = (byte)TipoLeitura.AcessoMemoria;
                dadosEnviado[1] = Convert.ToByte(numeroPagina >> 8);
                dadosEnviado[2] = Convert.ToByte(numeroPagina & 0xff);

                int retorno = EnviarComandoSolicitacao(0, dadosEnviado, TipoComando.Requisicao, (byte)TipoLeitura.AcessoMemoria);

                if (retorno != (int)StatusIOPortaTibbo.Sucess)
                {
                    comunicadorObjetos.LogEventos.AdicionarErro(string.Format("Não foi possível ler os dados do equipamento {0}.", NumeroEquipamento));
                    return retorno;
                }

                try
                {
                    dadosLidos = retornoComandoRequisicao.dadosRecebidos;
                    return retornoComandoRequisicao.dadosRecebidos[retornoComandoRequisicao.dadosRecebidos.Length - 1];
                }
                catch (Exception ex)
                {
                    comunicadorObjetos.LogEventos.AdicionarExcecao(string.Format("Erro ao ler memória do equipamento {0}.", NumeroEquipamento), ex);
                    return (int)StatusIOPortaTibbo.Failure;
                }

            }
            finally
            {
                retornoComandoRequisicao.comandoEsperado = 255;
                Interlocked.CompareExchange(ref retornoComandoRequisicao.aguardandoRespostaComando, 0, 1);
            }         
        }

        /// <summary>
        /// Gera o espelho do MT caso o equipamento esteja na lista de equipamentos de espelho
        /// </summary>
        private void LerInformacoesEquipamento()
        {
            //O IF serve para validar se o par MT é valido par. o dado vem formatado e não é suficinte para informar ao deixar emblack list por auxiliar. Exemplo: 001 e 0001
            if (string.IsNullOrEmpty(ComunicadorDefs.Config.EquipamentoEspelho.Trim()))
            {
                return;
            }

            //formatar black list com o ";" no final caso não tenha.
            string formatBlackList;

            bool parAuxiliar = false;

            formatBlackList = ComunicadorDefs.Config.EquipamentoEspelho.Trim();
            if (formatBlackList.EndsWith(";"))
            {
                formatBlackList = formatBlackList.Substring(0, formatBlackList.Length - 1);
            }

            // verificar se o par MT é valido par. o dado vem formatado e senão for suficiente informar no inicio da blackList do auxiliar MT.
            string[] ListblackList = formatBlackList.Split(';');
            foreach (string tmpblackList in ListblackList)
            {
                if (this.numeroEquipamento == tmpblackList)
                {
                    parAuxiliar = true;
                    break;
                }
            }

            if (!parAuxiliar)
            {
                return;
            }

            if (ListblackList.Length == 0)
            {
                return;
            }

            //remove da blackList
            ComunicadorDefs.Config.EquipamentoEspelho = string.Join(";", Array.FindAll(ListblackList, item => item != this.NumeroEquipamento));

            //Ponto Auxiliar.
            GerarEspelhoMT(ComunicadorDefs.Config.PastaLog,false);
        }

        /// <summary>
        /// Método para evento de desconexão
        /// </summary>
        private void TratarDesconexao()
        {
            AlterarStatusEquipamento(StatusEquipamento.Desconectado);
        }


        /// <summary>
        /// Retorna versão do assembly.
        /// </summary>
        private string GetVersionAssemblyString()
        {
            Version oVersion = this.GetType().Assembly.GetName().Version;
            String output = oVersion.Major + "." +
                            oVersion.Minor + "." +
                            oVersion.Build + "." +
                            oVersion.Revision;
            return output;
        }

        /// <summary>
        /// Retorna versão do arquivo.
        /// </summary>
        private string GetVersionFileString()
        {
            FileVersionInfo fvi =
                    FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            return fvi.FileVersion;
        }

        #endregion

        #region Metodos e Properties Internas (Exceto Thread)

        internal void ConfigurarIPPortaEquipamento(string ipInformado, int portaInformada)
        {
            this.ip = ipInformado;
            this.porta = portaInformada;
        }

        /// <summary>
        /// Retorna IP equipamento
        /// </summary>
        public string Ip
        {
            get { return ip; }
        }

        /// <summary>
        /// Retorna porta equipamento
        /// </summary>
        public int Porta
        {
            get { return porta; }
        }

        /// <summary>
        /// Acessor de somente leitura que retorna o número do equipamento gerenciado.
        /// </summary>
        public string NumeroEquipamento
        {
            get { return numeroEquipamento; }
        }

        /// <summary>
        /// Retorna o status do equipamento.
        /// </summary>
        public StatusEquipamento Status
        {
            get { return status; }
            set { status = value; }
        }
        #endregion

        /// <summary>
        /// Contrutor padrão.
        /// </summary>
        /// <param name="numeroEquipamento">Número do equipamento</param>
        /// <param name="comunicadorObjetos">Objeto do tipo ComunicadorObjetos</param>
        /// <param name="eqts">Objeto do tipo List utilizado para controlar vários equipamento.</param>
        public Equipamento(string numeroEquipamento, object comunicadorObjetos, List<Equipamento> eqts)
        {
            this.comunicadorObjetos = (ComunicadorObjetos)comunicadorObjetos;
            this.numeroEquipamento = numeroEquipamento;
            this.Status = StatusEquipamento.Desconectado;
            protocolo = new ProtocoloPacotes();
            protocolo.OnRecebeRetorno += new PacoteRetornoRecebidoDelegate(this.ReceberRetorno);
            protocolo.OnRecebePacote += new PacoteRecebidoDelegate(this.TratarPacoteRecebido);
            protocolo.OnDesconecta += this.TratarDesconexao;
   
            tmrAguardarRespostaEquipamento = new TimeCount();
            tmrEnviaManterConexao = new TimeCount();
            tmrRespostaSolicitacaoAcesso = new TimeCount();

            this.listEqts = eqts;
        }

        /// <summary>
        /// Estabelece conexão com o equipamento
        /// </summary>
        /// <returns>Retorno da operação</returns>
        public int Conectar(string senhaComunicacao)
        {
            int retorno;
            string ipConexao;
            int portaConexao;
            TimeCount tmr = new TimeCount();

            //Equipamento ja conectado
            if (this.status == StatusEquipamento.Conectado)
            {
                return (int)StatusIOPortaTibbo.IOConnected;
            }

            statusProtocolo = StatusProtocolo.Desocupado;
            timeoutResposta = false;

            if (senhaComunicacao.Length == 7)
            {
                if (senhaComunicacao.Substring(6, 1).Equals("s", StringComparison.CurrentCultureIgnoreCase))
                {
                    // Ativa segundos no login
                    this.HabilitaSegundos = true;
                }


               senhaComunicacao = senhaComunicacao.Substring(0, 6);
            }

            // Reaseta desligamento de biometria.
            if (gerenciadorBiometrico != null)
            {
                gerenciadorBiometrico.Dispose();
                gerenciadorBiometrico = null;
            }

            Interlocked.CompareExchange(ref retornoRecebimentoPacote.respostaConfirmacaoEnviaPacote, 0, 1);
            comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("Iniciando a conexão com o equipamento {0}.", NumeroEquipamento));

            //Verifica existência do equipamento na rede
            retorno = VerificarEquipamento(out ipConexao, out portaConexao);

            //erro de operacao
            if (retorno != (int)StatusIOPortaTibbo.Sucess)
                return retorno;
      
            //manter a conexão em comunicação assíncrona
            try
            {
                retornoComandoRequisicao.comandoEsperado = ComandosDefs.CMD_DADOS_SAUDACAO;
                Interlocked.CompareExchange(ref retornoComandoRequisicao.aguardandoRespostaComando, 1, 0);
                Protocolo.Conectar(ipConexao, portaConexao, 5000);
            }
            catch (Exception ex)
            {
                comunicadorObjetos.LogEventos.AdicionarExcecao(string.Format("Erro ao conectar no equipamento {0}.", NumeroEquipamento), ex);
                return (int)StatusIOPortaTibbo.ConnectException;
            }
            
            //Aguarda chegada do comando de saudação
            try
            {
                tmr.Inicializar();

                comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("Aguardando o comando de saudação do equipamento {0}.", NumeroEquipamento));
                while (retornoComandoRequisicao.aguardandoRespostaComando == 1 && !timeoutResposta)
                {
                    SetTimeOut(tmr.VerificarTimeOut(5000));
                }

                if (timeoutResposta)
                {
                    Protocolo.Desconectar();
                    comunicadorObjetos.LogEventos.AdicionarErro(string.Format("O comando de saudação do equipamento {0} não foi recebido e por isso a conexão foi finalizada.", NumeroEquipamento));
                    return (int)StatusIOPortaTibbo.TimeOut;
                }

                //Número de equipamento
                string numeroEquipamentoRecebido = "";

                for (int i = 1; i < 18; i++)
                {
                    numeroEquipamentoRecebido += Convert.ToChar(retornoComandoRequisicao.dadosRecebidos[i]);
                }

                if (!string.Equals(numeroEquipamentoRecebido, "0000600000000" + numeroEquipamento, StringComparison.CurrentCultureIgnoreCase))
                {
                    comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("O equipamento possui um número de equipamento diferente do gerenciado e por isso a conexão será finalizada. Nº Equipamento/IP destino {0}/{1}", numeroEquipamentoRecebido, ipConexao));
                    Protocolo.Desconectar();
                    return (int)StatusIOPortaTibbo.InvalidParameter;
                }

                //Versão de Compatibilidade
                this.versaoCompatibilidade = Convert.ToInt32(retornoComandoRequisicao.dadosRecebidos[18]);
                if (this.versaoCompatibilidade != 1)
                {
                    comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("O equipamento é incompatível com o sistema e por isso a conexão será finalizada. Nº Equipamento/IP destino {0}/{1}", numeroEquipamentoRecebido, ipConexao));
                    Protocolo.Desconectar();
                    return (int)StatusIOPortaTibbo.UnsuportedVersion;
                }

                //Versão do Firmware
                versaoFirmware = "";
                for (int i = 19; i < 22; i++)
                {
                    versaoFirmware += Convert.ToString(retornoComandoRequisicao.dadosRecebidos[i]).PadLeft(2, '0');
                    versaoFirmware += ".";
                }
                versaoFirmware = versaoFirmware.Substring(0, versaoFirmware.Length - 1);

                int vComunicador = Convert.ToInt32(ComandosDefs.VERSAO_FIRMWARE_COM_SEGUNDO.Replace(".", ""));
                int vFirmware = Convert.ToInt32(versaoFirmware.Replace(".", ""));

                //Suporta Segundos

                /*
                 *  Segundos são suportados
                 *  a partir da versão
                    SREP5Li-v0200-FS_v01.03.00_build_2010.05.18 
                 * 
                 */
                this.ComunicacaoSuportaSegundos = false;
                if (vFirmware >= vComunicador)
                {
                    this.funcaoExtra |= ComandosDefs.COMUNICACAO_SUPORTA_SEGUNDO;
                    this.ComunicacaoSuportaSegundos = true;
                }
                else
                {
                    this.ComunicacaoSuportaSegundos = false;
                }
   


                //Leitor biométrico utilizado no equipamento.
                char tipoLeitorEquip = Convert.ToChar(retornoComandoRequisicao.dadosRecebidos[22]);
                switch (tipoLeitorEquip)
                {
                    case 'S':
                        this.TipoLeitorBioEq = LeitorBio.Suprema;
                        break;
                    case 'V':
                        this.TipoLeitorBioEq = LeitorBio.Virdi;
                        break;
                    case 'C':
                        this.TipoLeitorBioEq = LeitorBio.Cama;
                        break;
                    case 'N':
                        this.TipoLeitorBioEq = LeitorBio.Nenhum;
                        break;
                    default:
                        this.TipoLeitorBioEq = LeitorBio.Nenhum;
                        break;
                }
                
               

                //Layout de comunicação MT
                layoutMT = Convert.ToInt32(retornoComandoRequisicao.dadosRecebidos[23]);
                if (1 != layoutMT)
                {
                    comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("O equipamento possui um número de layout da MT diferente do suportado pelo Comunicador. Nº Equipamento/IP destino {0}/{1}", numeroEquipamentoRecebido, ipConexao));
                    Protocolo.Desconectar();
                    return (int)StatusIOPortaTibbo.UnsuportedLayout;
                }

                //Tempo Giro
                byte[] dadoTemp = new byte[1];
                dadoTemp[0] = retornoComandoRequisicao.dadosRecebidos[24];
                tempoMsEsperaRespotaEquipamento = (int)Conversor.BcdToInt(dadoTemp) * 1000;
                tempoMsEsperaRespotaEquipamento += 1000;
                tempoAguardaGiroAux = tempoMsEsperaRespotaEquipamento;

                //Latencia
                dadoTemp[0] = retornoComandoRequisicao.dadosRecebidos[31];
                ComunicadorDefs.Config.SetLatencia((int)Conversor.BcdToInt(dadoTemp) * 1000);

                //Data e Hora Atual
                dadoTemp = new byte[6];
                for (int i = 0; i < 6; i++)
                {
                    dadoTemp[i] = retornoComandoRequisicao.dadosRecebidos[i + 25];
                }
                comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("Comando de saudação do equipamento {0} foi recebido.", NumeroEquipamento));
                comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("Data/hora: {0:x2}/{1:x2}/{2:x2} {3:x2}:{4:x2}:{5:x2} - Ver. Compatibilidade: {6} - Firmware: {7} - Layout MT: {8} - Ver. Assembly: {9} - Ver. Arquivo: {10} ", dadoTemp[0], dadoTemp[1], dadoTemp[2], dadoTemp[3], dadoTemp[4], dadoTemp[5], versaoCompatibilidade, versaoFirmware, layoutMT, GetVersionAssemblyString(), GetVersionFileString()));
            }
            finally
            {
                retornoComandoRequisicao.comandoEsperado = 255;
                retornoComandoRequisicao.dadosRecebidos = null;
                Interlocked.CompareExchange(ref retornoComandoRequisicao.aguardandoRespostaComando, 0, 1);
            }


            //Enviar comando de login
            try
            {
                byte[] dados;

                if (this.ComunicacaoSuportaSegundos)
                {
                    dados = new byte[5];
                    //Incluir função extra de protocolo
                    dados[4] = this.funcaoExtra;
                }
                else
                {
                    dados = new byte[4];
                }
 
                dados[0] = ComandosDefs.CMD_DADOS_LOGIN;
                Conversor.InttoBcd(Convert.ToInt32(senhaComunicacao), 3, dados, 1);
                retorno = EnviarComandoSolicitacao(0, dados, TipoComando.Login, ComandosDefs.CMD_DADOS_LOGIN);

                if (retorno != (int)StatusIOPortaTibbo.Sucess)
                {
                    comunicadorObjetos.LogEventos.AdicionarErro(string.Format("Não foi possível efetuar o login no equipamento {0}.", NumeroEquipamento));
                    return retorno;
                }

                if (retornoComandoRequisicao.dadosRecebidos[1] == (int)StatusSaida.Success)
                {
                    AlterarStatusEquipamento(StatusEquipamento.Conectado);
                    comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("O login no equipamento {0} foi efetuado com sucesso.", NumeroEquipamento));

                    //Aguarda confirmação.
                    tmrEnviaManterConexao.Inicializar();

                    //Cria thread para manter conexão ativa (Keep-Alive)
                    ManterConexaoThread = new Thread(ManterConexaoAtiva);
                    ManterConexaoThread.IsBackground = true;
                    ManterConexaoThread.Name = "ManterConexao" + numeroEquipamento;
                    ManterConexaoThread.Priority = ThreadPriority.Normal;
                    ManterConexaoThread.Start();

                    EspelhoMTThread = new Thread(LerInformacoesEquipamento);
                    EspelhoMTThread.IsBackground = true;
                    EspelhoMTThread.Name = "Espelho MT" + numeroEquipamento;
                    EspelhoMTThread.Priority = ThreadPriority.Normal;
                    EspelhoMTThread.Start();

                    return (int)StatusIOPortaTibbo.Sucess;
                }
                else if (retornoComandoRequisicao.dadosRecebidos[1] == (int)StatusSaida.PasswordIO)
                {
                    comunicadorObjetos.LogEventos.AdicionarErro(string.Format("A senha para login no equipamento {0} esta inválida.", NumeroEquipamento));
                    Protocolo.Desconectar();
                    return (int)StatusIOPortaTibbo.PasswordEquipamento;
                }

                comunicadorObjetos.LogEventos.AdicionarErro(string.Format("Login já efetuado no equipamento {0}.", NumeroEquipamento));
                return (int)StatusIOPortaTibbo.IOConnected;
            }
            finally
            {
                retornoComandoRequisicao.comandoEsperado = 255;
                retornoComandoRequisicao.dadosRecebidos = null;
                Interlocked.CompareExchange(ref retornoComandoRequisicao.aguardandoRespostaComando, 0, 1);
            }
        }

        /// <summary>
        /// Utilizado para desconectar o equipamento.
        /// </summary>
        /// <returns></returns>
        public int Desconectar()
        {
            byte[] dados = new byte[1];
            int retorno;

            //Desconecta ativamente
            if (Interlocked.CompareExchange(ref processandoComando, 1, 0) == 1)
            {
                return (int)StatusIOPortaTibbo.EquipamentoOcupado;
            }

            try
            {
                comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("Iniciando a desconexão do equipamento {0}.", NumeroEquipamento));

                dados[0] = (byte)TipoDesconexao.Desconectar;

                retorno = EnviarComandoSolicitacao(0, dados, TipoComando.Requisicao, (byte)TipoDesconexao.Desconectar);

                if (retorno != (int)StatusIOPortaTibbo.Sucess)
                {
                    comunicadorObjetos.LogEventos.AdicionarErro(string.Format("Ocorreu uma falha ao tentar desconectar o equipamento {0}.", NumeroEquipamento));
                    return retorno;
                }

                protocolo.Desconectar();
                Status = StatusEquipamento.Desconectado;
            }
            finally
            {
                Interlocked.CompareExchange(ref retornoComandoRequisicao.aguardandoRespostaComando, 0, 1);
                retornoComandoRequisicao.comandoEsperado = 255;
                retornoComandoRequisicao.dadosRecebidos = null;

                Interlocked.CompareExchange(ref processandoComando, 0, 1);
            }

            comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("A desconexão com equipamento {0} foi efetuada com sucesso.", NumeroEquipamento));
 
            Status = StatusEquipamento.Desconectado;
            return (int)StatusIOPortaTibbo.Sucess;
        }

        /// <summary>
        /// Utilizado atualizar o equipamento.
        /// </summary>
        /// <param name="caminhoArquivo">Caminho do arquivo de atualização.</param>
        /// <returns></returns>
        public int AtualizarEquipamento(string caminhoArquivo, bool mostraTelaProgresso = true)
        {
            if (Interlocked.CompareExchange(ref processandoComando, 1, 0) == 1)
            {
                return (int)StatusIOPortaTibbo.EquipamentoOcupado;
            }

            try
            {
                if (status != StatusEquipamento.Conectado)
                {
                    comunicadorObjetos.LogEventos.AdicionarAlerta(string.Format("A Atualização não pode ser realizada, o equipamento {0} não esta conectado.", NumeroEquipamento));
                    return (int)StatusIOPortaTibbo.Disconnected;
                }

                // Inicia processo de update
                int retorno;
                AtualizacaoEquipamento atualizar = new AtualizacaoEquipamento(comunicadorObjetos);
                atualizar.OnGravaAtualizacao = GravarAtualizacao;

                comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("Iniciando a atualização do equipamento {0}.", numeroEquipamento));
                retorno = atualizar.IniciarAtualizacaoEquipamento(caminhoArquivo, numeroEquipamento, mostraTelaProgresso);

                return retorno;
            }
            finally
            {
                if (gerenciadorBiometrico != null)
                {
                    gerenciadorBiometrico.Dispose();
                    gerenciadorBiometrico = null;
                }

                Interlocked.CompareExchange(ref processandoComando, 0, 1);
            }
        }

        private int PrepararGerenciadorBiometrico()
        {
            try
            {
                comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("Iniciando gerenciamento biométrico do equipamento {0}.", NumeroEquipamento));

                if (status != StatusEquipamento.Conectado)
                {
                    comunicadorObjetos.LogEventos.AdicionarAlerta(string.Format("O equipamento {0} esta desconectado.", NumeroEquipamento));
                    return (int)StatusIOPortaTibbo.Disconnected;
                }

                // Sem leitor biométrico no equipamento não há gerenciamento
                if (TipoLeitorBioEq == LeitorBio.Nenhum)
                {
                    comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("O equipamento {0} não possui nenhum leitor biométrico funcionando conectado a ele.", NumeroEquipamento));
                    return (int)StatusIOPortaTibbo.LeitorBioNaoLigado;
                }

                // Forçar modo do comunicador no caso do leitor conectado do equipamento sobreescrever the configuração do equipamento.
                comunicadorObjetos.TipoLeitorBio = this.TipoLeitorBioEq;

                //Inicia gerenciador Biométrico
                //e aguarda comunicação do gerenciador.
                if (gerenciadorBiometrico == null)
                {
                    gerenciadorBiometrico = new GerenciadorBiometrico(numeroEquipamento, this.protocolo, this.comunicadorObjetos);
                }

                return (int)StatusIOPortaTibbo.Sucess;
            }
            catch (Exception)
            {
                return (int)StatusIOPortaTibbo.Failure;
            }
        }

        /// <summary>
        /// Utilizado para entrar em modo de gerenciar biometria.
        /// </summary>
        /// <returns></returns>
        public int GerenciadorBiometrico()
        {
            if (Interlocked.CompareExchange(ref processandoComando, 1, 0) == 1)
            {
                return (int)StatusIOPortaTibbo.EquipamentoOcupado;
            }

            try
            {
                int retorno = PrepararGerenciadorBiometrico();
                if (retorno != (int)StatusIOPortaTibbo.Sucess)
                {
                    return retorno;
                }

                //Incia a rotina
                return gerenciadorBiometrico.ExecutarGerenciadorBiometrico(status);
            }
            finally
            {
                if (gerenciadorBiometrico != null)
                {
                    gerenciadorBiometrico.Dispose();
                    gerenciadorBiometrico = null;
                }

                Interlocked.CompareExchange(ref processandoComando, 0, 1);
            }
        }


        /// <summary>
        /// Utilizado para ativar gerenciamento de biometria.
        /// </summary>
        /// <returns></returns>
        public int AtivarGerencimentoBiometrico()
        {
            if (Interlocked.CompareExchange(ref processandoComando, 1, 0) == 1)
            {
                return (int)StatusIOPortaTibbo.EquipamentoOcupado;
            }

            try
            {
                int versaoFirm = int.Parse(this.versaoFirmware.Replace(".",""));
   
                
                if (versaoFirm < 20021)
                {
                    return (int)StatusIOPortaTibbo.UnsuportedVersion;
                }
                
                int retorno;
                try
                {
                    if (gerenciadorBiometrico != null)
                    {
                        gerenciadorBiometrico.Dispose();
                        gerenciadorBiometrico = null;
                    }

                    retorno = PrepararGerenciadorBiometrico();
                    if (retorno != (int)StatusIOPortaTibbo.Sucess)
                    {
                        return retorno;
                    }

                    //Incia a rotina
                    retorno = gerenciadorBiometrico.AtivaModoGerenciamentoBiometrico(status);

                    if (retorno == (int)StatusIOPortaTibbo.Sucess)
                    {
                        retorno = UpdateProtocolo();
                    }

                    return retorno;
                }
                catch
                {
                    return (int)StatusIOPortaTibbo.Failure;
                }
            }
            finally
            {
                retornoComandoRequisicao.comandoEsperado = 255;
                Interlocked.CompareExchange(ref retornoComandoRequisicao.aguardandoRespostaComando, 0, 1);
                Interlocked.CompareExchange(ref processandoComando, 0, 1);
            }
        }

        /// <summary>
        ///  Utilizado para validar se o equipamento esta em modo de gerenciamento biométrico e senão, o colocar no modo gerenciamento de biométrico e retonar true, para que a aplicação final possa executar 1 operação biométrico e desligar.
        /// </summary>
        /// <returns></returns>
        private int AtivarGerencimentoBiometrico1Operacao()
        {
            //validar se já esta em modo gerenciamento de digital
            if (gerenciadorBiometrico != null)
            {
                if (gerenciadorBiometrico.ModoManutencaoBioParaGernciamento() == false)
                {
                    return (int)StatusIOPortaTibbo.NotInBioMode;
                }
            }

            int retorno = AtivarGerencimentoBiometrico();
            return retorno;
        }
        
        /// <summary>
        /// Utilizado para desativar gerenciamento de biometria.
        /// </summary>
        /// <returns></returns>
        public int DesativarGerencimentoBiometrico()
        {
            if (Interlocked.CompareExchange(ref processandoComando, 1, 0) == 1)
            {
                return (int)StatusIOPortaTibbo.EquipamentoOcupado;
            }

            try
            {
                if (gerenciadorBiometrico != null)
                {
                    // Caso exista informações temporiarias de uma transação, cancela.
                    gerenciadorBiometrico.FinalizarTransacao();

                    //Não validar status do equipamento para desativar gerenciamento biometrico
                    //Pois, validação esta sendo realizada para enviar o comando de desativação do modo biometrico.
                    this.UpdateProtocolo();

                    gerenciadorBiometrico.Dispose();
                    gerenciadorBiometrico = null;
                }

                return (int)StatusIOPortaTibbo.Sucess;
            }
            catch
            {
                return (int)StatusIOPortaTibbo.Sucess;
            }
            finally
            {
                retornoComandoRequisicao.comandoEsperado = 255;
                Interlocked.CompareExchange(ref retornoComandoRequisicao.aguardandoRespostaComando, 0, 1);
                Interlocked.CompareExchange(ref processandoComando, 0, 1);
            }
        }

        /// <summary>
        /// Método para listar todos os usuários (com biometria) cadastrados no equipamento
        /// </summary>
        /// <param name="Lista_Cracha_QuantBiometrias">Retorno do método. Array contendo [cracha, quantidade de biometrias]</param>
        /// <returns></returns>
        public int ListarUsuariosBiometria(out KeyValuePair<string, string>[] Lista_Cracha_QuantBiometrias)
        {
            Lista_Cracha_QuantBiometrias = null;
            if (Interlocked.CompareExchange(ref processandoComando, 1, 0) == 1)
            {
                return (int)StatusIOPortaTibbo.EquipamentoOcupado;
            }

            try
            {
                if (gerenciadorBiometrico == null || (gerenciadorBiometrico != null && gerenciadorBiometrico.ModoManutencaoBioParaGernciamento() == false))
                {
                    return (int)StatusIOPortaTibbo.NotInBioMode;
                }

                //enviar resposta informando ACK
                //Qunado for keepalive, responder com "Não implementado"
                this.UpdateProtocolo();

                try
                {
                    return gerenciadorBiometrico.getListDigitais(ref Lista_Cracha_QuantBiometrias);
                }
                catch
                {
                    return (int)StatusIOPortaTibbo.Failure;
                }
            }
            finally
            {
                retornoComandoRequisicao.comandoEsperado = 255;
                Interlocked.CompareExchange(ref retornoComandoRequisicao.aguardandoRespostaComando, 0, 1);
                Interlocked.CompareExchange(ref processandoComando, 0, 1);
            }
        }

        /// <summary>
        /// Ler padrões de digitais do usuário informado
        /// </summary>
        /// <param name="crachaUsuario">Cracha do usuário</param>
        /// <param name="templatesIndividuais">Retorno do Metodo, contendo as digitais de cada template</param>
        /// <returns></returns>
        public int LerTemplatesUsuario(string crachaUsuario, out string[] templatesIndividuais)
        {
            templatesIndividuais = null;

            if (Interlocked.CompareExchange(ref processandoComando, 1, 0) == 1)
            {
                return (int)StatusIOPortaTibbo.EquipamentoOcupado;
            }

            try
            {
                string templatesConcatenados = "";
                int qtd_digitais_template = 0;

                //Verificar se o comunicador esta em modo gerenciamento de digital, caso esteja,executar a rotina, caso contrario, retonar erro informando o mesmo.
                if (gerenciadorBiometrico == null || (gerenciadorBiometrico != null && gerenciadorBiometrico.ModoManutencaoBioParaGernciamento() == false))
                {
                    return (int)StatusIOPortaTibbo.NotInBioMode;
                }

                //enviar resposta informando ACK
                //Qunado for keepalive, responder com "Não implementado"
                this.UpdateProtocolo();

                try
                {
                    return gerenciadorBiometrico.lerDigitaisUsuario(crachaUsuario, ref templatesIndividuais, ref templatesConcatenados, ref qtd_digitais_template);
                }
                catch
                {
                    return (int)StatusIOPortaTibbo.Failure;
                }
            }
            finally
            {
                retornoComandoRequisicao.comandoEsperado = 255;
                Interlocked.CompareExchange(ref retornoComandoRequisicao.aguardandoRespostaComando, 0, 1);
                Interlocked.CompareExchange(ref processandoComando, 0, 1);
            }
        }

        /// <summary>
        /// Ler padrões de digitais do usuário informado
        /// </summary>
        /// <param name="crachaUsuario">Cracha do usuário</param>
        /// <param name="templatesConcatenados">Retorna o template concatenado, Conforme documentação</param>
        /// <returns></returns>
        public int LerTemplatesUsuario(string crachaUsuario, out string templatesConcatenados, out int quantDigitaisTemplate)
        {
            templatesConcatenados = "";
            quantDigitaisTemplate = 0;

            if (Interlocked.CompareExchange(ref processandoComando, 1, 0) == 1)
            {
                return (int)StatusIOPortaTibbo.EquipamentoOcupado;
            }

            try
            {
                //Verificar se o comunicador esta em modo gerenciamento de digital, caso esteja,executar a rotina, caso contrario, retonar erro informando o mesmo.
                if (gerenciadorBiometrico == null || (gerenciadorBiometrico != null && gerenciadorBiometrico.ModoManutencaoBioParaGernciamento() == false))
                {
                    return (int)StatusIOPortaTibbo.NotInBioMode;
                }

                //enviar resposta informando ACK
                //Qunado for keepalive, responder com "Não implementado"
                this.UpdateProtocolo();

                string[] templatesIndividuais = null;
                try
                {
                    return gerenciadorBiometrico.lerDigitaisUsuario(crachaUsuario, ref templatesIndividuais, ref templatesConcatenados, ref quantDigitaisTemplate);
                }
                catch
                {
                    return (int)StatusIOPortaTibbo.Failure;
                }
            }
            finally
            {
                retornoComandoRequisicao.comandoEsperado = 255;
                Interlocked.CompareExchange(ref retornoComandoRequisicao.aguardandoRespostaComando, 0, 1);
                Interlocked.CompareExchange(ref processandoComando, 0, 1);
            }
        }

        /// <summary>
        /// Utilizado para excluir as digitais do usuário espeficicado.
        /// </summary>
        /// <param name="crachaUsuario">Cracha do usuario a ser removido.</param>
        /// <returns></returns>
        public int ExcluirTemplatesUsuario(string crachaUsuario)
        {
            if (Interlocked.CompareExchange(ref processandoComando, 1, 0) == 1)
            {
                return (int)StatusIOPortaTibbo.EquipamentoOcupado;
            }
            try
            {
                //Verificar se o comunicador esta em modo gerenciamento de digital, caso esteja,executar a rotina, caso contrario, retonar erro informando o mesmo.
                if (gerenciadorBiometrico == null || (gerenciadorBiometrico != null && gerenciadorBiometrico.ModoManutencaoBioParaGernciamento() == false))
                {
                    return (int)StatusIOPortaTibbo.NotInBioMode;
                }

                //enviar resposta informando ACK
                //Qunado for keepalive, responder com "Não implementado"
                this.UpdateProtocolo();

                try
                {
                    return gerenciadorBiometrico.ExcluirDigitaisUsuario(crachaUsuario);
                }
                catch
                {
                    return (int)StatusIOPortaTibbo.Failure;
                }
            }
            finally
            {
                retornoComandoRequisicao.comandoEsperado = 255;
                Interlocked.CompareExchange(ref retornoComandoRequisicao.aguardandoRespostaComando, 0, 1);
                Interlocked.CompareExchange(ref processandoComando, 0, 1);
            }
        }

        /// <summary>
        /// Metodo para gravar template de digitais de uma pessoa
        /// </summary>
        /// <param name="crachaUsuario">Cracha do Usuario</param>
        /// <param name="templatesIndividuais">Lista de templates individuais.</param>
        /// <returns></returns>
        public int GravarTemplatesUsuario(string crachaUsuario, ref string[] templatesIndividuais)
        {
            if (Interlocked.CompareExchange(ref processandoComando, 1, 0) == 1)
            {
                return (int)StatusIOPortaTibbo.EquipamentoOcupado;
            }

            try
            {
                //Verificar se o comunicador esta em modo gerenciamento de digital, caso esteja,executar a rotina, caso contrario, retonar erro informando o mesmo.
                if (gerenciadorBiometrico == null || (gerenciadorBiometrico != null && gerenciadorBiometrico.ModoManutencaoBioParaGernciamento() == false))
                {
                    return (int)StatusIOPortaTibbo.NotInBioMode;
                }

                this.UpdateProtocolo();

                if (templatesIndividuais == null)
                {
                    return (int)StatusIOPortaTibbo.Failure;
                }
                try
                {
                    return gerenciadorBiometrico.GravarTemplate(crachaUsuario, templatesIndividuais);

                }
                catch
                {
                    return (int)StatusIOPortaTibbo.FailureGravacaoDigitais;
                }
            }
            finally
            {
                retornoComandoRequisicao.comandoEsperado = 255;
                Interlocked.CompareExchange(ref retornoComandoRequisicao.aguardandoRespostaComando, 0, 1);
                Interlocked.CompareExchange(ref processandoComando, 0, 1);
            }
        }

        /// <summary>
        /// Metodo para gravar template de digitais de uma pessoa
        /// </summary>
        /// <param name="crachaUsuario">Cracha do Usuario</param>
        /// <param name="templatesConcatenadas">Templates concatenadas, formato conforme protocolo</param>
        /// <returns></returns>
        public int GravarTemplatesUsuario(string crachaUsuario, string templatesConcatenadas)
        {
            if (Interlocked.CompareExchange(ref processandoComando, 1, 0) == 1)
            {
                return (int)StatusIOPortaTibbo.EquipamentoOcupado;
            }
            try
            {
                //Verificar se o comunicador esta em modo gerenciamento de digital, caso esteja,executar a rotina, caso contrario, retonar erro informando o mesmo.
                if (gerenciadorBiometrico == null || (gerenciadorBiometrico != null && gerenciadorBiometrico.ModoManutencaoBioParaGernciamento() == false))
                {
                    return (int)StatusIOPortaTibbo.NotInBioMode;
                }

                this.UpdateProtocolo();

                if (templatesConcatenadas == null)
                {
                    return (int)StatusIOPortaTibbo.Failure;
                }
                try
                {
                    string[] templatesIndividuais = new String[1];
                    templatesIndividuais[0] = templatesConcatenadas;
                    return gerenciadorBiometrico.GravarTemplate(crachaUsuario, templatesIndividuais);

                }
                catch
                {
                    return (int)StatusIOPortaTibbo.Failure;
                }
            }
            finally
            {
                retornoComandoRequisicao.comandoEsperado = 255;
                Interlocked.CompareExchange(ref retornoComandoRequisicao.aguardandoRespostaComando, 0, 1);
                Interlocked.CompareExchange(ref processandoComando, 0, 1);
            }
        }

        /// <summary>
        /// Método utilizado para exportar digitais.
        /// </summary>
        /// <returns></returns>
        public int ExportarDigitais(bool mostraTelaProgresso = true)
        {
            if (Interlocked.CompareExchange(ref processandoComando, 1, 0) == 1)
            {
                return (int)StatusIOPortaTibbo.EquipamentoOcupado;
            }

            try
            {
                int retorno = PrepararGerenciadorBiometrico();
                if (retorno != (int)StatusIOPortaTibbo.Sucess)
                {
                    return retorno;
                }

                return gerenciadorBiometrico.ExecutarExportacaoDigitais(status, mostraTelaProgresso);
            }
            finally
            {
                if (gerenciadorBiometrico != null)
                {
                    gerenciadorBiometrico.Dispose();
                    gerenciadorBiometrico = null;
                }

                Interlocked.CompareExchange(ref processandoComando, 0, 1);
            }
        }

        /// <summary>
        /// Método utilizado para ajustar relógio do equipamento.
        /// </summary>
        /// <param name="dia">Dado para ajuste.</param>
        /// <param name="mes">Dado para ajuste.</param>
        /// <param name="ano">Dado para ajuste.</param>
        /// <param name="hora">Dado para ajuste.</param>
        /// <param name="minuto">Dado para ajuste.</param>
        /// <param name="segundo">Dado para ajuste.</param>
        /// <returns></returns>
        public int AjustarDataHora(int dia, int mes, int ano, int hora, int minuto, int segundo)
        {
            if (Interlocked.CompareExchange(ref processandoComando, 1, 0) == 1)
            {
                return (int)StatusIOPortaTibbo.EquipamentoOcupado;
            }

            byte[] dados = new byte[7];
            try
            {
                comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("Iniciando o ajuste de data e hora do equipamento {0}.", NumeroEquipamento));
                dados[0] = (byte)TipoDataHora.AjustarDataHora;
                byte[] bytedado = Conversor.InttoBcd(dia, 1);
                dados[1] = bytedado[0];
                bytedado = Conversor.InttoBcd(mes, 1);
                dados[2] = bytedado[0];
                bytedado = Conversor.InttoBcd(ano, 1);
                dados[3] = bytedado[0];
                bytedado = Conversor.InttoBcd(hora, 1);
                dados[4] = bytedado[0];
                bytedado = Conversor.InttoBcd(minuto, 1);
                dados[5] = bytedado[0];
                bytedado = Conversor.InttoBcd(segundo, 1);
                dados[6] = bytedado[0];

                int retorno = EnviarComandoSolicitacao(0, dados, TipoComando.Requisicao, (byte)TipoDataHora.AjustarDataHora);

                if (retorno != (int)StatusIOPortaTibbo.Sucess)
                {
                    comunicadorObjetos.LogEventos.AdicionarErro(string.Format("Não foi possível atualizar o equipamento {0}.", NumeroEquipamento));
                    return retorno;
                }
                if (retornoComandoRequisicao.dadosRecebidos[retornoComandoRequisicao.dadosRecebidos.Length - 1] != (int)StatusGravacao.Success)
                {
                    comunicadorObjetos.LogEventos.AdicionarErro(string.Format("Ocorreu um erro ao ajustar a data e a hora do equipamento {0}", NumeroEquipamento));
                    return (int)StatusGravacao.JaExiste;
                }

                comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("A data e a hora do equipamento {0} foram ajustadas.", NumeroEquipamento));

                return (int)StatusIOPortaTibbo.Sucess;
            }
            finally
            {
                retornoComandoRequisicao.comandoEsperado = 255;
                Interlocked.CompareExchange(ref retornoComandoRequisicao.aguardandoRespostaComando, 0, 1);
                Interlocked.CompareExchange(ref processandoComando, 0, 1);
            }
        }

        /// <summary>
        /// Método utilizado para obter a data e a hora do equipamento
        /// </summary>
        /// <param name="dia">Retorno - Preenchido caso sucesso na operação.</param>
        /// <param name="mes">Retorno - Preenchido caso sucesso na operação.</param>
        /// <param name="ano">Retorno - Preenchido caso sucesso na operação.</param>
        /// <param name="hora">Retorno - Preenchido caso sucesso na operação.</param>
        /// <param name="minuto">Retorno - Preenchido caso sucesso na operação.</param>
        /// <param name="segundo">Retorno - Preenchido caso sucesso na operação.</param>
        /// <returns>Retorno (int) caso erro na operação.</returns>
        public int ObterDataHora(out int dia, out int mes, out int ano, out int hora, out int minuto, out int segundo)
        {
            dia = 0;
            mes = 0;
            ano = 0;
            hora = 0;
            minuto = 0;
            segundo = 0;

            if (Interlocked.CompareExchange(ref processandoComando, 1, 0) == 1)
            {
                return (int)StatusIOPortaTibbo.EquipamentoOcupado;
            }

            byte[] dados = new byte[1];
            try
            {
                comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("Obtendo a data e hora do equipamento {0}.", NumeroEquipamento));
                dados[0] = (byte)TipoDataHora.ObterDataHora;
                byte[] retorno;

                int resultado = EnviarComandoSolicitacao(0, dados, TipoComando.Requisicao, (byte)TipoDataHora.ObterDataHora);

                if (resultado != (int)StatusIOPortaTibbo.Sucess)
                {
                    return resultado;
                }

                retorno = retornoComandoRequisicao.dadosRecebidos;

                dia = (int)Conversor.BcdToInt(new byte[] { retorno[1] });
                mes = (int)Conversor.BcdToInt(new byte[] { retorno[2] });
                ano = (int)Conversor.BcdToInt(new byte[] { retorno[3] });
                hora = (int)Conversor.BcdToInt(new byte[] { retorno[4] });
                minuto = (int)Conversor.BcdToInt(new byte[] { retorno[5] });
                segundo = (int)Conversor.BcdToInt(new byte[] { retorno[6] });

                comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("Data e hora do equipamento {0} obtida com sucesso.", NumeroEquipamento));

                return (int)StatusIOPortaTibbo.Sucess;
            }
            finally
            {
                retornoComandoRequisicao.comandoEsperado = 255;
                Interlocked.CompareExchange(ref retornoComandoRequisicao.aguardandoRespostaComando, 0, 1);
                Interlocked.CompareExchange(ref processandoComando, 0, 1);
            }
        }


        /// <summary>
        /// Método utilizado para formatar a memória do equipamento, apagando todos os usuários e configurações existentes, ou seja, retornando o equipamento ao estado de fábrica.
        /// </summary>
        /// <returns></returns>
        public int FormatarEquipamento()
        {
            DialogResult dialog = MessageBox.Show("ATENÇÃO! Se esta ação for confirmada, todas as digitais e configurações cadastradas no equipamento serão apagadas. Deseja continuar?", "Comunicador", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2);

            if (dialog != DialogResult.Yes)
            {
               return (int)StatusIOPortaTibbo.UserCancel;
            }
    
            dialog = MessageBox.Show("Esta operação não poderá ser cancelada. Confirma a exclusão de todas as digitais e configurações?", "Comunicador", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
            
            if (dialog != DialogResult.Yes)
            {
                return (int)StatusIOPortaTibbo.UserCancel;
            }

            if (Interlocked.CompareExchange(ref processandoComando, 1, 0) == 1)
            {
                return (int)StatusIOPortaTibbo.EquipamentoOcupado;
            }

            // Fazer comandos ao equipamento
            byte[] dados = new byte[1];
            int retorno;

            int tempoMsEsperaRespotaEquipamentoAux = tempoMsEsperaRespotaEquipamento;

            try
            {
                comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("Formatando equipamento.", NumeroEquipamento));
                dados[0] = (byte)TipoFormat.Formatar;
                
                // Usar tempo de 1 minuto
                tempoMsEsperaRespotaEquipamento = 60000;
                retorno = EnviarComandoSolicitacao(0, dados, TipoComando.Requisicao, (byte)TipoFormat.Formatar);
                if (retorno != (int)StatusIOPortaTibbo.Sucess)
                {
                    return retorno;
                }
                
                return (int)StatusIOPortaTibbo.Sucess;
            }
            finally
            {
                tempoMsEsperaRespotaEquipamento = tempoMsEsperaRespotaEquipamentoAux;
                retornoComandoRequisicao.comandoEsperado = 255;
                Interlocked.CompareExchange(ref retornoComandoRequisicao.aguardandoRespostaComando, 0, 1);
                Interlocked.CompareExchange(ref processandoComando, 0, 1);              
            }
        }

        /// <summary>
        /// Método para responder solicitação de acesso
        /// </summary>
        /// <param name="acaoAcesso">Tipo de acesso a ser liberado (entrada,saída...)</param>
        /// <param name="exigeBiometria">Indica se a resposta a solicitação de acesso exige validação biométrica</param>
        /// <param name="textolinha1">Texto da linha 1 do display do equipamento (Tamanho máximo de 16 caracteres)</param>
        /// <param name="textolinha2">Texto da linha 2 do display do equipamento (Tamanho máximo de 16 caracteres)</param>
        /// <param name="tempoLiberacao">Tempo para o acesso permanecer liberado(segundos)</param>
        /// <returns></returns>
        public int ResponderSolicitacaoAcesso(int acaoAcesso, int exigeBiometria, string textolinha1, string textolinha2, int tempoLiberacao)
        {
            byte[] pacote = new byte[36];
            int retorno = (int)StatusIOPortaTibbo.EquipamentoOcupado;
            int numeroTentativas = 0;

            if (status != StatusEquipamento.Conectado)
            {
                comunicadorObjetos.LogEventos.AdicionarAlerta(string.Format("A respota a solicitação de acesso não pode ser enviada, o equipamento {0} não esta conectado.", NumeroEquipamento));
                return (int)StatusIOPortaTibbo.Disconnected;
            }

            //validar parametros de entrada
            if (acaoAcesso < 0 || acaoAcesso > 3)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(string.Format("A ação referente a respota de solicitação de acesso esta inválida. Equipamento: {0} , Ação: {1}.", NumeroEquipamento, acaoAcesso));
                return (int)StatusIOPortaTibbo.Failure;
            }

            if (exigeBiometria < 0 || exigeBiometria > 1)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(string.Format("A opção para a exigência de biometria esta inválida. Equipamento: {0} , Exigência Biometria: {1}.", NumeroEquipamento, exigeBiometria));
                return (int)StatusIOPortaTibbo.Failure;
            }

            //Validar conteúdo e tamanho dos textos.
            if (false == string.IsNullOrEmpty(textolinha1) && textolinha1.Length > 16)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(string.Format("O tamanho do texto para a primeira linha deve possuir no máximo 16 caracteres. Equipamento: {0} , Texto: {1}.", NumeroEquipamento, textolinha1));
                return (int)StatusIOPortaTibbo.Failure;
            }
            
            if (false == string.IsNullOrEmpty(textolinha2) && textolinha2.Length > 16)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(string.Format("O tamanho do texto para a segunda linha deve possuir no máximo 16 caracteres. Equipamento: {0} , Texto: {1}.", NumeroEquipamento, textolinha2));
                return (int)StatusIOPortaTibbo.Failure;
            }


            if (tempoLiberacao < 5 || tempoLiberacao > 99)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(string.Format("O tempo para a liberação de acesso deverá estar entre o inervalo 5..99. Equipamento: {0} , Tempo de liberação: {1}.", NumeroEquipamento, tempoLiberacao));
                return (int)StatusIOPortaTibbo.Failure;
            }

            try
            {
                pacote[0] = (byte)TipoAcesso.RespostaSolitacao;

                switch (acaoAcesso)
                {
                    case 0:
                        pacote[1] = (byte)TipoRespostaSolicitacao.NaoLiberarAcesso;
                        break;
                    case 1:
                        pacote[1] = (byte)TipoRespostaSolicitacao.LiberaCatracaEntrada;
                        break;
                    case 2:
                        pacote[1] = (byte)TipoRespostaSolicitacao.LiberaCatracaSaida;
                        break;
                    case 3:
                        pacote[1] = (byte)TipoRespostaSolicitacao.ExibirMensagemLCD;
                        break;
                }

                switch (exigeBiometria)
                {
                    case 0:
                        pacote[2] = (byte)TipoBiometria.NaoExigeBiometria;
                        break;
                    case 1:
                        pacote[2] = (byte)TipoBiometria.ExigeBiometria;
                        break;
                }

                ASCIIEncoding asciiEncoding = new ASCIIEncoding();
                String text = "";

                textolinha1 = (textolinha1 ?? "").PadRight(16);
                textolinha2 = (textolinha2 ?? "").PadRight(16);

                for (int i = 0; i < textolinha1.Length; i++)
                {
                    text += Util.GetLowASCIIValidChar(textolinha1[i]);
                }

                asciiEncoding.GetBytes(text,0,16, pacote, 3);

                text = "";
                for (int i = 0; i < textolinha1.Length; i++)
                {
                    text += Util.GetLowASCIIValidChar(textolinha2[i]);
                }
                asciiEncoding.GetBytes(text,0,16,pacote, 19);

                
                // No acesso padrão o comunicador espera 1.5 segundos, mas se o tempo liberado for nulo não espera
                if(tempoLiberacao < 1)
                    tempoLiberacao = 5;

                this.tempoAguardaGiroAux = this.tempoMsEsperaRespotaEquipamento;
                tempoMsEsperaRespotaEquipamento = ((tempoLiberacao + 1) * 1000);

                if (exigeBiometria == (int)TipoBiometria.ExigeBiometria)
                {
                    tempoMsEsperaRespotaEquipamento += 9000;
                }

                // tempo liberado
                byte[] bytedado = Conversor.InttoBcd(tempoLiberacao, 1);
                pacote[35] = bytedado[0];

     
                do
                {
                    if (ComunicadorDefs.Config.DebugAtivo)
                    {
                        comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("Resposta da solicitação de acesso. Equipamento: {0} , Dados liberação: {1}.", Indice + ": " + NumeroEquipamento, Conversor.ByteArrayToHexStr(pacote)));
                    }

                    retorno = EnviarComandoEquipamento(0, pacote, TipoComando.Acesso, 255);
                    if (retorno == (int)StatusIOPortaTibbo.EquipamentoOcupado)
                    {
                        Thread.Sleep(ComunicadorDefs.Config.TempoReenvioComando);
                    }

                    numeroTentativas++;
                } while (retorno == (int)StatusIOPortaTibbo.EquipamentoOcupado && timeoutResposta == false && numeroTentativas <= 15);

                //Algum falha de operação no envio
                if (retorno == (int)StatusIOPortaTibbo.EquipamentoOcupado)
                {
                    comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("O Equipamento {0} esta ocupado e por isso comando não pode ser enviado.", NumeroEquipamento));
                }

                return retorno;
            }
            finally
            {
                //Resposta enviada com sucesso
                if (pacote[1] == (int)TipoRespostaSolicitacao.NaoLiberarAcesso
                    || (retorno != (int)StatusIOPortaTibbo.EquipamentoOcupado && retorno != (int)StatusIOPortaTibbo.Sucess))
                {
                    statusProtocolo = StatusProtocolo.Desocupado;
                    tempoMsEsperaRespotaEquipamento = tempoAguardaGiroAux;                    
                }
            }
        }


         /// <summary>
        /// Método utilizado para coletar todos os registros do equipamento
        /// </summary>
        /// <param name="localArmazenamentoArquivo">Local de armazenamento dos arquivos</param>
        /// <param name="nomeArquivo">Nome do arquivo de saída (.txt)</param>
        /// <returns>Retorno int (zero) caso operação seja um sucesso, caso contrário retorna um código de erro</returns>
        public int ColetarRegistros(string localArmazenamentoArquivo, string nomeArquivo, bool exibeFormulario = true)
        {
            if (Interlocked.CompareExchange(ref processandoComando, 1, 0) == 1)
            {
                return (int)StatusIOPortaTibbo.EquipamentoOcupado;
            }

            try
            {
                if (status != StatusEquipamento.Conectado)
                {
                    comunicadorObjetos.LogEventos.AdicionarAlerta(string.Format("A informação de coleta não pode ser lida, o equipamento {0} não esta conectado.", NumeroEquipamento));
                    return (int)StatusIOPortaTibbo.Disconnected;
                }

                comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("Iniciando a coleta de registro do equipamento {0}.", NumeroEquipamento));

                long quantidadeLida;
                FiltroColeta filtro = new FiltroColeta();
                filtro.Habilitado = false;

                Coleta coleta = new Coleta(localArmazenamentoArquivo, nomeArquivo, numeroEquipamento, filtro, TipoColeta.Parcial, EnviarComandoColeta, comunicadorObjetos.LogEventos, this.comunicacaoSuportaSegundos, this.habilitaSegundos);

                return coleta.Executar(exibeFormulario, out quantidadeLida);
            }
            finally
            {
                Interlocked.CompareExchange(ref processandoComando, 0, 1);
            }
        }

        /// <summary>
        /// Método utilizado para recuperar todos os dados do equipamento
        /// </summary>
        /// <param name="localArmazenamentoArquivo">Local de armazenamento dos arquivos</param>
        /// <param name="nomeArquivo">Nome do arquivo de saída (.txt)</param>
        /// <param name="anoInicial">Ano de inicio do filtro</param>
        /// <param name="mesInicial">Mes de inicio do filtro</param>
        /// <param name="diaInicial">Dia de inicio do filtro</param>
        /// <param name="anoFinal">Ano de fim do filtro</param>
        /// <param name="mesFinal">Mes de fim do filtro</param>
        /// <param name="diaFinal">Dia de fim do filtro</param>
        /// <returns>Retorno int (zero) caso operação seja um sucesso, caso contrário retorna um código de erro</returns>
        public int RecuperarRegistros(string localArmazenamentoArquivo, string nomeArquivo, int anoInicial, int mesInicial, int diaInicial, int anoFinal, int mesFinal, int diaFinal, bool exibeFormulario = true)
        {
            if (Interlocked.CompareExchange(ref processandoComando, 1, 0) == 1)
            {
                return (int)StatusIOPortaTibbo.EquipamentoOcupado;
            }

            try
            {
                if (status != StatusEquipamento.Conectado)
                {
                    comunicadorObjetos.LogEventos.AdicionarAlerta(string.Format("A recuperação de registro não pode ser realizada, o equipamento {0} não esta conectado.", NumeroEquipamento));
                    return (int)StatusIOPortaTibbo.Disconnected;
                }

                long quantidadeRecuperada;
                FiltroColeta filtro = new FiltroColeta();
                filtro.Habilitado = true;

                string descricaoLog = string.Format("Inicio da recuperação dos registros no período de {0:D2}/{1:D2}/{2} à {3:D2}/{4:D2}/{5}", diaInicial, mesInicial, anoInicial, diaFinal, mesFinal, anoFinal);
                comunicadorObjetos.LogEventos.AdicionarInformacao(descricaoLog);

                try
                {
                    filtro.Inicio = new DateTime(anoInicial, mesInicial, diaInicial, 0, 0, 0);
                }
                catch (Exception ex)
                {
                    comunicadorObjetos.LogEventos.AdicionarExcecao("O período inicial informado para a recuperação da coleta possui valores inválidos.", ex);
                    return (int)StatusSaida.InvalidData;
                }

                try
                {
                    filtro.Fim = new DateTime(anoFinal, mesFinal, diaFinal, 23, 59, 59);
                }
                catch (Exception ex)
                {
                    comunicadorObjetos.LogEventos.AdicionarExcecao("O período final informado para a recuperação da coleta possui valores inválidos.", ex);
                    return (int)StatusSaida.InvalidPointerEndDate;
                }

                Coleta coleta = new Coleta(localArmazenamentoArquivo, nomeArquivo, numeroEquipamento, filtro, TipoColeta.Total, EnviarComandoColeta, comunicadorObjetos.LogEventos, this.ComunicacaoSuportaSegundos,this.habilitaSegundos);

                int result = coleta.Executar(exibeFormulario, out quantidadeRecuperada);
                if (result == (int)StatusSaida.Success)
                {
                    switch (quantidadeRecuperada)
                    {
                        case 0:
                            descricaoLog = "Fim da recuperação de registros. Nenhum registro referente ao período informado foi encontrado.";
                            break;
                        case 1:
                            descricaoLog = "Fim da recuperação de registros. 1 registro foi recuperado.";
                            break;
                        default:
                            descricaoLog = string.Format("Fim da recuperação de registros. {0} registros foram recuperados.", quantidadeRecuperada);
                            break;
                    }

                    comunicadorObjetos.LogEventos.AdicionarInformacao(descricaoLog);
                }

                return result;
            }
            finally
            {
                Interlocked.CompareExchange(ref processandoComando, 0, 1);
            }
        }

        /// <summary>
        /// Método utilizado para gerar o espelho do MT
        /// </summary>
        /// <param name="localArmazenamentoArquivo">Local de armazenamento dos arquivos</param>
        /// <returns>Retorno int (zero) caso operação seja um sucesso, caso contrário retorna um código de erro</returns>
        public int GerarEspelhoMT(string localArmazenamentoArquivo, bool exibeFormulario)
        {
            if (status != StatusEquipamento.Conectado)
            {
                comunicadorObjetos.LogEventos.AdicionarAlerta(string.Format("A geração do espelho não pode ser realizada, o equipamento {0} não esta conectado.", NumeroEquipamento));
                return (int)StatusIOPortaTibbo.Disconnected;
            }

            if (Interlocked.CompareExchange(ref processandoComando, 1, 0) == 1)
            {
                return (int)StatusIOPortaTibbo.EquipamentoOcupado;
            }

            try
            {
                EspelhoMT espelho = new EspelhoMT(localArmazenamentoArquivo, numeroEquipamento, LerPagina, comunicadorObjetos.LogEventos);
                return espelho.Executar(exibeFormulario);
            }
            finally
            {
                Interlocked.CompareExchange(ref processandoComando, 0, 1);
            }
        }
    
        /// <summary>
        /// Método para liberar o acesso sem consultar a rotina de solicitação de acesso
        /// </summary>
        /// <param name="acaoAcesso">Tipo de acesso a ser liberado (entrada,saída...)</param>
        /// <param name="textolinha1">Texto da linha 1 do display do equipamento (Tamanho máximo de 16 caracteres)</param>
        /// <param name="textolinha2">Texto da linha 2 do display do equipamento (Tamanho máximo de 16 caracteres)</param>
        /// <param name="tempoLiberacao">Tempo para o acesso permanecer liberado(segundos)</param>
        /// <returns></returns>
        public int LiberarAcesso(int acaoAcesso, string textolinha1, string textolinha2, int tempoLiberacao)
        {
            byte[] dados = new byte[35];
            int retorno = (int)StatusIOPortaTibbo.EquipamentoOcupado;
            int tentativas = 0;

            if (status != StatusEquipamento.Conectado)
            {
                comunicadorObjetos.LogEventos.AdicionarAlerta(string.Format("A respota a solicitação de acesso não pode ser enviada, o equipamento {0} não esta conectado.", NumeroEquipamento));
                return (int)StatusIOPortaTibbo.Disconnected;
            }

            //validar parametros de entrada
            if (acaoAcesso < 0 || acaoAcesso > 3)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(string.Format("A ação referente a respota de solicitação de acesso esta inválida. Equipamento: {0} , Ação: {1}.", NumeroEquipamento, acaoAcesso));
                return (int)StatusIOPortaTibbo.Failure;
            }

            //Validar conteúdo e tamanho dos textos.
            if (false == string.IsNullOrEmpty(textolinha1) && textolinha1.Length > 16)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(string.Format("O tamanho do texto para a primeira linha deve possuir no máximo 16 caracteres. Equipamento: {0} , Texto: {1}.", NumeroEquipamento, textolinha1));
                return (int)StatusIOPortaTibbo.Failure;
            }

            if (false == string.IsNullOrEmpty(textolinha2) && textolinha2.Length > 16)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(string.Format("O tamanho do texto para a segunda linha deve possuir no máximo 16 caracteres. Equipamento: {0} , Texto: {1}.", NumeroEquipamento, textolinha2));
                return (int)StatusIOPortaTibbo.Failure;
            }

            if (tempoLiberacao < 5 || tempoLiberacao > 99)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(string.Format("O tempo para a liberação de acesso deverá estar entre o inervalo 5..99. Equipamento: {0} , Tempo de liberação: {1}.", NumeroEquipamento, tempoLiberacao));
                return (int)StatusIOPortaTibbo.Failure;
            }

            try
            {
                dados[0] = (byte)TipoAcesso.LiberarAcesso;

                switch (acaoAcesso)
                {
                    case 0:
                        dados[1] = (byte)TipoRespostaSolicitacao.NaoLiberarAcesso;
                        break;
                    case 1:
                        dados[1] = (byte)TipoRespostaSolicitacao.LiberaCatracaEntrada;
                        break;
                    case 2:
                        dados[1] = (byte)TipoRespostaSolicitacao.LiberaCatracaSaida;
                        break;
                    case 3:
                        dados[1] = (byte)TipoRespostaSolicitacao.ExibirMensagemLCD;
                        break;
                }

                ASCIIEncoding asciiEncoding = new ASCIIEncoding();
                String text = "";

                textolinha1 = (textolinha1 ?? "").PadRight(16);
                textolinha2 = (textolinha2 ?? "").PadRight(16);
                
                for (int i = 0; i < textolinha1.Length; i++)
                {
                    text += Util.GetLowASCIIValidChar(textolinha1[i]);
                }

                asciiEncoding.GetBytes(text, 0, 16, dados, 2);

                text = "";
                for (int i = 0; i < textolinha1.Length; i++)
                {
                    text += Util.GetLowASCIIValidChar(textolinha2[i]);
                }
                asciiEncoding.GetBytes(text, 0, 16, dados, 18);

                // No acesso padrão o comunicador espera 1.5 segundos, mas se o tempo liberado for nulo não espera
                if (tempoLiberacao < 1)
                    tempoLiberacao = 5;

                // tempo liberado
                byte[] bytedado = Conversor.InttoBcd(tempoLiberacao, 1);
                dados[34] = bytedado[0];

                do
                {
                    retorno = EnviarComandoEquipamento(0, dados, TipoComando.Acesso, 255);
                    if (retorno == (int)StatusIOPortaTibbo.EquipamentoOcupado)
                    {
                        Thread.Sleep(ComunicadorDefs.Config.TempoReenvioComando);
                    }

                    tentativas++;
                } while (retorno == (int)StatusIOPortaTibbo.EquipamentoOcupado && timeoutResposta == false && tentativas <= 15);

                if (retorno == (int)StatusIOPortaTibbo.EquipamentoOcupado)
                {
                    comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("O Equipamento {0} esta ocupado e por isso comando não pode ser enviado.", NumeroEquipamento));
                }

                if (retorno == (int)StatusIOPortaTibbo.Sucess)
                {
                    statusProtocolo = StatusProtocolo.Processando;
                }

                return retorno;
            }
            finally
            {
                //Resposta enviada com sucesso
                if (dados[1] == (int)TipoRespostaSolicitacao.NaoLiberarAcesso
                    || (retorno != (int)StatusIOPortaTibbo.EquipamentoOcupado && retorno != (int)StatusIOPortaTibbo.Sucess))
                {
                    statusProtocolo = StatusProtocolo.Desocupado;
                    tempoMsEsperaRespotaEquipamento = tempoAguardaGiroAux;
                }
            }
        }
    }
}
