/*
 * Runs UCBioAPI operations end to end on the shared Api from Comum: init info, device listing and
 * open/close, capture and its FIR forms, Process, CreateTemplate, the match calls, Verify and
 * Enroll. Enroll runs both with an invisible window and through the Cadastro dialog, which a
 * second thread drives by clicking buttons by name. All tests share one open device and the
 * SPL_ASO15_DEDO variable that picks the finger on the sensor. The tests that change the init info
 * or close the device restore them before ending, so the others find the device open and the
 * timeout unchanged.
 */
using System;
using System.Linq;
using RALTATRA.SDK.UCBioBSP;
using Xunit;
using static UCBioBSP.Tests.Comum;

namespace UCBioBSP.Tests
{
    /// <summary>Os trabalhos da UCBioAPI de ponta a ponta: 002 -> SwitchCV -> 004 (CamaBio, Cadastro) -> SPL_ASO15.</summary>
    public class UCBioAPITestes
    {
        [Fact]
        public void Versao_e_informacoes_iniciais()
        {
            UCBioAPI.Type.VERSION versao;
            Ok(Api.GetVersion(out versao));
            UCBioAPI.Type.INIT_INFO_0 info;
            Ok(Api.GetInitInfo(out info));
            // The original timeout is kept so it can be put back, since Api is shared with the
            // other tests.
            uint original = info.DefaultTimeout;

            info.DefaultTimeout = 4000;
            Ok(Api.SetInitInfo(info));
            Ok(Api.GetInitInfo(out info));
            Assert.Equal(4000u, info.DefaultTimeout);
            // MaxFingersForEnroll is expected to stay 10 through the Set/Get round trip.
            Assert.Equal(10u, info.MaxFingersForEnroll);
            info.DefaultTimeout = original;
            Ok(Api.SetInitInfo(info));
        }

        [Fact]
        public void Lista_abre_e_fecha_o_dispositivo()
        {
            uint quant;
            short[] ids;
            UCBioAPI.Type.DEVICE_INFO_EX[] infos;
            Ok(Api.EnumerateDevice(out quant, out ids, out infos));
            // Exactly one device is expected, served by SPL_ASO15.dll.
            Assert.Equal(1u, quant);
            Assert.Equal("ASO15", infos[0].Name);
            Assert.Equal("SPL_ASO15.dll", infos[0].Dll);

            // Closing sets the opened ID to NONE, and a second close is rejected with
            // DEVICE_NOT_OPENED. Reopening with AUTO must pick the same ID, and a repeated open
            // gives DEVICE_ALREADY_OPENED, so the device ends open.
            Ok(Api.CloseDevice(ids[0]));
            Assert.Equal(UCBioAPI.Type.DEVICE_ID.NONE, Api.GetOpenedDeviceID());
            Assert.Equal((uint)UCBioAPI.Error.DEVICE_NOT_OPENED, Api.CloseDevice(ids[0]));
            Ok(Api.OpenDevice(UCBioAPI.Type.DEVICE_ID.AUTO));
            Assert.Equal(ids[0], Api.GetOpenedDeviceID());
            Assert.Equal((uint)UCBioAPI.Error.DEVICE_ALREADY_OPENED, Api.OpenDevice(UCBioAPI.Type.DEVICE_ID.AUTO));
        }

        [Fact]
        public void Informacoes_do_dispositivo_trazem_o_brilho_lido()
        {
            UCBioAPI.Type.DEVICE_INFO_0 info;
            Ok(Api.GetDeviceInfo(Api.GetOpenedDeviceID(), out info));
            Assert.Equal(100u, info.Brightness);
            Assert.True(info.ImageWidth > 0 && info.ImageHeight > 0);
        }

        [Fact]
        public void Leitura_ruim_falha_e_o_dedo_fica_no_sensor()
        {
            bool existe;
            UCBioAPI.Type.HFIR hFIR;
            // With the variable set to ruim, Capture returns VALIDITY_FAIL and leaves no handle,
            // yet CheckFinger still reports a finger until the variable is cleared.
            Dedo("ruim");
            Assert.Equal((uint)UCBioAPI.Error.VALIDITY_FAIL, Api.Capture(out hFIR));
            Assert.Null(hFIR);
            Ok(Api.CheckFinger(out existe));
            Assert.True(existe);
            Dedo("");
            Ok(Api.CheckFinger(out existe));
            Assert.False(existe);
        }

