/*
 * STAND-IN: parte do stand-in do equipamento (stubs/Equipamento). Faz o papel do leitor biométrico Suprema
 * ligado ao canal 1 da catraca: uma tabela de parâmetros (gravada na "flash" por SAVE_PARAM) e os
 * usuários com seus templates, com NUM_OF_TEMPLATE e TEMPLATE_LEFT sempre tirados deles. Pacote:
 * [0x40][cmd][param LE32][tamanho LE32][flag][soma 0..10][0x0A], seguido, no mesmo quadro quando é o PC que
 * envia, dos dados e da soma deles em LE32; quando é o leitor que envia, cabeçalho e dados vão em dois
 * quadros. Os códigos são os dos enums da 001 (ComandosSuprema, ParametrosSuprema, RetornoComandosSuprema).
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EquipamentoStandIn
{
    /// <summary>
    /// Leitor biométrico Suprema simulado (stand-in).
    /// </summary>
    public class LeitorSuprema : Leitor
    {
        // Comandos
        private const byte SET_PARAM = 0x01, GET_PARAM = 0x02, SAVE_PARAM = 0x03, GET_TEMPLATE = 0x04,
            DEL_USER = 0x05, UPD_USER = 0x06, LIST_USER = 0x07, CLEAR_ALL = 0x08;
        // Parâmetros
        public const byte FIRMWARE = 0x01, SERIAL = 0x02, BUILD_NUMBER = 0x03, TYPE_OF_TEMPLATE = 0x04,
            RESPONSE_DELAY = 0x05, ENROLL_MODE = 0x06, NUM_OF_TEMPLATE = 0x07, TEMPLATE_LEFT = 0x08,
            TEMPLATE_SIZE = 0x09, FREE_SCAN = 0x0A, ULTIMO_PARAMETRO = 0x1F;
        // Flags das respostas
        private const byte SUCCESS = 0x10, NO_USER = 0x13, ERRO = 0x14, DATA_OK = 0x83, DATA_ERROR = 0x82;
        private const int CAPACIDADE_TEMPLATES = 2000;
        private const int TAMANHO_BLOCO_LISTA = 384;

        /// <summary>
        /// The parameters, the copy saved by SAVE_PARAM and the users exist only in memory, so all
        /// of them are lost when the program exits. The stub never reads parametrosSalvos back into
        /// parametros; they only feed ParametroSalvo and the console. A real reader keeps its saved
        /// parameters and enrolled templates in flash across power cycles.
        /// </summary>
        private readonly Dictionary<byte, int> parametros = new Dictionary<byte, int>();
        private Dictionary<byte, int> parametrosSalvos;
        private readonly SortedDictionary<int, UsuarioSuprema> usuarios = new SortedDictionary<int, UsuarioSuprema>();

        // Transferências em andamento
        private readonly Queue<byte[][]> blocosPendentes = new Queue<byte[][]>();
        private byte comandoPendente;
        private int gravacaoId, gravacaoQuantidade, gravacaoTamanho;
        private List<byte[]> gravacaoTemplates;

        private class UsuarioSuprema
        {
            internal byte Seguranca = 0x01;
            internal byte Administracao = 0x00;
            internal List<byte[]> Templates = new List<byte[]>();
        }

        public LeitorSuprema()
        {
            parametros[FIRMWARE] = 0x00010203;
            parametros[SERIAL] = 0x00C0FFEE;
            parametros[BUILD_NUMBER] = 0x2A15;
            parametros[TYPE_OF_TEMPLATE] = 0x31;
            parametros[RESPONSE_DELAY] = 0x31;
            parametros[ENROLL_MODE] = 0x42;
            parametros[TEMPLATE_SIZE] = 384;
            parametros[FREE_SCAN] = 0x31;
            for (byte p = FREE_SCAN + 1; p <= ULTIMO_PARAMETRO; p++)
                parametros[p] = 0x30;
            parametrosSalvos = new Dictionary<byte, int>(parametros);
        }

        public override char Tipo
        {
            get { return 'S'; }
        }

        public override void Conexao(bool conectado)
        {
            lock (usuarios)
            {
                blocosPendentes.Clear();
                gravacaoTemplates = null;
            }
        }

        /// <summary>
        /// "bio lista": usuários e templates; "bio parametros": a tabela de parâmetros.
        /// </summary>
        public override string Comando(string linha)
        {
            List<string> linhas = new List<string>();
            lock (usuarios)
            {
                if (linha.Trim() == "lista")
                {
                    foreach (KeyValuePair<int, UsuarioSuprema> u in usuarios)
                        linhas.Add(string.Format("usuário {0}: {1} templates", u.Key, u.Value.Templates.Count));
                    linhas.Add(string.Format("NUM_OF_TEMPLATE {0}, TEMPLATE_LEFT {1}", Parametro(NUM_OF_TEMPLATE), Parametro(TEMPLATE_LEFT)));
                }
                else if (linha.Trim() == "parametros")
                {
                    foreach (KeyValuePair<byte, int> p in parametros)
                        linhas.Add(string.Format("parâmetro 0x{0:x2} = 0x{1:x2} (flash 0x{2:x2})", p.Key, p.Value, ParametroSalvo(p.Key)));
                }
                else
                    linhas.Add("comandos do leitor Suprema: bio lista, bio parametros");
            }
            return string.Join(Environment.NewLine, linhas);
        }

        /// <summary>
        /// Valor atual de um parâmetro (os dois contadores de templates vêm dos usuários).
        /// </summary>
        public int Parametro(byte parametro)
        {
            lock (usuarios)
            {
                int total = usuarios.Values.Sum(u => u.Templates.Count);
                if (parametro == NUM_OF_TEMPLATE) return total;
                if (parametro == TEMPLATE_LEFT) return CAPACIDADE_TEMPLATES - total;
                int valor;
                return parametros.TryGetValue(parametro, out valor) ? valor : -1;
            }
        }

        /// <summary>
        /// Valor de um parâmetro gravado na flash pelo último SAVE_PARAM.
        /// </summary>
        public int ParametroSalvo(byte parametro)
        {
            lock (usuarios)
            {
                int valor;
                return parametrosSalvos.TryGetValue(parametro, out valor) ? valor : -1;
            }
        }

        /// <summary>
        /// Quantidade de usuários cadastrados.
        /// </summary>
        public int Usuarios
        {
            get { lock (usuarios) return usuarios.Count; }
        }

        public override void Processar(byte[] quadro)
        {
            if (quadro == null || quadro.Length < 13 || quadro[0] != 0x40 || quadro[12] != 0x0A || (byte)Soma(quadro, 0, 11) != quadro[11])
                return;
            byte cmd = quadro[1];
            int param = Int32LE(quadro, 2);
            int tamanho = Int32LE(quadro, 6);
            byte flag = quadro[10];
            byte[] dados = null;
            if (quadro.Length > 13)
            {
                if (quadro.Length < 17 || Soma(quadro, 13, quadro.Length - 17) != Int32LE(quadro, quadro.Length - 4))
                {
                    Responder(cmd, param, 0, DATA_ERROR);
                    return;
                }
                dados = Parte(quadro, 13, quadro.Length - 17);
            }

            List<byte[]> respostas = new List<byte[]>();
            lock (usuarios)
            {
                if (flag == DATA_OK || flag == DATA_ERROR)
                {
                    // Confirmação do PC para o bloco anterior: envia o próximo, ou encerra em erro.
                    if (cmd == comandoPendente && blocosPendentes.Count > 0)
                    {
                        if (flag == DATA_OK)
                            respostas.AddRange(blocosPendentes.Dequeue());
                        else
                            blocosPendentes.Clear();
                    }
                }
                else
                {
                    Tratar(cmd, param, tamanho, flag, dados, respostas);
                }
            }
            foreach (byte[] r in respostas)
                EnviarQuadro(r);
        }

        private void Tratar(byte cmd, int param, int tamanho, byte flag, byte[] dados, List<byte[]> respostas)
        {
            switch (cmd)
            {
                case SET_PARAM:
                    if (!parametros.ContainsKey(flag) || flag == FIRMWARE || flag == SERIAL || flag == BUILD_NUMBER)
                    {
                        respostas.Add(Pacote(cmd, flag, 0, ERRO));
                        break;
                    }
                    parametros[flag] = tamanho;
                    if (flag == FREE_SCAN)
                        Ligado = tamanho == 0x31;
                    respostas.Add(Pacote(cmd, flag, tamanho, SUCCESS));
                    break;
                case GET_PARAM:
                    int valor = Parametro(flag);
                    respostas.Add(valor < 0 ? Pacote(cmd, flag, 0, ERRO) : Pacote(cmd, flag, valor, SUCCESS));
                    break;
                case SAVE_PARAM:
                    parametrosSalvos = new Dictionary<byte, int>(parametros);
                    respostas.Add(Pacote(cmd, 0, 0, SUCCESS));
                    break;
                case CLEAR_ALL:
                    usuarios.Clear();
                    respostas.Add(Pacote(cmd, 0, 0, SUCCESS));
                    break;
                case DEL_USER:
                    respostas.Add(Pacote(cmd, param, 0, usuarios.Remove(param) ? SUCCESS : NO_USER));
                    break;
                case LIST_USER:
                    // Um registro de 8 bytes por template: [id LE32][segurança][autenticação/administração][0][0]
                    List<byte> lista = new List<byte>();
                    foreach (KeyValuePair<int, UsuarioSuprema> u in usuarios)
                        for (int t = 0; t < u.Value.Templates.Count; t++)
                        {
                            lista.AddRange(BitConverter.GetBytes(u.Key));
                            lista.AddRange(new byte[] { u.Value.Seguranca, u.Value.Administracao, 0, 0 });
                        }
                    respostas.Add(Pacote(cmd, 0, lista.Count, SUCCESS));
                    IniciarBlocos(cmd, lista.ToArray(), TAMANHO_BLOCO_LISTA, respostas);
                    break;
                case GET_TEMPLATE:
                    UsuarioSuprema usuario;
                    if (!usuarios.TryGetValue(param, out usuario) || usuario.Templates.Count == 0)
                    {
                        respostas.Add(Pacote(cmd, param, 0, NO_USER));
                        break;
                    }
                    int tamTemplate = usuario.Templates[0].Length;
                    respostas.Add(Pacote(cmd, param, (usuario.Templates.Count << 16) | tamTemplate, SUCCESS));
                    IniciarBlocos(cmd, usuario.Templates.SelectMany(t => t).ToArray(), tamTemplate, respostas);
                    break;
                case UPD_USER:
                    if (dados == null)
                    {
                        // Início: param = id, tamanho = (quantidade << 24) | tamanho do template
                        gravacaoId = param;
                        gravacaoQuantidade = (tamanho >> 24) & 0xFF;
                        gravacaoTamanho = tamanho & 0xFFFFFF;
                        int ocupados = usuarios.Values.Sum(u => u.Templates.Count);
                        UsuarioSuprema existente;
                        if (usuarios.TryGetValue(param, out existente))
                            ocupados -= existente.Templates.Count;
                        if (gravacaoQuantidade == 0 || gravacaoTamanho != parametros[TEMPLATE_SIZE] || ocupados + gravacaoQuantidade > CAPACIDADE_TEMPLATES)
                        {
                            gravacaoTemplates = null;
                            respostas.Add(Pacote(cmd, param, 0, ERRO));
                            break;
                        }
                        gravacaoTemplates = new List<byte[]>();
                        respostas.Add(Pacote(cmd, param, 0, SUCCESS));
                        break;
                    }
                    // Template i de n: param = (n << 16) | i, tamanho = tamanho do template
                    if (gravacaoTemplates == null || (param & 0xFFFF) != gravacaoTemplates.Count || dados.Length != gravacaoTamanho || tamanho != gravacaoTamanho)
                    {
                        gravacaoTemplates = null;
                        respostas.Add(Pacote(cmd, param, 0, ERRO));
                        break;
                    }
                    gravacaoTemplates.Add(dados);
                    respostas.Add(Pacote(cmd, param, tamanho, DATA_OK));
                    if (gravacaoTemplates.Count == gravacaoQuantidade)
                    {
                        usuarios[gravacaoId] = new UsuarioSuprema { Templates = gravacaoTemplates };
                        gravacaoTemplates = null;
                        respostas.Add(Pacote(cmd, gravacaoId, 0, SUCCESS));
                    }
                    break;
                default:
                    respostas.Add(Pacote(cmd, param, 0, ERRO));
                    break;
            }
        }

        /// <summary>
        /// Divide os dados em blocos (cabeçalho + quadro de dados com a soma): o primeiro vai já, os
        /// demais a cada DATA_OK do PC.
        /// </summary>
        private void IniciarBlocos(byte cmd, byte[] dados, int tamanhoBloco, List<byte[]> respostas)
        {
            blocosPendentes.Clear();
            comandoPendente = cmd;
            for (int inicio = 0; inicio < dados.Length; inicio += tamanhoBloco)
            {
                int n = Math.Min(tamanhoBloco, dados.Length - inicio);
                byte[] bloco = new byte[n + 4];
                Array.Copy(dados, inicio, bloco, 0, n);
                Array.Copy(BitConverter.GetBytes(Soma(dados, inicio, n)), 0, bloco, n, 4);
                blocosPendentes.Enqueue(new byte[][] { Pacote(cmd, 0, n, SUCCESS), bloco });
            }
            if (blocosPendentes.Count > 0)
                respostas.AddRange(blocosPendentes.Dequeue());
        }

        private void Responder(byte cmd, int param, int tamanho, byte flag)
        {
            EnviarQuadro(Pacote(cmd, param, tamanho, flag));
        }

        private static byte[] Pacote(byte cmd, int param, int tamanho, byte flag)
        {
            byte[] p = new byte[13];
            p[0] = 0x40;
            p[1] = cmd;
            Array.Copy(BitConverter.GetBytes(param), 0, p, 2, 4);
            Array.Copy(BitConverter.GetBytes(tamanho), 0, p, 6, 4);
            p[10] = flag;
            p[11] = (byte)Soma(p, 0, 11);
            p[12] = 0x0A;
            return p;
        }

    }
}
