/*
 * STAND-IN: parte do stand-in do equipamento (stubs/Equipamento). Faz o papel do leitor biométrico Virdi
 * ligado ao canal 1 da catraca: usuários com sua flag, seu registro de 51 bytes e seus dedos (registros de
 * 803 bytes: [01][20 03][800 bytes]), os parâmetros de SET_VALUE, o LFD, e as transferências em páginas de
 * 400 bytes nos dois sentidos (TEMPLATE_SEND / TEMPLATE_RSP / ENQ). O firmware escolhe o protocolo:
 * 0x263207 é o protocolo novo (registro de usuário com capturas de 824 bytes), 0x263206 pede atualização
 * e qualquer outro é o antigo. A carga de firmware (FLASH_DOWNLOAD) confere e conta os blocos; completa,
 * o leitor passa a rodar o firmware 0x263207. Pacote: cabeçalho de 20 bytes
 * [stx][cmd][wParam LE16][param1 LE32][param2 LE32][exDataLen LE32][erro LE16][soma 0..17][soma dos dados],
 * com os dados no mesmo quadro quando é o PC que envia e num quadro à parte quando é o leitor.
 * Os códigos são os dos enums da 001 (ComandoVirdi, ValoresBio).
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EquipamentoStandIn
{
    /// <summary>
    /// Leitor biométrico Virdi simulado (stand-in).
    /// </summary>
    public class LeitorVirdi : Leitor
    {
        public const int FIRMWARE_ANTIGO = 0x263110, FIRMWARE_NOVO = 0x263207;

        // Comandos
        private const byte TEMPLATE_SEND = 0x01, TEMPLATE_RSP = 0x02, ENQ = 0x03, SYNC = 0x04, LFD_CONTROL = 0x05,
            GET_VALUE = 0x06, SET_VALUE = 0x07, GET_CONFIRM_VALUE = 0x08, GET_TMP_INFO = 0x09,
            DB_GET_ENROLLED_USER = 0x0A, DB_GET_ID_LIST_SUBID = 0x0B, DB_GET_REC = 0x0C, DB_ADD = 0x0D,
            DB_DEL = 0x0E, DB_DEL_ALL = 0x0F, USER_REG_MODE = 0x10, MATCH_PROCESS_EX1 = 0x11, FLASH_DOWNLOAD = 0x12;
        // Códigos de erro
        private const int SEM_ERRO = 0, ERRO_COMANDO = 1, ERRO_DADOS = 2, ERRO_CHEIO = 3, NAO_ENCONTRADO = 10;
        private const int CAPACIDADE_DEDOS = 1500;
        private const int TAMANHO_PAGINA = 400;
        private const int TAMANHO_DEDO = 803;
        private const int SERIAL = 0x00B10C05, BUILD = 0x0417;

        private int firmware;
        private readonly SortedDictionary<int, UsuarioVirdi> usuarios = new SortedDictionary<int, UsuarioVirdi>();
        private readonly Dictionary<int, int> valores = new Dictionary<int, int>();
        private int modoCadastro1, modoCadastro2;

        // Leitura em páginas (leitor -> PC): quadros ainda a enviar, um grupo por ENQ
        private readonly Queue<byte[][]> paginasPendentes = new Queue<byte[][]>();
        // Gravação em páginas (PC -> leitor)
        private byte[] recebimentoInterno;
        private List<byte> recebimentoDados;
        private int recebimentoPaginas, recebimentoIndice;
        // Carga de firmware
        private int firmwareRecebido, firmwareBlocos;

        private class UsuarioVirdi
        {
            internal byte Flag;
            internal byte[] Registro = new byte[51];
            internal List<byte[]> Dedos = new List<byte[]>();
        }

        public LeitorVirdi(int firmware)
        {
            this.firmware = firmware;
        }

        public override char Tipo
        {
            get { return 'V'; }
        }

        public override void Conexao(bool conectado)
        {
            lock (usuarios)
            {
                paginasPendentes.Clear();
                recebimentoInterno = null;
            }
        }

        /// <summary>
        /// "bio lista": usuários e dedos; "bio valores": firmware, LFD e valores gravados.
        /// </summary>
        public override string Comando(string linha)
        {
            List<string> linhas = new List<string>();
            lock (usuarios)
            {
                if (linha.Trim() == "lista")
                {
                    foreach (KeyValuePair<int, UsuarioVirdi> u in usuarios)
                        linhas.Add(string.Format("usuário {0}: {1} dedos, flag 0x{2:x2}", u.Key, u.Value.Dedos.Count, u.Value.Flag));
                    linhas.Add(string.Format("{0} usuários, {1} dedos de {2}", usuarios.Count, TotalDedos, CAPACIDADE_DEDOS));
                }
                else if (linha.Trim() == "valores")
                {
                    linhas.Add(string.Format("firmware 0x{0:x6} (protocolo {1}), LFD {2}, modo de cadastro {3}/{4}, última carga de firmware {5} bytes em {6} blocos",
                        firmware, ProtocoloNovo ? "novo" : "antigo", Ligado ? "ligado" : "desligado", modoCadastro1, modoCadastro2, firmwareRecebido, firmwareBlocos));
                    foreach (KeyValuePair<int, int> v in valores)
                        linhas.Add(string.Format("valor {0} = 0x{1:x2}", v.Key, v.Value));
                }
                else
                    linhas.Add("comandos do leitor Virdi: bio lista, bio valores");
            }
            return string.Join(Environment.NewLine, linhas);
        }

        /// <summary>
        /// Firmware em execução.
        /// </summary>
        public int Firmware
        {
            get { lock (usuarios) return firmware; }
        }

        /// <summary>
        /// Blocos e bytes da última carga de firmware completa ou em andamento.
        /// </summary>
        public int FirmwareBlocos
        {
            get { lock (usuarios) return firmwareBlocos; }
        }

        public int FirmwareBytes
        {
            get { lock (usuarios) return firmwareRecebido; }
        }

        /// <summary>
        /// Quantidade de dedos de cada usuário, por id.
        /// </summary>
        public IDictionary<int, int> Usuarios
        {
            get { lock (usuarios) return usuarios.ToDictionary(u => u.Key, u => u.Value.Dedos.Count); }
        }

        /// <summary>
        /// Modo de cadastro gravado por USER_REG_MODE (param1, param2).
        /// </summary>
        public int[] ModoCadastro
        {
            get { lock (usuarios) return new int[] { modoCadastro1, modoCadastro2 }; }
        }

        /// <summary>
        /// Valor gravado por SET_VALUE (ou -1).
        /// </summary>
        public int Valor(int id)
        {
            lock (usuarios)
            {
                int v;
                return valores.TryGetValue(id, out v) ? v : -1;
            }
        }

        private bool ProtocoloNovo
        {
            get { return firmware == FIRMWARE_NOVO; }
        }

        private int TotalDedos
        {
            get { return usuarios.Values.Sum(u => u.Dedos.Count); }
        }

        public override void Processar(byte[] quadro)
        {
            if (quadro == null || quadro.Length < 20 || (quadro[0] != 0x02 && quadro[0] != 0xA0) || (byte)Soma(quadro, 0, 18) != quadro[18])
                return;
            byte cmd = quadro[1];
            int wParam = quadro[2] + (quadro[3] << 8);
            int p1 = Int32LE(quadro, 4);
            int p2 = Int32LE(quadro, 8);
            byte[] dados = Parte(quadro, 20, quadro.Length - 20);
            List<byte[]> respostas = new List<byte[]>();
            lock (usuarios)
            {
                if (dados.Length > 0 && (Int32LE(quadro, 12) != dados.Length || (byte)Soma(dados, 0, dados.Length) != quadro[19]))
                    respostas.Add(Cabecalho(0x02, cmd, 0, 0, 0, ERRO_DADOS));
                else
                    Tratar(cmd, wParam, p1, p2, dados, respostas);
            }
            foreach (byte[] r in respostas)
                EnviarQuadro(r);
        }

        private void Tratar(byte cmd, int wParam, int p1, int p2, byte[] dados, List<byte[]> respostas)
        {
            switch (cmd)
            {
                case LFD_CONTROL:
                    Ligado = p1 == 1;
                    respostas.Add(Cabecalho(0x02, cmd, 0, p1, 0, SEM_ERRO));
                    break;
                case GET_VALUE:
                    // Firmware em param1 e a tabela de valores nos dados estendidos
                    byte[] tabela = new byte[16];
                    foreach (KeyValuePair<int, int> v in valores)
                        if (v.Key < tabela.Length) tabela[v.Key] = (byte)v.Value;
                    respostas.Add(Cabecalho(0x02, cmd, 0, firmware, 0, SEM_ERRO, tabela));
                    respostas.Add(tabela);
                    break;
                case GET_CONFIRM_VALUE:
                    respostas.Add(Cabecalho(0x02, cmd, 0, SERIAL, BUILD, SEM_ERRO));
                    break;
                case GET_TMP_INFO:
                    // Antigo: dedos e dedos livres; novo: templates (2 por dedo) e templates livres
                    int fator = ProtocoloNovo ? 2 : 1;
                    respostas.Add(Cabecalho(0x02, cmd, 0, TotalDedos * fator, (CAPACIDADE_DEDOS - TotalDedos) * fator, SEM_ERRO));
                    break;
                case DB_GET_ENROLLED_USER:
                    respostas.Add(Cabecalho(0x02, cmd, 0, usuarios.Count, TotalDedos, SEM_ERRO));
                    break;
                case SET_VALUE:
                    valores[p1] = p2;
                    respostas.Add(Cabecalho(0x02, cmd, 0, p1, p2, SEM_ERRO));
                    break;
                case USER_REG_MODE:
                    modoCadastro1 = p1;
                    modoCadastro2 = p2;
                    respostas.Add(Cabecalho(0x02, cmd, 0, p1, p2, SEM_ERRO));
                    break;
                case SYNC:
                    paginasPendentes.Clear();
                    recebimentoInterno = null;
                    respostas.Add(Cabecalho(0x02, cmd, 0, 0, 0, SEM_ERRO));
                    break;
                case DB_DEL:
                    respostas.Add(Cabecalho(0x02, cmd, 0, p1, 0, usuarios.Remove(p1) ? SEM_ERRO : NAO_ENCONTRADO));
                    break;
                case DB_DEL_ALL:
                    usuarios.Clear();
                    respostas.Add(Cabecalho(0x02, cmd, 0, 0, 0, SEM_ERRO));
                    break;
                case DB_ADD:
                    respostas.Add(Cabecalho(0x02, cmd, 0, p1, 0, Adicionar(p1, dados)));
                    break;
                case FLASH_DOWNLOAD:
                    // Blocos em ordem: param1 = posição, param2 = tamanho total
                    if (p1 == 0)
                    {
                        firmwareRecebido = 0;
                        firmwareBlocos = 0;
                    }
                    if (p1 != firmwareRecebido || dados.Length == 0 || p1 + dados.Length > p2)
                    {
                        respostas.Add(Cabecalho(0x02, cmd, 0, p1, p2, ERRO_DADOS));
                        break;
                    }
                    firmwareRecebido += dados.Length;
                    firmwareBlocos++;
                    if (firmwareRecebido == p2)
                    {
                        firmware = FIRMWARE_NOVO;
                        Console.WriteLine("Leitor Virdi: firmware recebido ({0} bytes em {1} blocos); rodando 0x{2:x6}.", p2, firmwareBlocos, firmware);
                    }
                    respostas.Add(Cabecalho(0x02, cmd, 0, p1, p2, SEM_ERRO));
                    break;
                case TEMPLATE_SEND:
                    IniciarEnvioPaginas(wParam, p2, dados, respostas);
                    break;
                case ENQ:
                    if (paginasPendentes.Count > 0)
                        respostas.AddRange(paginasPendentes.Dequeue());
                    break;
                case TEMPLATE_RSP:
                    ReceberPagina(wParam, p1, p2, dados, respostas);
                    break;
                default:
                    respostas.Add(Cabecalho(0x02, cmd, 0, 0, 0, ERRO_COMANDO));
                    break;
            }
        }

        /// <summary>
        /// Pedido interno dentro de TEMPLATE_SEND: a resposta diz em wParam quantos pacotes virão; vai o
        /// cabeçalho do pacote 0, e a cada ENQ um cabeçalho com uma página de dados; depois da última, um
        /// cabeçalho final.
        /// </summary>
        private void IniciarEnvioPaginas(int wParam, int tamanhoPagina, byte[] interno, List<byte[]> respostas)
        {
            paginasPendentes.Clear();
            if (interno.Length < 20 || tamanhoPagina <= 0)
            {
                respostas.Add(Cabecalho(0xA0, TEMPLATE_SEND, 0, 0, 0, ERRO_DADOS));
                return;
            }
            byte cmdInterno = interno[1];
            int ip1 = Int32LE(interno, 4), ip2 = Int32LE(interno, 8);
            byte[] dados = null;
            if (cmdInterno == DB_GET_ID_LIST_SUBID)
            {
                // Antigo: [id LE32][dedos]; novo: [id LE32][templates = 2 por dedo][3 bytes]
                List<byte> lista = new List<byte>();
                foreach (KeyValuePair<int, UsuarioVirdi> u in usuarios.Take(ip2))
                {
                    lista.AddRange(BitConverter.GetBytes(u.Key));
                    if (ProtocoloNovo)
                        lista.AddRange(new byte[] { (byte)(u.Value.Dedos.Count * 2), 0, 0, 0 });
                    else
                        lista.Add((byte)u.Value.Dedos.Count);
                }
                dados = lista.ToArray();
            }
            else if (cmdInterno == DB_GET_REC && usuarios.ContainsKey(ip1))
            {
                dados = RegistroUsuario(ip1, usuarios[ip1]);
            }
            int paginas = dados == null || dados.Length == 0 ? 0 : (dados.Length + tamanhoPagina - 1) / tamanhoPagina;
            if (paginas == 0)
            {
                respostas.Add(Cabecalho(0xA0, TEMPLATE_SEND, 0, 0, 0, SEM_ERRO));
                return;
            }
            respostas.Add(Cabecalho(0xA0, TEMPLATE_SEND, paginas + 1, 0, 0, SEM_ERRO));
            respostas.Add(Cabecalho(0x02, cmdInterno, paginas + 1, ip1, dados.Length, SEM_ERRO));
            for (int k = 0; k < paginas; k++)
            {
                byte[] pagina = Parte(dados, k * tamanhoPagina, Math.Min(tamanhoPagina, dados.Length - k * tamanhoPagina));
                paginasPendentes.Enqueue(new byte[][] { Cabecalho(0xA0, TEMPLATE_SEND, paginas + 1, k + 1, pagina.Length, SEM_ERRO, pagina), pagina });
            }
            paginasPendentes.Enqueue(new byte[][] { Cabecalho(0x02, cmdInterno, paginas + 1, ip1, 0, SEM_ERRO) });
        }

        /// <summary>
        /// Gravação em páginas: o pacote 0 traz o cabeçalho interno (DB_ADD ou MATCH_PROCESS_EX1, com o
        /// tamanho total em exDataLen); os seguintes trazem as páginas. Cada um é respondido com ENQ e, no
        /// fim, vai o cabeçalho do comando interno com o resultado.
        /// </summary>
        private void ReceberPagina(int totalPaginas, int indice, int tamanho, byte[] dados, List<byte[]> respostas)
        {
            if (indice == 0)
            {
                if (dados.Length < 20 || (byte)Soma(dados, 0, 18) != dados[18])
                {
                    recebimentoInterno = null;
                    respostas.Add(Cabecalho(0xA0, ENQ, 0, 0, 0, ERRO_DADOS));
                    return;
                }
                recebimentoInterno = Parte(dados, 0, 20);
                recebimentoDados = new List<byte>();
                recebimentoPaginas = totalPaginas;
                recebimentoIndice = 0;
                respostas.Add(Cabecalho(0xA0, ENQ, 0, 0, 0, SEM_ERRO));
                return;
            }
            if (recebimentoInterno == null || indice != recebimentoIndice + 1 || totalPaginas != recebimentoPaginas || tamanho != dados.Length)
            {
                recebimentoInterno = null;
                respostas.Add(Cabecalho(0xA0, ENQ, 0, indice, 0, ERRO_DADOS));
                return;
            }
            recebimentoIndice = indice;
            recebimentoDados.AddRange(dados);
            respostas.Add(Cabecalho(0xA0, ENQ, 0, indice, 0, SEM_ERRO));
            int total = Int32LE(recebimentoInterno, 12);
            if (recebimentoDados.Count < total)
                return;
            byte cmdInterno = recebimentoInterno[1];
            byte[] registro = recebimentoDados.ToArray();
            int erro;
            if (registro.Length != total)
                erro = ERRO_DADOS;
            else if (cmdInterno == DB_ADD)
                erro = Adicionar(Int32LE(recebimentoInterno, 4), registro);
            else if (cmdInterno == MATCH_PROCESS_EX1)
                erro = AdicionarProtocoloNovo(registro);
            else
                erro = ERRO_COMANDO;
            respostas.Add(Cabecalho(0x02, cmdInterno, 0, 0, 0, erro));
            recebimentoInterno = null;
        }

        /// <summary>
        /// DB_ADD (protocolo antigo): [id 4][flag][registro 51][dedo 803]; param1 = 1 cadastra o usuário
        /// com este dedo, 0 acrescenta o dedo ao usuário.
        /// </summary>
        private int Adicionar(int novoUsuario, byte[] registro)
        {
            if (registro.Length != 56 + TAMANHO_DEDO)
                return ERRO_DADOS;
            if (TotalDedos >= CAPACIDADE_DEDOS)
                return ERRO_CHEIO;
            int id = Int32LE(registro, 0);
            UsuarioVirdi usuario;
            if (novoUsuario == 1 || !usuarios.TryGetValue(id, out usuario))
            {
                usuario = new UsuarioVirdi { Flag = registro[4], Registro = Parte(registro, 5, 51) };
                usuarios[id] = usuario;
            }
            usuario.Dedos.Add(Parte(registro, 56, TAMANHO_DEDO));
            return SEM_ERRO;
        }

        /// <summary>
        /// MATCH_PROCESS_EX1 (protocolo novo): [EE EE 55 52][próximo LE32][id 4][dedos][flag][reg 0][templates]
        /// [reg 3..10][reg 23..30] e, por dedo, ['F' 'P' 02 i][id 4][90 01 90 01][flag][11 x 00][800 bytes].
        /// </summary>
        private int AdicionarProtocoloNovo(byte[] registro)
        {
            if (registro.Length < 32 || registro[0] != 0xEE || registro[1] != 0xEE || registro[2] != 0x55 || registro[3] != 0x52)
                return ERRO_DADOS;
            int dedos = registro[12];
            if (Int32LE(registro, 4) != 32 + 824 * dedos || registro.Length != 32 + 824 * dedos || registro[15] != dedos * 2)
                return ERRO_DADOS;
            int id = Int32LE(registro, 8);
            UsuarioVirdi existente;
            int outros = TotalDedos - (usuarios.TryGetValue(id, out existente) ? existente.Dedos.Count : 0);
            if (outros + dedos > CAPACIDADE_DEDOS)
                return ERRO_CHEIO;
            UsuarioVirdi usuario = new UsuarioVirdi { Flag = registro[13] };
            usuario.Registro[0] = registro[14];
            Array.Copy(registro, 16, usuario.Registro, 3, 8);
            Array.Copy(registro, 24, usuario.Registro, 23, 8);
            for (int i = 0; i < dedos; i++)
            {
                int inicio = 32 + 824 * i;
                if (registro[inicio] != 0x46 || registro[inicio + 1] != 0x50 || registro[inicio + 3] != i || Int32LE(registro, inicio + 4) != id)
                    return ERRO_DADOS;
                byte[] dedo = new byte[TAMANHO_DEDO];
                dedo[0] = 0x01;
                dedo[1] = 0x20;
                dedo[2] = 0x03;
                Array.Copy(registro, inicio + 24, dedo, 3, 800);
                usuario.Dedos.Add(dedo);
            }
            usuarios[id] = usuario;
            return SEM_ERRO;
        }

        /// <summary>
        /// Registro de usuário lido por DB_GET_REC, no formato do protocolo em uso.
        /// </summary>
        private byte[] RegistroUsuario(int id, UsuarioVirdi usuario)
        {
            List<byte> r = new List<byte>();
            if (!ProtocoloNovo)
            {
                r.AddRange(BitConverter.GetBytes(id));
                r.Add(usuario.Flag);
                r.AddRange(usuario.Registro);
                foreach (byte[] dedo in usuario.Dedos)
                    r.AddRange(dedo);
                return r.ToArray();
            }
            int n = usuario.Dedos.Count;
            r.AddRange(new byte[] { 0xEE, 0xEE, 0x55, 0x52 });
            r.AddRange(BitConverter.GetBytes(32 + 824 * n));
            r.AddRange(BitConverter.GetBytes(id));
            r.AddRange(new byte[] { (byte)n, usuario.Flag, usuario.Registro[0], (byte)(n * 2) });
            r.AddRange(Parte(usuario.Registro, 3, 8));
            r.AddRange(Parte(usuario.Registro, 23, 8));
            for (int i = 0; i < n; i++)
            {
                r.AddRange(new byte[] { 0x46, 0x50, 0x02, (byte)i });
                r.AddRange(BitConverter.GetBytes(id));
                r.AddRange(new byte[] { 0x90, 0x01, 0x90, 0x01, usuario.Flag });
                r.AddRange(new byte[11]);
                r.AddRange(Parte(usuario.Dedos[i], 3, 800));
            }
            return r.ToArray();
        }

        private static byte[] Cabecalho(byte stx, byte cmd, int wParam, int p1, int p2, int erro, byte[] dados = null)
        {
            byte[] c = new byte[20];
            c[0] = stx;
            c[1] = cmd;
            c[2] = (byte)wParam;
            c[3] = (byte)(wParam >> 8);
            Array.Copy(BitConverter.GetBytes(p1), 0, c, 4, 4);
            Array.Copy(BitConverter.GetBytes(p2), 0, c, 8, 4);
            Array.Copy(BitConverter.GetBytes(dados == null ? 0 : dados.Length), 0, c, 12, 4);
            c[16] = (byte)erro;
            c[17] = (byte)(erro >> 8);
            c[18] = (byte)Soma(c, 0, 18);
            c[19] = dados == null ? (byte)0 : (byte)Soma(dados, 0, dados.Length);
            return c;
        }

    }
}
