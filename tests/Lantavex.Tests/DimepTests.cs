/*
 * Drives the Dimep driver end to end through lantavex's Main. Each test gets a fresh folder that
 * becomes both the current directory and the DIMEP_RELOGIOS location. The constructor writes
 * key.txt, an RSA key file under conf, and a clock state file named after the address and port.
 * Tests edit or delete these files to get a refused key or an absent clock. Rodar builds the
 * parameters for a model, runs one operation and returns the printed JSON, and Hora parses its
 * time field.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;
using Dimep = org.cesar.dmplight.watchComm.impl.printpoint;

namespace Lantavex.Tests
{
    /// <summary>O driver Dimep pelo Main, contra o relógio simulado (stand-in) numa pasta só deste teste.</summary>
    public class DimepTests : IDisposable
    {
        /// <summary>
        /// The field initializer runs before the constructor body, so antes holds the working
        /// directory from before the change and Dispose can restore it.
        /// </summary>
        readonly string pasta, antes = Directory.GetCurrentDirectory();

        public DimepTests()
        {
            pasta = Lantavex.Pasta();
            Environment.SetEnvironmentVariable("DIMEP_RELOGIOS", pasta);
            // The current directory is process-wide; this relies on the assembly-wide
            // DisableTestParallelization in Lantavex.cs. The relative paths below resolve inside
            // pasta.
            Directory.SetCurrentDirectory(pasta);
            Directory.CreateDirectory("conf");
            File.WriteAllText("key.txt", "CHAVE123\n");
            // The file name carries the 2 that Params sends as nro=2, and its two lines match the
            // ModuloRSA and ExpoenteRSA of the clock state below.
            File.WriteAllText("conf/CHAVE_2.txt", "C3A1F0E2\n010001\n");
            // DeslocamentoSegundos 3600 puts the clock one hour ahead of the computer, which the
            // GetTime test checks as 59 to 61 minutes.
            Relogio("{\"Chave\":\"CHAVE123\",\"ModuloRSA\":\"C3A1F0E2\",\"ExpoenteRSA\":\"010001\",\"Serial\":\"SN77\",\"DeslocamentoSegundos\":3600}");
        }

        public void Dispose() { Directory.SetCurrentDirectory(antes); }

        static void Relogio(string json) { File.WriteAllText("127.0.0.1_3001.json", json); }

        /// <summary>
        /// Every run starts at nsr=1; only the model line changes.
        /// </summary>
        static string Params(string modelo) { return "driver=Dimep\nip=127.0.0.1\nporta=3001\nnro=2\nnsr=1\nmodelo=" + modelo + "\n"; }

        static JObject Rodar(string op, string usuarios = null, string modelo = "printpoint", params string[] mais)
        {
            return Lantavex.Json(Params(modelo), op, usuarios, mais);
        }

        static DateTime Hora(JObject r) { return DateTime.ParseExact((string)r["time"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }

        [Fact]
        public void GetInfo_com_chave_RSA()
        {
            // With model printpoint3 the serial comes back from the clock, and the info object
            // carries no msg field.
            JObject info = (JObject)Rodar("GetInfo", null, "printpoint3")["info"];
            Assert.Equal("SN77", (string)info["SerialNumber"]);
            Assert.Null(info["msg"]);
        }

        [Fact]
        public void GetTime_le_o_relogio_do_equipamento()
        {
            Assert.InRange((Hora(Rodar("GetTime")) - DateTime.Now).TotalMinutes, 59, 61);
        }

        [Fact]
        public void SetTime_em_horas_e_falso_quando_o_relogio_recusa()
        {
            // -diff -2 sets the clock two hours behind the computer, so the next GetTime must land
            // between -121 and -119 minutes.
            Assert.True((bool)Rodar("SetTime", null, "Dimep_Smart671", "-diff", "-2")["result"]);
            Assert.InRange((Hora(Rodar("GetTime")) - DateTime.Now).TotalMinutes, -121, -119);
            // Once key.txt no longer matches the clock's Chave, SetTime must print false rather
            // than make Main fail.
            File.WriteAllText("key.txt", "OUTRA\n");
            Assert.False((bool)Rodar("SetTime", null, "printpoint", "-diff", "1")["result"]);
        }

        [Fact]
        public void SendUsers_sem_cartoes_inclui_e_lista_vazia_nao_falha()
        {
            JObject r = Rodar("SendUsers", "[{\"nome\":\"Bruno Lima\",\"pis\":\"10987654321\"}]");
            // result is 1 for one user and 0 for an empty list; both runs exit 0.
            Assert.Equal(1, (int)r["result"]);
            Assert.Equal("10987654321", (string)Rodar("GetUsers")["users"][0]["pis"]);
            Assert.Equal(0, (int)Rodar("SendUsers", "[]")["result"]);
        }

        [Fact]
        public void GetUsers_traz_os_cartoes_ativos_e_exclusao_remove()
        {
            // Card 222 is sent with ativo 0, so GetUsers lists only card 111. The later entry with
            // just the pis and tipo_operacao 3 removes the user.
            Rodar("SendUsers", "[{\"nome\":\"Ana\",\"pis\":\"12345678901\",\"nro_cartao\":[{\"nro\":\"111\"},{\"nro\":\"222\",\"ativo\":\"0\"}]}]");
            JArray users = (JArray)Rodar("GetUsers")["users"];
            Assert.Equal("Ana", (string)users[0]["nome"]);
            Assert.Equal("[{\"nro\":\"111\"}]", users[0]["nro_cartao"].ToString(Newtonsoft.Json.Formatting.None));
            Rodar("SendUsers", "[{\"pis\":\"12345678901\",\"tipo_operacao\":\"3\"}]");
            Assert.Empty((JArray)Rodar("GetUsers")["users"]);
        }

        [Fact]
        public void SendBio_resultado_por_template()
        {
            // Three templates give result 3 and one code each, in order: 0 for the Futronic pair
            // of fingers, 400 for vendor Xyz, and 134 for the Futronic template with only dedo1.
            JObject r = Rodar("SendBio", "[{\"pis\":\"1\",\"templates\":[{\"dedo1\":1,\"dedo2\":6,\"vendor\":\"Futronic\",\"template\":\"QUJD\"},"
                + "{\"dedo1\":2,\"dedo2\":7,\"vendor\":\"Xyz\",\"template\":\"QUJD\"},{\"dedo1\":3,\"vendor\":\"Futronic\",\"template\":\"QUJD\"}]}]");
            Assert.Equal(3, (int)r["result"]);
            Assert.Equal(new[] { 0, 400, 134 }, ((JArray)r["results"]).Select(x => (int)x["code"]));
        }

        [Fact]
        public void GetBio_devolve_o_template_que_volta_pelo_SendBio()
        {
            Rodar("SendBio", "[{\"pis\":\"10987654321\",\"templates\":[{\"dedo1\":2,\"dedo2\":7,\"vendor\":\"Futronic\",\"encode\":\"raw\",\"template\":\"FT#42;9a\"}]}]");
            // The pis is asked for with a leading zero, as 12 digits, and still matches the user
            // sent with 11.
            JObject r = Rodar("GetBio", "[{\"pis\":\"010987654321\"}]");
            Assert.Equal(1, (int)r["result"]);
            Assert.Equal("FT#42;9a", (string)r["users"][0]["templates"][0]["template"]);
            // GetBio's users array, fed straight back to SendBio, must be accepted with code 0, so
            // its output has the shape SendBio takes as input.
            JObject volta = Rodar("SendBio", r["users"].ToString());
            Assert.Equal(0, (int)volta["results"][0]["code"]);
        }

        [Fact]
        public void GetEvents_marcacoes_a_partir_do_nsr_e_o_proximo_nsr()
        {
            Rodar("SendUsers", "[{\"nome\":\"Ana\",\"pis\":\"12345678901\",\"nro_cartao\":[{\"nro\":\"111\"}]}]");
            // Marcar records a punch for card 111 directly on the clock and returns its nsr.
            // GetEvents maps the card back to Ana's pis and reports that nsr plus one as the next
            // to read.
            int nsr = Dimep.Relogio.Marcar("127.0.0.1", 3001, "111");
            JObject r = Rodar("GetEvents");
            Assert.Single((JArray)r["events"]);
            Assert.Equal(nsr, (int)r["events"][0]["nsr"]);
            Assert.Equal("12345678901", (string)r["events"][0]["pis"]);
            Assert.Equal(nsr + 1, (int)r["nsr"]);
        }

        [Fact]
        public void Sem_relogio_no_endereco_GetEvents_falha_e_mantem_o_nsr()
        {
            File.Delete("127.0.0.1_3001.json");
            // With the clock state file deleted, GetEvents gives result -2 and leaves nsr at the 1
            // from Params.
            JObject r = Rodar("GetEvents");
            Assert.Equal(-2, (int)r["result"]);
            Assert.Equal(1, (int)r["nsr"]);
        }

        [Fact]
        public void Sem_relogio_no_endereco_SendUsers_da_falha_para_cada_usuario()
        {
            File.Delete("127.0.0.1_3001.json");
            // Each user still gets its own failure code: 600 for the inclusion, and 700 for the
            // entry marked tipo_operacao 3.
            JObject r = Rodar("SendUsers", "[{\"nome\":\"Ana\",\"pis\":\"12345678901\"},{\"pis\":\"10987654321\",\"tipo_operacao\":\"3\"}]");
            Assert.Equal(new[] { 600, 700 }, ((JArray)r["results"]).Select(x => (int)x["code"]));
        }

        [Fact]
        public void Modo_servico_chama_onStart_e_no_sinal_onStop()
        {
            string p = Lantavex.Arquivo(pasta, "dummy.txt", "driver=Dummy\nnsr=1\n");
            // Runs the built lantavex assembly under mono as a separate process, so a real SIGTERM
            // can be sent to it without touching the test runner.
            var psi = new ProcessStartInfo("mono", "\"" + typeof(lantavex.Program).Assembly.Location + "\" -p \"" + p + "\" -op GetEvents -modo servico -v 3")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process proc = Process.Start(psi))
            {
                // Both streams are drained asynchronously before waiting, so a full pipe cannot
                // block the child process.
                var erro = proc.StandardError.ReadToEndAsync();
                var saida = proc.StandardOutput.ReadToEndAsync();
                Thread.Sleep(3000);
                // About three seconds after start, SIGTERM must lead to onStop and exit code 0
                // within ten seconds, with the Dummy event JSON still on stdout.
                Process.Start("kill", "-TERM " + proc.Id).WaitForExit();
                Assert.True(proc.WaitForExit(10000));
                Assert.Equal(0, proc.ExitCode);
                Assert.Contains("onStart: GetEvents", erro.Result);
                Assert.Contains("onStop", erro.Result);
                Assert.Equal("12312311151515", (string)JObject.Parse(saida.Result)["events"][0]["pis"]);
            }
        }
    }
}
