/*
 * Drives a fingerprint module over a ProtocoloPacotes link as a StrategyBiometria. Each command is
 * built in protocoloBio.Pacote, packed by ProtocoloSuprema and sent on channel 1; the link
 * confirms it through TratarRetorno, and TratarPacoteRecebido hands the reply to the polling
 * sender through the retornoComandoSuprema slot. Desempacotar decodes every reply into that same
 * Pacote, so callers read the reply's Flag, Parametro and Tamanho right after
 * EnviarComandoBiometria returns. Parameter access, user listing, template transfer, backup files
 * and restores all use this one request path, and the list, backup and restore loops retry through
 * the module's response delay. ConfiguraClasse must run before any command, and Finalizar detaches
 * the link handlers.
 */
using System;
using System.IO;
using System.Threading;

using Brarerix.Util;
using Brarerix.Net;
using Brarerix.Net.Protocolo;
using Brarerix.LogEventos;

namespace Brarerix.Comunicador {
    class BiometriaSupremaStrategy : StrategyBiometria {
        #region Variáveis privadas
           
        /// <summary>
        /// Carries every frame. ConfiguraClasse sets it and Finalizar nulls it; once it is null,
        /// EnviaPacoteEquipamento logs and returns ERRO_ENVIAR_COMANDO instead of sending.
        /// </summary>
        private ProtocoloPacotes      protocoloPac;    
        /// <summary>
        /// Builds outgoing frames and decodes replies into its Pacote. Pacote holds the request
        /// until Empacotar and the latest decoded reply afterwards, and every helper below reads
        /// its results from there.
        /// </summary>
        private ProtocoloSuprema      protocoloBio;

        /// <summary>
        /// Serializes TratarPacoteRecebido so that incoming reply frames are placed into
        /// retornoComandoSuprema one at a time.
        /// </summary>
        private Mutex mtx = new Mutex();

        /// <summary>
        /// Inicializar restarts this timer at the start of each wait loop in EnviaPacoteEquipamento
        /// and EsperarResposta.
        /// </summary>
        private TimeCount tmrLocal;

        private UsuarioBiometriaDelegate onUsuarioBiometria = null;                        // Evento disparado quando um usuário biométrico é encontrado

        private string   numeroEquipamento;           // Nº do equipamento de controle iDClass       
        /// <summary>
        /// Set while EnviaPacoteEquipamento runs; a call that finds it set returns
        /// ERRO_USUARIO_OCUPADO without sending anything.
        /// </summary>
        private bool     enviandoPacote;              // Flag para controlar o envio de pacotes para o equipamento   

        /// <summary>
        /// Wait limit in milliseconds for the confirmation and reply loops, replaced by
        /// ConfiguraClasse. TratarPacoteRecebido also uses it as the number of one-millisecond
        /// sleeps it will wait for a receiver.
        /// </summary>
        private int      ESPERA_RESPOSTA = 5000;
 
        /// <summary>
        /// Result of the most recent wait loop; EnviaPacoteEquipamento and EsperarResposta both
        /// overwrite it.
        /// </summary>
        private bool TimeOut;
        private Log logEventos;                       // Classe para gerar log de eventos na execução da aplicação        

        /// <summary>
        /// Link-level confirmation slot. respostaConfirmacaoEnviaPacote stays 0 until TratarRetorno
        /// sets it to 1 along with pacoteRetornos, and EnviaPacoteEquipamento puts it back to 0
        /// when it finishes.
        /// </summary>
        private RetornoRecebimentoPacote retornoRecebimentoPacote;
        /// <summary>
        /// Per-step progress callback used by SetProgress; an increment of -1 carries text only.
        /// </summary>
        private ProgressoBiometriaDelegate onProgressoBiometria;
        /// <summary>
        /// Callback that ConfigurarProgresso uses to set the total step count and caption before an
        /// operation reports its steps.
        /// </summary>
        private ProgressoBiometriaDelegate onConfiguraProgresso;
        #endregion

        #region Eventos Protocoladores

        /// <summary>
        /// Reply slot shared with TratarPacoteRecebido. aguardandoRespostaComando is 1 while a
        /// reply is wanted and drops to 0 when one is stored or the wait times out. comandoEsperado
        /// is the command byte the reply must carry, and dadosRecebidos receives the raw reply
        /// frame.
        /// </summary>
        private RetornoComandoRequisicao retornoComandoSuprema;

        #endregion

        #region Métodos
        /// <summary>
        /// Detaches both link handlers and drops the link, so later sends fail with
        /// ERRO_ENVIAR_COMANDO. It dereferences protocoloPac, so ConfiguraClasse must have run
        /// first.
        /// </summary>
        public void Finalizar() {
            protocoloPac.OnRecebeRetorno -= new PacoteRetornoRecebidoDelegate(this.TratarRetorno);
            protocoloPac.OnRecebePacote -= new PacoteRecebidoDelegate(this.TratarPacoteRecebido);
            protocoloPac = null;

        }

        /// <summary>
        /// Envia um pacote definido em QueryString para o equipamento 
        /// </summary>
        /// <param name="pacote">Pacote definido em QueryString para envio</param>
        /// <param name="aguardaACK">Parâmetro para indicar se a função aguarda recebimento da confirmação do envio do pacote pelo equipamento (ACK)</param>
        /// <returns>0 - Sucesso, 
        ///          2 - Erro ao enviar o comando,
        ///          3 - Timeout ao receber retorno de envio, 
        ///         33 - Conteúdo do comando inválido, 
        ///         34 - Equipamento ocupado, 
        ///         35 - Equipamento não logado
        /// </returns>
        private int EnviaPacoteEquipamento(byte[] pacote, bool aguardaACK) {
            // This return comes before the try, so the finally block does not clear the busy flag
            // or the confirmation field, which the send already in progress still owns.
            if (enviandoPacote)
                return Constantes.ERRO_USUARIO_OCUPADO;
            enviandoPacote = true;
            try {
                if (protocoloPac != null) {
                    // Enviar pacote para equipamento
                    try {
                        if (pacote != null) {
                            // The reply slot is armed before the frame goes out, so a reply that
                            // arrives quickly finds a waiter. The exchange only moves the flag
                            // from 0 to 1 and leaves an already armed slot unchanged.
                            Interlocked.CompareExchange(ref retornoComandoSuprema.aguardandoRespostaComando, 1, 0);
                            // Byte 1 of the packed frame is taken as the command code, the same
                            // position TratarPacoteRecebido checks for rspSYNC.
                            // EnviarComandoBiometria and EsperaRespostaExtendida compare decoded
                            // replies against this value.
                            retornoComandoSuprema.comandoEsperado = pacote[1];
                            // Clearing the previous reply keeps a stale frame from being decoded
                            // as the answer to this command.
                            retornoComandoSuprema.dadosRecebidos = null;
                        }
                        // Channel 1 matches the protocolo == 1 test in TratarPacoteRecebido, which
                        // ignores packets on any other channel.
                        protocoloPac.EnviarPacote(1, pacote);
                    } catch (Exception ex) {
                        logEventos.AdicionarExcecao(String.Format("Não foi possível enviar a requisição para o equipamento {0}.", numeroEquipamento), ex);
                        return Constantes.ERRO_ENVIAR_COMANDO;
                    }
                    // Without an ACK wait the call reports success as soon as EnviarPacote
                    // returns; the finally block still resets the confirmation field.
                    if (!aguardaACK)
                        return Constantes.ERRO_SUCESSO;

                    tmrLocal.Inicializar();
                    TimeOut = false;

                    // Polls until TratarRetorno sets the confirmation field to 1 or
                    // ESPERA_RESPOSTA milliseconds have passed on tmrLocal.
                    while (retornoRecebimentoPacote.respostaConfirmacaoEnviaPacote == 0 && !TimeOut) {
                        TimeOut = tmrLocal.VerificarTimeOut(ESPERA_RESPOSTA);
                    }

                    if (TimeOut) {
                        logEventos.AdicionarErro(String.Format("Timeout no envio do comando Suprema {0} ao equipamento {1}.", (pacote != null ? pacote[1] : 0), numeroEquipamento));
                        return Constantes.ERRO_RESPOSTA_TIMEOUT;
                    } else {
                        // Maps the link result: SUCCESS gives ERRO_SUCESSO, NO_USER gives
                        // ERRO_USUARIO_OCUPADO, NO_LOGUED gives ERRO_USUARIO_NAO_LOGADO, and any
                        // other value falls through to ERRO_DADOS_INVALIDOS.
                        if (retornoRecebimentoPacote.pacoteRetornos == Brarerix.Net.PacoteRetornos.SUCESSO)      // Conteúdo correto
                            return Constantes.ERRO_SUCESSO;

                        else if (retornoRecebimentoPacote.pacoteRetornos == Brarerix.Net.PacoteRetornos.NO_USER)  // Usuário ocupado
                        {
                            logEventos.AdicionarErro(String.Format("O comando Suprema {0} enviado foi recebido, porém o equipamento {1} está ocupado.", (pacote[1]), numeroEquipamento));
                            return Constantes.ERRO_USUARIO_OCUPADO;
                        } else if (retornoRecebimentoPacote.pacoteRetornos == Brarerix.Net.PacoteRetornos.NO_LOGUED) {
                            logEventos.AdicionarErro(String.Format("O comando Suprema {0} enviado foi recebido, porém não foi efetuado o login no equipamento {1}.", (pacote[1]), numeroEquipamento));
                            return Constantes.ERRO_USUARIO_NAO_LOGADO;
                        }
                        // Conteúdo Inválido
                        logEventos.AdicionarErro(String.Format("O conteúdo do comando Suprema {0} enviado para equipamento {1} esta inválido.", (pacote[1]), numeroEquipamento));
                        return Constantes.ERRO_DADOS_INVALIDOS;
                    }
                } else {
                    logEventos.AdicionarErro(String.Format("Classe BiometriaSuprema - Protocolo de Pacotes é NULL. Não é possível tratar a comunicação com o equipamento {0}.", numeroEquipamento));
                    return Constantes.ERRO_ENVIAR_COMANDO;
                }
            } finally {
                // Runs on every path past the busy check. The next send therefore starts waiting
                // from 0, and the busy flag is released even after an exception.
                retornoRecebimentoPacote.respostaConfirmacaoEnviaPacote = 0;
                enviandoPacote = false;
            }
        }

        /// <summary>
        /// Waits for TratarPacoteRecebido to store a reply and drop aguardandoRespostaComando to 0;
        /// if the slot was never armed, the loop exits at once with success. Returns
        /// ERRO_RESPOSTA_TIMEOUT after milisegundos, or ERRO_ENVIAR_COMANDO if the wait throws.
        /// </summary>
        private int EsperarResposta(int milisegundos) {
            try {
                tmrLocal.Inicializar();
                TimeOut = false;

                while (retornoComandoSuprema.aguardandoRespostaComando == 1 && !TimeOut) {
                    TimeOut = tmrLocal.VerificarTimeOut(milisegundos);
                }
                if (TimeOut) {
                    // Disarming on timeout makes TratarPacoteRecebido discard a reply that arrives
                    // late, instead of storing it for a later command.
                    Interlocked.CompareExchange(ref retornoComandoSuprema.aguardandoRespostaComando, 0, 1);
                    logEventos.AdicionarErro(String.Format("Timeout no recebimento da resposta do comando {0:x2} no equipamento {1}.", retornoComandoSuprema.comandoEsperado, numeroEquipamento));
                    return Constantes.ERRO_RESPOSTA_TIMEOUT;
                }
                return Constantes.ERRO_SUCESSO;
            } catch (Exception ex) {
                logEventos.AdicionarExcecao("ERRO", ex);
                return Constantes.ERRO_ENVIAR_COMANDO;
            }
        }

