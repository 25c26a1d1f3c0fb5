/*
 * Runs a dialog that enrolls up to ten fingers for one user through a CamaBio object. A finger
 * button either offers to delete that finger's stored template, or calls cadastroDigital.
 * cadastroDigital takes three readings, shows each image and quality, packs the three templates
 * into one buffer, and asks cama to merge them and record the result. The shared state is
 * idsTemplates, one slot per finger with 0x7FFFFFFF meaning empty; cama's helpers read and change
 * it, and btSalvar hands it to cama when the dialog is confirmed. The busy flag blocks a second
 * enrollment from starting while one is running, and the DialogResult tells the caller whether to
 * use idHfir.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using RALTATRA.SDK.UCBioBSP;
using UCBioBSP.Cama;

namespace UCBioBSP.Telas
{
    public partial class Cadastro : Form
    {
        enum acaoPainel { Limpar = 0, Adcionar = 1, apagar = 2 }
        /// <summary>
        /// setTexto turns each state into label text and colour; the last three members have no
        /// explicit value, so they become 10, 11 and 12.
        /// </summary>
        public enum textoDigital { Ok = 0, Aguardando = 1, Erro = 2, TenteNovamente = 3, NONE = 4, NovaDigial = 5, RetireODedo = 6 ,LeituraRuim = 7,DigitaisDiferente=8,DigitalJaCadastrada=9,CadastroSucesso,qualidadeAbaixoMin,NovaDigialAtencao}

        /// <summary>
        /// It is static, so every instance shares it; cadastroDigital refuses a new finger once
        /// quantidadeDedosCadastrados reaches it.
        /// </summary>
        public static int numMaxCadastroDigitais = 10;

        /// <summary>
        /// These hold the drag state for the borderless window; cX and cY are the mouse position at
        /// the press, relative to the control that raised the event.
        /// </summary>
        private bool mover;
        private int cX;
        private int cY;
        /// <summary>
        /// This stays -1 until the first enrollment attempt; btSalvar reads -1 as "nothing
        /// attempted" and closes with Cancel.
        /// </summary>
        private int controleDePosicao = -1;
        private CamaBio cama;

        /// <summary>
        /// Slot n belongs to finger button n (0–9), and 0x7FFFFFFF marks an empty slot.
        /// </summary>
        public uint[] idsTemplates;

        /// <summary>
        /// On save this is set to the id in the lowest-numbered occupied slot; it stays 0 if no
        /// slot is occupied.
        /// </summary>
        public uint idHfir = 0;

        /// <summary>
        /// This is set while a finger click is being handled, so further finger clicks in the
        /// meantime are ignored.
        /// </summary>
        private bool cadastroOcupado = false;
        /// <summary>
        /// It goes up only after a finger is stored and down on deletion; the "delete all" button
        /// resets it to 0.
        /// </summary>
        private int quantidadeDedosCadastrados = 0;
        
        

        public Cadastro(CamaBio cama)
        {
            // InitializeComponent must run before limparTela, because limparTela writes to the
            // designer's controls.
            this.cama = cama;
            InitializeComponent();
            
            idsTemplates = new uint[10];
            for (int i = 0; i < 10; i++)
                idsTemplates[i] = CamaBio.VALOR_INVALIDO;
            
            limparTela();

        }
        /// <summary>
        /// This resets the three reading slots and hides the quality bar. Each new 600x400 Bitmap
        /// defaults to a transparent 32bpp ARGB image, so the PictureBox background shows through
        /// until a reading arrives.
        /// </summary>
        private void limparTela()
        {
            qualidadeBarra.Visible = false;
            qualidadeValor.Visible = false;

            setTexto(TextoMensagem, textoDigital.NONE);
            setTexto(TextoDigital1, textoDigital.Aguardando);
            setTexto(TextoDigital2, textoDigital.Aguardando);
            setTexto(TextoDigital3, textoDigital.Aguardando);
            picImage1.Image?.Dispose(); picImage1.Image = new Bitmap(600, 400);
            picImage2.Image?.Dispose(); picImage2.Image = new Bitmap(600, 400);
            picImage3.Image?.Dispose(); picImage3.Image = new Bitmap(600, 400);
            TextoQuali1.Text = "00%";
            TextoQuali2.Text = "00%";
            TextoQuali3.Text = "00%";
        }

        /// <summary>
        /// infoExtra carries a quality percentage or an error code, depending on the state. dedo is
        /// used only for CadastroSucesso. campoInfo, when given, receives the per-reading
        /// percentage. Any value written to qualidadeBarra must lie in the bar's range, which
        /// defaults to 0–100.
        /// </summary>
        private void setTexto(Label campo, textoDigital valor, int dedo = 0, int infoExtra = 0, Label campoInfo = null)
        {
            switch (valor)
            {
                case textoDigital.Ok:
                    campo.Text = "Ok!";
                    campo.ForeColor = Color.Green;
                    // A quality of exactly 0 skips this block, so the bar and text keep their
                    // previous values.
                    if (infoExtra != 0)
                    {
                        qualidadeBarra.Value = infoExtra;
                        if (campoInfo!=null)
                        campoInfo.Text = infoExtra.ToString() + "%";
                        qualidadeValor.Text = "Qualidade parcial: " + infoExtra.ToString() + "%";
                        qualidadeValor.Visible = true;
                        qualidadeBarra.Visible = true;
                    }
                    break;
                case textoDigital.Aguardando:
                    campo.Text = "Aguardando...";
                    campo.ForeColor = Color.Silver;
                    break;
                case textoDigital.Erro:
                    campo.Text = "Erro: Código:" + infoExtra.ToString();
                    campo.ForeColor = Color.Red;
                    break;
                case textoDigital.TenteNovamente:
                    campo.Text = "Tente Novamente";
                    campo.ForeColor = Color.Red;
                    break;
                case textoDigital.NONE:
                    campo.Text = "";
                    campo.ForeColor = Color.Black;
                    break;
                case textoDigital.NovaDigial:
                    campo.Text = "Coloque o dedo";
                    campo.ForeColor = Color.Black;
                    break;
                case textoDigital.NovaDigialAtencao:
                    campo.Text = "Recoloque o dedo melhorando a posição";
                    campo.ForeColor = Color.Black;
                    break;
                case textoDigital.RetireODedo:
                    campo.Text = "Retire o dedo";
                    campo.ForeColor = Color.Black;
                    break;
                case textoDigital.LeituraRuim:
                    campo.Text = "Leitura ruim";
                    // A bad reading blanks all three images, not just the one whose label is
                    // campo.
                    picImage1.Image?.Dispose(); picImage1.Image = new Bitmap(600, 400);
                    picImage2.Image?.Dispose(); picImage2.Image = new Bitmap(600, 400);
                    picImage3.Image?.Dispose(); picImage3.Image = new Bitmap(600, 400);
                    campo.ForeColor = Color.DarkRed;
                    break;
                case textoDigital.DigitaisDiferente:
                    campo.Text = "Digitais diferentes";
                    campo.ForeColor = Color.DarkRed;
                    break;
                case textoDigital.DigitalJaCadastrada:
                    campo.Text = "Digital já cadastrada";
                    campo.ForeColor = Color.DarkRed;
                    break;
                case textoDigital.qualidadeAbaixoMin:
                    campo.Text = "Qualidade baixa";
                    if (infoExtra != 0)
                    {
                        qualidadeBarra.Value = infoExtra;
                        if (campoInfo!=null)
                        campoInfo.Text = infoExtra.ToString() + "%";
                        qualidadeValor.Text = "Qualidade parcial: " + infoExtra.ToString() + "%";
                        qualidadeValor.Visible = true;
                        qualidadeBarra.Visible = true;
                    }
                    campo.ForeColor = Color.DarkRed;
                    break;
                case textoDigital.CadastroSucesso:
                    campo.Text = "Dedo "+ dedo.ToString() + " foi cadastrado";
                    // The thresholds are strict: 75 gives green, 60 gives orange, and 50 gives
                    // red.
                    if (infoExtra > 70)
                    {
                        campo.ForeColor = Color.Green;
                    }
                    else if (infoExtra > 50)
                    {
                        campo.ForeColor = Color.Orange;
                    }
                    else
                    {
                        campo.ForeColor = Color.Red;
                    }
                    qualidadeBarra.Value = infoExtra;
                    qualidadeValor.Text = "Qualidade final: " + infoExtra.ToString() +"%";
                    qualidadeValor.Visible = true;
                    qualidadeBarra.Visible = true;
                    break;


            }

            // The label is repainted at once, because callers keep the UI thread busy with Sleep
            // and capture loops that would otherwise delay painting.
            campo.Refresh();
        }

        #region Eventos
        private void btClose_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        private void btMin_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
        }

        #region Mover

        private void BarraTitulo_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                cX = e.X;
                cY = e.Y;
                mover = true;
            }
        }

        private void BarraTitulo_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                mover = false;
        }

        private void BarraTitulo_MouseMove(object sender, MouseEventArgs e)
        {
            if (mover)
            {
                // The window moves by the mouse's offset from the press point, adjusted by
                // panel1's position.
                this.Left += e.X - (cX - panel1.Left);
                this.Top += e.Y - (cY - panel1.Top);
            }
        }

        private void BarraTitulo_MouseLeave(object sender, EventArgs e)
        {
            // Leaving the bar ends the drag, so a button released outside it cannot leave the
            // window following the mouse.
            mover = false;
        }
        #endregion
        #endregion

        /// <summary>
        /// This returns 0 only when the merged template was stored and counted. It returns 257 when
        /// the limit is reached, cama's nonzero code on a capture or merge failure, and 15 when
        /// setIdsTemplates refuses the template.
        /// </summary>
        private uint cadastroDigital(int numeroDedo)
        {
            // The index is recorded before any check, so even a failed attempt makes btSalvar
            // return OK.
            controleDePosicao = numeroDedo;
            int quality = 0;
            uint resultado = 0;
            
            if (controleDePosicao >= 10  || quantidadeDedosCadastrados >= numMaxCadastroDigitais)
            {
                MessageBox.Show("Limite de digitais por usuário atingido.", "Falha ao cadastrar", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return UCBioAPI.Error.INIT_MAXFINGERFORENROLL;
            }

            

            uint hfir = 0;
            int templSize = 0;
            // Each reading contributes a 498-byte block, and templNew holds the three blocks one
            // after another.
            byte[] templ = new byte[498];
            byte[] templNew = new byte[498 * 3];


            // These three arrays are indexed together by the reading number i.
            Label[] txts = { TextoDigital1 ,TextoDigital2,TextoDigital3};
            PictureBox[] pics = { picImage1, picImage2, picImage3 };
            Label[] txtsInf = { TextoQuali1 ,TextoQuali2 ,TextoQuali3};

            limparTela();
            for (int i = 0; i < 3; i++)
            {
                setTexto(TextoMensagem, textoDigital.NovaDigial);
                // quality still holds the previous reading's value here, so a weak first or second
                // reading asks for a better placement next.
                if(i!=0&&quality < MetodosExportados.gMinQualidadeBioCad) 
                {
                    setTexto(TextoMensagem, textoDigital.NovaDigialAtencao);
                }
                Refresh();

               

                // The do-while with a pre-decrement makes exactly 10 capture calls at most. Each
                // failure shows "Leitura ruim" for one second.
                UInt32 tentativas = 10;
                do
                {
                    resultado = cama.capturaTemplate(5, pics[i].Handle, out hfir, out quality);
                    if (resultado != 0)
                    {
                        setTexto(txts[i], textoDigital.LeituraRuim);
                        Refresh();
                        Thread.Sleep(1000);
                        setTexto(txts[i], textoDigital.Aguardando);
                        Refresh();
                    }
                } while ((resultado != 0) && (--tentativas != 0));

                // After the retries run out, the whole enrollment stops, and the finger's slot and
                // counter are left untouched.
                if (resultado != 0)
                {
                    if(resultado == (uint)CodigosErro.ASO01_ERRO_LEITURA_BIO) 
                    {
                        setTexto(TextoMensagem, textoDigital.LeituraRuim);
                    }
                    else 
                    {
                        limparTela();
                        setTexto(TextoMensagem, textoDigital.Erro, 0, (int)resultado);
                    }
                    
                    return resultado;
                }


                    pics[i].Image?.Dispose(); pics[i].Image = new Bitmap(cama.getImagem(hfir));
                    cama.getTemplatesData(hfir, out templ, out templSize, false);
                    // The copy skips byte 0 of templ and puts 498 bytes at offset 498*i; for
                    // example, reading i=2 fills bytes 996–1493. templ must therefore hold at
                    // least 499 bytes.
                    Array.Copy(templ, 1, templNew, 498 * i, 498);

                if (i != 2)
                { setTexto(TextoMensagem, textoDigital.RetireODedo); }

                if (quality < MetodosExportados.gMinQualidadeBioCad)
                {
                    setTexto(txts[i], textoDigital.qualidadeAbaixoMin, 0, quality, txtsInf[i]);
                }
                else 
                {
                    setTexto(txts[i], textoDigital.Ok, 0, quality, txtsInf[i]);
                }
                
                // This polls every 50 ms until the finger is lifted, with no timeout, so the next
                // reading needs a fresh touch.
                Thread.Sleep(50);

                while (cama.haDedoLeitor())
                {
                    Thread.Sleep(50);
                }
            }

            // The three packed blocks are merged, together with a copy of the third image. On
            // success, hfir becomes the merged template's id and quality the final quality.
            resultado = cama.CriarTemplateParaRegistro(templNew, new Bitmap(pics[2].Image), out hfir, out quality);
            // Code 15 shows the low-quality text for two seconds; then the else branch below
            // replaces it and returns 15.
            if(resultado == (uint)CodigosErro.ASO01_ERRO_LEITURA_BIO) 
            {
                setTexto(TextoMensagem, textoDigital.qualidadeAbaixoMin);
                Thread.Sleep(2000);
            }
            if (resultado == 0) 
            {
                // When cama refuses the template, the method returns 15 so the caller leaves the
                // button uncoloured.
                if(!cama.setIdsTemplates(ref idsTemplates, controleDePosicao, hfir)) 
                {
                    setTexto(TextoMensagem, textoDigital.DigitalJaCadastrada);
                    return 15;
                }
            }
            else
            {
                setTexto(TextoMensagem, textoDigital.DigitaisDiferente);
                return resultado;
            }
            
            Refresh();
            quantidadeDedosCadastrados++;
            setTexto(TextoMensagem, textoDigital.CadastroSucesso, numeroDedo, quality);
            return 0;
        }
        /// <summary>
        /// The button stays disabled until the work ends. limparTela runs even if there was nothing
        /// to delete or the user answered No.
        /// </summary>
        private void btApagarTodasDigitais_Click(object sender, EventArgs e)
        {
            ((Button)sender).Enabled = false;
            Button[] cores = { bt_d0, bt_d1, bt_d2, bt_d3, bt_d4, bt_d5, bt_d6, bt_d7, bt_d8, bt_d9 };
            if (cama.CountIdsTemplates(idsTemplates) > 0)
            {
                if (MessageBox.Show("Deseja apagar todas as digitais?", "Confirmar exclusão", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    for (int x = 0; x < 10; x++)
                    {
                        cores[x].BackColor = Color.Gainsboro;
                        // Each of the ten slots is cleared through cama, and each button goes back
                        // to the grey of a finger with no enrollment.
                        cama.DeleteIdsTemplates(idsTemplates, x);
                    }
                    quantidadeDedosCadastrados = 0;
                }      
            }
            limparTela();
            ((Button)sender).Enabled = true;
        }

        private void msgInicial2_Click(object sender, EventArgs e)
        {

        }

        private void msgInicial1_Click(object sender, EventArgs e)
        {

        }

        private void TextoDigital2_Click(object sender, EventArgs e)
        {

        }

        private void picImage2_Click(object sender, EventArgs e)
        {

        }

        private void btSalvar_Click(object sender, EventArgs e)
        {
            // Any attempted enrollment leads to OK, even when every slot ended up empty; in that
            // case idHfir stays 0.
            if (controleDePosicao >= 0)
            {
                bool primeiro = true;
                for (int x = 0; x < 10; x++)
                {
                    if (idsTemplates[x] != CamaBio.VALOR_INVALIDO)
                    {
                        if (primeiro == true)
                        {
                            // Only the first occupied slot is passed the whole idsTemplates array;
                            // the later slots get null.
                            cama.setTemplateBuffer(idsTemplates[x],x, idsTemplates);
                            idHfir = idsTemplates[x];
                            primeiro = false;
                        }
                        else
                        {
                            cama.setTemplateBuffer(idsTemplates[x],x, null);
                        }
                    }
                }
                DialogResult = System.Windows.Forms.DialogResult.OK;
            }
            else { DialogResult = System.Windows.Forms.DialogResult.Cancel; }
            Close();
        }

        private void bt_Dedo_Click(object sender, EventArgs e)
        {
            Button bt_digital = ((Button)sender);
            // The finger index comes from the button caption, which is "0" to "9" in the designer.
            int numero_dedo = Convert.ToInt32(bt_digital.Text);
            if (cadastroOcupado == false)
            {
                cadastroOcupado = true;
                // An occupied slot offers deletion instead of a new capture, so re-enrolling a
                // finger takes two clicks: one to delete, one to enroll.
                if (cama.HaTempIdsTemplates(idsTemplates, numero_dedo))
                {
                    if (MessageBox.Show("Digital já cadastrada neste dedo." + Environment.NewLine +
                            "Deseja apagar esta digital?", "Confirmar exclusão", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        bt_digital.BackColor = Color.Gainsboro;
                        limparTela();
                        cama.DeleteIdsTemplates(idsTemplates, numero_dedo);
                        quantidadeDedosCadastrados--;
                    }
                }
                else
                {
                    // The button turns green only when cadastroDigital returns 0; any failure
                    // keeps its current colour.
                    if (cadastroDigital(numero_dedo) == 0)
                    {
                        bt_digital.BackColor = Color.LawnGreen;
                    }
                }

                cadastroOcupado = false;
            }
        }
    }
}
