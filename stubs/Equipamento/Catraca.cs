// Stand-in: o equipamento que o Comunicador (001) controla, uma catraca com seu módulo de rede e o leitor biométrico
// no canal 1, simulado para testes e exemplos. Escuta só em 127.0.0.1: TCP (quadros de
// 001_BrarerixComunicador/src/Net/Protocolo/ProtocoloPacotes.cs, porta 5151 por padrão) e UDP (busca de módulos de
// 001_BrarerixComunicador/src/Net/Tibbo.cs, porta 32767 por padrão). Guarda estado real: relógio com deslocamento,
// memória de 4096 x 264 bytes (configuração, usuários, registros), sessão e acesso em andamento.
// Os comandos digitados (Executar) fazem o papel de uma pessoa na catraca; veja Programa.cs.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace EquipamentoStandIn
{
    /// <summary>
    /// Uma catraca simulada com seu módulo de rede. Pode ser iniciada no mesmo processo pelos testes.
    /// </summary>
    public class Catraca : IDisposable
    {
        private enum EstadoAcesso { Livre, AguardandoResposta, Liberado, Mensagem }

        private readonly object trava = new object();
        private readonly object travaEnvio = new object();
        private readonly object travaSaida = new object();
        private Memoria memoria;
        private TcpListener servidor;
        private UdpClient udp;
        private TcpClient cliente;
        private NetworkStream fluxo;
        private bool logado;
        private bool segundos;
        private TimeSpan deslocamento = TimeSpan.Zero;
        private bool parado;

        private int coletaInicio = -1, coletaFim, coletaProximo, coletaPorBloco;
        private bool coletaLida;

        private EstadoAcesso acesso = EstadoAcesso.Livre;
        private Timer tmrAcesso;
        private string crachaPendente;
        private int perifericoPendente;
        private int operacaoPendente;
        private byte sentidoLiberado;
        private bool biometriaExigida;

        private BlockingCollection<byte[]> filaLeitor = new BlockingCollection<byte[]>();

        public Catraca(string numero, int portaTcp = 5151, int portaUdp = 32767)
        {
            Numero = numero;
            PortaTcp = portaTcp;
            PortaUdp = portaUdp;
            Senha = "100001";
            Firmware = "02.00.21";
            Latencia = 1;
            CapacidadeUsuarios = (Memoria.PaginaRegistros - Memoria.PaginaUsuarios) * Memoria.UsuariosPorPagina;
            GiroPadrao = true;
            Saida = TextWriter.Null;
        }

        /// <summary>Número do equipamento, 4 dígitos.</summary>
        public string Numero { get; private set; }
        /// <summary>Porta TCP (0 escolhe uma livre; lida depois de Iniciar).</summary>
        public int PortaTcp { get; private set; }
        /// <summary>Porta UDP da busca de módulos (0 escolhe uma livre).</summary>
        public int PortaUdp { get; private set; }
        /// <summary>Senha de fábrica (página de configuração inicial e depois de formatar).</summary>
        public string Senha { get; set; }
        /// <summary>Versão do firmware na saudação, "MM.mm.pp".</summary>
        public string Firmware { get; set; }
        /// <summary>Latência em segundos (byte 31 da saudação).</summary>
        public int Latencia { get; set; }
        /// <summary>Quantos usuários cabem na memória.</summary>
        public int CapacidadeUsuarios { get; set; }
        /// <summary>Se o braço gira ao fim de uma liberação (senão o acesso termina sem giro).</summary>
        public bool GiroPadrao { get; set; }
        /// <summary>Leitor biométrico do canal 1 (null: sem leitor).</summary>
        public Leitor Leitor { get; set; }
        /// <summary>Onde a catraca escreve o que mostra e o que acontece.</summary>
        public TextWriter Saida { get; set; }

        public string NumeroSerie { get { return "PRV006" + Numero.PadLeft(10, '0'); } }
        public DateTime Relogio { get { return DateTime.Now + deslocamento; } }
        public bool Conectado { get { return cliente != null; } }
        public bool Logado { get { return logado; } }
        public Memoria Memoria { get { return memoria; } }

        public void Iniciar()
        {
            memoria = new Memoria(Senha);
            servidor = new TcpListener(IPAddress.Loopback, PortaTcp);
            servidor.Start();
            PortaTcp = ((IPEndPoint)servidor.LocalEndpoint).Port;
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, PortaUdp));
            PortaUdp = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            if (Leitor != null) Leitor.Ligar(p => EnviarDados(1, p));
            Iniciar(AceitarClientes, "Aceitar");
            Iniciar(ResponderBusca, "BuscaUdp");
            Iniciar(AtenderLeitor, "Leitor");
            Escrever("Catraca {0} ({1}) em 127.0.0.1: TCP {2}, UDP {3}, firmware {4}, leitor {5}.", Numero, NumeroSerie, PortaTcp, PortaUdp, Firmware, Leitor == null ? 'N' : Leitor.Tipo);
        }

        public void Parar()
        {
            parado = true;
            try { servidor.Stop(); } catch (Exception) { }
            try { udp.Close(); } catch (Exception) { }
            Derrubar();
            filaLeitor.CompleteAdding();
        }

        public void Dispose()
        {
            Parar();
        }

        private static void Iniciar(ThreadStart metodo, string nome)
        {
            Thread t = new Thread(metodo);
            t.IsBackground = true;
            t.Name = nome;
            t.Start();
        }

        private void Escrever(string formato, params object[] args)
        {
            TextWriter s = Saida;
            lock (travaSaida) { s.WriteLine(formato, args); s.Flush(); }
        }

        #region Rede

        private void AceitarClientes()
        {
            while (!parado)
            {
                TcpClient novo;
                try { novo = servidor.AcceptTcpClient(); }
                catch (Exception) { return; }

                lock (trava)
                {
                    if (cliente != null)
                    {
                        Escrever("Conexão de {0} recusada: já há um cliente.", novo.Client.RemoteEndPoint);
                        novo.Close();
                        continue;
                    }
                    cliente = novo;
                    novo.NoDelay = true;
                    fluxo = novo.GetStream();
                    logado = false;
                    byte[] descartado;
                    while (filaLeitor.TryTake(out descartado)) { }
                }
                Escrever("Cliente {0} conectado.", novo.Client.RemoteEndPoint);
                if (Leitor != null) Leitor.Conexao(true);
                EnviarDados(0, Saudacao());
                Iniciar(() => Receber(novo), "Receber");
            }
        }

        /// <summary>Derruba o cliente TCP, se houver.</summary>
        public void Derrubar()
        {
            TcpClient c;
            lock (trava)
            {
                c = cliente;
                cliente = null;
                fluxo = null;
                logado = false;
                coletaInicio = -1;
            }
            if (c == null) return;
            try { c.Close(); } catch (Exception) { }
            Escrever("Cliente desconectado.");
            if (Leitor != null) Leitor.Conexao(false);
        }

        private static bool LerExato(Stream s, byte[] buf, int n)
        {
            int lidos = 0;
            while (lidos < n)
            {
                int r = s.Read(buf, lidos, n - lidos);
                if (r <= 0) return false;
                lidos += r;
            }
            return true;
        }

        private void Receber(TcpClient c)
        {
            try
            {
                Stream s = c.GetStream();
                byte[] cab = new byte[5];
                while (true)
                {
                    if (!LerExato(s, cab, 1)) break;
                    if (cab[0] != 0x02) continue;
                    if (!LerExato(s, cab, 4)) break;
                    int tam = (cab[2] << 8) | cab[3];
                    byte[] resto = new byte[tam + 2];
                    if (!LerExato(s, resto, resto.Length)) break;
                    byte chk = (byte)(cab[0] ^ cab[1] ^ cab[2] ^ cab[3]);
                    for (int i = 0; i < tam; i++) chk ^= resto[i];
                    byte tipo = cab[0], canal = cab[1];
                    byte[] payload = new byte[tam];
                    Array.Copy(resto, payload, tam);
                    if (chk != resto[tam] || resto[tam + 1] != 0x03)
                    {
                        if (tipo == 0) EnviarQuadro(1, canal, new byte[] { 3 });
                        continue;
                    }
                    if (tipo != 0) continue; // retorno do host para um quadro nosso
                    TratarQuadro(canal, payload);
                }
            }
            catch (Exception) { }
            lock (trava) { if (cliente != c) return; }
            Derrubar();
        }

        private void EnviarQuadro(byte tipo, byte canal, byte[] payload)
        {
            byte[] q = new byte[payload.Length + 7];
            q[0] = 0x02; q[1] = tipo; q[2] = canal; q[3] = (byte)(payload.Length >> 8); q[4] = (byte)payload.Length;
            payload.CopyTo(q, 5);
            byte chk = 0;
            for (int i = 1; i < 5 + payload.Length; i++) chk ^= q[i];
            q[q.Length - 2] = chk;
            q[q.Length - 1] = 0x03;
            Stream s = fluxo;
            if (s == null) return;
            try { lock (travaEnvio) { s.Write(q, 0, q.Length); } }
            catch (Exception) { }
        }

        private void EnviarDados(byte canal, byte[] payload)
        {
            EnviarQuadro(0, canal, payload);
        }

        private void ResponderBusca()
        {
            while (!parado)
            {
                IPEndPoint origem = new IPEndPoint(IPAddress.Any, 0);
                byte[] d;
                try { d = udp.Receive(ref origem); }
                catch (Exception) { if (parado) return; continue; }
                string texto = Encoding.ASCII.GetString(d).Trim();
                string resposta;
                if (texto == "BUSCA")
                    resposta = string.Format("{0};127.0.0.1;{1};{2};FIXO", NumeroSerie, PortaTcp, Conectado ? "Aberta" : "Fechada");
                else if (texto == "CONECTADO")
                {
                    TcpClient c = cliente;
                    resposta = "";
                    try { if (c != null) resposta = ((IPEndPoint)c.Client.RemoteEndPoint).Address.ToString(); }
                    catch (Exception) { }
                }
                else continue;
                byte[] r = Encoding.ASCII.GetBytes(resposta);
                try { udp.Send(r, r.Length, origem); } catch (Exception) { }
            }
        }

        private void AtenderLeitor()
        {
            foreach (byte[] pacote in filaLeitor.GetConsumingEnumerable())
            {
                Leitor l = Leitor;
                if (l == null) continue;
                try { l.Processar(pacote); }
                catch (Exception ex) { Escrever("Leitor: {0}", ex); }
            }
        }

        #endregion

        #region Comandos do host

        private byte[] Saudacao()
        {
            byte[] s = new byte[32];
            Encoding.ASCII.GetBytes("0000600000000" + Numero, 0, 17, s, 1);
            s[18] = 1;
            string[] v = Firmware.Split('.');
            for (int i = 0; i < 3; i++) s[19 + i] = byte.Parse(v[i]);
            s[22] = (byte)(Leitor == null ? 'N' : Leitor.Tipo);
            s[23] = 1;
            s[24] = memoria.Configuracao(0x11);
            DateTime agora = Relogio;
            s[25] = Bcd.De(agora.Day); s[26] = Bcd.De(agora.Month); s[27] = Bcd.De(agora.Year % 100);
            s[28] = Bcd.De(agora.Hour); s[29] = Bcd.De(agora.Minute); s[30] = Bcd.De(agora.Second);
            s[31] = Bcd.De(Latencia);
            return s;
        }

        private void TratarQuadro(byte canal, byte[] p)
        {
            if (p.Length == 0 || canal > 1)
            {
                EnviarQuadro(1, canal, new byte[] { 3 });
                return;
            }
            if (!logado && !(canal == 0 && p[0] == 0x01))
            {
                EnviarQuadro(1, canal, new byte[] { 2 });
                return;
            }
            if (canal == 1)
            {
                EnviarQuadro(1, 1, new byte[] { 0 });
                if (!(p.Length == 1 && p[0] == 0x33) && Leitor != null) filaLeitor.Add(p);
                return;
            }

            byte[] resposta = null;
            byte retorno = 0;
            lock (trava)
            {
                switch (p[0])
                {
                    case 0x01: resposta = Login(p); break;
                    case 0x02: resposta = new byte[] { 0x02 }; logado = false; Escrever("Logout."); break;
                    case 0x03: break;
                    case 0x05: resposta = LerPagina(p); break;
                    case 0x06:
                    case 0x11:
                        if (p.Length != (p[0] == 0x06 ? 36 : 35)) retorno = 3;
                        else if (acesso == EstadoAcesso.Liberado || acesso == EstadoAcesso.Mensagem) retorno = 1;
                        else ResponderAcesso(p);
                        break;
                    case 0x08: resposta = AjustarRelogio(p); break;
                    case 0x09: resposta = LerRelogio(); break;
                    case 0x0A: resposta = GravarUsuarios(p); break;
                    case 0x0B: resposta = GravarConfiguracao(p); break;
                    case 0x0C: resposta = IniciarColeta(p); break;
                    case 0x0D: resposta = LerBlocoColeta(); break;
                    case 0x0E: resposta = FinalizarColeta(); break;
                    case 0x12:
                        memoria.Formatar();
                        Escrever("Memória formatada.");
                        resposta = new byte[] { 0x12 };
                        break;
                    default: retorno = 3; break;
                }
            }
            EnviarQuadro(1, 0, new byte[] { retorno });
            if (resposta != null) EnviarDados(0, resposta);
        }

        private byte[] Login(byte[] p)
        {
            if (p.Length != 4 && p.Length != 5) return new byte[] { 0x01, 2 };
            bool ok = p[1] == memoria.Configuracao(4) && p[2] == memoria.Configuracao(5) && p[3] == memoria.Configuracao(6);
            if (!ok)
            {
                Escrever("Login recusado: senha inválida.");
                return new byte[] { 0x01, 1 };
            }
            logado = true;
            segundos = p.Length == 5 && (p[4] & 1) != 0;
            Escrever("Login efetuado{0}.", segundos ? " (com segundos)" : "");
            return new byte[] { 0x01, 0 };
        }

        private byte[] LerPagina(byte[] p)
        {
            byte[] r = new byte[266];
            r[0] = 0x05;
            int pagina = p.Length == 3 ? (p[1] << 8) | p[2] : -1;
            if (pagina < 0 || pagina >= Memoria.Paginas)
            {
                r[265] = 1;
                return r;
            }
            memoria.LerPagina(pagina).CopyTo(r, 1);
            return r;
        }

        private byte[] AjustarRelogio(byte[] p)
        {
            try
            {
                DateTime novo = new DateTime(2000 + Bcd.Para(p[3]), Bcd.Para(p[2]), Bcd.Para(p[1]), Bcd.Para(p[4]), Bcd.Para(p[5]), Bcd.Para(p[6]));
                deslocamento = novo - DateTime.Now;
                Escrever("Relógio ajustado para {0:dd/MM/yyyy HH:mm:ss}.", novo);
                return new byte[] { 0x08, 0 };
            }
            catch (Exception)
            {
                return new byte[] { 0x08, 1 };
            }
        }

        private byte[] LerRelogio()
        {
            DateTime a = Relogio;
            return new byte[] { 0x09, Bcd.De(a.Day), Bcd.De(a.Month), Bcd.De(a.Year % 100), Bcd.De(a.Hour), Bcd.De(a.Minute), Bcd.De(a.Second) };
        }

        private byte[] GravarUsuarios(byte[] p)
        {
            if (p.Length < 3 || p[1] > Memoria.UsuariosPorPagina || p.Length != 3 + p[1] * Memoria.TamanhoUsuario)
                return new byte[] { 0x0A, 1 };
            if (p[2] == 0) memoria.LimparUsuarios();
            if (!memoria.AdicionarUsuarios(p, 3, p[1], CapacidadeUsuarios))
            {
                Escrever("Lista de usuários cheia ({0}).", memoria.Usuarios);
                return new byte[] { 0x0A, 2 };
            }
            Escrever("{0} usuário(s) gravado(s); total {1}.", p[1], memoria.Usuarios);
            return new byte[] { 0x0A, 0 };
        }

        private byte[] GravarConfiguracao(byte[] p)
        {
            if (p.Length != 1 + Memoria.TamanhoPagina || p[1] != 0x01) return new byte[] { 0x0B, 1 };
            byte[] pagina = new byte[Memoria.TamanhoPagina];
            Array.Copy(p, 1, pagina, 0, pagina.Length);
            memoria.GravarPagina(0, pagina);
            Escrever("Configuração gravada (senha {0}).", Bcd.Texto(pagina, 4, 3));
            return new byte[] { 0x0B, 0 };
        }

        private byte[] IniciarColeta(byte[] p)
        {
            if (p.Length != 3) return new byte[] { 0x0C, 3, 0, 0 };
            if (coletaInicio >= 0) return new byte[] { 0x0C, 2, 0, 0 };
            if (p[2] < 1 || p[2] > 20) return new byte[] { 0x0C, 3, 0, 0 };
            int inicio = p[1] == 0x01 ? memoria.RegistrosColetados : 0;
            int fim = memoria.RegistrosGravados;
            if (fim <= inicio) return new byte[] { 0x0C, 1, 0, 0 };
            coletaInicio = coletaProximo = inicio;
            coletaFim = fim;
            coletaPorBloco = p[2];
            coletaLida = false;
            int blocos = (fim - inicio + coletaPorBloco - 1) / coletaPorBloco;
            Escrever("Coleta {0}: {1} registro(s) em {2} bloco(s).", p[1] == 0x01 ? "parcial" : "total", fim - inicio, blocos);
            return new byte[] { 0x0C, 0, (byte)(blocos >> 8), (byte)blocos };
        }

        private byte[] LerBlocoColeta()
        {
            if (coletaInicio < 0) return new byte[] { 0x0D, 2, 0, 0 };
            if (coletaProximo >= coletaFim) return new byte[] { 0x0D, 1, 0, 1 };
            int n = Math.Min(coletaPorBloco, coletaFim - coletaProximo);
            int tam = segundos ? 15 : 14;
            byte[] r = new byte[4 + n * tam];
            r[0] = 0x0D; r[2] = (byte)n;
            for (int i = 0; i < n; i++) Array.Copy(memoria.LerRegistro(coletaProximo + i), 0, r, 4 + i * tam, tam);
            coletaProximo += n;
            r[3] = (byte)(coletaProximo >= coletaFim ? 1 : 0);
            coletaLida = true;
            return r;
        }

        private byte[] FinalizarColeta()
        {
            if (coletaInicio < 0) return new byte[] { 0x0E, 2 };
            coletaInicio = -1;
            if (!coletaLida) return new byte[] { 0x0E, 1 };
            if (coletaProximo > memoria.RegistrosColetados) memoria.RegistrosColetados = coletaProximo;
            Escrever("Coleta finalizada: {0} de {1} registro(s) coletados.", memoria.RegistrosColetados, memoria.RegistrosGravados);
            return new byte[] { 0x0E, 0 };
        }

        #endregion

        #region Acesso

        /// <summary>Resposta do host (comando 6) ou liberação (0x11). Chamado com a trava.</summary>
        private void ResponderAcesso(byte[] p)
        {
            int o = p[0] == 0x06 ? 3 : 2;
            byte acao = p[1];
            biometriaExigida = p[0] == 0x06 && p[2] == 1;
            string linha1 = Encoding.ASCII.GetString(p, o, 16).Replace('\0', ' ');
            string linha2 = Encoding.ASCII.GetString(p, o + 16, 16).Replace('\0', ' ');
            int tempo = Bcd.Para(p[o + 32]);
            if (p[0] == 0x11) crachaPendente = null;
            PararTimer();
            Escrever("[display] {0}", linha1);
            Escrever("[display] {0}", linha2);
            switch (acao)
            {
                case 1:
                case 2:
                    acesso = EstadoAcesso.Liberado;
                    sentidoLiberado = (byte)(acao == 1 ? 0x20 : 0x40);
                    Escrever("Braço liberado para {0} por {1} s{2}.", acao == 1 ? "entrada" : "saída", tempo, biometriaExigida ? " (com biometria)" : "");
                    tmrAcesso = new Timer(o2 => FimLiberacao(GiroPadrao), null, tempo * 1000, Timeout.Infinite);
                    break;
                case 3:
                    acesso = EstadoAcesso.Mensagem;
                    tmrAcesso = new Timer(o2 => FimLiberacao(false), null, tempo * 1000, Timeout.Infinite);
                    break;
                default:
                    Escrever("Acesso negado.");
                    if (crachaPendente != null) GravarAcesso(crachaPendente, 1, 0x00, false);
                    crachaPendente = null;
                    acesso = EstadoAcesso.Livre;
                    break;
            }
        }

        private void PararTimer()
        {
            if (tmrAcesso != null) tmrAcesso.Dispose();
            tmrAcesso = null;
        }

        /// <summary>Fim do tempo de liberação (ou a pessoa passou): envia o status do acesso (comando 7).</summary>
        private void FimLiberacao(bool girou)
        {
            lock (trava)
            {
                if (acesso != EstadoAcesso.Liberado && acesso != EstadoAcesso.Mensagem) return;
                PararTimer();
                if (acesso == EstadoAcesso.Liberado)
                {
                    Escrever(girou ? "Braço girou." : "Braço não girou.");
                    if (girou || crachaPendente != null) GravarAcesso(crachaPendente ?? "0", 0, sentidoLiberado, girou);
                }
                acesso = EstadoAcesso.Livre;
                crachaPendente = null;
            }
            if (logado) EnviarDados(0, new byte[] { 0x07, (byte)(girou ? 1 : 0) });
        }

        /// <summary>O host não respondeu a tempo: vale AposTimeout (0 liberar, 1 bloquear).</summary>
        private void FimEspera()
        {
            lock (trava)
            {
                if (acesso != EstadoAcesso.AguardandoResposta) return;
                PararTimer();
                Escrever("Sem resposta do host.");
                DecidirSozinha(memoria.Configuracao(0x12) == 0);
            }
        }

        /// <summary>Decide o acesso sem o host. Chamado com a trava.</summary>
        private void DecidirSozinha(bool liberar)
        {
            if (!liberar)
            {
                Escrever("[display] ACESSO NEGADO");
                GravarAcesso(crachaPendente, 1, 0x00, false);
                crachaPendente = null;
                acesso = EstadoAcesso.Livre;
                return;
            }
            Escrever("[display] ACESSO LIBERADO");
            acesso = EstadoAcesso.Liberado;
            sentidoLiberado = (byte)(operacaoPendente == 2 ? 0x40 : 0x20);
            biometriaExigida = false;
            int tempo = Bcd.Para(memoria.Configuracao(0x13));
            tmrAcesso = new Timer(o => FimLiberacao(GiroPadrao), null, tempo * 1000, Timeout.Infinite);
        }

        /// <summary>Grava um registro do acesso conforme GravacaoRegistros (0x0E). Chamado com a trava.</summary>
        private void GravarAcesso(string cracha, int tipo, byte sentido, bool girou)
        {
            int fonte = perifericoPendente < 1 || perifericoPendente > 7 ? 1 : perifericoPendente;
            if (crachaPendente == null) fonte = 1;
            if (biometriaExigida) fonte = fonte == 1 ? 4 : fonte == 2 ? 5 : fonte == 6 ? 7 : fonte;
            GravarRegistro(Relogio, cracha, tipo, fonte, sentido, girou);
        }

        private bool GravarRegistro(DateTime quando, string cracha, int tipo, int fonte, byte sentido, bool girou)
        {
            byte gravacao = memoria.Configuracao(0x0E);
            if (gravacao == 3 || (gravacao == 1 && tipo != 1) || (gravacao == 2 && tipo == 1))
            {
                Escrever("Registro não gravado (GravacaoRegistros {0}).", gravacao);
                return false;
            }
            byte[] r = new byte[Memoria.TamanhoRegistro];
            r[0] = Bcd.De(quando.Day); r[1] = Bcd.De(quando.Month); r[2] = Bcd.De(quando.Year % 100);
            r[3] = Bcd.De(quando.Hour); r[4] = Bcd.De(quando.Minute);
            Bcd.Numero(cracha, 8).CopyTo(r, 5);
            r[13] = (byte)((tipo & 3) | (fonte << 2) | sentido | (girou ? 0x80 : 0));
            r[14] = Bcd.De(quando.Second);
            if (!memoria.GravarRegistro(r))
            {
                Escrever("Memória de registros cheia.");
                return false;
            }
            Escrever("Registro {0} gravado: {1:dd/MM/yyyy HH:mm:ss} crachá {2}.", memoria.RegistrosGravados, quando, cracha);
            return true;
        }

        #endregion

        #region Comandos digitados

        /// <summary>
        /// Executa um comando digitado (a pessoa na catraca). Devolve o texto de erro, ou null quando aceito.
        /// </summary>
        public string Executar(string linha)
        {
            string[] a = (linha ?? "").Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) return null;
            string erro;
            try
            {
                erro = Executar(a[0].ToLowerInvariant(), a, linha.Trim());
            }
            catch (Exception ex)
            {
                erro = ex.Message;
            }
            if (erro != null) Escrever("{0}", erro);
            return erro;
        }

        private string Executar(string cmd, string[] a, string linha)
        {
            switch (cmd)
            {
                case "cracha":
                    if (a.Length < 2) return "uso: cracha <numero> [periferico 1..7] [operacao] [pis]";
                    return ApresentarCracha(a[1], a.Length > 2 ? int.Parse(a[2]) : 1, a.Length > 3 ? int.Parse(a[3]) : 0, a.Length > 4 ? a[4] : "0");
                case "passa":
                    lock (trava) { if (acesso != EstadoAcesso.Liberado) return "o braço não está liberado"; }
                    FimLiberacao(true);
                    return null;
                case "giro":
                    if (a.Length < 2) return "uso: giro s|n";
                    GiroPadrao = a[1].StartsWith("s", StringComparison.OrdinalIgnoreCase);
                    Escrever("Ao fim da liberação o braço {0}.", GiroPadrao ? "gira" : "não gira");
                    return null;
                case "registro":
                    return RegistroDigitado(a);
                case "relogio":
                    Escrever("Relógio: {0:dd/MM/yyyy HH:mm:ss}.", Relogio);
                    return null;
                case "registros":
                    lock (trava)
                    {
                        Escrever("Registros: {0} gravados, {1} coletados.", memoria.RegistrosGravados, memoria.RegistrosColetados);
                        for (int i = 0; i < memoria.RegistrosGravados; i++)
                            Escrever("  {0,5}: {1}", i + 1, BitConverter.ToString(memoria.LerRegistro(i)));
                    }
                    return null;
                case "usuarios":
                    lock (trava)
                    {
                        Escrever("Usuários: {0}.", memoria.Usuarios);
                        for (int i = 0; i < memoria.Usuarios; i++)
                        {
                            byte[] u = memoria.LerUsuario(i);
                            Escrever("  {0} {1} tipo {2} perfil {3}", Bcd.Texto(u, 0, 8), Encoding.ASCII.GetString(u, 8, 16).TrimEnd('\0', ' '), u[24], u[25]);
                        }
                    }
                    return null;
                case "senha":
                    Escrever("Senha: {0}.", Bcd.Texto(memoria.LerPagina(0), 4, 3));
                    return null;
                case "desconectar":
                    Derrubar();
                    return null;
                case "bio":
                    if (Leitor == null) return "sem leitor biométrico";
                    Escrever("{0}", Leitor.Comando(linha.Substring(3).Trim()));
                    return null;
                default:
                    return "comando desconhecido: " + cmd;
            }
        }

        private string ApresentarCracha(string cracha, int periferico, int operacao, string pis)
        {
            byte[] crachaBcd = Bcd.Numero(cracha, 8);
            byte[] pisBcd = Bcd.Numero(pis, 8);
            byte[] pedido;
            lock (trava)
            {
                if (acesso != EstadoAcesso.Livre) return "catraca ocupada com outro acesso";
                crachaPendente = cracha;
                perifericoPendente = periferico;
                operacaoPendente = operacao;
                biometriaExigida = false;
                if (!logado)
                {
                    bool cadastrado = memoria.ProcurarUsuario(crachaBcd) >= 0;
                    Escrever("Sem host: crachá {0} {1}.", cracha, cadastrado ? "cadastrado" : "não cadastrado");
                    DecidirSozinha(cadastrado || memoria.Configuracao(0x0D) == 0);
                    return null;
                }
                DateTime agora = Relogio;
                int o = segundos ? 1 : 0;
                pedido = new byte[24 + o];
                pedido[0] = 0x06;
                crachaBcd.CopyTo(pedido, 1);
                pedido[9] = (byte)operacao;
                pedido[10] = (byte)periferico;
                pedido[11] = Bcd.De(agora.Year % 100); pedido[12] = Bcd.De(agora.Month); pedido[13] = Bcd.De(agora.Day);
                pedido[14] = Bcd.De(agora.Hour); pedido[15] = Bcd.De(agora.Minute);
                if (segundos) pedido[16] = Bcd.De(agora.Second);
                pisBcd.CopyTo(pedido, 16 + o);
                acesso = EstadoAcesso.AguardandoResposta;
                int espera = Bcd.Para(memoria.Configuracao(0x11));
                tmrAcesso = new Timer(x => FimEspera(), null, espera * 1000, Timeout.Infinite);
            }
            Escrever("Crachá {0}: pedindo acesso ao host.", cracha);
            EnviarDados(0, pedido);
            return null;
        }

        /// <summary>registro dd/MM/yyyy HH:mm[:ss] cracha fonte(1..7) E|S|D|M s|n [tipo 0..3]</summary>
        private string RegistroDigitado(string[] a)
        {
            if (a.Length < 7) return "uso: registro <dd/MM/yyyy> <HH:mm[:ss]> <cracha> <fonte 1..7> <E|S|D|M> <gira s|n> [tipo 0..3]";
            DateTime quando = DateTime.ParseExact(a[1] + " " + a[2], new[] { "dd/MM/yyyy HH:mm", "dd/MM/yyyy HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
            int fonte = int.Parse(a[4]);
            int s = "DESM".IndexOf(char.ToUpperInvariant(a[5][0]));
            if (fonte < 1 || fonte > 7 || s < 0) return "fonte 1..7 e sentido E, S, D ou M";
            int tipo = a.Length > 7 ? int.Parse(a[7]) : 0;
            lock (trava) GravarRegistro(quando, a[3], tipo, fonte, (byte)(s << 5), a[6].StartsWith("s", StringComparison.OrdinalIgnoreCase));
            return null;
        }

        #endregion
    }
}
