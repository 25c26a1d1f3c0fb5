/*
 * Runs a device's record collection as a command exchange (start, read blocks, finish) sent
 * through a caller-supplied delegate, and writes the decoded access records to .prv files.
 * ColetarDados drives the sequence. IniciarColeta learns how many blocks to expect, LerBlocoColeta
 * fetches each block, and ObterRegistro decodes each fixed-size record. Records inside the
 * optional date filter go to ArquivoColeta, either one named file or one file per year-month.
 * Executar either shows a progress form or calls ColetarDados directly, and the form field, when
 * set, receives a status message at each exit point. Failures are logged through the shared Log
 * and returned as integer codes.
 */
using System;
using Brarerix.Util;
using Brarerix.LogEventos;

namespace Brarerix.Comunicador
{
    /// <summary>
    /// Classe responsável por executar todas as operações de coleta de dados do equipamento.
    /// </summary>
    internal class Coleta
    {
        #region Constantes

        /// <summary>
        /// Size of one access record inside a block when the device sends no seconds byte. With
        /// ComunicacaoSuportaSegundos each record is one byte longer (15), and that extra byte
        /// carries the seconds.
        /// </summary>
        private const byte TAM_REGISTRO_ACESSO = 14;

        // IniciarColeta
        private const byte RET_INICIAR_SUCESSO = 0;
        /// <summary>
        /// Status codes read from byte 1 of the reply to the start command. IniciarColeta maps each
        /// of them to a log entry and a return code.
        /// </summary>
        private const byte RET_INICIAR_NENHUM_REGISTRO = 1;
        private const byte RET_INICIAR_COLETA_JA_INICIADA = 2;
        private const byte RET_INICIAR_COLETA_QTD_REG_INVALIDA = 3;

        // LerBlocoColeta
        private const byte RET_LER_BLOCO_SUCESSO = 0;
        /// <summary>
        /// Status codes read from byte 1 of the reply to the read-block command. "No record" is
        /// still returned as success, and the read loop stops on it.
        /// </summary>
        private const byte RET_LER_BLOCO_NENHUM_REGISTRO = 1;
        private const byte RET_LER_COLETA_NAO_INICIADA = 2;

        // FinalizarColeta
        private const byte RET_FINALIZAR_SUCESSO = 0;
        /// <summary>
        /// Status codes read from byte 1 of the reply to the finish command. ObterRegistro and
        /// other helpers also reuse RET_FINALIZAR_COLETA_NAO_INICIADA (2) as a generic failure
        /// code.
        /// </summary>
        private const byte RET_FINALIZAR_NENHUM_REGISTRO = 1;
        private const byte RET_FINALIZAR_COLETA_NAO_INICIADA = 2;

        // Registro
        private const byte TIPO_REGISTRO = 0x03;
        /// <summary>
        /// Possible values of the low two bits of the status byte (byte 13), isolated with
        /// TIPO_REGISTRO = 0x03. They map in order to TipoRegistro 0 to 3.
        /// </summary>
        private const byte TIPO_REGISTRO_NORMAL = 0x00;
        private const byte TIPO_REGISTRO_BLOQUEADO = 0x01;
        private const byte TIPO_REGISTRO_MESTRE = 0x02;
        private const byte TIPO_REGISTRO_FALHA_BIO = 0x03;
        /// <summary>
        /// Mask for bits 2 to 4 of the status byte. Seven of its eight possible results are mapped
        /// below. A masked value of 0x00 has no case, so ObterRegistro rejects that record.
        /// </summary>
        private const byte FONTE_REGISTRO = 0x1C;
        private const byte FONTE_REGISTRO_LEITOR1 = 0x04;
        private const byte FONTE_REGISTRO_LEITOR2 = 0x18;
        private const byte FONTE_REGISTRO_TECLADO = 0x08;
        private const byte FONTE_REGISTRO_BIO = 0x0C;
        private const byte FONTE_REGISTRO_LEITOR1_BIO = 0x10;
        private const byte FONTE_REGISTRO_LEITOR2_BIO = 0x1C;
        private const byte FONTE_REGISTRO_TECLADO_BIO = 0x14;
        /// <summary>
        /// Mask for bits 5 and 6 of the status byte. It gives one of four direction letters: S, E,
        /// D or M.
        /// </summary>
        private const byte SENTIDO_REGISTRO = 0x60;
        private const byte SENTIDO_REGISTRO_SAIDA = 0x40;
        private const byte SENTIDO_REGISTRO_ENTRADA = 0x20;
        private const byte SENTIDO_REGISTRO_DESCONHECIDO = 0x00;
        private const byte SENTIDO_REGISTRO_MESTRE = 0x60;
        /// <summary>
        /// Mask for the top bit of the status byte. Note that a set bit (GIROU) is stored as Giro =
        /// 0, and a clear bit as Giro = 1.
        /// </summary>
        private const byte BRACO_REGISTRO = 0x80;
        private const byte BRACO_REGISTRO_NAO_GIROU = 0x00;
        private const byte BRACO_REGISTRO_GIROU = 0x80;
        #endregion

