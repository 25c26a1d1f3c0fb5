/*
 * Checks how collected access records reach disk: each test loads records into a catraca from
 * Ambiente, connects a new comunicador to it, and reads back the files that ColetarRegistros or
 * RecuperarRegistros write into a fresh folder. One test covers per-month splitting, one covers
 * date filtering and one a custom layout read from an XML file beside the assembly. Another runs
 * the collection with the progress dialog on.
 */
using System;
using System.IO;
using Brarerix.Comunicador;
using EquipamentoStandIn;
using Xunit;

namespace Comunicador.Tests
{
    public class ColetaTests : IClassFixture<Ambiente>
    {
        /// <summary>
        /// Each record is loaded with the catraca's "registro" command, which answers null when
        /// accepted. The catraca then connects and must return 0, so a test only reaches its own
        /// assertions with a logged-in equipamento that already holds those records.
        /// </summary>
        private static Equipamento Conectar(Catraca catraca, params string[] registros)
        {
            foreach (string registro in registros)
                Assert.Null(catraca.Executar("registro " + registro));
            Equipamento equipamento;
            Assert.Equal(0, Ambiente.Conectar(Ambiente.NovoComunicador(), catraca, out equipamento));
            return equipamento;
        }

        [Fact]
        public void ColetarSeparaPorMesEUmaSegundaColetaNaoAchaNada()
        {
            using (Catraca catraca = Ambiente.NovaCatraca())
            {
                // The three records fall in November 2025, December 2025 and January 2026, so
                // collecting them should yield exactly one file per month.
                Equipamento equipamento = Conectar(catraca, "30/11/2025 08:00:05 1111 1 E s", "15/12/2025 09:10:11 2222 3 S n 1", "02/01/2026 07:30 4444 6 D s 2");
                string pasta = Ambiente.NovaPasta();
                // An empty file name makes the collection choose its own names: prefix CRA, then
                // yyyyMM, then .prv, giving one file for each month that has records.
                Assert.Equal(0, equipamento.ColetarRegistros(pasta, "", false));

                string[] arquivos = Array.ConvertAll(Directory.GetFiles(pasta), Path.GetFileName);
                Array.Sort(arquivos);
                Assert.Equal(new[] { "CRA202511.prv", "CRA202512.prv", "CRA202601.prv" }, arquivos);
                string[] linhas = File.ReadAllLines(Path.Combine(pasta, "CRA202512.prv"));
                Assert.Single(linhas);
                // The record "15/12/2025 09:10:11 2222 3 S n 1" becomes a badge padded to sixteen
                // digits, the date, and the time cut to minutes. The equipment number 0001 and the
                // remaining fields follow, and the line ends with the date the collection ran.
                Assert.StartsWith("0000000000002222;15/12/2025;09:10;0001;1;3;S;1;" + DateTime.Now.ToString("dd/MM/yyyy"), linhas[0]);
                Assert.StartsWith("0000000000004444;02/01/2026;07:30;0001;2;6;D;0;", File.ReadAllLines(Path.Combine(pasta, "CRA202601.prv"))[0]);

                // Records already collected are not handed over again, so a repeated collection
                // finds nothing and reports COLETASUCESSO_NENHUM instead of 0.
                Assert.Equal(RESULTADO.COLETASUCESSO_NENHUM, equipamento.ColetarRegistros(pasta, "", false));
            }
        }

