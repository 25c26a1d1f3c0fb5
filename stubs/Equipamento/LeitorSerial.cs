/*
 * STAND-IN: parte do stand-in do equipamento (stubs/Equipamento). Base comum dos leitores biométricos
 * simulados do canal 1 (LeitorCama, LeitorSuprema, LeitorVirdi): envia as respostas do leitor uma por
 * quadro, com o intervalo de uma linha serial entre elas, e cria o leitor escolhido pela opção -leitor.
 */
using System;
using System.Threading;

namespace EquipamentoStandIn
{
    /// <summary>
    /// Leitor biométrico simulado, ligado por uma linha serial ao canal 1 (stand-in).
    /// </summary>
    public abstract class LeitorSerial : Leitor
    {
        /// <summary>
        /// Intervalo entre dois quadros enviados pelo leitor, em milissegundos.
        /// </summary>
        public static int IntervaloQuadros = 20;

        /// <summary>
        /// Indica se a leitura livre de digitais (free scan / LFD) está ligada.
        /// </summary>
        public bool Ligado { get; protected set; } = true;

        /// <summary>
        /// Envia um quadro de dados no canal 1, depois do intervalo da linha serial.
        /// </summary>
        protected void EnviarQuadro(byte[] quadro)
        {
            Thread.Sleep(IntervaloQuadros);
            Enviar(quadro);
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
