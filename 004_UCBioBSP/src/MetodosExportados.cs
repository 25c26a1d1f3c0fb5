/*
 * Os pontos de entrada UCBioAPI_* que a SwitchCV exporta, implementados sobre o sensor Cama (CamaBio) e o
 * diálogo de cadastro. Cada método tem a mesma assinatura da declaração que a 002 importa; são internal porque
 * as estruturas nativas da 002 são internas a ela (visíveis à 004) e o carregador da SwitchCV os acha por
 * reflexão. Os handles de FIR são os ids de template da CamaBio (0 a 99 no buffer circular, 100 a última
 * captura); os registros de digitais são os da CamaBio: [dedo 0..9][498 bytes] por dedo. No FP_INFO e na
 * exportação o dedo é o índice da Cama mais 1 (1..10, como os dedos do sensor).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using RALTATRA.SDK.UCBioBSP;
using UCBioBSP.Cama;
using UCBioBSP.Telas;

namespace UCBioBSP
{
    /// <summary>
    /// All state is static and shared by every caller: one CamaBio instance, the init info, the
    /// device list block and the fast-search base. The hHandle argument is not used to select any
    /// of it.
    /// </summary>
    public static class MetodosExportados
    {
        /// <summary>
        /// Qualidade mínima (percentual) de uma leitura e do template de cadastro.
        /// </summary>
        public static int gMinQualidadeBioCad = 50;

        /// <summary>
        /// Written by escrevenoLOG and by the error paths of the fast-search file save and load.
        /// </summary>
        private static log registroLog = new log();

        public static void escrevenoLOG(string texto)
        {
            registroLog.WriteEntry(texto);
        }

        /// <summary>
        /// The single sensor wrapper behind every entry point; FIR handles and captured images are
        /// ids in its template buffer.
        /// </summary>
        private static CamaBio cama = new CamaBio();

        /// <summary>O único dispositivo: o sensor ASO15.</summary>
        private const short ID_DISPOSITIVO = 1;

        /// <summary>
        /// Returned by GetInitInfo and replaced by SetInitInfo; DefaultTimeout (10000 ms) is what
        /// segundos uses when a caller passes DEFAULT, giving 10 seconds.
        /// </summary>
        private static UCBioAPI.Type.INIT_INFO_0 infoInicial = new UCBioAPI.Type.INIT_INFO_0
        {
            MaxFingersForEnroll = (uint)Cadastro.numMaxCadastroDigitais,
            NecessaryEnrollNum = 1,
            SamplesPerFinger = 1,
            DefaultTimeout = 10000,
            SecurityLevelForEnroll = 3,
            SecurityLevelForVerify = 3,
            SecurityLevelForIdentify = 3
        };

        /// <summary>
        /// Unmanaged block holding the device ID list and info that EnumerateDeviceEx hands out; it
        /// is reused across calls and replaced at each enumeration.
        /// </summary>
        private static IntPtr dispositivos = IntPtr.Zero;

        #region Módulo e dispositivo
        internal static uint UCBioAPI_Init(out uint hUCBioBSP)
        {
            // The module handle comes from CamaBio; later calls receive it back, but the methods
            // here do not read it.
            hUCBioBSP = cama.getHandle();
            return UCBioAPI.Error.NONE;
        }

        /// <summary>
        /// O handle do módulo é o mesmo para todos; quem fecha o sensor é CloseDevice.
        /// </summary>
        internal static uint UCBioAPI_Terminate(uint hHandle)
        {
            return UCBioAPI.Error.NONE;
        }

        /// <summary>
        /// The caller's VERSION memory is reinterpreted as the Virdi version struct and receives
        /// cama.getVersao() in that layout.
        /// </summary>
        internal static unsafe uint UCBioAPI_GetVersion(uint hHandle, UCBioAPI.Type.VERSION* pVersion)
        {
            *(Virdi.VirdiDefinicoes.ucbioapi_version*)pVersion = cama.getVersao();
            return UCBioAPI.Error.NONE;
        }

        /// <summary>
        /// nStructureType is not checked; the buffer is always written as an INIT_INFO_0.
        /// </summary>
        internal static unsafe uint UCBioAPI_GetInitInfo(uint hHandle, byte nStructureType, void* pInitInfo)
        {
            *(UCBioAPI.Type.INIT_INFO_0*)pInitInfo = infoInicial;
            return UCBioAPI.Error.NONE;
        }

        internal static unsafe uint UCBioAPI_SetInitInfo(uint hHandle, byte nStructureType, void* pInitInfo)
        {
            infoInicial = *(UCBioAPI.Type.INIT_INFO_0*)pInitInfo;
            // Keeps Cadastro.numMaxCadastroDigitais equal to the MaxFingersForEnroll that
            // GetInitInfo will report from now on.
            Cadastro.numMaxCadastroDigitais = (int)infoInicial.MaxFingersForEnroll;
            return UCBioAPI.Error.NONE;
        }

        /// <summary>
        /// Um dispositivo. As listas ficam com este lado e valem até a próxima enumeração.
        /// </summary>
        internal static unsafe uint UCBioAPI_EnumerateDeviceEx(uint hHandle, uint* pNumDevice, short** ppDeviceID, UCBioAPI._UCBioAPI_DEVICE_INFO_EX** ppDeviceInfoEx, uint nReserved, void* pReserved)
        {
            // Freeing the previous block invalidates any pointers handed out by the previous
            // enumeration.
            if (dispositivos != IntPtr.Zero) Marshal.FreeHGlobal(dispositivos);
            // One allocation holds a short ID followed by the info struct; ids + 1 moves by
            // sizeof(short), so the info starts 2 bytes in.
            dispositivos = Marshal.AllocHGlobal(sizeof(short) + sizeof(UCBioAPI._UCBioAPI_DEVICE_INFO_EX));
            short* ids = (short*)dispositivos;
            UCBioAPI._UCBioAPI_DEVICE_INFO_EX* info = (UCBioAPI._UCBioAPI_DEVICE_INFO_EX*)(ids + 1);
            *info = new UCBioAPI._UCBioAPI_DEVICE_INFO_EX();
            ids[0] = ID_DISPOSITIVO;
            info->NameID = ID_DISPOSITIVO;
            // The lengths passed match the sizes copiaTexto must stay within, so one byte of each
            // field is left for the terminator.
            copiaTexto("ASO15", &info->Name01, 64);
            copiaTexto("Sensor biométrico Cama ASO15", &info->Description001, 256);
            copiaTexto("SPL_ASO15.dll", &info->Dll01, 64);
            info->Brightness = cama.getDeviceInfo().Brightness;
            *pNumDevice = 1;
            *ppDeviceID = ids;
            *ppDeviceInfoEx = info;
            return UCBioAPI.Error.NONE;
        }

        /// <summary>
        /// Copies at most tamanho - 1 bytes of the text in the default encoding and never writes
        /// the last byte, which stays 0 from the zeroed struct. Example: "ASO15" into 64 bytes
        /// writes 5 bytes; a 70-byte text would be cut at 63.
        /// </summary>
        private static unsafe void copiaTexto(string texto, sbyte* destino, int tamanho)
        {
            byte[] bytes = System.Text.Encoding.Default.GetBytes(texto);
            for (int i = 0; i < tamanho - 1 && i < bytes.Length; i++) destino[i] = (sbyte)bytes[i];
        }

        internal static uint UCBioAPI_OpenDevice(uint hHandle, short nDeviceID)
        {
            // An open sensor is reported as DEVICE_ALREADY_OPENED instead of being started again;
            // nDeviceID is not checked.
            if (cama.verificaSeIniciada()) return UCBioAPI.Error.DEVICE_ALREADY_OPENED;
            return cama.Iniciar();
        }

        internal static unsafe uint UCBioAPI_OpenDeviceEx(uint hHandle, short nDeviceID, uint nReserved, void* pReserved)
        {
            return UCBioAPI_OpenDevice(hHandle, nDeviceID);
        }

        internal static uint UCBioAPI_CloseDevice(uint hHandle, short nDeviceID)
        {
            // Closing a sensor that is not started returns DEVICE_NOT_OPENED without calling
            // fechar.
            if (!cama.Iniciada) return UCBioAPI.Error.DEVICE_NOT_OPENED;
            return cama.fechar(hHandle);
        }

        internal static unsafe uint UCBioAPI_GetDeviceInfo(uint hHandle, short nDeviceID, byte nStructureType, void* pDeviceInfo)
        {
            *(UCBioAPI.Type.DEVICE_INFO_0*)pDeviceInfo = cama.getDeviceInfo();
            return UCBioAPI.Error.NONE;
        }

        /// <summary>O sensor Cama não recebe ajustes de imagem.</summary>
        internal static unsafe uint UCBioAPI_SetDeviceInfo(uint hHandle, short nDeviceID, byte nStructureType, void* pDeviceInfo)
        {
            return UCBioAPI.Error.FUCTION_NOT_SUPPORTED;
        }

        internal static short UCBioAPI_GetOpenedDeviceID(uint hHandle)
        {
            // Reports ID 1 only while the sensor is started, otherwise DEVICE_ID.NONE.
            return cama.Iniciada ? ID_DISPOSITIVO : UCBioAPI.Type.DEVICE_ID.NONE;
        }

        internal static unsafe uint UCBioAPI_CheckFinger(uint hHandle, int* bExistFinger)
        {
            *bExistFinger = cama.haDedoLeitor() ? 1 : 0;
            return UCBioAPI.Error.NONE;
        }

        /// <summary>A tela de cadastro tem arte própria: não há skin a carregar.</summary>
        internal static unsafe int UCBioAPI_SetSkinResource(char* szResPath)
        {
            return 0;
        }
        #endregion

        #region FIR por handle
        /// <summary>
        /// Os handles são ids de template da CamaBio; o buffer circular os reaproveita.
        /// </summary>
        internal static uint UCBioAPI_FreeFIRHandle(uint hFIR)
        {
            return UCBioAPI.Error.NONE;
        }

        /// <summary>
        /// O FIR completo: os dados são o registro da CamaBio (499 bytes por dedo).
        /// </summary>
        internal static unsafe uint UCBioAPI_GetExtendedFIRFromHandle(uint hFIR, void* pFIR, uint Format)
        {
            byte[] dados;
            // The FIR data is the CamaBio record for this id; a read error is returned unchanged.
            uint retorno = lerHandle(hFIR, out dados);
            if (retorno != UCBioAPI.Error.NONE) return retorno;
            UCBioAPI._UCBioAPI_FIR* fir = (UCBioAPI._UCBioAPI_FIR*)pFIR;
            fir->Format = Format;
            fir->Header = cabecalho(hFIR, dados);
            // Data is allocated with AllocHGlobal, so the caller must release it through
            // UCBioAPI_FreeFIR, which frees with FreeHGlobal.
            fir->Data = (byte*)Marshal.AllocHGlobal(dados.Length);
            Marshal.Copy(dados, 0, (IntPtr)fir->Data, dados.Length);
            return UCBioAPI.Error.NONE;
        }

        internal static unsafe uint UCBioAPI_GetExtendedHeaderFromHandle(uint hFIR, void* pHeader, uint Format)
        {
            byte[] dados;
            uint retorno = lerHandle(hFIR, out dados);
            // The header is written only when the read succeeded.
            if (retorno == UCBioAPI.Error.NONE) *(UCBioAPI.Type.FIR_HEADER*)pHeader = cabecalho(hFIR, dados);
            return retorno;
        }

        private static unsafe UCBioAPI.Type.FIR_HEADER cabecalho(uint hFIR, byte[] dados)
        {
            UCBioAPI.Type.FIR_HEADER h = new UCBioAPI.Type.FIR_HEADER();
            h.Length = (uint)sizeof(UCBioAPI.Type.FIR_HEADER);
            h.DataLength = (uint)dados.Length;
            h.Version = 1;
            h.DataType = (ushort)UCBioAPI.Type.FIR_DATA_TYPE.PROCESSED;
            // The id of the last capture (100) is marked VERIFY; any circular-buffer id (0 to 99)
            // is marked ENROLL.
            h.Purpose = (ushort)(hFIR == CamaBio.TAM_BUFER_CIRCULA_AND_ID_TEMP ? UCBioAPI.Type.FIR_PURPOSE.VERIFY : UCBioAPI.Type.FIR_PURPOSE.ENROLL);
            h.Quality = (ushort)cama.calculaQualidade(dados);
            return h;
        }

        internal static unsafe uint UCBioAPI_FreeFIR(void* pFIR)
        {
            UCBioAPI._UCBioAPI_FIR* fir = (UCBioAPI._UCBioAPI_FIR*)pFIR;
            // Nulling Data after the free makes a second FreeFIR on the same struct pass zero to
            // FreeHGlobal, which does nothing.
            Marshal.FreeHGlobal((IntPtr)fir->Data);
            fir->Data = null;
            return UCBioAPI.Error.NONE;
        }

        /// <summary>Não há payload guardado nos templates da Cama.</summary>
        internal static unsafe uint UCBioAPI_FreePayload(UCBioAPI._UCBioAPI_FIR_PAYLOAD* pPayload)
        {
            return UCBioAPI.Error.NONE;
        }

        /// <summary>
        /// O texto é o Base64 do registro da CamaBio, em Unicode ou ANSI conforme bIsWide.
        /// </summary>
        internal static unsafe uint UCBioAPI_GetExtendedTextFIRFromHandle(uint hFIR, UCBioAPI._UCBioAPI_FIR_TEXTENCODE* pTextFIR, int bIsWide, uint Format)
        {
            byte[] dados;
            uint retorno = lerHandle(hFIR, out dados);
            if (retorno != UCBioAPI.Error.NONE) return retorno;
            // Example: one finger record of 499 bytes becomes 668 Base64 characters.
            string texto = Convert.ToBase64String(dados);
            pTextFIR->IsWideChar = bIsWide;
            // Allocated with AllocHGlobal in the chosen width and released by
            // UCBioAPI_FreeTextFIR.
            pTextFIR->TextFIR = (sbyte*)(bIsWide != 0 ? Marshal.StringToHGlobalUni(texto) : Marshal.StringToHGlobalAnsi(texto));
            return UCBioAPI.Error.NONE;
        }

        internal static unsafe uint UCBioAPI_FreeTextFIR(UCBioAPI._UCBioAPI_FIR_TEXTENCODE* pTextFIR)
        {
            Marshal.FreeHGlobal((IntPtr)pTextFIR->TextFIR);
            pTextFIR->TextFIR = null;
            return UCBioAPI.Error.NONE;
        }

        private static uint lerHandle(uint hFIR, out byte[] dados)
        {
            int quant;
            // The count output is discarded; only the record bytes and the return code are used
            // here.
            return cama.getTemplatesData(hFIR, out dados, out quant, false);
        }

        /// <summary>
        /// Os registros [dedo][498 bytes] de um FIR de entrada, em qualquer das três formas.
        /// </summary>
        private static unsafe uint lerRegistros(UCBioAPI._UCBioAPI_INPUT_FIR* entrada, out byte[] dados)
        {
            // Set to null so every early return leaves a defined output.
            dados = null;
            if (entrada == null) return UCBioAPI.Error.INVALID_POINTER;
            switch ((UCBioAPI.Type.INPUT_FIR_FORM)entrada->Form)
            {
                case UCBioAPI.Type.INPUT_FIR_FORM.HANDLE:
                    // The handle form returns directly, so it skips the 499-byte check below.
                    return lerHandle(*entrada->InputFIR.FIRinBSP, out dados);
                case UCBioAPI.Type.INPUT_FIR_FORM.FULLFIR:
                    UCBioAPI._UCBioAPI_FIR* fir = (UCBioAPI._UCBioAPI_FIR*)entrada->InputFIR.FIR;
                    // The copy length comes from the caller's header DataLength.
                    dados = new byte[fir->Header.DataLength];
                    Marshal.Copy((IntPtr)fir->Data, dados, 0, dados.Length);
                    break;
                case UCBioAPI.Type.INPUT_FIR_FORM.TEXTENCODE:
                    UCBioAPI._UCBioAPI_FIR_TEXTENCODE* texto = entrada->InputFIR.TextFIR;
                    // The width flag picks how the text is read before Base64 decoding; text that
                    // is not valid Base64 makes Convert throw.
                    dados = Convert.FromBase64String(texto->IsWideChar != 0 ? Marshal.PtrToStringUni((IntPtr)texto->TextFIR) : Marshal.PtrToStringAnsi((IntPtr)texto->TextFIR));
                    break;
                default:
                    return UCBioAPI.Error.UNKNOWN_INPUTFORMAT;
            }
            // Valid data is non-empty and a multiple of 499 bytes (1 finger byte plus 498 template
            // bytes). Example: 998 bytes holds two fingers and passes; 500 bytes gives
            // INVALID_TEMPLATE.
            return dados.Length == 0 || dados.Length % 499 != 0 ? (uint)UCBioAPI.Error.INVALID_TEMPLATE : UCBioAPI.Error.NONE;
        }

        /// <summary>
        /// Guarda os registros no buffer da CamaBio, um template por dedo, e liga os dedos à primeira posição
        /// como o cadastro faz ao salvar. Um dedo repetido vai para o próximo dedo livre.
        /// </summary>
        private static uint importar(byte[] registros, out uint id)
        {
            // One slot per finger 0..9; VALOR_INVALIDO marks a free slot.
            uint[] ids = new uint[10];
            for (int i = 0; i < 10; i++) ids[i] = CamaBio.VALOR_INVALIDO;
            id = CamaBio.VALOR_INVALIDO;
            int primeiroDedo = 0;
            for (int i = 0; i < registros.Length / 499; i++)
            {
                // The finger byte is taken modulo 10 and then moved up to the next free slot.
                // Example: finger bytes 3, 3, 9, 9 land in slots 3, 4 and 9; the fourth finds 9
                // taken, reaches 10 and returns INIT_MAXFINGERFORENROLL.
                int dedo = registros[i * 499] % 10;
                while (dedo < 10 && ids[dedo] != CamaBio.VALOR_INVALIDO) dedo++;
                if (dedo >= 10) return UCBioAPI.Error.INIT_MAXFINGERFORENROLL;
                byte[] template = new byte[498];
                // Skips the finger byte and copies only the 498-byte template.
                Array.Copy(registros, i * 499 + 1, template, 0, 498);
                cama.ImportarTemplateBuffer(template, out ids[dedo]);
                // The first record's buffer id becomes the returned handle, and its finger is the
                // one that will carry the full id list.
                if (i == 0) { id = ids[dedo]; primeiroDedo = dedo; }
            }
            for (int dedo = 0; dedo < 10; dedo++)
                if (ids[dedo] != CamaBio.VALOR_INVALIDO) cama.setTemplateBuffer(ids[dedo], dedo, dedo == primeiroDedo ? ids : null);
            return UCBioAPI.Error.NONE;
        }

        /// <summary>
        /// Um registro de 499 bytes como FIR completo, para comparar com a CamaBio.
        /// </summary>
        private static unsafe uint compara(UCBioAPI._UCBioAPI_INPUT_FIR* entrada, byte[] registro, int inicio, out bool combinam)
        {
            // Copies one 499-byte record starting at inicio into its own array so that it can be
            // pinned.
            byte[] dados = new byte[499];
            Array.Copy(registro, inicio, dados, 0, 499);
            // The pinned pointer is valid only inside this block, so the comparison must run here,
            // while fir.Data still points at the array.
            fixed (byte* p = dados)
            {
                UCBioAPI._UCBioAPI_FIR fir = new UCBioAPI._UCBioAPI_FIR();
                fir.Header.DataLength = 499;
                fir.Data = p;
                UCBioAPI._UCBioAPI_INPUT_FIR guardado = new UCBioAPI._UCBioAPI_INPUT_FIR();
                guardado.Form = (byte)UCBioAPI.Type.INPUT_FIR_FORM.FULLFIR;
                guardado.InputFIR.FIR = &fir;
                return cama.ComparaTemplates(entrada, &guardado, out combinam);
            }
        }
        #endregion

        #region Captura, cadastro e verificação
        /// <summary>Milissegundos da UCBioAPI (DEFAULT: o do INIT_INFO_0) em segundos para a CamaBio.</summary>
        private static int segundos(int nTimeout)
        {
            // DEFAULT is replaced by the configured DefaultTimeout before conversion.
            if (nTimeout == UCBioAPI.Type.TIMEOUT.DEFAULT) nTimeout = (int)infoInicial.DefaultTimeout;
            // Rounds up to whole seconds: 1500 ms gives 2, 1 ms gives 1, and 0 or a negative value
            // gives 0.
            return nTimeout <= 0 ? 0 : (nTimeout + 999) / 1000;
        }

        private static unsafe IntPtr janela(UCBioAPI._UCBioAPI_WINDOW_OPTION* pWindowOption)
        {
            // A null option means no window handle is passed to the sensor.
            return pWindowOption == null ? IntPtr.Zero : (IntPtr)pWindowOption->FingerWnd;
        }

        internal static unsafe uint UCBioAPI_Capture(uint hHandle, ushort nPurpose, uint* phCapturedFIR, int nTimeout, uint* phAuditData, UCBioAPI._UCBioAPI_WINDOW_OPTION* pWindowOption)
        {
            uint id;
            int qualidade;
            // nPurpose is not passed on; the quality that comes out is not returned to the caller.
            uint retorno = cama.capturaTemplate(segundos(nTimeout), janela(pWindowOption), out id, out qualidade);
            if (retorno != UCBioAPI.Error.NONE) return retorno;
            *phCapturedFIR = id;
            // The audit handle is the capture id, which is what AuditFIRToImage needs to find the
            // image.
            if (phAuditData != null) *phAuditData = id;
            return UCBioAPI.Error.NONE;
        }

        /// <summary>
        /// Os templates da Cama já saem processados: um handle fica como está; um FIR completo ou texto
        /// entra no buffer.
        /// </summary>
        internal static unsafe uint UCBioAPI_Process(uint hHandle, UCBioAPI._UCBioAPI_INPUT_FIR* piCapturedFIR, uint* phProcessedFIR)
        {
            byte[] registros;
            // Any input is read and validated first, so a bad handle fails here.
            uint retorno = lerRegistros(piCapturedFIR, out registros);
            if (retorno != UCBioAPI.Error.NONE) return retorno;
            // A handle passes through unchanged: no new buffer entry is made.
            if (piCapturedFIR->Form == (byte)UCBioAPI.Type.INPUT_FIR_FORM.HANDLE)
            {
                *phProcessedFIR = *piCapturedFIR->InputFIR.FIRinBSP;
                return UCBioAPI.Error.NONE;
            }
            // A full or text FIR is imported, so the result is a new buffer id.
            return importar(registros, out *phProcessedFIR);
        }

        /// <summary>
        /// Um novo template com os dedos do guardado (se houver) mais os da captura.
        /// </summary>
        internal static unsafe uint UCBioAPI_CreateTemplate(uint hHandle, UCBioAPI._UCBioAPI_INPUT_FIR* piCapturedFIR, UCBioAPI._UCBioAPI_INPUT_FIR* piStoredTemplate, uint* phNewTemplate, UCBioAPI._UCBioAPI_FIR_PAYLOAD* pPayload)
        {
            // guardado starts empty, so with no stored template only the captured records are
            // imported.
            byte[] capturado, guardado = new byte[0];
            uint retorno = lerRegistros(piCapturedFIR, out capturado);
            if (retorno == UCBioAPI.Error.NONE && piStoredTemplate != null) retorno = lerRegistros(piStoredTemplate, out guardado);
            if (retorno != UCBioAPI.Error.NONE) return retorno;
            // Stored records come first, so the stored template's first finger gives the returned
            // id; a captured finger that repeats a stored one moves to the next free finger in
            // importar.
            byte[] registros = new byte[guardado.Length + capturado.Length];
            guardado.CopyTo(registros, 0);
            capturado.CopyTo(registros, guardado.Length);
            return importar(registros, out *phNewTemplate);
        }

        internal static unsafe uint UCBioAPI_VerifyMatch(uint hHandle, UCBioAPI._UCBioAPI_INPUT_FIR* piProcessedFIR, UCBioAPI._UCBioAPI_INPUT_FIR* piStoredTemplate, int* pbResult, UCBioAPI._UCBioAPI_FIR_PAYLOAD* pPayload)
        {
            bool combinam;
            // The result is written even when the comparison returns an error.
            uint retorno = cama.ComparaTemplates(piProcessedFIR, piStoredTemplate, out combinam);
            *pbResult = combinam ? 1 : 0;
            // The payload is returned zeroed.
            if (pPayload != null) *pPayload = new UCBioAPI._UCBioAPI_FIR_PAYLOAD();
            return retorno;
        }

        /// <summary>A Cama compara só o primeiro dedo de cada lado: as opções de dedo não se aplicam.</summary>
        internal static unsafe uint UCBioAPI_VerifyMatchEx(uint hHandle, UCBioAPI._UCBioAPI_INPUT_FIR* piProcessedFIR, UCBioAPI._UCBioAPI_INPUT_FIR* piStoredTemplate, int* pbResult, UCBioAPI._UCBioAPI_FIR_PAYLOAD* pPayload, void* pMatchOption)
        {
            return UCBioAPI_VerifyMatch(hHandle, piProcessedFIR, piStoredTemplate, pbResult, pPayload);
        }

        /// <summary>
        /// Com a janela INVISIBLE, três leituras de um dedo sem diálogo; senão, o diálogo de cadastro.
        /// </summary>
        internal static unsafe uint UCBioAPI_Enroll(uint hHandle, UCBioAPI._UCBioAPI_INPUT_FIR* piStoredTemplate, uint* phNewTemplate, UCBioAPI._UCBioAPI_FIR_PAYLOAD* pPayload, int nTimeout, uint* phAuditData, UCBioAPI._UCBioAPI_WINDOW_OPTION* pWindowOption)
        {
            uint id;
            uint retorno;
            // The INVISIBLE bit selects a capture with no dialog using the caller's timeout and
            // window; otherwise the enrollment dialog runs.
            if (pWindowOption != null && (pWindowOption->WindowStyle & UCBioAPI.Type.WINDOW_STYLE.INVISIBLE) != 0)
                retorno = cama.capturaTemplateRegistro(segundos(nTimeout), janela(pWindowOption), out id);
            else
                retorno = cama.Enroll(out id);
            if (retorno != UCBioAPI.Error.NONE) return retorno;
            *phNewTemplate = id;
            if (phAuditData != null) *phAuditData = id;
            return UCBioAPI.Error.NONE;
        }

        internal static unsafe uint UCBioAPI_Verify(uint hHandle, UCBioAPI._UCBioAPI_INPUT_FIR* piStoredTemplate, int* pbResult, UCBioAPI._UCBioAPI_FIR_PAYLOAD* pPayload, int nTimeout, uint* phAuditData, UCBioAPI._UCBioAPI_WINDOW_OPTION* pWindowOption)
        {
            uint id;
            *pbResult = 0;
            // Captures through UCBioAPI_Capture, which also fills phAuditData.
            uint retorno = UCBioAPI_Capture(hHandle, (ushort)UCBioAPI.Type.FIR_PURPOSE.VERIFY, &id, nTimeout, phAuditData, pWindowOption);
            if (retorno != UCBioAPI.Error.NONE) return retorno;
            UCBioAPI._UCBioAPI_INPUT_FIR capturado = new UCBioAPI._UCBioAPI_INPUT_FIR();
            capturado.Form = (byte)UCBioAPI.Type.INPUT_FIR_FORM.HANDLE;
            // Points at the local id; this is valid because VerifyMatch runs inside this frame.
            capturado.InputFIR.FIRinBSP = &id;
            return UCBioAPI_VerifyMatch(hHandle, &capturado, piStoredTemplate, pbResult, pPayload);
        }
        #endregion

        #region Export
        /// <summary>
        /// Um bloco de um template (498 bytes, o tamanho da Cama) por dedo.
        /// </summary>
        internal static unsafe uint UCBioAPI_FIRToTemplate(uint hHandle, UCBioAPI._UCBioAPI_INPUT_FIR* piFIR, UCBioAPI.Export._UCBioAPI_EXPORT_DATA* pExportData, UCBioAPI.Type.TEMPLATE_TYPE nExportType)
        {
            byte[] registros;
            uint retorno = lerRegistros(piFIR, out registros);
            if (retorno != UCBioAPI.Error.NONE) return retorno;
            int quant = registros.Length / 499;
            *pExportData = new UCBioAPI.Export._UCBioAPI_EXPORT_DATA();
            pExportData->Length = (uint)sizeof(UCBioAPI.Export._UCBioAPI_EXPORT_DATA);
            pExportData->TemplateType = (uint)nExportType;
            pExportData->FingerNum = (byte)quant;
            // Export numbers fingers 1..10, so the first record's finger byte plus 1 is the
            // default, e.g. byte 0 gives 1.
            pExportData->DefaultFingerID = (byte)(registros[0] + 1);
            pExportData->SamplesPerFinger = 1;
            // The export is built from three levels of allocation: FingerInfo, one template block
            // per finger and its 498-byte data. UCBioAPI_FreeExportData releases them in the
            // reverse order.
            pExportData->FingerInfo = (UCBioAPI.Export._UCBioAPI_FINGER_BLOCK*)Marshal.AllocHGlobal(quant * sizeof(UCBioAPI.Export._UCBioAPI_FINGER_BLOCK));
            for (int i = 0; i < quant; i++)
            {
                UCBioAPI.Export._UCBioAPI_FINGER_BLOCK* dedo = pExportData->FingerInfo + i;
                dedo->Length = (uint)sizeof(UCBioAPI.Export._UCBioAPI_FINGER_BLOCK);
                // Unlike importar, the finger byte is not reduced modulo 10 here.
                dedo->FingerID = (byte)(registros[i * 499] + 1);
                dedo->Template = (UCBioAPI.Export._UCBioAPI_TEMPLATE_BLOCK*)Marshal.AllocHGlobal(sizeof(UCBioAPI.Export._UCBioAPI_TEMPLATE_BLOCK));
                dedo->Template->Length = 498;
                dedo->Template->Data = (byte*)Marshal.AllocHGlobal(498);
                Marshal.Copy(registros, i * 499 + 1, (IntPtr)dedo->Template->Data, 498);
            }
            return UCBioAPI.Error.NONE;
        }

        internal static unsafe uint UCBioAPI_FreeExportData(UCBioAPI.Export._UCBioAPI_EXPORT_DATA* pExportData)
        {
            for (int i = 0; i < pExportData->FingerNum; i++)
            {
                UCBioAPI.Export._UCBioAPI_FINGER_BLOCK* dedo = pExportData->FingerInfo + i;
                // SamplesPerFinger is 1 for exports made here, so each finger frees a single data
                // block.
                for (int s = 0; s < pExportData->SamplesPerFinger; s++) Marshal.FreeHGlobal((IntPtr)dedo->Template[s].Data);
                Marshal.FreeHGlobal((IntPtr)dedo->Template);
            }
            Marshal.FreeHGlobal((IntPtr)pExportData->FingerInfo);
            // Nulling the pointer and zeroing the count make a repeated call free nothing.
            pExportData->FingerInfo = null;
            pExportData->FingerNum = 0;
            return UCBioAPI.Error.NONE;
        }

        /// <summary>
        /// Cada dedo volta ao buffer da CamaBio com a primeira amostra (a Cama guarda uma por dedo).
        /// </summary>
        internal static unsafe uint UCBioAPI_ImportDataToFIREx(uint hHandle, UCBioAPI.Export._UCBioAPI_EXPORT_DATA* pExportData, ushort nPurpose, ushort nDataType, uint* phProcessedFIR, void* pReserved)
        {
            // 499 bytes per finger: the finger byte followed by the template.
            byte[] registros = new byte[499 * pExportData->FingerNum];
            for (int i = 0; i < pExportData->FingerNum; i++)
            {
                UCBioAPI.Export._UCBioAPI_FINGER_BLOCK* dedo = pExportData->FingerInfo + i;
                // Only the first sample block is read, and it must hold exactly 498 bytes.
                if (dedo->Template->Length != 498) return UCBioAPI.Error.INVALID_TEMPLATE;
                // Maps FingerID 1..10 back to 0..9, e.g. 10 becomes 9; a FingerID of 0 stays 0.
                registros[i * 499] = (byte)(dedo->FingerID == 0 ? 0 : dedo->FingerID - 1);
                Marshal.Copy((IntPtr)dedo->Template->Data, registros, i * 499 + 1, 498);
            }
            // An export with zero fingers produces no records and is rejected.
            if (registros.Length == 0) return UCBioAPI.Error.INVALID_TEMPLATE;
            return importar(registros, out *phProcessedFIR);
        }

        /// <summary>
        /// A imagem guardada com a captura, em tons de cinza de 8 bits.
        /// </summary>
        internal static unsafe uint UCBioAPI_AuditFIRToImage(uint hHandle, UCBioAPI._UCBioAPI_INPUT_FIR* piAuditFIR, UCBioAPI.Export._UCBioAPI_EXPORT_AUDIT_DATA* pExportAuditData)
        {
            // Only the handle form can carry an image.
            if (piAuditFIR == null || piAuditFIR->Form != (byte)UCBioAPI.Type.INPUT_FIR_FORM.HANDLE) return UCBioAPI.Error.INVALID_POINTER;
            uint id = *piAuditFIR->InputFIR.FIRinBSP;
            // Ids above the last-capture slot are not looked up and fail as invalid data.
            Bitmap imagem = id <= CamaBio.TAM_BUFER_CIRCULA_AND_ID_TEMP ? cama.getImagem(id) : null;
            if (imagem == null) return (uint)CodigosErro.ASO01_DADOS_INVALIDOS;
            int largura = imagem.Width, altura = imagem.Height;
            UCBioAPI.Export._UCBioAPI_IMAGE_DATA* amostra = (UCBioAPI.Export._UCBioAPI_IMAGE_DATA*)Marshal.AllocHGlobal(sizeof(UCBioAPI.Export._UCBioAPI_IMAGE_DATA));
            amostra->Length = (uint)(largura * altura);
            amostra->Data = (byte*)Marshal.AllocHGlobal(largura * altura);
            for (int y = 0; y < altura; y++)
                for (int x = 0; x < largura; x++)
                {
                    Color cor = imagem.GetPixel(x, y);
                    // Integer luminance with weights 30, 59 and 11 percent; pure red (255, 0, 0)
                    // gives 7650 / 100 = 76.
                    amostra->Data[y * largura + x] = (byte)((cor.R * 30 + cor.G * 59 + cor.B * 11) / 100);
                }
            UCBioAPI.Export._UCBioAPI_AUDIT_DATA* dedo = (UCBioAPI.Export._UCBioAPI_AUDIT_DATA*)Marshal.AllocHGlobal(sizeof(UCBioAPI.Export._UCBioAPI_AUDIT_DATA));
            dedo->Length = (uint)sizeof(UCBioAPI.Export._UCBioAPI_AUDIT_DATA);
            // The image is not tied to a finger, so FingerID stays 0.
            dedo->FingerID = 0;
            dedo->Image = amostra;
            *pExportAuditData = new UCBioAPI.Export._UCBioAPI_EXPORT_AUDIT_DATA();
            pExportAuditData->Length = (uint)sizeof(UCBioAPI.Export._UCBioAPI_EXPORT_AUDIT_DATA);
            // One finger with one sample; UCBioAPI_FreeExportAuditData releases the image data,
            // the image block and the audit block.
            pExportAuditData->FingerNum = 1;
            pExportAuditData->SamplesPerFinger = 1;
            pExportAuditData->ImageWidth = (uint)largura;
            pExportAuditData->ImageHeight = (uint)altura;
            pExportAuditData->AuditData = dedo;
            return UCBioAPI.Error.NONE;
        }

        internal static unsafe uint UCBioAPI_FreeExportAuditData(UCBioAPI.Export._UCBioAPI_EXPORT_AUDIT_DATA* pExportAuditData)
        {
            for (int i = 0; i < pExportAuditData->FingerNum; i++)
            {
                UCBioAPI.Export._UCBioAPI_AUDIT_DATA* dedo = pExportAuditData->AuditData + i;
                // Frees each sample's pixel buffer, then the image block that holds them.
                for (int s = 0; s < pExportAuditData->SamplesPerFinger; s++) Marshal.FreeHGlobal((IntPtr)dedo->Image[s].Data);
                Marshal.FreeHGlobal((IntPtr)dedo->Image);
            }
            Marshal.FreeHGlobal((IntPtr)pExportAuditData->AuditData);
            // Nulling and zeroing make a repeated call free nothing.
            pExportAuditData->AuditData = null;
            pExportAuditData->FingerNum = 0;
            return UCBioAPI.Error.NONE;
        }
        #endregion

        #region FastSearch
        /// <summary>
        /// Uma digital da base de busca: usuário, dedo (1..10), amostra e o registro de 499 bytes.
        /// </summary>
        private class DigitalBusca
        {
            /// <summary>
            /// FingerID here is 1..10, while the first byte of Registro keeps the sensor's 0..9
            /// finger.
            /// </summary>
            public UCBioAPI.FastSearch.FP_INFO Info;
            public byte[] Registro;
        }

        /// <summary>
        /// In-memory base searched in insertion order; UCBioAPI_LoadFastSearchDBFromFile replaces
        /// it as a whole.
        /// </summary>
        private static List<DigitalBusca> baseBusca = new List<DigitalBusca>();
        /// <summary>
        /// Kept only to be returned by UCBioAPI_GetFastSearchInitInfo.
        /// </summary>
        private static UCBioAPI.FastSearch.INIT_INFO_0 infoBusca = new UCBioAPI.FastSearch.INIT_INFO_0();

        internal static uint UCBioAPI_InitFastSearchEngine(uint hHandle)
        {
            // Starting the engine empties any base left from before.
            baseBusca.Clear();
            return UCBioAPI.Error.NONE;
        }

        /// <summary>
        /// O motor é um só para o handle único do módulo: a base fica até ClearFastSearchDB ou um novo início.
        /// </summary>
        internal static uint UCBioAPI_TerminateFastSearchEngine(uint hHandle)
        {
            return UCBioAPI.Error.NONE;
        }

        internal static unsafe uint UCBioAPI_SetFastSearchInitInfo(uint hHandle, byte nStructureType, void* pInitInfo)
        {
            // nStructureType is not checked; the buffer is read as an INIT_INFO_0.
            infoBusca = *(UCBioAPI.FastSearch.INIT_INFO_0*)pInitInfo;
            return UCBioAPI.Error.NONE;
        }

        internal static unsafe uint UCBioAPI_GetFastSearchInitInfo(uint hHandle, byte nStructureType, void* pInitInfo)
        {
            *(UCBioAPI.FastSearch.INIT_INFO_0*)pInitInfo = infoBusca;
            return UCBioAPI.Error.NONE;
        }

        /// <summary>
        /// Uma entrada por dedo do FIR; SampleCount conta as amostras acrescentadas a cada dedo.
        /// </summary>
        internal static unsafe uint UCBioAPI_AddFIRToFastSearchDB(uint hHandle, UCBioAPI._UCBioAPI_INPUT_FIR* pInputFIR, uint nUserID, UCBioAPI.FastSearch.SAMPLE_INFO* pSampleInfo)
        {
            byte[] registros;
            uint retorno = lerRegistros(pInputFIR, out registros);
            if (retorno != UCBioAPI.Error.NONE) return retorno;
            *pSampleInfo = new UCBioAPI.FastSearch.SAMPLE_INFO();
            pSampleInfo->ID = nUserID;
            // SampleCount is read as a byte array starting at Unknown, so amostras[FingerID] is
            // the counter FingerID bytes after it.
            byte* amostras = &pSampleInfo->SampleCount.Unknown;
            for (int i = 0; i < registros.Length / 499; i++)
            {
                DigitalBusca d = new DigitalBusca();
                d.Info.ID = nUserID;
                // The finger byte 0..9 becomes the API's 1..10.
                d.Info.FingerID = (byte)(registros[i * 499] % 10 + 1);
                // The sample number is how many entries the base already holds for this user and
                // finger. Example: adding finger 2 of user 7 twice gives 0, then 1.
                d.Info.SampleNumber = (byte)baseBusca.FindAll(x => x.Info.ID == nUserID && x.Info.FingerID == d.Info.FingerID).Count;
                d.Registro = new byte[499];
                Array.Copy(registros, i * 499, d.Registro, 0, 499);
                baseBusca.Add(d);
                amostras[d.Info.FingerID]++;
            }
            return UCBioAPI.Error.NONE;
        }

        /// <summary>
        /// Tira o dedo da base e do sensor; só falha se nenhum dos dois o tinha.
        /// </summary>
        internal static unsafe uint UCBioAPI_RemoveFpFromFastSearchDB(uint hHandle, UCBioAPI.FastSearch.FP_INFO* pFpInfo)
        {
            uint id = pFpInfo->ID;
            byte dedo = pFpInfo->FingerID;
            // Removes every sample of that user and finger.
            int removidos = baseBusca.RemoveAll(x => x.Info.ID == id && x.Info.FingerID == dedo);
            // The sensor removal is tried even when the base had no match.
            uint retorno = cama.RemoverTemplate(id, dedo);
            // Success if the base held the finger; otherwise the sensor's own result decides.
            return removidos > 0 ? UCBioAPI.Error.NONE : retorno;
        }

        internal static uint UCBioAPI_RemoveUserFromFastSearchDB(uint hHandle, uint nUserID)
        {
            int removidos = baseBusca.RemoveAll(x => x.Info.ID == nUserID);
            cama.removerUsuarios(nUserID);
            // The result depends only on whether the base had entries for the user.
            return removidos > 0 ? UCBioAPI.Error.NONE : (uint)CodigosErro.ASO01_ERRO_NAO_FOI_POSSIVEL_REMOVER_TEMPLATE;
        }

        /// <summary>
        /// Compara o FIR com cada digital da base pela CamaBio, avisando o callback a cada uma; a primeira
        /// que combina é a identificada.
        /// </summary>
        internal static unsafe uint UCBioAPI_IdentifyFIRFromFastSearchDB(uint hHandle, UCBioAPI._UCBioAPI_INPUT_FIR* pInputFIR, uint nSecuLevel, UCBioAPI.FastSearch.FP_INFO* pFpInfo, void* pCallbackInfo)
        {
            UCBioAPI._UCBioAPI_CALLBACK_INFO* callback = (UCBioAPI._UCBioAPI_CALLBACK_INFO*)pCallbackInfo;
            UCBioAPI.FastSearch.FASTSEARCH_CALLBACK funcao = null;
            // The callback is optional; without one the search runs straight through.
            if (callback != null && callback->CallBackFunction != null)
                funcao = (UCBioAPI.FastSearch.FASTSEARCH_CALLBACK)Marshal.GetDelegateForFunctionPointer((IntPtr)callback->CallBackFunction, typeof(UCBioAPI.FastSearch.FASTSEARCH_CALLBACK));
            for (int i = 0; i < baseBusca.Count; i++)
            {
                UCBioAPI.FastSearch.CALLBACK_PARAM_0 parametro = new UCBioAPI.FastSearch.CALLBACK_PARAM_0();
                parametro.TotalCount = (uint)baseBusca.Count;
                parametro.MatchedIndex = (uint)i;
                // The callback is told the total and the current index before each comparison;
                // STOP ends the search before that entry is compared.
                if (funcao != null && funcao(ref parametro, (IntPtr)callback->UserCallBackParam) == UCBioAPI.FastSearch.CALLBACK_RETURN.STOP)
                    return UCBioAPI.Error.FASTSEARCH_IDENTIFY_STOP;
                bool combinam;
                // Each stored record is compared whole, from its finger byte, as a 499-byte full
                // FIR.
                uint retorno = compara(pInputFIR, baseBusca[i].Registro, 0, out combinam);
                // A comparison error ends the search with that error.
                if (retorno != UCBioAPI.Error.NONE) return retorno;
                if (combinam)
                {
                    *pFpInfo = baseBusca[i].Info;
                    return UCBioAPI.Error.NONE;
                }
            }
            // No entry matched.
            return UCBioAPI.Error.FASTSEARCH_IDENTIFY_FAIL;
        }

        internal static uint UCBioAPI_ClearFastSearchDB(uint hHandle)
        {
            baseBusca.Clear();
            return UCBioAPI.Error.NONE;
        }

        /// <summary>
        /// Arquivo: a quantidade e, por digital, usuário, dedo, amostra e o registro de 499 bytes.
        /// </summary>
        internal static unsafe uint UCBioAPI_SaveFastSearchDBToFile(uint hHandle, sbyte* szFilepath)
        {
            try
            {
                // The layout is an Int32 count, then for each entry a UInt32 ID, a finger byte, a
                // sample byte and 499 record bytes. Example: two entries take 4 + 2 × 505 = 1014
                // bytes.
                using (BinaryWriter arquivo = new BinaryWriter(File.Create(Marshal.PtrToStringAnsi((IntPtr)szFilepath))))
                {
                    arquivo.Write(baseBusca.Count);
                    foreach (DigitalBusca d in baseBusca)
                    {
                        arquivo.Write(d.Info.ID);
                        arquivo.Write(d.Info.FingerID);
                        arquivo.Write(d.Info.SampleNumber);
                        arquivo.Write(d.Registro);
                    }
                }
            }
            catch (Exception ex)
            {
                registroLog.WriteEntry(ex);
                // Any failure while creating or writing the file is logged and returned as
                // FASTSEARCH_SAVE_DB.
                return UCBioAPI.Error.FASTSEARCH_SAVE_DB;
            }
            return UCBioAPI.Error.NONE;
        }

        internal static unsafe uint UCBioAPI_LoadFastSearchDBFromFile(uint hHandle, sbyte* szFilepath)
        {
            // The file is read into a new list, so a failed load leaves the current base
            // untouched.
            List<DigitalBusca> lidas = new List<DigitalBusca>();
            try
            {
                using (BinaryReader arquivo = new BinaryReader(File.OpenRead(Marshal.PtrToStringAnsi((IntPtr)szFilepath))))
                {
                    // A count of zero or less loads an empty base.
                    for (int n = arquivo.ReadInt32(); n > 0; n--)
                    {
                        DigitalBusca d = new DigitalBusca();
                        d.Info.ID = arquivo.ReadUInt32();
                        d.Info.FingerID = arquivo.ReadByte();
                        d.Info.SampleNumber = arquivo.ReadByte();
                        d.Registro = arquivo.ReadBytes(499);
                        // ReadBytes returns fewer bytes at the end of the file, so a short record
                        // is treated as a truncated file.
                        if (d.Registro.Length != 499) throw new EndOfStreamException();
                        lidas.Add(d);
                    }
                }
            }
            catch (Exception ex)
            {
                registroLog.WriteEntry(ex);
                return UCBioAPI.Error.FASTSEARCH_LOAD_DB;
            }
            // The base is replaced only after the whole file was read.
            baseBusca = lidas;
            return UCBioAPI.Error.NONE;
        }

        internal static unsafe uint UCBioAPI_GetFpCountFromFastSearchDB(uint hHandle, uint* pDataCount)
        {
            *pDataCount = (uint)baseBusca.Count;
            return UCBioAPI.Error.NONE;
        }

        internal static unsafe uint UCBioAPI_CheckFpExistInFastSearchDB(uint hHandle, UCBioAPI.FastSearch.FP_INFO* pFpInfo, int* pExist)
        {
            UCBioAPI.FastSearch.FP_INFO procurado = *pFpInfo;
            *pExist = baseBusca.Exists(x => x.Info.ID == procurado.ID && x.Info.FingerID == procurado.FingerID && x.Info.SampleNumber == procurado.SampleNumber) ? 1 : 0;
            return UCBioAPI.Error.NONE;
        }
        #endregion
    }
}
