using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using RALTATRA.SDK.UCBioBSP;

namespace UCBioBSP.Tests
{
    /// <summary>
    /// O módulo como o exemplo o monta: a SwitchCV carregada uma vez e o sensor (o stand-in SPL_ASO15) aberto.
    /// O dedo posto no sensor é o da variável SPL_ASO15_DEDO.
    /// </summary>
    static class Comum
    {
        public static readonly UCBioAPI Api;

        static Comum()
        {
            SwitchCV.Carregador.Carregar();
            Api = new UCBioAPI();
            Api.OpenDevice(UCBioAPI.Type.DEVICE_ID.AUTO);
        }

        public static void Dedo(string nome)
        {
            Environment.SetEnvironmentVariable("SPL_ASO15_DEDO", nome);
        }

        public static UCBioAPI.Type.HFIR Capturar(string dedo)
        {
            Dedo(dedo);
            UCBioAPI.Type.HFIR hFIR;
            Ok(Api.Capture(out hFIR));
            return hFIR;
        }

        /// <summary>Uma captura do dedo como FIR em texto (Unicode), a forma que sobrevive ao buffer da Cama.</summary>
        public static UCBioAPI.Type.FIR_TEXTENCODE Texto(string dedo)
        {
            return Texto(Capturar(dedo));
        }

        public static UCBioAPI.Type.FIR_TEXTENCODE Texto(UCBioAPI.Type.HFIR hFIR)
        {
            UCBioAPI.Type.FIR_TEXTENCODE texto;
            Ok(Api.GetTextFIRFromHandle(hFIR, out texto, true));
            return texto;
        }

        public static byte[] Dados(UCBioAPI.Type.HFIR hFIR)
        {
            UCBioAPI.Type.FIR fir;
            Ok(Api.GetFIRFromHandle(hFIR, out fir));
            return fir.Data;
        }

        public static void Ok(uint retorno)
        {
            Xunit.Assert.Equal(UCBioAPI.Error.GetErrorDescription(UCBioAPI.Error.NONE), UCBioAPI.Error.GetErrorDescription(retorno));
        }

        /// <summary>
        /// Enroll com o diálogo de cadastro aberto; enquanto ele está na tela, uma outra thread faz os passos de
        /// quem o usa (cliques nos botões pelo nome).
        /// </summary>
        public static uint Cadastrar(Action<Form> passos, out UCBioAPI.Type.HFIR novo)
        {
            Exception erro = null;
            Thread pessoa = new Thread(() =>
            {
                try
                {
                    Form tela = null;
                    while (tela == null || !tela.Visible)
                    {
                        Thread.Sleep(50);
                        tela = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "Cadastro");
                    }
                    passos(tela);
                }
                catch (Exception ex) { erro = ex; }
            });
            pessoa.Start();
            uint retorno = Api.Enroll(out novo, null);
            pessoa.Join();
            if (erro != null) throw erro;
            return retorno;
        }

        public static void Clicar(Form tela, string botao)
        {
            tela.Invoke((MethodInvoker)delegate { ((Button)tela.Controls.Find(botao, true)[0]).PerformClick(); });
        }

        /// <summary>Clica num botão que pergunta (MessageBox) e responde Sim.</summary>
        public static void ClicarESim(Form tela, string botao)
        {
            IAsyncResult clique = tela.BeginInvoke((MethodInvoker)delegate { ((Button)tela.Controls.Find(botao, true)[0]).PerformClick(); });
            Form pergunta = null;
            while (pergunta == null)
            {
                Thread.Sleep(50);
                pergunta = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != tela && f.Visible);
            }
            pergunta.Invoke((MethodInvoker)delegate { pergunta.DialogResult = DialogResult.Yes; });
            tela.EndInvoke(clique);
        }

        public static string Texto(Form tela, string controle)
        {
            return (string)tela.Invoke((Func<string>)(() => tela.Controls.Find(controle, true)[0].Text));
        }
    }
}
