/*
 * Converts between byte buffers and the fields of one shared PacoteVirdi. A packet is a 20-byte
 * header, holding little-endian fields and a header checksum, and may be followed by a data block
 * whose length and checksum sit in the header. Reading takes two Desempacotar calls in order. The
 * first call reads the header and stores ExDatalen and ExCheckSum in pacote. The second call reads
 * the data block and validates it against those stored values. Empacotar rebuilds the header and
 * data from the current pacote fields.
 */
using System;
using Brarerix.LogEventos;

namespace Brarerix.Comunicador
{
    internal class ProtocoloVirdi
    {
        private PacoteVirdi pacote;
        private Log log;

        internal PacoteVirdi Pacote
        {
            get { return pacote; }
            set { pacote = value; }
        }
        public Log Log
        {
            get { return log; }
            set { log = value; }
        }

        public ProtocoloVirdi()
        {
            pacote = new PacoteVirdi();
        }

        /// <summary>
        /// Header rules: length at least 20, byte 18 equal to the low byte of the sum of bytes 0 to
        /// 17, and start code 2 or 160. A bad start code reports the same size error. Header bytes
        /// summing to 300 need byte 18 = 44.
        /// </summary>
        private int ValidarDados(byte[] dados, bool dadosExtendidos)
        {
            if (dados == null)
            {
                return RESULTADO.PROTOCOLO_TAMDADOSINVALIDO;
            }
            if (!dadosExtendidos)
            {
                if (dados.Length < 20)
                    return RESULTADO.PROTOCOLO_TAMDADOSINVALIDO;

                int soma = 0;
                for (int i = 0; i < 18; i++)
                {
                    soma += dados[i];
                }

                if ((byte)(soma % 256) != dados[18])
                {
                    return RESULTADO.PROTOCOLO_CHECKSUMCABECALHOINVALIDO;
                }

                if (dados[0] != 2 &&
                    dados[0] != 160)
                {
                    return RESULTADO.PROTOCOLO_TAMDADOSINVALIDO;
                }
            }
            else   //pacote extendido
            {
                // Relies on ExDatalen and ExCheckSum stored by the earlier header call. The data
                // checksum is the low byte of the sum of every byte in dados: 0xFF, 0x02 and 0x01
                // sum to 258 and give 2.
                if (dados.Length < pacote.ExDatalen)
                {
                    return RESULTADO.PROTOCOLO_TAMDADOSINVALIDO;
                }

                int soma = 0;
                for (int i = 0; i < dados.Length; i++)
                {
                    soma += dados[i];
                }

                if ((byte)soma != pacote.ExCheckSum)
                {
                    return RESULTADO.PROTOCOLO_CHECKSUMINVALIDO;
                }
            }
            return 0;
        }

        internal int Desempacotar(byte[] dados, bool dadosExtendidos)
        {
            int resultado;

            if ((resultado = ValidarDados(dados, dadosExtendidos)) != 0)
            {
                return resultado;
            }

            if (!dadosExtendidos)
            {
                // Multi-byte fields are little-endian: bytes 4 to 7 holding 0x10, 0x27, 0 and 0
                // give Param1 = 10000. Dados is cleared so data from an earlier packet is not
                // kept.
                pacote.Comando = dados[1];
                pacote.Wparametro = dados[2] + (dados[3] << 8);
                pacote.Param1 = dados[4] + (dados[5] << 8) + (dados[6] << 16) + (dados[7] << 24);
                pacote.Param2 = dados[8] + (dados[9] << 8) + (dados[10] << 16) + (dados[11] << 24);
                pacote.ExDatalen = dados[12] + (dados[13] << 8) + (dados[14] << 16) + (dados[15] << 24);
                pacote.ErroCode = dados[16] + (dados[17] << 8);
                pacote.CheckSum = dados[18];
                pacote.ExCheckSum = dados[19];
                pacote.Dados = null;
            }
            else   //pacote vem extendido
            {
                // Only the first ExDatalen bytes are copied, into a new array owned by pacote.
                pacote.Dados = new byte[pacote.ExDatalen];
                Array.Copy(dados, 0, pacote.Dados, 0, pacote.ExDatalen);
            }
            return 0;
        }

        internal byte[] Empacotar(byte startCode = 2)
        {
            byte[] buffer;

            if (pacote.Dados != null)
            {
                buffer = new byte[20 + pacote.Dados.Length];
                // ExDatalen is overwritten with the real data length before the header is written,
                // so bytes 12 to 15 match the appended block; 300 data bytes give 0x2C, 0x01, 0
                // and 0.
                pacote.ExDatalen = pacote.Dados.Length;
            }
            else
            {
                buffer = new byte[20];
            }

            buffer[0] = startCode;
            buffer[1] = pacote.Comando;
            buffer[2] = (byte)(pacote.Wparametro & 0xff);
            buffer[3] = (byte)((pacote.Wparametro >> 8) & 0xff);
            buffer[4] = (byte)(pacote.Param1 & 0xff);
            buffer[5] = (byte)((pacote.Param1 >> 8) & 0xff);
            buffer[6] = (byte)((pacote.Param1 >> 16) & 0xff);
            buffer[7] = (byte)((pacote.Param1 >> 24) & 0xff);
            buffer[8] = (byte)(pacote.Param2 & 0xff);
            buffer[9] = (byte)((pacote.Param2 >> 8) & 0xff);
            buffer[10] = (byte)((pacote.Param2 >> 16) & 0xff);
            buffer[11] = (byte)((pacote.Param2 >> 24) & 0xff);
            buffer[12] = (byte)((pacote.ExDatalen) & 0xff);
            buffer[13] = (byte)((pacote.ExDatalen >> 8) & 0xff);
            buffer[14] = (byte)((pacote.ExDatalen >> 16) & 0xff);
            buffer[15] = (byte)((pacote.ExDatalen >> 24) & 0xff);
            buffer[16] = (byte)(pacote.ErroCode & 0xff);
            buffer[17] = (byte)(((pacote.ErroCode >> 8) & 0xff));
            // Without data, byte 19 keeps the ExCheckSum already in pacote; with data it is
            // recomputed below.
            buffer[19] = pacote.ExCheckSum;

            // The header checksum is taken once bytes 0 to 17 are filled, which matches the rule
            // ValidarDados checks on receive.
            long checksum = 0;
            for (int i = 0; i < 18; i++)
            {
                checksum += buffer[i];
            }
            buffer[18] = (byte)checksum;

            if (pacote.Dados != null)
            {
                checksum = 0;
                for (int i = 0; i < pacote.Dados.Length; i++)
                {
                    buffer[i + 20] = pacote.Dados[i];
                    checksum += pacote.Dados[i];
                }
                buffer[19] = (byte)checksum;
            }
            return buffer;
        }
    }
}
