/*
 * Exercises the export, audit image and FastSearch parts of UCBioAPI through the shared Api from
 * Comum, whose device is already open when the class is first used. Before each capture the finger
 * on the sensor is chosen through the SPL_ASO15_DEDO variable, a process-wide setting that every
 * capture here depends on. DoisDedos builds two-finger FIRs by merging a stored text FIR with a
 * fresh capture, and the export and FastSearch tests then check that finger IDs 1 and 2 come out
 * in that merge order. Each return code goes through Ok, which compares error descriptions, so a
 * failure shows readable text instead of a bare number.
 */
using System;
using System.IO;
using System.Linq;
using RALTATRA.SDK.UCBioBSP;
using Xunit;
using static UCBioBSP.Tests.Comum;

namespace UCBioBSP.Tests
{
    /// <summary>Exportação, imagem de auditoria e a busca 1:N (FastSearch) da UCBioAPI sobre a Cama.</summary>
    public class ExportFastSearchTestes
    {
        /// <summary>Um FIR de uma pessoa com dois dedos (índices 0 e 1 da Cama).</summary>
        static UCBioAPI.Type.HFIR DoisDedos(string primeiro, string segundo)
        {
            // The first finger is captured and turned into text before the second is captured, so
            // CreateTemplate adds the new capture after the stored one; the later assertions see
            // them as finger IDs 1 and 2.
            UCBioAPI.Type.FIR_TEXTENCODE guardado = Texto(primeiro);
            UCBioAPI.Type.HFIR novo;
            Ok(Api.CreateTemplate(Capturar(segundo), guardado, out novo, null));
            return novo;
        }

        [Fact]
        public void Exporta_e_importa_os_templates_de_cada_dedo()
        {
            UCBioAPI.Type.HFIR pessoa = DoisDedos("polegar", "indicador");
            UCBioAPI.Export export = new UCBioAPI.Export(Api);
            UCBioAPI.Export.EXPORT_DATA dados;
            // The assertions below expect one FingerInfo entry per finger in the FIR, in merge
            // order, with the second finger's template data 498 bytes long.
            Ok(export.FIRToTemplate(pessoa, out dados, UCBioAPI.Type.TEMPLATE_TYPE.SIZE400));
            Assert.Equal(2, dados.FingerNum);
            Assert.Equal(new byte[] { 1, 2 }, dados.FingerInfo.Select(d => d.FingerID).ToArray());
            Assert.Equal(498, dados.FingerInfo[1].Template[0].Data.Length);

            UCBioAPI.Type.HFIR importado;
            Ok(export.ImportDataToFIR(dados, UCBioAPI.Type.FIR_PURPOSE.VERIFY, out importado));
            // Round trip: the imported FIR must equal the original byte for byte, and a fresh
            // capture of the first finger must still match it.
            Assert.Equal(Dados(pessoa), Dados(importado));
            bool confere;
            Ok(Api.VerifyMatch(Capturar("polegar"), importado, out confere, null));
            Assert.True(confere);
        }

        [Fact]
        public void Imagem_de_auditoria_da_captura()
        {
            UCBioAPI.Export.EXPORT_AUDIT_DATA auditoria;
            Ok(new UCBioAPI.Export(Api).AuditFIRToImage(Capturar("medio"), out auditoria));
            byte[] imagem = auditoria.AuditData[0].Image[0].Data;
            // The image is checked as one byte per pixel, so width times height must equal its
            // length; the Distinct check rules out an image made of one repeated value.
            Assert.Equal(auditoria.ImageWidth * auditoria.ImageHeight, (uint)imagem.Length);
            Assert.True(imagem.Distinct().Count() > 1);
        }

