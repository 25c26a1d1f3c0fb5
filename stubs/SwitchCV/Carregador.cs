/*
 * STAND-IN: a parte gerenciada da SwitchCV.dll. No Windows a DLL exportaria os métodos de
 * UCBioBSP.MetodosExportados (a 004) como funções C; no Mono isso não existe, então a
 * libSwitchCV.so (stubs/native/SwitchCV.c) exporta as UCBioAPI_* e repassa cada chamada ao ponteiro de
 * função que este carregador lhe entrega, uma vez, para cada método UCBioAPI_* de MetodosExportados.
 * Chamado uma vez pelo exemplo da 002 e pelos testes, antes do primeiro new UCBioAPI().
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;

namespace SwitchCV
{
    public static class Carregador
    {
        /// <summary>Os delegados entregues à parte nativa; ficam vivos enquanto o processo durar.</summary>
        static readonly List<Delegate> delegados = new List<Delegate>();

        [DllImport("SwitchCV.dll")]
        static extern void SwitchCV_DefinirTabela(int n, string[] nomes, IntPtr[] funcoes);

        /// <summary>
        /// Registra na SwitchCV cada método UCBioAPI_* de MetodosExportados (mesmo nome e assinatura da
        /// declaração DllImport da 002), com um delegado do mesmo formato. Chamadas seguintes não fazem nada.
        /// </summary>
        public static void Carregar()
        {
            lock (delegados)
            {
                if (delegados.Count > 0) return;

                List<string> nomes = new List<string>();
                List<IntPtr> funcoes = new List<IntPtr>();
                foreach (MethodInfo metodo in typeof(UCBioBSP.MetodosExportados).GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
                {
                    if (!metodo.Name.StartsWith("UCBioAPI_")) continue;

                    System.Type[] tipos = metodo.GetParameters().Select(p => p.ParameterType).Concat(new[] { metodo.ReturnType }).ToArray();
                    Delegate delegado = Delegate.CreateDelegate(Expression.GetDelegateType(tipos), metodo);
                    delegados.Add(delegado);
                    nomes.Add(metodo.Name);
                    funcoes.Add(Marshal.GetFunctionPointerForDelegate(delegado));
                }

                SwitchCV_DefinirTabela(nomes.Count, nomes.ToArray(), funcoes.ToArray());
            }
        }
    }
}
