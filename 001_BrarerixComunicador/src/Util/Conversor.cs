using System;

namespace Brarerix.Util
{
    /// <summary>
    /// Conversões entre números e BCD (dois dígitos por byte, o mais significativo primeiro).
    /// </summary>
    public static class Conversor
    {
        /// <summary>
        /// Converte bytes BCD, o mais significativo primeiro, em número.
        /// </summary>
        /// <param name="bcd">Bytes em BCD</param>
        /// <returns>O número</returns>
        public static long BcdToInt(byte[] bcd)
        {
            long valor = 0;
            for (int i = 0; i < bcd.Length; i++)
            {
                valor = valor * 100 + BcdToInt(bcd[i]);
            }
            return valor;
        }

        /// <summary>
        /// Converte um byte BCD (00 a 99) em número.
        /// </summary>
        /// <param name="bcd">Byte em BCD</param>
        /// <returns>O número</returns>
        public static byte BcdToInt(byte bcd)
        {
            return (byte)((bcd >> 4) * 10 + (bcd & 0x0F));
        }

        /// <summary>
        /// Converte um número em BCD com a quantidade de bytes informada, mantendo os dígitos menos significativos.
        /// </summary>
        /// <param name="valor">Número a converter</param>
        /// <param name="tamanhoBytes">Quantidade de bytes do resultado</param>
        /// <returns>Os bytes em BCD</returns>
        public static byte[] InttoBcd(long valor, int tamanhoBytes)
        {
            byte[] bcd = new byte[tamanhoBytes];
            InttoBcd(valor, tamanhoBytes, bcd, 0);
            return bcd;
        }

        /// <summary>
        /// Converte um número em BCD e o grava no vetor de destino a partir da posição informada.
        /// </summary>
        /// <param name="valor">Número a converter</param>
        /// <param name="tamanhoBytes">Quantidade de bytes em BCD</param>
        /// <param name="destino">Vetor de destino</param>
        /// <param name="posicao">Posição inicial no destino</param>
        public static void InttoBcd(long valor, int tamanhoBytes, byte[] destino, int posicao)
        {
            valor = Math.Abs(valor);
            for (int i = tamanhoBytes - 1; i >= 0; i--)
            {
                int doisDigitos = (int)(valor % 100);
                destino[posicao + i] = (byte)(((doisDigitos / 10) << 4) | (doisDigitos % 10));
                valor /= 100;
            }
        }

        /// <summary>
        /// Converte bytes em texto hexadecimal separado por espaços.
        /// </summary>
        /// <param name="dados">Bytes a converter</param>
        /// <returns>Texto hexadecimal</returns>
        public static string ByteArrayToHexStr(byte[] dados)
        {
            return dados == null ? "" : BitConverter.ToString(dados).Replace('-', ' ');
        }
    }
}
