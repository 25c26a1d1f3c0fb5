/*
 * Converts the managed fingerprint types (input FIRs, full FIRs, payloads, window options, export
 * data) into native structures in unmanaged memory, calls the matching UCBioAPI_ entry point
 * through m_hUCBioBSP, and copies the results back into managed objects. Each core follows the
 * same order: build the native inputs, make the call, then free those inputs whatever the result.
 * On Error.NONE it copies the outputs, and then releases any native-owned output with the matching
 * UCBioAPI_Free* call. The Alloc and Free helpers come in pairs, so whatever one allocates, the
 * other one or the core frees. Delegates turned into function pointers are kept reachable with
 * GC.KeepAlive until the native call has returned.
 */
using System;
using System.Runtime.InteropServices;

namespace RALTATRA.SDK.UCBioBSP
{
    // Cores of the public overloads: they convert the managed types into the native structures
    // of SwitchCV, call the native function and bring the result back.
    public partial class UCBioAPI
    {
        #region Marshalling

        // INPUT_FIR -> _UCBioAPI_INPUT_FIR in native memory; null when there is no FIR.
        private static unsafe _UCBioAPI_INPUT_FIR* AllocInputFIR(Type.INPUT_FIR InputFIR)
        {
            // A null input gives a null pointer, and the cores pass that pointer straight to the
            // native call.
            if (InputFIR == null) return null;

            // AllocHGlobal returns uninitialised memory. Clearing FIR clears the one pointer slot
            // that the check at the end reads for every form, because FreeInputFIR and that check
            // read HANDLE and TEXTENCODE pointers through InputFIR.FIR as well.
            _UCBioAPI_INPUT_FIR* pInput = (_UCBioAPI_INPUT_FIR*)Marshal.AllocHGlobal(sizeof(_UCBioAPI_INPUT_FIR));
            pInput->Form = (byte)InputFIR.Form;
            pInput->InputFIR.FIR = null;

            // A form that is not listed leaves the slot null, so the structure is freed below and
            // null is returned.
            switch (InputFIR.Form)
            {
                case Type.INPUT_FIR_FORM.HANDLE:
                    // The handle value is copied into its own 4-byte block, and the native side
                    // receives a pointer to that copy. A null FIRinBSP leaves the slot empty.
                    if (InputFIR.InputFIR.FIRinBSP == null) break;
                    pInput->InputFIR.FIRinBSP = (uint*)Marshal.AllocHGlobal(sizeof(uint));
                    *pInput->InputFIR.FIRinBSP = InputFIR.InputFIR.FIRinBSP.hFIR;
                    break;
                case Type.INPUT_FIR_FORM.FULLFIR:
                    Type.FIR fir = InputFIR.InputFIR.FIR;
                    if (fir == null) break;
                    // Format and Header are copied by value. Data gets its own HGlobal copy
                    // through AllocBytes, so a null Data array becomes a null pointer.
                    _UCBioAPI_FIR* pFIR = (_UCBioAPI_FIR*)Marshal.AllocHGlobal(sizeof(_UCBioAPI_FIR));
                    pFIR->Format = fir.Format;
                    pFIR->Header = fir.Header;
                    pFIR->Data = (byte*)AllocBytes(fir.Data);
                    pInput->InputFIR.FIR = pFIR;
                    break;
                case Type.INPUT_FIR_FORM.TEXTENCODE:
                    Type.FIR_TEXTENCODE text = InputFIR.InputFIR.TextFIR;
                    if (text == null) break;
                    // IsWideChar picks both the flag (1 or 0) and the encoding of the copy: UTF-16
                    // for wide text, otherwise ANSI, which is one byte per character.
                    _UCBioAPI_FIR_TEXTENCODE* pText = (_UCBioAPI_FIR_TEXTENCODE*)Marshal.AllocHGlobal(sizeof(_UCBioAPI_FIR_TEXTENCODE));
                    pText->IsWideChar = text.IsWideChar ? 1 : 0;
                    pText->TextFIR = (sbyte*)(text.IsWideChar ? Marshal.StringToHGlobalUni(text.TextFIR) : Marshal.StringToHGlobalAnsi(text.TextFIR));
                    pInput->InputFIR.TextFIR = pText;
                    break;
            }

            // If no sub-object was attached (null FIR, TextFIR or FIRinBSP, or an unknown form),
            // the caller gets null, the same as for a null InputFIR.
            if (pInput->InputFIR.FIR == null)
            {
                Marshal.FreeHGlobal((IntPtr)pInput);
                return null;
            }
            return pInput;
        }

