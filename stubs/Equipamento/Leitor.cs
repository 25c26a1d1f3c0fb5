// Stand-in: parte do stand-in do equipamento (stubs/Equipamento). Ponto de encaixe do leitor biométrico que a
// catraca simulada expõe no canal 1; os leitores Cama, Suprema e Virdi ficam em arquivos próprios.
using System;
using System.Collections.Generic;

namespace EquipamentoStandIn
{
    /// <summary>
    /// Leitor biométrico ligado ao canal 1 da catraca simulada.
    /// </summary>
    public abstract class Leitor
    {
        private Action<byte[]> enviarCanal1;

        /// <summary>Byte 22 da saudação: 'C', 'S' ou 'V'.</summary>
        public abstract char Tipo { get; }

        /// <summary>
        /// Recebe cada pacote de dados do canal 1, já confirmado ao host com retorno 0, exceto o keep-alive [0x33].
        /// Chamado em ordem, numa thread só do leitor (pode bloquear e usar Enviar).
        /// </summary>
        public abstract void Processar(byte[] pacote);

        /// <summary>Um cliente TCP conectou (true) ou saiu (false).</summary>
        public virtual void Conexao(bool conectado) { }

        /// <summary>A catraca foi formatada (comando 0x12): o leitor apaga suas digitais.</summary>
        public virtual void Formatar() { }

        /// <summary>Linha digitada no console começando com "bio" (sem esse prefixo); devolve o texto a mostrar.</summary>
        public virtual string Comando(string linha) { return "comando desconhecido do leitor"; }

        /// <summary>Envia um pacote de dados ao host no canal 1 (descartado quando não há cliente).</summary>
        protected void Enviar(byte[] pacote)
        {
            Action<byte[]> e = enviarCanal1;
            if (e != null) e(pacote);
        }

        internal void Ligar(Action<byte[]> enviar) { enviarCanal1 = enviar; }
    }
}
