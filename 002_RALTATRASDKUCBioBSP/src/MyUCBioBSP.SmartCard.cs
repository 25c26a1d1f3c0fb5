using System;

namespace RALTATRA.SDK.UCBioBSP
{
    public partial class UCBioAPI
    {
        // Sobrecargas completas do cartão: fixam os buffers, chamam a SwitchCV e recortam o
        // resultado ao tamanho que ela devolve.
        public partial class SmartCard
        {
            private const int TAM_BLOCO = 16;
            private const int TAM_SETOR = 64;
            private const int TAM_VALOR = 4;
            private const int TAM_RESPOSTA = 256;

            private static byte[] Recortar(byte[] Buffer, ushort Tamanho)
            {
                byte[] retorno = new byte[Math.Min((int)Tamanho, Buffer.Length)];
                Array.Copy(Buffer, retorno, retorno.Length);
                return retorno;
            }

            public unsafe uint ReadSerial(out byte[] ResultBuff, LED_MODE nLED)
            {
                byte[] buffer = new byte[TAM_RESPOSTA];
                ushort tamanho = (ushort)buffer.Length;
                uint result;
                fixed (byte* pBuffer = buffer)
                    result = UCBioAPI_SC_ReadSerial(m_hUCBioBSP, pBuffer, &tamanho, (ushort)nLED);
                ResultBuff = Recortar(buffer, result == Error.NONE ? tamanho : (ushort)0);
                return result;
            }

            public unsafe uint ReadBlock(byte SectorNum, byte BlockNum, out byte[] ResultBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                byte[] buffer = new byte[TAM_BLOCO];
                ushort tamanho = (ushort)buffer.Length;
                uint result;
                fixed (byte* pKey = Key, pBuffer = buffer)
                    result = UCBioAPI_SC_ReadBlock(m_hUCBioBSP, (byte)nAuthMode, SectorNum, BlockNum, pKey, pBuffer, &tamanho, (ushort)nLED);
                ResultBuff = Recortar(buffer, result == Error.NONE ? tamanho : (ushort)0);
                return result;
            }

            public unsafe uint WriteBlock(byte SectorNum, byte BlockNum, byte[] DataBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                fixed (byte* pKey = Key, pData = DataBuff)
                    return UCBioAPI_SC_WriteBlock(m_hUCBioBSP, (byte)nAuthMode, SectorNum, BlockNum, pKey, pData, (ushort)nLED);
            }

            public unsafe uint ReadSector(byte SectorNum, out byte[] ResultBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                byte[] buffer = new byte[TAM_SETOR];
                ushort tamanho = (ushort)buffer.Length;
                uint result;
                fixed (byte* pKey = Key, pBuffer = buffer)
                    result = UCBioAPI_SC_ReadSector(m_hUCBioBSP, (byte)nAuthMode, SectorNum, pKey, pBuffer, &tamanho, (ushort)nLED);
                ResultBuff = Recortar(buffer, result == Error.NONE ? tamanho : (ushort)0);
                return result;
            }

            public unsafe uint WriteSector(byte SectorNum, byte[] DataBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                fixed (byte* pKey = Key, pData = DataBuff)
                    return UCBioAPI_SC_WriteSector(m_hUCBioBSP, (byte)nAuthMode, SectorNum, pKey, pData, (ushort)nLED);
            }

            public unsafe uint ReadSectorFieldContent(byte StartSectorNum, byte EndSectorNum, out byte[] ResultBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                byte[] buffer = new byte[TAM_SETOR * Math.Max(1, EndSectorNum - StartSectorNum + 1)];
                ushort tamanho = (ushort)buffer.Length;
                uint result;
                fixed (byte* pKey = Key, pBuffer = buffer)
                    result = UCBioAPI_SC_ReadSectorFieldContent(m_hUCBioBSP, (byte)nAuthMode, StartSectorNum, EndSectorNum, pKey, pBuffer, &tamanho, (ushort)nLED);
                ResultBuff = Recortar(buffer, result == Error.NONE ? tamanho : (ushort)0);
                return result;
            }

            public unsafe uint WriteSectorFieldContent(byte StartSectorNum, byte EndSectorNum, byte[] DataBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                fixed (byte* pKey = Key, pData = DataBuff)
                    return UCBioAPI_SC_WriteSectorFieldContent(m_hUCBioBSP, (byte)nAuthMode, StartSectorNum, EndSectorNum, pKey, pData, (ushort)nLED);
            }

            public unsafe uint PreValue(byte SectorNum, byte BlockNum, byte[] DataBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                fixed (byte* pKey = Key, pData = DataBuff)
                    return UCBioAPI_SC_PreValue(m_hUCBioBSP, (byte)nAuthMode, SectorNum, BlockNum, pKey, pData, (ushort)nLED);
            }

            public unsafe uint ReadValue(byte SectorNum, byte BlockNum, out byte[] ResultBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                byte[] buffer = new byte[TAM_VALOR];
                ushort tamanho = (ushort)buffer.Length;
                uint result;
                fixed (byte* pKey = Key, pBuffer = buffer)
                    result = UCBioAPI_SC_ReadValue(m_hUCBioBSP, (byte)nAuthMode, SectorNum, BlockNum, pKey, pBuffer, &tamanho, (ushort)nLED);
                ResultBuff = Recortar(buffer, result == Error.NONE ? tamanho : (ushort)0);
                return result;
            }

            public unsafe uint IncrementValue(byte SectorNum, byte BlockNum, byte[] DataBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                fixed (byte* pKey = Key, pData = DataBuff)
                    return UCBioAPI_SC_IncrementValue(m_hUCBioBSP, (byte)nAuthMode, SectorNum, BlockNum, pKey, pData, (ushort)nLED);
            }