        /// <summary>
        /// Sends one request and, when aguardaResposta is set, waits for its reply and decodes it
        /// into protocoloBio.Pacote. The fields are copied into the frame as given, so callers
        /// decide their meaning: the parameter code goes in Flag for parameter commands, the user
        /// ID in Parametro and sizes in Tamanho. Returns the first non-success code from sending,
        /// waiting or decoding, or ERRO_ENVIAR_COMANDO when the reply's command differs from the
        /// one sent.
        /// </summary>
        private int EnviarComandoBiometria(byte comando, int parametro, int tamanho, byte flag, byte[] dadosExt, bool aguardaResposta) {
            int res;
            int tentativas = 0;
            // Pacote still holds the previous reply, so it is cleared before the request fields
            // are filled.
            protocoloBio.Pacote.Limpar();

            protocoloBio.Pacote.Comando = comando;
            protocoloBio.Pacote.Parametro = parametro;
            protocoloBio.Pacote.Tamanho = tamanho;
            protocoloBio.Pacote.Flag = flag;
            protocoloBio.Pacote.Dados = dadosExt;

            // The frame is packed once, and each pass of the loop below resends these same bytes.
            byte[] pacote = protocoloBio.Empacotar();
            do {
                logEventos.AdicionarInformacao(String.Format("==> Enviando o comando 0x{0:x2}.", comando));
                res = EnviaPacoteEquipamento(pacote, true);
                logEventos.AdicionarInformacao(String.Format("<== O Comando 0x{0:x2} retornou 0x{1:x2} .", comando, res));
                if (res != Constantes.ERRO_SUCESSO)
                    return res;

                if (aguardaResposta) {
                    res = EsperarResposta(ESPERA_RESPOSTA);
                    if (res != Constantes.ERRO_SUCESSO)
                        return res;

                    // Decoding overwrites Pacote with the reply, and callers read Flag, Parametro
                    // and Tamanho from it after this method returns.
                    res = protocoloBio.Desempacotar(retornoComandoSuprema.dadosRecebidos, false);
                    if (res != Constantes.ERRO_SUCESSO)
                        return res;

                    if (retornoComandoSuprema.comandoEsperado != protocoloBio.Pacote.Comando) {
                        logEventos.AdicionarErro(String.Format("Comando recebido diferente do comando esperado. Recebido {0}, esperado {1}.", protocoloBio.Pacote.Comando, retornoComandoSuprema.comandoEsperado));
                        return Constantes.ERRO_ENVIAR_COMANDO;
                    }
                }
            } while ((protocoloBio.Pacote.Flag == (int)RetornoComandosSuprema.flgCMD_CONTINUE) && (tentativas++ <= 0xf)); 

            return Constantes.ERRO_SUCESSO;

        }

        /// <summary>
        /// Writes valor into module parameter parametro, with the code in Flag and the value in
        /// Tamanho. Success needs a clean transfer and a reply carrying flgCMD_SUCCESS whose
        /// Parametro equals the code written; otherwise the reply flag is logged and
        /// ERRO_ENVIAR_COMANDO is returned.
        /// </summary>
        private int EscreverParametro(byte parametro, int valor) {
            int res = EnviarComandoBiometria((byte)ComandosSuprema.cmdSET_PARAM, 0, valor, parametro, null, true);
            if (res != Constantes.ERRO_SUCESSO)
                return res;

            if ((protocoloBio.Pacote.Flag == (int)RetornoComandosSuprema.flgCMD_SUCCESS) && (protocoloBio.Pacote.Parametro == parametro))
                return Constantes.ERRO_SUCESSO;

            logEventos.AdicionarErro(String.Format("Erro ao tentar escrever no parâmetro 0x{0:x2} do leitor biométrico o valor 0x{1:x2}. Cod. Erro: 0x{2:x2}", parametro, valor, protocoloBio.Pacote.Flag));
            return Constantes.ERRO_ENVIAR_COMANDO;
        }

        //Retorna o valor no campo tamanho do pacote
        private int LerParametro(byte parametro, out int valor) {
            // valor is 0 on every failure path, so a caller that ignores the return code reads 0.
            valor = 0;
            // As in EscreverParametro, the parameter code goes in Flag; the value comes back in
            // the reply's Tamanho field.
            int res = EnviarComandoBiometria((byte)ComandosSuprema.cmdGET_PARAM, 0, 0, parametro, null, true);
            if (res != Constantes.ERRO_SUCESSO)
                return res;

            if (protocoloBio.Pacote.Flag == (int)RetornoComandosSuprema.flgCMD_SUCCESS) {
                valor = protocoloBio.Pacote.Tamanho;
                return Constantes.ERRO_SUCESSO;
            }
            logEventos.AdicionarErro(String.Format("Erro ao tentar ler o valor do parâmetro 0x{0:x2} do leitor biométrico. Cod. Erro: 0x{1:x2}", parametro, protocoloBio.Pacote.Flag));
            return Constantes.ERRO_ENVIAR_COMANDO;
        }

        /// <summary>
        /// Returns how many templates the module stores per user for an enroll-mode value: 2 for
        /// the two dual-scan modes and 1 for anything else. It never returns 0, so the divisions in
        /// ReadInfoBiometricReader never divide by zero.
        /// </summary>
        private int QuantidadeTemplatePorUsr(byte parametro) {
            if ((parametro == (byte)ParametrosSuprema.prmENROLL_MODE_ALL_DUAL_SCAN) ||
                (parametro == (byte)ParametrosSuprema.prmENROLL_MODE_DEFAULT_DUAL_SCAN)) {
                return 2; //Dual Scan
            }
            return 1; //padrão
        }

        /// <summary>
        /// Raises the response delay one step and writes it to the module, returning true when the
        /// write succeeded. At 0x3A or above nothing is written and numErros is incremented; a
        /// failed write also increments it. ListarUsuarios starts the delay at 0x3A, so every call
        /// from there takes the else branch and only adds to numErros.
        /// </summary>
        private bool AjustaRespondeDelay(ref int valorResponseDelay, ref int numErros) {
            if (valorResponseDelay < 0x3A) {
                valorResponseDelay++;

                logEventos.AdicionarInformacao(String.Format("Listar Usuários Biometria: Alterando ResponseDelay. Valor: 0x{0:x2}", valorResponseDelay));
                int res = EscreverParametro((byte)ParametrosSuprema.prmRESPONSE_DELAY, valorResponseDelay);
                if (res != Constantes.ERRO_SUCESSO) {
                    numErros++;
                    logEventos.AdicionarErro(String.Format("Não foi possível alterar o ResponseDelay do equipamento {0}. Erro: 0x{1:x2}", numeroEquipamento, res));
                    return false; //sair do while
                }
                return true; //continua no 'while' para tentar mais
            } else
                numErros++;
            return false; //sair do while
        }

        /// <summary>
        /// Receives one frame of a multi-frame reply without sending anything: it rearms the slot,
        /// waits and decodes. With tratarDadosExt false, the frame is a header whose command must
        /// match comandoEsperado; with true, it is a data frame whose Tamanho must equal the number
        /// of data bytes decoded. comandoEsperado still holds the command byte of the last frame
        /// sent.
        /// </summary>
        private int EsperaRespostaExtendida(int milisegundos, bool tratarDadosExt) {
            // Rearming here is what lets TratarPacoteRecebido hand over the next frame, because it
            // holds each frame until a waiter exists.
            Interlocked.CompareExchange(ref retornoComandoSuprema.aguardandoRespostaComando, 1, 0);
            retornoComandoSuprema.dadosRecebidos = null;
            int res = EsperarResposta(milisegundos);
            if (res != Constantes.ERRO_SUCESSO) {
                if (tratarDadosExt)
                    logEventos.AdicionarErro(String.Format("TimeOut na recepção do pacote extendido (dados). Erro: 0x{0:x2}.", res));
                else
                    logEventos.AdicionarErro(String.Format("TimeOut na recepção do pacote extendido (cabeçalho). Erro: 0x{0:x2}.", res));
                return res;
            }
            res = protocoloBio.Desempacotar(retornoComandoSuprema.dadosRecebidos, tratarDadosExt);
            if (res != Constantes.ERRO_SUCESSO) {
                if (tratarDadosExt)
                    logEventos.AdicionarErro(String.Format("Pacote extendido inválido (dados). Erro: 0x{0:x2}.", res));
                else
                    logEventos.AdicionarErro(String.Format("Pacote extendido inválido (cabeçalho). Erro: 0x{0:x2}.", res));
                return res;
            }
            if (tratarDadosExt) {
                if (protocoloBio.Pacote.Tamanho != protocoloBio.Pacote.Dados.Length) {
                    logEventos.AdicionarErro("A quantidade de dados ext. esperados diferente da quantidade de dados ext. recebidos.");
                    return Constantes.ERRO_ENVIAR_COMANDO;
                }
            } else if (retornoComandoSuprema.comandoEsperado != protocoloBio.Pacote.Comando) {
                logEventos.AdicionarErro(String.Format("Comando recebido diferente do comando esperado. Recebido {0}, esperado {1}.", protocoloBio.Pacote.Comando, retornoComandoSuprema.comandoEsperado));
                return Constantes.ERRO_ENVIAR_COMANDO;
            }

            return Constantes.ERRO_SUCESSO;
        }

        /// <summary>
        /// Parses a configuration string and writes it as a parameter. Text containing $ or 0x is
        /// read as hexadecimal after the marker is removed, and anything else as decimal, so $31
        /// and 0x31 both give 49 and 384 gives 384. Convert.ToInt32 throws on text it cannot parse.
        /// The progress bar advances by incrementeValue whether or not the write succeeded.
        /// </summary>
        private int EscreverParametroBio(byte codigoParametro, string strValorParametro, int incrementeValue) {
            int auxValor;

            if (strValorParametro.IndexOf("$") != -1) {
                strValorParametro = strValorParametro.Replace("$", "");
                auxValor = Convert.ToInt32(strValorParametro, 16);
            } else if (strValorParametro.ToLower().IndexOf("0x") != -1) {
                strValorParametro = strValorParametro.ToLower().Replace("0x", "");
                auxValor = Convert.ToInt32(strValorParametro, 16);
            } else
                auxValor = Convert.ToInt32(strValorParametro);

            int retorno = EscreverParametro(codigoParametro, auxValor);

            SetProgress(incrementeValue);

            return retorno;
        }

        /// <summary>
        /// Overload that advances progress by one step.
        /// </summary>
        private int EscreverParametroBio(byte codigoParametro, string strValorParametro) {
            return EscreverParametroBio(codigoParametro, strValorParametro, 1);
        }

