// Stand-in: parte do stand-in do equipamento (stubs/Equipamento). Base dos leitores biométricos simulados que a
// catraca expõe no canal 1 (LeitorCama, LeitorSuprema, LeitorVirdi, em arquivos próprios): envia as respostas do
// leitor uma por quadro, com o intervalo de uma linha serial entre elas, e cria o leitor escolhido pela opção -leitor.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace EquipamentoStandIn
{
    /// <summary>
    /// Leitor biométrico ligado por uma linha serial ao canal 1 da catraca simulada.
    /// </summary>
    public abstract class Leitor
    {
        /// <summary>
        /// Intervalo entre dois quadros enviados pelo leitor, em milissegundos.
        /// </summary>
        private const int INTERVALO_QUADROS = 20;

        private Action<byte[]> enviarCanal1;

        /// <summary>
        /// Cria o leitor do tipo dado ('C', 'S', 'V'); null para 'N' (sem leitor).
        /// opcoes: as opções da linha de comando, sem o '-' (ex.: opcoes["firmwareleitor"]).
        /// Para o Virdi, -firmwareleitor (hexadecimal) escolhe o firmware: 263207 é o protocolo novo,
        /// 263206 pede atualização; o padrão é um firmware do protocolo antigo.
        /// </summary>
        public static Leitor Criar(char tipo, IDictionary<string, string> opcoes)
        {
            switch (char.ToUpperInvariant(tipo))
            {
                case 'C':
                    return new LeitorCama();
                case 'S':
                    return new LeitorSuprema();
                case 'V':
                    string firmware;
                    if (opcoes != null && opcoes.TryGetValue("firmwareleitor", out firmware))
                        return new LeitorVirdi(int.Parse(firmware, NumberStyles.HexNumber));
                    return new LeitorVirdi(LeitorVirdi.FIRMWARE_ANTIGO);
            }
            return null;
        }

        /// <summary>Byte 22 da saudação: 'C', 'S' ou 'V'.</summary>
        public abstract char Tipo { get; }

        /// <summary>
        /// Indica se a leitura livre de digitais (free scan / LFD) está ligada.
        /// </summary>
        public bool Ligado { get; protected set; } = true;

        /// <summary>
        /// Recebe cada pacote de dados do canal 1, já confirmado ao host com retorno 0, exceto o keep-alive [0x33].
        /// Chamado em ordem, numa thread só do leitor (pode bloquear e usar EnviarQuadro).
        /// </summary>
        public abstract void Processar(byte[] pacote);

        /// <summary>Um cliente TCP conectou (true) ou saiu (false).</summary>
        public virtual void Conexao(bool conectado) { }

        /// <summary>Linha digitada no console começando com "bio" (sem esse prefixo); devolve o texto a mostrar.</summary>
        public virtual string Comando(string linha) { return "comando desconhecido do leitor"; }

        internal void Ligar(Action<byte[]> enviar) { enviarCanal1 = enviar; }

        /// <summary>
        /// Envia um quadro de dados ao host no canal 1, depois do intervalo da linha serial (descartado quando não
        /// há cliente).
        /// </summary>
        protected void EnviarQuadro(byte[] quadro)
        {
            Thread.Sleep(INTERVALO_QUADROS);
            Action<byte[]> e = enviarCanal1;
            if (e != null) e(quadro);
        }

        protected static byte[] Parte(byte[] dados, int inicio, int tamanho)
        {
            byte[] parte = new byte[tamanho];
            Array.Copy(dados, inicio, parte, 0, tamanho);
            return parte;
        }

        protected static int Int32LE(byte[] dados, int inicio)
        {
            return dados[inicio] + (dados[inicio + 1] << 8) + (dados[inicio + 2] << 16) + (dados[inicio + 3] << 24);
        }

        protected static int Soma(byte[] dados, int inicio, int tamanho)
        {
            int soma = 0;
            for (int i = inicio; i < inicio + tamanho; i++)
                soma += dados[i];
            return soma;
        }
    }
}
