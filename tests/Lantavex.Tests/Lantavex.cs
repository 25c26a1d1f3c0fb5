using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lantavex.Tests
{
    /// <summary>Roda o Main do lantavex como na linha de comando: arquivo de parâmetros, operação, JSON no stdout.</summary>
    public static class Lantavex
    {
        public static string Pasta()
        {
            string d = Path.Combine(Path.GetTempPath(), "lantavex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }

        public static string Arquivo(string pasta, string nome, string texto)
        {
            string f = Path.Combine(pasta, nome);
            File.WriteAllText(f, texto);
            return f;
        }

        /// <summary>Escreve os parâmetros (e os usuários, se dados), roda Main e devolve o código de saída, o stdout e o stderr.</summary>
        public static int Rodar(string parametros, string op, string usuarios, out string saida, out string erro, params string[] mais)
        {
            string pasta = Pasta();
            string[] args = { "-p", Arquivo(pasta, "params.txt", parametros), "-op", op, "-u", Arquivo(pasta, "users.json", usuarios ?? "[]"), "-v", "0" };
            var o = new StringWriter(); var e = new StringWriter();
            TextWriter antesO = Console.Out, antesE = Console.Error;
            Console.SetOut(o); Console.SetError(e);
            try { return lantavex.Program.Main(Concat(args, mais)); }
            finally { Console.SetOut(antesO); Console.SetError(antesE); saida = o.ToString(); erro = e.ToString(); }
        }

        /// <summary>Roda uma operação que deve dar certo e devolve o JSON impresso.</summary>
        public static JObject Json(string parametros, string op, string usuarios = null, params string[] mais)
        {
            string saida, erro;
            int rc = Rodar(parametros, op, usuarios, out saida, out erro, mais);
            Assert.True(rc == 0, "rc " + rc + ": " + erro);
            return JObject.Parse(saida);
        }

        static string[] Concat(string[] a, string[] b)
        {
            string[] r = new string[a.Length + b.Length];
            a.CopyTo(r, 0); b.CopyTo(r, a.Length);
            return r;
        }
    }
}