        /// <summary>
        /// Only accepts pointers from AllocInputFIR, because Form decides which inner buffer to
        /// release. It frees from the inside out: payload bytes or text, then the pointed-to
        /// structure, then the outer structure.
        /// </summary>
        private static unsafe void FreeInputFIR(_UCBioAPI_INPUT_FIR* pInput)
        {
            // A null pointer is what AllocInputFIR returns for missing input, so there is nothing
            // to free.
            if (pInput == null) return;

            if (pInput->Form == (byte)Type.INPUT_FIR_FORM.FULLFIR)
                Marshal.FreeHGlobal((IntPtr)((_UCBioAPI_FIR*)pInput->InputFIR.FIR)->Data);
            else if (pInput->Form == (byte)Type.INPUT_FIR_FORM.TEXTENCODE)
                Marshal.FreeHGlobal((IntPtr)pInput->InputFIR.TextFIR->TextFIR);

            // Because all forms share this slot, this one call frees the FIR structure, the
            // FIR_TEXTENCODE structure or the 4-byte handle copy.
            Marshal.FreeHGlobal((IntPtr)pInput->InputFIR.FIR);
            Marshal.FreeHGlobal((IntPtr)pInput);
        }

        /// <summary>
        /// Returns an HGlobal copy that the caller must free with FreeHGlobal. A null array gives
        /// IntPtr.Zero.
        /// </summary>
        private static IntPtr AllocBytes(byte[] Data)
        {
            if (Data == null) return IntPtr.Zero;
            // Math.Max keeps an empty array from becoming a zero-size request. For example, new
            // byte[0] gets a one-byte block, zero bytes are copied, and the pointer is still
            // non-null.
            IntPtr p = Marshal.AllocHGlobal(Math.Max(Data.Length, 1));
            Marshal.Copy(Data, 0, p, Data.Length);
            return p;
        }

        /// <summary>
        /// The result always has Length elements. With a null pointer or Length 0 nothing is
        /// copied, so for example Data null with Length 5 gives five zero bytes.
        /// </summary>
        private static unsafe byte[] CopyBytes(byte* Data, uint Length)
        {
            byte[] buffer = new byte[Length];
            if (Data != null && Length > 0) Marshal.Copy((IntPtr)Data, buffer, 0, (int)Length);
            return buffer;
        }

        // Input payload (ANSI text) for the new template.
        private static unsafe void AllocPayload(Type.FIR_PAYLOAD Payload, _UCBioAPI_FIR_PAYLOAD* pPayload)
        {
            // Both fields are reset first, so callers can test Data != null to decide whether to
            // pass the payload at all.
            pPayload->Length = 0;
            pPayload->Data = null;
            if (Payload == null || Payload.Data == null) return;

            // The appended "\0" gives the native side a terminated string, and Length leaves the
            // terminator out. For example, "AB" becomes 3 bytes with Length 2. An empty string
            // still allocates one byte, so it is still passed.
            byte[] data = System.Text.Encoding.Default.GetBytes(Payload.Data + "\0");
            pPayload->Data = (byte*)AllocBytes(data);
            pPayload->Length = (uint)data.Length - 1;
        }

        // Payload returned by SwitchCV when the template matches; the memory belongs to it.
        private static unsafe void ReadPayload(bool Result, Type.FIR_PAYLOAD Payload, _UCBioAPI_FIR_PAYLOAD* pPayload)
        {
            // Payload.Data is replaced only when the caller asked for a match and it succeeded.
            // Length bytes are read as ANSI text, so no terminator is needed.
            if (Result && Payload != null && pPayload->Data != null)
                Payload.Data = Marshal.PtrToStringAnsi((IntPtr)pPayload->Data, (int)pPayload->Length);

            // Whatever the native call returned is released even when the match failed, because
            // this buffer belongs to the native library and not to HGlobal.
            if (pPayload->Data != null)
                UCBioAPI_FreePayload(pPayload);
        }

