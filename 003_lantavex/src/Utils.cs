/*
 * Shared helpers: a callback-driven walk over JSON arrays used by the device classes, lookup of
 * command-line key/value pairs, key=value file parsing and CPF parsing.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace lantavex
{
    public class Utils
    {
        /// <summary>
        /// A callback returns nonzero to stop the walk. count is shared by reference across every
        /// element of one walk.
        /// </summary>
        public delegate int JSONPerformElement(JObject elem, object[] context, ref int count);
        // retorna o numero de elementos processados
        public static int jsonIter(JArray array, JSONPerformElement callback, object[] context, ref int count)
        {
            int ret;
            int iter=0;

            foreach (JObject elem in array)
            {
                ret = callback(elem, context, ref count);
                if (ret != 0)
                {
                    break;
                }
                iter++;
            }
            return iter;
        }

        public static String GetValueFromArgs(String[] args, String key)
        {
            if (args == null || key == null)
                return null;
            // Reads args as key/value pairs at even positions. For {"-a","x","-b","y"} with key
            // "-b", it returns "y". A trailing key without a value is ignored.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (!args[i].Equals(key))
                    continue;
                return args[i + 1];
            }
            return null;
        }

        public static JObject getParamsFromFile(String filename)
        {
            JObject admData = new JObject();
            var lineadms = File.ReadLines(filename);
           if (lineadms == null)
                return admData;
            foreach (var line in lineadms)
            {

                // Splits at the first '=' only, so "a=b=c" maps "a" to "b=c". Lines without '='
                // are skipped, and a repeated key keeps its last value.
                string[] parts = line.Split(new char[] { '=' }, 2);
                if (parts.Length < 2)
                    continue;
                admData[parts[0]] = parts[1];
            }

            return admData;
        }
        /// <summary>
        /// Removes '-' and '.' and parses the rest, so "123.456.789-09" gives 12345678909. Leading
        /// zeros are lost, and any other non-digit makes long.Parse throw.
        /// </summary>
        public static long  FormatCpf(string sCpf)
        {
            string dados = sCpf.Replace("-", "").Replace(".", "");
            long lCpf = long.Parse(dados);
            return lCpf;
        }
    }
}
