/*
 * Runs one long device task on a background thread while a modal dialog reports its progress, then
 * hands the task's result code back to the caller. A caller fills the task list and calls one of
 * the Show methods with the object that does the work. From its own thread, that object calls back
 * into the internal methods to set the progress bar and status text and to repaint the list. Those
 * callbacks reach the UI thread through Invoke or BeginInvoke. The Shown handler keeps them
 * serviced by pumping messages until the worker sets its finished flag. On success a countdown
 * closes the dialog; otherwise the user closes it with the button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Brarerix.Comunicador
{
    internal class FProgressoAtualizacao : Form
    {
        /// <summary>
        /// Only one of these four task objects is expected per dialog. ExecutaRotinasFormulario
        /// runs the first non-null one in the order file update, biometrics, collection, report.
        /// </summary>
        GerenciadorBiometrico gerenciadorBiometrico = null;
        AtualizacaoEquipamento atualizacaoEquipamento = null;
        EspelhoMT espelhoMT = null;
        Coleta coleta = null;
        /// <summary>
        /// Result code of the task, returned by the Show methods. 0 means success, and the
        /// biometric branches set 2 or 134 on failure, as does a task that throws (2).
        /// </summary>
        int retorno;
        /// <summary>
        /// Counter kept for callers by SetCurrentPosition. It is separate from the progress bar's
        /// Value, which only ConfiguraProgresso and SetInfoAtualizacao change.
        /// </summary>
        int posicaoAtualProgress = 0;
        long numRegistrosColetados = 0;
        /// <summary>
        /// Written by the worker thread in its finally block and polled by the Shown handler to end
        /// its wait loop.
        /// </summary>
        bool acabou = false;
        /// <summary>
        /// Set by the worker only when its task succeeds; when true, the countdown timer starts
        /// after the task ends.
        /// </summary>
        bool ativaFechaTela = false;
        bool exportarDigitais = false;
        object objLock;
        object objLockText;

        private List<ItemAtualizacao> listaAtualizacao;
        string mensagem = "";

        /// <summary>
        /// Seconds shown on the close button. The timer closes the form on the tick that shows 0.
        /// </summary>
        int contadorTempoFechar = 5;

        /// <summary>
        /// The bar starts with Maximum 0, so it can show no value above zero until
        /// ConfiguraProgresso sets a real maximum.
        /// </summary>
        public FProgressoAtualizacao(string operacao, string numeroEquipamento)
        {
            InitializeComponent();
            lblOperacao.Text = operacao;
            this.tstNumEquipamento.Text = "Nº Equipamento: " + numeroEquipamento;
            this.tstModelo.Text = "Modelo: Catraca Tupã";
            pgbProgresso.Minimum = 0;
            pgbProgresso.Maximum = 0;
            pgbProgresso.Value = 0;
            listaAtualizacao = new List<ItemAtualizacao>();
            objLock = new object();
            objLockText = new object();
        }

        #region DELEGATES
        delegate void AtualizaListaAtualizacaoDelegate(Control Objeto);
        /// <summary>
        /// Repaints the list. In virtual mode this makes RetrieveVirtualItem read the current
        /// entries again, but the item count stays as set in the Shown handler.
        /// </summary>
        void AtualizaListaAtualizacao(Control Objeto)
        {
            Objeto.Invalidate();
            Objeto.Refresh();
        }

        delegate DialogResult PassStringStringReturnDialogResultDelegate(string texto, MessageBoxButtons messageBoxButtons, MessageBoxIcon messageBoxIcon, MessageBoxDefaultButton Mdefault);
        delegate void SetaPropriedadeProgressoDelegate(Control Objeto, string nomePropriedade, int valor);
        delegate void SetaValorProgressoDelegate(Control Objeto, int valor);

        /// <summary>
        /// Reached through Invoke or BeginInvoke, so it runs on the UI thread; objLockText
        /// serializes the text changes.
        /// </summary>
        void SetaTexto(Control Objeto, string texto)
        {
            lock (objLockText)
            {
                Objeto.Text = "";
                Objeto.Text = texto;
            }
        }
        /// <summary>
        /// Runs on the UI thread. A 'value' above Maximum is dropped without error: with Maximum
        /// 10, valor 12 leaves the bar unchanged. Setting 'maximum' also restarts the bar at 0.
        /// Names are matched case-insensitively, and any other name does nothing.
        /// </summary>
        void SetaProgresso(Control Objeto, string nomePropriedade, int valor)
        {
            lock (objLock)
            {
                if (string.Compare(nomePropriedade, "value", true) == 0)
                {
                    if (((ProgressBar)Objeto).Maximum >= valor)
                    {
                        ((ProgressBar)Objeto).Value = valor;
                    }
                }
                else if (string.Compare(nomePropriedade, "maximum", true) == 0)
                {
                    ((ProgressBar)Objeto).Maximum = valor;
                    ((ProgressBar)Objeto).Value = 0;
                }
                else if (string.Compare(nomePropriedade, "minimum", true) == 0)
                {
                    ((ProgressBar)Objeto).Minimum = valor;
                }
            }
        }
        /// <summary>
        /// Same bound check as the 'value' case above, without a property name.
        /// </summary>
        void SetaProgresso(Control Objeto, int valor)
        {
            lock (objLock)
            {
                if (((ProgressBar)Objeto).Maximum >= valor)
                {
                    ((ProgressBar)Objeto).Value = valor;
                } 
            }
        }
        #endregion

        #region PROPRIEDADE_MODOS_FUNCIONAIS

        /// <summary>
        /// Reads the file version of the assembly file that contains this form, for display in the
        /// status strip.
        /// </summary>
        private string GetVersionString()
        {
            FileVersionInfo FI = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            return FI.FileVersion;
        }

        /// <summary>
        /// Entries shown in the task list. Fill it before the dialog is shown, because the list's
        /// virtual size is read from its Count only once, in the Shown handler.
        /// </summary>
        internal List<ItemAtualizacao> ListaAtualizacao
        {
            get
            {
                return listaAtualizacao;
            }
            set
            {
                listaAtualizacao = value;
            }
        }

        #endregion

        #region INTERFACES_PARA_OUTRAS_CLASSES
        internal void ConfiguraProgresso(int totalItemAtualizar)
        {
            ConfiguraProgresso(totalItemAtualizar, "Aguarde...");
        }

        /// <summary>
        /// Invoke makes the calling thread wait until each step has run on the UI thread. Setting
        /// the maximum resets the value to 0, and the position counter is reset as well, so a new
        /// phase starts empty.
        /// </summary>
        internal void ConfiguraProgresso(int totalItemAtualizar, string mensagemProgresso)
        {
            this.lblProgresso.Invoke(new ComunicadorDefs.SetaTextoDelegate(SetaTexto), new object[] { lblProgresso, mensagemProgresso });
            this.pgbProgresso.Invoke(new SetaPropriedadeProgressoDelegate(SetaProgresso), new object[] { pgbProgresso, "maximum", totalItemAtualizar });
            this.pgbProgresso.Invoke(new SetaPropriedadeProgressoDelegate(SetaProgresso), new object[] { pgbProgresso, "minimum", 0 });
            this.pgbProgresso.Invoke(new SetaPropriedadeProgressoDelegate(SetaProgresso), new object[] { pgbProgresso, "value", 0 });
            this.posicaoAtualProgress = 0;
        }

        /// <summary>
        /// Atualiza lista referente ao progresso da atualização do equipamento
        /// </summary>
        internal void AtualizarLista()
        {
            // BeginInvoke returns at once, so the caller does not wait for the repaint.
            this.lvwListaAtualizacao.BeginInvoke(new AtualizaListaAtualizacaoDelegate(AtualizaListaAtualizacao), new object[] { lvwListaAtualizacao });
        }

        /// <summary>
        /// Starts the one-second countdown handled in tmrClose_Tick.
        /// </summary>
        private void AtivarFecharTela()
        {
            this.tmrClose.Enabled = true;
        }

        /// <summary>
        /// Hides the task list and lets the biometric manager place its own form in the inner
        /// panel, then blocks in ShowDialog. This mode returns no code to its caller.
        /// </summary>
        internal void ShowModoManutencaoBiometria(GerenciadorBiometrico gerenciadorBiometrico)
        {
            this.gerenciadorBiometrico = gerenciadorBiometrico;
            grbTarefas.Visible = false;
            pnlGbInterno.Visible = true;
            pnlGB.Visible = true;
            gerenciadorBiometrico.ExibirFormularioGB(pnlGbInterno, true);
            this.ShowDialog();
        }

        /// <summary>
        /// Same panel setup, but false is passed to the manager and exportarDigitais is set. The
        /// worker then takes the export branch, and its code is returned once the dialog closes.
        /// </summary>
        internal int ShowModoExportacaoDigitais(GerenciadorBiometrico gerenciadorBiometrico)
        {
            this.gerenciadorBiometrico = gerenciadorBiometrico;
            grbTarefas.Visible = false;
            pnlGbInterno.Visible = true;
            pnlGB.Visible = true;

            gerenciadorBiometrico.ExibirFormularioGB(pnlGbInterno, false);
            this.exportarDigitais = true;
            this.ShowDialog();
            return this.retorno;
        }

        internal int ShowModoAtualizacaoArquivos(AtualizacaoEquipamento atualizacaoEquipamento)
        {
            this.atualizacaoEquipamento = atualizacaoEquipamento;
            this.ShowDialog();
            return this.retorno;
        }

        internal int ShowModoGeracaoEspelho(EspelhoMT espelhoMT)
        {
            this.espelhoMT = espelhoMT;
            this.ShowDialog();
            return this.retorno;
        }

        /// <summary>
        /// ShowDialog blocks until the dialog closes, so the count written by the worker is copied
        /// out only after the collection has ended. It stays 0 until the worker writes it.
        /// </summary>
        internal int ShowModoColetaRegistros(Coleta coleta, out long numRegistrosColetados)
        {
            numRegistrosColetados = 0;
            this.coleta = coleta;
            this.ShowDialog();
            numRegistrosColetados = this.numRegistrosColetados;
            return this.retorno;
        }

        /// <summary>
        /// Exibe um form mensagem
        /// </summary>
        /// <param name="message">Texto para exibição</param>
        internal DialogResult ShowMessageBox(string message, MessageBoxButtons messageBoxButtons, MessageBoxIcon messageBoxIcon, MessageBoxDefaultButton Mdefault = MessageBoxDefaultButton.Button1)
        {
            // On the worker thread, the call is sent to the UI thread with Invoke and the caller
            // waits for the user's answer. On the UI thread, the box opens with this form as its
            // owner.
            if (this.InvokeRequired)
            {
                object[] argumentos = { message, messageBoxButtons, messageBoxIcon, Mdefault };
                return (DialogResult)this.Invoke(
                    new PassStringStringReturnDialogResultDelegate(ShowMessageBox), argumentos);
            }
            else
            {
                return MessageBox.Show(this, message, "Comunicador", messageBoxButtons, messageBoxIcon, Mdefault);
            }
        }

        internal void SetInfoAtualizacao(int itemAtual, string mensagemProgresso)
        {
            // BeginInvoke queues both updates without waiting, so frequent calls do not hold up
            // the worker. The value is still bounded by SetaProgresso.
            this.lblProgresso.BeginInvoke(new ComunicadorDefs.SetaTextoDelegate(SetaTexto), new object[] { lblProgresso, mensagemProgresso });
            this.pgbProgresso.BeginInvoke(new SetaPropriedadeProgressoDelegate(SetaProgresso), new object[] { pgbProgresso, "value", itemAtual });
        }

        internal void SetInfoAtualizacao(string mensagemProgresso)
        {
            // Keeps the bar where it is and changes only the text.
            this.lblProgresso.BeginInvoke(new ComunicadorDefs.SetaTextoDelegate(SetaTexto), new object[] { lblProgresso, mensagemProgresso });
        }

        internal void SetInfoAtualizacao(int itemAtual)
        {
            // Keeps the current text and moves only the bar.
            this.pgbProgresso.BeginInvoke(new SetaPropriedadeProgressoDelegate(SetaProgresso), new object[] { pgbProgresso, "value", itemAtual });
        }

        internal int GetCurrentPosition()
        {
            return this.posicaoAtualProgress;
        }

        internal int SetCurrentPosition(int valueIncrement)
        {
            // -1 reads the position without changing it. At position 3, SetCurrentPosition(2)
            // returns 5, and SetCurrentPosition(-1) then returns 5 again.
            if (valueIncrement != -1)
            {
                this.posicaoAtualProgress += valueIncrement;
            }
            return this.posicaoAtualProgress;
        }

        internal string GetInfoAtualizacao()
        {
            return lblProgresso.Text;
        }

        #endregion

        #region EVENTHANDLERS

        /// <summary>
        /// Fecha o formulário
        /// </summary>
        /// <param name="sender">Objeto onde ocorreu o evento</param>
        /// <param name="e">Argumentos do evento</param>
        private void btnFechar_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Controle geral das mensagens de progresso do equipamento
        /// </summary>
        /// <param name="sender">Objeto onde ocorreu o evento</param>
        /// <param name="e">Argumentos do evento</param>
        private void lvwListaAtualizacao_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            // Virtual mode asks for rows on demand, so each row is rebuilt from the entry at
            // e.ItemIndex as "name: message".
            ListViewItem linha = new ListViewItem();
            linha.Text = this.listaAtualizacao[e.ItemIndex].NomeItem + ": ";
            linha.Text += this.listaAtualizacao[e.ItemIndex].Mensagem;

            // These indices point into imgStatus; -1 shows the row without an icon.
            switch (this.listaAtualizacao[e.ItemIndex].StatusAtualizacao)
            {
                case StatusAtualizacao.Ok:
                    linha.ImageIndex = 0;
                    break;
                case StatusAtualizacao.Erro:
                    linha.ImageIndex = 1;
                    break;
                case StatusAtualizacao.Informacao:
                    linha.ImageIndex = 2;
                    break;
                case StatusAtualizacao.Pausa:
                    linha.ImageIndex = 3;
                    break;
                default:
                    linha.ImageIndex = -1;
                    break;
            }
            e.Item = linha;
        }
        #endregion

        #region THREADS
        private void ExecutaRotinasFormulario()
        {
            // Both flags start false for this run, whatever an earlier run left in them.
            this.acabou = false;
            this.ativaFechaTela = false;
            try
            {
                if (this.atualizacaoEquipamento != null)
                {
                    /** ATUALIZAÇÃO DE ARQUIVOS */

                    AtualizarLista();
                    retorno = this.atualizacaoEquipamento.AtualizarEquipamento();
                    if (retorno == 0)
                    {
                        ativaFechaTela = true;
                    }
                }
                else if (this.gerenciadorBiometrico != null)
                {
                    // Import success sets retorno to 0 but not ativaFechaTela, so the dialog stays
                    // open until the user closes it.
                    if (!this.exportarDigitais)
                    {
                        /** IMPORTAR DIGITAIS PARA O EQUIPAMENTO */

                        if (this.gerenciadorBiometrico.CarregarDadosBiometria(true))
                        {
                            retorno = 0;
                        }
                        else
                        {
                            mensagem = "Erro ao carregar dados da biometria.";
                            retorno = 2;
                        }
                    }
                    else
                    {
                        /** EXPORTAR DIGITAIS OU INVALIDAR BIOMETRIAS (BLOQUEAR OU DESBLOQUEAR) DO EQUIPAMENTO */

                        if (this.gerenciadorBiometrico.ExportarDigitaisCatraca(true))
                        {
                            retorno = 0;
                            ativaFechaTela = true;
                        }
                        else
                        {
                            mensagem = "Erro ao carregar dados da biometria.";
                            retorno = (int)ModuloBiometrico.Retorno.Falha;
                        }
                    }
                }
                else if (this.coleta != null)
                {
                    /** COLETA DE DADOS */

                    retorno = this.coleta.ColetarDados(out this.numRegistrosColetados);
                    if (retorno == 0)
                    {
                        ativaFechaTela = true;
                    }
                }
                else if (espelhoMT != null)
                {
                    /** GERAÇÃO DE ESPELHO */

                    retorno = this.espelhoMT.GerarEspelhoMT();
                    if (retorno == 0)
                    {
                        ativaFechaTela = true;
                    }
                }
            }
            catch (Exception e)
            {
                // A task that throws ends as a failure, with its message, instead of taking the
                // process down from this thread.
                mensagem = e.Message;
                retorno = 2;
            }
            finally
            {
                // Set in finally so the Shown handler's wait loop ends even when the task throws.
                acabou = true;
            }

        }
        #endregion

        private void FProgressoAtualizacao_Shown(object sender, EventArgs e)
        {
            // Read once here, so entries added to the list later are not shown.
            this.lvwListaAtualizacao.VirtualListSize = this.listaAtualizacao.Count;
            // Close stays disabled until the task has finished.
            this.btnFechar.Enabled = false;

            try
            {
                this.acabou = false;

                tstVersaoDLL.Text = "Versão " + GetVersionString();
                Thread thrThreadComponents = new Thread(new ThreadStart(ExecutaRotinasFormulario))
                {
                    IsBackground = true,
                    Name = "Rotinas formulário",
                    Priority = ThreadPriority.Normal
                };
                thrThreadComponents.Start();

                // Polls every 300 ms while pumping messages. This keeps the dialog painted and
                // lets the worker's Invoke and BeginInvoke calls run. A blocking wait here would
                // leave the worker's Invoke calls waiting on a UI thread that never serves them.
                while (!acabou)
                {
                    Thread.Sleep(300);
                    Application.DoEvents();
                }

                // An error message set by the worker replaces the last progress text.
                if (!string.IsNullOrEmpty(mensagem))
                {
                    this.lblProgresso.Text = mensagem;
                }

                // The countdown starts only for a task that reported success; otherwise the
                // enabled button is the way out.
                if (ativaFechaTela)
                {
                    AtivarFecharTela();
                }
            }
            finally
            {
                this.btnFechar.Enabled = true;
                if (btnFechar.CanFocus)
                    btnFechar.Focus();
            }
        }

        /// <summary>
        /// Trace: the ticks show 5, 4, 3, 2, 1 and 0, and the form closes on the sixth tick, about
        /// six seconds after the timer starts.
        /// </summary>
        private void tmrClose_Tick(object sender, EventArgs e)
        {
            //Countdown timer
            this.btnFechar.Text = string.Format("&Fechar ({0})", contadorTempoFechar);
            if (contadorTempoFechar == 0)
                this.Close();

            Application.DoEvents();
            contadorTempoFechar--;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Container that owns the image lists and the close timer, so they are released with the
        /// form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel pnlStatus;
        private System.Windows.Forms.Button btnFechar;
        private System.Windows.Forms.ProgressBar pgbProgresso;
        private System.Windows.Forms.Panel pnlEquipamento;
        private System.Windows.Forms.Label lblProgresso;
        private System.Windows.Forms.ImageList imgStatus;
        private System.Windows.Forms.Timer tmrClose;
        private System.Windows.Forms.PictureBox pcbEquipamento;
        private System.Windows.Forms.ImageList imgEquipamento;
        private System.Windows.Forms.Panel pnlGB;
        private System.Windows.Forms.GroupBox grbTarefas;
        private System.Windows.Forms.ListView lvwListaAtualizacao;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.Label lblOperacao;
        private System.Windows.Forms.Panel pnlGbInterno;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel tstNumEquipamento;
        private System.Windows.Forms.ToolStripStatusLabel tstModelo;
        private System.Windows.Forms.ToolStripStatusLabel tstVersaoDLL;
        private System.Windows.Forms.HelpProvider HelpProviderHG;

        /// <summary>
        /// Disposes the designer container, and with it the image lists and timer, before the base
        /// form releases its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. The list view runs in virtual mode, fed by
        /// lvwListaAtualizacao_RetrieveVirtualItem, and the close timer ticks every 1000 ms.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FProgressoAtualizacao));
            this.imgStatus = new System.Windows.Forms.ImageList(this.components);
            this.pnlStatus = new System.Windows.Forms.Panel();
            this.pnlGB = new System.Windows.Forms.Panel();
            this.pnlGbInterno = new System.Windows.Forms.Panel();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tstNumEquipamento = new System.Windows.Forms.ToolStripStatusLabel();
            this.tstModelo = new System.Windows.Forms.ToolStripStatusLabel();
            this.tstVersaoDLL = new System.Windows.Forms.ToolStripStatusLabel();
            this.btnFechar = new System.Windows.Forms.Button();
            this.pgbProgresso = new System.Windows.Forms.ProgressBar();
            this.grbTarefas = new System.Windows.Forms.GroupBox();
            this.lvwListaAtualizacao = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.lblOperacao = new System.Windows.Forms.Label();
            this.pnlEquipamento = new System.Windows.Forms.Panel();
            this.pcbEquipamento = new System.Windows.Forms.PictureBox();
            this.lblProgresso = new System.Windows.Forms.Label();
            this.tmrClose = new System.Windows.Forms.Timer(this.components);
            this.imgEquipamento = new System.Windows.Forms.ImageList(this.components);
            this.HelpProviderHG = new System.Windows.Forms.HelpProvider();
            this.pnlStatus.SuspendLayout();
            this.pnlGB.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.grbTarefas.SuspendLayout();
            this.pnlEquipamento.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pcbEquipamento)).BeginInit();
            this.SuspendLayout();
            // 
            // imgStatus
            // 
            for (int i = 0; i < 4; i++) this.imgStatus.Images.Add((System.Drawing.Image)(resources.GetObject("imgStatus.Image" + i)));
            this.imgStatus.TransparentColor = System.Drawing.Color.Magenta;
            this.imgStatus.Images.SetKeyName(0, "Ok.bmp");
            this.imgStatus.Images.SetKeyName(1, "Error.bmp");
            this.imgStatus.Images.SetKeyName(2, "Atencao.bmp");
            // 
            // pnlStatus
            // 
            this.pnlStatus.Controls.Add(this.pnlGB);
            this.pnlStatus.Controls.Add(this.statusStrip1);
            this.pnlStatus.Controls.Add(this.btnFechar);
            this.pnlStatus.Controls.Add(this.pgbProgresso);
            this.pnlStatus.Controls.Add(this.grbTarefas);
            this.pnlStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlStatus.Location = new System.Drawing.Point(0, 144);
            this.pnlStatus.Name = "pnlStatus";
            this.pnlStatus.Size = new System.Drawing.Size(437, 317);
            this.pnlStatus.TabIndex = 1;
            // 
            // pnlGB
            // 
            this.pnlGB.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlGB.Controls.Add(this.pnlGbInterno);
            this.pnlGB.Location = new System.Drawing.Point(7, 32);
            this.pnlGB.Name = "pnlGB";
            this.pnlGB.Size = new System.Drawing.Size(425, 229);
            this.pnlGB.TabIndex = 4;
            this.pnlGB.Visible = false;
            // 
            // pnlGbInterno
            // 
            this.pnlGbInterno.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlGbInterno.Location = new System.Drawing.Point(0, 0);
            this.pnlGbInterno.Name = "pnlGbInterno";
            this.pnlGbInterno.Size = new System.Drawing.Size(425, 229);
            this.pnlGbInterno.TabIndex = 0;
            this.pnlGbInterno.Visible = false;
            // 
            // statusStrip1
            // 
            this.statusStrip1.AutoSize = false;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tstNumEquipamento,
            this.tstModelo,
            this.tstVersaoDLL});
            this.statusStrip1.Location = new System.Drawing.Point(0, 295);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(437, 22);
            this.statusStrip1.TabIndex = 3;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // tstNumEquipamento
            // 
            this.tstNumEquipamento.AutoSize = false;
            this.tstNumEquipamento.Name = "tstNumEquipamento";
            this.tstNumEquipamento.Size = new System.Drawing.Size(135, 17);
            this.tstNumEquipamento.Text = "Nº Equipamento: 0001";
            this.tstNumEquipamento.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tstModelo
            // 
            this.tstModelo.AutoSize = false;
            this.tstModelo.Name = "tstModelo";
            this.tstModelo.Size = new System.Drawing.Size(135, 17);
            this.tstModelo.Text = "Modelo: Catraca Tupã";
            // 
            // tstVersaoDLL
            // 
            this.tstVersaoDLL.AutoSize = false;
            this.tstVersaoDLL.Name = "tstVersaoDLL";
            this.tstVersaoDLL.Size = new System.Drawing.Size(140, 17);
            this.tstVersaoDLL.Text = "Versão da DLL 1.0.00";
            this.tstVersaoDLL.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnFechar
            // 
            this.HelpProviderHG.SetHelpKeyword(this.btnFechar, "FProgresso.htm#btnFechar");
            this.HelpProviderHG.SetHelpNavigator(this.btnFechar, System.Windows.Forms.HelpNavigator.Topic);
            this.btnFechar.Location = new System.Drawing.Point(184, 270);
            this.btnFechar.Name = "btnFechar";
            this.HelpProviderHG.SetShowHelp(this.btnFechar, true);
            this.btnFechar.Size = new System.Drawing.Size(75, 23);
            this.btnFechar.TabIndex = 2;
            this.btnFechar.Text = "&Fechar";
            this.btnFechar.UseVisualStyleBackColor = true;
            this.btnFechar.Click += new System.EventHandler(this.btnFechar_Click);
            // 
            // pgbProgresso
            // 
            this.pgbProgresso.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pgbProgresso.Location = new System.Drawing.Point(2, 2);
            this.pgbProgresso.MarqueeAnimationSpeed = 20;
            this.pgbProgresso.Name = "pgbProgresso";
            this.pgbProgresso.Size = new System.Drawing.Size(431, 20);
            this.pgbProgresso.Step = 5;
            this.pgbProgresso.TabIndex = 1;
            // 
            // grbTarefas
            // 
            this.grbTarefas.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grbTarefas.AutoSize = true;
            this.grbTarefas.Controls.Add(this.lvwListaAtualizacao);
            this.grbTarefas.Controls.Add(this.lblOperacao);
            this.grbTarefas.Location = new System.Drawing.Point(7, 31);
            this.grbTarefas.Name = "grbTarefas";
            this.grbTarefas.Size = new System.Drawing.Size(421, 231);
            this.grbTarefas.TabIndex = 0;
            this.grbTarefas.TabStop = false;
            this.grbTarefas.Text = " Tarefas ";
            // 
            // lvwListaAtualizacao
            // 
            this.lvwListaAtualizacao.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvwListaAtualizacao.BackColor = System.Drawing.SystemColors.Control;
            this.lvwListaAtualizacao.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lvwListaAtualizacao.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.lvwListaAtualizacao.ForeColor = System.Drawing.Color.Black;
            this.lvwListaAtualizacao.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.HelpProviderHG.SetHelpKeyword(this.lvwListaAtualizacao, "FProgresso.htm#lblOperacao");
            this.HelpProviderHG.SetHelpNavigator(this.lvwListaAtualizacao, System.Windows.Forms.HelpNavigator.Topic);
            this.lvwListaAtualizacao.Location = new System.Drawing.Point(18, 41);
            this.lvwListaAtualizacao.MultiSelect = false;
            this.lvwListaAtualizacao.Name = "lvwListaAtualizacao";
            this.lvwListaAtualizacao.Scrollable = false;
            this.HelpProviderHG.SetShowHelp(this.lvwListaAtualizacao, true);
            this.lvwListaAtualizacao.Size = new System.Drawing.Size(392, 183);
            this.lvwListaAtualizacao.SmallImageList = this.imgStatus;
            this.lvwListaAtualizacao.TabIndex = 1;
            this.lvwListaAtualizacao.UseCompatibleStateImageBehavior = false;
            this.lvwListaAtualizacao.View = System.Windows.Forms.View.List;
            this.lvwListaAtualizacao.VirtualMode = true;
            this.lvwListaAtualizacao.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.lvwListaAtualizacao_RetrieveVirtualItem);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Width = 500;
            // 
            // lblOperacao
            // 
            this.lblOperacao.AutoSize = true;
            this.lblOperacao.BackColor = System.Drawing.Color.Transparent;
            this.lblOperacao.Location = new System.Drawing.Point(8, 25);
            this.lblOperacao.Name = "lblOperacao";
            this.lblOperacao.Size = new System.Drawing.Size(62, 13);
            this.lblOperacao.TabIndex = 0;
            this.lblOperacao.Text = "Atualização";
            // 
            // pnlEquipamento
            // 
            this.pnlEquipamento.BackColor = System.Drawing.Color.White;
            this.pnlEquipamento.Controls.Add(this.pcbEquipamento);
            this.pnlEquipamento.Controls.Add(this.lblProgresso);
            this.pnlEquipamento.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlEquipamento.Location = new System.Drawing.Point(0, 0);
            this.pnlEquipamento.Name = "pnlEquipamento";
            this.pnlEquipamento.Size = new System.Drawing.Size(437, 144);
            this.pnlEquipamento.TabIndex = 2;
            // 
            // pcbEquipamento
            // 
            this.pcbEquipamento.Image = ((System.Drawing.Image)(resources.GetObject("pcbEquipamento.Image")));
            this.pcbEquipamento.Location = new System.Drawing.Point(2, 2);
            this.pcbEquipamento.Name = "pcbEquipamento";
            this.pcbEquipamento.Size = new System.Drawing.Size(430, 126);
            this.pcbEquipamento.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pcbEquipamento.TabIndex = 1;
            this.pcbEquipamento.TabStop = false;
            // 
            // lblProgresso
            // 
            this.lblProgresso.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblProgresso.BackColor = System.Drawing.Color.Transparent;
            this.lblProgresso.Location = new System.Drawing.Point(8, 129);
            this.lblProgresso.Name = "lblProgresso";
            this.lblProgresso.Size = new System.Drawing.Size(416, 13);
            this.lblProgresso.TabIndex = 0;
            this.lblProgresso.Text = "Aguarde ...";
            // 
            // tmrClose
            // 
            this.tmrClose.Interval = 1000;
            this.tmrClose.Tick += new System.EventHandler(this.tmrClose_Tick);
            // 
            // imgEquipamento
            // 
            this.imgEquipamento.Images.Add((System.Drawing.Image)(resources.GetObject("imgEquipamento.Image0")));
            this.imgEquipamento.TransparentColor = System.Drawing.Color.Transparent;
            this.imgEquipamento.Images.SetKeyName(0, "Logomarca Comunicador 3.bmp");
            // 
            // HelpProviderHG
            // 
            this.HelpProviderHG.HelpNamespace = "Comunicador.chm";
            // 
            // FProgressoAtualizacao
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(437, 461);
            this.Controls.Add(this.pnlEquipamento);
            this.Controls.Add(this.pnlStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpProviderHG.SetHelpKeyword(this, "FProgresso.htm");
            this.HelpProviderHG.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FProgressoAtualizacao";
            this.HelpProviderHG.SetShowHelp(this, true);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Comunicador de Acesso";
            this.Shown += new System.EventHandler(this.FProgressoAtualizacao_Shown);
            this.pnlStatus.ResumeLayout(false);
            this.pnlStatus.PerformLayout();
            this.pnlGB.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.grbTarefas.ResumeLayout(false);
            this.grbTarefas.PerformLayout();
            this.pnlEquipamento.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pcbEquipamento)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
