/*
 * Runs the biometric reader operations behind the window's buttons and keeps its tabs, counts and
 * list in step with the reader. Each button handler sets tipoFuncao, clears acabou and starts a
 * background thread on ExecutaRotinaBiometria, which calls gerenciadorBiometrico and leaves its
 * result in res (and canc). Meanwhile the UI thread waits in a Sleep/DoEvents loop until acabou
 * turns true, then reports the result and usually calls ConfiguraFormulario to reread the counts.
 * Because DoEvents lets other clicks and tab changes run during that wait, the shared busy flag
 * makes every handler return at once, and tab selection cancel, while an operation is in progress.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Brarerix.Comunicador
{
	public partial class FGerenciadorBiometrico : Form
	{
		/// <summary>
		/// Set by FGerenciadorBiometrico_KeyDown and read and cleared by
		/// FGerenciadorBiometrico_FormClosing, so a close can be told apart as coming from Alt+F4.
		/// </summary>
		private bool _altF4Pressed = false;
		/// <summary>
		/// True only after ExibeFormularioDocked has added the form to a parent control.
		/// </summary>
		private bool dockedForm = false;
		/// <summary>
		/// Reentrancy guard shared by all handlers, because the DoEvents waiting loops let the same
		/// or another button's click run before the first operation ends.
		/// </summary>
		private bool busy = false;
		/// <summary>
		/// Holds the last value given to AtualizaStatusEquipamento(bool); while false,
		/// tbcGB_Selecting lets only the Personalização tab be selected.
		/// </summary>
		private bool tabEnable = true;
		/// <summary>
		/// True when the reader reports TipoTemplate 49; it turns the backup file extension into
		/// "sif" in ConfigurarFiltroArqBKP.
		/// </summary>
		private bool padraoISO = false;
		/// <summary>
		/// Marks low capture resolution: it adds the "br" suffix to backup extensions and is the
		/// argument passed to GravarResolucao.
		/// </summary>
		private bool padraoBR = false;
		/// <summary>
		/// While true (only during btnGravarFirmware_Click), the FileOk handlers validate against
		/// ".bin" instead of the reader's template extension.
		/// </summary>
		private bool atualizaFW = false;
		/// <summary>
		/// Once the Ctrl+Shift+Q shortcut sets this, AtualizaStatusEquipamento stops removing the
		/// Personalização tab.
		/// </summary>
		private bool showTabPersonalizacao = false;
		/// <summary>
		/// Target resolution for CONVERTERRESOLUCAO, set from cmbResolucaoConversao just before the
		/// thread starts.
		/// </summary>
		TTipoConversao tipoConversao = TTipoConversao.tcAltaResolucao;
		private StatusEquipamento statusEquipamento;
		private Control parentControl;
		/// <summary>
		/// Performs every device operation; the form only chooses which call to make and shows the
		/// outcome.
		/// </summary>
		private GerenciadorBiometrico gerenciadorBiometrico;
		/// <summary>
		/// Written by the worker thread and read by the UI thread once acabou is true; a failed
		/// operation leaves false here.
		/// </summary>
		private bool res = false;
		/// <summary>
		/// Filled through the out parameter of RestauraBKPDigitais; when true, a successful restore
		/// shows no success message.
		/// </summary>
		private bool canc = false;
		/// <summary>
		/// Completion flag the UI thread polls; every path of ExecutaRotinaBiometria sets it,
		/// including the exception handler.
		/// </summary>
		private bool acabou;
		/// <summary>
		/// Selects which branch ExecutaRotinaBiometria runs; it must be set before the worker
		/// thread starts.
		/// </summary>
		private TipoFuncao tipoFuncao;

		public FGerenciadorBiometrico(GerenciadorBiometrico gerenciadorBiometrico)
		{
			InitializeComponent();

			this.gerenciadorBiometrico = gerenciadorBiometrico;

			// Images are taken by index, so these indexes must stay in step with the SetKeyName
			// order of the image lists in the designer file.
			this.pcbBKP.Image = this.imgListBKPRestore.Images[0];
			this.pcbRestore.Image = this.imgListBKPRestore.Images[1];
			this.pcbRestPadrao.Image = this.img16x16.Images[0];
			this.pcbApagaDigitais.Image = this.img16x16.Images[1];
			this.pcbResolucao.Image = this.img16x16.Images[2];
			this.pcbConversao.Image = this.img16x16.Images[3];
			this.pcbAtualizaFirmware.Image = this.img16x16.Images[4];
		}

        /// <summary>
        /// Worker-thread body: runs the single operation chosen by tipoFuncao, using the file names
        /// already picked in ofdArquivo or sfdArquivoDigitais, and stores the outcome in res.
        /// </summary>
        private void ExecutaRotinaBiometria()
		{
            try {
                switch (this.tipoFuncao) {
                    case TipoFuncao.RESTORE:
                        res = gerenciadorBiometrico.RestauraBKPDigitais(ofdArquivo.FileName, out canc);
                        acabou = true;
                        break;
                    case TipoFuncao.BACKUP:
                        // FileMode.Create truncates an existing file of the same name before the
                        // backup is written into it.
                        using (FileStream fs = new FileStream(sfdArquivoDigitais.FileName, FileMode.Create, FileAccess.Write)) {
                            res = gerenciadorBiometrico.CriarBackup(fs, false);
                        }
                        break;
                    case TipoFuncao.RESTPADRAO:
                        res = gerenciadorBiometrico.RestaurarPadrao();
                        break;
                    case TipoFuncao.ExportarDigitais:
                        // The export always goes to DigitaisExportadas.bin in the folder of the
                        // executing assembly, replacing any earlier export.
                        string arqName = Util.PutSlash(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)) + "DigitaisExportadas.bin";
                        using (FileStream fs = new FileStream(arqName, FileMode.Create, FileAccess.Write)) {
                            res = gerenciadorBiometrico.CriarBackup(fs, true);
                            // The fingerprints are erased only after the backup call returned
                            // true, so a failed export leaves the reader untouched.
                            if (res) {
                                res = gerenciadorBiometrico.ApagarTodos(false, true);
                            }
                        }
                        break;
                    case TipoFuncao.APAGARDIGITAIS:
                        res = gerenciadorBiometrico.ApagarTodos(true, true);
                        break;
                    case TipoFuncao.ALTERARRESOLUCAO:
                        res = gerenciadorBiometrico.GravarResolucao(padraoBR);
                        break;
                    case TipoFuncao.ATUALIZAFW:
                        res = gerenciadorBiometrico.AtualizaFirmwareLeitor(ofdArquivo.FileName);
                        break;
                    case TipoFuncao.CONVERTERRESOLUCAO:
                        // The source backup file is opened read-only; the conversion receives only
                        // the stream and the chosen target resolution.
                        using (FileStream fsArquivo = new FileStream(ofdArquivo.FileName, FileMode.Open, FileAccess.Read)) {
                            res = gerenciadorBiometrico.ConverterAquivoBKP(fsArquivo, tipoConversao);
                        }
                        break;
                    default:
                        res = false;
                        acabou = true;
                        break;

                }
                acabou = true;
            }
            catch (Exception ex) {
                // Without setting acabou here, an exception would leave the UI thread waiting in
                // its DoEvents loop forever. res is cleared so an earlier success is not reported.
                res = false;
                this.acabou = true;
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
		}

		private void SetaTexto(Control Objeto, String texto)
		{
			Objeto.Text = texto;
		}

		delegate void SetIndexControlDelegate(ComboBox Objeto, int index);
		private void SetIndex(ComboBox Objeto, int index)
		{
			Objeto.SelectedIndex = index;
		}

		/// <summary>
		/// Marshals a text change onto the form's UI thread when called from elsewhere; BeginInvoke
		/// queues it, so the text may change after this method returns.
		/// </summary>
		void SetTextControl(Control Objeto, string texto)
		{
			if (InvokeRequired) {
				Objeto.BeginInvoke((ComunicadorDefs.SetaTextoDelegate)this.SetaTexto, new object[] { Objeto, texto });
			} else {
				SetaTexto(Objeto, texto);
			}
		}

		private void VisibleControls(bool exibeControls)
		{
			if (exibeControls) {
				tbcGB.Visible = true;
			} else {
				tbcGB.Visible = false;
			}
		}

		/// <summary>
		/// Embeds the form in parentControl filling it without a border, or shows it as a dialog
		/// when parentControl is null; it always opens on the Backup / Restaurar tab.
		/// </summary>
		public void ExibeFormularioDocked(System.Windows.Forms.Control parentControl, StatusEquipamento statusEquipamento, bool exibeControls = true)
		{
			this.statusEquipamento = statusEquipamento;
			// A top-level form cannot be added to another control's Controls collection, so
			// TopLevel is cleared before the Add below.
			this.TopLevel = false;

			this.parentControl = parentControl;
			if (parentControl != null) {
				parentControl.Controls.Add(this);
				dockedForm = true;
			}

			tbcGB.SelectedTab = tbpBackRestore;

			this.Dock = DockStyle.Fill;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.ShowInTaskbar = false;
			// KeyPreview lets the form see Alt+F4 and Ctrl+Shift+Q before the focused child
			// control handles them.
			this.KeyPreview = true;

			VisibleControls(exibeControls);

			if (parentControl != null) {
				this.Show();
			} else {
				ShowDialog();				
			}
		}


        /// <summary>
        /// Refreshes the Informações tab from gerenciadorBiometrico.UsuariosBio, or from
        /// ListaFuncionariosBiometricos for the Cama reader, and resets the resolution selectors
        /// from the reader's current EnrollMode.
        /// </summary>
        public void ConfiguraFormulario()
		{
			if (gerenciadorBiometrico.ComunicadorObjetos.TipoLeitorBio != LeitorBio.Cama) {
				SetTextControl(this.edtUsuarios, Convert.ToString(gerenciadorBiometrico.UsuariosBio.QuantidadeUsuarios));
				SetTextControl(this.edtDgCadastradas, Convert.ToString(gerenciadorBiometrico.UsuariosBio.TotalDigitaisCadastradas));
				SetTextControl(this.edtDgDisponiveis, Convert.ToString(gerenciadorBiometrico.UsuariosBio.QuantidadeDigitaisDisponiveis));
				SetTextControl(this.lblFirmware, String.Format("Firmware:    {0}", gerenciadorBiometrico.UsuariosBio.Firmware.ToString()));
				// BuildNumber is shown as four hex digits; a value of 26, for example, appears as
				// "001A".
				SetTextControl(this.lblAtualizacao, String.Format("Atualização: {0:X4}", gerenciadorBiometrico.UsuariosBio.BuildNumber));
				SetTextControl(this.lblSerial, String.Format("Serial:      {0}", gerenciadorBiometrico.UsuariosBio.Serial));

				switch (gerenciadorBiometrico.ComunicadorObjetos.TipoLeitorBio) {
					case LeitorBio.Suprema:
						// EnrollMode 50 or 49 is read as low resolution: the reader selector goes
						// to index 1 ("Baixa Resolução") and the conversion selector to index 0,
						// the opposite resolution.
						if (gerenciadorBiometrico.UsuariosBio.EnrollMode == 50 || gerenciadorBiometrico.UsuariosBio.EnrollMode == 49) {
							this.cmbResolucaoLeitor.BeginInvoke((SetIndexControlDelegate)this.SetIndex, new object[] { this.cmbResolucaoLeitor, 1 });
							this.cmbResolucaoConversao.BeginInvoke((SetIndexControlDelegate)this.SetIndex, new object[] { this.cmbResolucaoConversao, 0 });
							padraoBR = true;
						} else {
							this.cmbResolucaoLeitor.BeginInvoke((SetIndexControlDelegate)this.SetIndex, new object[] { this.cmbResolucaoLeitor, 0 });
							this.cmbResolucaoConversao.BeginInvoke((SetIndexControlDelegate)this.SetIndex, new object[] { this.cmbResolucaoConversao, 1 });
							padraoBR = false;
						}
						padraoISO = gerenciadorBiometrico.UsuariosBio.TipoTemplate == 49;
						break;
					case LeitorBio.Virdi:
						padraoBR = false;
						padraoISO = false;
						break;
					case LeitorBio.Cama:
						padraoBR = false;
						padraoISO = false;
						break;
				}

				// Limpa as informações das digitais cadastradas..
				lvwDigitais.VirtualListSize = 0;
				// The virtual list holds only its size; each row's text is fetched on demand by
				// ltvDigitais_RetrieveVirtualItem using the row index into UsuariosBio.
				lvwDigitais.VirtualListSize = gerenciadorBiometrico.UsuariosBio.QuantidadeUsuarios;
			} else {
				SetTextControl(this.edtUsuarios, Convert.ToString(gerenciadorBiometrico.ListaFuncionariosBiometricos.Count));
				SetTextControl(this.edtDgCadastradas, Convert.ToString(gerenciadorBiometrico.UsuariosBio.TotalDigitaisCadastradas));
				SetTextControl(this.edtDgDisponiveis, Convert.ToString(gerenciadorBiometrico.UsuariosBio.QuantidadeDigitaisDisponiveis));
                SetTextControl(this.lblFirmware, String.Format("Firmware:    {0}", gerenciadorBiometrico.UsuariosBio.Firmware.ToString()));
				// Limpa as informações das digitais cadastradas..
				lvwDigitais.VirtualListSize = 0;
				// For the Cama reader the rows come from ListaFuncionariosBiometricos, matching
				// the other branch of ltvDigitais_RetrieveVirtualItem.
				lvwDigitais.VirtualListSize = gerenciadorBiometrico.ListaFuncionariosBiometricos.Count;
			}

			AtualizarLista();
		}

		delegate void AtualizaListaDelegate(ListView Objeto);
		internal void AtualizarLstDigitais(ListView Objeto)
		{
			Objeto.Invalidate();
			Objeto.Refresh();
		}

		/// <summary>
		/// Repaints the virtual list so visible rows are fetched again, marshalling onto the UI
		/// thread when needed.
		/// </summary>
		internal void AtualizarLista()
		{
			if (this.InvokeRequired) {
				this.lvwDigitais.BeginInvoke((AtualizaListaDelegate)this.AtualizarLstDigitais, new object[] { this.lvwDigitais });
			} else {
				this.lvwDigitais.Invalidate();
				this.lvwDigitais.Refresh();
			}
		}

		/// <summary>
		/// Builds the dialog filter and default extension from reader type, template standard and
		/// resolution. Example: a Suprema reader with isISO false and isBaixaResolucao true gives
		/// "supbr" and the filter "Template de Digitais SUPBR (*.supbr)|*.supbr"; with isISO true
		/// it gives "sifbr".
		/// </summary>
		private void ConfigurarFiltroArqBKP(bool isISO, bool isBaixaResolucao, FileDialog oFileDialog, bool sugerirNome = false, bool arquivoFW = false)
		{
			string formatoFiltro = "Template de Digitais {0} (*.{1})|*.{2}";
			string extensao = "";
			string sufixoResolucao = "";

			// Clearing the name first keeps a previous operation's file from being offered again.
			oFileDialog.FileName = "";

			if (arquivoFW) {
				formatoFiltro = "Arquivo atualização firmware {0} (*.{1})|*.{2}";
				extensao = "bin";
			} else {
				switch (gerenciadorBiometrico.ComunicadorObjetos.TipoLeitorBio) {
					case LeitorBio.Suprema:
						extensao = "sup";
						break;
					case LeitorBio.Virdi:
						extensao = "uni";
						break;
					case LeitorBio.Cama:
						extensao = "bcm";
						break;
				}

				// The ISO extension replaces the reader-specific one rather than being added to
				// it.
				if (isISO) {
					extensao = "sif";
				}

				if (isBaixaResolucao) {
					extensao += "br";
				}

				// Sugere um nome para salvar o arquivo..
				if (sugerirNome) {
					// The suggested name carries the current date and time as yyyyMMdd-HHmmss, and
					// the dialog adds DefaultExt to it.
					oFileDialog.FileName = "Backup-Digitais-" + String.Format("{0:yyyyMMdd-HHmmss}", DateTime.Now);
				}
			}

			extensao += sufixoResolucao;
			oFileDialog.Filter = String.Format(formatoFiltro, extensao.ToUpper(), extensao, extensao);
			oFileDialog.DefaultExt = extensao;
		}

		/// <summary>
		/// Accepts a file only when its extension equals the one the reader expects, compared
		/// without case. Example: for a Suprema reader ".supbr" has no "sif", is long enough and
		/// has "br" at index 4, so the expected value becomes ".sup" + "br" and matches; ".sup" has
		/// no "br" from index 3 and also matches.
		/// </summary>
		private bool ValidaArquivo(FileDialog FileDialog, bool arquivoFW = false)
		{
			// Captura a extensão do arquivo solicitado pelo usuário
			string extensao = System.IO.Path.GetExtension(FileDialog.FileName);
			string extensaoFile = "";
			if (arquivoFW) {
				extensaoFile = ".bin";
			} else {
				switch (gerenciadorBiometrico.ComunicadorObjetos.TipoLeitorBio) {
					case LeitorBio.Suprema:
						extensaoFile = ".sup";
						break;
					case LeitorBio.Virdi:
						extensaoFile = ".uni";
						break;
					case LeitorBio.Cama:
						extensaoFile = ".bcm";
						break;
				}

				// Any extension containing "sif" switches the expectation to the ISO extension, so
				// ISO and reader-specific files are both accepted.
				if (extensao.IndexOf("sif", System.StringComparison.OrdinalIgnoreCase) > -1) {
					extensaoFile = ".sif";
				}

				// The search for "br" starts at index 3, past the dot and the first letters, so
				// only a suffix after the base extension counts.
				if (extensao.Length >= 3 && extensao.IndexOf("br", 3, StringComparison.OrdinalIgnoreCase) > -1) {
					extensaoFile += "br";
				}
			}

			return String.Equals(extensao, extensaoFile, StringComparison.OrdinalIgnoreCase);
		}

		delegate void HabilitaControlDelegate(Control Objeto, Boolean Enabled);
		private void HabilitaControl(Control Objeto, Boolean Enabled)
		{
			Objeto.Enabled = Enabled;
		}

		/// <summary>
		/// The Objeto argument is there to fit HabilitaControlDelegate; the method always acts on
		/// the fixed tab pages.
		/// </summary>
		private void HabilitaControlTabs(Control Objeto, Boolean Enabled)
		{
			// O Mono desabilita este formulário acoplado quando abre o diálogo modal que o contém.
			this.Enabled = true;
            tbpBackRestore.Enabled = Enabled;
            tbpAvancado.Enabled = Enabled;
            tbpUtilitarios.Enabled = Enabled;

            // Personalização is disabled only while the controls are being disabled and the
            // equipment is disconnected; in every other case it stays enabled, and it is touched
            // only while the tab is on the control.
            if (tbcGB.TabPages.IndexOf(tbpPersonalizado) >= 0) {
                if (!Enabled && statusEquipamento == StatusEquipamento.Desconectado) {
                    tbpPersonalizado.Enabled = Enabled;
                }
                else {
                    tbpPersonalizado.Enabled = true;
                }
            }
		}

		delegate void HideTabControlDelegate(TabPage tp);
		private void HideTabControl(TabPage tp)
		{
			if (tbcGB.TabPages.Contains(tp)) {
				tbcGB.TabPages.Remove(tp);
			}

		}

		/// <summary>
		/// Stores the new connection status and enables the device controls only when it is
		/// Conectado.
		/// </summary>
		internal void AtualizaStatusEquipamento(StatusEquipamento statusEquipamento) 
		{
			this.statusEquipamento = statusEquipamento;
			AtualizaStatusEquipamento(this.statusEquipamento == StatusEquipamento.Conectado);
		}

		/// <summary>
		/// Every change goes through BeginInvoke so the method can be called from a thread other
		/// than the UI thread; the changes run later, in order, on the UI thread.
		/// </summary>
		internal void AtualizaStatusEquipamento(Boolean habilitaControls)
		{
			this.btnCriarBKP.BeginInvoke((HabilitaControlDelegate)this.HabilitaControl, new object[] { this.btnCriarBKP, habilitaControls });
			this.btnRestaurar.BeginInvoke((HabilitaControlDelegate)this.HabilitaControl, new object[] { this.btnRestaurar, habilitaControls });

			this.btnRestPadrao.BeginInvoke((HabilitaControlDelegate)this.HabilitaControl, new object[] { this.btnRestPadrao, habilitaControls });
			this.btnApagarDigitais.BeginInvoke((HabilitaControlDelegate)this.HabilitaControl, new object[] { this.btnApagarDigitais, habilitaControls });

            if (gerenciadorBiometrico.ComunicadorObjetos.TipoLeitorBio == LeitorBio.Suprema)
            {
                this.btnGravaResolucao.BeginInvoke((HabilitaControlDelegate)this.HabilitaControl, new object[] { this.btnGravaResolucao, habilitaControls });
                this.cmbResolucaoLeitor.BeginInvoke((HabilitaControlDelegate)this.HabilitaControl, new object[] { this.cmbResolucaoLeitor, habilitaControls });
            }
            else {
                // Readers other than Suprema lose the Utilitários tab, since resolution and
                // conversion are offered only for Suprema.
                tbcGB.BeginInvoke((HideTabControlDelegate)this.HideTabControl, new object[] { tbpUtilitarios });
            }

			if (gerenciadorBiometrico.ComunicadorObjetos.TipoLeitorBio == LeitorBio.Cama) {
				this.PainelRestaurarConfigs.Visible = false;
			}

			// Removed on each call until the shortcut has set showTabPersonalizacao, so a status
			// change cannot bring the tab back.
			if (!showTabPersonalizacao)
				tbcGB.BeginInvoke((HideTabControlDelegate)this.HideTabControl, new object[] { tbpPersonalizado });

			this.tabEnable = habilitaControls;
			this.btnCriarBKP.BeginInvoke((HabilitaControlDelegate)this.HabilitaControl, new object[] { this.btnCriarBKP, habilitaControls });
			this.tbcGB.BeginInvoke((HabilitaControlDelegate)this.HabilitaControlTabs, new object[] { this.tbcGB, habilitaControls });
		}

		private void btnCriarBKP_Click(object sender, EventArgs e)
		{
			if (busy)
				return;
			busy = true;

			try {
				// Nothing is backed up when the reader holds no templates; the finally block still
				// clears busy on this early return.
				if (gerenciadorBiometrico.UsuariosBio.QuantidadeTemplatesCadastardas == 0) {
					MessageBox.Show("Não existem digitais cadastradas.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}

				this.ConfigurarFiltroArqBKP(padraoISO, padraoBR, this.sfdArquivoDigitais, true);
				if (this.sfdArquivoDigitais.ShowDialog() == DialogResult.OK) {
					try {
						this.tipoFuncao = TipoFuncao.BACKUP;
						this.acabou = false;

						Thread thRealizarBKP = new Thread(new ThreadStart(ExecutaRotinaBiometria));
						thRealizarBKP.IsBackground = true;
						thRealizarBKP.Name = "Backup Biometria";
						thRealizarBKP.Priority = ThreadPriority.Normal;

						thRealizarBKP.Start();
						// The UI thread keeps pumping messages every 300 ms so the window stays
						// responsive while the worker runs.
						while (!this.acabou) {
							Thread.Sleep(300);
							Application.DoEvents();
						}

						if (this.res)
							MessageBox.Show("Arquivo com backup de digitais criado com sucesso!", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
						else
							MessageBox.Show("Ocorreram erros ao realizar o backup das digitais do leitor biométrico.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

						ConfiguraFormulario();

					}
					catch (Exception ex) {
						MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			} finally {
				busy = false;
			}
		}

		private void btnRestaurar_Click(object sender, EventArgs e)
		{
			if (busy) {
				return;
			}

			busy = true;
			// Device controls are disabled before the file dialog opens and are enabled again in
			// the finally block, on every exit path.
			AtualizaStatusEquipamento(false);

			try {
				this.ConfigurarFiltroArqBKP(padraoISO, padraoBR, this.ofdArquivo, false);
				if (this.ofdArquivo.ShowDialog() != DialogResult.OK) {
					return;
				}

				if (!ValidaArquivo(ofdArquivo, atualizaFW)) {
					MessageBox.Show("Arquivo selecionado inválido.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}

				// The restore reads ofdArquivo.FileName on the worker thread, so the dialog must
				// not be reused until acabou is true.
				this.tipoFuncao = TipoFuncao.RESTORE;
				this.acabou = false;

				Thread thRealizarBKP = new Thread(new ThreadStart(ExecutaRotinaBiometria));
				thRealizarBKP.IsBackground = true;
				thRealizarBKP.Name = "Restaurar Biometria";
				thRealizarBKP.Priority = ThreadPriority.Normal;

				thRealizarBKP.Start();
				while (!this.acabou) {
					Application.DoEvents();
				}

				ConfiguraFormulario();

				// A successful but cancelled restore shows no message; only a failure shows the
				// error.
				if (res) {
					if (!canc)
						MessageBox.Show("Digitais restauradas no equipamento com sucesso.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				} else {
					ConfiguraFormulario();
					MessageBox.Show("Erro ao restaurar as digitais.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			} finally {
				AtualizaStatusEquipamento(true);
				busy = false;
			}
		}

		private void FGerenciadorBiometrico_KeyDown(object sender, KeyEventArgs e)
		{
			// Only noted here; FGerenciadorBiometrico_FormClosing decides what to do with it.
			if (e.Alt && e.KeyCode == Keys.F4)
				_altF4Pressed = true;

			//ctrl + shift + Q
			if ((e.KeyCode == Keys.Q) && e.Control && e.Shift && gerenciadorBiometrico.ComunicadorObjetos.TipoLeitorBio == LeitorBio.Virdi)
            {
                if (tbcGB.TabPages.IndexOf(tbpPersonalizado) < 0)
				{
					tbcGB.TabPages.Add(tbpPersonalizado);
					tbcGB.SelectedTab = tbpPersonalizado;
					showTabPersonalizacao = true;
				}
			}

		}

		private void FGerenciadorBiometrico_FormClosing(object sender, FormClosingEventArgs e)
		{
			// When docked, an Alt+F4 close started by the user is cancelled so the embedded form
			// stays in its parent; the flag is cleared either way.
			if (dockedForm && _altF4Pressed) {
				if (e.CloseReason == CloseReason.UserClosing) {
					e.Cancel = true;
				}
				_altF4Pressed = false;
			}
		}

		private void btnGravaResolucao_Click(object sender, EventArgs e)
		{
			if (busy) {
				return;
			}
			busy = true;

			try {
				// Index 1 of cmbResolucaoLeitor is "Baixa Resolução", so padraoBR becomes true for
				// low resolution.
				this.padraoBR = this.cmbResolucaoLeitor.SelectedIndex == 1;

				this.tipoFuncao = TipoFuncao.ALTERARRESOLUCAO;
				this.acabou = false;

				Thread thGravaResolucao = new Thread(new ThreadStart(ExecutaRotinaBiometria));
				thGravaResolucao.IsBackground = true;
				thGravaResolucao.Name = "Alterar Resolução";
				thGravaResolucao.Priority = ThreadPriority.Normal;

				thGravaResolucao.Start();
				while (!this.acabou) {
					Thread.Sleep(300);
					Application.DoEvents();
				}
			
				// On success the new mode is written locally so later checks see it without
				// rereading the reader: 0x32 is 50, which ConfiguraFormulario reads as low
				// resolution, and 0x42 is 66, which falls outside 50 and 49 and is read as high.
				if (res) {
					if (padraoBR)
						gerenciadorBiometrico.UsuariosBio.EnrollMode = 0x32;
					else
						gerenciadorBiometrico.UsuariosBio.EnrollMode = 0x42;

					MessageBox.Show("Alteração da resolução biométrica realizada com sucesso!", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				} else {
					// On failure the selectors and padraoBR are reset from the mode still stored,
					// so the screen matches the reader again.
					if (gerenciadorBiometrico.UsuariosBio.EnrollMode == 50 || gerenciadorBiometrico.UsuariosBio.EnrollMode == 49) {
						this.cmbResolucaoLeitor.SelectedIndex = 1;
						this.cmbResolucaoConversao.SelectedIndex = 0;
						padraoBR = true;
					} else {
						this.cmbResolucaoLeitor.SelectedIndex = 0;
						this.cmbResolucaoConversao.SelectedIndex = 1;
						padraoBR = false;
					}

					// When templates are enrolled, the failure is reported as needing the
					// fingerprints erased first rather than as a plain error.
					if (gerenciadorBiometrico.UsuariosBio.QuantidadeTemplatesCadastardas > 0)
						MessageBox.Show("Existem digitais cadastradas no leitor biométrico. Para alterar a resolução, as digitais devem ser apagadas.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					else
						MessageBox.Show("Erro ao gravar a resolução da biométria.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			} finally {
				busy = false;
			}

		}

		private void btnConverteBKP_Click(object sender, EventArgs e)
		{
			if (busy) {
				return;
			}
			busy = true;

			try {
				// Index 1 of cmbResolucaoConversao is "Baixa Resolução".
				if (this.cmbResolucaoConversao.SelectedIndex == 1) {
					tipoConversao = TTipoConversao.tcBaixaResolucao;
				} else {
					tipoConversao = TTipoConversao.tcAltaResolucao;
				}

				// The filter shows files of the resolution opposite to the target: choosing "Baixa
				// Resolução" lists files without the "br" suffix, and choosing "Alta Resolução"
				// lists the "br" files.
				this.ConfigurarFiltroArqBKP(padraoISO, tipoConversao != TTipoConversao.tcBaixaResolucao, this.ofdArquivo);
				if (this.ofdArquivo.ShowDialog() == DialogResult.OK) {
					try {
						this.tipoFuncao = TipoFuncao.CONVERTERRESOLUCAO;
						this.acabou = false;

						Thread thConverteBKP = new Thread(new ThreadStart(ExecutaRotinaBiometria));
						thConverteBKP.IsBackground = true;
						thConverteBKP.Name = "Converção do arquivo";
						thConverteBKP.Priority = ThreadPriority.Normal;

						thConverteBKP.Start();
						while (!this.acabou) {
							Thread.Sleep(300);
							Application.DoEvents();
						}

						if (!res)
							MessageBox.Show("Não foi possível converter o arquivo de backup de digitais.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
						else
							MessageBox.Show("Arquivo convertido com sucesso.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);

					}
					catch (Exception ex) {
						MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			} finally {
				busy = false;
			}

		}

		private void btnRestPadrao_Click(object sender, EventArgs e)
		{
			if (busy) {
				return;
			}
			busy = true;

			try {
				this.tipoFuncao = TipoFuncao.RESTPADRAO;
				this.acabou = false;

				Thread thRestaurarPadrao = new Thread(new ThreadStart(ExecutaRotinaBiometria));
				thRestaurarPadrao.IsBackground = true;
				thRestaurarPadrao.Name = "Restaurar Padrão";
				thRestaurarPadrao.Priority = ThreadPriority.Normal;

				thRestaurarPadrao.Start();
				while (!this.acabou) {
					Thread.Sleep(300);
					Application.DoEvents();
				}

				if (!res)
					MessageBox.Show("Ocorreram erros ao tentar restaurar / gravar a configuração padrão do leitor biométrico.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				else
					MessageBox.Show("As configurações padrão do leitor biométrico foram restauradas / gravadas.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);

				ConfiguraFormulario();

			} finally {
				busy = false;
			}

		}

		/// <summary>
		/// Erases every fingerprint on the reader after two Yes/No confirmations, both defaulting
		/// to No; answering No to either stops with nothing done.
		/// </summary>
		private void btnApagarDigitais_Click(object sender, EventArgs e)
		{
			if (busy) {
				return;
			}
			busy = true;

			try {
				DialogResult resposta;

				resposta = MessageBox.Show("ATENÇÃO! Se esta ação for confirmada, todas as digitais cadastradas no equipamento serão apagadas. Deseja continuar?", "Comunicador", MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button2);
				if (resposta != DialogResult.Yes)
					return;

				resposta = MessageBox.Show("Esta operação não poderá ser cancelada. Confirma a exclusão de todas as digitais?", "Comunicador", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
				if (resposta != DialogResult.Yes)
					return;

				this.tipoFuncao = TipoFuncao.APAGARDIGITAIS;
				this.acabou = false;

				Thread thRealizarBKP = new Thread(new ThreadStart(ExecutaRotinaBiometria));
				thRealizarBKP.IsBackground = true;
				thRealizarBKP.Name = "Apagar Digitais";
				thRealizarBKP.Priority = ThreadPriority.Normal;

				thRealizarBKP.Start();
				while (!this.acabou) {
					Thread.Sleep(300);
					Application.DoEvents();
				}

				ConfiguraFormulario();

				if (res) {
					MessageBox.Show("Todas as digitais foram apagadas com sucesso!", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
					// Enables the device controls again after a successful erase.
					AtualizaStatusEquipamento(true);
				} else {
					MessageBox.Show("Ocorreram erros ao tentar apagar as digitais.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			} finally {
				busy = false;
			}


		}

		private void btnGravarFirmware_Click(object sender, System.EventArgs e)
		{
			if (busy)
				return;

			busy = true;
			AtualizaStatusEquipamento(false);
			// Set before the dialog opens so that ofdArquivo_FileOk validates the chosen file as
			// ".bin"; reset in the finally block so later template dialogs validate normally.
			atualizaFW = true;

			try {
				// With arquivoFW true the filter is always for .bin files, whatever padraoISO and
				// padraoBR hold.
				this.ConfigurarFiltroArqBKP(padraoISO, padraoBR, ofdArquivo, false, true);
				if (this.ofdArquivo.ShowDialog() != DialogResult.OK) {
					return;
				}

				if (!ValidaArquivo(ofdArquivo, atualizaFW)) {
					MessageBox.Show("Arquivo selecionado inválido.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}

				this.tipoFuncao = TipoFuncao.ATUALIZAFW;
				this.acabou = false;

				Thread thRealizarBKP = new Thread(new ThreadStart(ExecutaRotinaBiometria));
				thRealizarBKP.IsBackground = true;
				thRealizarBKP.Name = "Atualização Firmware";
				thRealizarBKP.Priority = ThreadPriority.Normal;

				thRealizarBKP.Start();
				while (!this.acabou) {
					Thread.Sleep(300);
					Application.DoEvents();
				}

				if (!res)
					MessageBox.Show("Ocorreram erros ao tentar atualizar o firmware do leitor biométrico.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				else
					MessageBox.Show("O firmware do leitor foi atualizado com sucesso!", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);

				ConfiguraFormulario();
			} finally {
				AtualizaStatusEquipamento(true);
				atualizaFW = false;
				busy = false;
			}
		}

		/// <summary>
		/// Cancelling the FileOk event keeps the dialog open, so an open dialog can only be closed
		/// with OK on a file ValidaArquivo accepts.
		/// </summary>
		private void ofdArquivo_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!ValidaArquivo(ofdArquivo, atualizaFW)) {
				MessageBox.Show("Arquivo selecionado inválido.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Same check for the save dialog, so a backup can only be written under the extension the
		/// reader expects.
		/// </summary>
		private void sfdArquivoDigitais_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!ValidaArquivo(sfdArquivoDigitais, atualizaFW)) {
				MessageBox.Show("Arquivo selecionado inválido.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Supplies each virtual row on demand from its index. For readers other than Cama the
		/// second column is NumOfTemplates divided by QuantidadeTemplateUsr in integer division;
		/// with two templates per finger, 5 templates show as 2.
		/// </summary>
		private void ltvDigitais_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
		{
			if (gerenciadorBiometrico.ComunicadorObjetos.TipoLeitorBio != LeitorBio.Cama) {
				int UserId = gerenciadorBiometrico.UsuariosBio[e.ItemIndex].UserID;

				e.Item = new ListViewItem(UserId.ToString());
				e.Item.SubItems.Add((gerenciadorBiometrico.UsuariosBio[e.ItemIndex].NumOfTemplates / gerenciadorBiometrico.UsuariosBio.QuantidadeTemplateUsr).ToString());
			} else {
				e.Item = new ListViewItem(gerenciadorBiometrico.ListaFuncionariosBiometricos[e.ItemIndex].Cracha);
				e.Item.SubItems.Add((gerenciadorBiometrico.ListaFuncionariosBiometricos[e.ItemIndex].IdsBiometricos.Count).ToString());
			}
		}

		/// <summary>
		/// Setting Width raises this event again; busy stops that recursion and also skips the
		/// reset while an operation runs.
		/// </summary>
		private void lvwDigitais_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
		{
			if (busy) {
				return;
			}

			busy = true;
			try {

				if (e.ColumnIndex == 0) {
					clhId.Width = 110;
				} else {
					clhDigitais.Width = 50;
				}

			} finally {
				busy = false;
			}
		}

		private void lvwDigitais_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
		{
			// Cancelling every change keeps the user from resizing either column by dragging.
			e.Cancel = true;
		}

		/// <summary>
		/// Cancels tab changes while an operation is running, and while controls are disabled lets
		/// only Personalização be selected.
		/// </summary>
		private void tbcGB_Selecting(object sender, TabControlCancelEventArgs e)
		{
			if (busy) {
				e.Cancel = true;
				return;
			}

			if ((tabEnable == false) && (e.TabPage != tbpPersonalizado))
				e.Cancel = true;
		}

		/// <summary>
		/// Runs the export synchronously through ExportarDigitaisThread and reports the result with
		/// the backup messages.
		/// </summary>
		private void btnExportarDigitais_Click(object sender, EventArgs e)
		{
			if (busy) {
				return;
			}
			busy = true;

			try {
				ExportarDigitaisThread();
				if (this.res)
					MessageBox.Show("Arquivo com backup de digitais criado com sucesso!", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				else
					MessageBox.Show("Ocorreram erros ao realizar o backup das digitais do leitor biométrico.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

				ConfiguraFormulario();
			}
			catch (Exception ex) {
				MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			} finally {
				busy = false;
			}
		}

		/// <summary>
		/// Waits 1.5 seconds, then runs the export of all fingerprints to DigitaisExportadas.bin
		/// followed by erasing them, and returns the result; the calling thread pumps messages
		/// until the worker ends.
		/// </summary>
		internal bool ExportarDigitais()
		{
			Thread.Sleep(1500);
			ExportarDigitaisThread();
			return res;
		}

		/// <summary>
		/// Same thread-and-wait pattern as the button handlers, but without the busy guard, which
		/// is left to the caller.
		/// </summary>
		private bool ExportarDigitaisThread()
		{
			this.tipoFuncao = TipoFuncao.ExportarDigitais;
			this.acabou = false;

			Thread thExportaDigitais = new Thread(new ThreadStart(ExecutaRotinaBiometria));
			thExportaDigitais.IsBackground = true;
			thExportaDigitais.Name = "Backup Biometria";
			thExportaDigitais.Priority = ThreadPriority.Normal;

			thExportaDigitais.Start();
			while (!this.acabou) {
				Thread.Sleep(300);
				Application.DoEvents();
			}

			return res;
		}
	}
}
