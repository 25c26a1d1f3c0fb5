// Stand-in: parte do stand-in do equipamento (stubs/Equipamento). A memória simulada da catraca: 4096 páginas de
// 264 bytes com a página de configuração, as páginas de usuários, os registros de acesso e uma página de controle.
using System;

namespace EquipamentoStandIn
{
    /// <summary>
    /// Memória da catraca simulada. Mapa (projeto do stand-in):
    /// página 0 configuração; páginas 1..1262 usuários (10 x 26 bytes por página, em sequência);
    /// páginas 1263..4094 registros (17 x 15 bytes por página); página 4095 controle
    /// ([0..3] registros gravados, [4..7] registros coletados, [8..11] usuários, big-endian).
    /// </summary>
    public class Memoria
    {
        public const int Paginas = 4096;
        public const int TamanhoPagina = 264;
        public const int TamanhoUsuario = 26;
        public const int UsuariosPorPagina = 10;
        public const int PaginaUsuarios = 1;
        public const int PaginaRegistros = 1263;
        public const int PaginaControle = 4095;
        public const int TamanhoRegistro = 15;
        public const int RegistrosPorPagina = 17;
        public const int CapacidadeRegistros = (PaginaControle - PaginaRegistros) * RegistrosPorPagina;

        private readonly byte[] dados = new byte[Paginas * TamanhoPagina];
        private readonly string senhaFabrica;

        public Memoria(string senhaFabrica)
        {
            this.senhaFabrica = senhaFabrica;
            Formatar();
        }

        /// <summary>Volta ao estado de fábrica: configuração padrão, o resto apagado (0xFF), contadores zerados.</summary>
        public void Formatar()
        {
            for (int i = 0; i < dados.Length; i++) dados[i] = 0xFF;
            byte[] cfg = new byte[TamanhoPagina];
            DateTime hoje = DateTime.Now;
            cfg[0x00] = 0x01;
            cfg[0x01] = Bcd.De(hoje.Day); cfg[0x02] = Bcd.De(hoje.Month); cfg[0x03] = Bcd.De(hoje.Year % 100);
            Array.Copy(Bcd.Numero(senhaFabrica, 3), 0, cfg, 0x04, 3);
            cfg[0x09] = 0x01; cfg[0x0A] = 0x01; cfg[0x0C] = 0x01; cfg[0x0D] = 0x01; cfg[0x10] = 0x02;
            cfg[0x11] = 0x05; cfg[0x13] = 0x05; cfg[0x14] = 0x10;
            for (int i = 0; i < 16; i++) cfg[0x19 + i] = (byte)(0xD0 + i);
            cfg[0x39] = 0x01; cfg[0x3A] = 0x03; cfg[0x3B] = 0x01; cfg[0x3D] = 0x06; cfg[0x3E] = 0x02;
            GravarPagina(0, cfg);
            byte[] controle = new byte[TamanhoPagina];
            GravarPagina(PaginaControle, controle);
        }

        public byte[] LerPagina(int pagina)
        {
            byte[] p = new byte[TamanhoPagina];
            Array.Copy(dados, pagina * TamanhoPagina, p, 0, TamanhoPagina);
            return p;
        }

        public void GravarPagina(int pagina, byte[] conteudo)
        {
            Array.Copy(conteudo, 0, dados, pagina * TamanhoPagina, TamanhoPagina);
        }

        /// <summary>Byte da página de configuração.</summary>
        public byte Configuracao(int posicao)
        {
            return dados[posicao];
        }

        private int Contador(int posicao)
        {
            int o = PaginaControle * TamanhoPagina + posicao;
            return (dados[o] << 24) | (dados[o + 1] << 16) | (dados[o + 2] << 8) | dados[o + 3];
        }

        private void Contador(int posicao, int valor)
        {
            int o = PaginaControle * TamanhoPagina + posicao;
            dados[o] = (byte)(valor >> 24); dados[o + 1] = (byte)(valor >> 16); dados[o + 2] = (byte)(valor >> 8); dados[o + 3] = (byte)valor;
        }

        public int RegistrosGravados { get { return Contador(0); } }