        /// <summary>
        /// Asks the module to store its current parameter values; it succeeds only on a
        /// flgCMD_SUCCESS reply.
        /// </summary>
        private int SalvarParametros() {
            int res = EnviarComandoBiometria((byte)ComandosSuprema.cmdSAVE_PARAM, 0, 0, 0, null, true);
            if (res != Constantes.ERRO_SUCESSO)
                return res;

            if (protocoloBio.Pacote.Flag == (int)RetornoComandosSuprema.flgCMD_SUCCESS)
                return Constantes.ERRO_SUCESSO;

            logEventos.AdicionarErro(String.Format("Erro ao tentar salvar os valores setados nos parâmetros do leitor biométrico. Cod. Erro: 0x{0:x2}", protocoloBio.Pacote.Flag));
            return Constantes.ERRO_ENVIAR_COMANDO;
        }

        #region Tratamentos Recebimento

        /// <summary>
        /// Confirmation handler for the link: it records the result code and marks the confirmation
        /// field, which ends the wait loop in EnviaPacoteEquipamento.
        /// </summary>
        private void TratarRetorno(PacoteRetornos retorno) {
            retornoRecebimentoPacote.respostaConfirmacaoEnviaPacote = 1;
            retornoRecebimentoPacote.pacoteRetornos = retorno;
        }

        /// <summary>
        /// Receive handler for reply frames. On channel 1, any frame whose byte 1 is not rspSYNC is
        /// held until a sender arms the slot; it is then stored in dadosRecebidos and the slot
        /// drops to 0, which ends the wait in EsperarResposta. A frame that arrives while nobody
        /// waits is kept for up to ESPERA_RESPOSTA one-millisecond sleeps and discarded if still
        /// unclaimed. rspSYNC frames and other channels are ignored.
        /// </summary>
        private void TratarPacoteRecebido(short protocolo, byte[] pacote) {
            // Holding the mutex across the wait means a second frame cannot overwrite
            // dadosRecebidos before the first has been handed over, so the header and data frames
            // of an extended reply are delivered in order.
            mtx.WaitOne();
            try {
                if (protocolo == 1) {
                    if (pacote[1] != (int)ComandosSuprema.rspSYNC) {
                        // This wait covers frames that arrive before the caller has rearmed the
                        // slot, such as a data frame following its header in
                        // EsperaRespostaExtendida.
                        for (int espera = 0; retornoComandoSuprema.aguardandoRespostaComando == 0 && espera < ESPERA_RESPOSTA; espera++) {
                            Thread.Sleep(1);
                        }
                        if (retornoComandoSuprema.aguardandoRespostaComando == 0)
                            return; // Ninguém espera por este pacote: descarta
                        retornoComandoSuprema.dadosRecebidos = pacote;
                        // The exchange only moves the flag from 1 to 0, and it happens after the
                        // frame is stored, so dadosRecebidos is already set when EsperarResposta
                        // sees 0.
                        Interlocked.CompareExchange(ref retornoComandoSuprema.aguardandoRespostaComando, 0, 1);
                    } else {
                        Thread.Sleep(1);
                    }
                } else {
                    Thread.Sleep(1);
                }

            } finally {
                // Released in finally, so an exception or the early return for an unclaimed frame
                // does not block the next frame.
                mtx.ReleaseMutex();
            }
        }

        #endregion
        #region Implementações Thread Class

        /// <summary>
        /// Passes a step increment and a caption to the progress callback when one is set. The
        /// overloads below send an empty caption, or an increment of -1 for text-only updates.
        /// </summary>
        private void SetProgress(int increases, String textoProgresso) {
            if (onProgressoBiometria != null)
                onProgressoBiometria(increases, textoProgresso);
        }

        private void SetProgress(int increases) {
            SetProgress(increases, "");
        }

        private void SetProgress(string textoProgresso) {
            SetProgress(-1, textoProgresso);
        }

        /// <summary>
        /// Sets the total step count and caption through the configuration callback, if one is set.
        /// </summary>
        private void ConfigurarProgresso(int totalProgress, string textoProgresso) {
            if (onConfiguraProgresso != null)
                onConfiguraProgresso(totalProgress, textoProgresso);
        }

        // Retornar os templates de um usuario   
        private int LerTemplates(int idUsuario, out int tamTemplate, out Byte[] templates) {
            // Reads all templates of idUsuario into one array. The cmdGET_TEMPLATE reply packs the
            // template count in the high 16 bits of Tamanho and the template size in the low 16
            // bits. Each template then arrives as a header frame and a data frame and is
            // acknowledged with flgCMD_DATA_OK. If the transfer is interrupted, the method sends
            // cmdGET_TEMPLATE with flag 0x82 and returns the receive error.
            int retorno, templatesPorUsuario;
            int iTemplate = 0;
            int idxTemplatesLidas;
            int codErro = 0;
            templatesPorUsuario = 0;
            tamTemplate = 0;

            templates = null;
            // Envia comando de leitura de templates
            retorno = EnviarComandoBiometria((byte)ComandosSuprema.cmdGET_TEMPLATE, idUsuario, 384, 0, null, true);
            if (retorno != Constantes.ERRO_SUCESSO)
                return retorno;

            if (protocoloBio.Pacote.Flag == (int)RetornoComandosSuprema.flgCMD_SUCCESS) {
                // Recebe respota do comando, contendo quantidade de templates e tamanho de templates que devem ser lidas
                templatesPorUsuario = (protocoloBio.Pacote.Tamanho >> 16);          // Quantidade de templates por usuário
                // Example: Tamanho 0x00020180 gives templatesPorUsuario 2 and tamTemplate 0x180
                // (384), so the buffer below holds 768 bytes. A count of 0 skips the loop and
                // returns an empty array with success.
                tamTemplate = (protocoloBio.Pacote.Tamanho & 0x0000ffff);           // Tamanho da template

                templates = new byte[templatesPorUsuario * tamTemplate];
                idxTemplatesLidas = 0;
                iTemplate = 0;
                while (iTemplate < templatesPorUsuario) {
                    // Recebe o cabeçalho da template
                    retorno = EsperaRespostaExtendida(ESPERA_RESPOSTA, false);
                    if (retorno != Constantes.ERRO_SUCESSO) {
                        codErro = retorno;
                        break;
                    }

                    // Recebe a template propriamente dita
                    retorno = EsperaRespostaExtendida(ESPERA_RESPOSTA, true);
                    if (retorno != Constantes.ERRO_SUCESSO) {
                        codErro = retorno;
                        break;
                    }
                    iTemplate++;
                    // Frames are appended back to back at idxTemplatesLidas.
                    // EsperaRespostaExtendida has already checked each frame's data length against
                    // the Tamanho decoded with it.
                    Array.Copy(protocoloBio.Pacote.Dados, 0, templates, idxTemplatesLidas, protocoloBio.Pacote.Dados.Length);
                    idxTemplatesLidas += protocoloBio.Pacote.Dados.Length;

                    // Envia DATA OK
                    retorno = EnviarComandoBiometria((byte)ComandosSuprema.cmdGET_TEMPLATE, 0, 0, (byte)RetornoComandosSuprema.flgCMD_DATA_OK, null, false);
                    // The acknowledgement is sent without awaiting a reply, so the following
                    // EsperaRespostaExtendida call collects the next frame. A failed
                    // acknowledgement returns at once, without the flag 0x82 message below.
                    if (retorno != Constantes.ERRO_SUCESSO)
                        return retorno;
                }
            } else {
                logEventos.AdicionarErro(String.Format("Não foi possível ler templates do ID {0} do leitor biométrico. Cod. Erro: 0x{1:x2}", idUsuario, protocoloBio.Pacote.Flag));
                return Constantes.ERRO_ENVIAR_COMANDO;
            }
            // Reached after a break in the loop. codErro holds the receive error that stopped it
            // and is returned once the closing frame has been sent.
            if (iTemplate != templatesPorUsuario) {
                logEventos.AdicionarErro(String.Format("Erro ao tentar ler templates do ID {0} do leitor biométrico. Cod. Erro: 0x{1:x2}", idUsuario, protocoloBio.Pacote.Flag));
                retorno = EnviarComandoBiometria((byte)ComandosSuprema.cmdGET_TEMPLATE, 0, 0, 0x82, null, false);
                if (retorno != Constantes.ERRO_SUCESSO)
                    return retorno;
                return codErro;
            }
            return Constantes.ERRO_SUCESSO;
        }

        /// <summary>
        /// Deletes a user's templates. A flgCMD_NO_USER reply also counts as success, so deleting
        /// an ID the module does not hold is not an error; this lets RestauraBKPDigitais delete
        /// before rewriting without checking first.
        /// </summary>
        private int ApagarUsuario(int idUsuario) {
            // Envia comando de apagar templates do usuário de ID infromado
            int res = EnviarComandoBiometria((byte)ComandosSuprema.cmdDEL_USER, idUsuario, 0, 0, null, true);
            if (res != Constantes.ERRO_SUCESSO)
                return res;

            if ((protocoloBio.Pacote.Flag == (int)RetornoComandosSuprema.flgCMD_SUCCESS) ||
                (protocoloBio.Pacote.Flag == (int)RetornoComandosSuprema.flgCMD_NO_USER))
                return Constantes.ERRO_SUCESSO;

            logEventos.AdicionarErro(String.Format("Erro ao tentar apagar os templates do Usuário {0} do leitor biométrico. Cod. Erro: 0x{1:x2}", idUsuario, protocoloBio.Pacote.Flag));
            return Constantes.ERRO_ENVIAR_COMANDO;
        }

