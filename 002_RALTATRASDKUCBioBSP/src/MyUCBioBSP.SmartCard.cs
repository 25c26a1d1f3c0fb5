using System;

namespace RALTATRA.SDK.UCBioBSP
{
    public partial class UCBioAPI
    {
        // Full overloads of the card: they pin the buffers, call SwitchCV and cut the result
        // to the length it returns.
        public partial class SmartCard
        {
            private const int BLOCK_SIZE = 16;
            private const int SECTOR_SIZE = 64;
            private const int VALUE_SIZE = 4;
            private const int RESULT_SIZE = 256;

            private unsafe delegate uint ReadFunction(byte* pKey, byte* pBuffer, ushort* pLength);

            // Pins the key and a buffer of Length bytes, calls the read and returns only the filled part.
            private static unsafe uint ReadResult(int Length, byte[] Key, out byte[] ResultBuff, ReadFunction read)
            {
                byte[] buffer = new byte[Length];
                ushort length = (ushort)Length;
                uint result;
                fixed (byte* pKey = Key, pBuffer = buffer)
                    result = read(pKey, pBuffer, &length);
                ResultBuff = new byte[result == Error.NONE ? Math.Min(length, Length) : 0];
                Array.Copy(buffer, ResultBuff, ResultBuff.Length);
                return result;
            }

            /// <summary>
            /// Reads the serial number of the card.
            /// </summary>
            public unsafe uint ReadSerial(out byte[] ResultBuff, LED_MODE nLED)
            {
                return ReadResult(RESULT_SIZE, null, out ResultBuff, (k, b, t) => UCBioAPI_SC_ReadSerial(m_hUCBioBSP, b, t, (ushort)nLED));
            }

            /// <summary>
            /// Reads a block (16 bytes) of the specified sector.
            /// </summary>
            public unsafe uint ReadBlock(byte SectorNum, byte BlockNum, out byte[] ResultBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                return ReadResult(BLOCK_SIZE, Key, out ResultBuff, (k, b, t) => UCBioAPI_SC_ReadBlock(m_hUCBioBSP, (byte)nAuthMode, SectorNum, BlockNum, k, b, t, (ushort)nLED));
            }

            /// <summary>
            /// Writes a block (16 bytes) of the specified sector.
            /// </summary>
            public unsafe uint WriteBlock(byte SectorNum, byte BlockNum, byte[] DataBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                fixed (byte* pKey = Key, pData = DataBuff)
                    return UCBioAPI_SC_WriteBlock(m_hUCBioBSP, (byte)nAuthMode, SectorNum, BlockNum, pKey, pData, (ushort)nLED);
            }

            /// <summary>
            /// Reads the data blocks (64 bytes) of the specified sector.
            /// </summary>
            public unsafe uint ReadSector(byte SectorNum, out byte[] ResultBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                return ReadResult(SECTOR_SIZE, Key, out ResultBuff, (k, b, t) => UCBioAPI_SC_ReadSector(m_hUCBioBSP, (byte)nAuthMode, SectorNum, k, b, t, (ushort)nLED));
            }

            /// <summary>
            /// Writes the data blocks (64 bytes) of the specified sector.
            /// </summary>
            public unsafe uint WriteSector(byte SectorNum, byte[] DataBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                fixed (byte* pKey = Key, pData = DataBuff)
                    return UCBioAPI_SC_WriteSector(m_hUCBioBSP, (byte)nAuthMode, SectorNum, pKey, pData, (ushort)nLED);
            }

            /// <summary>
            /// Reads the data blocks of the sectors from StartSectorNum to EndSectorNum.
            /// </summary>
            public unsafe uint ReadSectorFieldContent(byte StartSectorNum, byte EndSectorNum, out byte[] ResultBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                return ReadResult(SECTOR_SIZE * Math.Max(1, EndSectorNum - StartSectorNum + 1), Key, out ResultBuff, (k, b, t) => UCBioAPI_SC_ReadSectorFieldContent(m_hUCBioBSP, (byte)nAuthMode, StartSectorNum, EndSectorNum, k, b, t, (ushort)nLED));
            }

            /// <summary>
            /// Writes the data blocks of the sectors from StartSectorNum to EndSectorNum.
            /// </summary>
            public unsafe uint WriteSectorFieldContent(byte StartSectorNum, byte EndSectorNum, byte[] DataBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                fixed (byte* pKey = Key, pData = DataBuff)
                    return UCBioAPI_SC_WriteSectorFieldContent(m_hUCBioBSP, (byte)nAuthMode, StartSectorNum, EndSectorNum, pKey, pData, (ushort)nLED);
            }

            /// <summary>
            /// Writes a value block with the specified value.
            /// </summary>
            public unsafe uint PreValue(byte SectorNum, byte BlockNum, byte[] DataBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                fixed (byte* pKey = Key, pData = DataBuff)
                    return UCBioAPI_SC_PreValue(m_hUCBioBSP, (byte)nAuthMode, SectorNum, BlockNum, pKey, pData, (ushort)nLED);
            }

            /// <summary>
            /// Reads the value (4 bytes) of a value block.
            /// </summary>
            public unsafe uint ReadValue(byte SectorNum, byte BlockNum, out byte[] ResultBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                return ReadResult(VALUE_SIZE, Key, out ResultBuff, (k, b, t) => UCBioAPI_SC_ReadValue(m_hUCBioBSP, (byte)nAuthMode, SectorNum, BlockNum, k, b, t, (ushort)nLED));
            }