        #region Atributos

        /// <summary>
        /// Block count announced by the device in IniciarColeta. ColetarDados decrements it once
        /// per block read.
        /// </summary>
        private int numBlocos;
        private string nomeArquivo;
        private string localArmazenamentoArquivo;
        /// <summary>
        /// Device number, used only to label log messages, file contents and the progress form.
        /// </summary>
        private string numeroEquipamento;
        private FiltroColeta filtro;
        private TipoColeta tipoColeta;
        /// <summary>
        /// Transport callback that sends a command and returns the reply. Every device exchange in
        /// this class passes through EnviarComando, which calls it.
        /// </summary>
        private EnviarComandoColetaDelegate delEnviarComando;
        /// <summary>
        /// Progress form. It is non-null only while Executar runs with exibeFormulario set, and
        /// ColetarDados updates it only when it is present.
        /// </summary>
        private FProgressoAtualizacao form;
        private Log logEventos;
        /// <summary>
        /// When true, each record is 15 bytes and ObterRegistro reads seconds from byte 14.
        /// </summary>
        private bool ComunicacaoSuportaSegundos;
        /// <summary>
        /// Passed unchanged to every ArquivoColeta this class creates.
        /// </summary>
        private bool HabilitaSegundos;

        #endregion

        #region Construtor

        /// <summary>
        /// Construtor da classe.
        /// </summary>
        /// <param name="localArmazenamentoArquivo">Diretório onde serão salvos os registros obtidos.</param>
        /// <param name="nomeArquivo">Nome do arquivo onde serão salvos os registros obtidos.</param>
        /// <param name="logEventos">Log de eventos da classe Comunicador.</param>
        public Coleta(string localArmazenamentoArquivo, string nomeArquivo, string numeroEquipamento, FiltroColeta filtro, TipoColeta tipoColeta, EnviarComandoColetaDelegate delEnviarComando, Log logEventos, bool ComunicacaoSuportaSegundos = false, bool HabilitaSegundos = false)
        {
            this.logEventos = logEventos;
            this.filtro = filtro;
            this.localArmazenamentoArquivo = localArmazenamentoArquivo;
            this.nomeArquivo = nomeArquivo;
            this.numeroEquipamento = numeroEquipamento;
            this.numBlocos = 0;
            this.tipoColeta = tipoColeta;
            this.delEnviarComando = delEnviarComando;
            this.ComunicacaoSuportaSegundos = ComunicacaoSuportaSegundos;
            this.HabilitaSegundos = HabilitaSegundos;
        }

        #endregion

        #region Métodos Privados

