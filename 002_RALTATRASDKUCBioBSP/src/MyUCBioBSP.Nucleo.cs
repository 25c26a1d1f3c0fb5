using System;
using System.Runtime.InteropServices;

namespace RALTATRA.SDK.UCBioBSP
{
    // Núcleos das sobrecargas públicas: convertem os tipos gerenciados nas estruturas nativas
    // da SwitchCV, chamam a função nativa e trazem o resultado de volta.
    public partial class UCBioAPI
    {
        #region Marshalling

        // INPUT_FIR -> _UCBioAPI_INPUT_FIR em memória nativa; null quando não há FIR.
        private static unsafe _UCBioAPI_INPUT_FIR* AlocarInputFIR(Type.INPUT_FIR InputFIR)
        {
            if (InputFIR == null) return null;

            _UCBioAPI_INPUT_FIR* pInput = (_UCBioAPI_INPUT_FIR*)Marshal.AllocHGlobal(sizeof(_UCBioAPI_INPUT_FIR));
            pInput->Form = (byte)InputFIR.Form;
            pInput->InputFIR.FIR = null;

            switch (InputFIR.Form)
            {
                case Type.INPUT_FIR_FORM.HANDLE:
                    if (InputFIR.InputFIR.FIRinBSP == null) break;
                    pInput->InputFIR.FIRinBSP = (uint*)Marshal.AllocHGlobal(sizeof(uint));
                    *pInput->InputFIR.FIRinBSP = InputFIR.InputFIR.FIRinBSP.hFIR;
                    break;
                case Type.INPUT_FIR_FORM.FULLFIR:
                    Type.FIR fir = InputFIR.InputFIR.FIR;
                    if (fir == null) break;
                    _UCBioAPI_FIR* pFIR = (_UCBioAPI_FIR*)Marshal.AllocHGlobal(sizeof(_UCBioAPI_FIR));
                    pFIR->Format = fir.Format;
                    pFIR->Header = fir.Header;
                    pFIR->Data = (byte*)AlocarBytes(fir.Data);
                    pInput->InputFIR.FIR = pFIR;
                    break;
                case Type.INPUT_FIR_FORM.TEXTENCODE:
                    Type.FIR_TEXTENCODE text = InputFIR.InputFIR.TextFIR;
                    if (text == null) break;
                    _UCBioAPI_FIR_TEXTENCODE* pText = (_UCBioAPI_FIR_TEXTENCODE*)Marshal.AllocHGlobal(sizeof(_UCBioAPI_FIR_TEXTENCODE));
                    pText->IsWideChar = text.IsWideChar ? 1 : 0;
                    pText->TextFIR = (sbyte*)(text.IsWideChar ? Marshal.StringToHGlobalUni(text.TextFIR) : Marshal.StringToHGlobalAnsi(text.TextFIR));
                    pInput->InputFIR.TextFIR = pText;
                    break;
            }

            if (pInput->InputFIR.FIR == null)
            {
                Marshal.FreeHGlobal((IntPtr)pInput);
                return null;
            }
            return pInput;
        }

        private static unsafe void LiberarInputFIR(_UCBioAPI_INPUT_FIR* pInput)
        {
            if (pInput == null) return;

            if (pInput->Form == (byte)Type.INPUT_FIR_FORM.FULLFIR)
                Marshal.FreeHGlobal((IntPtr)((_UCBioAPI_FIR*)pInput->InputFIR.FIR)->Data);
            else if (pInput->Form == (byte)Type.INPUT_FIR_FORM.TEXTENCODE)
                Marshal.FreeHGlobal((IntPtr)pInput->InputFIR.TextFIR->TextFIR);

            Marshal.FreeHGlobal((IntPtr)pInput->InputFIR.FIR);
            Marshal.FreeHGlobal((IntPtr)pInput);
        }

        private static IntPtr AlocarBytes(byte[] Dados)
        {
            if (Dados == null) return IntPtr.Zero;
            IntPtr p = Marshal.AllocHGlobal(Math.Max(Dados.Length, 1));
            Marshal.Copy(Dados, 0, p, Dados.Length);
            return p;
        }