        [Fact]
        public void FastSearch_acha_remove_conta_salva_e_carrega()
        {
            UCBioAPI.FastSearch busca = new UCBioAPI.FastSearch(Api);
            Ok(busca.InitEngine());
            UCBioAPI.FastSearch.FP_INFO[] amostras;
            // User 1 gets two fingers, and the returned samples carry finger IDs in the order
            // DoisDedos merged them.
            Ok(busca.AddFIR(DoisDedos("polegar", "indicador"), 1, out amostras));
            Assert.Equal(new byte[] { 1, 2 }, amostras.Select(a => a.FingerID).ToArray());
            Ok(busca.AddFIR(Texto("medio"), 2, out amostras));
            Ok(busca.AddFIR(DoisDedos("anelar", "minimo"), 3, out amostras));

            UCBioAPI.FastSearch.FP_INFO achado;
            // Each tuple is finger name, expected user ID and expected finger ID; for example,
            // indicador was the second finger added for user 1, so it must identify as ID 1 with
            // FingerID 2.
            foreach (var esperado in new[] { Tuple.Create("polegar", 1u, 1), Tuple.Create("indicador", 1u, 2), Tuple.Create("medio", 2u, 1), Tuple.Create("anelar", 3u, 1), Tuple.Create("minimo", 3u, 2) })
            {
                Ok(busca.Identify(Texto(esperado.Item1), 5, out achado, null));
                Assert.Equal(esperado.Item2, achado.ID);
                Assert.Equal(esperado.Item3, achado.FingerID);
            }
            Assert.Equal((uint)UCBioAPI.Error.FASTSEARCH_IDENTIFY_FAIL, busca.Identify(Texto("mindinho esquerdo"), 5, out achado, null));

            // Five fingers were added (2 + 1 + 2). Removing finger 2 of user 1 and both fingers of
            // user 3 leaves 2, and a second removal of user 3 reports FASTSEARCH_NOUSER_EXIST.
            Ok(busca.RemoveFp(new UCBioAPI.FastSearch.FP_INFO { ID = 1, FingerID = 2 }));
            Ok(busca.RemoveUser(3));
            Assert.Equal((uint)UCBioAPI.Error.FASTSEARCH_NOUSER_EXIST, busca.RemoveUser(3));
            uint quant;
            Ok(busca.GetFpCount(out quant));
            Assert.Equal(2u, quant);

            // The database is saved to a unique temp file, cleared to zero, loaded back and the
            // file deleted. Loading the deleted path at the end must then fail with
            // FASTSEARCH_LOAD_DB.
            string arquivo = Path.Combine(Path.GetTempPath(), "fastsearch-" + Guid.NewGuid() + ".db");
            Ok(busca.SaveDBToFile(arquivo));
            Ok(busca.ClearDB());
            Ok(busca.GetFpCount(out quant));
            Assert.Equal(0u, quant);
            Ok(busca.LoadDBFromFile(arquivo));
            File.Delete(arquivo);
            Ok(busca.Identify(Texto("medio"), 5, out achado, null));
            Assert.Equal(2u, achado.ID);
            // indicador was removed before saving, so the reloaded database must not find it,
            // which shows the file holds the state after removal.
            Assert.Equal((uint)UCBioAPI.Error.FASTSEARCH_IDENTIFY_FAIL, busca.Identify(Texto("indicador"), 5, out achado, null));
            Assert.Equal((uint)UCBioAPI.Error.FASTSEARCH_LOAD_DB, busca.LoadDBFromFile(arquivo));
        }

        /// <summary>O callback é chamado a cada digital comparada e STOP interrompe a busca.</summary>
        [Fact]
        public void FastSearch_identifica_com_callback_e_para_no_STOP()
        {
            UCBioAPI.FastSearch busca = new UCBioAPI.FastSearch(Api);
            Ok(busca.InitEngine());
            UCBioAPI.FastSearch.FP_INFO[] amostras;
            Ok(busca.AddFIR(Texto("polegar"), 1, out amostras));
            Ok(busca.AddFIR(Texto("medio"), 2, out amostras));

            int chamadas = 0;
            // resposta is captured by the lambda, so changing it later changes what the callback
            // returns without building a new callback.
            uint resposta = UCBioAPI.FastSearch.CALLBACK_RETURN.OK;
            UCBioAPI.FastSearch.CALLBACK_INFO_0 callback = new UCBioAPI.FastSearch.CALLBACK_INFO_0();
            callback.CallBackFunction = (ref UCBioAPI.FastSearch.CALLBACK_PARAM_0 parametro, IntPtr usuario) =>
            {
                chamadas++;
                Assert.Equal(2u, parametro.TotalCount);
                return resposta;
            };
            UCBioAPI.FastSearch.FP_INFO achado;
            Ok(busca.Identify(Texto("medio"), 5, out achado, callback));
            Assert.Equal(2u, achado.ID);
            // Two enrolled fingerprints give two calls, one per comparison.
            Assert.Equal(2, chamadas);

            // With STOP the next search ends after one more call, for a total of 3, and Identify
            // returns FASTSEARCH_IDENTIFY_STOP.
            resposta = UCBioAPI.FastSearch.CALLBACK_RETURN.STOP;
            Assert.Equal((uint)UCBioAPI.Error.FASTSEARCH_IDENTIFY_STOP, busca.Identify(Texto("medio"), 5, out achado, callback));
            Assert.Equal(3, chamadas);
        }
    }
}