        /// <summary>
        /// Decodes one record buffer into a RegistroAcesso. Layout: bytes 0 to 4 are day, month,
        /// year (offset from 2000), hour and minute; bytes 5 to 12 are the badge; byte 13 is the
        /// status flags; byte 14, if present, is seconds. It returns RET_FINALIZAR_SUCESSO, or
        /// RET_FINALIZAR_COLETA_NAO_INICIADA when the record is rejected, and the caller then skips
        /// that record.
        /// </summary>
        private int ObterRegistro(byte[] regBuffer, out RegistroAcesso registro)
        {
            registro = new RegistroAcesso();

            // A first byte of 0xFF is rejected before any parsing and is not logged.
            if (regBuffer[0] == 0xFF)
                return RET_FINALIZAR_COLETA_NAO_INICIADA;

            try
            {
                byte[] crachaBcd = new byte[8];

                // Data-Hora
                int ano = Conversor.BcdToInt(regBuffer[2]) + 2000;
                byte mes = Conversor.BcdToInt(regBuffer[1]);
                byte dia = Conversor.BcdToInt(regBuffer[0]);
                byte horas = Conversor.BcdToInt(regBuffer[3]);
                byte minutos = Conversor.BcdToInt(regBuffer[4]);
                // Seconds are read only when the buffer has the 15-byte form. Otherwise they
                // default to 0.
                int segundos = regBuffer.Length != 15 ? 0 : Conversor.BcdToInt(regBuffer[14]);
                // An impossible date, such as month 0, makes the DateTime constructor throw. The
                // catch below logs the raw bytes and rejects the record.
                registro.DataHora = new DateTime(ano, mes, dia, horas, minutos, segundos);

                // Cracha
                Array.Copy(regBuffer, 5, crachaBcd, 0, crachaBcd.Length);
                // The eight badge bytes become one number, written as text and left-padded with
                // zeros to 16 characters.
                registro.Cracha = Conversor.BcdToInt(crachaBcd).ToString().PadLeft(16, '0');

                // Tipo de registro
                switch (regBuffer[13] & TIPO_REGISTRO)
                {
                    case TIPO_REGISTRO_NORMAL:
                        registro.TipoRegistro = 0;
                        break;
                    case TIPO_REGISTRO_BLOQUEADO:
                        registro.TipoRegistro = 1;
                        break;
                    case TIPO_REGISTRO_MESTRE:
                        registro.TipoRegistro = 2;
                        break;
                    case TIPO_REGISTRO_FALHA_BIO:
                        registro.TipoRegistro = 3;
                        break;
                    default:
                        // Partial collections log the whole record in hex. Total collections log
                        // only the masked value.
                        if (this.tipoColeta == TipoColeta.Parcial)
                            this.logEventos.AdicionarErro(String.Format("Erro na extração do registro de coleta, o valor do flag de status do registro gerou um valor inválido para o tipo de registro.\r\n Valor do registro: ({0}). Equipamento: {1}", Conversor.ByteArrayToHexStr(regBuffer), this.numeroEquipamento));
                        else
                            this.logEventos.AdicionarErro(String.Format("Não foi possível obter o tipo de registro no equipamento {0}. Informação: {1}", this.numeroEquipamento, regBuffer[13] & TIPO_REGISTRO));

                        return RET_FINALIZAR_COLETA_NAO_INICIADA;
                }

                // Fonte do registro
                switch (regBuffer[13] & FONTE_REGISTRO)
                {
                    case FONTE_REGISTRO_LEITOR1:
                        registro.FonteRegistro = 1;
                        break;
                    case FONTE_REGISTRO_TECLADO:
                        registro.FonteRegistro = 2;
                        break;
                    case FONTE_REGISTRO_BIO:
                        registro.FonteRegistro = 3;
                        break;
                    case FONTE_REGISTRO_LEITOR1_BIO:
                        registro.FonteRegistro = 4;
                        break;
                    case FONTE_REGISTRO_TECLADO_BIO:
                        registro.FonteRegistro = 5;
                        break;
                    case FONTE_REGISTRO_LEITOR2:
                        registro.FonteRegistro = 6;
                        break;
                    case FONTE_REGISTRO_LEITOR2_BIO:
                        registro.FonteRegistro = 7;
                        break;
                    default:
                        if (this.tipoColeta == TipoColeta.Parcial)
                            this.logEventos.AdicionarErro(String.Format("Erro na extração do registro de coleta, o valor do flag de status do registro gerou um valor inválido para a fonte do registro.\r\n Valor do registro: ({0}). Equipamento: {1}.", Conversor.ByteArrayToHexStr(regBuffer), this.numeroEquipamento));
                        else
                            this.logEventos.AdicionarErro(String.Format("Não foi possível obter a fonte do registro no equipamento {0}. Informação: {1}", this.numeroEquipamento, regBuffer[13] & FONTE_REGISTRO));

                        return RET_FINALIZAR_COLETA_NAO_INICIADA;
                }

                // Sentido de giro
                switch (regBuffer[13] & SENTIDO_REGISTRO)
                {
                    // Each of the four results of the two-bit mask has a case. Example with status
                    // byte 0xA5: type 0xA5&0x03 = 1 (blocked), source 0xA5&0x1C = 0x04 (reader 1),
                    // direction 0xA5&0x60 = 0x20 ("E"), arm 0xA5&0x80 = 0x80 (Giro 0).
                    case SENTIDO_REGISTRO_SAIDA:
                        registro.Sentido = "S";
                        break;
                    case SENTIDO_REGISTRO_ENTRADA:
                        registro.Sentido = "E";
                        break;
                    case SENTIDO_REGISTRO_DESCONHECIDO:
                        registro.Sentido = "D";
                        break;
                    case SENTIDO_REGISTRO_MESTRE:
                        registro.Sentido = "M";
                        break;
                    default:
                        if (this.tipoColeta == TipoColeta.Parcial)
                            this.logEventos.AdicionarErro(String.Format("Erro na extração do registro de coleta, o valor do flag de status do registro gerou um valor inválido para o sentido do registro.\r\n Valor do registro: ({0}). Equipamento: {1}.", Conversor.ByteArrayToHexStr(regBuffer), this.numeroEquipamento));
                        else
                            this.logEventos.AdicionarErro(String.Format("Não foi possível obter o sentido de giro do equipamento {0}. Informação: {1}", this.numeroEquipamento, regBuffer[13] & SENTIDO_REGISTRO));

                        return RET_FINALIZAR_COLETA_NAO_INICIADA;
                }

                // Status do braço
                switch (regBuffer[13] & BRACO_REGISTRO)
                {
                    case BRACO_REGISTRO_NAO_GIROU:
                        registro.Giro = 1;
                        break;
                    case BRACO_REGISTRO_GIROU:
                        registro.Giro = 0;
                        break;
                    default:
                        if (this.tipoColeta == TipoColeta.Parcial)
                            this.logEventos.AdicionarErro(String.Format("Erro na extração do registro de coleta, o valor do flag de status do registro gerou um valor inválido para a informação de giro.\r\n Valor do registro: ({0}). Equipamento: {1}.", Conversor.ByteArrayToHexStr(regBuffer), this.numeroEquipamento));
                        else
                            this.logEventos.AdicionarErro(String.Format("Não foi possível obter a informação de giro do equipamento {0}. Informação: {1}", this.numeroEquipamento, regBuffer[13] & BRACO_REGISTRO));

                        return RET_FINALIZAR_COLETA_NAO_INICIADA;
                }

                return RET_FINALIZAR_SUCESSO;
            }
            catch (Exception erro)
            {
                this.logEventos.AdicionarExcecao(String.Format("Erro na extração do registro de coleta.\r\n Valor do registro: ({0}). Equipamento: {1}.", Conversor.ByteArrayToHexStr(regBuffer), numeroEquipamento), erro);
                return RET_FINALIZAR_COLETA_NAO_INICIADA;
            }
        }

