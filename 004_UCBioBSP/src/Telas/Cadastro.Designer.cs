namespace UCBioBSP.Telas
{
    partial class Cadastro
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Cadastro));
            this.panel1 = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.painelMaos = new System.Windows.Forms.GroupBox();
            this.qualidadeValor = new System.Windows.Forms.Label();
            this.bt_d6 = new System.Windows.Forms.Button();
            this.qualidadeBarra = new System.Windows.Forms.ProgressBar();
            this.bt_d8 = new System.Windows.Forms.Button();
            this.bt_d9 = new System.Windows.Forms.Button();
            this.bt_d4 = new System.Windows.Forms.Button();
            this.bt_d3 = new System.Windows.Forms.Button();
            this.bt_d2 = new System.Windows.Forms.Button();
            this.bt_d7 = new System.Windows.Forms.Button();
            this.bt_d5 = new System.Windows.Forms.Button();
            this.bt_d0 = new System.Windows.Forms.Button();
            this.bt_d1 = new System.Windows.Forms.Button();
            this.TextoDigital3 = new System.Windows.Forms.Label();
            this.TextoDigital2 = new System.Windows.Forms.Label();
            this.TextoDigital1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.TextoMensagem = new System.Windows.Forms.Label();
            this.picImage3 = new System.Windows.Forms.PictureBox();
            this.picImage2 = new System.Windows.Forms.PictureBox();
            this.picImage1 = new System.Windows.Forms.PictureBox();
            this.btNovaDigital = new System.Windows.Forms.Button();
            this.btSalvar = new System.Windows.Forms.Button();
            this.BarraTitulo = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.btMin = new System.Windows.Forms.Button();
            this.btClose = new System.Windows.Forms.Button();
            this.TextoQuali1 = new System.Windows.Forms.Label();
            this.TextoQuali2 = new System.Windows.Forms.Label();
            this.TextoQuali3 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.painelMaos.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picImage3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picImage2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picImage1)).BeginInit();
            this.BarraTitulo.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panel1.Controls.Add(this.TextoQuali3);
            this.panel1.Controls.Add(this.TextoQuali2);
            this.panel1.Controls.Add(this.TextoQuali1);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.painelMaos);
            this.panel1.Controls.Add(this.TextoDigital3);
            this.panel1.Controls.Add(this.TextoDigital2);
            this.panel1.Controls.Add(this.TextoDigital1);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.TextoMensagem);
            this.panel1.Controls.Add(this.picImage3);
            this.panel1.Controls.Add(this.picImage2);
            this.panel1.Controls.Add(this.picImage1);
            this.panel1.Controls.Add(this.btNovaDigital);
            this.panel1.Controls.Add(this.btSalvar);
            this.panel1.Location = new System.Drawing.Point(1, 1);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(3);
            this.panel1.Size = new System.Drawing.Size(446, 598);
            this.panel1.TabIndex = 0;
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.label3.Location = new System.Drawing.Point(19, 510);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(402, 16);
            this.label3.TabIndex = 43;
            this.label3.Text = "Clique no número do dedo que deseja cadastrar.";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label3.Click += new System.EventHandler(this.msgInicial2_Click);
            // 
            // painelMaos
            // 
            this.painelMaos.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.painelMaos.BackgroundImage = global::UCBioBSP.Properties.Resources.maos;
            this.painelMaos.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.painelMaos.Controls.Add(this.qualidadeValor);
            this.painelMaos.Controls.Add(this.bt_d6);
            this.painelMaos.Controls.Add(this.qualidadeBarra);
            this.painelMaos.Controls.Add(this.bt_d8);
            this.painelMaos.Controls.Add(this.bt_d9);
            this.painelMaos.Controls.Add(this.bt_d4);
            this.painelMaos.Controls.Add(this.bt_d3);
            this.painelMaos.Controls.Add(this.bt_d2);
            this.painelMaos.Controls.Add(this.bt_d7);
            this.painelMaos.Controls.Add(this.bt_d5);
            this.painelMaos.Controls.Add(this.bt_d0);
            this.painelMaos.Controls.Add(this.bt_d1);
            this.painelMaos.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(193)))), ((int)(((byte)(213)))));
            this.painelMaos.Location = new System.Drawing.Point(22, 296);
            this.painelMaos.Name = "painelMaos";
            this.painelMaos.Padding = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.painelMaos.Size = new System.Drawing.Size(402, 214);
            this.painelMaos.TabIndex = 44;
            this.painelMaos.TabStop = false;
            this.painelMaos.Text = "Digitais";
            // 
            // qualidadeValor
            // 
            this.qualidadeValor.AutoSize = true;
            this.qualidadeValor.BackColor = System.Drawing.Color.Transparent;
            this.qualidadeValor.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.qualidadeValor.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(140)))), ((int)(((byte)(163)))));
            this.qualidadeValor.Location = new System.Drawing.Point(282, 185);
            this.qualidadeValor.Name = "qualidadeValor";
            this.qualidadeValor.Size = new System.Drawing.Size(115, 13);
            this.qualidadeValor.TabIndex = 46;
            this.qualidadeValor.Text = "Qualidade parcial: 00%";
            this.qualidadeValor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.qualidadeValor.Visible = false;
            // 
            // bt_d6
            // 
            this.bt_d6.BackColor = System.Drawing.Color.Gainsboro;
            this.bt_d6.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.bt_d6.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.bt_d6.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bt_d6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bt_d6.ForeColor = System.Drawing.Color.Black;
            this.bt_d6.Location = new System.Drawing.Point(133, 18);
            this.bt_d6.Name = "bt_d6";
            this.bt_d6.Size = new System.Drawing.Size(18, 23);
            this.bt_d6.TabIndex = 0;
            this.bt_d6.Text = "6";
            this.bt_d6.UseVisualStyleBackColor = false;
            this.bt_d6.Click += new System.EventHandler(this.bt_Dedo_Click);
            // 
            // qualidadeBarra
            // 
            this.qualidadeBarra.Location = new System.Drawing.Point(284, 198);
            this.qualidadeBarra.Name = "qualidadeBarra";
            this.qualidadeBarra.Size = new System.Drawing.Size(113, 10);
            this.qualidadeBarra.Step = 1;
            this.qualidadeBarra.TabIndex = 45;
            this.qualidadeBarra.Visible = false;
            // 
            // bt_d8
            // 
            this.bt_d8.BackColor = System.Drawing.Color.Gainsboro;
            this.bt_d8.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.bt_d8.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.bt_d8.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bt_d8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bt_d8.ForeColor = System.Drawing.Color.Black;
            this.bt_d8.Location = new System.Drawing.Point(74, 48);
            this.bt_d8.Name = "bt_d8";
            this.bt_d8.Size = new System.Drawing.Size(18, 23);
            this.bt_d8.TabIndex = 0;
            this.bt_d8.Text = "8";
            this.bt_d8.UseVisualStyleBackColor = false;
            this.bt_d8.Click += new System.EventHandler(this.bt_Dedo_Click);
            // 
            // bt_d9
            // 
            this.bt_d9.BackColor = System.Drawing.Color.Gainsboro;
            this.bt_d9.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.bt_d9.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.bt_d9.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bt_d9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bt_d9.ForeColor = System.Drawing.Color.Black;
            this.bt_d9.Location = new System.Drawing.Point(55, 87);
            this.bt_d9.Name = "bt_d9";
            this.bt_d9.Size = new System.Drawing.Size(18, 23);
            this.bt_d9.TabIndex = 0;
            this.bt_d9.Text = "9";
            this.bt_d9.UseVisualStyleBackColor = false;
            this.bt_d9.Click += new System.EventHandler(this.bt_Dedo_Click);
            // 
            // bt_d4
            // 
            this.bt_d4.BackColor = System.Drawing.Color.Gainsboro;
            this.bt_d4.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.bt_d4.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.bt_d4.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bt_d4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bt_d4.ForeColor = System.Drawing.Color.Black;
            this.bt_d4.Location = new System.Drawing.Point(330, 88);
            this.bt_d4.Name = "bt_d4";
            this.bt_d4.Size = new System.Drawing.Size(18, 23);
            this.bt_d4.TabIndex = 0;
            this.bt_d4.Text = "4";
            this.bt_d4.UseVisualStyleBackColor = false;
            this.bt_d4.Click += new System.EventHandler(this.bt_Dedo_Click);
            // 
            // bt_d3
            // 
            this.bt_d3.BackColor = System.Drawing.Color.Gainsboro;
            this.bt_d3.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.bt_d3.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.bt_d3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bt_d3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bt_d3.ForeColor = System.Drawing.Color.Black;
            this.bt_d3.Location = new System.Drawing.Point(311, 48);
            this.bt_d3.Name = "bt_d3";
            this.bt_d3.Size = new System.Drawing.Size(18, 23);
            this.bt_d3.TabIndex = 0;
            this.bt_d3.Text = "3";
            this.bt_d3.UseVisualStyleBackColor = false;
            this.bt_d3.Click += new System.EventHandler(this.bt_Dedo_Click);
            // 
            // bt_d2
            // 
            this.bt_d2.BackColor = System.Drawing.Color.Gainsboro;
            this.bt_d2.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.bt_d2.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.bt_d2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bt_d2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bt_d2.ForeColor = System.Drawing.Color.Black;
            this.bt_d2.Location = new System.Drawing.Point(283, 17);
            this.bt_d2.Name = "bt_d2";
            this.bt_d2.Size = new System.Drawing.Size(18, 23);
            this.bt_d2.TabIndex = 0;
            this.bt_d2.Text = "2";
            this.bt_d2.UseVisualStyleBackColor = false;
            this.bt_d2.Click += new System.EventHandler(this.bt_Dedo_Click);
            // 
            // bt_d7
            // 
            this.bt_d7.BackColor = System.Drawing.Color.Gainsboro;
            this.bt_d7.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.bt_d7.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.bt_d7.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bt_d7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bt_d7.ForeColor = System.Drawing.Color.Black;
            this.bt_d7.Location = new System.Drawing.Point(102, 17);
            this.bt_d7.Name = "bt_d7";
            this.bt_d7.Size = new System.Drawing.Size(18, 23);
            this.bt_d7.TabIndex = 0;
            this.bt_d7.Text = "7";
            this.bt_d7.UseVisualStyleBackColor = false;
            this.bt_d7.Click += new System.EventHandler(this.bt_Dedo_Click);
            // 
            // bt_d5
            // 
            this.bt_d5.BackColor = System.Drawing.Color.Gainsboro;
            this.bt_d5.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.bt_d5.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.bt_d5.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bt_d5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bt_d5.ForeColor = System.Drawing.Color.Black;
            this.bt_d5.Location = new System.Drawing.Point(178, 57);
            this.bt_d5.Name = "bt_d5";
            this.bt_d5.Size = new System.Drawing.Size(18, 23);
            this.bt_d5.TabIndex = 0;
            this.bt_d5.Text = "5";
            this.bt_d5.UseVisualStyleBackColor = false;
            this.bt_d5.Click += new System.EventHandler(this.bt_Dedo_Click);
            // 
            // bt_d0
            // 
            this.bt_d0.BackColor = System.Drawing.Color.Gainsboro;
            this.bt_d0.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.bt_d0.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.bt_d0.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bt_d0.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bt_d0.ForeColor = System.Drawing.Color.Black;
            this.bt_d0.Location = new System.Drawing.Point(207, 57);
            this.bt_d0.Name = "bt_d0";
            this.bt_d0.Size = new System.Drawing.Size(18, 23);
            this.bt_d0.TabIndex = 0;
            this.bt_d0.Text = "0";
            this.bt_d0.UseVisualStyleBackColor = false;
            this.bt_d0.Click += new System.EventHandler(this.bt_Dedo_Click);
            // 
            // bt_d1
            // 
            this.bt_d1.BackColor = System.Drawing.Color.Gainsboro;
            this.bt_d1.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.bt_d1.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.bt_d1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bt_d1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bt_d1.ForeColor = System.Drawing.Color.Black;
            this.bt_d1.Location = new System.Drawing.Point(252, 17);
            this.bt_d1.Name = "bt_d1";
            this.bt_d1.Size = new System.Drawing.Size(18, 23);
            this.bt_d1.TabIndex = 0;
            this.bt_d1.Text = "1";
            this.bt_d1.UseVisualStyleBackColor = false;
            this.bt_d1.Click += new System.EventHandler(this.bt_Dedo_Click);
            // 
            // TextoDigital3
            // 
            this.TextoDigital3.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TextoDigital3.ForeColor = System.Drawing.Color.DarkGray;
            this.TextoDigital3.Location = new System.Drawing.Point(294, 238);
            this.TextoDigital3.Name = "TextoDigital3";
            this.TextoDigital3.Size = new System.Drawing.Size(130, 18);
            this.TextoDigital3.TabIndex = 42;
            this.TextoDigital3.Text = "Texto";
            this.TextoDigital3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.TextoDigital3.Click += new System.EventHandler(this.TextoDigital2_Click);
            // 
            // TextoDigital2
            // 
            this.TextoDigital2.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TextoDigital2.ForeColor = System.Drawing.Color.DarkGray;
            this.TextoDigital2.Location = new System.Drawing.Point(158, 238);
            this.TextoDigital2.Name = "TextoDigital2";
            this.TextoDigital2.Size = new System.Drawing.Size(130, 18);
            this.TextoDigital2.TabIndex = 42;
            this.TextoDigital2.Text = "Texto";
            this.TextoDigital2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.TextoDigital2.Click += new System.EventHandler(this.TextoDigital2_Click);
            // 
            // TextoDigital1
            // 
            this.TextoDigital1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TextoDigital1.ForeColor = System.Drawing.Color.ForestGreen;
            this.TextoDigital1.Location = new System.Drawing.Point(19, 240);
            this.TextoDigital1.Name = "TextoDigital1";
            this.TextoDigital1.Size = new System.Drawing.Size(133, 18);
            this.TextoDigital1.TabIndex = 42;
            this.TextoDigital1.Text = "Texto";
            this.TextoDigital1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(193)))), ((int)(((byte)(213)))));
            this.label2.Location = new System.Drawing.Point(2, 43);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(442, 29);
            this.label2.TabIndex = 41;
            this.label2.Text = "Cadastro de Digitais";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // TextoMensagem
            // 
            this.TextoMensagem.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TextoMensagem.BackColor = System.Drawing.Color.Transparent;
            this.TextoMensagem.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TextoMensagem.Location = new System.Drawing.Point(-1, 267);
            this.TextoMensagem.Name = "TextoMensagem";
            this.TextoMensagem.Size = new System.Drawing.Size(447, 27);
            this.TextoMensagem.TabIndex = 41;
            this.TextoMensagem.Text = "Texto";
            this.TextoMensagem.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // picImage3
            // 
            this.picImage3.BackColor = System.Drawing.Color.White;
            this.picImage3.BackgroundImage = global::UCBioBSP.Properties.Resources.fingerprint;
            this.picImage3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picImage3.Location = new System.Drawing.Point(294, 77);
            this.picImage3.Name = "picImage3";
            this.picImage3.Size = new System.Drawing.Size(130, 158);
            this.picImage3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picImage3.TabIndex = 40;
            this.picImage3.TabStop = false;
            this.picImage3.Click += new System.EventHandler(this.picImage2_Click);
            // 
            // picImage2
            // 
            this.picImage2.BackColor = System.Drawing.Color.White;
            this.picImage2.BackgroundImage = global::UCBioBSP.Properties.Resources.fingerprint;
            this.picImage2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picImage2.Location = new System.Drawing.Point(158, 77);
            this.picImage2.Name = "picImage2";
            this.picImage2.Size = new System.Drawing.Size(130, 158);
            this.picImage2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picImage2.TabIndex = 40;
            this.picImage2.TabStop = false;
            this.picImage2.Click += new System.EventHandler(this.picImage2_Click);
            // 
            // picImage1
            // 
            this.picImage1.BackColor = System.Drawing.Color.White;
            this.picImage1.BackgroundImage = global::UCBioBSP.Properties.Resources.fingerprint;
            this.picImage1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picImage1.Location = new System.Drawing.Point(22, 77);
            this.picImage1.Name = "picImage1";
            this.picImage1.Size = new System.Drawing.Size(130, 158);
            this.picImage1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picImage1.TabIndex = 40;
            this.picImage1.TabStop = false;
            // 
            // btNovaDigital
            // 
            this.btNovaDigital.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btNovaDigital.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(193)))), ((int)(((byte)(213)))));
            this.btNovaDigital.FlatAppearance.BorderSize = 0;
            this.btNovaDigital.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(182)))), ((int)(((byte)(200)))));
            this.btNovaDigital.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btNovaDigital.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btNovaDigital.ForeColor = System.Drawing.Color.White;
            this.btNovaDigital.Image = ((System.Drawing.Image)(resources.GetObject("btNovaDigital.Image")));
            this.btNovaDigital.Location = new System.Drawing.Point(22, 533);
            this.btNovaDigital.Name = "btNovaDigital";
            this.btNovaDigital.Size = new System.Drawing.Size(140, 50);
            this.btNovaDigital.TabIndex = 9;
            this.btNovaDigital.Text = " Limpar tudo";
            this.btNovaDigital.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btNovaDigital.UseVisualStyleBackColor = false;
            this.btNovaDigital.Click += new System.EventHandler(this.btApagarTodasDigitais_Click);
            // 
            // btSalvar
            // 
            this.btSalvar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btSalvar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(193)))), ((int)(((byte)(213)))));
            this.btSalvar.FlatAppearance.BorderSize = 0;
            this.btSalvar.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(182)))), ((int)(((byte)(200)))));
            this.btSalvar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btSalvar.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btSalvar.ForeColor = System.Drawing.Color.White;
            this.btSalvar.Image = ((System.Drawing.Image)(resources.GetObject("btSalvar.Image")));
            this.btSalvar.Location = new System.Drawing.Point(284, 533);
            this.btSalvar.Name = "btSalvar";
            this.btSalvar.Size = new System.Drawing.Size(140, 50);
            this.btSalvar.TabIndex = 9;
            this.btSalvar.Text = " Concluído!";
            this.btSalvar.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btSalvar.UseVisualStyleBackColor = false;
            this.btSalvar.Click += new System.EventHandler(this.btSalvar_Click);
            // 
            // BarraTitulo
            // 
            this.BarraTitulo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(193)))), ((int)(((byte)(213)))));
            this.BarraTitulo.Controls.Add(this.label1);
            this.BarraTitulo.Controls.Add(this.btMin);
            this.BarraTitulo.Controls.Add(this.btClose);
            this.BarraTitulo.Dock = System.Windows.Forms.DockStyle.Top;
            this.BarraTitulo.Location = new System.Drawing.Point(1, 1);
            this.BarraTitulo.Name = "BarraTitulo";
            this.BarraTitulo.Size = new System.Drawing.Size(446, 40);
            this.BarraTitulo.TabIndex = 0;
            this.BarraTitulo.MouseDown += new System.Windows.Forms.MouseEventHandler(this.BarraTitulo_MouseDown);
            this.BarraTitulo.MouseLeave += new System.EventHandler(this.BarraTitulo_MouseLeave);
            this.BarraTitulo.MouseMove += new System.Windows.Forms.MouseEventHandler(this.BarraTitulo_MouseMove);
            this.BarraTitulo.MouseUp += new System.Windows.Forms.MouseEventHandler(this.BarraTitulo_MouseUp);
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 21.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(164, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(107, 33);
            this.label1.TabIndex = 5;
            this.label1.Text = "Brarerix";
            this.label1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.BarraTitulo_MouseDown);
            this.label1.MouseLeave += new System.EventHandler(this.BarraTitulo_MouseLeave);
            this.label1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.BarraTitulo_MouseMove);
            this.label1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.BarraTitulo_MouseUp);
            // 
            // btMin
            // 
            this.btMin.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btMin.Dock = System.Windows.Forms.DockStyle.Right;
            this.btMin.FlatAppearance.BorderSize = 0;
            this.btMin.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btMin.Image = ((System.Drawing.Image)(resources.GetObject("btMin.Image")));
            this.btMin.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btMin.Location = new System.Drawing.Point(374, 0);
            this.btMin.Name = "btMin";
            this.btMin.Size = new System.Drawing.Size(36, 40);
            this.btMin.TabIndex = 4;
            this.btMin.Tag = "";
            this.btMin.UseVisualStyleBackColor = true;
            this.btMin.Click += new System.EventHandler(this.btMin_Click);
            // 
            // btClose
            // 
            this.btClose.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btClose.Dock = System.Windows.Forms.DockStyle.Right;
            this.btClose.FlatAppearance.BorderSize = 0;
            this.btClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btClose.Image = global::UCBioBSP.Properties.Resources.round_delete_button;
            this.btClose.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btClose.Location = new System.Drawing.Point(410, 0);
            this.btClose.Name = "btClose";
            this.btClose.Size = new System.Drawing.Size(36, 40);
            this.btClose.TabIndex = 3;
            this.btClose.Tag = "";
            this.btClose.UseVisualStyleBackColor = true;
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // TextoQuali1
            // 
            this.TextoQuali1.BackColor = System.Drawing.Color.Transparent;
            this.TextoQuali1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TextoQuali1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(140)))), ((int)(((byte)(163)))));
            this.TextoQuali1.Location = new System.Drawing.Point(113, 79);
            this.TextoQuali1.Name = "TextoQuali1";
            this.TextoQuali1.Size = new System.Drawing.Size(38, 20);
            this.TextoQuali1.TabIndex = 46;
            this.TextoQuali1.Text = "00%";
            this.TextoQuali1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TextoQuali2
            // 
            this.TextoQuali2.BackColor = System.Drawing.Color.Transparent;
            this.TextoQuali2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TextoQuali2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(140)))), ((int)(((byte)(163)))));
            this.TextoQuali2.Location = new System.Drawing.Point(249, 78);
            this.TextoQuali2.Name = "TextoQuali2";
            this.TextoQuali2.Size = new System.Drawing.Size(38, 20);
            this.TextoQuali2.TabIndex = 46;
            this.TextoQuali2.Text = "00%";
            this.TextoQuali2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TextoQuali3
            // 
            this.TextoQuali3.BackColor = System.Drawing.Color.Transparent;
            this.TextoQuali3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TextoQuali3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(140)))), ((int)(((byte)(163)))));
            this.TextoQuali3.Location = new System.Drawing.Point(385, 78);
            this.TextoQuali3.Name = "TextoQuali3";
            this.TextoQuali3.Size = new System.Drawing.Size(38, 20);
            this.TextoQuali3.TabIndex = 46;
            this.TextoQuali3.Text = "00%";
            this.TextoQuali3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Cadastro
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.ClientSize = new System.Drawing.Size(448, 600);
            this.Controls.Add(this.BarraTitulo);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Cadastro";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Form1";
            this.panel1.ResumeLayout(false);
            this.painelMaos.ResumeLayout(false);
            this.painelMaos.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picImage3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picImage2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picImage1)).EndInit();
            this.BarraTitulo.ResumeLayout(false);
            this.BarraTitulo.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel BarraTitulo;
        private System.Windows.Forms.Button btMin;
        private System.Windows.Forms.Button btClose;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btSalvar;
        internal System.Windows.Forms.PictureBox picImage2;
        private System.Windows.Forms.Label TextoDigital2;
        private System.Windows.Forms.Label TextoDigital1;
        private System.Windows.Forms.Button btNovaDigital;
        public System.Windows.Forms.PictureBox picImage1;
        private System.Windows.Forms.Label TextoMensagem;
        private System.Windows.Forms.GroupBox painelMaos;
        private System.Windows.Forms.Button bt_d1;
        private System.Windows.Forms.Button bt_d6;
        private System.Windows.Forms.Button bt_d8;
        private System.Windows.Forms.Button bt_d9;
        private System.Windows.Forms.Button bt_d4;
        private System.Windows.Forms.Button bt_d3;
        private System.Windows.Forms.Button bt_d2;
        private System.Windows.Forms.Button bt_d7;
        private System.Windows.Forms.Button bt_d5;
        private System.Windows.Forms.Button bt_d0;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ProgressBar qualidadeBarra;
        private System.Windows.Forms.Label qualidadeValor;
        private System.Windows.Forms.Label TextoDigital3;
        internal System.Windows.Forms.PictureBox picImage3;
        private System.Windows.Forms.Label TextoQuali3;
        private System.Windows.Forms.Label TextoQuali2;
        private System.Windows.Forms.Label TextoQuali1;
    }
}