        /// <summary>
        /// Uploads a user's templates with cmdUPD_USER in three stages: an opening request with the
        /// count and size, then one request per template whose reply must be flgCMD_DATA_OK, then
        /// further replies read until flgCMD_SUCCESS, accepting flgCMD_SCAN_SUCCESS in between. Any
        /// other flag, or a reply for a different command, stops it with ERRO_ENVIAR_COMANDO.
        /// </summary>
        private int GravarTemplates(int idUsuario, int tamTemplate, Byte[] templates) {
            int res;
            // Integer division: 768 bytes of 384-byte templates give 2. Bytes beyond the last
            // whole template are not sent, and a tamTemplate of 0 throws DivideByZeroException.
            int qtdTemplate = templates.Length / tamTemplate;
            int iTemplate = 0;
            int ofsTemplate = 0;
            // The opening request carries the count in the top byte of Tamanho and the size below
            // it, so 2 templates of 384 bytes give 0x02000180. One buffer is reused for every
            // template, because each is sent and acknowledged before the next is copied in.
            Byte[] bufTemplate = new Byte[tamTemplate];

            // Envia comando de gravação de templates
            res = EnviarComandoBiometria((byte)ComandosSuprema.cmdUPD_USER, idUsuario, (qtdTemplate << 24) | tamTemplate, 0x71, null, true);
            if (res != Constantes.ERRO_SUCESSO)
                return res;

            if (protocoloBio.Pacote.Flag == (int)RetornoComandosSuprema.flgCMD_SUCCESS) {
                // Envia os templates existentes
                for (iTemplate = 0; iTemplate < qtdTemplate; iTemplate++) {
                    Array.Copy(templates, ofsTemplate, bufTemplate, 0, tamTemplate);
                    ofsTemplate += tamTemplate;

                    // Parametro carries the count in the high 16 bits and the template index in
                    // the low 16, so the second of two templates is sent with 0x00020001.
                    res = EnviarComandoBiometria((byte)ComandosSuprema.cmdUPD_USER, (qtdTemplate << 16) | iTemplate, tamTemplate, 0, bufTemplate, true);
                    if (res != Constantes.ERRO_SUCESSO) {
                        logEventos.AdicionarErro(String.Format("Erro ao tentar gravar templates do ID {0} do leitor biométrico. Cod. Erro: 0x{1:x2}", idUsuario, protocoloBio.Pacote.Flag));
                        return res;
                    }

                    // Each template must be answered with flgCMD_DATA_OK before the next is sent;
                    // the log reports how many had gone through.
                    if (protocoloBio.Pacote.Flag != (int)RetornoComandosSuprema.flgCMD_DATA_OK) {
                        logEventos.AdicionarErro(String.Format("Erro ao tentar gravar templates do ID {0} do leitor biométrico. Enviou {1} de {2} templates. Flag erro: {3}", idUsuario, iTemplate, qtdTemplate, protocoloBio.Pacote.Flag));
                        return Constantes.ERRO_ENVIAR_COMANDO;
                    }
                }
                if (iTemplate != qtdTemplate) {
                    logEventos.AdicionarErro(String.Format("Erro ao tentar gravar templates do ID {0} do leitor biométrico. Gravou {1} de {2} templates.", idUsuario, iTemplate, qtdTemplate));
                    return Constantes.ERRO_ENVIAR_COMANDO;
                }
                // When at least one template was sent, the loop starts with the DATA_OK flag of
                // the last one, so at least one more reply is read. SCAN_SUCCESS replies keep it
                // going until SUCCESS arrives.
                while (protocoloBio.Pacote.Flag != (int)RetornoComandosSuprema.flgCMD_SUCCESS) // Recebe resposta final do 'upd_user'
                {
                    // Aguarda resposta do comando
                    Interlocked.CompareExchange(ref retornoComandoSuprema.aguardandoRespostaComando, 1, 0);
                    // No new command is sent here, so the slot is rearmed by hand before waiting
                    // for the module's next reply frame.
                    retornoComandoSuprema.dadosRecebidos = null;
                    res = EsperarResposta(ESPERA_RESPOSTA);
                    if (res != Constantes.ERRO_SUCESSO)
                        return res;
                    res = protocoloBio.Desempacotar(retornoComandoSuprema.dadosRecebidos, false);
                    if (res != Constantes.ERRO_SUCESSO)
                        return res;

                    if (retornoComandoSuprema.comandoEsperado != protocoloBio.Pacote.Comando) {
                        logEventos.AdicionarErro(String.Format("Comando recebido diferente do comando esperado. Recebido {0}, esperado {1}.", protocoloBio.Pacote.Comando, retornoComandoSuprema.comandoEsperado));
                        return Constantes.ERRO_ENVIAR_COMANDO;
                    }
                    if ((protocoloBio.Pacote.Flag != (int)RetornoComandosSuprema.flgCMD_SUCCESS) &&
                        (protocoloBio.Pacote.Flag != (int)RetornoComandosSuprema.flgCMD_SCAN_SUCCESS)) {
                        logEventos.AdicionarErro(String.Format("Flag recebida não é SUCCESS ou SCAN_SUCCESS. Flag recebida {0}.", protocoloBio.Pacote.Flag));
                        return Constantes.ERRO_ENVIAR_COMANDO;
                    }
                }
            } else {
                logEventos.AdicionarErro(String.Format("Não foi possível gravar templates do ID {0} do leitor biométrico. Cod. Erro: 0x{1:x2}", idUsuario, protocoloBio.Pacote.Flag));
                return Constantes.ERRO_ENVIAR_COMANDO;
            }

            return Constantes.ERRO_SUCESSO;
        }

        #endregion
        #endregion

        #region [Métodos da classe StrategyBiometria]

        /// <summary>
        /// Must run before any other method. It stores the wait limit and device number, subscribes
        /// TratarRetorno and TratarPacoteRecebido to the link, and creates the frame codec and the
        /// timer.
        /// </summary>
        public void ConfiguraClasse(ProtocoloPacotes protocolo, int tempoEsperaRespostaBio, string numeroEquipamento, Log logEventos) {
            ESPERA_RESPOSTA = tempoEsperaRespostaBio;
            this.numeroEquipamento = numeroEquipamento;
            protocoloPac = protocolo;
            protocoloPac.OnRecebeRetorno += new PacoteRetornoRecebidoDelegate(this.TratarRetorno);
            protocoloPac.OnRecebePacote += new PacoteRecebidoDelegate(this.TratarPacoteRecebido);
            // Starting the confirmation field at 0 keeps the first ACK wait from ending
            // immediately.
            retornoRecebimentoPacote.respostaConfirmacaoEnviaPacote = 0;
            this.logEventos = logEventos;

            // Inicializar protocolo da iDClass, sistema SUPREMA
            protocoloBio = new ProtocoloSuprema();
            // The codec logs through the same Log instance as this class.
            protocoloBio.Log = logEventos;
            // Inicializa contador de tempo timeout do equipamento
            tmrLocal = new TimeCount();
        }
        

        /// <summary>
        /// The setters below only store callbacks. Each may stay null, in which case the user
        /// events or progress updates it would drive are skipped.
        /// </summary>
        public void SetUsuarioBiometriaDelegate(UsuarioBiometriaDelegate onUsuarioBiometria) {
            this.onUsuarioBiometria = onUsuarioBiometria;
        }
        
        public void SetProgressoOperacao(ProgressoBiometriaDelegate onProgressoBiometria) {
            this.onProgressoBiometria = onProgressoBiometria;
        }
        public void SetConfiguraProgresso(ProgressoBiometriaDelegate configuraProgresso) {
            onConfiguraProgresso = configuraProgresso;
        }

        /// <summary>
        /// Switches free scanning by writing dataOn or dataOff to prmFREE_SCAN, and returns
        /// EscreverParametro's code.
        /// </summary>
        public int OnOffBiometricReader(bool enableBiometricReader) {
            if (enableBiometricReader)
                return EscreverParametro((byte)ParametrosSuprema.prmFREE_SCAN, (int)RetornoComandosSuprema.dataOn);
            return EscreverParametro((byte)ParametrosSuprema.prmFREE_SCAN, (int)RetornoComandosSuprema.dataOff);
        }



        /// <summary>
        /// Reads nine module parameters in a fixed order into usuariosBio and stops at the first
        /// failure with its code. Each of the first eight reads is followed by a progress step.
        /// Exceptions, including those thrown by the callbacks, become ERRO_ENVIAR_COMANDO.
        /// </summary>
        public int ReadInfoBiometricReader(UsuariosBio usuariosBio) {
            int valLeitura = 0;
            ConfigurarProgresso(9, "Obtendo informações da biometria.");
            try {

                int retorno = LerParametro((byte)ParametrosSuprema.prmFIRMWARE, out valLeitura);
                if (retorno != Constantes.ERRO_SUCESSO) {
                    logEventos.AdicionarErro(String.Format("Não foi possível carregar a informação da biometria do equipamento {0}. Parâmetro: {1}.", numeroEquipamento, "FIRMWARE"));
                    return retorno;
                }
                usuariosBio.Firmware = valLeitura;
                SetProgress(1);

                retorno = LerParametro((byte)ParametrosSuprema.prmSERIAL, out valLeitura);
                if (retorno != Constantes.ERRO_SUCESSO) {
                    logEventos.AdicionarErro(String.Format("Não foi possível carregar a informação da biometria do equipamento {0}. Parâmetro: {1}.", numeroEquipamento, "SERIAL"));
                    return retorno;
                }
                usuariosBio.Serial = valLeitura;
                SetProgress(1);

                retorno = LerParametro((byte)ParametrosSuprema.prmTYPE_OF_TEMPLATE, out valLeitura);
                if (retorno != Constantes.ERRO_SUCESSO) {
                    logEventos.AdicionarErro(String.Format("Não foi possível carregar a informação da biometria do equipamento {0}. Parâmetro: {1}.", numeroEquipamento, "Tipo Template"));
                    return retorno;
                }
                usuariosBio.TipoTemplate = valLeitura;
                SetProgress(1);

                retorno = LerParametro((byte)ParametrosSuprema.prmRESPONSE_DELAY, out valLeitura);
                if (retorno != Constantes.ERRO_SUCESSO) {
                    logEventos.AdicionarErro(String.Format("Não foi possível carregar a informação da biometria do equipamento {0}. Parâmetro: {1}.", numeroEquipamento, "Response Delay"));
                    return retorno;
                }
                usuariosBio.ResponseDelay = valLeitura;
                SetProgress(1);

                retorno = LerParametro((byte)ParametrosSuprema.prmENROLL_MODE, out valLeitura);
                if (retorno != Constantes.ERRO_SUCESSO) {
                    logEventos.AdicionarErro(String.Format("Não foi possível carregar a informação da biometria do equipamento {0}. Parâmetro: {1}.", numeroEquipamento, "Enroll Mode"));
                    return retorno;
                }
                usuariosBio.EnrollMode = valLeitura;
                // Enroll mode is read before the template counts because QuantidadeTemplatePorUsr
                // of it is the divisor for both the available and the registered fingerprint
                // totals.
                usuariosBio.QuantidadeTemplateUsr = QuantidadeTemplatePorUsr((byte)valLeitura);
                SetProgress(1);

                retorno = LerParametro((byte)ParametrosSuprema.prmNUM_OF_TEMPLATE, out valLeitura);
                if (retorno != Constantes.ERRO_SUCESSO) {
                    logEventos.AdicionarErro(String.Format("Não foi possível carregar a informação da biometria do equipamento {0}. Parâmetro: {1}.", numeroEquipamento, "Número Templates"));
                    return retorno;
                }
                usuariosBio.QuantidadeTemplatesCadastardas = valLeitura;
                SetProgress(1);

                retorno = LerParametro((byte)ParametrosSuprema.prmTEMPLATE_LEFT, out valLeitura);
                if (retorno != Constantes.ERRO_SUCESSO) {
                    logEventos.AdicionarErro(String.Format("Não foi possível carregar a informação da biometria do equipamento {0}. Parâmetro: {1}.", numeroEquipamento, "Número templates disponíveis"));
                    return retorno;
                }
                // Converts templates left into fingerprints left: 2000 templates give 1000 in a
                // dual-scan mode and 2000 in any other mode; integer division drops an odd
                // remainder.
                usuariosBio.QuantidadeDigitaisDisponiveis = valLeitura / usuariosBio.QuantidadeTemplateUsr;
                SetProgress(1);

                // Template size
                retorno = LerParametro((byte)ParametrosSuprema.prmTEMPLATE_SIZE, out valLeitura);
                if (retorno != Constantes.ERRO_SUCESSO) {
                    logEventos.AdicionarErro(String.Format("Não foi possível carregar a informação da biometria do equipamento {0}. Parâmetro: {1}.", numeroEquipamento, "Tamanho das templates"));
                    return retorno;
                }
                usuariosBio.TamanhoTemplate = valLeitura;
                SetProgress(1);

                retorno = LerParametro((byte)ParametrosSuprema.prmBUILD_NUMBER, out valLeitura);
                if (retorno != Constantes.ERRO_SUCESSO) {
                    logEventos.AdicionarErro(String.Format("Não foi possível carregar a informação da biometria do equipamento {0}. Parâmetro: {1}.", numeroEquipamento, "Build Number"));
                    return retorno;
                }
                usuariosBio.BuildNumber = valLeitura;

                // The same conversion for stored templates: 7 templates at 2 per user give 3.
                usuariosBio.TotalDigitaisCadastradas = usuariosBio.QuantidadeTemplatesCadastardas / usuariosBio.QuantidadeTemplateUsr;

                return Constantes.ERRO_SUCESSO;
            } catch (Exception e) {
                logEventos.AdicionarExcecao(String.Format("Não foi possível carregar as informações do leitor biométrico do equipamento {0}.", numeroEquipamento), e);
                return Constantes.ERRO_ENVIAR_COMANDO;
            }

        }
        