        private static unsafe byte[] CopiarBytes(byte* Dados, uint Tamanho)
        {
            byte[] retorno = new byte[Tamanho];
            if (Dados != null && Tamanho > 0) Marshal.Copy((IntPtr)Dados, retorno, 0, (int)Tamanho);
            return retorno;
        }

        // Payload de entrada (texto ANSI) para o novo template.
        private static unsafe void AlocarPayload(Type.FIR_PAYLOAD Payload, _UCBioAPI_FIR_PAYLOAD* pPayload)
        {
            pPayload->Length = 0;
            pPayload->Data = null;
            if (Payload == null || Payload.Data == null) return;

            byte[] dados = System.Text.Encoding.Default.GetBytes(Payload.Data + "\0");
            pPayload->Data = (byte*)AlocarBytes(dados);
            pPayload->Length = (uint)dados.Length - 1;
        }

        // Payload devolvido pela SwitchCV quando o template confere; a memória é dela.
        private static unsafe void LerPayload(bool Result, Type.FIR_PAYLOAD Payload, _UCBioAPI_FIR_PAYLOAD* pPayload)
        {
            if (Result && Payload != null && pPayload->Data != null)
                Payload.Data = Marshal.PtrToStringAnsi((IntPtr)pPayload->Data, (int)pPayload->Length);

            if (pPayload->Data != null)
                UCBioAPI_FreePayload(pPayload);
        }

        private static unsafe void AlocarWindowOption(Type.WINDOW_OPTION WindowOption, _UCBioAPI_WINDOW_OPTION* pInfo)
        {
            pInfo->Length = (uint)sizeof(_UCBioAPI_WINDOW_OPTION);
            pInfo->WindowStyle = WindowOption.WindowStyle;
            pInfo->ParentWnd = WindowOption.ParentWnd;
            pInfo->FingerWnd = WindowOption.FingerWnd;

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

            pInfo->CaptionMsg = (sbyte*)(WindowOption.CaptionMsg != null ? Marshal.StringToCoTaskMemAnsi(WindowOption.CaptionMsg) : IntPtr.Zero);
            pInfo->CancelMsg = (sbyte*)(WindowOption.CancelMsg != null ? Marshal.StringToCoTaskMemAnsi(WindowOption.CancelMsg) : IntPtr.Zero);

            pInfo->Option2 = null;
            Type.WINDOW_OPTION_2 op2 = WindowOption.Option2;
            if (op2 != null)
            {
                pInfo->Option2 = (_UCBioAPI_WINDOW_OPTION_2*)Marshal.AllocHGlobal(sizeof(_UCBioAPI_WINDOW_OPTION_2));
                byte* cores = &pInfo->Option2->FPForeColorR;
                for (int i = 0; i < 3; i++)
                {
                    cores[i] = op2.FPForeColor[i];
                    cores[3 + i] = op2.FPBackColor[i];
                }
                byte* dedos = &pInfo->Option2->DisableFingerForEnrollRT;
                for (int i = 0; i < 10; i++)
                    dedos[i] = op2.DisableFingerForEnroll[i];
                pInfo->Option2->Reserved1 = op2.Reserved1;
                pInfo->Option2->Reserved2 = (void*)op2.Reserved2;
            }
        }

        private static unsafe string TextoAnsi(sbyte* Texto, int Maximo)
        {
            int n = 0;
            while (n < Maximo && Texto[n] != 0) n++;
            return new string(Texto, 0, n);
        }

        #endregion

