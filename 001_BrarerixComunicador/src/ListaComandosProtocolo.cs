/*
 * Keeps ComandoProtocolo entries with distinct command bytes and finds them by linear search;
 * Adicionar calls IndexOf before each add.
 */
using System;
using System.Collections.Generic;

namespace Brarerix.Comunicador
{
    internal class ListaComandosProtocolo
    {
        private List<ComandoProtocolo> lista;

        public ListaComandosProtocolo()
        {
            lista = new List<ComandoProtocolo>();
        }

        /// <summary>
        /// Returns the first entry whose byte equals comando, or null; a value outside 0 to 255
        /// never matches.
        /// </summary>
        public ComandoProtocolo IndexOf(int comando)
        {
            foreach (ComandoProtocolo item in lista)
            {
                if (item.Comando == comando)
                    return item;                
            }
            return null;
        }

        public void Adicionar(ComandoProtocolo item)
        {
            if (item != null)
            {
                // A null or duplicate item is dropped silently, so the first registration wins.
                if (this.IndexOf(item.Comando) == null)
                {
                    lista.Add(item);
                }
            }
        }

        public ComandoProtocolo this[int indice]
        {
            get
            {
                // Indexes by list position, not by command byte.
                return lista[indice];
            }
        }

        public int Count
        {
            get { return lista.Count; }
        }
    }
}