        /// <summary>
        /// Fills a caller-owned structure. Length records the size of the native structure. The
        /// strings and the Option2 block allocated here are released after the call through
        /// ClearWindowOption in the cores.
        /// </summary>
        private static unsafe void AllocWindowOption(Type.WINDOW_OPTION WindowOption, _UCBioAPI_WINDOW_OPTION* pInfo)
        {
            pInfo->Length = (uint)sizeof(_UCBioAPI_WINDOW_OPTION);
            pInfo->WindowStyle = WindowOption.WindowStyle;
            pInfo->ParentWnd = WindowOption.ParentWnd;
            pInfo->FingerWnd = WindowOption.FingerWnd;

            // Defaults used when no callback info is given: capture callback type 0, finish
            // callback type 1, with no function and no user parameter.
            pInfo->CaptureCallBackInfo.CallBackType = 0;
            pInfo->CaptureCallBackInfo.CallBackFunction = null;
            pInfo->CaptureCallBackInfo.UserCallBackParam = null;
            if (WindowOption.CaptureCallBackInfo != null)
            {
                pInfo->CaptureCallBackInfo.CallBackType = WindowOption.CaptureCallBackInfo.CallBackType;
                if (WindowOption.CaptureCallBackInfo.CallBackFunction != null)
                    pInfo->CaptureCallBackInfo.CallBackFunction = (void*)Marshal.GetFunctionPointerForDelegate(WindowOption.CaptureCallBackInfo.CallBackFunction);
                pInfo->CaptureCallBackInfo.UserCallBackParam = (void*)WindowOption.CaptureCallBackInfo.UserCallBackParam;
            }

            pInfo->FinishCallBackInfo.CallBackType = 1;
            pInfo->FinishCallBackInfo.CallBackFunction = null;
            pInfo->FinishCallBackInfo.UserCallBackParam = null;
            if (WindowOption.FinishCallBackInfo != null)
            {
                pInfo->FinishCallBackInfo.CallBackType = WindowOption.FinishCallBackInfo.CallBackType;
                if (WindowOption.FinishCallBackInfo.CallBackFunction != null)
                    pInfo->FinishCallBackInfo.CallBackFunction = (void*)Marshal.GetFunctionPointerForDelegate(WindowOption.FinishCallBackInfo.CallBackFunction);
                pInfo->FinishCallBackInfo.UserCallBackParam = (void*)WindowOption.FinishCallBackInfo.UserCallBackParam;
            }

            // These strings come from the COM task allocator, not HGlobal, so they need the
            // matching CoTaskMem free.
            pInfo->CaptionMsg = (sbyte*)(WindowOption.CaptionMsg != null ? Marshal.StringToCoTaskMemAnsi(WindowOption.CaptionMsg) : IntPtr.Zero);
            pInfo->CancelMsg = (sbyte*)(WindowOption.CancelMsg != null ? Marshal.StringToCoTaskMemAnsi(WindowOption.CancelMsg) : IntPtr.Zero);

            pInfo->Option2 = null;
            Type.WINDOW_OPTION_2 op2 = WindowOption.Option2;
            if (op2 != null)
            {
                pInfo->Option2 = (_UCBioAPI_WINDOW_OPTION_2*)Marshal.AllocHGlobal(sizeof(_UCBioAPI_WINDOW_OPTION_2));
                // The six colour bytes are written as a run starting at FPForeColorR: foreground
                // R, G, B at offsets 0 to 2 and background R, G, B at offsets 3 to 5. Both managed
                // arrays need at least 3 elements.
                byte* colors = &pInfo->Option2->FPForeColorR;
                for (int i = 0; i < 3; i++)
                {
                    colors[i] = op2.FPForeColor[i];
                    colors[3 + i] = op2.FPBackColor[i];
                }
                // Ten consecutive bytes starting at DisableFingerForEnrollRT.
                // DisableFingerForEnroll must have at least 10 entries, or the loop throws
                // IndexOutOfRangeException.
                byte* fingers = &pInfo->Option2->DisableFingerForEnrollRT;
                for (int i = 0; i < 10; i++)
                    fingers[i] = op2.DisableFingerForEnroll[i];
                pInfo->Option2->Reserved1 = op2.Reserved1;
                pInfo->Option2->Reserved2 = (void*)op2.Reserved2;
            }
        }

        /// <summary>
        /// Reads a fixed-size native char field that may not be terminated. It stops at the first
        /// zero or at MaxLength, so for example "ABC\0..." with MaxLength 64 gives n = 3.
        /// </summary>
        private static unsafe string AnsiText(sbyte* Text, int MaxLength)
        {
            int n = 0;
            while (n < MaxLength && Text[n] != 0) n++;
            return new string(Text, 0, n);
        }

        #endregion

        #region Cores
        /// <summary>
        /// Enumerate the connected devices and retrieves information about available devices.
        /// </summary>
        public unsafe uint EnumerateDeviceEx(
            out uint NumDevice,
            out short[] DeviceID,
            out Type.DEVICE_INFO_EX[] DeviceInfoEx,
            uint nReserved
        )
        {
            // The native call fills these locals with the device count and with pointers to its
            // own arrays.
            uint result = 0;
            uint tmpNumDevice = 0;
            short* pDeviceID = null;
            _UCBioAPI_DEVICE_INFO_EX* pDeviceInfoEx = null;

            result = UCBioAPI_EnumerateDeviceEx(m_hUCBioBSP, &tmpNumDevice, &pDeviceID, &pDeviceInfoEx, nReserved, null);

            // The out values are set to empty first, so on failure the caller gets 0 and
            // zero-length arrays instead of partial data.
            NumDevice = 0;
            DeviceID = new short[0];
            DeviceInfoEx = new Type.DEVICE_INFO_EX[0];
            if (result != Error.NONE) return result;

            // The arrays belong to SwitchCV (freed on Terminate or on the next enumeration).
            NumDevice = tmpNumDevice;
            DeviceID = new short[tmpNumDevice];
            DeviceInfoEx = new Type.DEVICE_INFO_EX[tmpNumDevice];
            // Each native record is copied field by field. The text fields are read from the
            // address of their first element (Name01, Description001, Dll01, Sys01) with their
            // fixed sizes of 64, 256, 64 and 64 bytes.
            for (int i = 0; i < tmpNumDevice; i++)
            {
                DeviceID[i] = pDeviceID[i];
                _UCBioAPI_DEVICE_INFO_EX* p = &pDeviceInfoEx[i];
                DeviceInfoEx[i].NameID = p->NameID;
                DeviceInfoEx[i].Instance = p->Instance;
                DeviceInfoEx[i].Name = AnsiText(&p->Name01, 64);
                DeviceInfoEx[i].Description = AnsiText(&p->Description001, 256);
                DeviceInfoEx[i].Dll = AnsiText(&p->Dll01, 64);
                DeviceInfoEx[i].Sys = AnsiText(&p->Sys01, 64);
                DeviceInfoEx[i].Brightness = p->Brightness;
                DeviceInfoEx[i].Contrast = p->Contrast;
                DeviceInfoEx[i].Gain = p->Gain;
                DeviceInfoEx[i].Reserved1 = p->Reserved01;
                DeviceInfoEx[i].Reserved2 = p->Reserved02;
                DeviceInfoEx[i].Reserved3 = p->Reserved03;
                DeviceInfoEx[i].Reserved4 = p->Reserved04;
                DeviceInfoEx[i].Reserved5 = p->Reserved05;
                DeviceInfoEx[i].Reserved6 = p->Reserved06;
                DeviceInfoEx[i].Reserved7 = p->Reserved07;
                DeviceInfoEx[i].Reserved8 = p->Reserved08;
            }

            return result;
        }