        /// <summary>
        /// Lists all users. It sets the response delay to 0x3A and sends cmdLIST_USER, then
        /// receives the entries as pairs of header and data frames, 384 bytes at most per data
        /// frame, raising onUsuarioBiometria for each 8-byte entry. A failed command or transfer
        /// restarts the whole listing from its first frame; the callback's second argument is true
        /// for the first entry of each attempt, so a restart is visible to it.
        /// </summary>
        public int ListarUsuarios() {
            int res;
            int responseDelay = 0x3A;
            int numFalhasSeguidas = 0;
            int numSucessos = 0;
            int iNumPacotes = 0;
            int tentativasTotal = 10;
            int totalPacotes = -1;
            DadosUsuarios dadosUsuarios = new DadosUsuarios();
            byte[] buf4Bytes = new byte[4];

            // Altera o response delay e envia comando de listar usuários
            res = EscreverParametro((byte)ParametrosSuprema.prmRESPONSE_DELAY, 0x3A);
            if (res != Constantes.ERRO_SUCESSO)
                return res;

            // Runs until every data frame of one attempt has been received, or until more than
            // tentativasTotal consecutive failures are counted. A totalPacotes of -1 means the
            // current attempt has no successful cmdLIST_USER reply yet.
            while ((numFalhasSeguidas <= tentativasTotal) && 
                   ((iNumPacotes < totalPacotes) || (totalPacotes == -1))) { //Se totalPacote=-1, é porque o pacote não havia sido recebido
                // Each pass is a fresh attempt, so frames received in a failed pass are not
                // counted again.
                iNumPacotes = 0;
                totalPacotes = -1;
                logEventos.AdicionarInformacao("Enviando o comando de listar usuários");
                res = EnviarComandoBiometria((byte)ComandosSuprema.cmdLIST_USER, 0, 384, 0, null, true);
                if (res != Constantes.ERRO_SUCESSO) {
                    logEventos.AdicionarInformacao(String.Format("Erro no comando de listar usuários. Erro: 0x{0:x2}.", res));
                    numFalhasSeguidas++;
                    logEventos.AdicionarInformacao("Ajustando o response delay");
                    // numFalhasSeguidas can rise by more than one per failure here, because
                    // AjustaRespondeDelay also adds to it whenever the delay is at its cap or the
                    // write fails.
                    AjustaRespondeDelay(ref responseDelay, ref numFalhasSeguidas);
                } else {
                    if (protocoloBio.Pacote.Flag == (int)RetornoComandosSuprema.flgCMD_SUCCESS) {
                        // Rounds the byte count up to whole 384-byte frames: Tamanho 1000 gives 2
                        // full frames plus 1, so 3 frames, and 125 entries of 8 bytes for
                        // TotalDados.
                        totalPacotes = (protocoloBio.Pacote.Tamanho / 384);
                        if ((protocoloBio.Pacote.Tamanho % 384) != 0)
                            totalPacotes++;

                        dadosUsuarios.TotalDados = protocoloBio.Pacote.Tamanho / 8;
                        dadosUsuarios.QuantidadeDadosRecebidos = 0;
                        dadosUsuarios.NumeroTemplates = 1;
                        iNumPacotes = 0;
                        // After a break, res carries the error and iNumPacotes stays below
                        // totalPacotes. The error block below then runs, and the outer loop starts
                        // a new attempt.
                        while (iNumPacotes < totalPacotes) {
                            // Aguarda recebimento do cabeçalho com tamanho dos dados
                            res = EsperaRespostaExtendida(ESPERA_RESPOSTA, false);
                            if (res != Constantes.ERRO_SUCESSO) {
                                logEventos.AdicionarInformacao(String.Format("Cabeçalho não recebido ou inválido. Erro: 0x{0:x2}.", res));
                                break;
                            }

                            logEventos.AdicionarInformacao("Aguardar resposta no protocolo extendido (dados)");
                            // Aguarda recebimento do dado propriamente dito    
                            res = EsperaRespostaExtendida(ESPERA_RESPOSTA, true);
                            if (res != Constantes.ERRO_SUCESSO) {
                                logEventos.AdicionarInformacao(String.Format("Dados não recebido ou inválido. Erro: 0x{0:x2}.", res));
                                break;
                            }
                            logEventos.AdicionarInformacao("Respostas recebidas");
                            iNumPacotes++;

                            // Lista usuários cadastrados

                            if (onUsuarioBiometria != null) {
                                // Each 8-byte entry holds the user ID in bytes 0–3, read in the
                                // machine's byte order, and the security level in byte 4. Byte 5
                                // is the source of both the authentication mode and the
                                // administration level, and bytes 6–7 are not read. Entries are
                                // decoded only when a callback is set.
                                for (int offset = 0; offset < (protocoloBio.Pacote.Dados.Length / 8); offset++) {
                                    // Id de usuário
                                    Array.Copy(protocoloBio.Pacote.Dados, offset * 8, buf4Bytes, 0, 4);
                                    dadosUsuarios.IdUsuario = BitConverter.ToInt32(buf4Bytes, 0);
                                    // The buffer is shrunk to one byte for the single-byte fields
                                    // and grown back to four at the end of the entry for the next
                                    // ID.
                                    Array.Resize(ref buf4Bytes, 1);

                                    // Security level
                                    Array.Copy(protocoloBio.Pacote.Dados, (offset * 8) + 4, buf4Bytes, 0, 1);
                                    // Shifted left by 4 and cut to a byte: 0x05 becomes 0x50.
                                    dadosUsuarios.SecurityLevel = (byte)(buf4Bytes[0] << 4);


                                    // Authentication mode
                                    Array.Copy(protocoloBio.Pacote.Dados, (offset * 8) + 5, buf4Bytes, 0, 1);
                                    // Shifted left by 6 and cut to a byte: 0x02 becomes 0x80. The
                                    // next assignment shifts the same byte by 4, giving 0x20 for
                                    // the same input.
                                    dadosUsuarios.AuthenticationMode = (byte)(buf4Bytes[0] << 6);

                                    // Administration level
                                    dadosUsuarios.AdministrationLevel = (byte)(buf4Bytes[0] << 4);

                                    dadosUsuarios.QuantidadeDadosRecebidos++;
                                    // The same DadosUsuarios object is mutated for every entry, so
                                    // a callback that keeps it sees later values. The second
                                    // argument is true only for the first entry of the first frame
                                    // in an attempt.
                                    onUsuarioBiometria(dadosUsuarios, ((iNumPacotes == 1) && (offset == 0)));
                                    Array.Resize(ref buf4Bytes, 4);
                                }
                            }

                            // Envia DATA OK
                            logEventos.AdicionarInformacao("Enviando DATA_OK");
                            // DATA_OK is sent without waiting for a reply, and
                            // EsperaRespostaExtendida picks up the next frame. A failed send ends
                            // the whole listing at once and leaves the response delay at 0x3A.
                            res = EnviarComandoBiometria((byte)ComandosSuprema.cmdLIST_USER, 0, 0, (byte)RetornoComandosSuprema.flgCMD_DATA_OK, null, false);
                            if (res != Constantes.ERRO_SUCESSO) {
                                logEventos.AdicionarInformacao(String.Format("Fala ao enviar o DATA_OK. Erro: 0x{0:x2}.", res));
                                return res;
                            }
                            // A completed frame resets the consecutive-failure count, so only an
                            // unbroken run of failures ends the listing.
                            numFalhasSeguidas = 0;
                            numSucessos++;
                        }
                    } else {
                        logEventos.AdicionarErro(String.Format("Não foi possível carregar lista de usuarios do leitor biométrico. Cod. Erro: 0x{0:x2}", protocoloBio.Pacote.Flag));
                        numFalhasSeguidas++;
                        res = Constantes.ERRO_ENVIAR_COMANDO;
                        // A reply flag other than SUCCESS counts three failures: the increment
                        // above, this AjustaRespondeDelay call and the one in the block below,
                        // each adding one at the 0x3A cap. Four such rejections in a row push the
                        // count to 12, past tentativasTotal.
                        AjustaRespondeDelay(ref responseDelay, ref numFalhasSeguidas);
                    }
                    // Handles both a rejected cmdLIST_USER and a break in the frame loop. Unless
                    // the failure was a timeout, a cmdLIST_USER with flag 0x82 is sent, without
                    // waiting, before the next attempt.
                    if (res != Constantes.ERRO_SUCESSO) {
                        logEventos.AdicionarErro(String.Format("Erro ao tentar carregar lista de usuarios do leitor biométrico. Cod. Erro: 0x{0:x2} . Nº de sucessos {1}", protocoloBio.Pacote.Flag, numSucessos));
                        numSucessos = 0;
                        if (res != Constantes.ERRO_RESPOSTA_TIMEOUT) {
                            logEventos.AdicionarInformacao("Enviando DATA_ERRO");
                            EnviarComandoBiometria((byte)ComandosSuprema.cmdLIST_USER, 0, 0, 0x82, null, false);
                        }
                        AjustaRespondeDelay(ref responseDelay, ref numFalhasSeguidas);
                    }
                }
            }
            // Once the attempts run out, res holds the last failure and the response delay stays
            // at 0x3A. On success, the delay is reset to dataResponseDelay before ERRO_SUCESSO is
            // returned.
            if (res != Constantes.ERRO_SUCESSO) {
                logEventos.AdicionarErro(String.Format("Não foi possível carregar lista de usuarios do leitor biométrico. Cod. Erro: {0}", res));
                return res;
            }

            // Reseta o response delay
            EscreverParametro((byte)ParametrosSuprema.prmRESPONSE_DELAY, (int)RetornoComandosSuprema.dataResponseDelay);

            return Constantes.ERRO_SUCESSO;
        }

