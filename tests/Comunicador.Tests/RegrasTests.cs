/*
 * Checks three helpers from the Brarerix libraries: BCD packing and hex formatting in Conversor,
 * defaults and in-place rewriting in IniFile, and size-based rotation plus the exception event in
 * Log.
 */
using System;
using System.IO;
using Brarerix.LogEventos;
using Brarerix.Util;
using Xunit;

namespace Comunicador.Tests
{
    public class RegrasTests : IClassFixture<Ambiente>
    {
        [Fact]
        public void BcdDeCrachasEDatas()
        {
            // Two decimal digits go into each byte, most significant first, so 1234567890123456
            // fills the 8 bytes as 12 34 56 78 90 12 34 56. A shorter number such as 1234 still
            // reads back as 1234.
            byte[] cracha = Conversor.InttoBcd(1234567890123456L, 8);
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56, 0x78, 0x90, 0x12, 0x34, 0x56 }, cracha);
            Assert.Equal(1234567890123456L, Conversor.BcdToInt(cracha));
            Assert.Equal(1234L, Conversor.BcdToInt(Conversor.InttoBcd(1234, 8)));

            byte[] destino = new byte[5];
            // Writes 3 bytes starting at index 1 of destino, so 100001 becomes 10 00 01 and
            // destino[0] and destino[4] stay zero.
            Conversor.InttoBcd(100001, 3, destino, 1);
            Assert.Equal(new byte[] { 0, 0x10, 0x00, 0x01, 0 }, destino);

            // With only one byte, just the two lowest digits of 2024 fit, giving 0x24.
            Assert.Equal(new byte[] { 0x24 }, Conversor.InttoBcd(2024, 1));
            Assert.Equal(59, Conversor.BcdToInt((byte)0x59));
            Assert.Equal("0A FF 00", Conversor.ByteArrayToHexStr(new byte[] { 0x0A, 0xFF, 0x00 }));
        }

        [Fact]
        public void IniFilePadroesEGravacao()
        {
            string caminho = Path.Combine(Ambiente.NovaPasta(), "teste.ini");
            IniFile ini = new IniFile(caminho);
            // The file does not exist yet, so both reads fall back to the given defaults.
            Assert.Equal("padrao", ini.IniReadValue("A", "x", "padrao"));
            Assert.True(ini.IniReadValue("A", "b", true));

            ini.IniWriteValue("A", "x", "1");
            ini.IniWriteValue("B", "x", 2);
            ini.IniWriteValue("A", "b", false);
            // Rewriting x replaces the line it already has in section A, as the final file check
            // shows, instead of appending a second x.
            ini.IniWriteValue("A", "x", "novo");
            Assert.True(File.Exists(caminho));
            // Section and key lookup ignore case, so "a"/"X" finds the x written under [A].
            Assert.Equal("novo", ini.IniReadValue("a", "X", "padrao"));
            Assert.Equal("2", ini.IniReadValue("B", "x", "padrao"));
            Assert.False(ini.IniReadValue("A", "b", true));
            Assert.Equal("padrao", ini.IniReadValue("C", "x", "padrao"));
            // false is stored as 0, and sections appear in the order they were first written.
            Assert.Equal(new[] { "[A]", "x=novo", "b=0", "[B]", "x=2" }, File.ReadAllLines(caminho));
        }

        [Fact]
        public void LogLimitaOTamanhoEDisparaExcecoes()
        {
            string caminho = Path.Combine(Ambiente.NovaPasta(), "limite.log");
            Log log = new Log();
            string excecao = null;
            log.OnExcecao += (classe, mensagem) => excecao = classe + ": " + mensagem;
            log.ConfigurarLog(caminho, 1, false);

            string linha = new string('x', 1000);
            // 1100 lines of 1000 characters come to about 1.1 MB. The log must have moved at least
            // 1 MiB into limite.log.old and restarted the main file with under 100 KiB.
            for (int i = 0; i < 1100; i++)
                log.AdicionarInformacao(linha);
            // OnExcecao receives the exception's type name as classe, and the message joined with
            // the exception's own text. The file line puts [EXCECAO] before the message and the
            // type.
            log.AdicionarExcecao("Falhou.", new InvalidOperationException("motivo"));

            Assert.True(new FileInfo(caminho + ".old").Length >= 1024 * 1024);
            Assert.True(new FileInfo(caminho).Length < 100 * 1024);
            Assert.Contains("[EXCECAO] Falhou. System.InvalidOperationException: motivo", File.ReadAllText(caminho));
            Assert.Equal("System.InvalidOperationException: Falhou. motivo", excecao);
        }
    }
}
