using System;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;

namespace lantavex
{
    /// <summary>
    /// Base dos drivers de relógio: a configuração do equipamento (chaves "ip", "porta", "nro", "nsr"),
    /// o log por nível, os resultados por usuário e as oito operações que cada driver implementa.
    /// </summary>
    public abstract class NativeDevice
    {
        public const int ERROR = 1, WARN = 2, INFO = 3, DEBUG = 4;

        /// <summary>Nível de log: só saem as linhas de nível menor ou igual (0 = nenhuma).</summary>
        public static int verbosity = ERROR;

        protected JObject config;
        public string ip;
        public string port;
        public int nro;
        public int currentNSR;

        protected NativeDevice(JObject c)
        {
            config = c;
            if (c.ContainsKey("ip")) ip = c.GetValue("ip").ToString();
            if (c.ContainsKey("porta")) port = c.GetValue("porta").ToString();
            if (c.ContainsKey("nro")) nro = int.Parse(c.GetValue("nro").ToString());
            if (c.ContainsKey("nsr")) currentNSR = int.Parse(c.GetValue("nsr").ToString());
        }

        /// <summary>Cria o driver que os parâmetros nomeiam em "driver" (Dummy, Dimep, Topdata1510, Topdata671).</summary>
        public static NativeDevice Create(JObject config)
        {
            if (!config.ContainsKey("driver"))
                throw new ArgumentException("Parametro 'driver' ausente (Dummy, Dimep, Topdata1510 ou Topdata671)");
            string nome = config.GetValue("driver").ToString();
            Type t = typeof(NativeDevice).Assembly.GetType("lantavex." + nome);
            if (t == null || t.IsAbstract || !typeof(NativeDevice).IsAssignableFrom(t))
                throw new ArgumentException("Driver desconhecido: " + nome);
            try
            {
                return (NativeDevice)Activator.CreateInstance(t, config);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>Entrega a linha de log ao siin4j (verbose_base) se o nível dela passa no de verbosity.</summary>
        private void verbose(int level, string tag, string msg)
        {
            if (level > verbosity)
                return;
            IntPtr p = Marshal.StringToHGlobalAnsi(tag + " " + GetType().Name + ": " + msg);
            try
            {
                NativeLibrary.verbose_base(p);
            }
            finally
            {
                Marshal.FreeHGlobal(p);
            }
        }

        public void verboseDEBUG(string msg) { verbose(DEBUG, "DEBUG", msg); }
        public void verboseINFO(string msg) { verbose(INFO, "INFO", msg); }
        public void verboseWARN(string msg) { verbose(WARN, "WARN", msg); }
        public void verboseERROR(string msg) { verbose(ERROR, "ERROR", msg); }

        /// <summary>Acrescenta o resultado do usuário com o texto padrão do código.</summary>
        public void AddResult(JObject user, JArray results, int code)
        {
            AddResult(user, results, Result.GetMsg(code), code);
        }

        /// <summary>Acrescenta o resultado do usuário: sua identificação (nome, pis, cpf, codigo), code e msg.</summary>
        public void AddResult(JObject user, JArray results, string msg, int code)
        {
            JObject r = new JObject();
            foreach (string k in new string[] { "nome", "pis", "cpf", "codigo" })
                if (user.ContainsKey(k))
                    r.Add(k, user.GetValue(k).ToString());
            r.Add("code", code);
            r.Add("msg", msg);
            results.Add(r);
        }

        /// <summary>Texto do resultado: quem é o usuário, o texto dado, o código e o seu texto padrão.</summary>
        public string MakeResultMsg(JObject user, string msg, int code)
        {
            string quem = "";
            foreach (string k in new string[] { "nome", "pis", "cpf" })
                if (user.ContainsKey(k))
                    quem += user.GetValue(k).ToString() + " ";
            return quem + "- " + msg + " (" + code + ": " + Result.GetMsg(code) + ")";
        }

        public abstract void GetInfo(JObject info);
        public abstract DateTime GetTime();
        /// <summary>Acerta o relógio do equipamento para a hora do computador mais diff horas.</summary>
        public abstract bool SetTime(int diff);
        public abstract int SendUsers(JArray users, JArray results);
        public abstract JArray GetUsers();
        public abstract int SendBio(JArray users, JArray results);
        public abstract int GetBio(JArray users);
        /// <summary>Acrescenta a offs as marcações a partir de currentNSR; devolve o próximo NSR (0 ou menos: erro).</summary>
        public abstract int GetEvents(JArray offs);
    }
}