        /// <summary>
        /// Every device command goes through this wrapper. A zero result means the exchange
        /// succeeded and dadosRecebidos holds the reply. Any other value is returned unchanged by
        /// the callers.
        /// </summary>
        private int EnviarComando(byte[] dadosEnviados, out byte[] dadosRecebidos)
        {
            dadosRecebidos = null;

            // Without a callback no exchange is possible. It returns 2, which the callers treat as
            // a failure.
            if (this.delEnviarComando == null)
            {
                logEventos.AdicionarErro("Não foi possível efetuar a coleta dos dados. A callback de envio de comandos não foi atribuida a classe Coleta para o equipamento: " + numeroEquipamento);
                return RET_LER_COLETA_NAO_INICIADA;
            }

            return this.delEnviarComando(dadosEnviados, out dadosRecebidos);
        }

        /// <summary>
        /// Sends the start command and loads numBlocos from the reply. It must succeed before any
        /// block is read.
        /// </summary>
        private int IniciarColeta()
        {
            // Request layout: byte 0 is the command, byte 1 is the mode (0 total, 1 partial), and
            // byte 2 is the number of records per block.
            byte[] dadosEnviados = new byte[3], dadosRecebidos;

            dadosEnviados[0] = ComandosDefs.CMD_DADOS_INICIAR_COLETA;
            
            switch (this.tipoColeta)
            {
                case TipoColeta.Total:
                    dadosEnviados[1] = 0x00;
                    break;
                case TipoColeta.Parcial:
                    dadosEnviados[1] = 0x01;
                    break;
                // Any other TipoColeta value is sent as a total collection.
                default:
                    dadosEnviados[1] = 0x00;
                    break;
            }

            dadosEnviados[2] = 0x14; // 20 Registros por bloco
                                     // Necessario usar no máximo 20, para haver compatibilidade com equipamentos que possuem baixa memória RAM disponivel.

            int retEnviar = EnviarComando(dadosEnviados, out dadosRecebidos);
            if (retEnviar != 0)
                return retEnviar;

            // dadosRecebidos is indexed only after a zero return from EnviarComando.
            switch (dadosRecebidos[1])
            {
                case RET_INICIAR_NENHUM_REGISTRO:
                    this.logEventos.AdicionarInformacao(String.Format("Não a registros a serem coletados para o equipamento {0}.", numeroEquipamento));
                    // "Nothing to collect" is returned as a separate result code rather than
                    // success. ColetarDados therefore stops right away and shows it as
                    // information, not as an error.
                    return RESULTADO.COLETASUCESSO_NENHUM;
                case RET_INICIAR_COLETA_JA_INICIADA:
                    this.logEventos.AdicionarErro(String.Format("Não foi possível efetuar a coleta dos dados para o equipamento {0}, pois já existe outro processo de coleta em andamento.", numeroEquipamento));
                    return RET_LER_COLETA_NAO_INICIADA;
                case RET_INICIAR_COLETA_QTD_REG_INVALIDA:
                    this.logEventos.AdicionarErro(String.Format("Não foi possível efetuar a coleta dos dados para o equipamento {0}, pois quantidade de registros por bloco informada não é suportada.", numeroEquipamento));
                    return RET_LER_COLETA_NAO_INICIADA;
                case RET_INICIAR_SUCESSO:
                    // Block count is big-endian in reply bytes 2 and 3. For example, 0x01 and 0x2C
                    // give 256 + 44 = 300 blocks.
                    this.numBlocos = (dadosRecebidos[2] << 8);
                    this.numBlocos += dadosRecebidos[3];
                    return RET_INICIAR_SUCESSO;
                default:
                    this.logEventos.AdicionarErro(String.Format("Não foi possível efetuar a coleta dos dados para o equipamento {0}. Retorno inválido.", this.numeroEquipamento));
                    return RET_LER_COLETA_NAO_INICIADA;
            }
        }