        /// <summary>
        /// Serializes usuariosBio into the backup format that CarregarUsuariosArquivo reads, and
        /// writes it to arquivoDestino in a single call. Every multi-byte field is written low byte
        /// first. On any exception it logs and returns false. With no listed templates or no
        /// template size the buffer stays empty, nothing is written and it returns true.
        /// </summary>
        public bool GravarArquivoUsuarios(FileStream arquivoDestino, UsuariosBio usuariosBio) {
            Byte[] buffer = new Byte[0];
            try {

                if (usuariosBio.QuantidadeTemplatesListaUsr > 0 && usuariosBio.TamanhoTemplate > 0) {
                    // Payload length is the template bytes plus a 16-byte record per user: 5
                    // templates of 384 bytes for 3 users give 1920 + 48 = 1968, and the buffer
                    // adds the 20-byte header for 1988.
                    int tamanho = usuariosBio.QuantidadeTemplatesListaUsr * usuariosBio.TamanhoTemplate + (16 * usuariosBio.QuantidadeUsuarios);
                    buffer = new byte[tamanho + 20];
                    // The 20-byte header holds the marker bytes 4F 3F 2F 1F, then the user count,
                    // total templates, template size and payload length as 32-bit values.
                    int running = 0;

                    // Cabeçalho
                    buffer[running++] = 0x4F;
                    buffer[running++] = 0x3F;
                    buffer[running++] = 0x2F;
                    buffer[running++] = 0x1F;

                    // Total de usuãrios
                    buffer[running++] = (byte)(usuariosBio.QuantidadeUsuarios & 0xff);
                    buffer[running++] = (byte)((usuariosBio.QuantidadeUsuarios >> 8) & 0xff);
                    buffer[running++] = (byte)((usuariosBio.QuantidadeUsuarios >> 16) & 0xff);
                    buffer[running++] = (byte)((usuariosBio.QuantidadeUsuarios >> 24) & 0xff);

                    // Total de templates
                    buffer[running++] = (byte)(usuariosBio.QuantidadeTemplatesListaUsr & 0xff);
                    buffer[running++] = (byte)((usuariosBio.QuantidadeTemplatesListaUsr >> 8) & 0xff);
                    buffer[running++] = (byte)((usuariosBio.QuantidadeTemplatesListaUsr >> 16) & 0xff);
                    buffer[running++] = (byte)((usuariosBio.QuantidadeTemplatesListaUsr >> 24) & 0xff);
                    // Tamanho de cada template
                    buffer[running++] = (byte)(usuariosBio.TamanhoTemplate & 0xff);
                    buffer[running++] = (byte)((usuariosBio.TamanhoTemplate >> 8) & 0xff);
                    buffer[running++] = (byte)((usuariosBio.TamanhoTemplate >> 16) & 0xff);
                    buffer[running++] = (byte)((usuariosBio.TamanhoTemplate >> 24) & 0xff);

                    // Tamanho de cada template multiplicado pela quantidade de templates mais quantidades de usuários convenientemente
                    buffer[running++] = (byte)(tamanho & 0xff);
                    buffer[running++] = (byte)((tamanho >> 8) & 0xff);
                    buffer[running++] = (byte)((tamanho >> 16) & 0xff);
                    buffer[running++] = (byte)((tamanho >> 24) & 0xff);

                    int somaTemplates;
                    for (int i = 0; i < usuariosBio.QuantidadeUsuarios; i++) {
                        // Each per-user record is 16 bytes followed by the templates: ID (4),
                        // AdminLevel (2), SecurityLevel (2), NumOfTemplates (1), a zero flag byte,
                        // two zero bytes, and the sum of all template bytes (4). Template bytes 1,
                        // 2 and 3, for example, give a sum of 6.
                        somaTemplates = 0;
                        for (int j = 0; j < usuariosBio[i].TemplatesData.Length; j++)
                            somaTemplates += usuariosBio[i].TemplatesData[j];

                        // ID do usuario
                        buffer[running++] = (byte)(usuariosBio[i].UserID & 0xff);
                        buffer[running++] = (byte)((usuariosBio[i].UserID >> 8) & 0xff);
                        buffer[running++] = (byte)((usuariosBio[i].UserID >> 16) & 0xff);
                        buffer[running++] = (byte)((usuariosBio[i].UserID >> 24) & 0xff);
                        // Nivel de privilégio
                        buffer[running++] = (byte)(usuariosBio[i].AdminLevel & 0xff);
                        buffer[running++] = (byte)((usuariosBio[i].AdminLevel >> 8) & 0xff);
                        // Nivel de segurança
                        buffer[running++] = (byte)(usuariosBio[i].SecurityLevel & 0xff);
                        buffer[running++] = (byte)((usuariosBio[i].SecurityLevel >> 8) & 0xff);
                        // IntNum1
                        buffer[running++] = (byte)(usuariosBio[i].NumOfTemplates);
                        // Flag
                        buffer[running++] = 0;
                        // IntNum2
                        buffer[running++] = 0;
                        // CarregarUsuariosArquivo reads record bytes 8–11 as one 32-bit template
                        // count, and these three zero bytes make that value equal NumOfTemplates.
                        buffer[running++] = 0;

                        // Soma dos bytes dos templates
                        buffer[running++] = (byte)(somaTemplates & 0xff);
                        buffer[running++] = (byte)((somaTemplates >> 8) & 0xff);
                        buffer[running++] = (byte)((somaTemplates >> 16) & 0xff);
                        buffer[running++] = (byte)((somaTemplates >> 24) & 0xff);

                        // Template bytes follow the record directly. The buffer was sized from
                        // QuantidadeTemplatesListaUsr, so if the users' TemplatesData add up to
                        // more than that, Array.Copy throws and the method returns false.
                        Array.Copy(usuariosBio[i].TemplatesData, 0, buffer, running, usuariosBio[i].TemplatesData.Length);
                        running += usuariosBio[i].TemplatesData.Length;
                    }
                }

                // With an empty buffer this writes zero bytes.
                arquivoDestino.Write(buffer, 0, buffer.Length);
            } catch (Exception e) {
                logEventos.AdicionarExcecao(String.Format("Erro ao gravar o arquivo de backup do equipamento {0}", numeroEquipamento), e);
                return false;
            }

            return true;
        }



        public int lerDigitaisUsuario(Funcionario cracha, ref String[] templatesIndividuias, ref String templatesConcatenados, ref int quantDigitaisTemplate) {
            return Constantes.ERRO_SUCESSO;
        }

        public int GravarTemplate(string crachaUsuario, String[] templates) {
            return Constantes.ERRO_ENVIAR_COMANDO;
        }

        public int ExcluirDigitaisUsuario(string idUsuario) {
            return Constantes.ERRO_ENVIAR_COMANDO;
        }

        /// <summary>
        /// Clears every template on the module with cmdCLEAR_ALL, reporting one step before the
        /// command and one after a flgCMD_SUCCESS reply. A rejected reply is logged with its flag
        /// and returns ERRO_ENVIAR_COMANDO.
        /// </summary>
        public int ApagarTodosTemplates() {
            // Informa configurações pro usuário
            ConfigurarProgresso(2, "Apagando todas as digitais do leitor biométrico...");

            // Envia comando de apagar todos os templates
            SetProgress(1);
            int res = EnviarComandoBiometria((byte)ComandosSuprema.cmdCLEAR_ALL, 0, 0, 0, null, true);
            if (res != Constantes.ERRO_SUCESSO)
                return res;

            if (protocoloBio.Pacote.Flag == (int)RetornoComandosSuprema.flgCMD_SUCCESS) {
                SetProgress(1);
                return Constantes.ERRO_SUCESSO;
            }

            logEventos.AdicionarErro(String.Format("Erro ao tentar apagar todos os templates do leitor biométrico. Cod. Erro: 0x{0:x2}", protocoloBio.Pacote.Flag));
            return Constantes.ERRO_ENVIAR_COMANDO;
        }

        /// <summary>
        /// Writes default module parameters from the Configuracoes section of an INI file, using
        /// the literal defaults shown when a key is absent, then saves them and switches free scan
        /// off. Template type, encryption, enroll mode and template size are written only when
        /// quantidadeTemplatesCadastardas is 0. A null file, any failed write, or a failed save or
        /// final write returns ERRO_ENVIAR_COMANDO; a value Convert.ToInt32 cannot parse ends in
        /// the catch with the same code.
        /// </summary>
        public int RestaurarPadrao(Brarerix.Util.IniFile arquivoConfiguracaoBio, int quantidadeTemplatesCadastardas) {
            // Configurar padrões
            int erros = 0;
            int resposta = 0;
            // Progress increment for the Timeout write. It becomes 4 when the four
            // template-related writes are skipped, so that this one write advances the bar for
            // them.
            int passoinc = 1;
            logEventos.AdicionarInformacao(String.Format("Iniciando o processo de restauração padrão do equipamento {0}.", numeroEquipamento));
            ConfigurarProgresso(26, "Gravando as configurações...");
            try {
                if (arquivoConfiguracaoBio != null) {
                    String temp;
                    if (quantidadeTemplatesCadastardas == 0) {
                        //Apenas se não tiver usuários, pois alterar estes parâmetros ocasiona em problemas
                        temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "TemplateType", "$31");
                        // Return codes are OR-ed together, so any nonzero result leaves erros
                        // nonzero while the remaining parameters are still written.
                        erros |= EscreverParametroBio((byte)ParametrosSuprema.prmTYPE_OF_TEMPLATE, temp);

                        temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "EncryptionMode", "$30");
                        erros |= EscreverParametroBio((byte)ParametrosSuprema.prmENCRYPTION_MODE, temp);

                        temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "EnrollMode", "$42");
                        erros |= EscreverParametroBio((byte)ParametrosSuprema.prmENROLL_MODE, temp); //Default Dual Scan

                        temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "TemplateSize", "384");
                        erros |= EscreverParametroBio((byte)ParametrosSuprema.prmTEMPLATE_SIZE, temp);
                    } else {
                        passoinc = 4;
                    }