        /// <summary>
        /// Retrieves the FIR associated with a Handle.
        /// </summary>
        public unsafe uint GetFIRFromHandle(
            Type.HFIR hFIR,
            out Type.FIR FIR,
            Type.FIR_FORMAT Format
        )
        {
            uint result = 0;

            _UCBioAPI_FIR tmpFIR = new _UCBioAPI_FIR();
            // FIR is created before the call, so on failure the caller still gets an empty FIR
            // object and not null.
            FIR = new Type.FIR();

            // Format is passed as its numeric value. The native side fills tmpFIR and owns its
            // Data buffer.
            result = UCBioAPI_GetExtendedFIRFromHandle(hFIR.hFIR, &tmpFIR, (uint)Format);

            if (result == Error.NONE)
            {
                FIR.Format = tmpFIR.Format;
                FIR.Header = tmpFIR.Header;
                // The number of bytes copied comes from Header.DataLength and not from any
                // separate length field.
                FIR.Data = CopyBytes(tmpFIR.Data, tmpFIR.Header.DataLength);

                // The native FIR is freed only after its bytes have been copied, and only on
                // success, since that is when the native side filled it.
                UCBioAPI_FreeFIR(&tmpFIR);
            }

            return result;
        }

        /// <summary>
        /// Converts an input FIR that contains a RAW image into a Processed FIR.
        /// </summary>
        public unsafe uint Process(
            Type.INPUT_FIR CapturedFIR,
            out Type.HFIR ProcessedFIR
        )
        {
            uint result = 0;
            // ProcessedFIR stays null on failure. On success it wraps the native handle number.
            ProcessedFIR = null;

            uint tmpProcessedFIR = 0;
            _UCBioAPI_INPUT_FIR* piCapturedFIR = AllocInputFIR(CapturedFIR);
            result = UCBioAPI_Process(m_hUCBioBSP, piCapturedFIR, &tmpProcessedFIR);
            // The input copy is freed right after the call, whatever the result, because the
            // native side only reads it during the call.
            FreeInputFIR(piCapturedFIR);

            if (result == Error.NONE)
                ProcessedFIR = new Type.HFIR(tmpProcessedFIR);

            return result;
        }

        /// <summary>
        /// Creates an updated fingerprint template.
        /// </summary>
        public unsafe uint CreateTemplate(
            Type.INPUT_FIR CapturedFIR,
            Type.INPUT_FIR StoredTemplate,
            out Type.HFIR NewTemplate,
            Type.FIR_PAYLOAD Payload
        )
        {
            uint result = 0;
            NewTemplate = null;

            uint tmpNewTemplate = 0;
            // This struct is not zero-initialised here, but AllocPayload sets both of its fields
            // before they are read.
            _UCBioAPI_FIR_PAYLOAD tmpPayload;
            AllocPayload(Payload, &tmpPayload);
            _UCBioAPI_INPUT_FIR* piCapturedFIR = AllocInputFIR(CapturedFIR);
            _UCBioAPI_INPUT_FIR* piStoredTemplate = AllocInputFIR(StoredTemplate);

            result = UCBioAPI_CreateTemplate(m_hUCBioBSP, piCapturedFIR, piStoredTemplate, &tmpNewTemplate,
                tmpPayload.Data != null ? &tmpPayload : null);

            FreeInputFIR(piCapturedFIR);
            FreeInputFIR(piStoredTemplate);
            // Data is IntPtr.Zero when no payload was given, and FreeHGlobal does nothing for
            // IntPtr.Zero.
            Marshal.FreeHGlobal((IntPtr)tmpPayload.Data);

            if (result == Error.NONE)
                NewTemplate = new Type.HFIR(tmpNewTemplate);

            return result;
        }