        /// <summary>
        /// Requests the next block. On success, numRegistrosLidos comes from reply byte 2, fimLista
        /// is true when byte 3 is non-zero, and the records follow from byte 4 onward. The out
        /// values start as "end reached, nothing read", so an empty reply also stops the read loop.
        /// </summary>
        private int LerBlocoColeta(out bool fimLista, out int numRegistrosLidos, out byte[] blocoColeta)
        {
            fimLista = true;
            numRegistrosLidos = 0;
            blocoColeta = null;

            try
            {
                // requisita a leitura dos registros
                byte[] dadosEnviados = new byte[1], dadosRecebidos;
                dadosEnviados[0] = ComandosDefs.CMD_DADOS_LERBLOCO_COLETA;

                int retEnviar = EnviarComando(dadosEnviados, out dadosRecebidos);
                if (retEnviar != 0)
                    return retEnviar;

                switch (dadosRecebidos[1])
                {
                    case RET_LER_BLOCO_NENHUM_REGISTRO:
                        // Returns success while leaving fimLista true and the block null, so
                        // ColetarDados stops reading without an error.
                        return RET_LER_BLOCO_SUCESSO;
                    case RET_LER_COLETA_NAO_INICIADA:
                        this.logEventos.AdicionarErro(String.Format("Não foi possível efetuar a leitura dos dados da coleta do equipamento {0}. A operação de coleta não foi devidamente inicializada ou o tempo da operação expirou.", numeroEquipamento));
                        return RET_LER_COLETA_NAO_INICIADA;
                    case RET_LER_BLOCO_SUCESSO:
                        numRegistrosLidos = dadosRecebidos[2];
                        fimLista = (dadosRecebidos[3] == 0x00 ? false : true);
                        // Everything after the four header bytes is copied out. ColetarDados then
                        // slices that copy into records of 14 or 15 bytes.
                        blocoColeta = new byte[dadosRecebidos.Length - 4];
                        Array.Copy(dadosRecebidos, 4, blocoColeta, 0, blocoColeta.Length);
                        return RET_LER_BLOCO_SUCESSO;
                    default:
                        this.logEventos.AdicionarErro(String.Format("Não foi possível efetuar a coleta dos dados para o equipamento {0}. Retorno inválido.", this.numeroEquipamento));
                        return RET_LER_COLETA_NAO_INICIADA;
                }
            }
            catch (Exception erro)
            {
                this.logEventos.AdicionarExcecao("Não foi possível efetuar a coleta dos dados para o equipamento: " + numeroEquipamento + ".", erro);
                return RET_LER_COLETA_NAO_INICIADA;
            }
        }

