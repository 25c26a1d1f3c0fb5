/*
 * Exercises the UCBioAPI FastSearch base and the contactless smart card calls, using Api and the
 * helpers imported statically from Comum. DoisDedos builds a two-finger FIR for the search-base
 * test. The card tests turn the RF field on first and pass the Fabrica key with key A and LED
 * toggle mode.
 */
using System;
using System.Linq;
using RALTATRA.SDK.UCBioBSP;
using Xunit;
using static UCBioBSP.Tests.Comum;

namespace UCBioBSP.Tests
{
    /// <summary>As amostras da base FastSearch e o cartão sem contato, pela UCBioAPI.</summary>
    public class AmostrasECartaoTestes
    {
        static readonly UCBioAPI.SmartCard.AUTH_MODE KeyA = UCBioAPI.SmartCard.AUTH_MODE.KEYA;
        static readonly UCBioAPI.SmartCard.LED_MODE Led = UCBioAPI.SmartCard.LED_MODE.TOGGLE;
        /// <summary>
        /// Six 0xFF bytes, passed as the key for every authenticated call until a sector trailer is
        /// changed.
        /// </summary>
        static readonly byte[] Fabrica = { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };

        static UCBioAPI.Type.FIR_TEXTENCODE DoisDedos(string a, string b)
        {
            UCBioAPI.Type.FIR_TEXTENCODE guardado = Texto(a);
            UCBioAPI.Type.HFIR novo;
            // CreateTemplate builds a new FIR from Capturar(b) and the stored FIR of a, and the
            // result is encoded back to text; AddFIR then sees it as fingers 1 and 2.
            Ok(Api.CreateTemplate(Capturar(b), guardado, out novo, null));
            return Texto(novo);
        }

        /// <summary>
        /// Cada amostra do FIR acrescentado vira um FP_INFO (dedo e amostra dentro do FIR); na base, o mesmo
        /// dedo outra vez é a amostra seguinte.
        /// </summary>
        [Fact]
        public void AddFIR_expande_as_amostras_por_dedo()
        {
            UCBioAPI.FastSearch busca = new UCBioAPI.FastSearch(Api);
            Ok(busca.InitEngine());
            UCBioAPI.FastSearch.FP_INFO[] amostras;
            Ok(busca.AddFIR(DoisDedos("x1", "x2"), 7, out amostras));
            Assert.Equal(new[] { "7/1/0", "7/2/0" }, amostras.Select(a => a.ID + "/" + a.FingerID + "/" + a.SampleNumber));
            // Adding x1 again under ID 7 lists finger 1 as sample 0. CheckFpExist then finds
            // finger 1 sample 1 but no sample 1 for finger 2.
            Ok(busca.AddFIR(Texto("x1"), 7, out amostras));
            Assert.Equal(new[] { "7/1/0" }, amostras.Select(a => a.ID + "/" + a.FingerID + "/" + a.SampleNumber));
            bool existe;
            Ok(busca.CheckFpExist(new UCBioAPI.FastSearch.FP_INFO { ID = 7, FingerID = 1, SampleNumber = 1 }, out existe));
            Assert.True(existe);
            Ok(busca.CheckFpExist(new UCBioAPI.FastSearch.FP_INFO { ID = 7, FingerID = 2, SampleNumber = 1 }, out existe));
            Assert.False(existe);
        }