        [Fact]
        public void RecuperarFiltraAsDatasComAsBordas()
        {
            using (Catraca catraca = Ambiente.NovaCatraca())
            {
                // Each pair of records sits one second apart, just outside and just inside the
                // limits of December 2025, to show whether the limits are inclusive.
                Equipamento equipamento = Conectar(catraca, "30/11/2025 23:59:59 1 1 E s", "01/12/2025 00:00:00 2 1 E s", "31/12/2025 23:59:59 3 1 E s", "01/01/2026 00:00:00 4 1 E s");
                string pasta = Ambiente.NovaPasta();
                Assert.Equal(0, equipamento.RecuperarRegistros(pasta, "dezembro.txt", 2025, 12, 1, 2025, 12, 31, false));
                string[] linhas = File.ReadAllLines(Path.Combine(pasta, "dezembro.txt"));
                Assert.Equal(2, linhas.Length);
                Assert.StartsWith("0000000000000002;01/12/2025;00:00;", linhas[0]);
                // Only 01/12 00:00:00 and 31/12 23:59:59 come back, so both limits include their
                // whole day, and 30/11 and 01/01 are left out.
                Assert.StartsWith("0000000000000003;31/12/2025;23:59;", linhas[1]);

                // An end date of 31/02/2025 is both invalid and earlier than the start, and the
                // call is expected to return 149 rather than 0.
                Assert.Equal(149, equipamento.RecuperarRegistros(pasta, "x.txt", 2025, 12, 1, 2025, 2, 31, false));
                Assert.Equal(0, equipamento.RecuperarRegistros(pasta, "", 2025, 11, 1, 2026, 1, 31, false));
                // With an empty name, recovery also splits by month, here across a year change,
                // but it uses the prefix RRA.
                Assert.True(File.Exists(Path.Combine(pasta, "RRA202511.prv")) && File.Exists(Path.Combine(pasta, "RRA202601.prv")));
            }
        }

        [Fact]
        public void ColetarComLeiautePersonalizado()
        {
            // The layout is read from a fixed file name next to the Equipamento assembly. The
            // finally block deletes it, so later collections go back to the default semicolon
            // format.
            string xml = Path.Combine(Path.GetDirectoryName(typeof(Equipamento).Assembly.Location), "PersonalizacaoColetaDalrorel.xml");
            using (Catraca catraca = Ambiente.NovaCatraca())
            {
                Equipamento equipamento = Conectar(catraca, "15/12/2025 09:10:11 2222 3 S n 1");
                string pasta = Ambiente.NovaPasta();
                File.WriteAllText(xml, "<PersonalizacaoColetaDalrorel><Geral><Separador>|</Separador></Geral>" +
                    "<Campos><Nome>FIXO</Nome><Digitos>3</Digitos><Tipo>AlfaNumerico</Tipo><Formato /><Valor_Separador>REG</Valor_Separador></Campos>" +
                    "<Campos><Nome>Cracha</Nome><Digitos>6</Digitos><Tipo>Inteiro</Tipo><Formato /><Valor_Separador /></Campos>" +
                    "<Campos><Nome>DataRegistro</Nome><Digitos>10</Digitos><Tipo>Data</Tipo><Formato>yyyyMMdd</Formato><Valor_Separador>-</Valor_Separador></Campos>" +
                    "<Campos><Nome>SentidoPassagem</Nome><Digitos>2</Digitos><Tipo>AlfaNumerico</Tipo><Formato /><Valor_Separador /></Campos>" +
                    "</PersonalizacaoColetaDalrorel>");
                try
                {
                    Assert.Equal(0, equipamento.ColetarRegistros(pasta, "p.txt", false));
                }
                finally
                {
                    File.Delete(xml);
                }
                // Each field is written at its digit count and joined by "|". FIXO writes its
                // literal REG. Badge 2222 becomes 002222. The date yyyyMMdd is split by "-" into
                // ten characters. The direction "S" is left-padded to two characters as " S".
                Assert.Equal(new[] { "REG|002222|2025-12-15| S" }, File.ReadAllLines(Path.Combine(pasta, "p.txt")));
            }
        }

        [Fact]
        public void ColetarComODialogoDeProgresso()
        {
            using (Catraca catraca = Ambiente.NovaCatraca())
            {
                Equipamento equipamento = Conectar(catraca, "15/12/2025 09:10:11 2222 3 S n 1");
                string pasta = Ambiente.NovaPasta();
                // Passing true shows the progress dialog during the collection, and the file must
                // still come out in the default format.
                Assert.Equal(0, equipamento.ColetarRegistros(pasta, "d.txt", true));
                Assert.StartsWith("0000000000002222;15/12/2025;09:10;", File.ReadAllLines(Path.Combine(pasta, "d.txt"))[0]);
            }
        }
    }
}
