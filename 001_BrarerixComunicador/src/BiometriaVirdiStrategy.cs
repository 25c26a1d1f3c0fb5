/*
 * Drives a fingerprint reader over a packet link: each command is framed by the protocoloBio
 * packet builder, sent on channel 1 of protocoloPac, and paired with its reply, which arrives on
 * the link's event callbacks. TratarRetorno records the link acknowledgement.
 * TratarPacoteRecebidoBio hands a reply packet to the caller that armed the
 * aguardandoRespostaComando flag. The sending thread busy-polls these shared flags against one
 * timer. ConfiguraClasse must run before any command, and Finalizar detaches the handlers and ends
 * use of the instance. On top of this sit multi-packet transfers for user lists and template
 * backup and restore, firmware upload, and the backup and export file formats.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Brarerix.Net;
using Brarerix.Net.Protocolo;
using Brarerix.Util;
using Brarerix.LogEventos;

namespace Brarerix.Comunicador 
{
    /// <summary>
    /// Only one command can be in flight at a time. The busy flag enviandoPacote, the single timer
    /// tmrLocal, the one reply slot retornoComandoVirdi and the single packet in protocoloBio are
    /// all shared. A second caller that starts while a send is running gets ERR_RESPOSTA_OCUPADO.
    /// </summary>
    internal class BiometriaVirdiStrategy : StrategyBiometria
    {
        /// <summary>
        /// Status codes returned by the command methods. SUCESSO is 0, which lets RestaurarPadrao
        /// OR several results together and still test the total against SUCESSO. Device error codes
        /// read from Pacote.ErroCode are compared against the same SUCESSO.
        /// </summary>
        private const int SUCESSO = 0, ERR_DESCONHECIDO = 2, ERR_TIMEOUT = 3, ERR_RESPOSTA_INVALIDA = 33, ERR_RESPOSTA_OCUPADO = 34, ERR_RESPOSTA_EQUIP_SEM_LOGIN = 35;
        /// <summary>
        /// Callback that LerDadosPacotes invokes once per data packet. It receives the packet count
        /// announced by the reader, the index of the current packet (the first data packet is 1)
        /// and the unpacked packet. Any nonzero result stops the transfer and is returned to the
        /// caller.
        /// </summary>
        internal delegate int DadosPacote(int quantidadePacotesReceber,
                                int quantidadePacotesRecebido,
                                ref PacoteVirdi pacoteVirdi);
        #region Atributos
        /// <summary>
        /// NAO, SIM and INDEFINIDO are the three states of usaProtocoloNovoVirdi. INDEFINIDO (10)
        /// is also the retry limit in OnOffBiometricReader, CriarBackup and RestauraBKPDigitais.
        /// ApagarUsuario also accepts a device error code equal to it as success.
        /// </summary>
        private const int NAO = 0;
        private const int SIM = 1;
        private const int INDEFINIDO = 10;
        /// <summary>
        /// Becomes SIM when the firmware value read by CMD_GET_VALUE is 0x263207 and NAO for other
        /// accepted values; it stays INDEFINIDO until a firmware check runs. It selects the record
        /// layouts in ReadInfoBiometricReader, ListaUsuariosPacote, LerTemplatesPacotes and
        /// GravarTemplatesPacotesDigital.
        /// </summary>
        private int usaProtocoloNovoVirdi = INDEFINIDO;
        private ProtocoloPacotes protocoloPac;
        private ProtocoloVirdi protocoloBio;
        /// <summary>
        /// Timer shared by EnviaPacoteEquipamento and EsperarResposta. Each restarts it with
        /// Inicializar, so the two waits must not run at the same time.
        /// </summary>
        private TimeCount tmrLocal;
        private UsuarioBiometriaDelegate onUsuarioBiometria;
        /// <summary>
        /// Serializes TratarPacoteRecebidoBio when the link raises packets on several threads; that
        /// handler is the only place that takes it.
        /// </summary>
        private Mutex mtx = new Mutex();
        private string numeroEquipamento;
        /// <summary>
        /// Busy flag holding 0 or 1, claimed by compare-and-swap in EnviaPacoteEquipamento. A
        /// second sender that arrives while one is sending gets ERR_RESPOSTA_OCUPADO instead of
        /// interleaving its packets.
        /// </summary>
        private int enviandoPacote;
        /// <summary>
        /// User record reused for every entry that ListarUsuarios reports. ListaUsuariosPacote
        /// overwrites it and passes the same object to onUsuarioBiometria each time.
        /// </summary>
        private DadosUsuarios dadosUsuarios;
        private Log logEventos;

        /// <summary>
        /// Result of the last timer poll, shared by both wait loops just as tmrLocal is.
        /// </summary>
        private bool TimeOut;
        /// <summary>
        /// respostaConfirmacaoEnviaPacote goes from 0 to 1 in TratarRetorno when the link
        /// acknowledges a send, and back to 0 when EnviaPacoteEquipamento finishes. pacoteRetornos
        /// holds the status carried by that acknowledgement.
        /// </summary>
        private RetornoRecebimentoPacote retornoRecebimentoPacote;
        private ProgressoBiometriaDelegate onProgressoBiometria;
        private ProgressoBiometriaDelegate onConfiguraProgresso;
        /// <summary>
        /// Reply hand-off slot. aguardandoRespostaComando is 1 while a caller waits, and the
        /// receiver sets it to 0 after storing dadosRecebidos. comandoEsperado is the command byte
        /// the reply must carry.
        /// </summary>
        private RetornoComandoRequisicao retornoComandoVirdi;
        /// <summary>
        /// Milliseconds allowed for ACK and reply waits. It is also the number of 1 ms sleeps the
        /// receiver waits for a caller to arm the reply flag. ConfiguraClasse replaces the 5000
        /// default.
        /// </summary>
        private int ESPERA_RESPOSTA = 5000;
        #endregion

        #region Métodos Privados
        /// <summary>
        /// Runs on the link's acknowledgement event. The status is written before the flag is
        /// raised, because EnviaPacoteEquipamento reads the status as soon as the flag turns 1. The
        /// compare-and-swap raises the flag only when it is 0.
        /// </summary>
        private void TratarRetorno(PacoteRetornos retorno)
        {
            retornoRecebimentoPacote.pacoteRetornos = retorno;
            Interlocked.CompareExchange(ref retornoRecebimentoPacote.respostaConfirmacaoEnviaPacote, 1, 0);
        }
        #endregion

        #region Métodos Públicos
        /// <summary>
        /// Detaches both handlers, then drops the link, packet builder, timer, log and mutex. Any
        /// command issued afterwards finds these fields null, so this must follow the last command.
        /// </summary>
        public void Finalizar()
        {
            protocoloPac.OnRecebeRetorno -= new PacoteRetornoRecebidoDelegate(TratarRetorno);
            protocoloPac.OnRecebePacote -= new PacoteRecebidoDelegate(TratarPacoteRecebidoBio);
            protocoloPac = null;
            tmrLocal = null;
            logEventos = null;
            protocoloBio = null;
            mtx.Close();
            mtx = null;
        }
        
        /// <summary>
        /// Runs for each packet the link delivers, and only channel 1 is handled. A 20-byte packet
        /// starting with 0x02, 0x56 is logged and dropped. Any other packet is held until a caller
        /// arms aguardandoRespostaComando, because EnviarComandoBiometria arms it only after the
        /// send returns and a fast reply can arrive first. The hold lasts ESPERA_RESPOSTA sleeps of
        /// 1 ms each, so at least roughly that many milliseconds; an unclaimed packet is then
        /// discarded.
        /// </summary>
        private void TratarPacoteRecebidoBio(Int16 protocolo, byte[] pacote)
        {
            // The mutex keeps two deliveries from both seeing the flag armed and overwriting each
            // other's dadosRecebidos. It is released in finally, which also covers the early
            // return.
            mtx.WaitOne();
            try
            {
                if (protocolo == 1)
                {
                    if (((pacote[1] == 0x56) && (pacote[0] == 0x02)) && (pacote.Length == 20))
                    {
                        logEventos.AdicionarErro("BIO_VIRDI_CMD_IS");
                        Thread.Sleep(1);
                    }
                    else
                    {
                        for (int espera = 0; retornoComandoVirdi.aguardandoRespostaComando == 0 && espera < ESPERA_RESPOSTA; espera++) Thread.Sleep(1);
                        if (retornoComandoVirdi.aguardandoRespostaComando == 0) return; // Ninguém espera por este pacote: descarta
                        if (pacote == null) logEventos.AdicionarErro("Pacote NULL.");
                        retornoComandoVirdi.dadosRecebidos = pacote;
                        // The data is stored first and the flag cleared second. EsperarResposta
                        // stops polling when the flag reads 0, so it then finds dadosRecebidos
                        // already filled.
                        Interlocked.CompareExchange(ref retornoComandoVirdi.aguardandoRespostaComando, 0, 1);
                    }
                }
                else
                {
                    // Packets on other channels are ignored.
                    Thread.Sleep(1);
                }
            }
            finally
            {
                mtx.ReleaseMutex();
            }
        }
        #region Implementação Modelo Estratégia
        /// <summary>
        /// Returns SUCESSO without reading anything; the ref arguments are left as they were passed
        /// in.
        /// </summary>
        public int lerDigitaisUsuario(Funcionario cracha, ref String[] templatesIndividuias, ref String templatesConcatenados, ref int quantDigitaisTemplate)
        {
            return SUCESSO;
        }

        /// <summary>
        /// Returns ERR_DESCONHECIDO for every input. In this class templates are written through
        /// GravarUsuarioDB and RestauraBKPDigitais.
        /// </summary>
        public int GravarTemplate(string crachaUsuario, String[] templates)
        {
            return ERR_DESCONHECIDO;
        }

        /// <summary>
        /// Returns ERR_DESCONHECIDO for every input. In this class single users are removed by
        /// ApagarUsuario, which GravarUsuarioDB and RestauraBKPDigitais call.
        /// </summary>
        public int ExcluirDigitaisUsuario(string idUsuario)
        {
            return ERR_DESCONHECIDO;
        }

        #endregion

        #endregion
        /// <summary>
        /// Sends one framed packet on channel 1. When aguardaACK is set, it busy-polls until
        /// TratarRetorno reports the link acknowledgement or ESPERA_RESPOSTA ms pass. The
        /// acknowledgement status maps to SUCESSO, ERR_RESPOSTA_OCUPADO,
        /// ERR_RESPOSTA_EQUIP_SEM_LOGIN or ERR_RESPOSTA_INVALIDA. A timeout gives ERR_TIMEOUT, and
        /// a send exception or a null link gives ERR_DESCONHECIDO. The reader's own reply packet is
        /// handled later, by EnviarComandoBiometria.
        /// </summary>
        private int EnviaPacoteEquipamento(byte[] pacote, bool aguardaACK)
        {
            // The compare-and-swap claims the busy flag atomically. When another send holds it,
            // this call returns before the try block, so its finally cannot release a flag this
            // call does not own.
            if (Interlocked.CompareExchange(ref this.enviandoPacote, 1, 0) == 1)
            {
                return ERR_RESPOSTA_OCUPADO;
            }
            try
            {
                if (protocoloPac != null)
                {
                    try
                    {
                        if (pacote != null)
                        {
                            // Byte 1 of the framed packet is taken as the command the reply must
                            // echo, and stale reply data is cleared. EnviarComandoBiometria may
                            // replace comandoEsperado afterwards.
                            retornoComandoVirdi.comandoEsperado = pacote[1];
                            retornoComandoVirdi.dadosRecebidos = null;
                        }
                        protocoloPac.EnviarPacote(1, pacote);
                    }
                    catch (Exception e)
                    {
                        logEventos.AdicionarExcecao(String.Format("Não foi possível enviar a requisição para o equipamento {0}.", numeroEquipamento), e);
                        return ERR_DESCONHECIDO;
                    }
                    // Even without an ACK wait, the finally block resets the acknowledgement flag,
                    // discarding any acknowledgement that arrived for this send.
                    if (!aguardaACK) return SUCESSO;
                    tmrLocal.Inicializar();
                    TimeOut = false;
                    // Busy loop with no sleep. It ends when the flag leaves 0 or when
                    // VerificarTimeOut returns true for ESPERA_RESPOSTA.
                    while ((retornoRecebimentoPacote.respostaConfirmacaoEnviaPacote == 0) && !TimeOut)
                    {
                        TimeOut = tmrLocal.VerificarTimeOut(ESPERA_RESPOSTA);
                    }

                    if (TimeOut)
                    {
                        // pacote can be null at this point, so the command byte is printed as 0 in
                        // that case.
                        logEventos.AdicionarErro(String.Format("Timeout no envio do comando Virdi {0} ao equipamento {1}.", pacote == null ? 0 : pacote[1], numeroEquipamento));
                        return ERR_TIMEOUT;
                    }

                    if (retornoRecebimentoPacote.pacoteRetornos == PacoteRetornos.Ok)
                    {
                        return SUCESSO;
                    }
                    else if (retornoRecebimentoPacote.pacoteRetornos == PacoteRetornos.EquipamentoOcupado)
                    {
                        logEventos.AdicionarErro(String.Format("O comando Virdi {0} enviado foi recebido, porém o equipamento {1} está ocupado.", pacote[1], numeroEquipamento));
                        return ERR_RESPOSTA_OCUPADO;
                    }
                    else if (retornoRecebimentoPacote.pacoteRetornos == PacoteRetornos.NaoLogadoEquipamento)
                    {
                        logEventos.AdicionarErro(String.Format("O comando Virdi {0} enviado foi recebido, porém não foi efetuado o login no equipamento {1}.", pacote[1], numeroEquipamento));
                        return ERR_RESPOSTA_EQUIP_SEM_LOGIN;
                    }
                    logEventos.AdicionarErro(String.Format("O conteúdo do comando Virdi {0} enviado para equipamento {1} esta inválido.", pacote[1], numeroEquipamento));
                    return ERR_RESPOSTA_INVALIDA;
                }
                else
                {
                    logEventos.AdicionarErro(string.Format("Classe BiometriaVirdi - Protocolo de Pacotes é NULL. Não é possível tratar a comunicação com o equipamento {0}.", numeroEquipamento));
                    return ERR_DESCONHECIDO;
                }
            }
            finally
            {
                // Both flags are released on every exit that got past the busy check. Clearing the
                // ACK flag makes the next send wait for a fresh acknowledgement, and clearing the
                // busy flag lets the next send start.
                Interlocked.CompareExchange(ref retornoRecebimentoPacote.respostaConfirmacaoEnviaPacote, 0, 1);
                Interlocked.CompareExchange(ref enviandoPacote, 0, 1);
            }
        }

        /// <summary>
        /// Busy-polls until TratarPacoteRecebidoBio clears aguardandoRespostaComando or the timeout
        /// passes. The caller must have armed the flag first; if it is already 0, this returns
        /// SUCESSO at once with whatever dadosRecebidos holds.
        /// </summary>
        private int EsperarResposta(int milisegundos)
        {
            try
            {
                tmrLocal.Inicializar();
                TimeOut = false;
                while ((retornoComandoVirdi.aguardandoRespostaComando == 1) && !TimeOut)
                {
                    TimeOut = tmrLocal.VerificarTimeOut(milisegundos);
                }

                if (TimeOut)
                {
                    // Disarming on timeout means a late reply is only held by the receiver, and it
                    // is dropped if no new wait is armed within the receiver's hold time.
                    Interlocked.CompareExchange(ref retornoComandoVirdi.aguardandoRespostaComando, 0, 1);
                    logEventos.AdicionarErro(String.Format("Timeout no recebimento da resposta do comando {0:x2} no equipamento {1}.", retornoComandoVirdi.comandoEsperado, numeroEquipamento));
                    return ERR_TIMEOUT;
                }

                return SUCESSO;
            }
            catch (Exception e)
            {
                logEventos.AdicionarExcecao("ERRO", e);
                return ERR_DESCONHECIDO;
            }
        }

        /// <summary>
        /// Builds one command in protocoloBio.Pacote, frames it, and sends it with a link ACK wait;
        /// it can then also wait for the reader's reply and validate it. The reply must unpack,
        /// carry comandoEsperado, and have ErroCode 0; otherwise an error code is returned.
        /// comandoEsperado is the sent command byte unless the caller passes one. On success with a
        /// reply, protocoloBio.Pacote holds the unpacked reply, and callers read its Param1,
        /// Param2, Wparametro or Dados from there.
        /// </summary>
        private int EnviarComandoBiometria(byte comando, int wParam, int param1, int param2, byte[] dadosExt, bool aguardaResposta, int tempoAguardaResposta, byte comandoEsperado = 0)
        {
            int retorno;
            byte[] pacote;
            byte stx = 0x02;
            protocoloBio.Pacote.Limpar();
            protocoloBio.Pacote.Comando = comando;
            protocoloBio.Pacote.Wparametro = wParam;
            protocoloBio.Pacote.Param1 = param1;
            protocoloBio.Pacote.Param2 = param2;
            protocoloBio.Pacote.Dados = dadosExt;

            // CMD_TEMPLATE_SEND, CMD_TEMPLATE_RSP and CMD_ENQ, the commands that open and step the
            // multi-packet transfers, are framed with start byte 0xa0. Every other command uses
            // 0x02.
            switch (comando)
            {
                case (byte)ComandoVirdi.CMD_TEMPLATE_SEND:
                case (byte)ComandoVirdi.CMD_TEMPLATE_RSP:
                case (byte)ComandoVirdi.CMD_ENQ:
                    stx = 0xa0;
                    break;
            }

            pacote = protocoloBio.Empacotar(stx);
            // Keeps the flag at 0 during the send. A packet arriving meanwhile is held by
            // TratarPacoteRecebidoBio and stored once the flag is armed after the send.
            Interlocked.CompareExchange(ref retornoComandoVirdi.aguardandoRespostaComando, 0, 1);
            retorno = EnviaPacoteEquipamento(pacote, true);
            // A caller-given expected command replaces the one EnviaPacoteEquipamento took from
            // the frame. This is for commands whose reply carries a different command, such as
            // CMD_TEMPLATE_RSP answered by CMD_ENQ.
            if (comandoEsperado != 0)
                retornoComandoVirdi.comandoEsperado = comandoEsperado;
            // The flag is armed even when the send failed or no reply is awaited, so the receiver
            // may store the next packet that arrives.
            Interlocked.CompareExchange(ref retornoComandoVirdi.aguardandoRespostaComando, 1, 0);
            if (retorno != SUCESSO)
            {
                logEventos.AdicionarInformacao(String.Format("<== O Comando 0x{0:x2} retornou 0x{1:x2} .", comando, retorno));
                return retorno;
            }

            if (aguardaResposta)
            {
                retorno = EsperarResposta(tempoAguardaResposta); 

                if (retorno != SUCESSO) return retorno;

                // The second argument selects between unpacking a header packet (false) and an
                // extended-data packet (true), the two cases that EsperaRespostaExtendida's log
                // texts distinguish.
                retorno = protocoloBio.Desempacotar(retornoComandoVirdi.dadosRecebidos, false);
                if (retorno != SUCESSO) return retorno;

                if (retornoComandoVirdi.comandoEsperado != protocoloBio.Pacote.Comando)
                {
                    logEventos.AdicionarErro(String.Format("Comando recebido diferente do comando esperado. Recebido {0:x2}, esperado {1:x2}.",
                        protocoloBio.Pacote.Comando, retornoComandoVirdi.comandoEsperado));
                    return ERR_DESCONHECIDO;
                }

                if (protocoloBio.Pacote.ErroCode != SUCESSO)
                {
                    logEventos.AdicionarErro(String.Format("Ocorreu um erro ao executar o comando 0x{0:x2}. Erro: 0x{1:x2}.", comando, protocoloBio.Pacote.ErroCode));
                    return ERR_DESCONHECIDO;
                }

            }

            return SUCESSO;
        }

        /// <summary>
        /// Same as the overload above, with the reply timeout set to ESPERA_RESPOSTA.
        /// </summary>
        private int EnviarComandoBiometria(byte comando, int wParam, int param1, int param2, byte[] dadosExt, bool aguardaResposta, byte comandoEsperado = 0)
        {
            return EnviarComandoBiometria(comando, wParam, param1, param2, dadosExt, aguardaResposta, ESPERA_RESPOSTA, comandoEsperado);
        }

        /// <summary>
        /// Reports progress only if a handler is set. SetProgress(String) passes -1 as the
        /// increment, so the handler gets text with no step, while SetProgress(int) passes an empty
        /// text.
        /// </summary>
        private void SetProgress(int increases, String textoProgresso)
        {
            if (onProgressoBiometria != null)
                onProgressoBiometria(increases, textoProgresso);
        }

        private void SetProgress(int increases)
        {
            SetProgress(increases, "");
        }
        private void SetProgress(String textoProgresso)
        {
            SetProgress(-1, textoProgresso);
        }

        /// <summary>
        /// Passes the total step count and a caption for the progress that SetProgress later
        /// advances; nothing happens when no handler is set.
        /// </summary>
        private void ConfigurarProgresso(int totalProgress, String textoProgresso)
        {
            if (onConfiguraProgresso != null)
                onConfiguraProgresso(totalProgress, textoProgresso);
        }

        /// <summary>
        /// Waits for one more packet of a multi-packet exchange without sending anything. It clears
        /// the old data, arms the flag, waits, and unpacks the packet as a header (tratarDadosExt
        /// false) or as extended data (true). On success the packet is in protocoloBio.Pacote.
        /// Timeouts and unpack failures are logged together with the kind of packet that was
        /// expected.
        /// </summary>
        private int EsperaRespostaExtendida(int milisegundos, bool tratarDadosExt)
        {
            int retorno;
            // Cleared so that only a packet stored during this wait can be unpacked.
            retornoComandoVirdi.dadosRecebidos = null;
            Interlocked.CompareExchange(ref retornoComandoVirdi.aguardandoRespostaComando, 1, 0);
            retorno = EsperarResposta(milisegundos);
            if (retorno != SUCESSO)
            {
                if(tratarDadosExt)
                    logEventos.AdicionarErro(String.Format("TimeOut na recepção do pacote extendido (dados). Erro: 0x{0:x2}.", retorno));
                else
                    logEventos.AdicionarErro(String.Format("TimeOut na recepção do pacote extendido (cabeçalho). Erro: 0x{0:x2}.", retorno));
                return retorno;
            }

            retorno = protocoloBio.Desempacotar(retornoComandoVirdi.dadosRecebidos, tratarDadosExt);
            if (retorno != SUCESSO)
            {
                if (tratarDadosExt)
                    logEventos.AdicionarErro(String.Format("Pacote extendido inválido (dados). Erro: 0x{0:x2}.", retorno));
                else
                    logEventos.AdicionarErro(String.Format("Pacote extendido inválido (cabeçalho). Erro: 0x{0:x2}.", retorno));
                return retorno;
            }
            return SUCESSO;
        }


        /// <summary>
        /// Sends a command with zero parameters, waits for its reply, and returns the reply's
        /// Param1 and Param2; both outs are 0 on any failure. With dadosExtendidos it also waits
        /// for an extended-data packet, and the outs then come from that later packet.
        /// </summary>
        public int LerParametro(byte comando, out int param1, out int param2, bool dadosExtendidos = false)
        {
            int retorno;
            param1 = 0;
            param2 = 0;
            retorno = EnviarComandoBiometria(comando, 0, 0, 0, null, true);
            if (retorno != SUCESSO)
            {
                logEventos.AdicionarErro(String.Format("Erro ao tentar ler o valor do comando 0x{0:x2} do leitor biométrico. Cod. Erro: 0x{1:x2}", comando, protocoloBio.Pacote.ErroCode));
                return retorno;
            }

            if (dadosExtendidos)
            {
                retorno = EsperaRespostaExtendida(ESPERA_RESPOSTA, dadosExtendidos);
                if (retorno != SUCESSO) return retorno;
            }

            param1 = protocoloBio.Pacote.Param1;
            param2 = protocoloBio.Pacote.Param2;

            return SUCESSO;
        }
        
        /// <summary>
        /// Parses the text value, writes it with EscreverParametro, and advances progress by
        /// incrementeValue whether or not the write succeeded. Text that does not parse throws from
        /// ConvertHexStringInteiro before anything is sent.
        /// </summary>
        private int EscreverParametroBio(byte codigoParametro1, String strValorParametro, int incrementeValue)
        {
            int valorParametro = ConvertHexStringInteiro(strValorParametro);
            int retorno = EscreverParametro(codigoParametro1, valorParametro);
            SetProgress(incrementeValue);
            return retorno;
        }

        /// <summary>
        /// Accepts three forms. Any '$' marks hex, and every '$' is removed: "$28" becomes 40.
        /// Otherwise any "0x" in either case marks hex and is removed after lowercasing: "0X1F"
        /// becomes 31. Otherwise the text is decimal: "40" stays 40. Invalid text throws
        /// FormatException and too large a value throws OverflowException; both are left to the
        /// caller.
        /// </summary>
        private int ConvertHexStringInteiro(String strValorParametro)
        {
            if (strValorParametro.IndexOf("$") != -1)
            {
                strValorParametro = strValorParametro.Replace("$", "");
                return Convert.ToInt32(strValorParametro, 16);
            }
            else if (strValorParametro.ToLower().IndexOf("0x") != -1)
            {
                strValorParametro = strValorParametro.ToLower().Replace("0x", "");            
                return Convert.ToInt32(strValorParametro, 16);
            }
            return Convert.ToInt32(strValorParametro);
        }

        /// <summary>
        /// Write with the default progress step of 1.
        /// </summary>
        private int EscreverParametroBio(byte codigoParametro1, String strValorParametro)
        {
            return EscreverParametroBio(codigoParametro1, strValorParametro, 1);
        }

        /// <summary>
        /// Sends CMD_SET_VALUE with the parameter code in Param1 and the value in Param2. It then
        /// checks that the reply's Param1 echoes the code, and a mismatch is logged with the device
        /// error code.
        /// </summary>
        private int EscreverParametro(byte parametro1, int valor)
        {
            int retorno = EnviarComandoBiometria((byte)ComandoVirdi.CMD_SET_VALUE, 0, parametro1, valor, null, true);
            if (retorno != SUCESSO)
                return retorno;
            if (protocoloBio.Pacote.Param1 == parametro1)
                return SUCESSO;
            logEventos.AdicionarErro(String.Format("Erro ao tentar escrever no parâmetro 0x{0:x2} do leitor biométrico o valor 0x{1:x2}. Cod. Erro: 0x{2:x2}", parametro1, valor, protocoloBio.Pacote.ErroCode));

            return retorno;
        }

        /// <summary>
        /// Must run before any command. It stores the timeout, equipment number and log, subscribes
        /// both link events, clears the ACK flag, and creates the packet builder and timer. Calling
        /// it again on the same instance adds the handlers a second time.
        /// </summary>
        public void ConfiguraClasse(ProtocoloPacotes protocolo, int tempoEsperaRespostaBio, String numeroEquipamento, Log logEventos)
        {
            // This value is also the receiver's hold count in TratarPacoteRecebidoBio, so a larger
            // timeout also holds unclaimed packets longer.
            ESPERA_RESPOSTA = tempoEsperaRespostaBio;
            this.numeroEquipamento = numeroEquipamento;
            this.logEventos = logEventos;
            protocoloPac = protocolo;
            protocoloPac.OnRecebeRetorno += new PacoteRetornoRecebidoDelegate(TratarRetorno);
            protocoloPac.OnRecebePacote += new PacoteRecebidoDelegate(TratarPacoteRecebidoBio);
            retornoRecebimentoPacote.respostaConfirmacaoEnviaPacote = 0;
            protocoloBio = new ProtocoloVirdi();
            protocoloBio.Log = logEventos;
            tmrLocal = new TimeCount();
        }

        public void SetUsuarioBiometriaDelegate(UsuarioBiometriaDelegate onUsuarioBiometria)
        {
            this.onUsuarioBiometria = onUsuarioBiometria;
        }

        public void SetProgressoOperacao(ProgressoBiometriaDelegate onProgressoBiometria)
        {
            this.onProgressoBiometria = onProgressoBiometria;
        }

        public void SetConfiguraProgresso(ProgressoBiometriaDelegate configuraProgresso)
        {
            this.onConfiguraProgresso = configuraProgresso;
        }

        /// <summary>
        /// Turning the reader on sends CMD_LFD_CONTROL with Param1 1 once. Turning it off sends
        /// Param1 0 and retries while the link reports ERR_RESPOSTA_OCUPADO. residualCounter counts
        /// 1 to 11 and the loop stops once it passes INDEFINIDO, so there are at most 11 sends with
        /// 600 ms pauses before ERR_RESPOSTA_OCUPADO is returned. Any other result returns at once.
        /// </summary>
        public int OnOffBiometricReader(bool enableBiometricReader)
        {
            int retorno;
            int residualCounter = 0;
            if (enableBiometricReader)
            {
                retorno = EnviarComandoBiometria((byte)ComandoVirdi.CMD_LFD_CONTROL, 0, 1, 0, null, true);
                if (retorno != SUCESSO) return retorno;
            }
            else
            {
                do
                {
                    // Arming the flag for 80 ms lets TratarPacoteRecebidoBio store a packet it is
                    // holding, so that packet is consumed here instead of being taken as the reply
                    // to CMD_LFD_CONTROL. Disarming it again restores the state
                    // EnviarComandoBiometria starts from.
                    Interlocked.CompareExchange(ref retornoComandoVirdi.aguardandoRespostaComando, 1, 0);
                    Thread.Sleep(80);
                    Interlocked.CompareExchange(ref retornoComandoVirdi.aguardandoRespostaComando, 0, 1);
                    retorno = EnviarComandoBiometria((byte)ComandoVirdi.CMD_LFD_CONTROL, 0, 0, 0, null, true);
                    if (retorno == ERR_RESPOSTA_OCUPADO)
                    {
                        residualCounter++;
                        Thread.Sleep(600);
                    }
                    else
                    {
                        return retorno;
                    }
                } while (residualCounter <= INDEFINIDO);
            }
            return retorno;
        }

        /// <summary>
        /// Reads the firmware value from CMD_GET_VALUE's extended-data reply into
        /// usuariosBio.Firmware. The value 0x263206 is refused with ERR_DESCONHECIDO and leaves
        /// usaProtocoloNovoVirdi unchanged. 0x263207 selects the new layouts (SIM), and any other
        /// value selects the old ones (NAO).
        /// </summary>
        private int AjustesPorVersaoFirmware(ref UsuariosBio usuariosBio)
        {
            int retorno;
            int p1, p2;
            retorno = LerParametro((byte)ComandoVirdi.CMD_GET_VALUE, out p1, out p2, true);
            if (retorno != SUCESSO)
            {
                logEventos.AdicionarErro(String.Format("Não foi possível carregar a informação da biometria do equipamento {0}. Parâmetro: {1}.", numeroEquipamento, "FIRMWARE"));
                return retorno;
            }

            usuariosBio.Firmware = p1;

            if (usuariosBio.Firmware == 0x263206)
            {
                logEventos.AdicionarExcecao(String.Format("Não foi possível iniciar o gerenciador biometrico. É necessário a atualização do firmware", numeroEquipamento), new Exception());
                return ERR_DESCONHECIDO;
            }

            usaProtocoloNovoVirdi = (usuariosBio.Firmware == 0x263207) ? SIM : NAO;
            return SUCESSO;
        }

        /// <summary>
        /// Runs the firmware check only for its effect on usaProtocoloNovoVirdi; the UsuariosBio it
        /// fills is thrown away.
        /// </summary>
        private int AjustesPorVerFirmware()
        {
            UsuariosBio usuariosBio = new UsuariosBio();
            return AjustesPorVersaoFirmware(ref usuariosBio);
        }

        /// <summary>
        /// Fills usuariosBio in three steps, advancing progress by one per step. First the firmware
        /// check, then the serial and build number from CMD_GET_CONFIRM_VALUE, then the template
        /// counts from CMD_GET_TMP_INFO. usaProtocoloNovoVirdi is reset first so the layout is
        /// detected again for the reader now connected. Exceptions are logged and returned as
        /// ERR_DESCONHECIDO.
        /// </summary>
        public int ReadInfoBiometricReader(UsuariosBio usuariosBio)
        {
            int retorno; 
            int p1, p2;
            ConfigurarProgresso(3, "Obtendo informações da biometria.");
            try
            {
                // 803 bytes is the per-template block size that LerTemplates, GravarTemplates and
                // the backup file writer work with.
                usuariosBio.TamanhoTemplate = 803;
                usaProtocoloNovoVirdi = INDEFINIDO;
                retorno = AjustesPorVersaoFirmware(ref usuariosBio);
                if (retorno != SUCESSO) return retorno;
                SetProgress(1);
                retorno = LerParametro((byte)ComandoVirdi.CMD_GET_CONFIRM_VALUE, out p1, out p2);
                if (retorno != SUCESSO)
                {
                    logEventos.AdicionarErro(String.Format("Não foi possível carregar a informação da biometria do equipamento {0}. Parâmetro: {1}.", numeroEquipamento, "FIRMWARE"));
                    return retorno;
                }
                usuariosBio.BuildNumber = p2;
                usuariosBio.Serial = p1;
                SetProgress(1);
                retorno = LerParametro((byte)ComandoVirdi.CMD_GET_TMP_INFO, out p1, out p2);
                if (retorno != SUCESSO)
                {
                    logEventos.AdicionarErro(String.Format("Não foi possível carregar a informação da biometria do equipamento {0}. Parâmetro: {1}.", numeroEquipamento, "FIRMWARE"));
                    return retorno;
                }
                // Both branches end with two templates per finger. With SIM the reader counts
                // templates: p1 = 10 and a low word of 2000 in p2 give 10 templates, 5 fingers and
                // 1000 free. With NAO it counts fingers: p1 = 5 gives 10 templates and 5 fingers,
                // and the low word is used as is.
                if (usaProtocoloNovoVirdi == SIM)
                {
                    usuariosBio.QuantidadeTemplatesCadastardas = p1;
                    usuariosBio.QuantidadeDigitaisDisponiveis = ((p2 & 0xFFFF) / 2);
                    usuariosBio.TotalDigitaisCadastradas = (p1 / 2);
                }
                else
                {
                    usuariosBio.QuantidadeTemplatesCadastardas = p1 * 2;
                    usuariosBio.QuantidadeDigitaisDisponiveis = p2 & 0xFFFF;
                    usuariosBio.TotalDigitaisCadastradas = p1;
                }
                usuariosBio.QuantidadeTemplateUsr = 1;
                SetProgress(1);

                return SUCESSO;
            }
            catch (Exception e)
            {
                logEventos.AdicionarExcecao(String.Format("Não foi possível carregar as informações do leitor biométrico do equipamento {0}.", numeroEquipamento), e);
                return ERR_DESCONHECIDO;
            }
        }

        /// <summary>
        /// Lists users in pages of at most 100 using CMD_DB_GET_ID_LIST_SUBID, with Param1 as the
        /// first ID to list and Param2 as the page size. Each extended-data reply holds 5-byte
        /// records: a 4-byte ID read with BitConverter, then a template count. Each record is
        /// passed to onUsuarioBiometria, which must be set. For 250 users the pages ask for 100,
        /// 100 and 50.
        /// </summary>
        public int ListarUsuariosbyLIST_SUBID()
        {
            int retorno, quantidade, listID, total, acumulado, qtde;
            int i = 1;
            DadosUsuarios dados = new DadosUsuarios();
            acumulado = 0;
            qtde = 0;
            retorno = LerParametro((byte)ComandoVirdi.CMD_DB_GET_ENROLLED_USER, out total, out quantidade);
            if (retorno != SUCESSO)
                return retorno;

            dados.TotalDados = total;

            while (total > acumulado)
            {
                if (total - acumulado > 100)
                    qtde = 100;
                else
                    qtde = total - acumulado;
                
                retorno = EnviarComandoBiometria((byte)ComandoVirdi.CMD_DB_GET_ID_LIST_SUBID, 0, i, qtde, null, true);
                if (retorno != SUCESSO)
                {
                    logEventos.AdicionarErro(String.Format("Erro ao tentar ler o valor do comando 0x{0:x2} do leitor biométrico. Cod. Erro: 0x{1:x2}", ComandoVirdi.CMD_DB_GET_ID_LIST_SUBID, protocoloBio.Pacote.ErroCode));
                    return retorno;
                }

                retorno = EsperaRespostaExtendida(ESPERA_RESPOSTA, true);
                if (retorno != SUCESSO) return retorno;
                // Progress counts the page size requested, not the records returned, so the loop
                // ends once total users have been requested.
                acumulado += qtde;
                byte[] IdUsuario = new byte[4];
                for (int dado = 0; dado < protocoloBio.Pacote.Dados.Length; dado += 5)
                {
                    Array.Copy(protocoloBio.Pacote.Dados, dado, IdUsuario, 0, 4);
                    dados.IdUsuario = BitConverter.ToInt32(IdUsuario, 0);
                    dados.NumeroTemplates = protocoloBio.Pacote.Dados[dado + 4];
                    dados.SecurityLevel = 0;
                    dados.AuthenticationMode = 0;
                    dados.AdministrationLevel = 0;
                    dados.QuantidadeDadosRecebidos++;
                    // The second argument is true only for the first record of the whole listing;
                    // the same DadosUsuarios object is passed every time.
                    onUsuarioBiometria(dados, ((i == 1) && (dado == 0)));
                }
                // The next page starts one past the last ID seen, so the IDs do not need to be
                // contiguous.
                i = dados.IdUsuario + 1;
            }


            return SUCESSO;
        }
        /// <summary>
        /// Lists users through the LerDadosPacotes transfer. The total from
        /// CMD_DB_GET_ENROLLED_USER becomes Param2 of an inner CMD_DB_GET_ID_LIST_SUBID request
        /// starting at Param1 0, with 400 as the packet size, and ListaUsuariosPacote reports each
        /// record. With no users nothing more is requested and SUCESSO is returned.
        /// </summary>
        public int ListarUsuarios()
        {
            logEventos.AdicionarInformacao("Carregando lista de usuários...");
            int retorno, tamanhoPacote, quantidadePacotesReceber;
            retorno = LerParametro((byte)ComandoVirdi.CMD_DB_GET_ENROLLED_USER, out quantidadePacotesReceber, out tamanhoPacote);
            if (retorno != SUCESSO)
                return retorno;

            logEventos.AdicionarInformacao(String.Format("Total de usuários a serem carregados {0}.",
                quantidadePacotesReceber));

            dadosUsuarios = new DadosUsuarios();
            dadosUsuarios.TotalDados = quantidadePacotesReceber;
            if (quantidadePacotesReceber > 0)
            {
                PacoteVirdi pacote = new PacoteVirdi();
                pacote.Comando = (byte)ComandoVirdi.CMD_DB_GET_ID_LIST_SUBID;
                pacote.Wparametro = 0;
                pacote.Param1 = 0;
                pacote.Param2 = quantidadePacotesReceber;
                pacote.Dados = null;
                retorno = LerDadosPacotes(400, ref pacote, ListaUsuariosPacote);
                if (retorno != SUCESSO)
                    return retorno;
            }
            logEventos.AdicionarInformacao("Usuários carregados com sucesso.");
            return SUCESSO;
        }

        /// <summary>
        /// Writes the backup file: a 20-byte header, then for each user a 64-byte record header
        /// followed by that user's template bytes. The header fields are little-endian int32
        /// values: bytes 0-3 hold 'o','_','O','/', followed by the user count, template count,
        /// template size and body size. The body size is TotalDigitaisCadastradas × TamanhoTemplate
        /// + 64 per user. For example, 2 users with 3 fingers in all at 803 bytes give 2537, in a
        /// 2557-byte buffer. CarregarUsuariosArquivo reads this same layout.
        /// </summary>
        public bool GravarArquivoUsuarios(FileStream arquivoDestino, UsuariosBio usuariosBio)
        {
            int tamanhoArquivo, residuo;
            byte[] buffer = null;
            try
            {
                if ((usuariosBio.QuantidadeTemplatesListaUsr > 0) && (usuariosBio.TamanhoTemplate > 0))
                {
                    tamanhoArquivo = ((usuariosBio.TotalDigitaisCadastradas * usuariosBio.TamanhoTemplate) + (64 * usuariosBio.QuantidadeUsuarios));
                    buffer = new byte[tamanhoArquivo + 20];
                    int indexBuffer = 0;
                    buffer[indexBuffer++] = (byte)'o';
                    buffer[indexBuffer++] = (byte)'_';
                    buffer[indexBuffer++] = (byte)'O';
                    buffer[indexBuffer++] = (byte)'/';
                    buffer[indexBuffer++] = (byte)((usuariosBio.QuantidadeUsuarios) & 0xff);
                    buffer[indexBuffer++] = (byte)((usuariosBio.QuantidadeUsuarios >> 8) & 0xff);
                    buffer[indexBuffer++] = (byte)((usuariosBio.QuantidadeUsuarios >> 16) & 0xff);
                    buffer[indexBuffer++] = (byte)((usuariosBio.QuantidadeUsuarios >> 24) & 0xff);
                    buffer[indexBuffer++] = (byte)((usuariosBio.QuantidadeTemplatesListaUsr) & 0xff);
                    buffer[indexBuffer++] = (byte)((usuariosBio.QuantidadeTemplatesListaUsr >> 8) & 0xff);
                    buffer[indexBuffer++] = (byte)((usuariosBio.QuantidadeTemplatesListaUsr >> 16) & 0xff);
                    buffer[indexBuffer++] = (byte)((usuariosBio.QuantidadeTemplatesListaUsr >> 24) & 0xff);
                    buffer[indexBuffer++] = (byte)((usuariosBio.TamanhoTemplate) & 0xff);
                    buffer[indexBuffer++] = (byte)((usuariosBio.TamanhoTemplate >> 8) & 0xff);
                    buffer[indexBuffer++] = (byte)((usuariosBio.TamanhoTemplate >> 16) & 0xff);
                    buffer[indexBuffer++] = (byte)((usuariosBio.TamanhoTemplate >> 24) & 0xff);
                    buffer[indexBuffer++] = (byte)((tamanhoArquivo) & 0xff);
                    buffer[indexBuffer++] = (byte)((tamanhoArquivo >> 8) & 0xff);
                    buffer[indexBuffer++] = (byte)((tamanhoArquivo >> 16) & 0xff);
                    buffer[indexBuffer++] = (byte)((tamanhoArquivo >> 24) & 0xff);
                    for (int indexUser = 0; indexUser < usuariosBio.QuantidadeUsuarios; indexUser++)
                    {
                        // Per-user checksum: the sum of AdminLevel, SecurityLevel, every
                        // RegistroUsuario byte, every template byte and the four ID bytes.
                        residuo = 0;
                        residuo += usuariosBio[indexUser].AdminLevel;
                        residuo += usuariosBio[indexUser].SecurityLevel;
                        for (int indexRegistroUser = 0; indexRegistroUser < usuariosBio[indexUser].RegistroUsuario.Length; indexRegistroUser++)
                            residuo += usuariosBio[indexUser].RegistroUsuario[indexRegistroUser];

                        for (int indexTemplateData = 0; indexTemplateData < usuariosBio[indexUser].TemplatesData.Length; indexTemplateData++)
                            residuo += usuariosBio[indexUser].TemplatesData[indexTemplateData];

                        buffer[indexBuffer++] = (byte)((usuariosBio[indexUser].UserID) & 0xff);
                        residuo += (byte)((usuariosBio[indexUser].UserID) & 0xff);
                        buffer[indexBuffer++] = (byte)((usuariosBio[indexUser].UserID >> 8) & 0xff);
                        residuo += (byte)((usuariosBio[indexUser].UserID >> 8) & 0xff);
                        buffer[indexBuffer++] = (byte)((usuariosBio[indexUser].UserID >> 16) & 0xff);
                        residuo += (byte)((usuariosBio[indexUser].UserID >> 16) & 0xff);
                        buffer[indexBuffer++] = (byte)((usuariosBio[indexUser].UserID >> 24) & 0xff);
                        residuo += (byte)((usuariosBio[indexUser].UserID >> 24) & 0xff);
                        // Record layout with a 51-byte RegistroUsuario: ID at 0-3, admin level at
                        // 4, registration at 5-55, template count at 56 followed by three zero
                        // bytes, and the checksum at 60-63. Together these make the 64 bytes
                        // counted in tamanhoArquivo.
                        buffer[indexBuffer++] = (byte)((usuariosBio[indexUser].AdminLevel) & 0xff);

                        Array.Copy(usuariosBio[indexUser].RegistroUsuario, 0, buffer, indexBuffer, usuariosBio[indexUser].RegistroUsuario.Length);
                        indexBuffer += usuariosBio[indexUser].RegistroUsuario.Length;
                        // The template count is stored as one byte followed by three zeros, so
                        // CarregarUsuariosArquivo can read it back as an int32 at offset 56. Only
                        // the low byte of larger counts is kept.
                        buffer[indexBuffer++] = (byte)(usuariosBio[indexUser].NumOfTemplates);
                        buffer[indexBuffer++] = 0;
                        buffer[indexBuffer++] = 0;
                        buffer[indexBuffer++] = 0;
                        buffer[indexBuffer++] = (byte)((residuo) & 0xff);
                        buffer[indexBuffer++] = (byte)((residuo >> 8) & 0xff);
                        buffer[indexBuffer++] = (byte)((residuo >> 16) & 0xff);
                        buffer[indexBuffer++] = (byte)((residuo >> 24) & 0xff);

                        Array.Copy(usuariosBio[indexUser].TemplatesData, 0, buffer, indexBuffer, usuariosBio[indexUser].TemplatesData.Length);
                        indexBuffer += usuariosBio[indexUser].TemplatesData.Length;
                    }
                }
                arquivoDestino.Write(buffer, 0, buffer.Length);
            }
            catch (Exception e)
            {
                logEventos.AdicionarExcecao(String.Format("Erro ao gravar o arquivo de backup do equipamento {0}", numeroEquipamento), e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the export file, which has no file header. For each user it writes the 4-byte ID,
        /// one byte with the finger count (NumOfTemplates / 2), two bytes with the template size,
        /// and then each template without its first 3 bytes. With TamanhoTemplate 803 and
        /// NumOfTemplates 4, a user takes 7 + 2 × 800 = 1607 bytes.
        /// </summary>
        internal bool GravarArquivoUsuariosExportados(FileStream arquivoDestino, UsuariosBio usuariosBio)
        {
            int tamanhoArquivo, tamanhoTemplate, tamanhoDados, qtdeTemplates;
            byte[] buffer = null;

            try
            {
                if ((usuariosBio.QuantidadeTemplatesListaUsr > 0) && (usuariosBio.TamanhoTemplate > 0))
                {
                    tamanhoTemplate = usuariosBio.TamanhoTemplate - 3;
                    tamanhoArquivo = ((usuariosBio.TotalDigitaisCadastradas * tamanhoTemplate) + (7 * usuariosBio.QuantidadeUsuarios));
                    buffer = new byte[tamanhoArquivo];
                    int indexBuffer = 0;
                    for (int indexUser = 0; indexUser < usuariosBio.QuantidadeUsuarios; indexUser++)
                    {

                        buffer[indexBuffer++] = (byte)((usuariosBio[indexUser].UserID) & 0xff);
                        buffer[indexBuffer++] = (byte)((usuariosBio[indexUser].UserID >> 8) & 0xff);
                        buffer[indexBuffer++] = (byte)((usuariosBio[indexUser].UserID >> 16) & 0xff);
                        buffer[indexBuffer++] = (byte)((usuariosBio[indexUser].UserID >> 24) & 0xff);

                        qtdeTemplates = usuariosBio[indexUser].NumOfTemplates / 2;
                        buffer[indexBuffer++] = (byte)((qtdeTemplates) & 0xff);
                        buffer[indexBuffer++] = (byte)((tamanhoTemplate) & 0xff);
                        buffer[indexBuffer++] = (byte)((tamanhoTemplate >> 8) & 0xff);

                        // The source offset starts just after the 3 skipped bytes of the first
                        // block and then steps one whole TamanhoTemplate block at a time.
                        tamanhoDados = 3;
                        for (int indexDigital = 0; indexDigital < qtdeTemplates; indexDigital++)
                        {
                            Array.Copy(usuariosBio[indexUser].TemplatesData, tamanhoDados, buffer, indexBuffer, tamanhoTemplate);
                            indexBuffer += tamanhoTemplate;
                            tamanhoDados += usuariosBio.TamanhoTemplate;
                        }
                    }
                }
                arquivoDestino.Write(buffer, 0, buffer.Length);
            }
            catch (Exception e)
            {
                logEventos.AdicionarExcecao(String.Format("Erro ao gerar o arquivo de digitais de exportação das digitais do equipamento {0}", numeroEquipamento), e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends CMD_DB_DEL_ALL and allows 25 seconds for the reply, longer than the usual wait;
        /// progress is set up for two steps.
        /// </summary>
        public int ApagarTodosTemplates()
        {
            int retorno = SUCESSO;

            ConfigurarProgresso(2, "Apagando todas as digitais do leitor biométrico...");
            SetProgress(1);
            retorno = EnviarComandoBiometria((byte)ComandoVirdi.CMD_DB_DEL_ALL, 0, 0, 0, null, true, 25000);
            if (retorno != SUCESSO)
                return retorno;
            SetProgress(1);
            return SUCESSO;
        }

        /// <summary>
        /// Writes eight reader parameters whose texts come from the ini section Configuracoes. It
        /// then sets the registration mode, forces template type $00, and turns the reader on.
        /// Results are combined with |, so any nonzero code makes the total nonzero and the method
        /// returns ERR_DESCONHECIDO, but the individual code is lost. A null ini file returns
        /// ERR_DESCONHECIDO without sending anything, and a parse exception ends in the catch.
        /// </summary>
        public int RestaurarPadrao(Brarerix.Util.IniFile arquivoConfiguracaoBio, int quantidadeTemplatesCadastardas)
        {
            int retorno = SUCESSO;
            logEventos.AdicionarInformacao(String.Format("Iniciando o processo de restauração padrão do equipamento {0}.", numeroEquipamento));
            ConfigurarProgresso(7, "Gravando as configurações...");
            try
            {
                if (arquivoConfiguracaoBio != null)
                {
                    string ValorParametro = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "SecurityLevel", "$05");
                    // Each EscreverParametroBio call also advances progress by one step.
                    retorno |= EscreverParametroBio((byte)ValoresBio.SECURITY_LEVEL, ValorParametro);

                    ValorParametro = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "UsingRelay", "$00");
                    retorno |= EscreverParametroBio((byte)ValoresBio.USING_RELAY, ValorParametro);

                    ValorParametro = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "SecurityLevelIdentify", "$08");
                    retorno |= EscreverParametroBio((byte)ValoresBio.SECURITY_LEVEL_IDENTIFY, ValorParametro);

                    ValorParametro = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "LFDLevel", "$00");
                    retorno |= EscreverParametroBio((byte)ValoresBio.LFD_LEVEL, ValorParametro);

                    ValorParametro = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "RotateCapture", "$00");
                    retorno |= EscreverParametroBio((byte)ValoresBio.ROTATE_CAPTURE, ValorParametro);

                    ValorParametro = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "RotateMatching", "$00");
                    retorno |= EscreverParametroBio((byte)ValoresBio.ROTATE_MATCHING, ValorParametro);

                    ValorParametro = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "RegisterQuality", "$28");
                    retorno |= EscreverParametroBio((byte)ValoresBio.REGISTER_QUALITY, ValorParametro);
                    
                    ValorParametro = arquivoConfiguracaoBio.IniReadValue("Configuracoes", "FastMode", "$00");
                    retorno |= EscreverParametroBio((byte)ValoresBio.FAST_MODE, ValorParametro);

                    // CMD_USER_REG_MODE is sent with Param1 1 and Param2 5, and its result joins
                    // the combined code.
                    retorno |= EnviarComandoBiometria((byte)ComandoVirdi.CMD_USER_REG_MODE, 0, 1, 5, null, true);
                    SetProgress(1);
                    //Define o formato do template para 0x00
                    ValorParametro = "$00";
                    retorno |= EscreverParametroBio((byte)ValoresBio.TEMPLATE_TYPE, ValorParametro);
                }
                else
                {
                    SetProgress("Erro ao carregar a informação padrão da biometria.");
                    return ERR_DESCONHECIDO;
                }
                if (retorno != SUCESSO)
                {
                    SetProgress("Não foi possível alterar os parâmetros do leitor biométrico.");
                    logEventos.AdicionarErro("Ocorreram erros ao tentar alterar os parâmetros do leitor biométrico.");
                    return ERR_DESCONHECIDO;
                }
                // Execution reaches this point only with retorno 0, so the OR simply carries the
                // result of switching the reader on.
                retorno |= OnOffBiometricReader(true);
                if (retorno != SUCESSO)
                {
                    SetProgress("Não foi possível salvar as configurações padrão no leitor biométrico.");
                    logEventos.AdicionarErro("Ocorreram erros ao tentar salvar as configurações padrão no leitor biométrico.");
                    return ERR_DESCONHECIDO;
                }
                SetProgress(1);
                return SUCESSO;
            }
            catch (Exception e)
            {
                logEventos.AdicionarExcecao("Ocorreram erros ao tentar restaurar as configurações padrão no leitor biométrico.", e);
                SetProgress("Ocorreram erros ao tentar restaurar as configurações padrão no leitor biométrico.");
                return ERR_DESCONHECIDO;
            }
        }

        /// <summary>
        /// Loads a backup file written by GravarArquivoUsuarios into usuariosBio. It checks the
        /// magic int32 0x2f4f5f6f, which is the bytes 'o','_','O','/' read little-endian, and
        /// rejects a negative user count or template size. It checks that each user's templates fit
        /// in the file. Finally it compares the number of templates added with the count stored at
        /// offset 8. Any failure is logged and returns false.
        /// </summary>
        public bool CarregarUsuariosArquivo(FileStream arquivo, UsuariosBio usuariosBio)
        {
            int indexBuffer;
            int tamanhoInformadoBufferFile;
            int numberOfUsers;
            int quantidadeDigitais;
            int Cabecalho;
            byte[] buffer = new byte[arquivo.Length];
            byte[] buffer4Byte = new byte[4];
            try
            {
                arquivo.Read(buffer, 0, (int)arquivo.Length);

                //array Cabecalho, de 0 a 3
                Array.Copy(buffer, 0, buffer4Byte, 0, 4);
                Cabecalho = BitConverter.ToInt32(buffer4Byte, 0);
                if (Cabecalho != 0x2f4f5f6f)
                {
                    logEventos.AdicionarErro(String.Format("O arquivo, {0}, de backup esta inválido.", arquivo.Name.ToString()));
                    return false;
                }
                //array numberOfUsers, de 4 a 7
                Array.Copy(buffer, 4, buffer4Byte, 0, 4);
                numberOfUsers = BitConverter.ToInt32(buffer4Byte, 0);
                //array templateSize, de 12 a 15
                Array.Copy(buffer, 12, buffer4Byte, 0, 4);
                usuariosBio.TamanhoTemplate = BitConverter.ToInt32(buffer4Byte, 0);
                if ((numberOfUsers < 0) || (usuariosBio.TamanhoTemplate < 0))
                {
                    logEventos.AdicionarErro(String.Format("O arquivo, {0}, de backup esta inválido.", arquivo.Name.ToString()));
                    return false;
                }

                // User records start right after the 20-byte file header.
                indexBuffer = 20;
                int quantidadeDigitaisCarregar;

                for (int indexUser = 0; indexUser < numberOfUsers; indexUser++)
                {
                    buffer4Byte = new byte[4];
                    Array.Copy(buffer, indexBuffer, buffer4Byte, 0, buffer4Byte.Length);
                    tamanhoInformadoBufferFile = BitConverter.ToInt32(buffer4Byte, 0);
                    Array.Clear(buffer4Byte, 0, buffer4Byte.Length);

                    // The int32 at record offset 56 is the template-count byte plus its three zero
                    // bytes. Halved, it gives the number of TamanhoTemplate blocks that follow the
                    // 64-byte record header.
                    Array.Copy(buffer, indexBuffer + 56, buffer4Byte, 0, buffer4Byte.Length);
                    quantidadeDigitais = BitConverter.ToInt32(buffer4Byte, 0);

                    // The bounds check uses long so the product cannot overflow. With a count of 4
                    // and size 803, 1606 bytes must remain after the record header.
                    if ((quantidadeDigitais < 0) ||
                        ((long)(quantidadeDigitais / 2) * usuariosBio.TamanhoTemplate > (long)buffer.Length - (indexBuffer + 64L)))
                    {
                        logEventos.AdicionarErro(String.Format("O arquivo, {0}, de backup esta inválido.", arquivo.Name.ToString()));
                        return false;
                    }

                    buffer4Byte = new byte[(quantidadeDigitais / 2) * usuariosBio.TamanhoTemplate];
                    Array.Copy(buffer, indexBuffer + 64, buffer4Byte, 0, buffer4Byte.Length);

                    // AdicionaUsuario returns the index of the new entry, which is then given its
                    // admin level from offset 4 and its registration from offset 5.
                    quantidadeDigitaisCarregar = usuariosBio.AdicionaUsuario(tamanhoInformadoBufferFile, quantidadeDigitais, buffer4Byte);
                    usuariosBio[quantidadeDigitaisCarregar].AdminLevel = buffer[indexBuffer + 4];
                    Array.Copy(buffer, indexBuffer + 5, usuariosBio[quantidadeDigitaisCarregar].RegistroUsuario, 0, usuariosBio[quantidadeDigitaisCarregar].RegistroUsuario.Length);
                    indexBuffer += (64 + buffer4Byte.Length);
                }

                // buffer4Byte last held template data, so it is cut back to 4 bytes before the
                // header's template count is read.
                Array.Resize(ref buffer4Byte, 4);
                Array.Copy(buffer, 8, buffer4Byte, 0, 4);
                if (usuariosBio.QuantidadeTemplatesListaUsr != BitConverter.ToInt32(buffer4Byte, 0))
                {
                    logEventos.AdicionarErro(String.Format("Quantidade de templares lidas é diferente da informada no para o arquivo {0}.", arquivo.Name.ToString()));
                    return false; 
                }

                return true;
            }
            catch (Exception e)
            {
                logEventos.AdicionarExcecao(String.Format("Erro ao ler o arquivo de backup {0}", arquivo.Name.ToString()), e);
                return false;
            }
        }

        /// <summary>
        /// Reads CMD_GET_TMP_INFO and returns only its status; the values read are discarded.
        /// </summary>
        public int GravarResolucao(bool baixaResolucao)
        {
            int retorno;
            int p1, p2;
            retorno = LerParametro((byte)ComandoVirdi.CMD_GET_TMP_INFO, out p1, out p2); 
            return retorno;
        }

        /// <summary>
        /// Reads one user with a single CMD_DB_GET_REC and waits 20 seconds for its extended data.
        /// The data holds the user flag at 4, 51 registration bytes from 5, and then 803-byte
        /// templates from 56. So 1662 bytes give (1662 - 56) / 803 = 2 templates, and
        /// fpRecordVirdi.RegistroDigital grows by one block per template.
        /// </summary>
        private int LerTemplates(int idUsuario, ref TUserRecordVirdi userRecord, ref TFPRecordVirdi fpRecordVirdi)
        {
            int retorno = EnviarComandoBiometria((byte)ComandoVirdi.CMD_DB_GET_REC, 0, idUsuario, 0, null, true);
            if (retorno != SUCESSO)
            {
                logEventos.AdicionarErro(String.Format("Erro ao tentar ler o valor do comando 0x{0:x2} do leitor biométrico. Cod. Erro: 0x{1:x2}", ComandoVirdi.CMD_DB_GET_REC, protocoloBio.Pacote.ErroCode));
                return retorno;
            }

            retorno = EsperaRespostaExtendida(20000, true);
            if (retorno != SUCESSO) return retorno;
            userRecord.UserFlag = protocoloBio.Pacote.Dados[4];
            Array.Copy(protocoloBio.Pacote.Dados, 5, userRecord.RegistroUsuario, 0, 51);
            userRecord.QuantidadeDigitais = (protocoloBio.Pacote.Dados.Length - 56) / 803;
            int i = 56;
            for (int indexTamanho = 0; indexTamanho < userRecord.QuantidadeDigitais; indexTamanho++)
            {
                Array.Resize(ref fpRecordVirdi.RegistroDigital, (803 * (indexTamanho + 1)));
                Array.Copy(protocoloBio.Pacote.Dados, i, fpRecordVirdi.RegistroDigital, indexTamanho * 803, 803);
                i += 803;
            }

            return SUCESSO;
        }

        /// <summary>
        /// Reads one user's record through a packet transfer: an inner CMD_DB_GET_REC request
        /// wrapped in CMD_TEMPLATE_SEND with 400 as the packet size. The reply's Wparametro is the
        /// packet count. A header packet and a CMD_ENQ follow, then for each later packet a header,
        /// a data packet and a CMD_ENQ, then a final header. The data is gathered in
        /// fpRecordVirdi.RegistroDigital and ends as 803-byte template blocks. A count of 0 returns
        /// 0x84.
        /// </summary>
        private int LerTemplatesPacotes(int idUsuario, ref TUserRecordVirdi userRecord, ref TFPRecordVirdi fpRecordVirdi)
        {
            int retorno, tamanhoInformadoBufferFile, indexPacote, tamanhoTotalPacoteFile;
            ProtocoloVirdi pacote = new ProtocoloVirdi();
            indexPacote = 0;
            tamanhoTotalPacoteFile = 400;
            pacote.Pacote.Comando = (byte)ComandoVirdi.CMD_DB_GET_REC;
            pacote.Pacote.Wparametro = 0;
            pacote.Pacote.Param1 = idUsuario;
            pacote.Pacote.Param2 = 0;
            pacote.Pacote.Dados = null;

            // The record layout depends on the firmware, so the firmware is checked here if no
            // check has run yet.
            if (usaProtocoloNovoVirdi == INDEFINIDO)
            {
                retorno = AjustesPorVerFirmware();
                if (retorno != SUCESSO) return retorno;
            }
            try
            {
                retorno = EnviarComandoBiometria((byte)ComandoVirdi.CMD_TEMPLATE_SEND, 0, 0, tamanhoTotalPacoteFile, pacote.Empacotar(0x02), true, 10000);
                if (retorno != SUCESSO)
                {
                    logEventos.AdicionarErro(String.Format("Não foi possível ler a(s) digital(is) do usuário: {0}", idUsuario));
                    return retorno;
                }

                tamanhoInformadoBufferFile = protocoloBio.Pacote.Wparametro;
                if (tamanhoInformadoBufferFile == 0) return 0x84;

                retorno = EsperaRespostaExtendida(ESPERA_RESPOSTA, false);
                if (retorno != SUCESSO)
                {
                    logEventos.AdicionarErro(String.Format("Não foi possível ler a(s) digital(is) do usuário: {0}", idUsuario));
                    return retorno;
                }
                indexPacote++;

                retorno = EnviarComandoBiometria((byte)ComandoVirdi.CMD_ENQ, 0, 0, 0, null, false);
                // The first data packet carries a user header of 32 bytes (new layout) or 56 bytes
                // (old), and the rest of its 400 bytes goes to the template buffer, which is sized
                // here for that rest.
                if (usaProtocoloNovoVirdi == SIM)
                    Array.Resize(ref fpRecordVirdi.RegistroDigital, tamanhoTotalPacoteFile - 32);
                else
                    Array.Resize(ref fpRecordVirdi.RegistroDigital, tamanhoTotalPacoteFile - 56);
                int indexPacoteCopia = 0;
                while (tamanhoInformadoBufferFile > indexPacote)
                {
                    retorno = EsperaRespostaExtendida(ESPERA_RESPOSTA, false);
                    if (retorno != SUCESSO)
                    {
                        logEventos.AdicionarErro(String.Format("Não foi possível ler a(s) digital(is) do usuário: {0}", idUsuario));
                        return retorno;
                    }
                    retorno = EsperaRespostaExtendida(ESPERA_RESPOSTA, true);
                    if (retorno != SUCESSO)
                    {
                        logEventos.AdicionarErro(String.Format("Não foi possível ler a(s) digital(is) do usuário: {0}", idUsuario));
                        return retorno;
                    }
                    if (indexPacote == 1)
                    {
                        // The first data packet must have at least 400 bytes, because its header
                        // and first template bytes are read at fixed offsets.
                        if (protocoloBio.Pacote.Dados.Length < tamanhoTotalPacoteFile)
                            return ERR_DESCONHECIDO;
                        // New-layout header: the user flag sits at 13. A 56-byte old-layout
                        // registration is rebuilt from the ID at 8-11, bytes 13 and 14, bytes
                        // 16-23 and bytes 24-31, with the rest set to zero, and bytes 5-55 of it
                        // become RegistroUsuario. That places byte 14 at RegistroUsuario[0], bytes
                        // 16-23 at [3..10] and bytes 24-31 at [23..30].
                        // GravarTemplatesPacotesDigital writes them back from those same
                        // positions.
                        if (usaProtocoloNovoVirdi == SIM)
                        {
                            userRecord.UserFlag  = protocoloBio.Pacote.Dados[13];
                            byte[] registroUsuarioTmp = new byte[56];
                            Array.Copy(protocoloBio.Pacote.Dados, 8, registroUsuarioTmp, 0, 4);
                            registroUsuarioTmp[4] = protocoloBio.Pacote.Dados[13];
                            registroUsuarioTmp[5] = protocoloBio.Pacote.Dados[14];
                            registroUsuarioTmp[6] = 0;
                            registroUsuarioTmp[7] = 0;
                            Array.Copy(protocoloBio.Pacote.Dados, 16, registroUsuarioTmp, 8, 8);
                            for (int indexReg = 16; indexReg < 28; indexReg++)
                                registroUsuarioTmp[indexReg] = 0;
                            Array.Copy(protocoloBio.Pacote.Dados, 24, registroUsuarioTmp, 28, 8);
                            for (int indexReg = 36; indexReg < 56; indexReg++)
                                registroUsuarioTmp[indexReg] = 0;
                            Array.Copy(registroUsuarioTmp, 5, userRecord.RegistroUsuario, 0, 51);
                            Array.Copy(protocoloBio.Pacote.Dados, 32, fpRecordVirdi.RegistroDigital, 0, tamanhoTotalPacoteFile - 32);
                        } 
                        else
                        {
                            userRecord.UserFlag = protocoloBio.Pacote.Dados[4];
                            Array.Copy(protocoloBio.Pacote.Dados, 5, userRecord.RegistroUsuario, 0, 51);
                            Array.Copy(protocoloBio.Pacote.Dados, 56, fpRecordVirdi.RegistroDigital, 0, tamanhoTotalPacoteFile - 56);
                        }
                    }
                    else
                    {
                        // Later packets are appended whole; indexPacoteCopia is the buffer length
                        // before this packet.
                        Array.Resize(ref fpRecordVirdi.RegistroDigital, (fpRecordVirdi.RegistroDigital.Length + protocoloBio.Pacote.Dados.Length));
                        Array.Copy(protocoloBio.Pacote.Dados, 0, fpRecordVirdi.RegistroDigital, indexPacoteCopia, protocoloBio.Pacote.Dados.Length);
                    }

                    indexPacoteCopia = fpRecordVirdi.RegistroDigital.Length;
                    indexPacote++;
                    retorno = EnviarComandoBiometria((byte)ComandoVirdi.CMD_ENQ, 0, 0, 0, null, false);
                    if (retorno != SUCESSO)
                    {
                        logEventos.AdicionarErro(String.Format("Não foi possível ler a(s) digital(is) do usuário: {0}", idUsuario));
                        return retorno;
                    }
                }
                if (indexPacote < tamanhoInformadoBufferFile)
                    return ERR_DESCONHECIDO;
                retorno = EsperaRespostaExtendida(ESPERA_RESPOSTA, false);
                if (retorno != SUCESSO)
                {
                    logEventos.AdicionarErro(String.Format("Não foi possível ler a(s) digital(is) do usuário: {0}", idUsuario));
                    return retorno;
                }
                // The new layout stores each capture as 824 bytes: a 24-byte header plus 800
                // template bytes. Each capture becomes an 803-byte block prefixed with 0x01, 0x20,
                // 0x03. So 1648 bytes become 2 blocks, 1606 bytes in all, and a trailing piece
                // shorter than 824 bytes is dropped.
                if (usaProtocoloNovoVirdi == SIM)
                {
                    int qtdeCapturas = fpRecordVirdi.RegistroDigital.Length / 824;
                    byte[] bufferTemplate = new byte[qtdeCapturas * 803];
                    for (int i = 0; i < qtdeCapturas; i++)
                    {
                        Array.Copy(fpRecordVirdi.RegistroDigital, (i * 824) + 24, bufferTemplate, (i * 803) + 3, 800);
                        bufferTemplate[i * 803] = 0x01;
                        bufferTemplate[(i * 803) + 1] = 0x20;
                        bufferTemplate[(i * 803) + 2] = 0x03;
                    }
                    Array.Resize(ref fpRecordVirdi.RegistroDigital, (qtdeCapturas * 803));
                    Array.Copy(bufferTemplate, fpRecordVirdi.RegistroDigital, fpRecordVirdi.RegistroDigital.Length);
                }
                // Counts whole 803-byte blocks; with the old layout the received bytes are kept
                // exactly as they arrived.
                userRecord.QuantidadeDigitais = fpRecordVirdi.RegistroDigital.Length / 803;
                return SUCESSO;
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Generic reader for multi-packet replies. The request in pacoteVirdi is framed with 0x02
        /// and sent as the data of CMD_TEMPLATE_SEND, with tamanhoPacote (at least 50) as Param2
        /// and a 10-second wait. The reply's Wparametro gives the packet count N. Packet 0 is a
        /// header only. Packets 1 to N-1 each come as a header plus a data packet, go to
        /// FuncaoDados, and are acknowledged with CMD_ENQ. With N = 3, FuncaoDados runs for packets
        /// 1 and 2. N = 0 returns 0x94.
        /// </summary>
        private int LerDadosPacotes(int tamanhoPacote, ref PacoteVirdi pacoteVirdi, DadosPacote FuncaoDados)
        {
            int retorno;
            int tamanhoInformadoBufferFile;
            int indexPacote = 0;
            if (pacoteVirdi == null)
            {
                logEventos.AdicionarErro("Erro ao realizar a operação desejada. Favor entrar em contato com o Suporte Técnico");
                return ERR_DESCONHECIDO;
            }
            else if (tamanhoPacote < 50)
            {
                logEventos.AdicionarErro("Erro ao realizar a operação desejada. Favor entrar em contato com o Suporte Técnico");
                return ERR_DESCONHECIDO;
            }
            else if (FuncaoDados == null)
            {
                logEventos.AdicionarErro("Não foi possível tratar os dados recebidos. Favor entrar em contato com o Suporte Técnico");
                return ERR_DESCONHECIDO;
            }
            ProtocoloVirdi pacote = new ProtocoloVirdi();
            pacote.Pacote.Comando = pacoteVirdi.Comando;
            pacote.Pacote.Wparametro = pacoteVirdi.Wparametro;
            pacote.Pacote.Param1 = pacoteVirdi.Param1;
            pacote.Pacote.Param2 = pacoteVirdi.Param2;
            pacote.Pacote.Dados = pacoteVirdi.Dados;

            retorno = EnviarComandoBiometria((byte)ComandoVirdi.CMD_TEMPLATE_SEND, 0, 0, tamanhoPacote, pacote.Empacotar(0x02), true, 10000);
            if (retorno != SUCESSO)
            {
                logEventos.AdicionarErro(String.Format("Não foi possível trazer os dados solicitados. Comando 0x{0:x2}.", pacoteVirdi.Comando));
                return retorno;
            }

            tamanhoInformadoBufferFile = protocoloBio.Pacote.Wparametro;
            if (tamanhoInformadoBufferFile == 0)
            {
                logEventos.AdicionarInformacao(String.Format("Não há dados a serem lidos do leitor"));
                return 0x94;
            }

            // Packet 0 is unpacked as a header only.
            retorno = EsperaRespostaExtendida(ESPERA_RESPOSTA, false);
            if (retorno != SUCESSO)
            {
                logEventos.AdicionarErro(String.Format("Não foi possível trazer os dados solicitados. Comando 0x{0:x2}. Pacote: {1}.", pacoteVirdi.Comando, indexPacote));
                return retorno;
            }
            indexPacote++;

            // CMD_ENQ is sent without waiting for a reply; the next packet is collected by
            // EsperaRespostaExtendida.
            retorno = EnviarComandoBiometria((byte)ComandoVirdi.CMD_ENQ, 0, 0, 0, null, false);
            while (tamanhoInformadoBufferFile > indexPacote)
            {
                retorno = EsperaRespostaExtendida(ESPERA_RESPOSTA, false);
                if (retorno != SUCESSO)
                {
                    logEventos.AdicionarErro(String.Format("Não foi possível trazer os dados solicitados. Comando 0x{0:x2}. Pacote: {1}.", pacoteVirdi.Comando, indexPacote));
                    return retorno;
                }
                retorno = EsperaRespostaExtendida(ESPERA_RESPOSTA, true);
                if (retorno != SUCESSO)
                {
                    logEventos.AdicionarErro(String.Format("Não foi possível trazer os dados solicitados. Comando 0x{0:x2}. Pacote: {1}.", pacoteVirdi.Comando, indexPacote));
                    return retorno;
                }

                PacoteVirdi dadosRetornados = protocoloBio.Pacote;
                retorno = FuncaoDados(tamanhoInformadoBufferFile, indexPacote, ref dadosRetornados);
                if (retorno != SUCESSO)
                {
                    logEventos.AdicionarErro(String.Format("Erro ao processar os dados recebidos. Comando 0x{0:x2}. Pacote: {1}.", pacoteVirdi.Comando, indexPacote));
                    return retorno;
                }
                indexPacote++;
                retorno = EnviarComandoBiometria((byte)ComandoVirdi.CMD_ENQ, 0, 0, 0, null, false);
                if (retorno != SUCESSO)
                {
                    logEventos.AdicionarErro(String.Format("Não foi possível trazer os dados restantes. Comando 0x{0:x2}. Pacote: {1}.", pacoteVirdi.Comando, indexPacote));
                    return retorno;
                }
            }

            if (indexPacote < tamanhoInformadoBufferFile)
            {
                logEventos.AdicionarErro(String.Format("A quantidade de pacotes lidos ({0}) foi diferente do total disponível ({1}) para leitura", indexPacote, tamanhoInformadoBufferFile));
                return ERR_DESCONHECIDO;
            }
            // A last packet, unpacked as a header, closes the exchange.
            retorno = EsperaRespostaExtendida(ESPERA_RESPOSTA, false);
            if (retorno != SUCESSO)
            {
                logEventos.AdicionarErro(String.Format("Não foi possível finalizar o processo de leitura do comando 0x{0:x2}.", pacoteVirdi.Comando));
                return retorno;
            }
            return SUCESSO;
        }

        /// <summary>
        /// Parses one data packet of the user list, in records of 5 bytes (old layout) or 8 bytes
        /// (new). Each record holds a 4-byte ID read with BitConverter and a template count at
        /// offset 4, which the new layout halves as ReadInfoBiometricReader does. A 16-byte
        /// new-layout packet yields 2 users. The loop bound comes from pacoteVirdi.Dados, while the
        /// bytes are read from protocoloBio.Pacote.Dados. A record cut short by the end of the
        /// packet throws and is reported as ERR_DESCONHECIDO.
        /// </summary>
        private int ListaUsuariosPacote(int quantidadePacotesReceber, int quantidadePacotesRecebido, ref PacoteVirdi pacoteVirdi)
        {
            try
            {
                byte[] IdUsuario = new byte[4];
                int tamanhoDados = 5, fator = 1;
                if (usaProtocoloNovoVirdi == SIM)
                {
                    tamanhoDados = 8;
                    fator = 2;
                }
                int i = 0;
                while (i < pacoteVirdi.Dados.Length)
                {
                    Array.Copy(protocoloBio.Pacote.Dados, i, IdUsuario, 0, 4);
                    dadosUsuarios.IdUsuario = BitConverter.ToInt32(IdUsuario, 0);
                    dadosUsuarios.NumeroTemplates = protocoloBio.Pacote.Dados[i + 4] / fator;
                    dadosUsuarios.SecurityLevel = 0;
                    dadosUsuarios.AuthenticationMode = 0;
                    dadosUsuarios.AdministrationLevel = 0;
                    dadosUsuarios.QuantidadeDadosRecebidos++;
                    onUsuarioBiometria(dadosUsuarios, ((quantidadePacotesRecebido == 1) && (i == 0)));
                    i += tamanhoDados;
                }
                return SUCESSO;
            }
            catch (Exception e)
            {
                logEventos.AdicionarExcecao(String.Format("Não foi carregar a lista de usuários para o equipamento {0}.", numeroEquipamento), e);
                return ERR_DESCONHECIDO;
            }
        }
        /// <summary>
        /// Writes a user one template at a time with CMD_DB_ADD. Each 859-byte payload is the 4 ID
        /// bytes, the flag, the 51-byte registration and one 803-byte template. Param1 is 1 for the
        /// first template and 0 for the rest.
        /// </summary>
        private int GravarTemplates(int idUsuario, ref TUserRecordVirdi userRecord, ref TFPRecordVirdi fpRecordVirdi)
        {
            int retorno;
            int indexTemplates;
            int AdicionarUser = 1;
            byte[] userAndTemplate = new byte[859];
            indexTemplates = 0;

            userAndTemplate[indexTemplates++] = (byte)(idUsuario);
            userAndTemplate[indexTemplates++] = (byte)(idUsuario >> 8);
            userAndTemplate[indexTemplates++] = (byte)(idUsuario >> 16);
            userAndTemplate[indexTemplates++] = (byte)(idUsuario >> 24);
            userAndTemplate[indexTemplates++] = userRecord.UserFlag;
            Array.Copy(userRecord.RegistroUsuario, 0, userAndTemplate, indexTemplates, userRecord.RegistroUsuario.Length);
            indexTemplates += userRecord.RegistroUsuario.Length;

            for (int i = 0; i < userRecord.QuantidadeDigitais; i++)
            {
                Array.Copy(fpRecordVirdi.RegistroDigital, (i * 803), userAndTemplate, indexTemplates, 803);
                //Grava a digital
                retorno = EnviarComandoBiometria((byte)ComandoVirdi.CMD_DB_ADD, 0, AdicionarUser, 0, userAndTemplate, true);
                if (retorno != SUCESSO)
                {
                    logEventos.AdicionarErro(String.Format("Erro ao tentar ler o valor do comando 0x{0:x2} do leitor biométrico. Cod. Erro: 0x{1:x2}", ComandoVirdi.CMD_DB_GET_REC, protocoloBio.Pacote.ErroCode));
                    return retorno;
                }
                AdicionarUser = 0;
            }
            return SUCESSO;
        }

        /// <summary>
        /// Writes a whole user in one packet transfer. The buffer holds 56 header bytes plus 803
        /// bytes per template. A CMD_DB_ADD header framed as the data of CMD_TEMPLATE_RSP announces
        /// it, the buffer follows in 400-byte chunks each answered by CMD_ENQ, and a final
        /// CMD_DB_ADD packet with ErroCode 0 confirms the write.
        /// </summary>
        private int GravarTemplatesPacotes(int idUsuario, ref TUserRecordVirdi userRecord, ref TFPRecordVirdi fpRecordVirdi)
        {
            ProtocoloVirdi pacote = new ProtocoloVirdi();
            int retorno, tamanhoPacote, tamanhoPacoteFile, indexDigital, qtdePacoteParaEnviar;
            tamanhoPacote = 0;
            tamanhoPacoteFile = 400;
            qtdePacoteParaEnviar = 0;
            // The 56 header bytes match a 51-byte RegistroUsuario.
            byte[] buffer = new byte[56 + (userRecord.QuantidadeDigitais * 803)];
            byte[] pacoteEnvio = new byte[tamanhoPacoteFile];
            byte comandoResposta = (byte)ComandoVirdi.CMD_ENQ;

            //INDEX ZERO, IDUSER
            buffer[tamanhoPacote++] = (byte)(idUsuario);
            buffer[tamanhoPacote++] = (byte)(idUsuario >> 8);
            buffer[tamanhoPacote++] = (byte)(idUsuario >> 16);
            buffer[tamanhoPacote++] = (byte)(idUsuario >> 24);

            //INDEX 4, FLAG USER
            buffer[tamanhoPacote++] = userRecord.UserFlag;

            //Registro User
            Array.Copy(userRecord.RegistroUsuario, 0, buffer, tamanhoPacote, userRecord.RegistroUsuario.Length);
            tamanhoPacote += userRecord.RegistroUsuario.Length;

            //Copia de todas as digitais do user
            Array.Copy(fpRecordVirdi.RegistroDigital, 0, buffer, tamanhoPacote, fpRecordVirdi.RegistroDigital.Length);

            //Envio dados
            pacote.Pacote.Comando = (byte)ComandoVirdi.CMD_DB_ADD;
            pacote.Pacote.Wparametro = 0;
            pacote.Pacote.Param1 = 1;
            pacote.Pacote.Param2 = 0;
            pacote.Pacote.Dados = null;
            pacote.Pacote.ExDatalen = buffer.Length;

            // The packet count is one header packet plus the 400-byte chunks, rounded up. One
            // template gives 859 bytes: 2 + 1 + 1 = 4 packets, carrying 400, 400 and 59 bytes
            // after the header. 800 bytes would give 3 packets.
            qtdePacoteParaEnviar = (buffer.Length / pacoteEnvio.Length) + 1;
            qtdePacoteParaEnviar += (buffer.Length % pacoteEnvio.Length) > 0 ? 1 : 0; 
            retorno = EnviarComandoBiometria((byte)ComandoVirdi.CMD_TEMPLATE_RSP, qtdePacoteParaEnviar, 0, 20, pacote.Empacotar(0x02), true, 10000, comandoResposta);
            if (retorno != SUCESSO)
            {
                logEventos.AdicionarErro(String.Format("Não foi possível gravar a(s) digital(is) do usuário: {0}", idUsuario));
                return retorno;
            }
            tamanhoPacote = tamanhoPacoteFile;
            int acumuladorPacote = 0;
            for (indexDigital = 1; indexDigital < qtdePacoteParaEnviar; indexDigital++)
            {
                // For the last chunk, pacoteEnvio shrinks to the remainder so that only those
                // bytes are sent.
                if ((buffer.Length - acumuladorPacote) < pacoteEnvio.Length)
                {
                    tamanhoPacote = buffer.Length - acumuladorPacote;
                    Array.Resize(ref pacoteEnvio, tamanhoPacote);
                }
                Array.Copy(buffer, ((indexDigital - 1) * tamanhoPacoteFile), pacoteEnvio, 0, tamanhoPacote);
                acumuladorPacote += tamanhoPacote;
                retorno = EnviarComandoBiometria((byte)ComandoVirdi.CMD_TEMPLATE_RSP, qtdePacoteParaEnviar, indexDigital, tamanhoPacote, pacoteEnvio, true, 10000, comandoResposta);
                if (retorno != SUCESSO)
                {
                    logEventos.AdicionarErro(String.Format("Não foi possível gravar a(s) digital(is) do usuário: {0}", idUsuario));
                    return retorno;
                }
            }

            // The final reply is checked here by hand, because the transfer itself used CMD_ENQ as
            // its expected command.
            retorno = EsperaRespostaExtendida(ESPERA_RESPOSTA, false);
            if (retorno == SUCESSO)
            {
                comandoResposta = (byte)ComandoVirdi.CMD_DB_ADD;
                if (comandoResposta != protocoloBio.Pacote.Comando)
                {
                    logEventos.AdicionarErro(String.Format("Comando recebido diferente do comando esperado. Recebido {0:x2}, esperado {1:x2}.",
                        protocoloBio.Pacote.Comando, comandoResposta));
                    return ERR_DESCONHECIDO;
                }

                if (protocoloBio.Pacote.ErroCode != SUCESSO)
                {
                    logEventos.AdicionarErro(String.Format("Ocorreu um erro ao executar o comando 0x{0:x2}. Erro: 0x{1:x2}.", comandoResposta, protocoloBio.Pacote.ErroCode));
                    return ERR_DESCONHECIDO;
                }
            }
            return retorno;
        }

        /// <summary>
        /// Restores one user's templates. With the new layout it builds a single buffer: a 32-byte
        /// header, then for each finger a 24-byte header and the 800 bytes after each 803-byte
        /// block's 3-byte prefix. The header holds 0xEE 0xEE 0x55 0x52, the total length, the ID,
        /// the finger count, the flag, RegistroUsuario[0], twice the finger count, and
        /// RegistroUsuario[3..10] and [23..30]. This is the layout LerTemplatesPacotes decodes.
        /// With the old layout each finger goes separately as an 859-byte CMD_DB_ADD payload.
        /// </summary>
        private int GravarTemplatesPacotesDigital(int idUsuario, ref TUserRecordVirdi userRecord, ref TFPRecordVirdi fpRecordVirdi)
        {
            ProtocoloVirdi pacote = new ProtocoloVirdi();
            int retorno, tamanhoPacote, tamanhoPacoteFile, indexDigital, qtdePacoteParaEnviar;
            tamanhoPacote = 0;
            tamanhoPacoteFile = 400;
            qtdePacoteParaEnviar = 0;

            byte[] buffer = new byte[859];
            byte[] pacoteEnvio = new byte[tamanhoPacoteFile];
            
            byte comandoResposta = (byte)ComandoVirdi.CMD_ENQ;
            // The inner new-layout loop reuses i and leaves it at QuantidadeDigitais. In that case
            // the outer loop makes a single pass that sends every finger.
            for (int i = 0; i < userRecord.QuantidadeDigitais; i++)
            {
                tamanhoPacote = 0;
                comandoResposta = (byte)ComandoVirdi.CMD_ENQ;
                Array.Resize(ref pacoteEnvio, 400);
                tamanhoPacoteFile = 400;
                qtdePacoteParaEnviar = 0;
                if (usaProtocoloNovoVirdi == SIM)
                {
                    int nextFID = 0;
                    // For example, 2 fingers give 32 + 2 × 824 = 1680 bytes and a nextFID of 1680.
                    Array.Resize(ref buffer, 32 + (824 * userRecord.QuantidadeDigitais));
                    buffer[tamanhoPacote++] = 0xEE;
                    buffer[tamanhoPacote++] = 0xEE;
                    buffer[tamanhoPacote++] = 0x55;
                    buffer[tamanhoPacote++] = 0x52;
                    nextFID = 32 + (userRecord.QuantidadeDigitais * 824);
                    buffer[tamanhoPacote++] = (byte)nextFID;
                    buffer[tamanhoPacote++] = (byte)(nextFID >> 8);
                    buffer[tamanhoPacote++] = (byte)(nextFID >> 16);
                    buffer[tamanhoPacote++] = (byte)(nextFID >> 24);
                    buffer[tamanhoPacote++] = (byte)(idUsuario);
                    buffer[tamanhoPacote++] = (byte)(idUsuario >> 8);
                    buffer[tamanhoPacote++] = (byte)(idUsuario >> 16);
                    buffer[tamanhoPacote++] = (byte)(idUsuario >> 24);
                    buffer[tamanhoPacote++] = (byte)userRecord.QuantidadeDigitais;
                    buffer[tamanhoPacote++] = userRecord.UserFlag;
                    buffer[tamanhoPacote++] = userRecord.RegistroUsuario[0];
                    buffer[tamanhoPacote++] = (byte)(userRecord.QuantidadeDigitais * 2);
                    Array.Copy(userRecord.RegistroUsuario, 3, buffer, tamanhoPacote, 8);
                    tamanhoPacote += 8;
                    Array.Copy(userRecord.RegistroUsuario, 23, buffer, tamanhoPacote, 8);
                    tamanhoPacote += 8;

                    for (i = 0; i < userRecord.QuantidadeDigitais; i++)
                    {
                        buffer[tamanhoPacote++] = 0x46;
                        buffer[tamanhoPacote++] = 0x50;
                        buffer[tamanhoPacote++] = 0x02;
                        buffer[tamanhoPacote++] = (byte)i;
                        buffer[tamanhoPacote++] = (byte)(idUsuario);
                        buffer[tamanhoPacote++] = (byte)(idUsuario >> 8);
                        buffer[tamanhoPacote++] = (byte)(idUsuario >> 16);
                        buffer[tamanhoPacote++] = (byte)(idUsuario >> 24);
                        buffer[tamanhoPacote++] = 0x90;
                        buffer[tamanhoPacote++] = 0x01;
                        buffer[tamanhoPacote++] = 0x90;
                        buffer[tamanhoPacote++] = 0x01;
                        buffer[tamanhoPacote++] = userRecord.UserFlag;
                        buffer[tamanhoPacote++] = 0x00;
                        buffer[tamanhoPacote++] = 0x00;
                        buffer[tamanhoPacote++] = 0x00;
                        buffer[tamanhoPacote++] = 0x00;
                        buffer[tamanhoPacote++] = 0x00;
                        buffer[tamanhoPacote++] = 0x00;
                        buffer[tamanhoPacote++] = 0x00;
                        buffer[tamanhoPacote++] = 0x00;
                        buffer[tamanhoPacote++] = 0x00;
                        buffer[tamanhoPacote++] = 0x00;
                        buffer[tamanhoPacote++] = 0x00;
                        Array.Copy(fpRecordVirdi.RegistroDigital, (i * 803) + 3, buffer, tamanhoPacote, 800);
                        tamanhoPacote += 800;
                    }
                }
                else
                {
                    Array.Resize(ref buffer, 859);
                    buffer[tamanhoPacote++] = (byte)(idUsuario);
                    buffer[tamanhoPacote++] = (byte)(idUsuario >> 8);
                    buffer[tamanhoPacote++] = (byte)(idUsuario >> 16);
                    buffer[tamanhoPacote++] = (byte)(idUsuario >> 24);
                    buffer[tamanhoPacote++] = userRecord.UserFlag;

                    Array.Copy(userRecord.RegistroUsuario, 0, buffer, tamanhoPacote, userRecord.RegistroUsuario.Length);
                    tamanhoPacote += userRecord.RegistroUsuario.Length;
                    Array.Copy(fpRecordVirdi.RegistroDigital, i * 803, buffer, tamanhoPacote, 803);
                }



                //Envio dados
                pacote.Pacote.Limpar();
                if (usaProtocoloNovoVirdi == SIM)
                    pacote.Pacote.Comando = (byte)ComandoVirdi.CMD_MATCH_PROCESS_EX1;
                else
                    pacote.Pacote.Comando = (byte)ComandoVirdi.CMD_DB_ADD;
                pacote.Pacote.Wparametro = 0;
                // With the old layout only the first finger sends Param1 1; the new layout sends
                // 0.
                pacote.Pacote.Param1 = (i == 0 && usaProtocoloNovoVirdi != SIM) ? 1 : 0;
                pacote.Pacote.Param2 = 0;
                pacote.Pacote.Dados = null;
                pacote.Pacote.ExDatalen = buffer.Length;

                // Counted the same way as in GravarTemplatesPacotes: 1680 bytes give 4 + 1 + 1 = 6
                // packets, and 859 bytes give 4.
                qtdePacoteParaEnviar = (buffer.Length / pacoteEnvio.Length) + 1;
                qtdePacoteParaEnviar += (buffer.Length % pacoteEnvio.Length) > 0 ? 1 : 0;
                retorno = EnviarComandoBiometria((byte)ComandoVirdi.CMD_TEMPLATE_RSP, qtdePacoteParaEnviar, 0, 20, pacote.Empacotar(0x02), true, 10000, comandoResposta);
                if (retorno != SUCESSO)
                {
                    logEventos.AdicionarErro(String.Format("Não foi possível restaurar a(s) digital(is) do usuário: {0}", idUsuario));
                    return retorno;
                }

                tamanhoPacote = tamanhoPacoteFile;
                int acumuladorPacote = 0;
                for (indexDigital = 1; indexDigital < qtdePacoteParaEnviar; indexDigital++)
                {
                    if ((buffer.Length - acumuladorPacote) < pacoteEnvio.Length)
                    {
                        tamanhoPacote = buffer.Length - acumuladorPacote;
                        Array.Resize(ref pacoteEnvio, tamanhoPacote);
                    }
                    Array.Copy(buffer, ((indexDigital - 1) * tamanhoPacoteFile), pacoteEnvio, 0, tamanhoPacote);
                    acumuladorPacote += tamanhoPacote;
                    retorno = EnviarComandoBiometria((byte)ComandoVirdi.CMD_TEMPLATE_RSP, qtdePacoteParaEnviar, indexDigital, tamanhoPacote, pacoteEnvio, true, 10000, comandoResposta);
                    if (retorno != SUCESSO)
                    {
                        logEventos.AdicionarErro(String.Format("Não foi possível restaurar a(s) digital(is) do usuário: {0}", idUsuario));
                        return retorno;
                    }
                }

                // The closing packet must carry the header's command (CMD_MATCH_PROCESS_EX1 or
                // CMD_DB_ADD) and ErroCode 0.
                retorno = EsperaRespostaExtendida(ESPERA_RESPOSTA, false);
                if (retorno == SUCESSO)
                {
                    if (usaProtocoloNovoVirdi == SIM)
                        comandoResposta = (byte)ComandoVirdi.CMD_MATCH_PROCESS_EX1;
                    else
                        comandoResposta = (byte)ComandoVirdi.CMD_DB_ADD;
                    if (comandoResposta != protocoloBio.Pacote.Comando)
                    {
                        logEventos.AdicionarErro(String.Format("Não foi possível restaurar a(s) digital(is) do usuário: {0}", idUsuario));
                        logEventos.AdicionarErro(String.Format("Comando recebido diferente do comando esperado. Recebido {0:x2}, esperado {1:x2}. Usuário: {2}",
                        protocoloBio.Pacote.Comando, comandoResposta, idUsuario));
                        return ERR_DESCONHECIDO;
                    }

                    if (protocoloBio.Pacote.ErroCode != SUCESSO)
                    {
                        logEventos.AdicionarErro(String.Format("Não foi possível restaurar a(s) digital(is) do usuário: {0}", idUsuario));
                        logEventos.AdicionarErro(String.Format("Ocorreu um erro ao executar o comando 0x{0:x2}. Erro: 0x{1:x2}. Usuário: {2}", comandoResposta, protocoloBio.Pacote.ErroCode, idUsuario));
                        return ERR_DESCONHECIDO;
                    }
                }
                else
                {
                    logEventos.AdicionarErro(String.Format("Não foi possível restaurar a(s) digital(is) do usuário: {0}", idUsuario));
                    return retorno;
                }
            }
            return SUCESSO;
        }

        /// <summary>
        /// Deletes one user with CMD_DB_DEL. A device error code of 0 or of INDEFINIDO (10) counts
        /// as success, even when EnviarComandoBiometria reported a failure. Any other failure
        /// returns the send error or ERR_DESCONHECIDO.
        /// </summary>
        private int ApagarUsuario(int idUsuario)
        {
            int retorno;
            retorno = EnviarComandoBiometria((byte)ComandoVirdi.CMD_DB_DEL, 0, idUsuario, 0, null, true);
            if (retorno != SUCESSO && protocoloBio.Pacote.ErroCode != INDEFINIDO)
                return retorno;
            if (protocoloBio.Pacote.ErroCode == SUCESSO || protocoloBio.Pacote.ErroCode == INDEFINIDO)
            {
                return SUCESSO;
            }
            logEventos.AdicionarErro(String.Format("Erro ao tentar apagar os templates do Usuário {0} do leitor biométrico. Cod. Erro: 0x{1:x2}", idUsuario, protocoloBio.Pacote.ErroCode));
            return ERR_DESCONHECIDO;
        }

        /// <summary>
        /// Reads every user listed in usuariosBioBKPObj, which must be a UsuariosBio, through
        /// LerTemplatesPacotes. It then writes the backup file, or the export file when
        /// exportacaoDigitais is set. A failed user is retried after a 1.5 s pause, a CMD_SYNC and
        /// a 4 s pause. intento counts consecutive failures and resets after each success; the run
        /// stops after 11 failures in a row. An empty list returns SUCESSO without writing.
        /// </summary>
        public int CriarBackup(Object usuariosBioBKPObj, FileStream arquivoBackup, /*OPCIONAIS*/ bool exportacaoDigitais = false)
        {
            UsuariosBio usuariosBioBKP = ((UsuariosBio)usuariosBioBKPObj);
            int retorno = 0xFF, indexUser = 0, intento = 0;
            TUserRecordVirdi userRecord = new TUserRecordVirdi();
            TFPRecordVirdi fpRecordVirdi = new TFPRecordVirdi();
            int maxIntento = INDEFINIDO;
            try
            {
                userRecord.RegistroUsuario = new byte[51];
                fpRecordVirdi.RegistroDigital = new byte[803];
                
                if (usuariosBioBKP.QuantidadeUsuarios == 0)
                {
                    SetProgress("Não existem usuários cadastrados no leitor biométrico.");
                    logEventos.AdicionarInformacao("Não existem usuários cadastrados no leitor biométrico.");
                    return SUCESSO;
                }

                while ((indexUser < usuariosBioBKP.QuantidadeUsuarios) && (intento <= maxIntento))
                {
                    retorno = LerTemplatesPacotes(usuariosBioBKP[indexUser].UserID, ref userRecord, ref fpRecordVirdi);
                    if (retorno != SUCESSO)
                    {
                        // 0x84 is what LerTemplatesPacotes returns when the reader announces no
                        // packets for the user; it ends the backup at once with no retry.
                        if (retorno == 0x84) return retorno;
                        intento++;
                        Thread.Sleep(1500);
                        EnviarComandoBiometria((byte)ComandoVirdi.CMD_SYNC, 0, 0, 0, null, true);
                        Thread.Sleep(4000);
                    }
                    else
                    {
                        SetProgress(1, "Lendo digitais ...");
                        // The reader's user flag becomes AdminLevel and SecurityLevel is set to 0;
                        // the backup file writer adds both into the checksum.
                        usuariosBioBKP[indexUser].AdminLevel = userRecord.UserFlag;
                        usuariosBioBKP[indexUser].SecurityLevel = 0;

                        userRecord.RegistroUsuario.CopyTo(usuariosBioBKP[indexUser].RegistroUsuario, 0);

                        // NumOfTemplates counts two per finger; the export writer and
                        // RestauraBKPDigitais halve it again.
                        usuariosBioBKP[indexUser].NumOfTemplates = userRecord.QuantidadeDigitais * 2;
                        usuariosBioBKP[indexUser].TemplatesData = new byte[fpRecordVirdi.RegistroDigital.Length];
                        fpRecordVirdi.RegistroDigital.CopyTo(usuariosBioBKP[indexUser].TemplatesData, 0);
                        intento = 0;

                        indexUser++;
                        if (exportacaoDigitais)
                        {
                            Thread.Sleep(50);
                        }
                    }
                }

                if (indexUser >= usuariosBioBKP.QuantidadeUsuarios)
                {
                    if (!exportacaoDigitais)
                    {
                        SetProgress("Gravando arquivo de backup das digitais...");
                        if (GravarArquivoUsuarios(arquivoBackup, usuariosBioBKP))
                            return SUCESSO;
                        SetProgress("Erro no backup das digitais do leitor biométrico");
                        logEventos.AdicionarErro("Erro na gravação do arquivo de backup das digitais do leitor biométrico.");
                    }
                    else
                    {
                        SetProgress("Gravando arquivo de exportação das digitais...");
                        if (GravarArquivoUsuariosExportados(arquivoBackup, usuariosBioBKP))
                            return SUCESSO;
                        SetProgress("Erro na exportação das digitais do leitor biométrico");
                        logEventos.AdicionarErro("Erro na gravação do arquivo de digitais exportadas do leitor biométrico.");
                    }

                    return ERR_DESCONHECIDO;
                }

                // Reaching this point means the retry limit was spent on
                // usuariosBioBKP[indexUser], and retorno holds that user's last error.
                SetProgress(0, "Erro no backup das digitais do leitor biométrico");
                logEventos.AdicionarErro(String.Format("Erro na leitura dos templates do usuário de ID {0}. Número de Erros: {1}; Cod. Erro: 0x{2:x2}", usuariosBioBKP[indexUser].UserID, intento, retorno));
                return ERR_DESCONHECIDO;
            }
            catch (Exception e)
            {
                logEventos.AdicionarExcecao("Ocorreram erros ao tentar realizar o backup\\exportação das digitais do leitor biométrico.", e);
                SetProgress("Erro no backup\\exportação das digitais do leitor biométrico");
                return ERR_DESCONHECIDO;
            }
        }

        /// <summary>
        /// Writes every user of usuariosBioRestaurarObj, which must be a UsuariosBio, back to the
        /// reader with GravarTemplatesPacotesDigital. After a failure the same user is tried again,
        /// and this retry first deletes the user with ApagarUsuario. Up to 11 failures in a row are
        /// allowed before ERR_DESCONHECIDO is returned.
        /// </summary>
        public int RestauraBKPDigitais(Object usuariosBioRestaurarObj, String fileName)
        {
            UsuariosBio usuariosBioRestaurar = ((UsuariosBio)usuariosBioRestaurarObj);
            int retorno = 0xFF, indexUser = 0, intento = 0;
            int maxIntento = INDEFINIDO;
            TUserRecordVirdi userRecord = new TUserRecordVirdi();
            TFPRecordVirdi fpRecordVirdi = new TFPRecordVirdi();
            userRecord.RegistroUsuario = new byte[51];
            fpRecordVirdi.RegistroDigital = new byte[803];
            String nomeArquivo = "";
            try
            {
                logEventos.AdicionarInformacao(String.Format("Restaurando digitais do equipamento {0}.",numeroEquipamento));

                // Index of the user whose last write failed; -1 until a failure happens.
                int usuarioReiniciar = -1;
                SetProgress("Restaurando digitais...");
                while ((indexUser < usuariosBioRestaurar.QuantidadeUsuarios) && (intento <= maxIntento))
                {

                    // Converts the two-per-finger count back into a finger count.
                    userRecord.QuantidadeDigitais = usuariosBioRestaurar[indexUser].NumOfTemplates / 2;
                    userRecord.UserFlag = usuariosBioRestaurar[indexUser].AdminLevel;
                    usuariosBioRestaurar[indexUser].RegistroUsuario.CopyTo(userRecord.RegistroUsuario, 0);
                    Array.Resize(ref fpRecordVirdi.RegistroDigital, usuariosBioRestaurar[indexUser].TemplatesData.Length);
                    Array.Copy(usuariosBioRestaurar[indexUser].TemplatesData, fpRecordVirdi.RegistroDigital, usuariosBioRestaurar[indexUser].TemplatesData.Length);
                    if (indexUser == usuarioReiniciar)
                    {
                        logEventos.AdicionarInformacao(String.Format("Apagando digital do usuário {0}", usuariosBioRestaurar[indexUser].UserID));
                        // Arming the reply flag for 80 ms lets the receiver store any packet it
                        // still holds from the failed attempt, so that packet is not taken as the
                        // reply to CMD_DB_DEL.
                        Interlocked.CompareExchange(ref retornoComandoVirdi.aguardandoRespostaComando, 1, 0);
                        Thread.Sleep(80);
                        Interlocked.CompareExchange(ref retornoComandoVirdi.aguardandoRespostaComando, 0, 1);
                        retorno = ApagarUsuario(usuariosBioRestaurar[indexUser].UserID);
                        if (retorno == SUCESSO)
                            retorno = GravarTemplatesPacotesDigital(usuariosBioRestaurar[indexUser].UserID, ref userRecord, ref fpRecordVirdi);
                    }
                    else
                    {
                        logEventos.AdicionarInformacao(String.Format("Gravando digital do usuário {0}", usuariosBioRestaurar[indexUser].UserID));
                        retorno = GravarTemplatesPacotesDigital(usuariosBioRestaurar[indexUser].UserID, ref userRecord, ref fpRecordVirdi);
                    }

                    if (retorno == SUCESSO)
                    {
                        intento = 0;
                        indexUser++;
                        SetProgress(1);
                    }
                    else
                    {
                        intento++;
                        usuarioReiniciar = indexUser;
                    }
                }
                if (indexUser < usuariosBioRestaurar.QuantidadeUsuarios)
                {
                    SetProgress("Erro na restauração das digitais do leitor biométrico");
                    logEventos.AdicionarErro(String.Format("Erro na gravação dos templates do usuário de ID {0}. Número de Erros: {1}; Cod. Erro: 0x{2:x2}", usuariosBioRestaurar[indexUser].UserID, intento, retorno));
                    return ERR_DESCONHECIDO;
                }
                logEventos.AdicionarInformacao(String.Format("A restauração de digitais do equipamento {0} foi realizada com sucesso.", numeroEquipamento));
                return SUCESSO;
            }
            catch (Exception e)
            {
                logEventos.AdicionarExcecao(String.Format("Erro ao restaurar o arquivo de backup {0}", nomeArquivo), e); 
                SetProgress("Erro ao ler o arquivo de backup.");
                return ERR_DESCONHECIDO;
            }
        }

        /// <summary>
        /// Sends the firmware file in 400-byte chunks with CMD_FLASH_DOWNLOAD, waiting for each
        /// reply. Param1 is the chunk's offset and Param2 is the total file length. A 1000-byte
        /// file goes as 400 bytes at 0, 400 at 400 and 200 at 800. The first failure stops the
        /// upload and returns its code.
        /// </summary>
        public int AtualizaFirmware(FileStream arquivoFirmware)
        {
            int retorno = SUCESSO;
            int posicaoDados = 0;
            byte[] dadosLeitura = new byte[400];
            try
            {
                SetProgress(0, "Atualizando leitor biométrico...");
                byte[] firmware = new byte[arquivoFirmware.Length];
                arquivoFirmware.Read(firmware, 0, (int)arquivoFirmware.Length);
                int tamanho = 0;
                while (firmware.Length > posicaoDados)
                {
                    tamanho = firmware.Length - posicaoDados;
                    if (tamanho < 400)
                        Array.Resize(ref dadosLeitura, tamanho);
                    Array.Copy(firmware, posicaoDados, dadosLeitura, 0, dadosLeitura.Length);
                    retorno = EnviarComandoBiometria((byte)ComandoVirdi.CMD_FLASH_DOWNLOAD, 0, posicaoDados, (int)arquivoFirmware.Length, dadosLeitura, true);

                    if (retorno != SUCESSO)
                    {
                        logEventos.AdicionarErro(String.Format("Erro {0:x2} ao atualizar o firmeware do equipamento {1}.",
                            retorno, numeroEquipamento));
                        return retorno;
                    }

                    SetProgress(1);
                    posicaoDados += dadosLeitura.Length;

                }
                return SUCESSO;
            }
            catch (Exception e)
            {
                logEventos.AdicionarExcecao("Erro ao tentar atualizar o firmware do leitor", e);
                SetProgress("Erro ao tentar atualizar o firmware do leitor biométrico.");
                return ERR_DESCONHECIDO;
            }
        }

        /// <summary>
        /// Sends the text as ASCII bytes, so characters outside ASCII become '?'.
        /// CMD_DB_PERSONALIZE_GET announces the byte count in Param1. CMD_DB_PERSONALIZE_END then
        /// carries the count in Param2 and the bytes as data.
        /// </summary>
        public int PersonalizaLeitorBio(String valorPersonalizado)
        {
            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
            byte[] valorPersonalize = asciiEncoding.GetBytes(valorPersonalizado);

            int retorno = EnviarComandoBiometria((byte)ComandoVirdi.CMD_DB_PERSONALIZE_GET, 0, valorPersonalize.Length, 0, null, true);
            if (retorno != SUCESSO)
            {
                return retorno;
            }

            retorno = EnviarComandoBiometria((byte)ComandoVirdi.CMD_DB_PERSONALIZE_END, 0, 0, valorPersonalize.Length, valorPersonalize, true);
            if (retorno != SUCESSO)
            {
                return retorno;
            }

            return SUCESSO;
        }

        /// <summary>
        /// Writes one user from a binary record, read little-endian by BinaryReader: an int32 ID,
        /// one byte of finger count, an int16 template size, then (size + 3) bytes per finger. With
        /// size 800 and 2 fingers, 1606 template bytes are read. The user is deleted first, and
        /// with zero fingers only the deletion happens. The flag is fixed at 0x41 and the
        /// registration is 51 zero bytes.
        /// </summary>
        public int GravarUsuarioDB(byte[] registro)
        {
            MemoryStream ms = new MemoryStream(registro);
            BinaryReader br = new BinaryReader(ms);
            try
            {
                int idUsuario = br.ReadInt32();
                TUserRecordVirdi userRecord = new TUserRecordVirdi();
                userRecord.QuantidadeDigitais = br.ReadByte();
                userRecord.UserFlag = 0x41;
                userRecord.RegistroUsuario = new byte[51];
                short sizeFinger = br.ReadInt16();
                TFPRecordVirdi fpRecordVirdi = new TFPRecordVirdi();
                if (userRecord.QuantidadeDigitais > 0)
                {
                    // The 3 extra bytes per finger make each block 803 bytes, the unit
                    // GravarTemplatesPacotesDigital slices by.
                    fpRecordVirdi.RegistroDigital = new byte[(sizeFinger + 3) * userRecord.QuantidadeDigitais];
                    ms.Read(fpRecordVirdi.RegistroDigital, 0, fpRecordVirdi.RegistroDigital.Length);
                }

                int retorno = ApagarUsuario(idUsuario);
                if (retorno != SUCESSO || userRecord.QuantidadeDigitais == 0) return retorno;

                return GravarTemplatesPacotesDigital(idUsuario, ref userRecord, ref fpRecordVirdi);
            }
            finally
            {
                ms.Dispose();
                ms = null;
                br = null;
            }
        }
    }
}
