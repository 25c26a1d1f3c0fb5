/*
 * Reads the command line, builds the clock driver named in the key=value parameters file and runs
 * one operation on it. Executar is the single dispatch point for both modes. A one-shot run prints
 * its JSON to stdout. Service mode instead hands start and stop callbacks to the native host; a
 * worker thread then repeats Executar every interval until a shared ManualResetEvent is set. Main
 * returns 2 when -p or -op is missing, 1 on any exception during setup or a one-shot run, and 0
 * otherwise.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace lantavex
{
    /// <summary>
    /// lantavex.exe: -p &lt;parametros&gt; -op &lt;operacao&gt; [-u &lt;usuarios.json&gt;] [-diff &lt;horas&gt;] [-v &lt;0..4&gt;]
    /// [-modo servico [-intervalo &lt;segundos&gt;]]. O arquivo de parâmetros (chave=valor) descreve o relógio
    /// (driver, ip, porta, modelo, nsr...); a saída é um JSON no stdout e o log vai para o stderr.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The native service host calls these callbacks through function pointers made from them.
        /// </summary>
        public delegate void ServicoCallback();

        /// <summary>
        /// Kept in static fields so both delegates stay reachable while the native side may still
        /// call the function pointers made from them.
        /// </summary>
        private static ServicoCallback onStart, onStop;
        /// <summary>
        /// Shared by onStop, which sets it, and the worker loop, which waits on it between runs.
        /// </summary>
        private static ManualResetEvent parar;
        private static Thread servico;

        public static int Main(string[] args)
        {
            string arqParams = Utils.GetValueFromArgs(args, "-p");
            string op = Utils.GetValueFromArgs(args, "-op");
            // Both switches are required; returning 2 keeps a usage error apart from the 1 used
            // for runtime failures.
            if (arqParams == null || op == null)
            {
                Console.Error.WriteLine("Uso: lantavex.exe -p <parametros> -op <GetInfo|GetTime|SetTime|SendUsers|GetUsers|SendBio|GetBio|GetEvents>"
                    + " [-u <usuarios.json>] [-diff <horas>] [-v <0..4>] [-modo servico [-intervalo <segundos>]]");
                return 2;
            }
            try
            {
                string v = Utils.GetValueFromArgs(args, "-v");
                // Set before the driver is created, so everything logged from then on uses the
                // chosen level; a non-numeric value throws and Main returns 1.
                if (v != null) NativeDevice.verbosity = int.Parse(v);
                JObject config = Utils.getParamsFromFile(arqParams);
                NativeDevice dev = NativeDevice.Create(config);
                JArray users = null;
                // Only these three operations read the users file; every other operation gets a
                // null users array.
                if (op == "SendUsers" || op == "SendBio" || op == "GetBio")
                {
                    string arqUsers = Utils.GetValueFromArgs(args, "-u");
                    if (arqUsers == null)
                        throw new ArgumentException("A operacao " + op + " precisa do arquivo de usuarios (-u)");
                    users = JArray.Parse(File.ReadAllText(arqUsers));
                }
                string diff = Utils.GetValueFromArgs(args, "-diff");
                if (Utils.GetValueFromArgs(args, "-modo") == "servico")
                {
                    string intervalo = Utils.GetValueFromArgs(args, "-intervalo");
                    // Defaults are a 0-hour clock offset and a 60-second interval; Servico returns
                    // 0 once siin_start_service returns.
                    return Servico(dev, op, users, diff == null ? 0 : int.Parse(diff), intervalo == null ? 60 : int.Parse(intervalo));
                }
                JObject saida = Executar(dev, op, users, diff == null ? 0 : int.Parse(diff));
                Console.WriteLine(saida.ToString());
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Erro: " + e.Message);
                return 1;
            }
        }

        /// <summary>Executa uma operação no driver e devolve o que ela calculou.</summary>
        public static JObject Executar(NativeDevice dev, string op, JArray users, int diff)
        {
            JObject saida = new JObject();
            JArray results = new JArray();
            saida.Add("op", op);
            switch (op)
            {
                case "GetInfo":
                    JObject info = new JObject();
                    dev.GetInfo(info);
                    saida.Add("info", info);
                    break;
                case "GetTime":
                    saida.Add("time", dev.GetTime().ToString("yyyy-MM-dd HH:mm:ss"));
                    break;
                case "SetTime":
                    saida.Add("result", dev.SetTime(diff));
                    break;
                case "SendUsers":
                    saida.Add("result", dev.SendUsers(users, results));
                    saida.Add("results", results);
                    break;
                case "GetUsers":
                    saida.Add("users", dev.GetUsers());
                    break;
                case "SendBio":
                    saida.Add("result", dev.SendBio(users, results));
                    saida.Add("results", results);
                    break;
                case "GetBio":
                    saida.Add("result", dev.GetBio(users));
                    saida.Add("users", users);
                    break;
                case "GetEvents":
                    JArray offs = new JArray();
                    int r = dev.GetEvents(offs);
                    // Only a positive result moves currentNSR, so an error such as -2 from a
                    // communication failure leaves "nsr" at the old value. Example: currentNSR 10,
                    // records 10..14 read, r = 15, and "nsr" becomes 15. In service mode the same
                    // dev object persists, so the next run starts at 15.
                    if (r > 0) dev.currentNSR = r;
                    saida.Add("result", r);
                    saida.Add("events", offs);
                    saida.Add("nsr", dev.currentNSR);
                    break;
                default:
                    // In a one-shot run this exception makes Main return 1; inside the service
                    // loop it is logged and the loop continues.
                    throw new ArgumentException("Operacao desconhecida: " + op);
            }
            return saida;
        }

        /// <summary>
        /// Modo serviço: o siin4j chama onStart, que repete a operação a cada intervalo (GetEvents segue o NSR),
        /// até o sinal de parada, quando chama onStop.
        /// </summary>
        private static int Servico(NativeDevice dev, string op, JArray users, int diff, int intervalo)
        {
            // Created unsignaled for each call, so the loop keeps running until onStop sets it.
            parar = new ManualResetEvent(false);
            onStart = delegate ()
            {
                dev.verboseINFO("onStart: " + op);
                // The operation runs on its own thread so that onStart returns to the native
                // caller at once.
                servico = new Thread(delegate ()
                {
                    // The first run happens immediately. WaitOne returns false when the timeout
                    // ends, which repeats the loop, and true once parar is set, which ends it.
                    // Example: intervalo 60 gives a 60000 ms wait.
                    do
                    {
                        try
                        {
                            Console.WriteLine(Executar(dev, op, users, diff).ToString());
                        }
                        catch (Exception e)
                        {
                            // A failing run is only logged, so one bad cycle does not stop the
                            // service.
                            dev.verboseERROR(e.Message);
                        }
                    } while (!parar.WaitOne(intervalo * 1000));
                });
                servico.Start();
            };
            onStop = delegate ()
            {
                dev.verboseINFO("onStop");
                // Set wakes the pending wait so the worker leaves after its current run, and Join
                // blocks until it has. servico is assigned only by onStart, so onStop relies on
                // onStart having run first.
                parar.Set();
                servico.Join();
            };
            // Passes the log level and the two callbacks as raw function pointers.
            NativeLibrary.siin_start_service(NativeDevice.verbosity, Marshal.GetFunctionPointerForDelegate(onStart),
                Marshal.GetFunctionPointerForDelegate(onStop));
            return 0;
        }
    }
}
