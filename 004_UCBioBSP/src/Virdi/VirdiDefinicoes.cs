/*
 * As definições da API biométrica (UCBioAPI) do lado nativo: são as mesmas estruturas da 002 sob outro
 * nome, herdadas dela. Aqui fica só o que a 002 não tem.
 */
using RALTATRA.SDK.UCBioBSP;

namespace UCBioBSP.Virdi
{
    public class VirdiDefinicoes : UCBioAPI
    {
        /// <summary>
        /// Versão nas quatro partes da versão do arquivo (ex.: 4.1.0.2); ocupa os mesmos 8 bytes de
        /// Type.VERSION (Major = Major1 | Major2 &lt;&lt; 16, Minor = Minor1 | Minor2 &lt;&lt; 16).
        /// </summary>
        public struct ucbioapi_version
        {
            public ushort Major1;
            public ushort Major2;
            public ushort Minor1;
            public ushort Minor2;
        }
    }
}