        /// <summary>
        /// Sends the finish command after all blocks are read. Only a success status counts; a "no
        /// record" status is logged and returned as a failure.
        /// </summary>
        private int FinalizarColeta()
        {
            byte[] dadosEnviados = new byte[1], dadosRecebidos;

            dadosEnviados[0] = ComandosDefs.CMD_DADOS_FINALIZAR_COLETA;

            int retEnviar = EnviarComando(dadosEnviados, out dadosRecebidos);
            if (retEnviar != 0)
                return retEnviar;

            switch (dadosRecebidos[1])
            {
                case RET_FINALIZAR_SUCESSO:
                    this.logEventos.AdicionarInformacao("Processo de coleta realizado com sucesso para o equipamento " + numeroEquipamento);
                    return RET_FINALIZAR_SUCESSO;
                case RET_FINALIZAR_NENHUM_REGISTRO:
                    this.logEventos.AdicionarErro("Erro ao finalizar a coleta do equipamento " + numeroEquipamento + ".Nenhum dos registros disponíveis foi coletado.");
                    return RET_FINALIZAR_COLETA_NAO_INICIADA;
                case RET_FINALIZAR_COLETA_NAO_INICIADA:
                    this.logEventos.AdicionarErro("Não foi possível finalizar a coleta do equipamento " + numeroEquipamento + ".A operação de coleta não foi devidamente inicializada ou o tempo da operação expirou.");
                    return RET_FINALIZAR_COLETA_NAO_INICIADA;
                default:
                    this.logEventos.AdicionarErro(String.Format("Não foi possível efetuar a coleta dos dados do equipamento {0}. Retorno inválido.", this.numeroEquipamento));
                    return RET_FINALIZAR_COLETA_NAO_INICIADA;
            }
        }

        /// <summary>
        /// Opens the file for one year-month of records. It first closes any file already open in
        /// arquivoColeta, and returns that close error if closing fails.
        /// </summary>
        private int CriarArquivoColeta(string anoMes, ref ArquivoColeta arquivoColeta)
        {
            int retorno;

            // Verifica se já existe um arquivo já aberto
            if (arquivoColeta != null)
            {
                retorno = arquivoColeta.FecharArquivo();
                if (retorno != RESULTADO.SUCESSO)
                    return retorno;
            }

            // Cria um nome para o arquivo
            string localArquivo;
            // Total collections write to RRA<anoMes>.prv and partial ones to CRA<anoMes>.prv. For
            // example, anoMes "202403" gives RRA202403.prv in the storage folder.
            if (this.tipoColeta == TipoColeta.Total)
                localArquivo = Util.PutSlash(this.localArmazenamentoArquivo) + String.Format("RRA{0}.prv", anoMes);
            else
                localArquivo = Util.PutSlash(this.localArmazenamentoArquivo) + String.Format("CRA{0}.prv", anoMes);

            // Cria e/ou abre o arquivo
            try
            {
                // On success the new object replaces the caller's reference through the ref
                // parameter.
                arquivoColeta = new ArquivoColeta( localArquivo, numeroEquipamento, this.logEventos, this.HabilitaSegundos );
                return RESULTADO.SUCESSO;
            }
            catch (Exception erro)
            {
                this.logEventos.AdicionarExcecao(String.Format("Erro ao criar o arquivo de coleta do equipamento {0}.", numeroEquipamento), erro);
                return RESULTADO.FALHACOLETA_FALHAARQUIVO;
            }
        }

        #endregion

        #region Métodos Públicos

        /// <summary>
        /// Executa o processo de coleta dos registros.
        /// </summary>
        /// <param name="exibeFormulario">Indica se o formulário de progresso deve ser exibido.</param>
        /// <param name="numRegistrosColetados">Retorna o número de registros obtidos.</param>
        /// <returns>0 em caso de sucesso ou código de erro se ocorrido.</returns>
        public int Executar(bool exibeFormulario, out long numRegistrosColetados)
        {
            // With a form, this instance is handed to the progress form, which returns the result
            // and the record count. Without a form, ColetarDados runs directly.
            int retorno;
            if (exibeFormulario)
            {
                var item = new ItemAtualizacao();

                if (this.tipoColeta == TipoColeta.Parcial)
                    item.NomeItem = "Coleta de dados";
                else
                    item.NomeItem = "Recuperação de dados";

                item.Mensagem = "";
                item.StatusAtualizacao = StatusAtualizacao.SemStatus;
                this.form = new FProgressoAtualizacao("Coleta de registros", numeroEquipamento);
                this.form.ListaAtualizacao.Add(item);

                retorno = this.form.ShowModoColetaRegistros(this, out numRegistrosColetados);
                // Clearing the field keeps a later run without a form from writing to this form.
                this.form = null;
            }
            else
                retorno = ColetarDados(out numRegistrosColetados);

            return retorno;
        }

