/*
 * STAND-IN: parte do stand-in do equipamento (stubs/Equipamento). Faz o papel do leitor biométrico Cama
 * ligado ao canal 1 da catraca: uma tabela de 3003 posições, cada uma com um crachá (BCD de 8 bytes) e um
 * registro de 500 bytes, e os seis comandos que a 001 envia (informações, apagar tudo, ler registro,
 * gravar registro, página da lista de crachás e excluir crachá). Pedido: [cmd][dados]; resposta:
 * [cmd][status][dados], status 0 = falha.
 */
using System;
using System.Collections.Generic;

namespace EquipamentoStandIn
{
    /// <summary>
    /// Leitor biométrico Cama simulado (stand-in).
    /// </summary>
    public class LeitorCama : Leitor
    {
        /// <summary>
        /// Quantidade de posições (33 crachás por página, 91 páginas).
        /// </summary>
        public const int POSICOES = 3003;
        private const int POR_PAGINA = 33;
        private const int TAMANHO_REGISTRO = 500;
        private const short FIRMWARE = 0x0203;

        private readonly byte[][] crachas = new byte[POSICOES][];
        private readonly byte[][] registros = new byte[POSICOES][];

        public override char Tipo
        {
            get { return 'C'; }
        }

        /// <summary>
        /// "bio lista": crachás e posições ocupadas.
        /// </summary>
        public override string Comando(string linha)
        {
            if (linha.Trim() != "lista")
                return "comandos do leitor Cama: bio lista";
            lock (crachas)
            {
                List<string> linhas = new List<string>();
                for (int i = 0; i < POSICOES; i++)
                    if (crachas[i] != null)
                        linhas.Add(string.Format("posição {0}: crachá {1}", i + 1, BitConverter.ToString(crachas[i]).Replace("-", "").TrimStart('0')));
                linhas.Add(string.Format("{0} posições ocupadas de {1}", linhas.Count, POSICOES));
                return string.Join(Environment.NewLine, linhas);
            }
        }

        /// <summary>
        /// Quantidade de posições ocupadas.
        /// </summary>
        public int Ocupadas
        {
            get
            {
                lock (crachas)
                {
                    int n = 0;
                    foreach (byte[] c in crachas)
                        if (c != null) n++;
                    return n;
                }
            }
        }

        /// <summary>
        /// Trata um pedido recebido no canal 1 e envia a resposta.
        /// </summary>
        public override void Processar(byte[] pedido)
        {
            if (pedido == null || pedido.Length < 1)
                return;
            byte cmd = pedido[0];
            List<byte> resposta = new List<byte> { cmd, 0 };
            lock (crachas)
            {
                switch (cmd)
                {
                    case 0x00: // informações: cadastradas, livres e firmware (Int16 LE)
                        int ocupadas = Ocupadas;
                        resposta[1] = 1;
                        resposta.AddRange(BitConverter.GetBytes((short)ocupadas));
                        resposta.AddRange(BitConverter.GetBytes((short)(POSICOES - ocupadas)));
                        resposta.AddRange(BitConverter.GetBytes(FIRMWARE));
                        break;
                    case 0x01: // apagar todas as digitais
                        Array.Clear(crachas, 0, POSICOES);
                        Array.Clear(registros, 0, POSICOES);
                        resposta[1] = 1;
                        break;
                    case 0x02: // ler o registro de uma posição (1..3003)
                        if (pedido.Length >= 3)
                        {
                            int id = pedido[1] + (pedido[2] << 8);
                            if (id >= 1 && id <= POSICOES && crachas[id - 1] != null)
                            {
                                resposta[1] = 1;
                                resposta.AddRange(registros[id - 1]);
                            }
                        }
                        break;
                    case 0x03: // gravar: [crachá BCD 8][registro 500] na primeira posição livre
                        if (pedido.Length == 1 + 8 + TAMANHO_REGISTRO && !CrachaZero(pedido, 1))
                        {
                            int livre = Array.IndexOf(crachas, null);
                            if (livre >= 0)
                            {
                                crachas[livre] = Parte(pedido, 1, 8);
                                registros[livre] = Parte(pedido, 9, TAMANHO_REGISTRO);
                                resposta[1] = 1;
                            }
                        }
                        break;
                    case 0x04: // página (1..91) da lista: 33 crachás BCD, FF x 8 nas posições livres
                        if (pedido.Length >= 2 && pedido[1] >= 1 && pedido[1] <= POSICOES / POR_PAGINA)
                        {
                            resposta[1] = 1;
                            for (int j = 0; j < POR_PAGINA; j++)
                            {
                                byte[] c = crachas[(pedido[1] - 1) * POR_PAGINA + j];
                                resposta.AddRange(c ?? new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF });
                            }
                        }
                        break;
                    case 0x05: // excluir as posições do crachá: 1 excluído, 3 não cadastrado
                        if (pedido.Length >= 9)
                        {
                            resposta[1] = 3;
                            for (int i = 0; i < POSICOES; i++)
                            {
                                if (crachas[i] != null && Iguais(crachas[i], pedido, 1))
                                {
                                    crachas[i] = null;
                                    registros[i] = null;
                                    resposta[1] = 1;
                                }
                            }
                        }
                        break;
                }
            }
            EnviarQuadro(resposta.ToArray());
        }

        private static bool CrachaZero(byte[] dados, int inicio)
        {
            for (int i = 0; i < 8; i++)
                if (dados[inicio + i] != 0) return false;
            return true;
        }

        private static bool Iguais(byte[] cracha, byte[] dados, int inicio)
        {
            for (int i = 0; i < 8; i++)
                if (cracha[i] != dados[inicio + i]) return false;
            return true;
        }
    }
}
