using System;
using System.Runtime.InteropServices;

namespace UCBioBSP.Cama
{
    /// <summary>
    /// Chamadas ao SDK nativo do sensor ASO15 (SPL_ASO15.dll). Os retornos são 0 em caso de sucesso.
    /// </summary>
    public static class ASO15_DEF
    {
        private const string DLL = "SPL_ASO15.dll";

        /// <summary>0 iniciado; -8 já estava iniciado.</summary>
        [DllImport(DLL)]
        public static extern int SFEP_Initialize();

        [DllImport(DLL)]
        public static extern int SFEP_Uninitialize();

        [DllImport(DLL)]
        public static extern int SFEP_SetDatabasePath(string caminho);

        [DllImport(DLL)]
        public static extern int SFEP_RemoveAll();

        [DllImport(DLL)]
        public static extern int SFEP_GetBrightness(ref byte brilho);

        [DllImport(DLL)]
        public static extern int SFEP_GetEnrollCount();

        [DllImport(DLL)]
        public static extern int SFEP_SetConfig(IntPtr handle);

        /// <summary>0 lida; -10 sensor não conectado; -21 tempo esgotado; -22 tente de novo.</summary>
        [DllImport(DLL)]
        public static extern int SFEP_CaptureFingerImage(uint timeOut);

        [DllImport(DLL)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SFEP_IsFingerPress();

        [DllImport(DLL)]
        public static extern int SFEP_CurrentSaveBMP(string caminho, int largura, int altura);

        /// <summary>Preenche 498 bytes; -11 sem imagem; -1 parâmetro.</summary>
        [DllImport(DLL)]
        public static extern int SFEP_CreateTemplate(ref byte template);

        /// <summary>Junta três templates de 498 bytes seguidos num de 498.</summary>
        [DllImport(DLL)]
        public static extern int SFEP_GetTemplateForRegister(ref byte templates3x, ref byte resultado);

        /// <summary>0 quando os templates combinam.</summary>
        [DllImport(DLL)]
        public static extern int SFEP_Match2Template(ref byte template1, ref byte template2, byte nivel);

        [DllImport(DLL)]
        public static extern int SFEP_RemoveTemplate(uint userId, byte fingerId);
    }
}