        [Fact]
        public void Captura_da_um_registro_de_499_bytes_com_o_cabecalho_e_o_texto()
        {
            UCBioAPI.Type.HFIR hFIR = Capturar("polegar");
            byte[] dados = Dados(hFIR);
            // One capture gives a 499-byte record whose first byte is 0, and the header's
            // DataLength must agree.
            Assert.Equal(499, dados.Length);
            Assert.Equal(0, dados[0]);

            UCBioAPI.Type.FIR_HEADER cabecalho;
            Ok(Api.GetHeaderFromHandle(hFIR, out cabecalho));
            Assert.Equal(499u, cabecalho.DataLength);

            UCBioAPI.Type.FIR_TEXTENCODE unicode, ansi;
            Ok(Api.GetTextFIRFromHandle(hFIR, out unicode, true));
            Ok(Api.GetTextFIRFromHandle(hFIR, out ansi, false));
            // The text form is Base64 of the raw data. The Unicode and ANSI requests give the same
            // string, with the ANSI one flagged as not wide.
            Assert.Equal(dados, Convert.FromBase64String(unicode.TextFIR));
            Assert.Equal(unicode.TextFIR, ansi.TextFIR);
            Assert.False(ansi.IsWideChar);
        }

        [Fact]
        public void Processar_guarda_o_FIR_recebido()
        {
            UCBioAPI.Type.FIR_TEXTENCODE texto = Texto("anelar");
            UCBioAPI.Type.HFIR processado;
            Ok(Api.Process(texto, out processado));
            // Process on a text FIR yields a new handle whose data is exactly the decoded Base64.
            Assert.Equal(Convert.FromBase64String(texto.TextFIR), Dados(processado));
        }

        /// <summary>O buffer circular dá a volta: o cadastro na posição reusada não traz os dedos da pessoa que estava nela.</summary>
        [Fact]
        public void Posicao_reusada_do_buffer_traz_so_o_novo_template()
        {
            UCBioAPI.Type.FIR_TEXTENCODE guardado = Texto("polegar");
            UCBioAPI.Type.HFIR pessoa, processado, novo;
            Ok(Api.CreateTemplate(Capturar("indicador"), guardado, out pessoa, null));
            UCBioAPI.Type.FIR_TEXTENCODE medio = Texto("medio");
            // Process is repeated until the handle just issued is one before pessoa's, modulo 100.
            // For example, if pessoa is 7 the loop stops once a handle such as 6 is issued, so the
            // next allocation falls on 7.
            do Ok(Api.Process(medio, out processado)); while ((processado.hFIR + 1) % 100 != pessoa.hFIR);

            Dedo("anelar");
            UCBioAPI.Type.WINDOW_OPTION invisivel = new UCBioAPI.Type.WINDOW_OPTION { WindowStyle = UCBioAPI.Type.WINDOW_STYLE.INVISIBLE };
            // Enroll with no stored FIR and an invisible window captures anelar. It must land on
            // pessoa's reused handle number and hold one 499-byte record, not pessoa's two
            // fingers.
            Ok(Api.Enroll((UCBioAPI.Type.INPUT_FIR)null, out novo, null, UCBioAPI.Type.TIMEOUT.DEFAULT, null, invisivel));
            Assert.Equal(pessoa.hFIR, novo.hFIR);
            Assert.Equal(499, Dados(novo).Length);
        }

        [Fact]
        public void CreateTemplate_junta_os_dedos_do_guardado_e_da_captura()
        {
            UCBioAPI.Type.FIR_TEXTENCODE guardado = Texto("polegar");
            UCBioAPI.Type.HFIR novo;
            Ok(Api.CreateTemplate(Capturar("indicador"), guardado, out novo, null));
            byte[] dados = Dados(novo);
            // The merged FIR is two 499-byte records back to back, and their first bytes at
            // offsets 0 and 499 must differ.
            Assert.Equal(2 * 499, dados.Length);
            Assert.NotEqual(dados[0], dados[499]);
        }

        /// <summary>As três formas de INPUT_FIR (handle, FIR completo, texto Unicode e ANSI) comparadas entre si.</summary>
        [Fact]
        public void VerifyMatch_e_VerifyMatchEx_conferem_o_mesmo_dedo_em_todas_as_formas()
        {
            UCBioAPI.Type.HFIR handle = Capturar("medio");
            UCBioAPI.Type.FIR completo;
            Ok(Api.GetFIRFromHandle(handle, out completo));
            UCBioAPI.Type.FIR_TEXTENCODE ansi;
            Ok(Api.GetTextFIRFromHandle(handle, out ansi, false));
            // completo is the raw FIR and ansi the non-wide text of one capture; mesmo and outro
            // are fresh Unicode captures of the same finger and of another.
            UCBioAPI.Type.FIR_TEXTENCODE mesmo = Texto("medio"), outro = Texto("minimo");

            bool confere;
            Ok(Api.VerifyMatch(completo, mesmo, out confere, null));
            Assert.True(confere);
            Ok(Api.VerifyMatch(ansi, mesmo, out confere, new UCBioAPI.Type.FIR_PAYLOAD()));
            Assert.True(confere);
            Ok(Api.VerifyMatch(completo, outro, out confere, null));
            Assert.False(confere);
            // VerifyMatchEx with a default MATCH_OPTION_0 must agree with VerifyMatch, with the
            // arguments in either order.
            Ok(Api.VerifyMatchEx(ansi, mesmo, out confere, null, new UCBioAPI.Type.MATCH_OPTION_0()));
            Assert.True(confere);
            Ok(Api.VerifyMatchEx(outro, completo, out confere, null, new UCBioAPI.Type.MATCH_OPTION_0()));
            Assert.False(confere);
        }