        /// <summary>
        /// Verifies whether or not the processed sample matches with the specified template.
        /// </summary>
        public unsafe uint VerifyMatch(
            Type.INPUT_FIR CapturedFIR,
            Type.INPUT_FIR StoredTemplate,
            out bool Result,
            Type.FIR_PAYLOAD Payload
        )
        {
            // A null match option sends the call down the plain UCBioAPI_VerifyMatch path.
            return VerifyMatchEx(CapturedFIR, StoredTemplate, out Result, Payload, null);
        }

        /// <summary>
        /// Verifies whether or not the processed sample matches with the specified template, in extended ways.
        /// </summary>
        public unsafe uint VerifyMatchEx(
            Type.INPUT_FIR CapturedFIR,
            Type.INPUT_FIR StoredTemplate,
            out bool Result,
            Type.FIR_PAYLOAD Payload,
            Type.MATCH_OPTION_0 MatchOption0
        )
        {
            uint result = 0;

            int tmpResult = 0;
            // Zero-initialised so that ReadPayload sees a null Data unless the native call
            // returned a payload.
            _UCBioAPI_FIR_PAYLOAD tmpPayload = new _UCBioAPI_FIR_PAYLOAD();
            _UCBioAPI_INPUT_FIR* piCapturedFIR = AllocInputFIR(CapturedFIR);
            _UCBioAPI_INPUT_FIR* piStoredTemplate = AllocInputFIR(StoredTemplate);

            if (MatchOption0 == null)
            {
                result = UCBioAPI_VerifyMatch(m_hUCBioBSP, piCapturedFIR, piStoredTemplate, &tmpResult, &tmpPayload);
            }
            else
            {
                _UCBioAPI_MATCH_OPTION_0 tmpOption = new _UCBioAPI_MATCH_OPTION_0();
                tmpOption.StructureType = MatchOption0.StructureType;
                // Eleven finger flags are written as a run starting at NoMatchFinger_Unknown.
                // MatchOption0.NoMatchFinger must have at least 11 entries.
                byte* fingers = &tmpOption.NoMatchFinger_Unknown;
                for (int i = 0; i < 11; i++)
                    fingers[i] = MatchOption0.NoMatchFinger[i];
                tmpOption.Reserved1 = MatchOption0.Reserved1;
                tmpOption.Reserved2 = MatchOption0.Reserved2;
                tmpOption.Reserved3 = MatchOption0.Reserved3;
                tmpOption.Reserved4 = MatchOption0.Reserved4;
                tmpOption.Reserved5 = MatchOption0.Reserved5;
                tmpOption.Reserved6 = MatchOption0.Reserved6;
                tmpOption.Reserved7 = MatchOption0.Reserved7;
                tmpOption.Reserved8 = MatchOption0.Reserved8;

                result = UCBioAPI_VerifyMatchEx(m_hUCBioBSP, piCapturedFIR, piStoredTemplate, &tmpResult, &tmpPayload, &tmpOption);
            }

            FreeInputFIR(piCapturedFIR);
            FreeInputFIR(piStoredTemplate);

            // Result is set even when the call fails. tmpResult starts at 0, so it reads false
            // unless the native side set it.
            Result = tmpResult != 0;
            // Runs after the inputs are freed. The payload is copied only on Error.NONE with a
            // match, but native payload memory is released in every case.
            ReadPayload(result == Error.NONE && Result, Payload, &tmpPayload);

            return result;
        }

        /// <summary>
        /// Shared by the enroll entry points. Only optional arguments that are not null are passed
        /// to the native call; each missing one becomes a null pointer.
        /// </summary>
        private unsafe uint Enroll_Core(
            Type.INPUT_FIR StoredTemplate,
            out Type.HFIR NewTemplate,
            Type.FIR_PAYLOAD Payload,
            int Timeout,
            Type.HFIR AuditData,
            Type.WINDOW_OPTION WindowOption
        )
        {
            uint result = 0;
            NewTemplate = null;

            uint tmpNewTemplate = 0;
            uint tmpAuditData = 0;
            _UCBioAPI_FIR_PAYLOAD tmpPayload;
            AllocPayload(Payload, &tmpPayload);
            // Zero-initialised and filled only when WindowOption is given. Otherwise a null
            // pointer is passed and the struct is never read.
            _UCBioAPI_WINDOW_OPTION tmpWindowOption = new _UCBioAPI_WINDOW_OPTION();
            if (WindowOption != null) AllocWindowOption(WindowOption, &tmpWindowOption);
            _UCBioAPI_INPUT_FIR* piStoredTemplate = AllocInputFIR(StoredTemplate);

            result = UCBioAPI_Enroll(
                m_hUCBioBSP,
                piStoredTemplate,
                &tmpNewTemplate,
                tmpPayload.Data != null ? &tmpPayload : null,
                Timeout,
                AuditData != null ? &tmpAuditData : null,
                WindowOption != null ? &tmpWindowOption : null
            );

            FreeInputFIR(piStoredTemplate);
            Marshal.FreeHGlobal((IntPtr)tmpPayload.Data);
            // Cleanup follows the native call, so the strings and the Option2 block stay valid for
            // the whole call.
            if (WindowOption != null) ClearWindowOption(ref tmpWindowOption);
            // Keeps WindowOption, and the callback delegates it holds, reachable until the native
            // call has returned, so the function pointers stay valid.
            GC.KeepAlive(WindowOption);

            if (result == Error.NONE)
            {
                NewTemplate = new Type.HFIR(tmpNewTemplate);
                // The caller's HFIR object is updated in place with the audit handle, and only on
                // success.
                if (AuditData != null) AuditData.hFIR = tmpAuditData;
            }

            return result;
        }

