using lantavex;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lantavex.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void GetValueFromArgs_le_pares_chave_valor()
        {
            string[] args = { "-p", "-op", "-op", "GetInfo", "-v" };
            Assert.Equal("-op", Utils.GetValueFromArgs(args, "-p"));
            Assert.Equal("GetInfo", Utils.GetValueFromArgs(args, "-op"));
            Assert.Null(Utils.GetValueFromArgs(args, "-v"));
            Assert.Null(Utils.GetValueFromArgs(args, "GetInfo"));
        }

        [Fact]
        public void getParamsFromFile_pula_linhas_sem_igual_e_guarda_o_valor_inteiro()
        {
            string f = Lantavex.Arquivo(Lantavex.Pasta(), "p.txt", "driver=Dimep\n# comentario\n\nchave=YWJj==\n");
            JObject p = Utils.getParamsFromFile(f);
            Assert.Equal(2, p.Count);
            Assert.Equal("Dimep", (string)p["driver"]);
            Assert.Equal("YWJj==", (string)p["chave"]);
        }
    }
}