                    temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "Timeout", "$44");
                    erros |= EscreverParametroBio((byte)ParametrosSuprema.prmTIMEOUT, temp, passoinc);

                    temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "SecurityLevel", "$50");
                    erros |= EscreverParametroBio((byte)ParametrosSuprema.prmSECURITY_LEVEL, temp);

                    temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "ImageFormat", "$31");
                    erros |= EscreverParametroBio((byte)ParametrosSuprema.prmIMAGE_FORMAT, temp);

                    temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "ModuleID", "$01");
                    erros |= EscreverParametroBio((byte)ParametrosSuprema.prmDEVICE_ID, temp);

                    temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "SendScanSuccess", "$31");
                    erros |= EscreverParametroBio((byte)ParametrosSuprema.prmENABLE_SCAN_SUCCESS, temp);

                    temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "ASCII", "$30");
                    erros |= EscreverParametroBio((byte)ParametrosSuprema.prmBAUD_RATE, temp);

                    temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "RotateImage", "$30");
                    erros |= EscreverParametroBio((byte)ParametrosSuprema.prmENABLE_ROT_IMAGE, temp);

                    temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "Rotation", "$33");
                    erros |= EscreverParametroBio((byte)ParametrosSuprema.prmROT_ANGLE, temp);

                    temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "Sensitivity", "$37");
                    erros |= EscreverParametroBio((byte)ParametrosSuprema.prmSENSITIVITY, temp);

                    temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "ImageQuality", "$31");
                    erros |= EscreverParametroBio((byte)ParametrosSuprema.prmIMAGE_QUALITY, temp);

                    temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "AutoResponse", "$31");
                    erros |= EscreverParametroBio((byte)ParametrosSuprema.prmAUTO_RESPONSE, temp);

                    temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "NetworkMode", "$30");
                    erros |= EscreverParametroBio((byte)ParametrosSuprema.prmNETWORK_MODE, temp);

                    temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "ProvisionalEnroll", "$30");
                    erros |= EscreverParametroBio((byte)ParametrosSuprema.prmENABLE_PROVISIONAL, temp);

                    temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "PassWhenEmpty", "$30");
                    erros |= EscreverParametroBio((byte)ParametrosSuprema.prmPWR_WHEN_EMPTY, temp);

                    temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "ResponseDelay", "$30");
                    erros |= EscreverParametroBio((byte)ParametrosSuprema.prmRESPONSE_DELAY, temp);

                    temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "MatchingTimeout", "$3a");
                    erros |= EscreverParametroBio((byte)ParametrosSuprema.prmMATCHING_TIMEOUT, temp);

                    temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "EnrollDisplacement", "$31");
                    erros |= EscreverParametroBio((byte)ParametrosSuprema.prmENROLL_DISPLACEMENT, temp);

                    temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "LightingCondition", "$30");
                    erros |= EscreverParametroBio((byte)ParametrosSuprema.prmLIGHTING_CONDITION, temp);

                    temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "FreeScanDelay", "$31");
                    erros |= EscreverParametroBio((byte)ParametrosSuprema.prmFREE_SCAN_DELAY, temp);

                    temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "FastMode", "$36");
                    erros |= EscreverParametroBio((byte)ParametrosSuprema.prmFAST_MODE, temp);

                    temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "Watchdog", "$31");
                    erros |= EscreverParametroBio((byte)ParametrosSuprema.prmWDOG_TIMER, temp);

                    temp = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "FreeScan", "$31");
                    erros |= EscreverParametroBio((byte)ParametrosSuprema.prmFREE_SCAN, temp);
                } else {
                    SetProgress("Erro ao carregar a informação padrão da biometria.");
                    return Constantes.ERRO_ENVIAR_COMANDO;
                }

                if (erros != 0) {
                    SetProgress("Não foi possível alterar os parâmetros do leitor biométrico.");
                    logEventos.AdicionarErro("Ocorreram erros ao tentar alterar os parâmetros do leitor biométrico.");
                    return Constantes.ERRO_ENVIAR_COMANDO;
                }

                // Salva parametros
                resposta = SalvarParametros();
                // Free scan is switched off after the save, so this write is not part of the
                // SalvarParametros call; its result is combined with the save's result in the
                // check below.
                erros = EscreverParametro((byte)ParametrosSuprema.prmFREE_SCAN, (int)RetornoComandosSuprema.dataOff);
                if (resposta != 0 || erros != 0) {
                    SetProgress("Não foi possível salvar as configurações padrão no leitor biométrico.");
                    logEventos.AdicionarErro("Ocorreram erros ao tentar salvar as configurações padrão no leitor biométrico.");
                    return Constantes.ERRO_ENVIAR_COMANDO;
                }

                return Constantes.ERRO_SUCESSO;
            } catch (Exception e) {
                logEventos.AdicionarExcecao("Ocorreram erros ao tentar restaurar as configurações padrão no leitor biométrico.", e);
                SetProgress("Ocorreram erros ao tentar restaurar as configurações padrão no leitor biométrico.");
                return Constantes.ERRO_ENVIAR_COMANDO;
            }
        }

        /// <summary>
        /// Parses a file written by GravarArquivoUsuarios into usuariosBio. It checks the marker
        /// and reads the user count and template size from the header, then walks the per-user
        /// records and passes each ID, template count and template bytes to AdicionaUsuario. The
        /// admin, security and byte-sum fields are skipped. A bad marker, a total-template mismatch
        /// or any exception, such as reading past the end of a short file, is logged and returns
        /// false.
        /// </summary>
        public bool CarregarUsuariosArquivo(FileStream arquivo, UsuariosBio usuariosBio) {
            byte[] buffer = new byte[arquivo.Length];
            byte[] bufTemp = new byte[4];

            try {
                // The whole file is read into memory with one Read call of arquivo.Length bytes.
                arquivo.Read(buffer, 0, (int)arquivo.Length);

                // Cabeçalho
                Array.Copy(buffer, 0, bufTemp, 0, 4);
                int valTemp = BitConverter.ToInt32(bufTemp, 0);

                // BitConverter reads in the machine's byte order; on a little-endian machine the
                // marker bytes 4F 3F 2F 1F give 0x1F2F3F4F.
                if (valTemp != 0x1F2F3F4F) {
                    logEventos.AdicionarErro(String.Format("O arquivo, {0}, de backup esta inválido.", arquivo.Name.ToString()));
                    return false;
                }

                // Ler quantidade de usuários
                Array.Copy(buffer, 4, bufTemp, 0, 4);
                int quantUsuarios = BitConverter.ToInt32(bufTemp, 0);

                // Tamanho de cada template
                Array.Copy(buffer, 12, bufTemp, 0, 4);
                // The payload length at offset 16 is not read; record offsets are computed from
                // the counts instead.
                usuariosBio.TamanhoTemplate = BitConverter.ToInt32(bufTemp, 0);

                int iDigital;
                int userId;
                int templatesPorUsuario;
                // Records start right after the 20-byte header.
                int offSetFile = 20;
                for (iDigital = 0; iDigital < quantUsuarios; iDigital++) {
                    //Pega o Id do usuario
                    bufTemp = new byte[4];
                    // A fresh 4-byte buffer is needed because the previous iteration replaced
                    // bufTemp with a template-sized array.
                    Array.Copy(buffer, offSetFile, bufTemp, 0, bufTemp.Length);
                    userId = BitConverter.ToInt32(bufTemp, 0);

                    // Quantidade de templates que este usuario possui
                    Array.Clear(bufTemp, 0, bufTemp.Length);
                    Array.Copy(buffer, offSetFile + 8, bufTemp, 0, bufTemp.Length);
                    // Reads the NumOfTemplates byte together with the three zero bytes after it,
                    // which gives the count as a 32-bit value.
                    templatesPorUsuario = BitConverter.ToInt32(bufTemp, 0);

                    // Ler e tratar os templates puros
                    bufTemp = new byte[templatesPorUsuario * usuariosBio.TamanhoTemplate];
                    // Each user's templates are copied into a new array of count × template size
                    // bytes, which AdicionaUsuario receives.
                    Array.Copy(buffer, offSetFile + 16, bufTemp, 0, bufTemp.Length);
                    usuariosBio.AdicionaUsuario(userId, templatesPorUsuario, bufTemp);

                    // Moves past the record and its templates: 2 templates of 384 bytes advance
                    // the offset by 16 + 768 = 784.
                    offSetFile += (16 + (templatesPorUsuario * usuariosBio.TamanhoTemplate));
                }

                // Ler dados utéis do arquivo de backup
                Array.Copy(buffer, 8, bufTemp, 0, 4);
                // The header's total-template count at offset 8 must match the total usuariosBio
                // reports after all records have been added.
                if (usuariosBio.QuantidadeTemplatesListaUsr != BitConverter.ToInt32(bufTemp, 0)) {
                    logEventos.AdicionarErro(String.Format("Quantidade de templares lidas é diferente da informada no para o arquivo {0}.", arquivo.Name.ToString()));
                    return false;
                }
                return true;
            } catch (Exception e) {
                logEventos.AdicionarExcecao(String.Format("Erro ao ler o arquivo de backup {0}", arquivo.Name.ToString()), e);
                return false;
            }
        }

        /// <summary>
        /// Writes the low- or high-resolution enroll mode to prmENROLL_MODE, reports two progress
        /// steps either way, and returns EscreverParametro's code.
        /// </summary>
        public int GravarResolucao(bool baixaResolucao) {            
            int resolucao;
            ConfigurarProgresso(2, "Gravando a resolução...");
            
            // Atualiza o parametro
            if (baixaResolucao) // low resolution
            {
                resolucao = (int)RetornoComandosSuprema.dataEnrollModeLowRes;
            }else // high resolution
            {
                resolucao = (int)RetornoComandosSuprema.dataEnrollModeHighRes;
            }
            SetProgress(1, "Gravando a resolução...");          
            int retorno = EscreverParametro((byte)ParametrosSuprema.prmENROLL_MODE, resolucao);

            if (retorno != 0) {
                SetProgress("Erro ao configurar a resolução do leitor biométrico");
                logEventos.AdicionarErro("Ocorreram erros ao tentar configurar a resolução do leitor biométrico.");                
            }
            SetProgress(1, "Gravando a resolução...");
            return retorno;
        }

        /// <summary>
        /// Reads every user's templates from the module into usuariosBioBackup and, if all were
        /// read, writes the backup file with GravarArquivoUsuarios. The response delay starts at
        /// 0x31. A failed read raises it one step, up to 0x3A, and retries the same user; more than
        /// 30 successes in a row at a raised delay lower it again. The delay is restored to
        /// usuariosBioBackup.ResponseDelay before the result is decided, and the method returns 0
        /// on success and ERRO_ENVIAR_COMANDO otherwise.
        /// </summary>
        public int CriarBackup(object usuariosBioBKPObj, FileStream arquivoBackup, bool exportacaoDigitais = false) {
            UsuariosBio usuariosBioBackup = (UsuariosBio)usuariosBioBKPObj;
            int templateSize;
            byte[] templateData;
            int codigoErro = 0xff;
            int iUsuario = 0;
            int numErros = 0;
            int templatesSuporte = 0;
            int tentativasTotal = 10;
            int reduzirResDelay = 30;
            // reduzirResDelay is a decimal count of successes, while normalResDelay is the delay
            // value 0x31 written to the module.
            int normalResDelay = 0x31;
            try {
                int responseDelay = usuariosBioBackup.ResponseDelay;

                // The delay is forced to 0x31 at the start, whatever value the module reported.
                if (responseDelay != normalResDelay) {
                    responseDelay = normalResDelay;
                    EscreverParametro((byte)ParametrosSuprema.prmRESPONSE_DELAY, responseDelay);
                }

                logEventos.AdicionarInformacao(String.Format("Iniciando o Backup do equipamento {0}.", numeroEquipamento));

                while (iUsuario < usuariosBioBackup.QuantidadeUsuarios) {
                    // numErros only counts failures at the 0x3A cap or failed delay writes, and
                    // every successful read resets it. A user that keeps failing from 0x31 is
                    // tried 9 times while the delay climbs to 0x3A, then 11 more times at the cap
                    // before the loop gives up.
                    if (numErros > tentativasTotal)
                        break;

                    codigoErro = LerTemplates(usuariosBioBackup[iUsuario].UserID, out templateSize, out templateData);
                    if (codigoErro == Constantes.ERRO_SUCESSO) {

                        usuariosBioBackup[iUsuario].TemplatesData = templateData;
                        numErros = 0;
                        // templatesSuporte counts successes since the last failure or delay
                        // reduction. A reduction needs more than 30 of them and a delay above
                        // 0x31, and a failed write puts the local value back.
                        templatesSuporte++;
                        iUsuario++;
                        SetProgress(1, String.Format("Lendo digital {0}/{1}", iUsuario, usuariosBioBackup.QuantidadeUsuarios));

                        // Ajusta response delay 
                        if (templatesSuporte > reduzirResDelay && responseDelay > normalResDelay) {
                            templatesSuporte = 0;
                            responseDelay--;
                            logEventos.AdicionarInformacao(String.Format("Backup Biometria: Alterando ResponseDelay. Valor: 0x{0:x2}", responseDelay));
                            codigoErro = EscreverParametro((byte)ParametrosSuprema.prmRESPONSE_DELAY, responseDelay);
                            if (codigoErro != Constantes.ERRO_SUCESSO) {
                                responseDelay++;
                            }
                        }
                    } else {
                        templatesSuporte = 0;
                        if (responseDelay < 0x3A) {
                            responseDelay++;

                            logEventos.AdicionarInformacao(String.Format("Backup Biometria: Alterando ResponseDelay. Valor: 0x{0:x2}", responseDelay));
                            codigoErro = EscreverParametro((byte)ParametrosSuprema.prmRESPONSE_DELAY, responseDelay);
                            if (codigoErro != Constantes.ERRO_SUCESSO) {
                                logEventos.AdicionarErro(String.Format("Não foi possível alterar o ResponseDelay do equipamento {0}. Erro: 0x{1:x2}", numeroEquipamento, codigoErro));
                                numErros++;
                            }
                        } else {
                            numErros++;
                            logEventos.AdicionarErro(String.Format("Backup Biometria: numErros: {0}", numErros));
                        }

                    }
                }

                // Reset reponse delay   
                EscreverParametro((byte)ParametrosSuprema.prmRESPONSE_DELAY, usuariosBioBackup.ResponseDelay);

                // iUsuario reaches the user count only when every user was read; otherwise it
                // indexes the user that failed, which the log names.
                if (iUsuario >= usuariosBioBackup.QuantidadeUsuarios) {
                    SetProgress(0, "Gravando arquivo de backup das digitais...");
                    if (GravarArquivoUsuarios(arquivoBackup, usuariosBioBackup))
                        return 0;
                    else {
                        SetProgress("Erro no backup das digitais do leitor biométrico");
                        logEventos.AdicionarErro("Erro na gravação do arquivo de backup das digitais do leitor biométrico.");
                        return Constantes.ERRO_ENVIAR_COMANDO;
                    }
                } else {
                    SetProgress(0, "Erro no backup das digitais do leitor biométrico");
                    logEventos.AdicionarErro(String.Format("Erro na leitura dos templates do usuário de ID {0}. Número de Erros: {1}; Cod. Erro: 0x{2:x2}", usuariosBioBackup[iUsuario].UserID, numErros, codigoErro));
                    return Constantes.ERRO_ENVIAR_COMANDO;
                }
            } catch (Exception e) {
                logEventos.AdicionarExcecao("Ocorreram erros ao tentar realizar o backup das digitais do leitor biométrico.", e);
                SetProgress("Erro no backup das digitais do leitor biométrico");
                return Constantes.ERRO_ENVIAR_COMANDO;
            }
        }

        /// <summary>
        /// Writes the users in usuariosBioRestaurar to the module. It first sets template type,
        /// template size and enroll mode from the backup, saves them and turns off scan-success
        /// replies, returning ERRO_ENVIAR_COMANDO if any of these fails. Users are then written one
        /// by one with GravarTemplates, under the same response-delay retry scheme as CriarBackup
        /// but starting at dataResponseDelay. A user whose write failed is deleted before it is
        /// written again.
        /// </summary>
        public int RestauraBKPDigitais(object usuariosBioRestaurarObj, string fileName) {
            UsuariosBio usuariosBioRestaurar = (UsuariosBio)usuariosBioRestaurarObj;
            int retorno = 0xff;
            int response;
            int iUsuario = 0;
            int numErros = 0;
            int templatesSuporte = 0;
            int tentativasTotal = 10;
            int reduzirResDelay = 30;
            int normalResDelay = (int)RetornoComandosSuprema.dataResponseDelay;
            string bufNomeArq = "";
            try {
                logEventos.AdicionarInformacao(String.Format("Iniciando a restauração de digitais do equipamento {0}.", numeroEquipamento));

                // These three are set before SalvarParametros, so the saved module configuration
                // matches the templates about to be written.
                if (EscreverParametro((byte)ParametrosSuprema.prmTYPE_OF_TEMPLATE, usuariosBioRestaurar.TipoTemplate) != Constantes.ERRO_SUCESSO) {
                    SetProgress("Não foi possível configurar o leitor biométrico.");
                    return Constantes.ERRO_ENVIAR_COMANDO;
                }
                if (EscreverParametro((byte)ParametrosSuprema.prmTEMPLATE_SIZE, usuariosBioRestaurar.TamanhoTemplate) != Constantes.ERRO_SUCESSO) {
                    SetProgress("Não foi possível configurar o leitor biométrico.");
                    return Constantes.ERRO_ENVIAR_COMANDO;
                }
                if (EscreverParametro((byte)ParametrosSuprema.prmENROLL_MODE, usuariosBioRestaurar.EnrollMode) != Constantes.ERRO_SUCESSO) {
                    SetProgress("Não foi possível configurar o leitor biométrico.");
                    return Constantes.ERRO_ENVIAR_COMANDO;
                }

                // Salva parametros
                if (SalvarParametros() != Constantes.ERRO_SUCESSO) {
                    SetProgress("Não foi possível salvar as configurações no leitor biométrico.");
                    return Constantes.ERRO_ENVIAR_COMANDO;
                }

                // Desabilita o envio de scan success
                if (EscreverParametro((byte)ParametrosSuprema.prmENABLE_SCAN_SUCCESS, (int)RetornoComandosSuprema.dataOff) != Constantes.ERRO_SUCESSO) {
                    SetProgress("Não foi possível configurar o leitor biométrico.");
                    return Constantes.ERRO_ENVIAR_COMANDO;
                }
                // If the backup's recorded delay differs from dataResponseDelay, the module is set
                // to dataResponseDelay for the transfer; the recorded value is written back after
                // the loop.
                response = usuariosBioRestaurar.ResponseDelay;

                if (response != normalResDelay) {
                    response = normalResDelay;
                    EscreverParametro((byte)ParametrosSuprema.prmRESPONSE_DELAY, response);
                }

                // Index of the user whose last write failed; -1 means none yet.
                int ultimaDigitalReiniciar = -1;
                SetProgress("Restaurando digitais...");
                while (iUsuario < usuariosBioRestaurar.QuantidadeUsuarios) {
                    if (numErros > tentativasTotal)
                        break;

                    // A retry first removes whatever the failed attempt left for this ID.
                    // ApagarUsuario accepts flgCMD_NO_USER, so the delete succeeds even if nothing
                    // was stored.
                    if (iUsuario == ultimaDigitalReiniciar) {
                        logEventos.AdicionarInformacao(String.Format("Apagando digital do usuário {0}", usuariosBioRestaurar[iUsuario].UserID));
                        retorno = ApagarUsuario(usuariosBioRestaurar[iUsuario].UserID);
                        if (retorno == Constantes.ERRO_SUCESSO)
                            retorno = GravarTemplates(usuariosBioRestaurar[iUsuario].UserID, usuariosBioRestaurar.TamanhoTemplate, usuariosBioRestaurar[iUsuario].TemplatesData);
                    } else {
                        retorno = GravarTemplates(usuariosBioRestaurar[iUsuario].UserID, usuariosBioRestaurar.TamanhoTemplate, usuariosBioRestaurar[iUsuario].TemplatesData);
                    }

                    if (retorno == Constantes.ERRO_SUCESSO) {
                        numErros = 0;
                        iUsuario++;
                        SetProgress(1);

                        // As in CriarBackup, more than 30 successes in a row at a raised delay
                        // lower it one step, and a failed write restores the local value.
                        templatesSuporte++;
                        // Ajusta response delay 
                        if (templatesSuporte > reduzirResDelay && response > normalResDelay) {
                            templatesSuporte = 0;
                            response--;
                            logEventos.AdicionarInformacao(String.Format("Restore Biometria: Alterando ResponseDelay. Valor: 0x{0:x2}", response));
                            retorno = EscreverParametro((byte)ParametrosSuprema.prmRESPONSE_DELAY, response);
                            if (retorno != Constantes.ERRO_SUCESSO) {
                                response++;
                            }
                        }

                    } else { // Guardar variável para quando tiver alguma falha, apaga a digital atual e envia ela novamente
                        // Remembering the index makes the next pass delete this user before
                        // rewriting it, since iUsuario did not advance.
                        ultimaDigitalReiniciar = iUsuario;
                        templatesSuporte = 0;
                        // Raising the delay up to 0x3A does not count as an error. Only failures
                        // at the cap or failed delay writes add to numErros, and more than
                        // tentativasTotal of them end the loop.
                        if (response < 0x3A) {
                            response++;

                            logEventos.AdicionarInformacao(String.Format("Restore Biometria: Alterando ResponseDelay. Valor: 0x{0:x2}", response));
                            retorno = EscreverParametro((byte)ParametrosSuprema.prmRESPONSE_DELAY, response);
                            if (retorno != Constantes.ERRO_SUCESSO) {
                                logEventos.AdicionarErro(String.Format("Não foi possível alterar o ResponseDelay do equipamento {0}. Erro: 0x{1:x2}", numeroEquipamento, retorno));
                                numErros++;
                            }
                        } else {
                            numErros++;
                            logEventos.AdicionarErro(String.Format("Restore Biometria: numErros: {0}", numErros));
                        }

                    }
                }

                // Reseta o response delay
                EscreverParametro((byte)ParametrosSuprema.prmRESPONSE_DELAY, usuariosBioRestaurar.ResponseDelay);

                // Any user left unwritten fails the whole restore; the log reports the ID where it
                // stopped and the last result code.
                if (iUsuario < usuariosBioRestaurar.QuantidadeUsuarios) {
                    SetProgress("Erro na restauração das digitais do leitor biométrico");
                    logEventos.AdicionarErro(String.Format("Erro na gravação dos templates do usuário de ID {0}. Número de Erros: {1}; Cod. Erro: 0x{2:x2}", usuariosBioRestaurar[iUsuario].UserID, numErros, retorno));
                    return Constantes.ERRO_ENVIAR_COMANDO;
                } else
                    logEventos.AdicionarInformacao(String.Format("A restauração de digitais do equipamento {0} foi realizada com sucesso.", numeroEquipamento));

                return Constantes.ERRO_SUCESSO;
            } catch (Exception e) {
                logEventos.AdicionarExcecao(String.Format("Erro ao ler o arquivo de backup {0}", bufNomeArq), e);
                SetProgress("Erro ao ler o arquivo de backup.");
                return Constantes.ERRO_ENVIAR_COMANDO;
            }
        }

        public int AtualizaFirmware(FileStream arquivoFirmware) {
            SetProgress("Não implementado. Favor entrar em contato com o suporte técnico.");
            return Constantes.ERRO_ENVIAR_COMANDO;
        }

        public int PersonalizaLeitorBio(string valorPersonalizado) {
            SetProgress("Não implementado. Favor entrar em contato com o suporte técnico.");
            return Constantes.ERRO_ENVIAR_COMANDO;
        }

        public int GravarUsuarioDB(Byte[] registro) {
            SetProgress("Não implementado. Favor entrar em contato com o suporte técnico.");
            return Constantes.ERRO_ENVIAR_COMANDO;
        }
        #endregion

    }

}