        private unsafe uint Verify_Core(
            Type.INPUT_FIR StoredTemplate,
            out bool Result,
            Type.FIR_PAYLOAD Payload,
            int Timeout,
            Type.HFIR AuditData,
            Type.WINDOW_OPTION WindowOption
        )
        {
            uint result = 0;

            int tmpResult = 0;
            uint tmpAuditData = 0;
            // Unlike enrollment, verification always passes a payload struct. It is zeroed so that
            // ReadPayload can tell whether the native side filled it.
            _UCBioAPI_FIR_PAYLOAD tmpPayload = new _UCBioAPI_FIR_PAYLOAD();
            _UCBioAPI_WINDOW_OPTION tmpWindowOption = new _UCBioAPI_WINDOW_OPTION();
            if (WindowOption != null) AllocWindowOption(WindowOption, &tmpWindowOption);
            _UCBioAPI_INPUT_FIR* piStoredTemplate = AllocInputFIR(StoredTemplate);

            result = UCBioAPI_Verify(
                m_hUCBioBSP,
                piStoredTemplate,
                &tmpResult,
                &tmpPayload,
                Timeout,
                AuditData != null ? &tmpAuditData : null,
                WindowOption != null ? &tmpWindowOption : null
            );

            FreeInputFIR(piStoredTemplate);
            if (WindowOption != null) ClearWindowOption(ref tmpWindowOption);
            GC.KeepAlive(WindowOption);

            Result = tmpResult != 0;
            // The payload is copied back only on Error.NONE with a match. Native payload memory is
            // freed either way.
            ReadPayload(result == Error.NONE && Result, Payload, &tmpPayload);
            // AuditData.hFIR is overwritten only on success. Otherwise the caller's value is left
            // unchanged.
            if (result == Error.NONE && AuditData != null) AuditData.hFIR = tmpAuditData;

            return result;
        }
        #endregion

        public partial class Export
        {
            /// <summary>
            /// Extracts a fingerprint ANSI-FIR377 / ISO-FIR378 / INCITS-FIR378 template from the RAW-FIR / Intermediate-FIR / Encrypted-FIR.
            /// </summary>
            public unsafe uint FIRToTemplate(
                Type.INPUT_FIR CapturedFIR,
                out EXPORT_DATA ExportData,
                Type.TEMPLATE_TYPE ExportType
            )
            {
                uint result = 0;
                // On failure the caller gets an empty EXPORT_DATA and not null.
                ExportData = new EXPORT_DATA();

                _UCBioAPI_EXPORT_DATA tmpExportData = new _UCBioAPI_EXPORT_DATA();
                _UCBioAPI_INPUT_FIR* piFIR = AllocInputFIR(CapturedFIR);
                result = UCBioAPI_FIRToTemplate(m_hUCBioBSP, piFIR, &tmpExportData, ExportType);
                FreeInputFIR(piFIR);

                if (result != Error.NONE) return result;

                ExportData.TemplateType = tmpExportData.TemplateType;
                ExportData.FingerNum = tmpExportData.FingerNum;
                ExportData.DefaultFingerID = tmpExportData.DefaultFingerID;
                ExportData.SamplesPerFinger = tmpExportData.SamplesPerFinger;
                ExportData.Reserved = tmpExportData.Reserved;
                // Rebuilds the native tree as managed arrays: FingerNum finger blocks, each
                // holding SamplesPerFinger template byte arrays copied with their native Length.
                ExportData.FingerInfo = new FINGER_BLOCK[tmpExportData.FingerNum];
                for (int i = 0; i < tmpExportData.FingerNum; i++)
                {
                    _UCBioAPI_FINGER_BLOCK* pFinger = &tmpExportData.FingerInfo[i];
                    ExportData.FingerInfo[i].FingerID = pFinger->FingerID;
                    ExportData.FingerInfo[i].Template = new TEMPLATE_BLOCK[tmpExportData.SamplesPerFinger];
                    for (int j = 0; j < tmpExportData.SamplesPerFinger; j++)
                        ExportData.FingerInfo[i].Template[j].Data = CopyBytes(pFinger->Template[j].Data, pFinger->Template[j].Length);
                }

                // Releases the native export tree after every template has been copied into
                // managed memory. It is reached only on success.
                UCBioAPI_FreeExportData(&tmpExportData);

                return result;
            }

