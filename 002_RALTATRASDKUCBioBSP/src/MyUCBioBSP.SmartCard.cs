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

            private unsafe delegate uint Leitura(byte* pKey, byte* pBuffer, ushort* pTamanho);

            // Fixa a chave e um buffer de Tamanho bytes, chama a leitura e devolve só a parte preenchida.
            private static unsafe uint Ler(int Tamanho, byte[] Key, out byte[] ResultBuff, Leitura leitura)
            {
                byte[] buffer = new byte[Tamanho];
                ushort tamanho = (ushort)Tamanho;
                uint result;
                fixed (byte* pKey = Key, pBuffer = buffer)
                    result = leitura(pKey, pBuffer, &tamanho);
                ResultBuff = new byte[result == Error.NONE ? Math.Min(tamanho, Tamanho) : 0];
                Array.Copy(buffer, ResultBuff, ResultBuff.Length);
                return result;
            }

            public unsafe uint ReadSerial(out byte[] ResultBuff, LED_MODE nLED)
            {
                return Ler(TAM_RESPOSTA, null, out ResultBuff, (k, b, t) => UCBioAPI_SC_ReadSerial(m_hUCBioBSP, b, t, (ushort)nLED));
            }

            public unsafe uint ReadBlock(byte SectorNum, byte BlockNum, out byte[] ResultBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                return Ler(TAM_BLOCO, Key, out ResultBuff, (k, b, t) => UCBioAPI_SC_ReadBlock(m_hUCBioBSP, (byte)nAuthMode, SectorNum, BlockNum, k, b, t, (ushort)nLED));
            }

            public unsafe uint WriteBlock(byte SectorNum, byte BlockNum, byte[] DataBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                fixed (byte* pKey = Key, pData = DataBuff)
                    return UCBioAPI_SC_WriteBlock(m_hUCBioBSP, (byte)nAuthMode, SectorNum, BlockNum, pKey, pData, (ushort)nLED);
            }

            public unsafe uint ReadSector(byte SectorNum, out byte[] ResultBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                return Ler(TAM_SETOR, Key, out ResultBuff, (k, b, t) => UCBioAPI_SC_ReadSector(m_hUCBioBSP, (byte)nAuthMode, SectorNum, k, b, t, (ushort)nLED));
            }

            public unsafe uint WriteSector(byte SectorNum, byte[] DataBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                fixed (byte* pKey = Key, pData = DataBuff)
                    return UCBioAPI_SC_WriteSector(m_hUCBioBSP, (byte)nAuthMode, SectorNum, pKey, pData, (ushort)nLED);
            }

            public unsafe uint ReadSectorFieldContent(byte StartSectorNum, byte EndSectorNum, out byte[] ResultBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                return Ler(TAM_SETOR * Math.Max(1, EndSectorNum - StartSectorNum + 1), Key, out ResultBuff, (k, b, t) => UCBioAPI_SC_ReadSectorFieldContent(m_hUCBioBSP, (byte)nAuthMode, StartSectorNum, EndSectorNum, k, b, t, (ushort)nLED));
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
                return Ler(TAM_VALOR, Key, out ResultBuff, (k, b, t) => UCBioAPI_SC_ReadValue(m_hUCBioBSP, (byte)nAuthMode, SectorNum, BlockNum, k, b, t, (ushort)nLED));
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
                return Ler(TAM_RESPOSTA, null, out ResultBuff, (k, b, t) => UCBioAPI_SC_ReqA(m_hUCBioBSP, b, t, (ushort)nLED));
            }

            public unsafe uint WupA(out byte[] ResultBuff, LED_MODE nLED)
            {
                return Ler(TAM_RESPOSTA, null, out ResultBuff, (k, b, t) => UCBioAPI_SC_WupA(m_hUCBioBSP, b, t, (ushort)nLED));
            }

            public unsafe uint Select(out byte[] ResultBuff, LED_MODE nLED)
            {
                return Ler(TAM_RESPOSTA, null, out ResultBuff, (k, b, t) => UCBioAPI_SC_Select(m_hUCBioBSP, b, t, (ushort)nLED));
            }

            public unsafe uint Rats(byte fsdi, byte cid, out byte[] ResultBuff, LED_MODE nLED)
            {
                return Ler(TAM_RESPOSTA, null, out ResultBuff, (k, b, t) => UCBioAPI_SC_Rats(m_hUCBioBSP, fsdi, cid, b, t, (ushort)nLED));
            }

            public unsafe uint PpsRequest(byte cid, byte pps0, byte pps1, out byte[] ResultBuff, LED_MODE nLED)
            {
                return Ler(TAM_RESPOSTA, null, out ResultBuff, (k, b, t) => UCBioAPI_SC_PpsRequest(m_hUCBioBSP, cid, pps0, pps1, b, t, (ushort)nLED));
            }

            public unsafe uint BlockFormat(byte pcb, byte CidOrNad, byte[] inf, out byte[] ResultBuff, LED_MODE nLED)
            {
                return Ler(TAM_RESPOSTA, null, out ResultBuff, (k, b, t) => { fixed (byte* pInf = inf) return UCBioAPI_SC_BlockFormat(m_hUCBioBSP, pcb, CidOrNad, pInf, (byte)(inf == null ? 0 : inf.Length), b, t, (ushort)nLED); });
            }

            public unsafe uint Deselect(byte CidOrNad, out byte[] ResultBuff, LED_MODE nLED)
            {
                return Ler(TAM_RESPOSTA, null, out ResultBuff, (k, b, t) => UCBioAPI_SC_Deselect(m_hUCBioBSP, CidOrNad, b, t, (ushort)nLED));
            }

            public unsafe uint TypeA_ActiveState(out byte[] ResultBuff, LED_MODE nLED)
            {
                return Ler(TAM_RESPOSTA, null, out ResultBuff, (k, b, t) => UCBioAPI_SC_TypeA_ActiveState(m_hUCBioBSP, b, t, (ushort)nLED));
            }
        }
    }
}
