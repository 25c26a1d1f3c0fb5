namespace Brarerix.Comunicador
{
    partial class FGerenciadorBiometrico
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FGerenciadorBiometrico));
            this.tbcGB = new System.Windows.Forms.TabControl();
            this.tbpBackRestore = new System.Windows.Forms.TabPage();
            this.btnRestaurar = new System.Windows.Forms.Button();
            this.btnCriarBKP = new System.Windows.Forms.Button();
            this.lblInfoRestore = new System.Windows.Forms.Label();
            this.lblInfoBKP = new System.Windows.Forms.Label();
            this.pcbRestore = new System.Windows.Forms.PictureBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.pcbBKP = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblRestore = new System.Windows.Forms.Label();
            this.lblBKP = new System.Windows.Forms.Label();
            this.tbpInfo = new System.Windows.Forms.TabPage();
            this.lblSerial = new System.Windows.Forms.Label();
            this.lblAtualizacao = new System.Windows.Forms.Label();
            this.lblFirmware = new System.Windows.Forms.Label();
            this.lblDgCadastradas = new System.Windows.Forms.Label();
            this.lblDgDisponiveis = new System.Windows.Forms.Label();
            this.lblUsr = new System.Windows.Forms.Label();
            this.edtDgCadastradas = new System.Windows.Forms.TextBox();
            this.edtDgDisponiveis = new System.Windows.Forms.TextBox();
            this.edtUsuarios = new System.Windows.Forms.TextBox();
            this.lvwDigitais = new System.Windows.Forms.ListView();
            this.clhId = new System.Windows.Forms.ColumnHeader();
            this.clhDigitais = new System.Windows.Forms.ColumnHeader();
            this.panel3 = new System.Windows.Forms.Panel();
            this.lblInfoCadastro = new System.Windows.Forms.Label();
            this.tbpAvancado = new System.Windows.Forms.TabPage();
            this.PainelRestaurarConfigs = new System.Windows.Forms.Panel();
            this.btnRestPadrao = new System.Windows.Forms.Button();
            this.lblRestPadrao = new System.Windows.Forms.Label();
            this.pcbRestPadrao = new System.Windows.Forms.PictureBox();
            this.panel5 = new System.Windows.Forms.Panel();
            this.lblCofPadrao = new System.Windows.Forms.Label();
            this.btnApagarDigitais = new System.Windows.Forms.Button();
            this.lblApagaDigitais = new System.Windows.Forms.Label();
            this.pcbApagaDigitais = new System.Windows.Forms.PictureBox();
            this.panel4 = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.tbpUtilitarios = new System.Windows.Forms.TabPage();
            this.cmbResolucaoConversao = new System.Windows.Forms.ComboBox();
            this.cmbResolucaoLeitor = new System.Windows.Forms.ComboBox();
            this.btnConverteBKP = new System.Windows.Forms.Button();
            this.btnGravaResolucao = new System.Windows.Forms.Button();
            this.lblConversao = new System.Windows.Forms.Label();
            this.lblResolucao = new System.Windows.Forms.Label();
            this.pcbConversao = new System.Windows.Forms.PictureBox();
            this.panel6 = new System.Windows.Forms.Panel();
            this.pcbResolucao = new System.Windows.Forms.PictureBox();
            this.panel7 = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.tbpPersonalizado = new System.Windows.Forms.TabPage();
            this.btnGravarFirmware = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.pcbAtualizaFirmware = new System.Windows.Forms.PictureBox();
            this.panel8 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.ofdArquivo = new System.Windows.Forms.OpenFileDialog();
            this.imgListBKPRestore = new System.Windows.Forms.ImageList(this.components);
            this.img16x16 = new System.Windows.Forms.ImageList(this.components);
            this.sfdArquivoDigitais = new System.Windows.Forms.SaveFileDialog();
            this.HelpProviderHG = new System.Windows.Forms.HelpProvider();
            this.tbcGB.SuspendLayout();
            this.tbpBackRestore.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pcbRestore)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pcbBKP)).BeginInit();
            this.tbpInfo.SuspendLayout();
            this.tbpAvancado.SuspendLayout();
            this.PainelRestaurarConfigs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pcbRestPadrao)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pcbApagaDigitais)).BeginInit();
            this.tbpUtilitarios.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pcbConversao)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pcbResolucao)).BeginInit();
            this.tbpPersonalizado.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pcbAtualizaFirmware)).BeginInit();
            this.SuspendLayout();
            // 
            // tbcGB
            // 
            this.tbcGB.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbcGB.Controls.Add(this.tbpBackRestore);
            this.tbcGB.Controls.Add(this.tbpInfo);
            this.tbcGB.Controls.Add(this.tbpAvancado);
            this.tbcGB.Controls.Add(this.tbpUtilitarios);
            this.tbcGB.Controls.Add(this.tbpPersonalizado);
            this.HelpProviderHG.SetHelpKeyword(this.tbcGB, "FGerenciadorBiometrico.htm#tbcGB");
            this.HelpProviderHG.SetHelpNavigator(this.tbcGB, System.Windows.Forms.HelpNavigator.Topic);
            this.tbcGB.Location = new System.Drawing.Point(0, 1);
            this.tbcGB.Name = "tbcGB";
            this.tbcGB.SelectedIndex = 0;
            this.HelpProviderHG.SetShowHelp(this.tbcGB, true);
            this.tbcGB.Size = new System.Drawing.Size(413, 247);
            this.tbcGB.TabIndex = 0;
            this.tbcGB.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tbcGB_Selecting);
            // 
            // tbpBackRestore
            // 
            this.tbpBackRestore.Controls.Add(this.btnRestaurar);
            this.tbpBackRestore.Controls.Add(this.btnCriarBKP);
            this.tbpBackRestore.Controls.Add(this.lblInfoRestore);
            this.tbpBackRestore.Controls.Add(this.lblInfoBKP);
            this.tbpBackRestore.Controls.Add(this.pcbRestore);
            this.tbpBackRestore.Controls.Add(this.panel2);
            this.tbpBackRestore.Controls.Add(this.pcbBKP);
            this.tbpBackRestore.Controls.Add(this.panel1);
            this.tbpBackRestore.Controls.Add(this.lblRestore);
            this.tbpBackRestore.Controls.Add(this.lblBKP);
            this.HelpProviderHG.SetHelpKeyword(this.tbpBackRestore, "FGerenciadorBiometrico.htm#tbpBackRestore_0");
            this.HelpProviderHG.SetHelpNavigator(this.tbpBackRestore, System.Windows.Forms.HelpNavigator.Topic);
            this.tbpBackRestore.Location = new System.Drawing.Point(4, 22);
            this.tbpBackRestore.Name = "tbpBackRestore";
            this.tbpBackRestore.Padding = new System.Windows.Forms.Padding(3);
            this.HelpProviderHG.SetShowHelp(this.tbpBackRestore, true);
            this.tbpBackRestore.Size = new System.Drawing.Size(405, 221);
            this.tbpBackRestore.TabIndex = 0;
            this.tbpBackRestore.Text = "Backup / Restaurar";
            this.tbpBackRestore.UseVisualStyleBackColor = true;
            // 
            // btnRestaurar
            // 
            this.HelpProviderHG.SetHelpKeyword(this.btnRestaurar, "FGerenciadorBiometrico.htm#btnRestaurar");
            this.HelpProviderHG.SetHelpNavigator(this.btnRestaurar, System.Windows.Forms.HelpNavigator.Topic);
            this.btnRestaurar.Location = new System.Drawing.Point(296, 152);
            this.btnRestaurar.Name = "btnRestaurar";
            this.HelpProviderHG.SetShowHelp(this.btnRestaurar, true);
            this.btnRestaurar.Size = new System.Drawing.Size(102, 23);
            this.btnRestaurar.TabIndex = 9;
            this.btnRestaurar.Text = "Restaurar Digitais";
            this.btnRestaurar.UseVisualStyleBackColor = true;
            this.btnRestaurar.Click += new System.EventHandler(this.btnRestaurar_Click);
            // 
            // btnCriarBKP
            // 
            this.HelpProviderHG.SetHelpKeyword(this.btnCriarBKP, "FGerenciadorBiometrico.htm#btnCriarBKP");
            this.HelpProviderHG.SetHelpNavigator(this.btnCriarBKP, System.Windows.Forms.HelpNavigator.Topic);
            this.btnCriarBKP.Location = new System.Drawing.Point(296, 49);
            this.btnCriarBKP.Name = "btnCriarBKP";
            this.HelpProviderHG.SetShowHelp(this.btnCriarBKP, true);
            this.btnCriarBKP.Size = new System.Drawing.Size(102, 23);
            this.btnCriarBKP.TabIndex = 8;
            this.btnCriarBKP.Text = "Criar Backup";
            this.btnCriarBKP.UseVisualStyleBackColor = true;
            this.btnCriarBKP.Click += new System.EventHandler(this.btnCriarBKP_Click);
            // 
            // lblInfoRestore
            // 
            this.lblInfoRestore.AutoSize = true;
            this.lblInfoRestore.Location = new System.Drawing.Point(76, 141);
            this.lblInfoRestore.Name = "lblInfoRestore";
            this.lblInfoRestore.Size = new System.Drawing.Size(165, 39);
            this.lblInfoRestore.TabIndex = 7;
            this.lblInfoRestore.Text = "Faz a restauração das digitais no \r\nEquipamento a partir de um \r\narquivo de backu" +
                "p";
            // 
            // lblInfoBKP
            // 
            this.lblInfoBKP.AutoSize = true;
            this.lblInfoBKP.Location = new System.Drawing.Point(75, 47);
            this.lblInfoBKP.Name = "lblInfoBKP";
            this.lblInfoBKP.Size = new System.Drawing.Size(155, 26);
            this.lblInfoBKP.TabIndex = 6;
            this.lblInfoBKP.Text = "Salva em um arquivo as digitais\r\ncadastradas no Equipamento";
            // 
            // pcbRestore
            // 
            this.pcbRestore.Location = new System.Drawing.Point(20, 135);
            this.pcbRestore.Name = "pcbRestore";
            this.pcbRestore.Size = new System.Drawing.Size(48, 48);
            this.pcbRestore.TabIndex = 5;
            this.pcbRestore.TabStop = false;
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel2.Location = new System.Drawing.Point(152, 113);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(248, 1);
            this.panel2.TabIndex = 4;
            // 
            // pcbBKP
            // 
            this.pcbBKP.BackColor = System.Drawing.Color.Transparent;
            this.pcbBKP.Location = new System.Drawing.Point(20, 37);
            this.pcbBKP.Name = "pcbBKP";
            this.pcbBKP.Size = new System.Drawing.Size(48, 48);
            this.pcbBKP.TabIndex = 3;
            this.pcbBKP.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel1.Location = new System.Drawing.Point(179, 21);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(221, 1);
            this.panel1.TabIndex = 2;
            // 
            // lblRestore
            // 
            this.lblRestore.AutoSize = true;
            this.lblRestore.Location = new System.Drawing.Point(8, 105);
            this.lblRestore.Name = "lblRestore";
            this.lblRestore.Size = new System.Drawing.Size(144, 13);
            this.lblRestore.TabIndex = 1;
            this.lblRestore.Text = "Restaurar arquivo de digitais ";
            // 
            // lblBKP
            // 
            this.lblBKP.AutoSize = true;
            this.lblBKP.Location = new System.Drawing.Point(8, 13);
            this.lblBKP.Name = "lblBKP";
            this.lblBKP.Size = new System.Drawing.Size(173, 13);
            this.lblBKP.TabIndex = 0;
            this.lblBKP.Text = "Criar arquivo de backup de digitais ";
            // 
            // tbpInfo
            // 
            this.tbpInfo.Controls.Add(this.lblSerial);
            this.tbpInfo.Controls.Add(this.lblAtualizacao);
            this.tbpInfo.Controls.Add(this.lblFirmware);
            this.tbpInfo.Controls.Add(this.lblDgCadastradas);
            this.tbpInfo.Controls.Add(this.lblDgDisponiveis);
            this.tbpInfo.Controls.Add(this.lblUsr);
            this.tbpInfo.Controls.Add(this.edtDgCadastradas);
            this.tbpInfo.Controls.Add(this.edtDgDisponiveis);
            this.tbpInfo.Controls.Add(this.edtUsuarios);
            this.tbpInfo.Controls.Add(this.lvwDigitais);
            this.tbpInfo.Controls.Add(this.panel3);
            this.tbpInfo.Controls.Add(this.lblInfoCadastro);
            this.HelpProviderHG.SetHelpKeyword(this.tbpInfo, "FGerenciadorBiometrico.htm#tbpInfo_1");
            this.HelpProviderHG.SetHelpNavigator(this.tbpInfo, System.Windows.Forms.HelpNavigator.Topic);
            this.tbpInfo.Location = new System.Drawing.Point(4, 22);
            this.tbpInfo.Name = "tbpInfo";
            this.tbpInfo.Padding = new System.Windows.Forms.Padding(3);
            this.HelpProviderHG.SetShowHelp(this.tbpInfo, true);
            this.tbpInfo.Size = new System.Drawing.Size(405, 221);
            this.tbpInfo.TabIndex = 1;
            this.tbpInfo.Text = "Informações";
            this.tbpInfo.UseVisualStyleBackColor = true;
            // 
            // lblSerial
            // 
            this.lblSerial.AutoSize = true;
            this.lblSerial.Location = new System.Drawing.Point(16, 184);
            this.lblSerial.Name = "lblSerial";
            this.lblSerial.Size = new System.Drawing.Size(36, 13);
            this.lblSerial.TabIndex = 14;
            this.lblSerial.Text = "Serial:";
            // 
            // lblAtualizacao
            // 
            this.lblAtualizacao.AutoSize = true;
            this.lblAtualizacao.Location = new System.Drawing.Point(16, 160);
            this.lblAtualizacao.Name = "lblAtualizacao";
            this.lblAtualizacao.Size = new System.Drawing.Size(65, 13);
            this.lblAtualizacao.TabIndex = 13;
            this.lblAtualizacao.Text = "Atualização:";
            // 
            // lblFirmware
            // 
            this.lblFirmware.AutoSize = true;
            this.lblFirmware.Location = new System.Drawing.Point(16, 136);
            this.lblFirmware.Name = "lblFirmware";
            this.lblFirmware.Size = new System.Drawing.Size(55, 13);
            this.lblFirmware.TabIndex = 12;
            this.lblFirmware.Text = "Firmware: ";
            // 
            // lblDgCadastradas
            // 
            this.lblDgCadastradas.AutoSize = true;
            this.lblDgCadastradas.Location = new System.Drawing.Point(88, 75);
            this.lblDgCadastradas.Name = "lblDgCadastradas";
            this.lblDgCadastradas.Size = new System.Drawing.Size(103, 13);
            this.lblDgCadastradas.TabIndex = 11;
            this.lblDgCadastradas.Text = "Digitais Cadastradas";
            // 
            // lblDgDisponiveis
            // 
            this.lblDgDisponiveis.AutoSize = true;
            this.lblDgDisponiveis.Location = new System.Drawing.Point(88, 109);
            this.lblDgDisponiveis.Name = "lblDgDisponiveis";
            this.lblDgDisponiveis.Size = new System.Drawing.Size(98, 13);
            this.lblDgDisponiveis.TabIndex = 10;
            this.lblDgDisponiveis.Text = "Digitais disponíveis";
            // 
            // lblUsr
            // 
            this.lblUsr.AutoSize = true;
            this.lblUsr.Location = new System.Drawing.Point(88, 42);
            this.lblUsr.Name = "lblUsr";
            this.lblUsr.Size = new System.Drawing.Size(48, 13);
            this.lblUsr.TabIndex = 9;
            this.lblUsr.Text = "Usuários";
            // 
            // edtDgCadastradas
            // 
            this.edtDgCadastradas.Enabled = false;
            this.HelpProviderHG.SetHelpKeyword(this.edtDgCadastradas, "FGerenciadorBiometrico.htm#edtDgCadastradas");
            this.HelpProviderHG.SetHelpNavigator(this.edtDgCadastradas, System.Windows.Forms.HelpNavigator.Topic);
            this.edtDgCadastradas.Location = new System.Drawing.Point(16, 72);
            this.edtDgCadastradas.Name = "edtDgCadastradas";
            this.HelpProviderHG.SetShowHelp(this.edtDgCadastradas, true);
            this.edtDgCadastradas.Size = new System.Drawing.Size(64, 20);
            this.edtDgCadastradas.TabIndex = 8;
            // 
            // edtDgDisponiveis
            // 
            this.edtDgDisponiveis.Enabled = false;
            this.HelpProviderHG.SetHelpKeyword(this.edtDgDisponiveis, "FGerenciadorBiometrico.htm#edtDgDisponiveis");
            this.HelpProviderHG.SetHelpNavigator(this.edtDgDisponiveis, System.Windows.Forms.HelpNavigator.Topic);
            this.edtDgDisponiveis.Location = new System.Drawing.Point(16, 104);
            this.edtDgDisponiveis.Name = "edtDgDisponiveis";
            this.HelpProviderHG.SetShowHelp(this.edtDgDisponiveis, true);
            this.edtDgDisponiveis.Size = new System.Drawing.Size(64, 20);
            this.edtDgDisponiveis.TabIndex = 7;
            // 
            // edtUsuarios
            // 
            this.edtUsuarios.Enabled = false;
            this.HelpProviderHG.SetHelpKeyword(this.edtUsuarios, "FGerenciadorBiometrico.htm#edtUsuarios");
            this.HelpProviderHG.SetHelpNavigator(this.edtUsuarios, System.Windows.Forms.HelpNavigator.Topic);
            this.edtUsuarios.Location = new System.Drawing.Point(16, 40);
            this.edtUsuarios.Name = "edtUsuarios";
            this.HelpProviderHG.SetShowHelp(this.edtUsuarios, true);
            this.edtUsuarios.Size = new System.Drawing.Size(64, 20);
            this.edtUsuarios.TabIndex = 6;
            // 
            // lvwDigitais
            // 
            this.lvwDigitais.Alignment = System.Windows.Forms.ListViewAlignment.Default;
            this.lvwDigitais.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lvwDigitais.AutoArrange = false;
            this.lvwDigitais.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lvwDigitais.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.clhId,
            this.clhDigitais});
            this.lvwDigitais.FullRowSelect = true;
            this.lvwDigitais.GridLines = true;
            this.lvwDigitais.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.HelpProviderHG.SetHelpKeyword(this.lvwDigitais, "FGerenciadorBiometrico.htm#lvwDigitais");
            this.HelpProviderHG.SetHelpNavigator(this.lvwDigitais, System.Windows.Forms.HelpNavigator.Topic);
            this.lvwDigitais.LabelWrap = false;
            this.lvwDigitais.Location = new System.Drawing.Point(229, 30);
            this.lvwDigitais.MultiSelect = false;
            this.lvwDigitais.Name = "lvwDigitais";
            this.lvwDigitais.ShowGroups = false;
            this.HelpProviderHG.SetShowHelp(this.lvwDigitais, true);
            this.lvwDigitais.Size = new System.Drawing.Size(163, 177);
            this.lvwDigitais.TabIndex = 5;
            this.lvwDigitais.UseCompatibleStateImageBehavior = false;
            this.lvwDigitais.View = System.Windows.Forms.View.Details;
            this.lvwDigitais.VirtualListSize = 2;
            this.lvwDigitais.VirtualMode = true;
            this.lvwDigitais.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.lvwDigitais_ColumnWidthChanged);
            this.lvwDigitais.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.lvwDigitais_ColumnWidthChanging);
            this.lvwDigitais.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.ltvDigitais_RetrieveVirtualItem);
            // 
            // clhId
            // 
            this.clhId.Text = "Crachá";
            this.clhId.Width = 110;
            // 
            // clhDigitais
            // 
            this.clhDigitais.Text = "Digitais";
            this.clhDigitais.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.clhDigitais.Width = 50;
            // 
            // panel3
            // 
            this.panel3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel3.Location = new System.Drawing.Point(58, 21);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(140, 1);
            this.panel3.TabIndex = 4;
            // 
            // lblInfoCadastro
            // 
            this.lblInfoCadastro.AutoSize = true;
            this.lblInfoCadastro.Location = new System.Drawing.Point(8, 13);
            this.lblInfoCadastro.Name = "lblInfoCadastro";
            this.lblInfoCadastro.Size = new System.Drawing.Size(49, 13);
            this.lblInfoCadastro.TabIndex = 3;
            this.lblInfoCadastro.Text = "Cadastro";
            // 
            // tbpAvancado
            // 
            this.tbpAvancado.Controls.Add(this.PainelRestaurarConfigs);
            this.tbpAvancado.Controls.Add(this.btnApagarDigitais);
            this.tbpAvancado.Controls.Add(this.lblApagaDigitais);
            this.tbpAvancado.Controls.Add(this.pcbApagaDigitais);
            this.tbpAvancado.Controls.Add(this.panel4);
            this.tbpAvancado.Controls.Add(this.label3);
            this.HelpProviderHG.SetHelpKeyword(this.tbpAvancado, "FGerenciadorBiometrico.htm#tbpAvancado_2");
            this.HelpProviderHG.SetHelpNavigator(this.tbpAvancado, System.Windows.Forms.HelpNavigator.Topic);
            this.tbpAvancado.Location = new System.Drawing.Point(4, 22);
            this.tbpAvancado.Name = "tbpAvancado";
            this.HelpProviderHG.SetShowHelp(this.tbpAvancado, true);
            this.tbpAvancado.Size = new System.Drawing.Size(405, 221);
            this.tbpAvancado.TabIndex = 2;
            this.tbpAvancado.Text = "Avançado";
            this.tbpAvancado.UseVisualStyleBackColor = true;
            // 
            // PainelRestaurarConfigs
            // 
            this.PainelRestaurarConfigs.Controls.Add(this.btnRestPadrao);
            this.PainelRestaurarConfigs.Controls.Add(this.lblRestPadrao);
            this.PainelRestaurarConfigs.Controls.Add(this.pcbRestPadrao);
            this.PainelRestaurarConfigs.Controls.Add(this.panel5);
            this.PainelRestaurarConfigs.Controls.Add(this.lblCofPadrao);
            this.PainelRestaurarConfigs.Location = new System.Drawing.Point(0, 102);
            this.PainelRestaurarConfigs.Name = "PainelRestaurarConfigs";
            this.PainelRestaurarConfigs.Size = new System.Drawing.Size(402, 110);
            this.PainelRestaurarConfigs.TabIndex = 20;
            // 
            // btnRestPadrao
            // 
            this.HelpProviderHG.SetHelpKeyword(this.btnRestPadrao, "FGerenciadorBiometrico.htm#btnRestPadrao");
            this.HelpProviderHG.SetHelpNavigator(this.btnRestPadrao, System.Windows.Forms.HelpNavigator.Topic);
            this.btnRestPadrao.Location = new System.Drawing.Point(291, 42);
            this.btnRestPadrao.Name = "btnRestPadrao";
            this.HelpProviderHG.SetShowHelp(this.btnRestPadrao, true);
            this.btnRestPadrao.Size = new System.Drawing.Size(102, 23);
            this.btnRestPadrao.TabIndex = 18;
            this.btnRestPadrao.Text = "Restaurar Padrão";
            this.btnRestPadrao.UseVisualStyleBackColor = true;
            this.btnRestPadrao.Click += new System.EventHandler(this.btnRestPadrao_Click);
            // 
            // lblRestPadrao
            // 
            this.lblRestPadrao.AutoSize = true;
            this.lblRestPadrao.Location = new System.Drawing.Point(70, 41);
            this.lblRestPadrao.Name = "lblRestPadrao";
            this.lblRestPadrao.Size = new System.Drawing.Size(174, 26);
            this.lblRestPadrao.TabIndex = 16;
            this.lblRestPadrao.Text = "Restaura configurações padrão do \r\nleitor biométrico";
            // 
            // pcbRestPadrao
            // 
            this.pcbRestPadrao.BackColor = System.Drawing.Color.Transparent;
            this.pcbRestPadrao.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pcbRestPadrao.Location = new System.Drawing.Point(15, 31);
            this.pcbRestPadrao.Name = "pcbRestPadrao";
            this.pcbRestPadrao.Size = new System.Drawing.Size(32, 32);
            this.pcbRestPadrao.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pcbRestPadrao.TabIndex = 13;
            this.pcbRestPadrao.TabStop = false;
            // 
            // panel5
            // 
            this.panel5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel5.Location = new System.Drawing.Point(119, 14);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(276, 1);
            this.panel5.TabIndex = 12;
            // 
            // lblCofPadrao
            // 
            this.lblCofPadrao.AutoSize = true;
            this.lblCofPadrao.Location = new System.Drawing.Point(3, 6);
            this.lblCofPadrao.Name = "lblCofPadrao";
            this.lblCofPadrao.Size = new System.Drawing.Size(115, 13);
            this.lblCofPadrao.TabIndex = 10;
            this.lblCofPadrao.Text = "Configurações Padrão ";
            // 
            // btnApagarDigitais
            // 
            this.HelpProviderHG.SetHelpKeyword(this.btnApagarDigitais, "FGerenciadorBiometrico.htm#btnApagarDigitais");
            this.HelpProviderHG.SetHelpNavigator(this.btnApagarDigitais, System.Windows.Forms.HelpNavigator.Topic);
            this.btnApagarDigitais.Location = new System.Drawing.Point(291, 60);
            this.btnApagarDigitais.Name = "btnApagarDigitais";
            this.HelpProviderHG.SetShowHelp(this.btnApagarDigitais, true);
            this.btnApagarDigitais.Size = new System.Drawing.Size(102, 23);
            this.btnApagarDigitais.TabIndex = 19;
            this.btnApagarDigitais.Text = "Apagar Digitais";
            this.btnApagarDigitais.UseVisualStyleBackColor = true;
            this.btnApagarDigitais.Click += new System.EventHandler(this.btnApagarDigitais_Click);
            // 
            // lblApagaDigitais
            // 
            this.lblApagaDigitais.AutoSize = true;
            this.lblApagaDigitais.Location = new System.Drawing.Point(71, 50);
            this.lblApagaDigitais.Name = "lblApagaDigitais";
            this.lblApagaDigitais.Size = new System.Drawing.Size(143, 26);
            this.lblApagaDigitais.TabIndex = 17;
            this.lblApagaDigitais.Text = "Apaga do Equipamento \r\ntodas as digitais cadastradas";
            // 
            // pcbApagaDigitais
            // 
            this.pcbApagaDigitais.Location = new System.Drawing.Point(15, 44);
            this.pcbApagaDigitais.Name = "pcbApagaDigitais";
            this.pcbApagaDigitais.Size = new System.Drawing.Size(32, 32);
            this.pcbApagaDigitais.TabIndex = 15;
            this.pcbApagaDigitais.TabStop = false;
            // 
            // panel4
            // 
            this.panel4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel4.Location = new System.Drawing.Point(81, 21);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(314, 1);
            this.panel4.TabIndex = 14;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 13);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(78, 13);
            this.label3.TabIndex = 11;
            this.label3.Text = "Apagar Digitais";
            // 
            // tbpUtilitarios
            // 
            this.tbpUtilitarios.Controls.Add(this.cmbResolucaoConversao);
            this.tbpUtilitarios.Controls.Add(this.cmbResolucaoLeitor);
            this.tbpUtilitarios.Controls.Add(this.btnConverteBKP);
            this.tbpUtilitarios.Controls.Add(this.btnGravaResolucao);
            this.tbpUtilitarios.Controls.Add(this.lblConversao);
            this.tbpUtilitarios.Controls.Add(this.lblResolucao);
            this.tbpUtilitarios.Controls.Add(this.pcbConversao);
            this.tbpUtilitarios.Controls.Add(this.panel6);
            this.tbpUtilitarios.Controls.Add(this.pcbResolucao);
            this.tbpUtilitarios.Controls.Add(this.panel7);
            this.tbpUtilitarios.Controls.Add(this.label6);
            this.tbpUtilitarios.Controls.Add(this.label7);
            this.HelpProviderHG.SetHelpKeyword(this.tbpUtilitarios, "FGerenciadorBiometrico.htm#tbpUtilitarios_3");
            this.HelpProviderHG.SetHelpNavigator(this.tbpUtilitarios, System.Windows.Forms.HelpNavigator.Topic);
            this.tbpUtilitarios.Location = new System.Drawing.Point(4, 22);
            this.tbpUtilitarios.Name = "tbpUtilitarios";
            this.HelpProviderHG.SetShowHelp(this.tbpUtilitarios, true);
            this.tbpUtilitarios.Size = new System.Drawing.Size(405, 221);
            this.tbpUtilitarios.TabIndex = 3;
            this.tbpUtilitarios.Text = "Utilitários";
            this.tbpUtilitarios.UseVisualStyleBackColor = true;
            // 
            // cmbResolucaoConversao
            // 
            this.cmbResolucaoConversao.FormattingEnabled = true;
            this.HelpProviderHG.SetHelpKeyword(this.cmbResolucaoConversao, "FGerenciadorBiometrico.htm#lblConversao");
            this.HelpProviderHG.SetHelpNavigator(this.cmbResolucaoConversao, System.Windows.Forms.HelpNavigator.Topic);
            this.cmbResolucaoConversao.Items.AddRange(new object[] {
            "Alta Resolução",
            "Baixa Resolução"});
            this.cmbResolucaoConversao.Location = new System.Drawing.Point(80, 170);
            this.cmbResolucaoConversao.Name = "cmbResolucaoConversao";
            this.HelpProviderHG.SetShowHelp(this.cmbResolucaoConversao, true);
            this.cmbResolucaoConversao.Size = new System.Drawing.Size(104, 21);
            this.cmbResolucaoConversao.TabIndex = 31;
            this.cmbResolucaoConversao.Text = "Baixa Resolução";
            // 
            // cmbResolucaoLeitor
            // 
            this.cmbResolucaoLeitor.FormattingEnabled = true;
            this.HelpProviderHG.SetHelpKeyword(this.cmbResolucaoLeitor, "FGerenciadorBiometrico.htm#lblResolucao");
            this.HelpProviderHG.SetHelpNavigator(this.cmbResolucaoLeitor, System.Windows.Forms.HelpNavigator.Topic);
            this.cmbResolucaoLeitor.Items.AddRange(new object[] {
            "Alta Resolução",
            "Baixa Resolução"});
            this.cmbResolucaoLeitor.Location = new System.Drawing.Point(80, 56);
            this.cmbResolucaoLeitor.Name = "cmbResolucaoLeitor";
            this.HelpProviderHG.SetShowHelp(this.cmbResolucaoLeitor, true);
            this.cmbResolucaoLeitor.Size = new System.Drawing.Size(104, 21);
            this.cmbResolucaoLeitor.TabIndex = 30;
            this.cmbResolucaoLeitor.Text = "Alta Resolução";
            // 
            // btnConverteBKP
            // 
            this.HelpProviderHG.SetHelpKeyword(this.btnConverteBKP, "FGerenciadorBiometrico.htm#btnConverteBKP");
            this.HelpProviderHG.SetHelpNavigator(this.btnConverteBKP, System.Windows.Forms.HelpNavigator.Topic);
            this.btnConverteBKP.Location = new System.Drawing.Point(296, 152);
            this.btnConverteBKP.Name = "btnConverteBKP";
            this.HelpProviderHG.SetShowHelp(this.btnConverteBKP, true);
            this.btnConverteBKP.Size = new System.Drawing.Size(102, 23);
            this.btnConverteBKP.TabIndex = 29;
            this.btnConverteBKP.Text = "Converter Backup";
            this.btnConverteBKP.UseVisualStyleBackColor = true;
            this.btnConverteBKP.Click += new System.EventHandler(this.btnConverteBKP_Click);
            // 
            // btnGravaResolucao
            // 
            this.HelpProviderHG.SetHelpKeyword(this.btnGravaResolucao, "FGerenciadorBiometrico.htm#btnGravaResolucao");
            this.HelpProviderHG.SetHelpNavigator(this.btnGravaResolucao, System.Windows.Forms.HelpNavigator.Topic);
            this.btnGravaResolucao.Location = new System.Drawing.Point(296, 49);
            this.btnGravaResolucao.Name = "btnGravaResolucao";
            this.HelpProviderHG.SetShowHelp(this.btnGravaResolucao, true);
            this.btnGravaResolucao.Size = new System.Drawing.Size(102, 23);
            this.btnGravaResolucao.TabIndex = 28;
            this.btnGravaResolucao.Text = "Gravar Resolução";
            this.btnGravaResolucao.UseVisualStyleBackColor = true;
            this.btnGravaResolucao.Click += new System.EventHandler(this.btnGravaResolucao_Click);
            // 
            // lblConversao
            // 
            this.lblConversao.AutoSize = true;
            this.lblConversao.Location = new System.Drawing.Point(76, 139);
            this.lblConversao.Name = "lblConversao";
            this.lblConversao.Size = new System.Drawing.Size(184, 26);
            this.lblConversao.TabIndex = 27;
            this.lblConversao.Text = "Defina para qual resolução o arquivo \r\nserá convertido";
            // 
            // lblResolucao
            // 
            this.lblResolucao.AutoSize = true;
            this.lblResolucao.Location = new System.Drawing.Point(75, 38);
            this.lblResolucao.Name = "lblResolucao";
            this.lblResolucao.Size = new System.Drawing.Size(166, 13);
            this.lblResolucao.TabIndex = 26;
            this.lblResolucao.Text = "Selecione a qualidade da captura";
            // 
            // pcbConversao
            // 
            this.pcbConversao.BackColor = System.Drawing.Color.Transparent;
            this.pcbConversao.Location = new System.Drawing.Point(20, 136);
            this.pcbConversao.Name = "pcbConversao";
            this.pcbConversao.Size = new System.Drawing.Size(32, 32);
            this.pcbConversao.TabIndex = 25;
            this.pcbConversao.TabStop = false;
            // 
            // panel6
            // 
            this.panel6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel6.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel6.Location = new System.Drawing.Point(164, 113);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(236, 1);
            this.panel6.TabIndex = 24;
            // 
            // pcbResolucao
            // 
            this.pcbResolucao.BackColor = System.Drawing.Color.Transparent;
            this.pcbResolucao.Location = new System.Drawing.Point(20, 38);
            this.pcbResolucao.Name = "pcbResolucao";
            this.pcbResolucao.Size = new System.Drawing.Size(32, 32);
            this.pcbResolucao.TabIndex = 23;
            this.pcbResolucao.TabStop = false;
            // 
            // panel7
            // 
            this.panel7.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel7.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel7.Location = new System.Drawing.Point(166, 21);
            this.panel7.Name = "panel7";
            this.panel7.Size = new System.Drawing.Size(234, 1);
            this.panel7.TabIndex = 22;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(8, 105);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(157, 13);
            this.label6.TabIndex = 21;
            this.label6.Text = "Converter o arquivo de backup ";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(8, 13);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(158, 13);
            this.label7.TabIndex = 20;
            this.label7.Text = "Configurar resolução biométrica ";
            // 
            // tbpPersonalizado
            // 
            this.tbpPersonalizado.Controls.Add(this.btnGravarFirmware);
            this.tbpPersonalizado.Controls.Add(this.label1);
            this.tbpPersonalizado.Controls.Add(this.pcbAtualizaFirmware);
            this.tbpPersonalizado.Controls.Add(this.panel8);
            this.tbpPersonalizado.Controls.Add(this.label2);
            this.HelpProviderHG.SetHelpKeyword(this.tbpPersonalizado, "FGerenciadorBiometrico.htm#tbpPersonalizado_4");
            this.HelpProviderHG.SetHelpNavigator(this.tbpPersonalizado, System.Windows.Forms.HelpNavigator.Topic);
            this.tbpPersonalizado.Location = new System.Drawing.Point(4, 22);
            this.tbpPersonalizado.Name = "tbpPersonalizado";
            this.tbpPersonalizado.Padding = new System.Windows.Forms.Padding(3);
            this.HelpProviderHG.SetShowHelp(this.tbpPersonalizado, true);
            this.tbpPersonalizado.Size = new System.Drawing.Size(405, 221);
            this.tbpPersonalizado.TabIndex = 4;
            this.tbpPersonalizado.Text = "Personalização";
            this.tbpPersonalizado.UseVisualStyleBackColor = true;
            // 
            // btnGravarFirmware
            // 
            this.HelpProviderHG.SetHelpKeyword(this.btnGravarFirmware, "FGerenciadorBiometrico.htm#btnGravarFirmware");
            this.HelpProviderHG.SetHelpNavigator(this.btnGravarFirmware, System.Windows.Forms.HelpNavigator.Topic);
            this.btnGravarFirmware.Location = new System.Drawing.Point(301, 43);
            this.btnGravarFirmware.Name = "btnGravarFirmware";
            this.HelpProviderHG.SetShowHelp(this.btnGravarFirmware, true);
            this.btnGravarFirmware.Size = new System.Drawing.Size(102, 22);
            this.btnGravarFirmware.TabIndex = 39;
            this.btnGravarFirmware.Text = "Atualizar Firmware";
            this.btnGravarFirmware.UseVisualStyleBackColor = true;
            this.btnGravarFirmware.Click += new System.EventHandler(this.btnGravarFirmware_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(75, 47);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(175, 13);
            this.label1.TabIndex = 38;
            this.label1.Text = "Grava no leitor o firmware escolhido";
            // 
            // pcbAtualizaFirmware
            // 
            this.pcbAtualizaFirmware.Location = new System.Drawing.Point(19, 41);
            this.pcbAtualizaFirmware.Name = "pcbAtualizaFirmware";
            this.pcbAtualizaFirmware.Size = new System.Drawing.Size(32, 31);
            this.pcbAtualizaFirmware.TabIndex = 37;
            this.pcbAtualizaFirmware.TabStop = false;
            // 
            // panel8
            // 
            this.panel8.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel8.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel8.Location = new System.Drawing.Point(140, 20);
            this.panel8.Name = "panel8";
            this.panel8.Size = new System.Drawing.Size(257, 1);
            this.panel8.TabIndex = 36;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 13);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(129, 13);
            this.label2.TabIndex = 35;
            this.label2.Text = "Atualizar firmware do leitor";
            // 
            // ofdArquivo
            // 
            this.ofdArquivo.FileOk += new System.ComponentModel.CancelEventHandler(this.ofdArquivo_FileOk);
            // 
            // imgListBKPRestore
            // 
            this.imgListBKPRestore.Images.Add((System.Drawing.Image)(resources.GetObject("imgListBKPRestore.catraca__tratadaSAIDA.bmp")));
            this.imgListBKPRestore.Images.Add((System.Drawing.Image)(resources.GetObject("imgListBKPRestore.catraca__tratadaENT2.bmp")));
            this.imgListBKPRestore.TransparentColor = System.Drawing.Color.LightYellow;
            this.imgListBKPRestore.Images.SetKeyName(0, "catraca__tratadaSAIDA.bmp");
            this.imgListBKPRestore.Images.SetKeyName(1, "catraca__tratadaENT2.bmp");
            // 
            // img16x16
            // 
            this.img16x16.Images.Add((System.Drawing.Image)(resources.GetObject("img16x16.Ferramentas.ico")));
            this.img16x16.Images.Add((System.Drawing.Image)(resources.GetObject("img16x16.Apagar.ico")));
            this.img16x16.Images.Add((System.Drawing.Image)(resources.GetObject("img16x16.Bi@.bmp")));
            this.img16x16.Images.Add((System.Drawing.Image)(resources.GetObject("img16x16.ConversaoBKP.bmp")));
            this.img16x16.Images.Add((System.Drawing.Image)(resources.GetObject("img16x16.Atualizar.ico")));
            this.img16x16.TransparentColor = System.Drawing.Color.White;
            this.img16x16.Images.SetKeyName(0, "Ferramentas.ico");
            this.img16x16.Images.SetKeyName(1, "Apagar.ico");
            this.img16x16.Images.SetKeyName(2, "Bi@.bmp");
            this.img16x16.Images.SetKeyName(3, "ConversaoBKP.bmp");
            this.img16x16.Images.SetKeyName(4, "Atualizar.ico");
            // 
            // sfdArquivoDigitais
            // 
            this.sfdArquivoDigitais.FileOk += new System.ComponentModel.CancelEventHandler(this.sfdArquivoDigitais_FileOk);
            // 
            // HelpProviderHG
            // 
            this.HelpProviderHG.HelpNamespace = "Comunicador.chm";
            // 
            // FGerenciadorBiometrico
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(411, 247);
            this.Controls.Add(this.tbcGB);
            this.HelpProviderHG.SetHelpKeyword(this, "FGerenciadorBiometrico.htm");
            this.HelpProviderHG.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FGerenciadorBiometrico";
            this.HelpProviderHG.SetShowHelp(this, true);
            this.ShowInTaskbar = false;
            this.Text = "Comunicador";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FGerenciadorBiometrico_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FGerenciadorBiometrico_KeyDown);
            this.tbcGB.ResumeLayout(false);
            this.tbpBackRestore.ResumeLayout(false);
            this.tbpBackRestore.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pcbRestore)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pcbBKP)).EndInit();
            this.tbpInfo.ResumeLayout(false);
            this.tbpInfo.PerformLayout();
            this.tbpAvancado.ResumeLayout(false);
            this.tbpAvancado.PerformLayout();
            this.PainelRestaurarConfigs.ResumeLayout(false);
            this.PainelRestaurarConfigs.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pcbRestPadrao)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pcbApagaDigitais)).EndInit();
            this.tbpUtilitarios.ResumeLayout(false);
            this.tbpUtilitarios.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pcbConversao)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pcbResolucao)).EndInit();
            this.tbpPersonalizado.ResumeLayout(false);
            this.tbpPersonalizado.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pcbAtualizaFirmware)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tbcGB;
        private System.Windows.Forms.TabPage tbpBackRestore;
        private System.Windows.Forms.Label lblRestore;
        private System.Windows.Forms.Label lblBKP;
        private System.Windows.Forms.TabPage tbpInfo;
        private System.Windows.Forms.TabPage tbpAvancado;
        private System.Windows.Forms.TabPage tbpUtilitarios;
        private System.Windows.Forms.PictureBox pcbRestore;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.PictureBox pcbBKP;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblInfoRestore;
        private System.Windows.Forms.Label lblInfoBKP;
        private System.Windows.Forms.Button btnRestaurar;
        private System.Windows.Forms.Button btnCriarBKP;
        private System.Windows.Forms.OpenFileDialog ofdArquivo;
        private System.Windows.Forms.ImageList imgListBKPRestore;
        private System.Windows.Forms.ListView lvwDigitais;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label lblInfoCadastro;
        private System.Windows.Forms.Label lblDgCadastradas;
        private System.Windows.Forms.Label lblDgDisponiveis;
        private System.Windows.Forms.Label lblUsr;
        private System.Windows.Forms.TextBox edtDgCadastradas;
        private System.Windows.Forms.TextBox edtDgDisponiveis;
        private System.Windows.Forms.TextBox edtUsuarios;
        private System.Windows.Forms.Label lblSerial;
        private System.Windows.Forms.Label lblAtualizacao;
        private System.Windows.Forms.Label lblFirmware;
        private System.Windows.Forms.Button btnApagarDigitais;
        private System.Windows.Forms.Button btnRestPadrao;
        private System.Windows.Forms.Label lblApagaDigitais;
        private System.Windows.Forms.Label lblRestPadrao;
        private System.Windows.Forms.PictureBox pcbApagaDigitais;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.PictureBox pcbRestPadrao;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblCofPadrao;
        private System.Windows.Forms.Button btnConverteBKP;
        private System.Windows.Forms.Button btnGravaResolucao;
        private System.Windows.Forms.Label lblConversao;
        private System.Windows.Forms.Label lblResolucao;
        private System.Windows.Forms.PictureBox pcbConversao;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.PictureBox pcbResolucao;
        private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ImageList img16x16;
        private System.Windows.Forms.SaveFileDialog sfdArquivoDigitais;
        private System.Windows.Forms.ComboBox cmbResolucaoConversao;
        private System.Windows.Forms.ComboBox cmbResolucaoLeitor;
        private System.Windows.Forms.ColumnHeader clhId;
        private System.Windows.Forms.ColumnHeader clhDigitais;
        private System.Windows.Forms.TabPage tbpPersonalizado;
        private System.Windows.Forms.Button btnGravarFirmware;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pcbAtualizaFirmware;
        private System.Windows.Forms.Panel panel8;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel PainelRestaurarConfigs;
        private System.Windows.Forms.HelpProvider HelpProviderHG;

    }
}