            /// <summary>
            /// Create a Processed FIR from the specified ExportData.
            /// </summary>
            public unsafe uint ImportDataToFIREx(
                EXPORT_DATA ExportData,
                Type.FIR_PURPOSE Purpose,
                Type.FIR_DATA_TYPE DataType,
                out Type.HFIR ProcessedFIR
            )
            {
                uint result = 0;
                ProcessedFIR = null;

                _UCBioAPI_EXPORT_DATA tmpExportData = new _UCBioAPI_EXPORT_DATA();
                // The Length fields are set to the native structure sizes, here and for each
                // finger block.
                tmpExportData.Length = (uint)sizeof(_UCBioAPI_EXPORT_DATA);
                tmpExportData.TemplateType = ExportData.TemplateType;
                tmpExportData.FingerNum = ExportData.FingerNum;
                tmpExportData.DefaultFingerID = ExportData.DefaultFingerID;
                tmpExportData.SamplesPerFinger = ExportData.SamplesPerFinger;
                tmpExportData.Reserved = ExportData.Reserved;
                // At least one element is always allocated, so FingerInfo is non-null even when
                // FingerNum is 0. For example, FingerNum 2 with SamplesPerFinger 3 gives one
                // finger array, two template arrays and up to six data blocks.
                tmpExportData.FingerInfo = (_UCBioAPI_FINGER_BLOCK*)Marshal.AllocHGlobal(Math.Max(1, (int)ExportData.FingerNum) * sizeof(_UCBioAPI_FINGER_BLOCK));
                for (int i = 0; i < ExportData.FingerNum; i++)
                {
                    _UCBioAPI_FINGER_BLOCK* pFinger = &tmpExportData.FingerInfo[i];
                    pFinger->Length = (uint)sizeof(_UCBioAPI_FINGER_BLOCK);
                    pFinger->FingerID = ExportData.FingerInfo[i].FingerID;
                    pFinger->Template = (_UCBioAPI_TEMPLATE_BLOCK*)Marshal.AllocHGlobal(Math.Max(1, (int)ExportData.SamplesPerFinger) * sizeof(_UCBioAPI_TEMPLATE_BLOCK));
                    for (int j = 0; j < ExportData.SamplesPerFinger; j++)
                    {
                        // ExportData.FingerInfo must have FingerNum entries, each with at least
                        // SamplesPerFinger templates. A null Data becomes Length 0 with a null
                        // pointer.
                        byte[] data = ExportData.FingerInfo[i].Template[j].Data;
                        pFinger->Template[j].Length = data == null ? 0 : (uint)data.Length;
                        pFinger->Template[j].Data = (byte*)AllocBytes(data);
                    }
                }

                uint tmpProcessedFIR = 0;
                result = UCBioAPI_ImportDataToFIREx(m_hUCBioBSP, &tmpExportData, (ushort)Purpose, (ushort)DataType, &tmpProcessedFIR, null);

                // Frees the tree in reverse order (data blocks, then template arrays, then the
                // finger array), whatever the result of the import.
                for (int i = 0; i < ExportData.FingerNum; i++)
                {
                    for (int j = 0; j < ExportData.SamplesPerFinger; j++)
                        Marshal.FreeHGlobal((IntPtr)tmpExportData.FingerInfo[i].Template[j].Data);
                    Marshal.FreeHGlobal((IntPtr)tmpExportData.FingerInfo[i].Template);
                }
                Marshal.FreeHGlobal((IntPtr)tmpExportData.FingerInfo);

                if (result == Error.NONE)
                    ProcessedFIR = new Type.HFIR(tmpProcessedFIR);

                return result;
            }

            /// <summary>
            /// Retrieves ExportAuditData (image data) from the RAW-FIR, or Intermediate-FIR, or Encrypted-FIR.
            /// </summary>
            public unsafe uint AuditFIRToImage(
                Type.INPUT_FIR AuditFIR,
                out EXPORT_AUDIT_DATA ExportAuditData
            )
            {
                uint result = 0;
                // On failure the caller gets an empty EXPORT_AUDIT_DATA.
                ExportAuditData = new EXPORT_AUDIT_DATA();

                _UCBioAPI_EXPORT_AUDIT_DATA tmpAuditData = new _UCBioAPI_EXPORT_AUDIT_DATA();
                _UCBioAPI_INPUT_FIR* piAuditFIR = AllocInputFIR(AuditFIR);
                result = UCBioAPI_AuditFIRToImage(m_hUCBioBSP, piAuditFIR, &tmpAuditData);
                FreeInputFIR(piAuditFIR);

                if (result != Error.NONE) return result;

                ExportAuditData.FingerNum = tmpAuditData.FingerNum;
                ExportAuditData.SamplesPerFinger = tmpAuditData.SamplesPerFinger;
                ExportAuditData.ImageWidth = tmpAuditData.ImageWidth;
                ExportAuditData.ImageHeight = tmpAuditData.ImageHeight;
                ExportAuditData.Reserved = tmpAuditData.Reserved;
                // Builds FingerNum entries, each with SamplesPerFinger images. The image bytes are
                // copied using each image's native Length, while ImageWidth and ImageHeight are
                // copied as plain values.
                ExportAuditData.AuditData = new AUDIT_DATA[tmpAuditData.FingerNum];
                for (int i = 0; i < tmpAuditData.FingerNum; i++)
                {
                    _UCBioAPI_AUDIT_DATA* pAudit = &tmpAuditData.AuditData[i];
                    ExportAuditData.AuditData[i].FingerID = pAudit->FingerID;
                    ExportAuditData.AuditData[i].Image = new IMAGE_DATA[tmpAuditData.SamplesPerFinger];
                    for (int j = 0; j < tmpAuditData.SamplesPerFinger; j++)
                        ExportAuditData.AuditData[i].Image[j].Data = CopyBytes(pAudit->Image[j].Data, pAudit->Image[j].Length);
                }

                // Releases the native audit tree after the images have been copied. It is reached
                // only on success.
                UCBioAPI_FreeExportAuditData(&tmpAuditData);

                return result;
            }
        }

