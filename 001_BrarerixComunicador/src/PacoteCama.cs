/*
 * Holds a command byte, an integer size and a data buffer; the size is stored separately and is
 * never derived from the buffer length.
 */
using System;

namespace Brarerix.Comunicador
{
    class PacoteCama
    {
        private byte comando;
        private int tamanho;
        private byte [] dados;

        internal byte Comando { get{return comando;}set{comando=value;}}
        internal int Tamanho { get{return tamanho;}set{tamanho=value;}}
        internal byte [] Dados 
        { 
            get
            {
                return dados;
            }

            set
            {
                if(value!=null)// BUG DELEGADO ... resize(ref) em array com valor nulo
                {
                    // Stores a copy, so later changes to the caller's array do not reach the
                    // packet; null clears the buffer.
                    dados= new byte[value.Length];
                    Array.Copy(value,dados,value.Length);
                }
                else
                    dados=null;
            }
        }

        public PacoteCama()
        {
            comando=0;
            tamanho=0;
            dados=null;
        }
        internal void Limpar()
        {
            comando=0;
            tamanho=0;
            dados=null;
        }

        
        
    }
}
