/*
 * Pairs a badge number with the list of fingerprint templates added for it, and declares three
 * byte constants, 0x01 to 0x03, named as status codes.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;

namespace Brarerix.Comunicador
{
    internal class RegistroFuncionarioBioCama
    {
        public String Cracha { get; set; }

        private List<byte[]> digitais = new List<byte[]>();

        public void AddDigital(byte[] digital)
        {
            this.digitais.Add(digital);
        }

        public void ApagarDigitais()
        {
            this.digitais.Clear();
        }

        /// <summary>
        /// Returns the internal list itself, so changes the caller makes affect this record.
        /// </summary>
        public List<byte[]> getDigitais()
        {
            return digitais;
        }
    }

    public class CamaGerecimentoBio
    {
        public const byte GravacaoOK = 0x01;
        public const byte ErroAoExcluir = 0x02;
        public const byte UsuarioNaoCadastrado = 0x03;
    }

    
}
