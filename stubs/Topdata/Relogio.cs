// STAND-IN: não é o SDK do fabricante. Simula os relógios de ponto que o SDK Sdk_Inner_Rep acessa, para que
// Topdata1510.cs e Topdata671.cs rodem sem o equipamento. Cada relógio é um arquivo <ip>_<porta>.json na pasta
// dada pela variável de ambiente TOPDATA_RELOGIOS (padrão: <temp>/topdata-relogios); ele existe quando o arquivo
// existe (ao menos {"Chave":"..."}; "Portaria":"671" para um relógio da Portaria 671). Guarda o deslocamento do
// relógio, os empregados (cartões, senha, templates) e o AFD com NSR crescente; nada sai da máquina.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Sdk_Inner_Rep
{
    /// <summary>Um empregado do relógio, ou uma entrada das listas que o SDK envia e lê.</summary>
    public class Empregado
    {
        public string Nome = "", NomeExibicao = "", Pis = "", Cpf = "", Senha = "", CartaoBarras = "", Teclado = "", CartaoProx = "";
        public bool Biometria;
        public List<string> Templates = new List<string>();
        [JsonIgnore] public int Status, ResultadoBio;
    }

    /// <summary>O estado de um relógio simulado, gravado em JSON.</summary>
    public class EstadoRelogio
    {
        public string Chave = "";
        public string Portaria = "1510";
        public string Serial = "", Firmware = "1.0.0", ModeloBiometrico = "Topdata", StatusRep = "Em operacao";
        public int Papel;
        public int Capacidade = 5000;
        public double DeslocamentoSegundos;
        public List<Empregado> Empregados = new List<Empregado>();
        public List<string> Registros = new List<string>();
    }

    /// <summary>Acesso aos relógios simulados e gravação dos registros do AFD.</summary>
    public static class Relogio
    {
        public static string Pasta
        {
            get { return Environment.GetEnvironmentVariable("TOPDATA_RELOGIOS") ?? Path.Combine(Path.GetTempPath(), "topdata-relogios"); }
        }

        static string Arquivo(string ip, int porta) { return Path.Combine(Pasta, ip + "_" + porta + ".json"); }

        /// <summary>Lê o relógio de ip:porta; null se não há relógio nesse endereço.</summary>
        internal static EstadoRelogio Carregar(string ip, int porta)
        {
            string arq = Arquivo(ip, porta);
            if (!File.Exists(arq)) return null;
            EstadoRelogio e = JsonConvert.DeserializeObject<EstadoRelogio>(File.ReadAllText(arq));
            if (e != null && e.Serial == "")
            {
                e.Serial = new Random().Next(1000000, 9999999).ToString("D17");
                Gravar(ip, porta, e);
            }
            return e;
        }

        internal static void Gravar(string ip, int porta, EstadoRelogio e)
        {
            File.WriteAllText(Arquivo(ip, porta), JsonConvert.SerializeObject(e, Formatting.Indented));
        }

        internal static DateTime Agora(EstadoRelogio e) { return DateTime.Now.AddSeconds(e.DeslocamentoSegundos); }

        /// <summary>
        /// Marcação de ponto no relógio de ip:porta com o cartão (barras, proximidade ou teclado) de um empregado, na
        /// hora do relógio ou na dada: grava um registro tipo 3 e devolve seu NSR (0 se não há relógio ou o cartão não é de ninguém).
        /// </summary>
        public static int Marcar(string ip, int porta, string cartao, DateTime? quando = null)
        {
            EstadoRelogio e = Carregar(ip, porta);
            if (e == null) return 0;
            Empregado emp = e.Empregados.FirstOrDefault(x => cartao != "" && (x.CartaoBarras == cartao || x.CartaoProx == cartao || x.Teclado == cartao));
            if (emp == null) return 0;
            int nsr = Registrar(e, "3", e.Portaria == "671" ? DataHora671(quando ?? Agora(e)) + Id(emp.Cpf) : DataHora1510(quando ?? Agora(e)) + Id(emp.Pis));
            Gravar(ip, porta, e);
            return nsr;
        }

        /// <summary>Tipo 4: ajuste do relógio, com o CPF do responsável na Portaria 671.</summary>
        internal static void RegistrarAjuste(EstadoRelogio e, DateTime antes, DateTime depois, string cpfResponsavel)
        {
            if (e.Portaria == "671")
                Registrar(e, "4", DataHora671(antes) + DataHora671(depois) + Digitos(cpfResponsavel).PadLeft(11, '0'));
            else
                Registrar(e, "4", DataHora1510(antes) + DataHora1510(depois));
        }

        /// <summary>Tipo 5: inclusão (I), alteração (A) ou exclusão (E) de empregado.</summary>
        internal static void RegistrarEmpregado(EstadoRelogio e, char operacao, Empregado emp, string cpfResponsavel)
        {
            string nome = emp.Nome.Length > 52 ? emp.Nome.Substring(0, 52) : emp.Nome.PadRight(52);
            if (e.Portaria == "671")
                Registrar(e, "5", DataHora671(Agora(e)) + operacao + Id(emp.Cpf) + nome + (emp.Biometria ? "1" : "0").PadRight(4)
                                  + Digitos(cpfResponsavel).PadLeft(11, '0'));
            else
                Registrar(e, "5", DataHora1510(Agora(e)) + operacao + Id(emp.Pis) + nome);
        }

        /// <summary>Acrescenta ao AFD a linha NSR(9) + tipo + campos (+ CRC-16 na Portaria 671) e devolve o NSR.</summary>
        static int Registrar(EstadoRelogio e, string tipo, string campos)
        {
            int nsr = e.Registros.Count + 1;
            string linha = nsr.ToString("D9") + tipo + campos;
            if (e.Portaria == "671") linha += Crc16(linha).ToString("X4");
            e.Registros.Add(linha);
            return nsr;
        }

        static string DataHora1510(DateTime d) { return d.ToString("ddMMyyyyHHmm", CultureInfo.InvariantCulture); }

        static string DataHora671(DateTime d)
        {
            TimeSpan fuso = TimeZoneInfo.Local.GetUtcOffset(d);
            return d.ToString("yyyy-MM-dd'T'HH:mm:00", CultureInfo.InvariantCulture) + (fuso < TimeSpan.Zero ? "-" : "+") + fuso.ToString("hhmm");
        }

        static string Id(string numero) { return Digitos(numero).TrimStart('0').PadLeft(12, '0'); }

        internal static string Digitos(string s) { return new string((s ?? "").Where(char.IsDigit).ToArray()); }

        /// <summary>CRC-16 (polinômio 0x1021 refletido, valor inicial 0) dos caracteres da linha.</summary>
        static int Crc16(string s)
        {
            int crc = 0;
            foreach (char c in s)
            {
                crc ^= (byte)c;
                for (int i = 0; i < 8; i++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0x8408 : crc >> 1;
            }
            return crc;
        }

        /// <summary>CPF com 11 dígitos e os dois dígitos verificadores certos.</summary>
        internal static bool CpfValido(string cpf)
        {
            string d = Digitos(cpf);
            if (d.Length != 11 || d.Distinct().Count() == 1) return false;
            for (int n = 9; n <= 10; n++)
            {
                int soma = 0;
                for (int i = 0; i < n; i++) soma += (d[i] - '0') * (n + 1 - i);
                int dv = soma * 10 % 11 % 10;
                if (dv != d[n] - '0') return false;
            }
            return true;
        }
    }
}
