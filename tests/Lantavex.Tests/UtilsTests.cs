/*
 * Checks that getParamsFromFile keeps only key=value lines, skipping the comment and the blank
 * line, and splits at the first '=' so "YWJj==" stays whole.
 */
using lantavex;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lantavex.Tests
{
    public class UtilsTests
    {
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