        /// <summary>
        /// Efetua a coleta dos dados.
        /// </summary>
        /// <param name="numRegistrosColetados">Número de registros obtidos.</param>
        /// <returns>0 em caso de sucesso ou código de erro se ocorrido.</returns>
        internal int ColetarDados(out long numRegistrosColetados)
        {
            numRegistrosColetados = 0;

            string anoMes = "", anoMesAnt = "";
            // True means every record goes to the one file named by nomeArquivo. False means files
            // are created per year-month as records arrive.
            bool bNomeArquivoEscolhido = true;
            ArquivoColeta arquivoColeta = null;

            try
            {
                // Inicia a coleta
                int retorno = IniciarColeta();
                // Here the device has been told to start, so failures below return without sending
                // the finish command.
                if (retorno != RESULTADO.SUCESSO)
                {
                    if (this.form != null)
                    {
                        if (retorno == RESULTADO.COLETASUCESSO_NENHUM)
                        {
                            this.form.ListaAtualizacao[0].Mensagem = "Não há registro a ser coletado.";
                            this.form.ListaAtualizacao[0].StatusAtualizacao = StatusAtualizacao.Informacao;
                        }
                        else
                        {
                            this.form.ListaAtualizacao[0].Mensagem = "Falha ao iniciar a coleta.";
                            this.form.ListaAtualizacao[0].StatusAtualizacao = StatusAtualizacao.Erro;
                        }
                        this.form.AtualizarLista();
                    }
                    return retorno;
                }

                if (this.form != null)
                    this.form.ConfiguraProgresso(this.numBlocos);

                // Verifica se foram passados as informações necessárias para criação do arquivo.
                if (string.IsNullOrEmpty(localArmazenamentoArquivo))
                {
                    this.logEventos.AdicionarErro(String.Format("Não foi possível executar o coleta do equipamento {0}, motivo: Diretório para salvar a coleta não foi informado.", this.numeroEquipamento));
                    if (this.form != null)
                    {
                        this.form.ListaAtualizacao[0].Mensagem = "Diretório de coleta não informado.";
                        this.form.ListaAtualizacao[0].StatusAtualizacao = StatusAtualizacao.Erro;
                        this.form.AtualizarLista();
                    }
                    return RESULTADO.FALHACOLETA_FALHAARQUIVO;
                }

                // Cria o arquivo para salvar os dados
                if (string.IsNullOrEmpty(nomeArquivo))
                    bNomeArquivoEscolhido = false;
                else
                {
                    bNomeArquivoEscolhido = true;
                    try
                    {
                        // With a fixed name the file is opened once, before any block is read.
                        arquivoColeta = new ArquivoColeta( Util.PutSlash(localArmazenamentoArquivo) + nomeArquivo, numeroEquipamento, this.logEventos, this.HabilitaSegundos );
                    }
                    catch (Exception)
                    {
                        if (this.form != null)
                        {
                            this.form.ListaAtualizacao[0].Mensagem = "Falha na criação do arquivo de coleta.";
                            this.form.ListaAtualizacao[0].StatusAtualizacao = StatusAtualizacao.Erro;
                            this.form.AtualizarLista();
                        }
                        return RESULTADO.FALHACOLETA_FALHAARQUIVO;
                    }
                }

                // Inicia a leitura dos dados coletados
                bool fimLista = false;
                int blocosLidos = 0;

                // Reading stops when the announced block count runs out or the device marks the
                // end of the list, whichever comes first.
                while (this.numBlocos-- != 0 && fimLista == false)
                {
                    int numRegistrosLidos;
                    byte[] dadosRecebidos;

                    // Obtém um bloco de registros
                    retorno = LerBlocoColeta(out fimLista, out numRegistrosLidos, out dadosRecebidos);
                    if (retorno != RESULTADO.SUCESSO)
                    {
                        if (this.form != null)
                        {
                            this.form.ListaAtualizacao[0].Mensagem = "Falha ao coletar os dados.";
                            this.form.ListaAtualizacao[0].StatusAtualizacao = StatusAtualizacao.Erro;
                            this.form.AtualizarLista();
                        }
                        return retorno;
                    }

                    // Desempacota os registros
                    if (numRegistrosLidos > 0)
                    {
                        // Offset of the current record inside the block. It grows by 14 or 15
                        // bytes per record: with seconds, the third record starts at 30.
                        int index = 0;

                        while (numRegistrosLidos-- != 0)
                        {
                            byte[] regBytes = new byte[TAM_REGISTRO_ACESSO + (this.ComunicacaoSuportaSegundos ? 1 : 0)];
                            Array.Copy(dadosRecebidos, index, regBytes, 0, regBytes.Length);

                            // Converte o registro de bytes para strings
                            RegistroAcesso registro;
                            retorno = ObterRegistro(regBytes, out registro);
                            // Records that ObterRegistro rejects are skipped without error, but
                            // index still moves past them.
                            if (retorno == RESULTADO.SUCESSO)
                            {
                                // Salva o registro caso esteja dentro do filtro de datas e horas
                                if (!this.filtro.Habilitado || (this.filtro.Inicio.CompareTo(registro.DataHora) <= 0 && this.filtro.Fim.CompareTo(registro.DataHora) >= 0))
                                {
                                    if (!bNomeArquivoEscolhido)
                                    {
                                        // Year and zero-padded month, for example 2024 and 3 give
                                        // "202403". A new file is opened each time this value
                                        // differs from the previous record's.
                                        anoMes = String.Format("{0}{1}", registro.DataHora.Year, registro.DataHora.Month.ToString().PadLeft(2, '0'));
                                        if (String.IsNullOrEmpty(anoMesAnt) || !String.Equals(anoMes, anoMesAnt))
                                        {
                                            anoMesAnt = anoMes;
                                            // CriarArquivoColeta closes the previous month's file
                                            // before opening the next.
                                            retorno = CriarArquivoColeta(anoMesAnt, ref arquivoColeta);
                                            if (retorno != RESULTADO.SUCESSO)
                                            {
                                                if (this.form != null)
                                                {
                                                    this.form.ListaAtualizacao[0].Mensagem = "Falha ao criar novo arquivo.";
                                                    this.form.ListaAtualizacao[0].StatusAtualizacao = StatusAtualizacao.Erro;
                                                    this.form.AtualizarLista();
                                                }
                                                return retorno;
                                            }
                                        }
                                    }

                                    retorno = arquivoColeta.AdicionarRegistro(registro);
                                    if (retorno != RESULTADO.SUCESSO)
                                    {
                                        if (this.form != null)
                                        {
                                            this.form.ListaAtualizacao[0].Mensagem = "Falha ao adicionar novo registro ao arquivo.";
                                            this.form.ListaAtualizacao[0].StatusAtualizacao = StatusAtualizacao.Erro;
                                            this.form.AtualizarLista();
                                        }
                                        return retorno;
                                    }

                                    numRegistrosColetados++;
                                }
                            }

                            // Advances by the same size used for the copy above, so the next
                            // record starts directly after this one.
                            index += TAM_REGISTRO_ACESSO + (this.ComunicacaoSuportaSegundos ? 1 : 0);
                        }
                    }

                    // Progress is counted per block, matching the block total given to
                    // ConfiguraProgresso.
                    if (this.form != null)
                        this.form.SetInfoAtualizacao(++blocosLidos, "Coletando registros...");
                }

                // Delay de 50ms ajuda a prevenir o erro de equipamentos novos que não suportam o comando de coleta parcial.
                // Sem ele ocorre erro no momento da finalização da coleta.
                System.Threading.Thread.Sleep(50);

                // Encerra a coleta e fecha o arquivo
                retorno = FinalizarColeta();
                if (retorno != RESULTADO.SUCESSO)
                {
                    if (this.form != null)
                    {
                        this.form.ListaAtualizacao[0].Mensagem = "Falha ao finalizar a coleta.";
                        this.form.ListaAtualizacao[0].StatusAtualizacao = StatusAtualizacao.Erro;
                        this.form.AtualizarLista();
                    }
                    return retorno;
                }

                // Salva caso alguma alteração não tenha sido salva
                if (arquivoColeta != null)
                {
                    // Saving happens only after the device confirms the finish. If finishing
                    // fails, the file is just closed in finally.
                    retorno = arquivoColeta.SalvarArquivo();
                    if (retorno != RESULTADO.SUCESSO)
                    {
                        if (this.form != null)
                        {
                            this.form.ListaAtualizacao[0].Mensagem = "Falha ao salvar o arquivo com os registros.";
                            this.form.ListaAtualizacao[0].StatusAtualizacao = StatusAtualizacao.Erro;
                            this.form.AtualizarLista();
                        }
                        return retorno;
                    }
                }

                if (this.form != null)
                {
                    // On success the form shows the final count, and the same count is returned
                    // through numRegistrosColetados.
                    this.form.SetInfoAtualizacao(0, "Coleta realizada com sucesso!");
                    this.form.ListaAtualizacao[0].Mensagem = String.Format("Foi(ram) coletado(s) {0} registro(s)", numRegistrosColetados);
                    this.form.ListaAtualizacao[0].StatusAtualizacao = StatusAtualizacao.Ok;
                    this.form.AtualizarLista();
                }

                return RESULTADO.SUCESSO;
            }
            finally
            {
                // Fecha o arquivo de coleta, caso tenha sido criado.
                if (arquivoColeta != null)
                    arquivoColeta.FecharArquivo();
            }
        }

        #endregion

    }

}
