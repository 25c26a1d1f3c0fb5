/*
 * Runs each lantavex operation with the Dummy driver, whose answers are values the tests know in
 * advance; GetTime returns the computer's own clock. The last theory checks that bad parameters or
 * an unknown operation write an error to stderr, leave stdout empty and exit nonzero.
 */
using System;
using System.Globalization;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lantavex.Tests
{
    public class DummyTests
    {
        /// <summary>
        /// nsr=5 is the value GetEvents must hand back unchanged.
        /// </summary>
        const string Params = "driver=Dummy\nip=127.0.0.1\nporta=3000\nnsr=5\n";
        const string Users = "[{\"nome\":\"Ana Souza\",\"pis\":\"12345678901\",\"codigo\":\"77\"}]";

        [Fact]
        public void GetInfo()
        {
            Assert.Equal("1", (string)Lantavex.Json(Params, "GetInfo")["info"]["teste"]);
        }

        [Fact]
        public void GetTime_hora_do_computador()
        {
            DateTime t = DateTime.ParseExact((string)Lantavex.Json(Params, "GetTime")["time"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            // The window allows up to 5 seconds for Main to run between reading the clock and this
            // check.
            Assert.InRange((DateTime.Now - t).TotalSeconds, -1, 5);
        }

        [Fact]
        public void SetTime()
        {
            Assert.True((bool)Lantavex.Json(Params, "SetTime", null, "-diff", "2")["result"]);
        }

        [Fact]
        public void SendUsers_um_resultado_por_usuario()
        {
            JObject r = Lantavex.Json(Params, "SendUsers", Users);
            Assert.Equal(0, (int)r["result"]);
            Assert.Equal("12345678901", (string)r["results"][0]["pis"]);
            Assert.Equal(0, (int)r["results"][0]["code"]);
            Assert.Equal("OK", (string)r["results"][0]["msg"]);
        }

        [Fact]
        public void GetUsers()
        {
            Assert.Equal("12312311151515", (string)Lantavex.Json(Params, "GetUsers")["users"][0]["pis"]);
        }

        [Fact]
        public void SendBio()
        {
            Assert.Equal(0, (int)Lantavex.Json(Params, "SendBio", Users)["results"][0]["code"]);
        }

        [Fact]
        public void GetBio()
        {
            // Here templates comes back as a single object, not as the array the Dimep and Topdata
            // drivers return.
            Assert.Equal("98260164", (string)Lantavex.Json(Params, "GetBio", Users)["users"][0]["templates"]["template"]);
        }

        [Fact]
        public void GetEvents_mantem_o_nsr_quando_o_driver_devolve_0()
        {
            JObject r = Lantavex.Json(Params, "GetEvents");
            Assert.Equal("2021-11-08 14:16:01", (string)r["events"][0]["datahora"]);
            // The Dummy returns 0 as the next nsr, and Main then keeps the 5 from the parameters.
            Assert.Equal(5, (int)r["nsr"]);
        }

        [Theory]
        [InlineData("ip=127.0.0.1\n", "GetInfo", "driver")]
        [InlineData("driver=Relogio\n", "GetInfo", "Driver desconhecido: Relogio")]
        [InlineData(Params, "Apagar", "Operacao desconhecida: Apagar")]
        public void Erros_com_mensagem_e_saida_diferente_de_zero(string parametros, string op, string msg)
        {
            string saida, erro;
            Assert.NotEqual(0, Lantavex.Rodar(parametros, op, null, out saida, out erro));
            Assert.Contains(msg, erro);
            Assert.Equal("", saida);
        }
    }
}
