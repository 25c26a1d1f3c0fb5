/*
 * Runs both Topdata drivers through lantavex's Main against simulated clocks kept as JSON files in
 * one folder that TOPDATA_RELOGIOS points to. Novo writes a clock file on the next unused port and
 * returns matching parameters, so each test works on clocks of its own. The porta field remembers
 * that port for direct punches and for building an address with no clock. U builds user entries
 * and De finds a user's result by identifier. Drivers pairs each driver with its identifier field,
 * pis or cpf.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lantavex.Tests
{
    /// <summary>Topdata1510 e Topdata671 pelo Main do lantavex, contra o relógio simulado do stand-in Sdk_Inner_Rep.</summary>
    public class TopdataTests
    {
        /// <summary>
        /// Static, so the folder is created once for the class and every clock file lands in it.
        /// </summary>
        static readonly string pasta = Lantavex.Pasta();
        /// <summary>
        /// Static and only ever incremented, so each Novo call in any test gets a port no earlier
        /// call used.
        /// </summary>
        static int ultimaPorta = 3100;
        int porta;

        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one; it always sets
        /// the same folder.
        /// </summary>
        public TopdataTests() { Environment.SetEnvironmentVariable("TOPDATA_RELOGIOS", pasta); }

        /// <summary>Instala um relógio simulado novo (chave "k1") e devolve os parâmetros do lantavex para ele.</summary>
        string Novo(string driver, string estado = "", string chave = "k1")
        {
            porta = ++ultimaPorta;
            // Portaria is 671 for Topdata671 and 1510 otherwise. estado is pasted inside the
            // object, so it must begin with a comma.
            File.WriteAllText(Path.Combine(pasta, "127.0.0.1_" + porta + ".json"),
                "{\"Chave\":\"k1\",\"Portaria\":\"" + (driver == "Topdata671" ? "671" : "1510") + "\"" + estado + "}");
            // chave must equal the clock's k1 for calls to succeed, as the wrong-key test shows;
            // cpf, codigo=7 and nsr=1 are the same for every clock.
            return "driver=" + driver + "\nip=127.0.0.1\nporta=" + porta + "\ncpf=111.444.777-35\nchave=" + chave + "\ncodigo=7\nnsr=1\n";
        }

        static string U(string k, string id, string nome, string codigo, string mais = "")
        {
            // k is the name of the identifier field. mais is appended raw, so it must start with a
            // comma.
            return "{\"nome\":\"" + nome + "\",\"" + k + "\":\"" + id + "\",\"codigo\":\"" + codigo + "\"" + mais + "}";
        }

        /// <summary>
        /// Matches by identifier rather than by position; Single throws if the identifier appears
        /// in no result or in several.
        /// </summary>
        static JToken De(JObject r, string k, string id) { return r["results"].Single(x => (string)x[k] == id); }

        static DateTime Hora(JObject r) { return DateTime.ParseExact((string)r["time"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }

        /// <summary>
        /// Each row gives the driver, its identifier field and a sample identifier for that field.
        /// </summary>
        public static IEnumerable<object[]> Drivers = new[] {
            new object[] { "Topdata1510", "pis", "12345678919" },
            new object[] { "Topdata671", "cpf", "52998224725" } };

        [Theory, InlineData("Topdata1510"), InlineData("Topdata671")]
        public void GetInfo_le_o_relogio(string d)
        {
            // Papel 2 in the clock state is reported as printer "Sem papel".
            JToken info = Lantavex.Json(Novo(d, ",\"Firmware\":\"2.5.1\",\"Papel\":2"), "GetInfo")["info"];
            Assert.Equal("2.5.1", (string)info["firmware"]);
            Assert.Equal("Sem papel", (string)info["printer"]);
        }

        [Theory, InlineData("Topdata1510"), InlineData("Topdata671")]
        public void GetTime_le_a_hora_do_relogio(string d)
        {
            // DeslocamentoSegundos -7200 puts the clock two hours behind, so the read time must
            // fall between 5 seconds before and 1 second after now minus two hours.
            DateTime t = Hora(Lantavex.Json(Novo(d, ",\"DeslocamentoSegundos\":-7200"), "GetTime"));
            Assert.InRange((DateTime.Now.AddHours(-2) - t).TotalSeconds, -1, 5);
        }

        [Theory, InlineData("Topdata1510"), InlineData("Topdata671")]
        public void SetTime_poe_o_relogio_na_hora_do_computador_mais_diff_horas(string d)
        {
            string p = Novo(d, ",\"DeslocamentoSegundos\":-7200");
            // diff 3 sets the clock three hours ahead of the computer, whatever its earlier -2 h
            // offset was.
            Assert.True((bool)Lantavex.Json(p, "SetTime", null, "-diff", "3")["result"]);
            Assert.InRange((DateTime.Now.AddHours(3) - Hora(Lantavex.Json(p, "GetTime"))).TotalSeconds, -1, 5);
            // After the time change, the first event's AFD line must have 4 as its tenth
            // character.
            Assert.Equal("4", ((string)Lantavex.Json(p, "GetEvents")["events"][0]["afd"]).Substring(9, 1));
        }

        [Theory, MemberData(nameof(Drivers))]
        public void GetUsers_devolve_o_que_foi_enviado(string d, string k, string a)
        {
            string p = Novo(d);
            // codigo 11 comes back as the first card number. The display name is the full name cut
            // to 15 characters, "Ana Maria de So".
            Lantavex.Json(p, "SendUsers", "[" + U(k, a, "Ana Maria de Souza Lima", "11", ",\"senha\":\"4321\"") + "]");
            JToken u = Lantavex.Json(p, "GetUsers")["users"].Single();
            Assert.Equal(a, (string)u[k]);
            Assert.Equal("Ana Maria de Souza Lima", (string)u["nome"]);
            Assert.Equal("Ana Maria de So", (string)u["nome_exibicao"]);
            Assert.Equal("4321", (string)u["senha"]);
            Assert.Equal("11", (string)u["nro_cartao"][0]["nro"]);
        }

        [Theory, InlineData("Topdata1510", "pis", "12345678919", "98765432109", "99999999999")]
        [InlineData("Topdata671", "cpf", "52998224725", "93541134780", "98765432100")]
        public void SendUsers_altera_e_exclui_com_o_resultado_do_relogio_para_cada_usuario(string d, string k, string a, string b, string c)
        {
            string p = Novo(d);
            // result is 2 for the two new users.
            Assert.Equal(2, (int)Lantavex.Json(p, "SendUsers", "[" + U(k, a, "Ana", "11") + "," + U(k, b, "Bruno", "12") + "]")["result"]);
            // Ana is resent with the new codigo 21, and Bruno is removed with tipo_operacao 3.
            // Caio is marked tipo excluir and was never sent, so he gets 700 and is not added.
            // GetUsers then holds only Ana, with card 21.
            JObject r = Lantavex.Json(p, "SendUsers", "[" + U(k, a, "Ana", "21") + "," + U(k, b, "Bruno", "12", ",\"tipo_operacao\":\"3\"")
                                                      + "," + U(k, c, "Caio", "13", ",\"tipo\":\"excluir\"") + "]");
            Assert.Equal(3, r["results"].Count());
            Assert.Equal(0, (int)De(r, k, a)["code"]);
            Assert.Equal(0, (int)De(r, k, b)["code"]);
            Assert.Equal(700, (int)De(r, k, c)["code"]);
            Assert.Equal(new[] { "21" }, Lantavex.Json(p, "GetUsers")["users"].Select(u => (string)u["nro_cartao"][0]["nro"]));
        }

        [Theory, MemberData(nameof(Drivers))]
        public void SendUsers_exclusao_so_com_o_identificador_nao_da_falha_de_inclusao(string d, string k, string a)
        {
            string p = Novo(d);
            Lantavex.Json(p, "SendUsers", "[" + U(k, a, "Ana", "11") + "]");
            // The entry has only the identifier and tipo_operacao 3; the missing nome and codigo
            // must not turn into a failed inclusion.
            JObject r = Lantavex.Json(p, "SendUsers", "[{\"" + k + "\":\"" + a + "\",\"tipo_operacao\":\"3\"}]");
            Assert.Equal(new[] { 0 }, r["results"].Select(x => (int)x["code"]));
            Assert.Empty(Lantavex.Json(p, "GetUsers")["users"]);
        }

        [Fact]
        public void Topdata1510_usuario_recusado_na_lista_nao_desloca_o_resultado_dos_outros()
        {
            // The 53-character name is refused with 602 while Ana still gets 0, so each code must
            // stay tied to its own pis.
            JObject r = Lantavex.Json(Novo("Topdata1510"), "SendUsers",
                "[" + U("pis", "10000000019", new string('x', 53), "11") + "," + U("pis", "12345678919", "Ana", "12") + "]");
            Assert.Equal(602, (int)De(r, "pis", "10000000019")["code"]);
            Assert.Equal(0, (int)De(r, "pis", "12345678919")["code"]);
        }

        [Fact]
        public void Topdata1510_SendBio_grava_so_os_templates_do_modelo_configurado()
        {
            string p = Novo("Topdata1510");
            Lantavex.Json(p, "SendUsers", "[" + U("pis", "12345678919", "Ana", "11") + "]");
            // Codes follow input order: vendor Outro gives 302, a pis not on the clock 121,
            // template "@@" 140, and a Topdata template for Ana 0.
            JObject r = Lantavex.Json(p, "SendBio", "[{\"pis\":\"12345678919\",\"templates\":[{\"vendor\":\"Outro\",\"template\":\"QUJD\"}]},"
                + "{\"pis\":\"98765432109\",\"templates\":[{\"vendor\":\"Topdata\",\"template\":\"QUJD\"}]},"
                + "{\"pis\":\"12345678919\",\"templates\":[{\"vendor\":\"Topdata\",\"template\":\"@@\"}]},"
                + "{\"pis\":\"12345678919\",\"templates\":[{\"vendor\":\"Topdata\",\"template\":\"QUJD\"}]}]");
            Assert.Equal(new[] { 302, 121, 140, 0 }, r["results"].Select(x => (int)x["code"]));
        }

        [Fact]
        public void Topdata1510_GetBio_da_a_cada_usuario_os_seus_templates()
        {
            string p = Novo("Topdata1510");
            Lantavex.Json(p, "SendUsers", "[" + U("pis", "12345678919", "Ana", "11") + "," + U("pis", "98765432109", "Bruno", "12") + "]");
            Lantavex.Json(p, "SendBio", "[{\"pis\":\"12345678919\",\"templates\":[{\"vendor\":\"Topdata\",\"template\":\"QUJD\"},{\"vendor\":\"Topdata\",\"template\":\"REVG\"}]},"
                + "{\"pis\":\"98765432109\",\"templates\":[{\"vendor\":\"Topdata\",\"template\":\"R0hJ\"}]}]");
            // result is 2 for the two users known to the clock; 55555555555 comes back with no
            // templates field.
            JObject r = Lantavex.Json(p, "GetBio", "[{\"pis\":\"12345678919\"},{\"pis\":\"98765432109\"},{\"pis\":\"55555555555\"}]");
            Assert.Equal(2, (int)r["result"]);
            // Each user gets only their own templates, in the order they were sent.
            Assert.Equal(new[] { "QUJD", "REVG" }, r["users"][0]["templates"].Select(t => (string)t["template"]));
            Assert.Equal(new[] { "R0hJ" }, r["users"][1]["templates"].Select(t => (string)t["template"]));
            Assert.Null(r["users"][2]["templates"]);
        }

        [Fact]
        public void Topdata671_biometria_nao_suportada()
        {
            string p = Novo("Topdata671");
            // Topdata671 answers 1500 for both biometric operations, even with an empty template
            // list.
            Assert.Equal(1500, (int)Lantavex.Json(p, "SendBio", "[{\"cpf\":\"52998224725\",\"templates\":[]}]")["result"]);
            Assert.Equal(1500, (int)Lantavex.Json(p, "GetBio", "[{\"cpf\":\"52998224725\"}]")["result"]);
        }

        [Theory, MemberData(nameof(Drivers))]
        public void GetEvents_le_do_nsr_atual_e_devolve_o_proximo(string d, string k, string a)
        {
            string p = Novo(d);
            Lantavex.Json(p, "SendUsers", "[" + U(k, a, "Ana", "11") + "]");
            // Marcar punches card 11 at a fixed time and returns nsr 2, so reading from nsr=1
            // yields two events and the next nsr 3.
            Assert.Equal(2, Sdk_Inner_Rep.Relogio.Marcar("127.0.0.1", porta, "11", new DateTime(2026, 3, 4, 8, 30, 0)));
            JObject r = Lantavex.Json(p, "GetEvents");
            Assert.Equal(3, (int)r["nsr"]);
            Assert.Equal(new[] { 1, 2 }, r["events"].Select(e => (int)e["nsr"]));
            JToken e2 = r["events"][1];
            // Topdata671 events carry the cpf. Topdata1510 events carry the pis padded with one
            // leading zero, the punch time, and cod_leitor 7, the same number as the codigo=7
            // written by Novo.
            if (d == "Topdata671")
                Assert.Equal(a, (string)e2["cpf"]);
            else
            {
                Assert.Equal("0" + a, (string)e2["pis"]);
                Assert.Equal("2026-03-04 08:30:00", (string)e2["datahora"]);
                Assert.Equal(7, (int)e2["cod_leitor"]);
            }
            // Starting from the returned nsr 3 finds no new events.
            Assert.Empty(Lantavex.Json(p.Replace("nsr=1", "nsr=3"), "GetEvents")["events"]);
        }

        [Theory, MemberData(nameof(Drivers))]
        public void Chave_errada_ou_relogio_inexistente_falham(string d, string k, string a)
        {
            string errada = Novo(d, "", "k2");
            // With chave k2 against a clock holding k1, GetTime prints DateTime.MinValue, and
            // GetEvents gives result 0 while keeping nsr at 1.
            Assert.Equal("0001-01-01 00:00:00", (string)Lantavex.Json(errada, "GetTime")["time"]);
            JObject ev = Lantavex.Json(errada, "GetEvents");
            Assert.Equal(0, (int)ev["result"]);
            Assert.Equal(1, (int)ev["nsr"]);
            // Points at a port with no clock file, so the inclusion fails with 600.
            string nenhum = Novo(d).Replace("porta=" + porta, "porta=" + (porta + 1000));
            Assert.Equal(600, (int)Lantavex.Json(nenhum, "SendUsers", "[" + U(k, a, "Ana", "11") + "]")["results"][0]["code"]);
            // Changing only the last digit of cpf makes GetInfo return an empty info object.
            Assert.Empty(Lantavex.Json(Novo(d).Replace("cpf=111.444.777-35", "cpf=111.444.777-36"), "GetInfo")["info"]);
        }
    }
}