            /// <summary>
            /// Increases the value of a value block.
            /// </summary>
            public unsafe uint IncrementValue(byte SectorNum, byte BlockNum, byte[] DataBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                fixed (byte* pKey = Key, pData = DataBuff)
                    return UCBioAPI_SC_IncrementValue(m_hUCBioBSP, (byte)nAuthMode, SectorNum, BlockNum, pKey, pData, (ushort)nLED);
            }

            /// <summary>
            /// Decreases the value of a value block.
            /// </summary>
            public unsafe uint DecrementValue(byte SectorNum, byte BlockNum, byte[] DataBuff, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                fixed (byte* pKey = Key, pData = DataBuff)
                    return UCBioAPI_SC_DecrementValue(m_hUCBioBSP, (byte)nAuthMode, SectorNum, BlockNum, pKey, pData, (ushort)nLED);
            }

            /// <summary>
            /// Changes the access bits and keys in the sector trailer (BlockNum is not used: the trailer is the sector's).
            /// </summary>
            public unsafe uint WriteSectorTrailer(byte SectorNum, byte BlockNum, byte[] NewAccessBit, byte[] NewKeyA, byte[] NewKeyB, byte[] Key, AUTH_MODE nAuthMode, LED_MODE nLED)
            {
                fixed (byte* pKey = Key, pAccessBit = NewAccessBit, pKeyA = NewKeyA, pKeyB = NewKeyB)
                    return UCBioAPI_SC_WriteSectorTrailer(m_hUCBioBSP, (byte)nAuthMode, SectorNum, pKey, pAccessBit, pKeyA, pKeyB, (ushort)nLED);
            }

            /// <summary>
            /// Sends REQA to the card and retrieves ATQA.
            /// </summary>
            public unsafe uint ReqA(out byte[] ResultBuff, LED_MODE nLED)
            {
                return ReadResult(RESULT_SIZE, null, out ResultBuff, (k, b, t) => UCBioAPI_SC_ReqA(m_hUCBioBSP, b, t, (ushort)nLED));
            }

            /// <summary>
            /// Sends WUPA to the card and retrieves ATQA.
            /// </summary>
            public unsafe uint WupA(out byte[] ResultBuff, LED_MODE nLED)
            {
                return ReadResult(RESULT_SIZE, null, out ResultBuff, (k, b, t) => UCBioAPI_SC_WupA(m_hUCBioBSP, b, t, (ushort)nLED));
            }

            /// <summary>
            /// Selects the card and retrieves its UID and SAK.
            /// </summary>
            public unsafe uint Select(out byte[] ResultBuff, LED_MODE nLED)
            {
                return ReadResult(RESULT_SIZE, null, out ResultBuff, (k, b, t) => UCBioAPI_SC_Select(m_hUCBioBSP, b, t, (ushort)nLED));
            }

            /// <summary>
            /// Sends RATS to the card and retrieves ATS.
            /// </summary>
            public unsafe uint Rats(byte fsdi, byte cid, out byte[] ResultBuff, LED_MODE nLED)
            {
                return ReadResult(RESULT_SIZE, null, out ResultBuff, (k, b, t) => UCBioAPI_SC_Rats(m_hUCBioBSP, fsdi, cid, b, t, (ushort)nLED));
            }

            /// <summary>
            /// Sends a PPS request to the card.
            /// </summary>
            public unsafe uint PpsRequest(byte cid, byte pps0, byte pps1, out byte[] ResultBuff, LED_MODE nLED)
            {
                return ReadResult(RESULT_SIZE, null, out ResultBuff, (k, b, t) => UCBioAPI_SC_PpsRequest(m_hUCBioBSP, cid, pps0, pps1, b, t, (ushort)nLED));
            }

            /// <summary>
            /// Sends an I-block to the card and retrieves its answer.
            /// </summary>
            public unsafe uint BlockFormat(byte pcb, byte CidOrNad, byte[] inf, out byte[] ResultBuff, LED_MODE nLED)
            {
                return ReadResult(RESULT_SIZE, null, out ResultBuff, (k, b, t) => { fixed (byte* pInf = inf) return UCBioAPI_SC_BlockFormat(m_hUCBioBSP, pcb, CidOrNad, pInf, (byte)(inf == null ? 0 : inf.Length), b, t, (ushort)nLED); });
            }

            /// <summary>
            /// Sends DESELECT to the card.
            /// </summary>
            public unsafe uint Deselect(byte CidOrNad, out byte[] ResultBuff, LED_MODE nLED)
            {
                return ReadResult(RESULT_SIZE, null, out ResultBuff, (k, b, t) => UCBioAPI_SC_Deselect(m_hUCBioBSP, CidOrNad, b, t, (ushort)nLED));
            }

            /// <summary>
            /// Brings the Type A card into the active state.
            /// </summary>
            public unsafe uint TypeA_ActiveState(out byte[] ResultBuff, LED_MODE nLED)
            {
                return ReadResult(RESULT_SIZE, null, out ResultBuff, (k, b, t) => UCBioAPI_SC_TypeA_ActiveState(m_hUCBioBSP, b, t, (ushort)nLED));
            }
        }
    }
}