        public partial class FastSearch
        {
            /// <summary>
            /// Adds a fingerprint (PROCESSED-FIR format) to a fast search DB.
            /// </summary>
            public unsafe uint AddFIR(
                Type.INPUT_FIR CapturedFIR,
                uint UserID,
                out FP_INFO[] SampleInfo
            )
            {
                uint result = 0;
                // SampleInfo is an empty array on failure.
                SampleInfo = new FP_INFO[0];

                SAMPLE_INFO tmpSampleInfo = new SAMPLE_INFO();
                _UCBioAPI_INPUT_FIR* piCapturedFIR = AllocInputFIR(CapturedFIR);
                result = UCBioAPI_AddFIRToFastSearchDB(m_hUCBioBSP, piCapturedFIR, UserID, &tmpSampleInfo);
                FreeInputFIR(piCapturedFIR);

                if (result != Error.NONE) return result;

                // One entry per sample: SampleCount holds the count of each finger (Unknown, RT ... LL).
                byte* counts = &tmpSampleInfo.SampleCount.Unknown;
                // The total sets the size of the array, and the second pass fills it in the same
                // finger order.
                int total = 0;
                for (int finger = 0; finger < 11; finger++) total += counts[finger];

                SampleInfo = new FP_INFO[total];
                int n = 0;
                // FingerID is the finger's index in the SampleCount order, and SampleNumber counts
                // from 0 within each finger. For example, counts 0, 2, 1 for the first three
                // fingers give the entries (1,0), (1,1) and (2,0).
                for (int finger = 0; finger < 11; finger++)
                {
                    for (int sample = 0; sample < counts[finger]; sample++)
                    {
                        SampleInfo[n].ID = UserID;
                        SampleInfo[n].FingerID = (byte)finger;
                        SampleInfo[n].SampleNumber = (byte)sample;
                        n++;
                    }
                }

                return result;
            }

            /// <summary>
            /// Verifies whether or not the PROCESSED-FIR matches with fingerprints in a fast search DB.
            /// </summary>
            public unsafe uint Identify(
                Type.INPUT_FIR CapturedFIR,
                uint SecuLevel,
                out FP_INFO FpInfo,
                CALLBACK_INFO_0 CallbackInfo
            )
            {
                uint result = 0;

                FP_INFO tmpFpInfo = new FP_INFO();
                // Zero-initialised and filled only when CallbackInfo is given. Otherwise a null
                // pointer is passed.
                _UCBioAPI_CALLBACK_INFO tmpCallbackInfo = new _UCBioAPI_CALLBACK_INFO();
                if (CallbackInfo != null)
                {
                    tmpCallbackInfo.CallBackType = CallbackInfo.CallBackType;
                    if (CallbackInfo.CallBackFunction != null)
                        tmpCallbackInfo.CallBackFunction = (void*)Marshal.GetFunctionPointerForDelegate(CallbackInfo.CallBackFunction);
                    tmpCallbackInfo.UserCallBackParam = (void*)CallbackInfo.UserCallBackParam;
                }

                _UCBioAPI_INPUT_FIR* piCapturedFIR = AllocInputFIR(CapturedFIR);
                result = UCBioAPI_IdentifyFIRFromFastSearchDB(m_hUCBioBSP, piCapturedFIR, SecuLevel, &tmpFpInfo,
                    CallbackInfo != null ? &tmpCallbackInfo : null);
                FreeInputFIR(piCapturedFIR);
                // Keeps the callback delegate reachable until the native search has returned, so
                // its function pointer stays valid.
                GC.KeepAlive(CallbackInfo);

                // FpInfo is copied whatever the result. On failure it holds whatever the native
                // side wrote, or the default-initialised value.
                FpInfo = tmpFpInfo;

                return result;
            }
        }
    }
}