        [Fact]
        public void Cartao_serial_bloco_setor_e_valor()
        {
            UCBioAPI.SmartCard cartao = new UCBioAPI.SmartCard(Api);
            byte[] lido;
            Ok(cartao.RFPowerOn());
            Ok(cartao.ReadSerial(out lido));
            Assert.Equal(4, lido.Length);

            byte[] bloco = Enumerable.Range(100, 16).Select(i => (byte)i).ToArray();
            // Block 1 of sector 4 takes 16 bytes, 100 to 115, and must read back unchanged.
            Ok(cartao.WriteBlock(4, 1, bloco, Fabrica, KeyA, Led));
            Ok(cartao.ReadBlock(4, 1, out lido, Fabrica, KeyA, Led));
            Assert.Equal(bloco, lido);

            byte[] setor = Enumerable.Range(0, 64).Select(i => (byte)i).ToArray();
            // Here a sector is 64 bytes, four 16-byte blocks, written and read in one call.
            Ok(cartao.WriteSector(5, setor, Fabrica, KeyA, Led));
            Ok(cartao.ReadSector(5, out lido, Fabrica, KeyA, Led));
            Assert.Equal(setor, lido);

            uint valor;
            // The value block starts at 100, goes up by 25 and down by 5, and must read 120.
            Ok(cartao.PreValue(6, 0, 100, Fabrica, KeyA, Led));
            Ok(cartao.IncrementValue(6, 0, 25, Fabrica, KeyA, Led));
            Ok(cartao.DecrementValue(6, 0, 5, Fabrica, KeyA, Led));
            Ok(cartao.ReadValue(6, 0, out valor, Fabrica, KeyA, Led));
            Assert.Equal(120u, valor);
        }

        [Fact]
        public void Chave_errada_e_troca_de_chave_no_trailer()
        {
            UCBioAPI.SmartCard cartao = new UCBioAPI.SmartCard(Api);
            byte[] lido;
            byte[] nova = { 1, 2, 3, 4, 5, 6 };
            Ok(cartao.RFPowerOn());
            // Without key arguments the read fails with SMARTCARD_FUNCTION_FAILED, and lido comes
            // back as an empty array, not null.
            Assert.Equal((uint)UCBioAPI.Error.SMARTCARD_FUNCTION_FAILED, cartao.ReadBlock(8, 0, out lido));
            Assert.Empty(lido);

            // After this trailer write to block 3 of sector 8, key A is nova: Fabrica now fails
            // with key A, while key B still accepts Fabrica.
            Ok(cartao.WriteSectorTrailer(8, 3, null, nova, null, Fabrica, KeyA, Led));
            Assert.Equal((uint)UCBioAPI.Error.SMARTCARD_FUNCTION_FAILED, cartao.ReadBlock(8, 0, out lido, Fabrica, KeyA, Led));
            Ok(cartao.ReadBlock(8, 0, out lido, nova, KeyA, Led));
            Ok(cartao.ReadBlock(8, 0, out lido, Fabrica, UCBioAPI.SmartCard.AUTH_MODE.KEYB, Led));
            Ok(cartao.RFPowerOff());
            // Once the RF field is off, even the correct key fails.
            Assert.Equal((uint)UCBioAPI.Error.SMARTCARD_FUNCTION_FAILED, cartao.ReadBlock(8, 0, out lido, nova, KeyA, Led));
        }

        /// <summary>As trocas ISO 14443 pela UCBioAPI: cada resposta recortada ao tamanho que a SwitchCV devolve.</summary>
        [Fact]
        public void Trocas_ISO14443()
        {
            UCBioAPI.SmartCard cartao = new UCBioAPI.SmartCard(Api);
            byte[] resposta, serial;
            Ok(cartao.RFPowerOn());
            Ok(cartao.ReadSerial(out serial));
            Ok(cartao.ReqA(out resposta));
            Ok(cartao.Select(out resposta));
            // The first four bytes of the Select answer must equal the card serial.
            Assert.Equal(serial, resposta.Take(4));
            Ok(cartao.Rats(5, 1, out resposta));
            // The first byte of the RATS answer must equal the answer's length.
            Assert.Equal(resposta[0], resposta.Length);
            // Only the status of BlockFormat and Deselect is checked, not their answers.
            Ok(cartao.BlockFormat(0x0A, 1, new byte[] { 0x00, 0xB0, 0x00, 0x00, 0x00 }, out resposta));
            Ok(cartao.Deselect(1, out resposta));
        }
    }
}
