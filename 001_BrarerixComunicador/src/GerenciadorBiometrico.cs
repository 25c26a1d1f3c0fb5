/*
 * Coordinates maintenance work on one device's fingerprint reader. The constructor picks a
 * reader-specific strategy and connects its user-listing and progress callbacks back into this
 * object. The public and internal methods then run listing, backup, restore, export, backup-file
 * conversion, resolution change, default restore, template erasure and firmware update through
 * that strategy. Most operations raise modoManutencaoBiometrica, switch the reader off with
 * OnOffBiometricReader(false), reload reader information and the user list through
 * CarregarInformacoesModuloBio, call the strategy, and clear the flag in a finally block. Progress
 * goes to the FProgressoAtualizacao dialog and status changes go to the docked
 * FGerenciadorBiometrico form. Non-Cama readers fill usuariosBio, while Cama readers fill
 * listaFuncionariosBiometricos, and the backup and restore paths branch on the reader type to pick
 * the matching collection.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using Brarerix.Util;
using System.Reflection;
using Brarerix.Net.Protocolo;

namespace Brarerix.Comunicador
{
    /// <summary>
    /// Holds one reader strategy per device serial number and subscribes to the protocol's
    /// disconnect event. Dispose must be called to remove that subscription and to call Finalizar
    /// on the strategy.
    /// </summary>
    public class GerenciadorBiometrico : IDisposable
    {
        /// <summary>
        /// Instancia das classe responsável de acordo com o tipo do leitor biométrico
        /// </summary>
        private ContextBiometria biometric;

        /// <summary>
        /// Lista de usuarios e quantidade de templates do equipamento
        /// </summary>
        private UsuariosBio usuariosBio = new UsuariosBio();

        /// <summary>
        /// Lista de funcionários e suas digitais, valida apenas para o leitor biométrico tipo Cama.
        /// </summary>
        private List<Funcionario> listaFuncionariosBiometricos = new List<Funcionario>();

        /// <summary>
        /// objeto responsável pela comunicação com o equipamento
        /// </summary>
        private ComunicadorObjetos comunicadorObjetos;

        /// <summary>
        /// Form principal de gerenciamento das digitais.
        /// </summary>
        private FProgressoAtualizacao fProgressoAtualizacao;

        /// <summary>
        /// Docked management form. ExibirFormularioGB creates it lazily, and
        /// ExecutarGerenciadorBiometrico and ExecutarExportacaoDigitais set it back to null when
        /// they finish, so most members check it for null before use.
        /// </summary>
        private FGerenciadorBiometrico fGerenciadorBiometrico;

        /// <summary>
        /// Serial number of the device. It is used in log messages and as the progress dialog
        /// subtitle, and it is passed to the strategy in ConfiguraClasse.
        /// </summary>
        private string numSerie = "";

        private ProtocoloPacotes protocolo;

        /// <summary>
        /// Guards Dispose so the unsubscribe and the strategy finalization run at most once.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// True while an operation holds the reader in maintenance. Each operation sets it at its
        /// start and clears it in a finally block; ModoManutencaoBiometria exposes it to the forms.
        /// </summary>
        private bool modoManutencaoBiometrica = false;

        /// <summary>
        /// Set only by AtivaModoGerenciamentoBiometrico and cleared only by FinalizarTransacao, so
        /// it outlives individual operations until the transaction is closed.
        /// </summary>
        private bool modoManutencaoBioParaGernciamento = false;

        /// <summary>
        /// Last status applied by the execute methods or by AlteraStatusEquipamento.
        /// ExibirFormularioGB passes it to the form when the form is docked.
        /// </summary>
        private StatusEquipamento statusEquipamento = StatusEquipamento.Conectado;

        #region propeties
        /// <summary>
        /// The Cama listing callback, the backup and restore paths and lerDigitaisUsuario all read
        /// this field. A list assigned through the setter is therefore the one cleared and refilled
        /// by the next reload.
        /// </summary>
        internal List<Funcionario> ListaFuncionariosBiometricos
        {
            get { return listaFuncionariosBiometricos; }
            set { listaFuncionariosBiometricos = value; }
        }

        internal UsuariosBio UsuariosBio
        {
            get { return usuariosBio; }
        }

        internal ComunicadorObjetos ComunicadorObjetos
        {
            get { return comunicadorObjetos; }
        }

        #endregion

        /// <summary>
        /// The third argument is cast directly to ComunicadorObjetos, so an object of another type
        /// throws InvalidCastException before any field besides the first is set. The reader type
        /// chosen there decides the strategy and which callback fills which collection.
        /// </summary>
        public GerenciadorBiometrico(string numSerie, ProtocoloPacotes protocolo, object comunicadorObjetos)
        {            
            this.comunicadorObjetos = (ComunicadorObjetos) comunicadorObjetos;
            this.numSerie = numSerie;
            this.protocolo = protocolo;
            switch (this.comunicadorObjetos.TipoLeitorBio)
            {
                case LeitorBio.Suprema:
                    biometric = new ContextBiometria(new BiometriaSupremaStrategy());
                    // Suprema and Virdi report one record per user with a template count, which
                    // goes to usuariosBio through CarregarListaUsuarios.
                    biometric.SetUsuarioBiometriaDelegate(CarregarListaUsuarios);
                    break;
                case LeitorBio.Virdi:										   
                    biometric = new ContextBiometria(new BiometriaVirdiStrategy());
                    biometric.SetUsuarioBiometriaDelegate(CarregarListaUsuarios);
                    break;
                case LeitorBio.Cama:
                    biometric = new ContextBiometria(new BiometriaCamaStrategy());
                    // Cama reports one record per template id with its badge, so
                    // CarregarListaUsuariosCama groups those records by badge into
                    // listaFuncionariosBiometricos.
                    biometric.SetUsuarioBiometriaDelegate(CarregarListaUsuariosCama);
                    break;
            }

            // The subscription happens even when no strategy was built, so disconnects still reach
            // AlteraStatusEquipamento. Dispose removes this same handler.
            protocolo.OnDesconecta += TratarDesconexao;
            
            // A reader type outside the three cases leaves biometric null, and then the strategy
            // configuration below is skipped.
            if (biometric != null)
            {
                // The strategy gets the protocol, the response timeout from the communicator
                // configuration, the serial number and the event log, and it reports progress
                // through the two callbacks set next.
                biometric.ConfiguraClasse(protocolo, ComunicadorDefs.Config.TempoEsperaRespostaBio, numSerie, this.comunicadorObjetos.LogEventos);
                biometric.SetProgressoOperacao(ProgressoOperacao);
                biometric.SetConfiguraProgresso(ConfiguraProgresso);
            }

        }

        /// <summary>
        /// Rewrites every user's template block in place for a backup-file conversion.
        /// High-resolution conversion halves NumOfTemplates, rounding up, and keeps only even-index
        /// templates.
        /// The other direction doubles NumOfTemplates and writes each template twice. Example with
        /// TamanhoTemplate T: a user holding 4 templates (4T bytes) becomes 2 templates [t0, t2] of
        /// 2T bytes. A user holding 2 templates [t0, t1] becomes 4 templates [t0, t0, t1, t1] of 4T
        /// bytes.
        /// </summary>
        private void AcertarListaUsuariosTipoConversao(UsuariosBio usuariosConversao, TTipoConversao tipoConversao)
        {
            int tamanhoTemplateRecebido;
            int quantidadaTemplates;
            byte[] templateData;
            byte[] templateTemp;

            for  (int i = 0; i < usuariosConversao.QuantidadeUsuarios; i++)
            {
                // The original count is saved before NumOfTemplates is overwritten, because the
                // loop below walks the source templates and the stride is derived from the old
                // count.
                quantidadaTemplates = usuariosConversao[i].NumOfTemplates;
                if (tipoConversao == TTipoConversao.tcAltaResolucao)
                    usuariosConversao[i].NumOfTemplates = (usuariosConversao[i].NumOfTemplates + 1) / 2;
                else
                    usuariosConversao[i].NumOfTemplates = usuariosConversao[i].NumOfTemplates * 2;

                // The source stride is the data length divided by the original count, while each
                // copy takes only TamanhoTemplate bytes from the stride start. Source templates
                // longer than TamanhoTemplate therefore keep only their leading bytes. Example: 4
                // templates in 2048 bytes gives a stride of 512.
                tamanhoTemplateRecebido = usuariosConversao[i].TemplatesData.Length / quantidadaTemplates;

                int j = 0;
                int k = 0;
                // The destination buffer is sized from the new count, so its length is exactly
                // what the branches below fill: half (rounded up) or double the original count,
                // times TamanhoTemplate.
                templateData = new byte[usuariosConversao[i].NumOfTemplates * usuariosConversao.TamanhoTemplate];
                // Scratch buffer for the high-resolution branch; its length is also the step used
                // to advance k in both branches.
                templateTemp = new byte[usuariosConversao.TamanhoTemplate];
                for (int c = 0; c < quantidadaTemplates; c++)
                {
                    if( tipoConversao == TTipoConversao.tcAltaResolucao)
                    {
                        // Only even source positions are kept, which pairs with the duplication
                        // done by the other branch, so a high-resolution conversion of a file that
                        // was doubled first recovers the original templates.
                        if (c % 2 == 0)
                        {
                            Array.Copy(usuariosConversao[i].TemplatesData, j, templateTemp, 0, usuariosConversao.TamanhoTemplate);
                            Array.Copy(templateTemp, 0, templateData, k, templateTemp.Length);
                            k += templateTemp.Length;
                        }
                    }
                    else
                    {
                        Array.Copy(usuariosConversao[i].TemplatesData, j, templateData, k, usuariosConversao.TamanhoTemplate);
                        k += templateTemp.Length;
                        Array.Copy(usuariosConversao[i].TemplatesData, j, templateData, k, usuariosConversao.TamanhoTemplate);
                        k += templateTemp.Length;
                    }
                    // j advances once per source template, whichever branch ran, so it always
                    // points to the start of the next source stride.
                    j += tamanhoTemplateRecebido;
                }

                // The user's data is replaced with a fresh array holding the rebuilt block.
                // NumOfTemplates and TemplatesData now agree for the file writer.
                usuariosConversao[i].TemplatesData = new Byte[templateData.Length];
                templateData.CopyTo(usuariosConversao[i].TemplatesData, 0);
                // Progress position i + 1 counts converted users. ConverterAquivoBKP sets the
                // range to user count + 2, which leaves the last two positions for writing the
                // file and reporting the outcome.
                fProgressoAtualizacao.SetInfoAtualizacao(i + 1, "Convertendo digitais...");
            }
        }

        /// <summary>
        /// Raises only the general maintenance flag. FinalizarTransacao below clears both flags,
        /// including the one set by AtivaModoGerenciamentoBiometrico.
        /// </summary>
        public void InicializarTransacao()
        {
            modoManutencaoBiometrica = true;
        }

        public void FinalizarTransacao()
        {
            modoManutencaoBiometrica = false;
            modoManutencaoBioParaGernciamento = false;
        }
        internal Boolean ModoManutencaoBiometria()
        {
            return modoManutencaoBiometrica;
        }
        
        internal Boolean ModoManutencaoBioParaGernciamento()
        {
            return modoManutencaoBioParaGernciamento;
        }

        /// <summary>
        /// Returns 0 on success or a reader/strategy result code. With true it takes the
        /// maintenance flag and switches the reader off itself; callers passing false must already
        /// have done that. It reads reader information into usuariosBio, empties both user
        /// collections and, when templates are registered, lists users again through the callback
        /// wired in the constructor.
        /// </summary>
        private int CarregarInformacoesModuloBio(Boolean controlaModoManutencaoBiometrica)
        {
            int ret = 0;
            if (controlaModoManutencaoBiometrica)
            {
                modoManutencaoBiometrica = true;
                comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("Carregando informações do modulo biométrico do equipamento {0}.", numSerie));
                // A nonzero result means maintenance mode could not be entered.
                // ModoManutencaoNaoHabilitado gets its own log entry and dialog because it means
                // the device is in use.
                ret = biometric.OnOffBiometricReader(false);
                if (ret == (int)ModuloBiometrico.Retorno.ModoManutencaoNaoHabilitado)
                {
                    comunicadorObjetos.LogEventos.AdicionarErro("Não foi possível inicializar o Gerenciador Biométrico, pois o equipamento encontra-se em uso.");

                    if (fProgressoAtualizacao != null)
                    {
                        fProgressoAtualizacao.SetInfoAtualizacao("Não foi possível inicializar o Gerenciador Biométrico. Equipamento Ocupado.");
                        fProgressoAtualizacao.ShowMessageBox("Não foi possível inicializar o Gerenciador Biométrico, pois o equipamento encontra-se em uso.",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Hand,
                            MessageBoxDefaultButton.Button1);
                    }
                }
                // This return happens before the try block, so the flag reset in its finally does
                // not run; CarregarDadosBiometria clears the flag itself when the result is
                // nonzero.
                if (ret != 0) return ret;
            }

            try
            {
                ret = biometric.ReadInfoBiometricReader(usuariosBio);
                // When the information read fails and the reported firmware equals this specific
                // value, the user is offered an update from FW207.vdfw. File.Exists resolves that
                // relative name against the process's current directory.
                if( (ret != 0) && (usuariosBio.Firmware == 2503174))
                {
                    fProgressoAtualizacao.SetInfoAtualizacao("O firmware do leitor biometrico necessita ser atualizado.");
                    if (MessageBox.Show("É necessário atualizar o firmware do leitor biometrico para utilizar este gerenciador.\r\nDeseja atualizar agora?", "Atualização necessária!", MessageBoxButtons.YesNo)
                        == DialogResult.Yes)
                    {
                        if(!File.Exists("FW207.vdfw"))
                        {
                            MessageBox.Show("Arquivo de atualização não encontrado.\r\n\"FW207.vdfw\"", "Falha ao atualizar", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            if (MessageBox.Show("Após iniciada, a atualização não pode ser interrompida. Não interrompa o fornecimento de energia ou a conexão de rede.\r\nDeseja continuar e atualizar?", 
                                    "Atenção!", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                            {
                                // AtualizaFirmwareLeitor clears modoManutencaoBiometrica in its
                                // own finally, whatever the flag was before this call.
                                if (AtualizaFirmwareLeitor("FW207.vdfw"))
                                {
                                    MessageBox.Show("Atualização realizada com sucesso!", "Sucesso!", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    fProgressoAtualizacao.SetInfoAtualizacao("Aguarde...");
                                    // After a successful update the reader information is read
                                    // again. Its result replaces ret, so a good re-read lets the
                                    // load continue normally.
                                    System.Threading.Thread.Sleep(500);
                                    ret = biometric.ReadInfoBiometricReader(usuariosBio); 
                                }
                                else
                                {
                                    MessageBox.Show("Falha ao atualizar", "Falha ao atualizar", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        }
                    }
                }
                // Covers both a failed first read without the update path and a failed re-read
                // after an update.
                if (ret != 0)
                {
                    if (fProgressoAtualizacao != null)
                        fProgressoAtualizacao.SetInfoAtualizacao("Erro ao ler as informações do leitor biométrico");
                    return ret;
                }

                if (fProgressoAtualizacao != null)
                    fProgressoAtualizacao.SetInfoAtualizacao(0, "Informações obtidas de configurações obtidas.");
                
                // Both collections are emptied before the optional listing, so a reader with no
                // registered templates ends with empty lists instead of entries from an earlier
                // load.
                usuariosBio.Clear();
                listaFuncionariosBiometricos.Clear();
                if (usuariosBio.QuantidadeTemplatesCadastardas > 0)
                {
                    if (fProgressoAtualizacao != null)
                        fProgressoAtualizacao.SetInfoAtualizacao(0, "Listando usuários cadastrados...");

                    try
                    {
                        // The strategy calls back CarregarListaUsuarios or
                        // CarregarListaUsuariosCama for each record, and those callbacks fill the
                        // collections emptied above.
                        ret = biometric.ListarUsuarios();
                        if (ret != 0)
                        {
                            if (fProgressoAtualizacao != null)
                                fProgressoAtualizacao.SetInfoAtualizacao("Erro ao listar os usuários do leitor biométrico");
                            return ret;
                        }
                    }
                    catch (Exception)
                    {
                        if (fProgressoAtualizacao != null)
                            fProgressoAtualizacao.SetInfoAtualizacao("Erro ao carregar a lista dos usuários...");
                        // Only exceptions raised while listing are mapped to
                        // ErroAoLerConfiguracoes. Exceptions from reading the information
                        // propagate to the caller after the finally runs.
                        return (int)ModuloBiometrico.Retorno.ErroAoLerConfiguracoes;
                    }
                }

                if (fProgressoAtualizacao != null)
                    fProgressoAtualizacao.SetInfoAtualizacao(0, "Informações obtidas do leitor Biométrico.");

                return 0;

            }
            finally
            {
                // The flag is cleared only when this call raised it, so an operation that raised
                // the flag itself and then calls with false keeps ownership of it.
                if (controlaModoManutencaoBiometrica) 
                    modoManutencaoBiometrica = false;
                if ((ret != 0) && (fProgressoAtualizacao != null))
                    fProgressoAtualizacao.SetInfoAtualizacao("Erro ao obter informações da biometria...");
            }
        }

        /// <summary>
        /// Listing callback for Suprema and Virdi. The call with inicioEnvio true sets the progress
        /// range to TotalDados and empties usuariosBio, and every call appends one user. Example:
        /// TotalDados 3 gives three calls, and the third, with QuantidadeDadosRecebidos 3, shows
        /// the completion message.
        /// </summary>
        private void CarregarListaUsuarios(DadosUsuarios dadosUsuarios, bool inicioEnvio)
        {
            if (inicioEnvio)
            {
                if (fProgressoAtualizacao != null)
                    fProgressoAtualizacao.ConfiguraProgresso(dadosUsuarios.TotalDados, "Listando usuários.");

                usuariosBio.Clear();
            }

            usuariosBio.AdicionaUsuario(dadosUsuarios.IdUsuario, dadosUsuarios.NumeroTemplates,
                dadosUsuarios.AdministrationLevel, dadosUsuarios.SecurityLevel);

            if (fProgressoAtualizacao != null)
                fProgressoAtualizacao.SetInfoAtualizacao(dadosUsuarios.QuantidadeDadosRecebidos, "Carregando lista de usuários...");

            if ((dadosUsuarios.TotalDados == dadosUsuarios.QuantidadeDadosRecebidos) && (fProgressoAtualizacao != null))
                fProgressoAtualizacao.SetInfoAtualizacao(dadosUsuarios.QuantidadeDadosRecebidos, "Lista de usuários carregada com sucesso.");
        }

        /// <summary>
        /// Listing callback for Cama. Each call carries one template id. The first call sets the
        /// progress range and empties the badge list, and the record is then grouped by badge.
        /// </summary>
        private void CarregarListaUsuariosCama(DadosUsuarios dadosUsuario, bool inicioEnvio)
        {
            int posicaoAtual = 0;
            if (inicioEnvio)
            {
                if (fProgressoAtualizacao != null)
                    fProgressoAtualizacao.ConfiguraProgresso(dadosUsuario.TotalDados, "Listando usuários.");

                listaFuncionariosBiometricos.Clear();
            }

            AdicionarUsuarioCama(dadosUsuario.IdUsuarioL.ToString(), dadosUsuario.IdBio);

            if (fProgressoAtualizacao != null)
            {
                // The position comes from the dialog's counter advanced by one per record, not
                // from the record itself. Without a dialog it stays 0, and the completion check
                // below is skipped because it also requires the dialog.
                posicaoAtual = fProgressoAtualizacao.SetCurrentPosition(1);
                fProgressoAtualizacao.SetInfoAtualizacao(posicaoAtual, "Carregando lista de usuários...");
            }

            if ((dadosUsuario.TotalDados == posicaoAtual) && (fProgressoAtualizacao != null))
                fProgressoAtualizacao.SetInfoAtualizacao(dadosUsuario.TotalDados, "Lista de usuários carregada com sucesso.");
        }

        /// <summary>
        /// Groups template ids by badge. Example: records (100, 5), (100, 6) and (200, 7) give two
        /// entries: badge 100 with ids [5, 6] and badge 200 with ids [7]. A badge of "0" is
        /// ignored.
        /// </summary>
        private void AdicionarUsuarioCama(String idUsuario, int idBio )
        {
            // The check compares the text exactly, so only the string "0" is skipped and "00"
            // would be kept.
            if(idUsuario.Equals("0"))
                return;

            int index = indexOfFuncionario(idUsuario);
            
            if (index == -1)
            {
                Funcionario funcionario = new Funcionario();
                funcionario.Cracha = idUsuario.ToString();
                funcionario.IdsBiometricos.Add((UInt16)idBio);
                listaFuncionariosBiometricos.Add(funcionario);
            }
            else
            {
                listaFuncionariosBiometricos[index].IdsBiometricos.Add((UInt16)idBio);
            }

        }
        /// <summary>
        /// Linear search by ordinal string equality. It returns the first matching index or -1;
        /// "0100" and "100" count as different badges here.
        /// </summary>
        private int indexOfFuncionario(String idUsuario)
        {
            int i = 0;
            String cracha;

            for (i = 0; i < listaFuncionariosBiometricos.Count; i++)
            {
                cracha = listaFuncionariosBiometricos[i].Cracha;
                if (cracha == idUsuario)
                {
                    return i;
                }
            }

            return -1;
        }
        /// <summary>
        /// Função de retorno utilizada para atualizar as informações de progresso da tela
        /// </summary>
        /// <param name="valueIncrement">0 - atualiza a mensagem, -1 - mensagem de falha, Outro - incrementa a barra de progresso</param>
        /// <param name="textoProgresso">Mensagem a ser exibida</param>
        private void ProgressoOperacao(int valueIncrement, string textoProgresso)
        {
            if (fProgressoAtualizacao == null) return;

            // The dialog position is advanced with the given value before the branch, including
            // the -1 failure code. The returned position is then shown with or without the text.
            int posicaoAtualBarraProgresso = fProgressoAtualizacao.SetCurrentPosition(valueIncrement);

            //Se valueIncrement esta com valor para atualizar a barra de progresso e atualiza a label de informação na tela.
            if (valueIncrement == -1)
            {
                fProgressoAtualizacao.SetInfoAtualizacao( textoProgresso);
            }
            else if (String.IsNullOrEmpty(textoProgresso))
            {
                fProgressoAtualizacao.SetInfoAtualizacao(posicaoAtualBarraProgresso);
            }
            //Se a mensagem não esta em branco atualiza a informação do progresso do backup.
            else
            {
                fProgressoAtualizacao.SetInfoAtualizacao(posicaoAtualBarraProgresso, textoProgresso);
            }
        }

        /// <summary>
        /// The default text is chosen before the null check, but it is used only when the dialog
        /// exists.
        /// </summary>
        private void ConfiguraProgresso(int totalItemAtualizar, string mensagemProgresso)
        {
            string texto = mensagemProgresso;
            if (String.IsNullOrEmpty(texto))
                texto = "Aguarde...";

            if (fProgressoAtualizacao == null) return;
            fProgressoAtualizacao.ConfiguraProgresso(totalItemAtualizar, texto);
        }

        /// <summary>
        /// Returns before storing the status when no progress dialog exists. In that case neither
        /// the stored status nor the docked form changes.
        /// </summary>
        internal void AlteraStatusEquipamento(StatusEquipamento statusEquipamento)
        {
            if (fProgressoAtualizacao == null) return;

            this.statusEquipamento = statusEquipamento;

            // The docked form is updated only while it is alive, because a form closed by the user
            // stays referenced until an execute method clears it.
            if ((fGerenciadorBiometrico != null) && (!fGerenciadorBiometrico.IsDisposed))
            {
                fGerenciadorBiometrico.AtualizaStatusEquipamento(statusEquipamento);
            }

            if ((fProgressoAtualizacao != null) && (!fProgressoAtualizacao.IsDisposed))
            {
                if (statusEquipamento == StatusEquipamento.Conectado)
			    {
                    fProgressoAtualizacao.SetInfoAtualizacao("Equipamento reconectado.");
			    }
			    else
			    {
                    fProgressoAtualizacao.SetInfoAtualizacao("Equipamento desconectado!");
			    }
            }
        }

        /// <summary>
        /// Reuses the docked form unless it is null or disposed, and docks it into parentControl
        /// with the last stored status.
        /// </summary>
        internal void ExibirFormularioGB(System.Windows.Forms.Control parentControl, bool exibeControls = true)
        {
            if ((fGerenciadorBiometrico == null) || fGerenciadorBiometrico.IsDisposed)
            {
                fGerenciadorBiometrico = new FGerenciadorBiometrico(this);
            }
            fGerenciadorBiometrico.ExibeFormularioDocked(parentControl, statusEquipamento, exibeControls);
        }

        /// <summary>
        /// Runs the interactive manager through the progress dialog, reusing the dialog unless it
        /// is null or disposed. When ShowModoManutencaoBiometria returns, both form references are
        /// cleared so the next run builds fresh windows. Returns 0, or Erro after logging an
        /// exception.
        /// </summary>
        internal int ExecutarGerenciadorBiometrico(StatusEquipamento statusEquipamento)
        {
            try
            {
                this.statusEquipamento = statusEquipamento;
                if ((fProgressoAtualizacao == null) || fProgressoAtualizacao.IsDisposed)
                {
                    fProgressoAtualizacao = new FProgressoAtualizacao("Gerenciador Biométrico: ", numSerie);
                }

                fProgressoAtualizacao.ShowModoManutencaoBiometria(this);

                fGerenciadorBiometrico = null;
                fProgressoAtualizacao = null;
                return 0;
            }
            catch (Exception e)
            {
                comunicadorObjetos.LogEventos.AdicionarExcecao(String.Format("Não foi possível iniciar o gerenciador biométrico para o equipamento {0}",
                    this.numSerie), e);
                return (int)ModuloBiometrico.Retorno.Erro;
            }
        }

        /// <summary>
        /// Enters management mode without switching the reader. Both flags stay raised after the
        /// call, successful or not, until FinalizarTransacao clears them. The user data is loaded
        /// with false, so the reader is not turned off here.
        /// </summary>
        internal int AtivaModoGerenciamentoBiometrico(StatusEquipamento statusEquipamento)
        {
            try
            {
                int ret = 0;
                modoManutencaoBiometrica = true;
                modoManutencaoBioParaGernciamento = true;               
                ret = CarregarInformacoesModuloBio(false);

                // Both branches return the same value, so the load result goes to the caller
                // unchanged.
                if (ret != 0)
                {                    
                    return ret;
                }

                return ret;
            }
            catch (Exception e)
            {
                comunicadorObjetos.LogEventos.AdicionarExcecao(String.Format("Não foi possível iniciar o gerenciador biométrico para o equipamento {0}",
                    this.numSerie), e);
                return (int)ModuloBiometrico.Retorno.Erro;
            }
        }
        
        /// <summary>
        /// Fills the array with one (badge, template id count as text) pair per Cama badge group.
        /// Example: badge 100 with ids [5, 6] gives ("100", "2"). Only the Cama listing callback
        /// adds to that list, so other readers get NenhumTemplateCadastrado. On any error the array
        /// passed by reference is left as it was.
        /// </summary>
        internal int getListDigitais(ref KeyValuePair<string, string>[] Lista_Cracha_QuantBiometrias)
        {
            int ret = 0;
            try
            {                
                ret = CarregarInformacoesModuloBio(false);
                if (ret != 0)
                {
                    return ret;
                }
                
                int totLista = listaFuncionariosBiometricos.Count;
                if (totLista == 0)
                {
                    return (int)ModuloBiometrico.Retorno.NenhumTemplateCadastrado;
                }

                // The array is replaced, not resized, so whatever the caller passed in is
                // discarded on success.
                Lista_Cracha_QuantBiometrias = new KeyValuePair<string, string>[totLista];
              
                for (int i = 0; i < totLista; i++)
                {
                    string[] valores = new string[2];
                    valores[0] = listaFuncionariosBiometricos[i].Cracha;
                    valores[1] = listaFuncionariosBiometricos[i].IdsBiometricos.Count.ToString();
                    Lista_Cracha_QuantBiometrias[i] = new KeyValuePair<string, string>(valores[0], valores[1]);
                    
                }
                               
                return ret;
            }
            catch (Exception e)
            {
                comunicadorObjetos.LogEventos.AdicionarExcecao(String.Format("Não foi possível iniciar o gerenciador biométrico para o equipamento {0}",
                    this.numSerie), e);
                return (int)ModuloBiometrico.Retorno.Erro;
            }
        }

        /// <summary>
        /// With the dialog, the dialog runs the export and its result is returned. Without it, the
        /// fingerprints are exported to file and then all templates are erased without a reload.
        /// Sucesso is returned only when both steps succeed.
        /// </summary>
        internal int ExecutarExportacaoDigitais(StatusEquipamento statusEquipamento, Boolean mostraTelaProgresso = true)
        {
            int retorno = 0;
            try
            {
                this.statusEquipamento = statusEquipamento;
                if (mostraTelaProgresso)
                {
                    if ((fProgressoAtualizacao == null) || fProgressoAtualizacao.IsDisposed)
                    {
                        fProgressoAtualizacao = new FProgressoAtualizacao("Gerenciador Biométrico: ", numSerie);
                    }

                    retorno = fProgressoAtualizacao.ShowModoExportacaoDigitais(this);
                }
                else
                {
                    retorno = (int)ModuloBiometrico.Retorno.Falha;
                    // The && short-circuit means the erase runs only after the export file was
                    // written successfully.
                    if(ExportarDigitaisCatraca(mostraTelaProgresso) && ApagarTodos(false))
                        retorno = (int)ModuloBiometrico.Retorno.Sucesso;
                }
                
                // Clearing both references makes the next call build new windows instead of
                // reusing ones that may be closed.
                fGerenciadorBiometrico = null;
                fProgressoAtualizacao = null;
                return retorno;
            }
            catch (Exception e)
            {
                comunicadorObjetos.LogEventos.AdicionarExcecao(String.Format("Não foi possível iniciar o gerenciador biométrico para o equipamento {0}",
                    this.numSerie), e);
                return (int)ModuloBiometrico.Retorno.Erro;
            }
        }

        /// <summary>
        /// Converts a backup file between resolutions into a new file next to the source. The
        /// destination name derives from the source name. Example: "C:\bk\d.bin" becomes
        /// "C:\bk\d.binbr" for the low-resolution direction, and converting "C:\bk\d.binbr" to high
        /// resolution strips the last two characters back to "C:\bk\d.bin". The progress dialog
        /// must exist.
        /// </summary>
        internal bool ConverterAquivoBKP(FileStream arquivoOrigem, TTipoConversao tipoConversao)
        {
            FileStream arquivoNovoFS = null;
            bool resultado = false;
            string pathArquivoDestino = "";

            comunicadorObjetos.LogEventos.AdicionarInformacao(String.Format("Iniciando a conversão do arquivo de Backup do equipamento {0}.", numSerie));

            fProgressoAtualizacao.SetInfoAtualizacao(0, "Verificando arquivos...");

            // For a FileStream opened by path, Name holds that path, so this checks the file still
            // exists on disk.
            if ((arquivoOrigem == null) || (!File.Exists(arquivoOrigem.Name.ToString())))
            {
                fProgressoAtualizacao.SetInfoAtualizacao("Arquivo inválido...");
                comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo informado para o equipamento {0} esta inválido", numSerie));
                return false;
            }

            fProgressoAtualizacao.SetInfoAtualizacao("Carregando usuários...");
            //Nome do arquivo com a instrução mais as caracteristicas do arquivo
            pathArquivoDestino = arquivoOrigem.Name.ToString() + "br";

            if (tipoConversao == TTipoConversao.tcAltaResolucao)
            {
                pathArquivoDestino = arquivoOrigem.Name.ToString();
                pathArquivoDestino = arquivoOrigem.Name.ToString().Substring(0, pathArquivoDestino.Length - 2);
            }


            UsuariosBio usuariosConversao = new UsuariosBio();
            // The strategy parses the source stream with its own file format. Conversion therefore
            // uses the current reader type's layout, including TamanhoTemplate.
            if (!biometric.CarregarUsuariosArquivo(arquivoOrigem, usuariosConversao))
            {
                fProgressoAtualizacao.SetInfoAtualizacao("Erro ao carregar usuários.");
                return false;
            }

            // The range is users + 2: one position per converted user, one for writing the file
            // and one for the success message.
            fProgressoAtualizacao.ConfiguraProgresso(usuariosConversao.QuantidadeUsuarios + 2, "Convertendo digitais...");
            AcertarListaUsuariosTipoConversao(usuariosConversao, tipoConversao);

            try
            {
                // FileMode.Create overwrites an existing destination, so converting the same file
                // twice replaces the earlier output.
                arquivoNovoFS = new FileStream(pathArquivoDestino, FileMode.Create, FileAccess.Write);
                try
                {
                    fProgressoAtualizacao.SetInfoAtualizacao(usuariosConversao.QuantidadeUsuarios + 1, "Gerando novo arquivo...");

                    resultado = biometric.GravarArquivoUsuarios(arquivoNovoFS, usuariosConversao);
                }
                finally
                {
                    // The stream is closed before the delete below so a failed write can remove
                    // the partial file.
                    arquivoNovoFS.Close();
                    arquivoNovoFS = null;

                    if (!resultado)
                    {
                        fProgressoAtualizacao.SetInfoAtualizacao(usuariosConversao.QuantidadeUsuarios + 1, "Falha ao gravar o arquivo.");
                        File.Delete(pathArquivoDestino);
                    }
                    else
                    {
                        fProgressoAtualizacao.SetInfoAtualizacao(usuariosConversao.QuantidadeUsuarios + 2, "Conversão realizada com sucesso.");
                    }
                }

                return resultado;
            }
            catch (Exception e)
            {
                fProgressoAtualizacao.SetInfoAtualizacao("Falha ao gravar o arquivo.");
                comunicadorObjetos.LogEventos.AdicionarExcecao(String.Format("Não foi possível criar o arquivo {0}, para o equipamento {1}",
                    pathArquivoDestino, numSerie), e);
                return false;
            }            
        }

        /// <summary>
        /// Reloads reader information and users, then rebuilds the docked form. The form's status
        /// is passed false during the load and true only after a success. On failure the flag is
        /// cleared and the form keeps the false status.
        /// </summary>
        internal bool CarregarDadosBiometria(bool entrarModoManutencaoBiometrica)
        {
            if (fGerenciadorBiometrico != null)
                fGerenciadorBiometrico.AtualizaStatusEquipamento(false);
            int ret = CarregarInformacoesModuloBio(entrarModoManutencaoBiometrica);

            if (ret != 0)
            {
                modoManutencaoBiometrica = false;
                return false;
            }

            if (fGerenciadorBiometrico != null)
                fGerenciadorBiometrico.ConfiguraFormulario();

            if (fGerenciadorBiometrico != null)
                fGerenciadorBiometrico.AtualizaStatusEquipamento(true);

            return true;
        }

        /// <summary>
        /// Erases every template on the reader. With entrarModoManutencaoBiometrica true it takes
        /// the flag and switches the reader off itself; RestauraBKPDigitais passes false because it
        /// already holds both. With carregarInformacoes false the collections are not reloaded,
        /// which the export path and the restore path use.
        /// </summary>
        internal bool ApagarTodos(bool carregarInformacoes = true, bool entrarModoManutencaoBiometrica = true)
        {
            try
            {
                if (entrarModoManutencaoBiometrica)
                {
                    modoManutencaoBiometrica = true;
                    comunicadorObjetos.LogEventos.AdicionarInformacao(String.Format("Iniciando a processo de apagar todas as digitais do equipamento {0}.", 
                        numSerie));

                    int oldMode = biometric.OnOffBiometricReader(false);
                    // Any nonzero result from switching the reader off aborts before erasing, and
                    // no message is shown.
                    if (oldMode != 0)
                    {
                        modoManutencaoBiometrica = false;
                        return false;
                    }
                }

                try
                {
                    int resultado = biometric.ApagarTodosTemplates();
                    if (resultado != (int)ModuloBiometrico.Retorno.Sucesso)
                    {
                        if (fProgressoAtualizacao != null)
                            fProgressoAtualizacao.SetInfoAtualizacao("Ocorreram erros ao tentar apagar as digitais.");
                        return false;
                    }

                    // Waits 400 ms between the erase and the optional reload.
                    System.Threading.Thread.Sleep(400);
                    if (carregarInformacoes && (CarregarInformacoesModuloBio(false) != 0))
                    {
                        return false;
                    }

                    if (fProgressoAtualizacao != null)
                        fProgressoAtualizacao.SetInfoAtualizacao(0, "Todas as digitais foram apagadas com sucesso!");

                    return true;
                }
                finally
                {
                    // The flag is cleared only when this call raised it, so a caller that raised
                    // it keeps it until its own finally.
                    if (entrarModoManutencaoBiometrica)
                        modoManutencaoBiometrica = false;
                }
            }
            catch (Exception e)
            {
                if (entrarModoManutencaoBiometrica)
                    modoManutencaoBiometrica = false;
                comunicadorObjetos.LogEventos.AdicionarExcecao("Ocorreram erros ao tentar apagar as digitais.", e);
                return false;
            }
        }

        /// <summary>
        /// Changes the reader resolution only when no templates are registered. Order: switch the
        /// reader off, reload, check for zero templates, write the resolution, then reload through
        /// CarregarDadosBiometria(false) to refresh the form. The flag is cleared in finally, and
        /// the reader is not switched back on here.
        /// </summary>
        internal Boolean GravarResolucao(Boolean padraoBR)
        {
            modoManutencaoBiometrica = true;
            try
            {
                comunicadorObjetos.LogEventos.AdicionarInformacao(
                    String.Format("Iniciando a alteração da resolução do equipamento {0}.", numSerie));
                int oldMode = biometric.OnOffBiometricReader(false);
                if (oldMode != 0) return false;

                if (CarregarInformacoesModuloBio(false) != 0) return false;
                // Registered templates block the change and the method returns false without a
                // message.
                if (usuariosBio.QuantidadeTemplatesCadastardas > 0)
                {
                    return false;
                }

                try
                {
                    
                    int posicao = 0;
                    // posicao++ passes 0 and leaves posicao at 1, so the error message below and
                    // the next step both use position 1.
                    fProgressoAtualizacao.SetInfoAtualizacao(posicao++);

                    int ret = biometric.GravarResolucao( padraoBR);

                    if (ret != 0)
                    {
                        fProgressoAtualizacao.SetInfoAtualizacao(posicao, "Erro ao configurar a resolução do leitor biométrico");
                        comunicadorObjetos.LogEventos.AdicionarErro("Ocorreram erros ao tentar configurar a resolução do leitor biométrico.");
                        return false;
                    }

                    fProgressoAtualizacao.SetInfoAtualizacao(posicao++);
                    if (!CarregarDadosBiometria(false)) return false;
                    
                    fProgressoAtualizacao.SetInfoAtualizacao(0, "Gravação da configuração de resolução realizada com sucesso");

                    return true;
                }
                catch (Exception e)
                {
                    fProgressoAtualizacao.SetInfoAtualizacao("Erro na gravação da resolução do leitor biométrico");
                    comunicadorObjetos.LogEventos.AdicionarExcecao("Ocorreram erros ao tentar configurar a resolução do leitor biométrico.", e);
                    fProgressoAtualizacao.ShowMessageBox("Erro ao tentar configurar a resolução do leitor biométrico: " + e.Message, 
                         MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    return false;
                }
            }
            finally
            {
                modoManutencaoBiometrica = false;
            }            
        }

        /// <summary>
        /// Forwards a raw record to the strategy and returns its code. It does not touch the
        /// maintenance flag or the forms.
        /// </summary>
        public Int32 GravarRegistroUsuarioBD( Byte[] registro)
        {
            return biometric.GravarUsuarioDB( registro);
        }

        /// <summary>
        /// Restores reader defaults from Biometria.ini in the executable's folder and passes the
        /// registered template count to the strategy. The finally always marks the docked form
        /// true, switches the reader back on and clears the flag, even when switching it off failed
        /// at the start.
        /// </summary>
        internal bool RestaurarPadrao()
        {
            int ret = 0;
            fGerenciadorBiometrico.AtualizaStatusEquipamento(false);
            modoManutencaoBiometrica = true;
            try
            {
                comunicadorObjetos.LogEventos.AdicionarInformacao(
                    String.Format("Iniciando o processo de restauração padrão do equipamento {0}.", numSerie));
                int oldMode = biometric.OnOffBiometricReader(false);

                if (oldMode != 0) return false;

                try
                {
                    if (CarregarInformacoesModuloBio(false) != 0) return false;

                    // Application.ExecutablePath gives the running program's path, so the file is
                    // looked up next to the executable, not in the current directory.
                    string path = Path.GetDirectoryName(Application.ExecutablePath) + "\\Biometria.ini";
                    /// begin biometria patch v2207 - Carrega o arquivo Biometria.ini
                    IniFile configBio = new IniFile(path); 
                    if (configBio != null)
                    {
                        // The template count is read from usuariosBio after the reload just above,
                        // so it reflects the reader's state at this moment.
                        ret = biometric.RestaurarPadrao(configBio, this.usuariosBio.QuantidadeTemplatesCadastardas);
                    }
                    else
                    {
                        fProgressoAtualizacao.SetInfoAtualizacao("Erro ao carregar a informação padrão da biometria.");
                        return false;
                    }
                    /// end biometria patch v2207

                    if (ret != 0)
                    {
                        fProgressoAtualizacao.SetInfoAtualizacao("Não foi possível alterar/salvar os parâmetros do leitor biométrico.");
                        comunicadorObjetos.LogEventos.AdicionarErro("Ocorreram erros ao tentar alterar/salvar os parâmetros do leitor biométrico.");
                        return false;
                    }

                    if ( ret != 0)
                    {
                        fProgressoAtualizacao.SetInfoAtualizacao("Não foi possível ler os parâmetros salvos no leitor biométrico.");
                        comunicadorObjetos.LogEventos.AdicionarErro("Ocorreram erros ao tentar ler as configurações salvas no leitor biométrico.");
                        return false;
                    }

                    fProgressoAtualizacao.SetInfoAtualizacao(0, "As configurações padrão do leitor biométrico foram restauradas / gravadas.");
                    return true;
                }
                catch (Exception e)
                {
                    comunicadorObjetos.LogEventos.AdicionarExcecao("Ocorreram erros ao tentar restaurar as configurações padrão no leitor biométrico.", e);
                    fProgressoAtualizacao.SetInfoAtualizacao("Ocorreram erros ao tentar restaurar as configurações padrão no leitor biométrico.");
                    return false;
                }
            }
            finally
            {
                fGerenciadorBiometrico.AtualizaStatusEquipamento(true);
                biometric.OnOffBiometricReader(true);
                modoManutencaoBiometrica = false;
            }
        }

        /// <summary>
        /// Marks the docked form's status false when the form exists, then passes the badge and
        /// template strings to the strategy and returns its code unchanged.
        /// </summary>
        internal int GravarTemplate(String crachaUsuario, String[] templates)
        {
            if (fGerenciadorBiometrico != null)
                fGerenciadorBiometrico.AtualizaStatusEquipamento(false);

            return biometric.GravarTemplate(crachaUsuario, templates); 
        }

        /// <summary>
        /// Reads a user's templates from the Cama badge list. The badge is compared as a number, so
        /// "0100" matches "100", and the last matching entry wins. An empty badge returns
        /// ParametroIvalido. A badge with no template ids returns
        /// NaoExisteNenhumTemplateParaUsuario before the strategy is called.
        /// </summary>
        internal int lerDigitaisUsuario(String crachaUsuario, ref String[] templatesIndividuias, ref String templatesConcatenados, ref int quantDigitaisTemplate)
        {
            int ret = 0;
            if (crachaUsuario.Length == 0)
                return (int)ModuloBiometrico.Retorno.ParametroIvalido;
            try
            {
                // The badge list is reloaded first, so ids written or deleted since the last load are not used.
                ret = CarregarInformacoesModuloBio(false);
                if (ret != 0) return ret;

                Funcionario funcAux = new Funcionario();
                long cracha = Convert.ToInt64(crachaUsuario);
                for (int i = 0; i < listaFuncionariosBiometricos.Count; i++)
                {
                    if (cracha == Convert.ToInt64(listaFuncionariosBiometricos[i].Cracha))
                    {
                        funcAux = listaFuncionariosBiometricos[i];
                    }
                }

                if (funcAux.IdsBiometricos.Count == 0) return (int)ModuloBiometrico.Retorno.NaoExisteNenhumTemplateParaUsuario;

                // The strategy receives the whole Funcionario with its template ids and fills the
                // three reference outputs.
                ret = biometric.lerDigitaisUsuario(funcAux, ref templatesIndividuias, ref templatesConcatenados, ref quantDigitaisTemplate);               

            }
            catch
            {
                ret = (int)ModuloBiometrico.Retorno.Erro;
            }

            return ret;
        }

        /// <summary>
        /// Deletes a user's templates through the strategy by badge and returns its code. An empty
        /// string returns DigitaisUsuarioNaoEncontrada without reaching the reader.
        /// </summary>
        internal int ExcluirDigitaisUsuario(String crachaUsuario)
        {
            int ret = 0;

            if (crachaUsuario == "")
                return (int)ModuloBiometrico.Retorno.DigitaisUsuarioNaoEncontrada;
            try
            {            

                ret = biometric.ExcluirDigitaisUsuario(crachaUsuario);

            }
            catch
            {
                ret = (int)ModuloBiometrico.Retorno.Erro;
            }

            return ret;
        }

        /// <summary>
        /// Writes all templates to arquivoBackup, as a backup or, with exportacaoDigitais true, as
        /// an export. The log and progress texts differ between the two modes. The stream stays
        /// open; the caller owns it. The finally marks the form true and clears the flag, and the
        /// reader is not switched back on here.
        /// </summary>
        internal Boolean CriarBackup(FileStream arquivoBackup, Boolean exportacaoDigitais = false)
        {
            if (fGerenciadorBiometrico != null)
                fGerenciadorBiometrico.AtualizaStatusEquipamento(false);
            modoManutencaoBiometrica = true;
            UsuariosBio usuariosBK = new UsuariosBio();
            try
            {
                if (exportacaoDigitais)
                {
                    comunicadorObjetos.LogEventos.AdicionarInformacao(
                        String.Format("Iniciando a exportação das digitais do equipamento {0}.", numSerie));
                }
                else
                {
                    comunicadorObjetos.LogEventos.AdicionarInformacao(
                        String.Format("Iniciando a criação do backup das digitais do equipamento {0}.", numSerie));
                }
                int oldMode = biometric.OnOffBiometricReader(false);
                if (oldMode != 0) return false;

                if (CarregarInformacoesModuloBio(false) != 0)
                {
                    return false;
                }

                try
                {
                   
                    // Non-Cama readers back up from a copy of usuariosBio, while Cama readers pass
                    // the badge list itself to the strategy.
                    if (this.ComunicadorObjetos.TipoLeitorBio != LeitorBio.Cama)
                    {
                        // The listed users are copied into usuariosBK so the strategy's backup
                        // runs over that separate collection.
                        usuariosBio.CopyTo(usuariosBK);

                        if (fProgressoAtualizacao != null)
                        {
                            if (!exportacaoDigitais)
                                fProgressoAtualizacao.ConfiguraProgresso(usuariosBK.QuantidadeUsuarios + 1, "Iniciando processo de backup.");
                            else
                                fProgressoAtualizacao.ConfiguraProgresso(usuariosBK.QuantidadeUsuarios + 1, "Iniciando processo de exportação.");
                        }
                        
                        if (biometric.CriarBackup(usuariosBK, arquivoBackup, exportacaoDigitais) != 0) return false;
                    }
                    else
                    {                                        
                        if (fProgressoAtualizacao != null)
                        {
                            if (!exportacaoDigitais)
                                fProgressoAtualizacao.ConfiguraProgresso(listaFuncionariosBiometricos.Count + 1, "Iniciando processo de backup.");
                            else
                                fProgressoAtualizacao.ConfiguraProgresso(listaFuncionariosBiometricos.Count + 1, "Iniciando processo de exportação.");
                        }

                        if (biometric.CriarBackup(listaFuncionariosBiometricos, arquivoBackup, exportacaoDigitais) != 0) return false;
                    }

                    if (!exportacaoDigitais)
                        comunicadorObjetos.LogEventos.AdicionarInformacao(String.Format(
                            "Criação do backup das digitais do equipamento {0} foi realizado com sucesso.", numSerie));
                    else
                        comunicadorObjetos.LogEventos.AdicionarInformacao(String.Format(
                            "Exportação das digitais do equipamento {0} foi realizada com sucesso.", numSerie));

                    if (fProgressoAtualizacao != null)
                        fProgressoAtualizacao.SetInfoAtualizacao(0, "Arquivo com as digitais criado com sucesso!");

                    return true;
                }
                catch (Exception e)
                {
                    comunicadorObjetos.LogEventos.AdicionarExcecao("Ocorreram erros ao tentar realizar o backup\\exportação das digitais do leitor biométrico.", e);
                    return false;
                }
            }
            finally
            {
                if (usuariosBK != null)
                        usuariosBK = null;
                if (fGerenciadorBiometrico != null)
                    fGerenciadorBiometrico.AtualizaStatusEquipamento(true);
                modoManutencaoBiometrica = false;
            }
        }

        /// <summary>
        /// With the dialog, the export goes through the docked form and requires it to exist.
        /// Without the dialog, the export is written to DigitaisExportadas.bin in the assembly's
        /// folder, replacing any earlier file. The stream is closed in finally even when the backup
        /// fails.
        /// </summary>
        internal Boolean ExportarDigitaisCatraca(Boolean mostraTelaProgresso = true)
        {            
            if (mostraTelaProgresso && (fGerenciadorBiometrico == null)) return false;
            if (mostraTelaProgresso)
            {
               return (fGerenciadorBiometrico != null && fGerenciadorBiometrico.ExportarDigitais());
            }
            else
            {
                FileStream arquivoBackupBKP;
                // The folder comes from the executing assembly's location, passed through
                // Util.PutSlash before the file name is appended.
                string backupFileName = Util.PutSlash(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)) + "DigitaisExportadas.bin";

                arquivoBackupBKP = new FileStream(backupFileName, FileMode.Create, FileAccess.Write);
                try
                {
                    return CriarBackup(arquivoBackupBKP, true);
                }
                finally
                {
                    arquivoBackupBKP.Close();
                }
            }            
        }

        /// <summary>
        /// Replaces all reader templates with those in the backup file. A user declining either
        /// confirmation returns true with cancelado set, so callers must check cancelado to tell a
        /// cancel from a success. The progress dialog must exist. The flag is cleared in the inner
        /// finally, and the reader is not switched back on here.
        /// </summary>
        internal bool RestauraBKPDigitais(string fileName, out bool cancelado)
        {
            String pathArquivo = "";
            cancelado = false;
            try
            {
                modoManutencaoBiometrica = true;
                int emModoManutencao = biometric.OnOffBiometricReader(false);
                if (emModoManutencao != 0)
                {
                    modoManutencaoBiometrica = false;
                    return false;
                }

                // The file is opened for reading after the reader is switched off. A missing file
                // throws here and is reported by the outer catch.
                FileStream arquivoBackup = new FileStream(fileName, FileMode.Open, FileAccess.Read);

                try
                {
                    comunicadorObjetos.LogEventos.AdicionarInformacao(String.Format("Iniciando a restauração de digitais do equipamento {0}.", numSerie));

                    if (CarregarInformacoesModuloBio(false) != 0)
                    {
                        return false;
                    }

                    fProgressoAtualizacao.SetInfoAtualizacao(0, "Verificando arquivo...");

                    // An empty file is rejected before any reader data is changed.
                    if ((arquivoBackup == null) || (!File.Exists(arquivoBackup.Name.ToString())) || (arquivoBackup.Length == 0))
                    {
                        fProgressoAtualizacao.SetInfoAtualizacao("Arquivo inválido...");
                        comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O arquivo informado para o equipamento {0} esta inválido", numSerie));
                        return false;
                    }

                    pathArquivo = arquivoBackup.Name.ToString();

                    if (this.ComunicadorObjetos.TipoLeitorBio != LeitorBio.Cama)
                    {                    
                        fProgressoAtualizacao.SetInfoAtualizacao("Lendo dados do arquivo...");
                        UsuariosBio usuariosBK = new UsuariosBio();

                        if (!biometric.CarregarUsuariosArquivo(arquivoBackup, usuariosBK))
                        {
                            fProgressoAtualizacao.SetInfoAtualizacao("Erro ao ler os dados do arquivo.");
                            return false;
                        }
                        // The enroll mode and template type are taken from the reader, not the
                        // file, so the restore follows the reader's current settings.
                        usuariosBK.EnrollMode = usuariosBio.EnrollMode;
                        usuariosBK.TipoTemplate = usuariosBio.TipoTemplate;
                        // Capacity is free slots times templates per user plus the templates
                        // already registered, because those are erased before the restore.
                        // Example: 10 free slots x 2 + 30 registered = 50, so a backup holding 51
                        // templates is rejected.
                        int quantidadeTemplateLeitor = usuariosBio.QuantidadeDigitaisDisponiveis * usuariosBio.QuantidadeTemplateUsr + usuariosBio.QuantidadeTemplatesCadastardas;
                        if (quantidadeTemplateLeitor < usuariosBK.QuantidadeTemplatesListaUsr)
                        {
                            fProgressoAtualizacao.SetInfoAtualizacao("A quantidade de template do arquivo de backup excede a capacidade do leitor.");
                            return false;
                        }

                        if (usuariosBio.QuantidadeUsuarios > 0)
                        {
                            fProgressoAtualizacao.SetInfoAtualizacao(0, "Apagando todas as digitais do leitor biométrico...");
                            // Two confirmations are required before erasing, both defaulting to No
                            // (Button2), because the erase cannot be undone.
                            DialogResult resultado = fProgressoAtualizacao.ShowMessageBox("Todas as digitais cadastradas no equipamento serão substituídas pelas digitais do arquivo. Deseja continuar?",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                            if (resultado == DialogResult.No)
                            {
                                fProgressoAtualizacao.SetInfoAtualizacao(0, "Ação de restaurar digitais cancelada.");
                                cancelado = true;
                                return true;
                            }

                            resultado = fProgressoAtualizacao.ShowMessageBox("Esta operação não poderá ser cancelada. Confirma a exclusão de todas as digitais que estão cadastradas no equipamento?",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

                            if (resultado == DialogResult.No)
                            {
                                fProgressoAtualizacao.SetInfoAtualizacao(0, "Ação de restaurar digitais cancelada.");
                                cancelado = true;
                                return true;
                            }

                            // false, false: no reload and no flag handling, because this method
                            // already holds the flag and reloads after restoring.
                            if (!ApagarTodos(false, false))
                            {
                                return false;
                            }

                            usuariosBio.Clear();
                        }

                        fProgressoAtualizacao.ConfiguraProgresso(usuariosBK.QuantidadeUsuarios, "Iniciando a restauração de digitais.");
                        int resultadoRestauracao = biometric.RestauraBKPDigitais(usuariosBK, fileName);
                        if (resultadoRestauracao != (int)ModuloBiometrico.Retorno.Sucesso)
                        {
                            return false;
                        }
                        
                    }
                    else
                    {
                        // The Cama strategy receives the file name, not the stream, so the stream
                        // is closed here; the finally closes it again.
                        arquivoBackup.Close();             
                        
                        if (listaFuncionariosBiometricos.Count > 0)
                        {
                            fProgressoAtualizacao.SetInfoAtualizacao(0, "Apagando todas as digitais do leitor biométrico...");
                            DialogResult resultado = fProgressoAtualizacao.ShowMessageBox("Todas as digitais cadastradas no equipamento serão substituídas pelas digitais do arquivo. Deseja continuar?",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                            if (resultado == DialogResult.No)
                            {
                                fProgressoAtualizacao.SetInfoAtualizacao(0, "Ação de restaurar digitais cancelada.");
                                cancelado = true;
                                return true;
                            }

                            resultado = fProgressoAtualizacao.ShowMessageBox("Esta operação não poderá ser cancelada. Confirma a exclusão de todas as digitais que estão cadastradas no equipamento?",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

                            if (resultado == DialogResult.No)
                            {
                                fProgressoAtualizacao.SetInfoAtualizacao(0, "Ação de restaurar digitais cancelada.");
                                cancelado = true;
                                return true;
                            }

                            if (!ApagarTodos(false, false))
                            {
                                return false;
                            }

                            listaFuncionariosBiometricos.Clear();
                        }

                        fProgressoAtualizacao.ConfiguraProgresso(listaFuncionariosBiometricos.Count, "Iniciando a restauração de digitais.");
                        // The Cama strategy receives the badge list together with the file name
                        // and returns Sucesso or another code.
                        int resultadoRestauracao = biometric.RestauraBKPDigitais(listaFuncionariosBiometricos, fileName);
                        if (resultadoRestauracao != (int)ModuloBiometrico.Retorno.Sucesso)
                        {
                            return false;
                        }
                    }

                    // After restoring, the collections are reloaded so the lists and forms show
                    // what is now on the reader.
                    if (CarregarInformacoesModuloBio(false) != 0)
                    {
                        return false;
                    }

                    fProgressoAtualizacao.SetInfoAtualizacao(0, "Digitais restauradas no equipamento com sucesso.");
                    comunicadorObjetos.LogEventos.AdicionarInformacao(String.Format("A restauração de digitais do equipamento {0} foi realizada com sucesso.",
                        numSerie));
                    return true;
                }
                finally
                {
                    arquivoBackup.Close();
                    arquivoBackup = null;
                    modoManutencaoBiometrica = false;
                }
            }
            catch (Exception e)
            {
                modoManutencaoBiometrica = false;
                comunicadorObjetos.LogEventos.AdicionarExcecao(String.Format("Erro ao ler o arquivo de backup {0}",
                          pathArquivo), e);

                fProgressoAtualizacao.SetInfoAtualizacao("Erro ao ler o arquivo de backup.");
                return false;
            }
        }

        /// <summary>
        /// Sends a firmware file to the reader through the strategy. The progress dialog must
        /// exist. The flag is cleared in finally and the file is always closed. Returns false when
        /// the reader cannot be switched off, the file is empty, the strategy fails or an exception
        /// occurs.
        /// </summary>
        internal bool AtualizaFirmwareLeitor(String firmwareFileNamePath)
        {
            String pathArquivo = firmwareFileNamePath;
            try
            {
                modoManutencaoBiometrica = true;
                // The first range of 0 only shows the start message; the real range is set once
                // the file length is known.
                fProgressoAtualizacao.ConfiguraProgresso(0, "Iniciando a atualização do leitor.");

                int emModoManutencao = biometric.OnOffBiometricReader(false);
                if (emModoManutencao != 0)
                {
                    modoManutencaoBiometrica = false;
                    return false;
                }

                FileStream arquivoFirmware = new FileStream(firmwareFileNamePath, FileMode.Open, FileAccess.Read);

                try
                {
                    comunicadorObjetos.LogEventos.AdicionarInformacao(String.Format("Iniciando a atualização de firmware do leitor biométrico do equipamento {0}.",
                        numSerie));

                    // Length can only be 0 here, and that is reported through the -1 failure path
                    // of the dialog.
                    if (arquivoFirmware.Length <= 0)
                    {
                        fProgressoAtualizacao.SetInfoAtualizacao(-1, "O arquivo informado esta inválido!");
                        return false;
                    }

                    // One progress step per 400 bytes plus two. Example: a 10,000-byte file gives
                    // 10,000 / 400 + 2 = 27 steps.
                    fProgressoAtualizacao.ConfiguraProgresso(((int)arquivoFirmware.Length / 400) + 2, "Atualizando leitor biométrico...");
                    if (this.biometric.AtualizaFirmware(arquivoFirmware) != 0) return false;

                    comunicadorObjetos.LogEventos.AdicionarInformacao(String.Format("Leitor biométrico do equipamento {0} foi atualizado com sucesso.",
                        numSerie));
                    fProgressoAtualizacao.SetInfoAtualizacao(0, "Leitor atualizado com sucesso!");

                    return true;
                }
                finally
                {
                    arquivoFirmware.Close();
                    arquivoFirmware = null;
                    modoManutencaoBiometrica = false;
                }
            }
            catch (Exception e)
            {
                modoManutencaoBiometrica = false;
                comunicadorObjetos.LogEventos.AdicionarExcecao(String.Format("Ocorreram erros ao tentar atualizar o leitor biométrico. Arquivo: {0}",
                          pathArquivo), e);
                fProgressoAtualizacao.SetInfoAtualizacao("Erro ao atualizar o firmware do leitor biométrico.");
                return false;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Standard dispose pattern: managed cleanup runs through Dispose(true), and finalization
        /// is suppressed.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path does cleanup. The handler is removed before protocolo is set to
        /// null, and Finalizar is called on the strategy, when there is one, before it is dropped.
        /// disposed is set in both paths.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            //if called from outside so clean all other objects
            if (!disposed)
            {
                if (disposing)
                {
                    protocolo.OnDesconecta  -= TratarDesconexao;
                    protocolo = null;
                    comunicadorObjetos = null;
                    usuariosBio = null;
                    if (biometric != null)
                        biometric.Finalizar();
                    biometric = null;
                }
            }

            disposed = true;
	    }

        #endregion
        
        /// <summary>
        /// Disconnect handler registered in the constructor. It maps the event to Desconectado,
        /// which AlteraStatusEquipamento ignores when no progress dialog exists.
        /// </summary>
        private void TratarDesconexao()
        {
            AlteraStatusEquipamento( StatusEquipamento.Desconectado);
        }

    }

}