            public unsafe uint DecrementValue(byte SectorNum, byte BlockNum, byte[] DataBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                fixed (byte* pKey = Key, pData = DataBuff)
                    return UCBioAPI_SC_DecrementValue(m_hUCBioBSP, (byte)nAuthMode, SectorNum, BlockNum, pKey, pData, (ushort)nLED);
            }

            // BlockNum não tem par na função nativa: o trailer é o do setor.
            public unsafe uint WriteSectorTrailer(byte SectorNum, byte BlockNum, byte[] NewAccessBit, byte[] NewKeyA, byte[] NewKeyB, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                fixed (byte* pKey = Key, pAccessBit = NewAccessBit, pKeyA = NewKeyA, pKeyB = NewKeyB)
                    return UCBioAPI_SC_WriteSectorTrailer(m_hUCBioBSP, (byte)nAuthMode, SectorNum, pKey, pAccessBit, pKeyA, pKeyB, (ushort)nLED);
            }

            public unsafe uint ReqA(out byte[] ResultBuff, LED_MODE nLED)
            {
                byte[] buffer = new byte[TAM_RESPOSTA];
                ushort tamanho = (ushort)buffer.Length;
                uint result;
                fixed (byte* pBuffer = buffer)
                    result = UCBioAPI_SC_ReqA(m_hUCBioBSP, pBuffer, &tamanho, (ushort)nLED);
                ResultBuff = Recortar(buffer, result == Error.NONE ? tamanho : (ushort)0);
                return result;
            }

            public unsafe uint WupA(out byte[] ResultBuff, LED_MODE nLED)
            {
                byte[] buffer = new byte[TAM_RESPOSTA];
                ushort tamanho = (ushort)buffer.Length;
                uint result;
                fixed (byte* pBuffer = buffer)
                    result = UCBioAPI_SC_WupA(m_hUCBioBSP, pBuffer, &tamanho, (ushort)nLED);
                ResultBuff = Recortar(buffer, result == Error.NONE ? tamanho : (ushort)0);
                return result;
            }

            public unsafe uint Select(out byte[] ResultBuff, LED_MODE nLED)
            {
                byte[] buffer = new byte[TAM_RESPOSTA];
                ushort tamanho = (ushort)buffer.Length;
                uint result;
                fixed (byte* pBuffer = buffer)
                    result = UCBioAPI_SC_Select(m_hUCBioBSP, pBuffer, &tamanho, (ushort)nLED);
                ResultBuff = Recortar(buffer, result == Error.NONE ? tamanho : (ushort)0);
                return result;
            }

            public unsafe uint Rats(byte fsdi, byte cid, out byte[] ResultBuff, LED_MODE nLED)
            {
                byte[] buffer = new byte[TAM_RESPOSTA];
                ushort tamanho = (ushort)buffer.Length;
                uint result;
                fixed (byte* pBuffer = buffer)
                    result = UCBioAPI_SC_Rats(m_hUCBioBSP, fsdi, cid, pBuffer, &tamanho, (ushort)nLED);
                ResultBuff = Recortar(buffer, result == Error.NONE ? tamanho : (ushort)0);
                return result;
            }

            public unsafe uint PpsRequest(byte cid, byte pps0, byte pps1, out byte[] ResultBuff, LED_MODE nLED)
            {
                byte[] buffer = new byte[TAM_RESPOSTA];
                ushort tamanho = (ushort)buffer.Length;
                uint result;
                fixed (byte* pBuffer = buffer)
                    result = UCBioAPI_SC_PpsRequest(m_hUCBioBSP, cid, pps0, pps1, pBuffer, &tamanho, (ushort)nLED);
                ResultBuff = Recortar(buffer, result == Error.NONE ? tamanho : (ushort)0);
                return result;
            }

            public unsafe uint BlockFormat(byte pcb, byte CidOrNad, byte[] inf, out byte[] ResultBuff, LED_MODE nLED)
            {
                byte[] buffer = new byte[TAM_RESPOSTA];
                ushort tamanho = (ushort)buffer.Length;
                uint result;
                fixed (byte* pInf = inf, pBuffer = buffer)
                    result = UCBioAPI_SC_BlockFormat(m_hUCBioBSP, pcb, CidOrNad, pInf, (byte)(inf == null ? 0 : inf.Length), pBuffer, &tamanho, (ushort)nLED);
                ResultBuff = Recortar(buffer, result == Error.NONE ? tamanho : (ushort)0);
                return result;
            }

            public unsafe uint Deselect(byte CidOrNad, out byte[] ResultBuff, LED_MODE nLED)
            {
                byte[] buffer = new byte[TAM_RESPOSTA];
                ushort tamanho = (ushort)buffer.Length;
                uint result;
                fixed (byte* pBuffer = buffer)
                    result = UCBioAPI_SC_Deselect(m_hUCBioBSP, CidOrNad, pBuffer, &tamanho, (ushort)nLED);
                ResultBuff = Recortar(buffer, result == Error.NONE ? tamanho : (ushort)0);
                return result;
            }

            public unsafe uint TypeA_ActiveState(out byte[] ResultBuff, LED_MODE nLED)
            {
                byte[] buffer = new byte[TAM_RESPOSTA];
                ushort tamanho = (ushort)buffer.Length;
                uint result;
                fixed (byte* pBuffer = buffer)
                    result = UCBioAPI_SC_TypeA_ActiveState(m_hUCBioBSP, pBuffer, &tamanho, (ushort)nLED);
                ResultBuff = Recortar(buffer, result == Error.NONE ? tamanho : (ushort)0);
                return result;
            }
        }
    }
}