        #region Cores
        public unsafe uint EnumerateDeviceEx(
            out uint NumDevice,
            out short[] DeviceID,
            out Type.DEVICE_INFO_EX[] DeviceInfoEx,
            uint nReserved
        )
        {
            uint result = 0;
            uint tmpNumDevice = 0;
            short* pDeviceID = null;
            _UCBioAPI_DEVICE_INFO_EX* pDeviceInfoEx = null;

            result = UCBioAPI_EnumerateDeviceEx(m_hUCBioBSP, &tmpNumDevice, &pDeviceID, &pDeviceInfoEx, nReserved, null);

            NumDevice = 0;
            DeviceID = new short[0];
            DeviceInfoEx = new Type.DEVICE_INFO_EX[0];
            if (result != Error.NONE) return result;

            // Os vetores pertencem à SwitchCV (liberados no Terminate ou na próxima enumeração).
            NumDevice = tmpNumDevice;
            DeviceID = new short[tmpNumDevice];
            DeviceInfoEx = new Type.DEVICE_INFO_EX[tmpNumDevice];
            for (int i = 0; i < tmpNumDevice; i++)
            {
                DeviceID[i] = pDeviceID[i];
                _UCBioAPI_DEVICE_INFO_EX* p = &pDeviceInfoEx[i];
                DeviceInfoEx[i].NameID = p->NameID;
                DeviceInfoEx[i].Instance = p->Instance;
                DeviceInfoEx[i].Name = TextoAnsi(&p->Name01, 64);
                DeviceInfoEx[i].Description = TextoAnsi(&p->Description001, 256);
                DeviceInfoEx[i].Dll = TextoAnsi(&p->Dll01, 64);
                DeviceInfoEx[i].Sys = TextoAnsi(&p->Sys01, 64);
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

        public unsafe uint GetFIRFromHandle(
            Type.HFIR hFIR,
            out Type.FIR FIR,
            Type.FIR_FORMAT Format
        )
        {
            uint result = 0;

            _UCBioAPI_FIR tmpFIR = new _UCBioAPI_FIR();
            FIR = new Type.FIR();

            result = UCBioAPI_GetExtendedFIRFromHandle(hFIR.hFIR, &tmpFIR, (uint)Format);

            if (result == Error.NONE)
            {
                FIR.Format = tmpFIR.Format;
                FIR.Header = tmpFIR.Header;
                FIR.Data = CopiarBytes(tmpFIR.Data, tmpFIR.Header.DataLength);

                UCBioAPI_FreeFIR(&tmpFIR);
            }

            return result;
        }

        public unsafe uint Process(
            Type.INPUT_FIR CapturedFIR,
            out Type.HFIR ProcessedFIR
        )
        {
            uint result = 0;
            ProcessedFIR = null;

            uint tmpProcessedFIR = 0;
            _UCBioAPI_INPUT_FIR* piCapturedFIR = AlocarInputFIR(CapturedFIR);
            result = UCBioAPI_Process(m_hUCBioBSP, piCapturedFIR, &tmpProcessedFIR);
            LiberarInputFIR(piCapturedFIR);

            if (result == Error.NONE)
                ProcessedFIR = new Type.HFIR(tmpProcessedFIR);

            return result;
        }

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
            _UCBioAPI_FIR_PAYLOAD tmpPayload;
            AlocarPayload(Payload, &tmpPayload);
            _UCBioAPI_INPUT_FIR* piCapturedFIR = AlocarInputFIR(CapturedFIR);
            _UCBioAPI_INPUT_FIR* piStoredTemplate = AlocarInputFIR(StoredTemplate);

            result = UCBioAPI_CreateTemplate(m_hUCBioBSP, piCapturedFIR, piStoredTemplate, &tmpNewTemplate,
                tmpPayload.Data != null ? &tmpPayload : null);

            LiberarInputFIR(piCapturedFIR);
            LiberarInputFIR(piStoredTemplate);
            Marshal.FreeHGlobal((IntPtr)tmpPayload.Data);

            if (result == Error.NONE)
                NewTemplate = new Type.HFIR(tmpNewTemplate);

            return result;
        }

        public unsafe uint VerifyMatch(
            Type.INPUT_FIR CapturedFIR,
            Type.INPUT_FIR StoredTemplate,
            out bool Result,
            Type.FIR_PAYLOAD Payload
        )
        {
            return VerifyMatchEx(CapturedFIR, StoredTemplate, out Result, Payload, null);
        }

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
            _UCBioAPI_FIR_PAYLOAD tmpPayload = new _UCBioAPI_FIR_PAYLOAD();
            _UCBioAPI_INPUT_FIR* piCapturedFIR = AlocarInputFIR(CapturedFIR);
            _UCBioAPI_INPUT_FIR* piStoredTemplate = AlocarInputFIR(StoredTemplate);

            if (MatchOption0 == null)
            {
                result = UCBioAPI_VerifyMatch(m_hUCBioBSP, piCapturedFIR, piStoredTemplate, &tmpResult, &tmpPayload);
            }
            else
            {
                _UCBioAPI_MATCH_OPTION_0 tmpOption = new _UCBioAPI_MATCH_OPTION_0();
                tmpOption.StructureType = MatchOption0.StructureType;
                byte* dedos = &tmpOption.NoMatchFinger_Unknown;
                for (int i = 0; i < 11; i++)
                    dedos[i] = MatchOption0.NoMatchFinger[i];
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

            LiberarInputFIR(piCapturedFIR);
            LiberarInputFIR(piStoredTemplate);

            Result = tmpResult != 0;
            LerPayload(result == Error.NONE && Result, Payload, &tmpPayload);

            return result;
        }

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
            AlocarPayload(Payload, &tmpPayload);
            _UCBioAPI_WINDOW_OPTION tmpWindowOption = new _UCBioAPI_WINDOW_OPTION();
            if (WindowOption != null) AlocarWindowOption(WindowOption, &tmpWindowOption);
            _UCBioAPI_INPUT_FIR* piStoredTemplate = AlocarInputFIR(StoredTemplate);

            result = UCBioAPI_Enroll(
                m_hUCBioBSP,
                piStoredTemplate,
                &tmpNewTemplate,
                tmpPayload.Data != null ? &tmpPayload : null,
                Timeout,
                AuditData != null ? &tmpAuditData : null,
                WindowOption != null ? &tmpWindowOption : null
            );

            LiberarInputFIR(piStoredTemplate);
            Marshal.FreeHGlobal((IntPtr)tmpPayload.Data);
            if (WindowOption != null) ClearWindowOption(ref tmpWindowOption);
            GC.KeepAlive(WindowOption);

            if (result == Error.NONE)
            {
                NewTemplate = new Type.HFIR(tmpNewTemplate);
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
            _UCBioAPI_FIR_PAYLOAD tmpPayload = new _UCBioAPI_FIR_PAYLOAD();
            _UCBioAPI_WINDOW_OPTION tmpWindowOption = new _UCBioAPI_WINDOW_OPTION();
            if (WindowOption != null) AlocarWindowOption(WindowOption, &tmpWindowOption);
            _UCBioAPI_INPUT_FIR* piStoredTemplate = AlocarInputFIR(StoredTemplate);

            result = UCBioAPI_Verify(
                m_hUCBioBSP,
                piStoredTemplate,
                &tmpResult,
                &tmpPayload,
                Timeout,
                AuditData != null ? &tmpAuditData : null,
                WindowOption != null ? &tmpWindowOption : null
            );

            LiberarInputFIR(piStoredTemplate);
            if (WindowOption != null) ClearWindowOption(ref tmpWindowOption);
            GC.KeepAlive(WindowOption);

            Result = tmpResult != 0;
            LerPayload(result == Error.NONE && Result, Payload, &tmpPayload);
            if (result == Error.NONE && AuditData != null) AuditData.hFIR = tmpAuditData;

            return result;
        }
        #endregion

        public partial class Export
        {
            public unsafe uint FIRToTemplate(
                Type.INPUT_FIR CapturedFIR,
                out EXPORT_DATA ExportData,
                Type.TEMPLATE_TYPE ExportType
            )
            {
                uint result = 0;
                ExportData = new EXPORT_DATA();

                _UCBioAPI_EXPORT_DATA tmpExportData = new _UCBioAPI_EXPORT_DATA();
                _UCBioAPI_INPUT_FIR* piFIR = AlocarInputFIR(CapturedFIR);
                result = UCBioAPI_FIRToTemplate(m_hUCBioBSP, piFIR, &tmpExportData, ExportType);
                LiberarInputFIR(piFIR);

                if (result != Error.NONE) return result;

                ExportData.TemplateType = tmpExportData.TemplateType;
                ExportData.FingerNum = tmpExportData.FingerNum;
                ExportData.DefaultFingerID = tmpExportData.DefaultFingerID;
                ExportData.SamplesPerFinger = tmpExportData.SamplesPerFinger;
                ExportData.Reserved = tmpExportData.Reserved;
                ExportData.FingerInfo = new FINGER_BLOCK[tmpExportData.FingerNum];
                for (int i = 0; i < tmpExportData.FingerNum; i++)
                {
                    _UCBioAPI_FINGER_BLOCK* pFinger = &tmpExportData.FingerInfo[i];
                    ExportData.FingerInfo[i].FingerID = pFinger->FingerID;
                    ExportData.FingerInfo[i].Template = new TEMPLATE_BLOCK[tmpExportData.SamplesPerFinger];
                    for (int j = 0; j < tmpExportData.SamplesPerFinger; j++)
                        ExportData.FingerInfo[i].Template[j].Data = CopiarBytes(pFinger->Template[j].Data, pFinger->Template[j].Length);
                }

                UCBioAPI_FreeExportData(&tmpExportData);

                return result;
            }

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
                tmpExportData.Length = (uint)sizeof(_UCBioAPI_EXPORT_DATA);
                tmpExportData.TemplateType = ExportData.TemplateType;
                tmpExportData.FingerNum = ExportData.FingerNum;
                tmpExportData.DefaultFingerID = ExportData.DefaultFingerID;
                tmpExportData.SamplesPerFinger = ExportData.SamplesPerFinger;
                tmpExportData.Reserved = ExportData.Reserved;
                tmpExportData.FingerInfo = (_UCBioAPI_FINGER_BLOCK*)Marshal.AllocHGlobal(Math.Max(1, (int)ExportData.FingerNum) * sizeof(_UCBioAPI_FINGER_BLOCK));
                for (int i = 0; i < ExportData.FingerNum; i++)
                {
                    _UCBioAPI_FINGER_BLOCK* pFinger = &tmpExportData.FingerInfo[i];
                    pFinger->Length = (uint)sizeof(_UCBioAPI_FINGER_BLOCK);
                    pFinger->FingerID = ExportData.FingerInfo[i].FingerID;
                    pFinger->Template = (_UCBioAPI_TEMPLATE_BLOCK*)Marshal.AllocHGlobal(Math.Max(1, (int)ExportData.SamplesPerFinger) * sizeof(_UCBioAPI_TEMPLATE_BLOCK));
                    for (int j = 0; j < ExportData.SamplesPerFinger; j++)
                    {
                        byte[] dados = ExportData.FingerInfo[i].Template[j].Data;
                        pFinger->Template[j].Length = dados == null ? 0 : (uint)dados.Length;
                        pFinger->Template[j].Data = (byte*)AlocarBytes(dados);
                    }
                }

                uint tmpProcessedFIR = 0;
                result = UCBioAPI_ImportDataToFIREx(m_hUCBioBSP, &tmpExportData, (ushort)Purpose, (ushort)DataType, &tmpProcessedFIR, null);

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

            public unsafe uint AuditFIRToImage(
                Type.INPUT_FIR AuditFIR,
                out EXPORT_AUDIT_DATA ExportAuditData
            )
            {
                uint result = 0;
                ExportAuditData = new EXPORT_AUDIT_DATA();

                _UCBioAPI_EXPORT_AUDIT_DATA tmpAuditData = new _UCBioAPI_EXPORT_AUDIT_DATA();
                _UCBioAPI_INPUT_FIR* piAuditFIR = AlocarInputFIR(AuditFIR);
                result = UCBioAPI_AuditFIRToImage(m_hUCBioBSP, piAuditFIR, &tmpAuditData);
                LiberarInputFIR(piAuditFIR);

                if (result != Error.NONE) return result;

                ExportAuditData.FingerNum = tmpAuditData.FingerNum;
                ExportAuditData.SamplesPerFinger = tmpAuditData.SamplesPerFinger;
                ExportAuditData.ImageWidth = tmpAuditData.ImageWidth;
                ExportAuditData.ImageHeight = tmpAuditData.ImageHeight;
                ExportAuditData.Reserved = tmpAuditData.Reserved;
                ExportAuditData.AuditData = new AUDIT_DATA[tmpAuditData.FingerNum];
                for (int i = 0; i < tmpAuditData.FingerNum; i++)
                {
                    _UCBioAPI_AUDIT_DATA* pAudit = &tmpAuditData.AuditData[i];
                    ExportAuditData.AuditData[i].FingerID = pAudit->FingerID;
                    ExportAuditData.AuditData[i].Image = new IMAGE_DATA[tmpAuditData.SamplesPerFinger];
                    for (int j = 0; j < tmpAuditData.SamplesPerFinger; j++)
                        ExportAuditData.AuditData[i].Image[j].Data = CopiarBytes(pAudit->Image[j].Data, pAudit->Image[j].Length);
                }

                UCBioAPI_FreeExportAuditData(&tmpAuditData);

                return result;
            }
        }

        public partial class FastSearch
        {
            public unsafe uint AddFIR(
                Type.INPUT_FIR CapturedFIR,
                uint UserID,
                out FP_INFO[] SampleInfo
            )
            {
                uint result = 0;
                SampleInfo = new FP_INFO[0];

                SAMPLE_INFO tmpSampleInfo = new SAMPLE_INFO();
                _UCBioAPI_INPUT_FIR* piCapturedFIR = AlocarInputFIR(CapturedFIR);
                result = UCBioAPI_AddFIRToFastSearchDB(m_hUCBioBSP, piCapturedFIR, UserID, &tmpSampleInfo);
                LiberarInputFIR(piCapturedFIR);

                if (result != Error.NONE) return result;

                // Uma entrada por amostra: SampleCount traz a contagem de cada dedo (Unknown, RT ... LL).
                byte* contagem = &tmpSampleInfo.SampleCount.Unknown;
                int total = 0;
                for (int dedo = 0; dedo < 11; dedo++) total += contagem[dedo];

                SampleInfo = new FP_INFO[total];
                int n = 0;
                for (int dedo = 0; dedo < 11; dedo++)
                {
                    for (int amostra = 0; amostra < contagem[dedo]; amostra++)
                    {
                        SampleInfo[n].ID = UserID;
                        SampleInfo[n].FingerID = (byte)dedo;
                        SampleInfo[n].SampleNumber = (byte)amostra;
                        n++;
                    }
                }

                return result;
            }

            public unsafe uint Identify(
                Type.INPUT_FIR CapturedFIR,
                uint SecuLevel,
                out FP_INFO FpInfo,
                CALLBACK_INFO_0 CallbackInfo
            )
            {
                uint result = 0;

                FP_INFO tmpFpInfo = new FP_INFO();
                _UCBioAPI_CALLBACK_INFO tmpCallbackInfo = new _UCBioAPI_CALLBACK_INFO();
                if (CallbackInfo != null)
                {
                    tmpCallbackInfo.CallBackType = CallbackInfo.CallBackType;
                    if (CallbackInfo.CallBackFunction != null)
                        tmpCallbackInfo.CallBackFunction = (void*)Marshal.GetFunctionPointerForDelegate(CallbackInfo.CallBackFunction);
                    tmpCallbackInfo.UserCallBackParam = (void*)CallbackInfo.UserCallBackParam;
                }

                _UCBioAPI_INPUT_FIR* piCapturedFIR = AlocarInputFIR(CapturedFIR);
                result = UCBioAPI_IdentifyFIRFromFastSearchDB(m_hUCBioBSP, piCapturedFIR, SecuLevel, &tmpFpInfo,
                    CallbackInfo != null ? &tmpCallbackInfo : null);
                LiberarInputFIR(piCapturedFIR);
                GC.KeepAlive(CallbackInfo);

                FpInfo = tmpFpInfo;

                return result;
            }
        }
    }
}