        public int RegistrosColetados { get { return Contador(4); } set { Contador(4, value); } }

        public int Usuarios { get { return Contador(8); } }

        /// <summary>Grava um registro de 15 bytes; false com a memória cheia.</summary>
        public bool GravarRegistro(byte[] registro)
        {
            int n = RegistrosGravados;
            if (n >= CapacidadeRegistros) return false;
            Array.Copy(registro, 0, dados, PosicaoRegistro(n), TamanhoRegistro);
            Contador(0, n + 1);
            return true;
        }

        public byte[] LerRegistro(int indice)
        {
            byte[] r = new byte[TamanhoRegistro];
            Array.Copy(dados, PosicaoRegistro(indice), r, 0, TamanhoRegistro);
            return r;
        }

        private static int PosicaoRegistro(int indice)
        {
            return (PaginaRegistros + indice / RegistrosPorPagina) * TamanhoPagina + (indice % RegistrosPorPagina) * TamanhoRegistro;
        }

        private static int PosicaoUsuario(int indice)
        {
            return (PaginaUsuarios + indice / UsuariosPorPagina) * TamanhoPagina + (indice % UsuariosPorPagina) * TamanhoUsuario;
        }

        /// <summary>Apaga a lista de usuários (início de uma nova lista).</summary>
        public void LimparUsuarios()
        {
            for (int i = PaginaUsuarios * TamanhoPagina; i < PaginaRegistros * TamanhoPagina; i++) dados[i] = 0xFF;
            Contador(8, 0);
        }

        /// <summary>Acrescenta usuários de 26 bytes; false quando não cabem em capacidade.</summary>
        public bool AdicionarUsuarios(byte[] origem, int posicao, int quantidade, int capacidade)
        {
            int n = Usuarios;
            if (n + quantidade > Math.Min(capacidade, (PaginaRegistros - PaginaUsuarios) * UsuariosPorPagina)) return false;
            for (int i = 0; i < quantidade; i++)
                Array.Copy(origem, posicao + i * TamanhoUsuario, dados, PosicaoUsuario(n + i), TamanhoUsuario);
            Contador(8, n + quantidade);
            return true;
        }

        public byte[] LerUsuario(int indice)
        {
            byte[] u = new byte[TamanhoUsuario];
            Array.Copy(dados, PosicaoUsuario(indice), u, 0, TamanhoUsuario);
            return u;
        }

        /// <summary>Índice do usuário com este crachá (8 bytes BCD), ou -1.</summary>
        public int ProcurarUsuario(byte[] crachaBcd)
        {
            for (int i = 0; i < Usuarios; i++)
            {
                int o = PosicaoUsuario(i), j = 0;
                while (j < 8 && dados[o + j] == crachaBcd[j]) j++;
                if (j == 8) return i;
            }
            return -1;
        }
    }

    /// <summary>Conversões BCD (dois dígitos por byte, o mais significativo primeiro).</summary>
    public static class Bcd
    {
        public static byte De(int valor)
        {
            return (byte)((((valor / 10) % 10) << 4) | (valor % 10));
        }

        public static int Para(byte b)
        {
            return (b >> 4) * 10 + (b & 0x0F);
        }

        /// <summary>Número em texto (só dígitos) para tamanho bytes BCD, completado com zeros à esquerda.</summary>
        public static byte[] Numero(string digitos, int tamanho)
        {
            digitos = digitos.PadLeft(tamanho * 2, '0');
            digitos = digitos.Substring(digitos.Length - tamanho * 2);
            byte[] r = new byte[tamanho];
            for (int i = 0; i < tamanho; i++)
            {
                if (!char.IsDigit(digitos[2 * i]) || !char.IsDigit(digitos[2 * i + 1])) throw new FormatException("não é um número: " + digitos);
                r[i] = (byte)(((digitos[2 * i] - '0') << 4) | (digitos[2 * i + 1] - '0'));
            }
            return r;
        }

        public static string Texto(byte[] bcd, int posicao, int tamanho)
        {
            string s = "";
            for (int i = 0; i < tamanho; i++) s += bcd[posicao + i].ToString("x2");
            return s;
        }
    }
}
