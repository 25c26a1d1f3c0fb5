/*
 * Holds the settings of one protocol command: its command byte, a handler delegate, an
 * asynchronous flag, a command size and an access flag. The constructor sets all five fields, and
 * each property reads or replaces one field with no checks.
 */
using System;

namespace Brarerix.Comunicador
{
    internal class ComandoProtocolo
    {
        /// <summary>
        /// The zero initializer is always overwritten, because the only constructor assigns this
        /// field.
        /// </summary>
        private Byte comando = 0;
        private TratarPacoteDelegate evento;
        private Boolean assincrono;
        private int tamanhoComando;
        private Boolean comandoAcesso;

        public bool Assincrono
        {
            get { return assincrono; }
            set { assincrono = value; }
        }
        
        public Byte Comando
        {
            get { return comando; }
            set { comando = value; }
        }

        public int TamanhoComando
        {
            get { return tamanhoComando; }
            set { tamanhoComando = value; }
        }

        public bool ComandoAcesso
        {
            get { return comandoAcesso; }
            set { comandoAcesso = value; }
        }

        internal TratarPacoteDelegate Evento
        {
            get
            {
                return evento;
            }

            set
            {
                evento = value;
            }
        }

        /// <summary>
        /// No argument is validated, so a null evento or a negative tamanhoComando is stored as
        /// given.
        /// </summary>
        public ComandoProtocolo(Byte comando, TratarPacoteDelegate evento, bool assincrono, int tamanhoComando, bool comandoAcesso)
        {
            this.comando = comando;
            this.evento = evento;
            this.assincrono = assincrono;
            this.tamanhoComando = tamanhoComando;
            this.comandoAcesso = comandoAcesso;
        }
    }
}