        [Fact]
        public void VerifyMatch_com_handle_sem_template_devolve_erro()
        {
            bool confere;
            // A handle with no template behind it must fail with INVALID_HANDLE and leave confere
            // false.
            uint retorno = Api.VerifyMatch(new UCBioAPI.Type.HFIR(5000), Texto("polegar"), out confere, null);
            Assert.Equal((uint)UCBioAPI.Error.INVALID_HANDLE, retorno);
            Assert.False(confere);
        }

        [Fact]
        public void VerifyMatch_com_texto_vazio_devolve_erro()
        {
            UCBioAPI.Type.FIR_TEXTENCODE polegar = Texto("polegar");
            UCBioAPI.Type.FIR_TEXTENCODE vazio = new UCBioAPI.Type.FIR_TEXTENCODE { IsWideChar = true, TextFIR = "" };
            bool confere;
            Ok(Api.VerifyMatch(polegar, polegar, out confere, null));
            Assert.True(confere);
            // An empty TextFIR is rejected with INVALID_HANDLE in either position, while the
            // non-empty text still matches itself.
            Assert.Equal((uint)UCBioAPI.Error.INVALID_HANDLE, Api.VerifyMatch(polegar, vazio, out confere, null));
            Assert.False(confere);
            Assert.Equal((uint)UCBioAPI.Error.INVALID_HANDLE, Api.VerifyMatch(vazio, polegar, out confere, null));
            Assert.False(confere);
        }

        [Fact]
        public void Verify_captura_e_compara_com_o_guardado()
        {
            UCBioAPI.Type.FIR_TEXTENCODE guardado = Texto("polegar");
            bool confere;
            // Verify captures from the sensor itself, so the finger is set through the variable
            // just before each call.
            Dedo("polegar");
            Ok(Api.Verify(guardado, out confere, null));
            Assert.True(confere);
            Dedo("indicador");
            Ok(Api.Verify(guardado, out confere, null));
            Assert.False(confere);
        }

        /// <summary>Cadastra dois dedos no diálogo, apaga um e salva: o novo FIR traz só o dedo que ficou.</summary>
        [Fact]
        public void Enroll_pelo_dialogo_cadastra_apaga_e_salva()
        {
            UCBioAPI.Type.HFIR novo;
            // On the helper thread, bt_d1 gets polegar and bt_d2 gets indicador. bt_d1 is then
            // deleted after answering Yes to the question box, and btSalvar saves with only
            // indicador left.
            uint retorno = Cadastrar(tela =>
            {
                Dedo("polegar");
                Clicar(tela, "bt_d1");
                Dedo("indicador");
                Clicar(tela, "bt_d2");
                ClicarESim(tela, "bt_d1");
                Clicar(tela, "btSalvar");
            }, out novo);
            Ok(retorno);

            // One record remains, and its first byte is 2, matching bt_d2; it must still match a
            // fresh indicador capture.
            byte[] dados = Dados(novo);
            Assert.Equal(499, dados.Length);
            Assert.Equal(2, dados[0]);
            bool confere;
            Ok(Api.VerifyMatch(novo, Texto("indicador"), out confere, null));
            Assert.True(confere);
        }

        [Fact]
        public void Enroll_recusa_o_mesmo_dedo_em_outro_botao()
        {
            string mensagem = null;
            UCBioAPI.Type.HFIR novo;
            uint retorno = Cadastrar(tela =>
            {
                Dedo("anelar");
                // The same anelar goes under bt_d3 and then bt_d4. The dialog message is read
                // between clicks through Invoke on the dialog's own thread.
                Clicar(tela, "bt_d3");
                Clicar(tela, "bt_d4");
                mensagem = Comum.Texto(tela, "TextoMensagem");
                Clicar(tela, "btSalvar");
            }, out novo);
            Ok(retorno);

            // The message must contain cadastrada, and only the bt_d3 record, with first byte 3,
            // is saved.
            Assert.Contains("cadastrada", mensagem);
            byte[] dados = Dados(novo);
            Assert.Equal(499, dados.Length);
            Assert.Equal(3, dados[0]);
        }

        [Fact]
        public void Enroll_fechado_sem_cadastrar_e_cancelado()
        {
            UCBioAPI.Type.HFIR novo;
            // Closing the dialog without saving returns USER_CANCEL and no handle.
            uint retorno = Cadastrar(tela => Clicar(tela, "btClose"), out novo);
            Assert.Equal((uint)UCBioAPI.Error.USER_CANCEL, retorno);
            Assert.Null(novo);
        }
    }
}
