// STAND-IN: não é o SDK do fabricante. Simula os relógios de ponto que o SDK org.cesar.dmplight.watchComm acessa,
// para que Dimep.cs rode sem o equipamento. Cada relógio é um arquivo <ip>_<porta>.json na pasta dada pela variável
// de ambiente DIMEP_RELOGIOS (padrão: <temp>/dimep-relogios); ele existe quando o arquivo existe, com ao menos a chave
// de comunicação ({"Chave":"..."}) e, para os protocolos com RSA, "ModuloRSA" e "ExpoenteRSA". Guarda o deslocamento
// do relógio, os empregados, as credenciais, as digitais e os registros com NSR crescente; nada sai da máquina.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace org.cesar.dmplight.watchComm.impl.printpoint
{
    public class Empregado { public string Pis, Cpf, Nome = "", Senha = ""; public bool VerificarBiometria; }
    public class Credencial { public string Numero, Pis, Cpf; }
    public class Digital { public string Pis, Template; public short Dedo1, Dedo2; public int Sensor; }

    /// <summary>Um registro do relógio: 3 marcação, 4 ajuste do relógio, 5 inclusão/alteração/exclusão de empregado.</summary>
    public class Registro { public int NSR, Tipo; public DateTime DataHora; public string Pis, Cpf, Operacao; }

    /// <summary>O estado de um relógio simulado, gravado em JSON.</summary>
    public class EstadoRelogio
    {
        public string Chave = "", ModuloRSA = "", ExpoenteRSA = "";
        public string Serial = "00004001230000123", Placa = "1230", Firmware = "01.00.0007", MAC = "00:0A:83:00:12:30";
        public string SerialMRP = "MRP0001230", SeloMRP = "0001230", FirmwareMRP = "02.01";
        public int Bobina;
        public double DeslocamentoSegundos;
        public List<Empregado> Empregados = new List<Empregado>();
        public List<Credencial> Credenciais = new List<Credencial>();
        public List<Digital> Digitais = new List<Digital>();
        public List<Registro> Registros = new List<Registro>();

        [JsonIgnore] public DateTime Agora { get { return DateTime.Now.AddSeconds(DeslocamentoSegundos); } }

        /// <summary>Acrescenta um registro com o próximo NSR.</summary>
        public Registro Registrar(int tipo, string pis, string cpf, string operacao)
        {
            Registro r = new Registro { NSR = Registros.Count + 1, Tipo = tipo, DataHora = Agora, Pis = pis, Cpf = cpf, Operacao = operacao };
            Registros.Add(r);
            return r;
        }
    }

    /// <summary>Acesso aos relógios simulados.</summary>
    public static class Relogio
    {
        public static string Pasta
        {
            get { return Environment.GetEnvironmentVariable("DIMEP_RELOGIOS") ?? Path.Combine(Path.GetTempPath(), "dimep-relogios"); }
        }

        static string Arquivo(string ip, int porta) { return Path.Combine(Pasta, ip + "_" + porta + ".json"); }

        /// <summary>Lê o relógio de ip:porta; null se não há relógio nesse endereço.</summary>
        public static EstadoRelogio Carregar(string ip, int porta)
        {
            string arq = Arquivo(ip, porta);
            return File.Exists(arq) ? JsonConvert.DeserializeObject<EstadoRelogio>(File.ReadAllText(arq)) : null;
        }

        public static void Gravar(string ip, int porta, EstadoRelogio e)
        {
            File.WriteAllText(Arquivo(ip, porta), JsonConvert.SerializeObject(e, Formatting.Indented));
        }

        /// <summary>Marcação de ponto com a credencial (cartão) no relógio de ip:porta: grava um registro tipo 3
        /// e devolve seu NSR (0 se não há relógio ou a credencial não é de ninguém).</summary>
        public static int Marcar(string ip, int porta, string credencial)
        {
            EstadoRelogio e = Carregar(ip, porta);
            Credencial c = e == null ? null : e.Credenciais.FirstOrDefault(x => x.Numero == credencial);
            if (c == null) return 0;
            Empregado emp = e.Empregados.FirstOrDefault(x => MesmoNumero(x.Pis, c.Pis) || MesmoNumero(x.Cpf, c.Cpf));
            int nsr = e.Registrar(3, c.Pis ?? (emp == null ? null : emp.Pis), c.Cpf ?? (emp == null ? null : emp.Cpf), null).NSR;
            Gravar(ip, porta, e);
            return nsr;
        }

        /// <summary>Mesmo PIS ou CPF, sem contar os zeros à esquerda.</summary>
        public static bool MesmoNumero(string a, string b)
        {
            return !string.IsNullOrEmpty(a) && !string.IsNullOrEmpty(b) && a.TrimStart('0') == b.TrimStart('0');
        }

        /// <summary>CPF com 11 dígitos e os dois dígitos verificadores certos.</summary>
        public static bool CpfValido(string cpf)
        {
            string d = cpf ?? "";
            if (d.Length != 11 || !d.All(char.IsDigit) || d.Distinct().Count() == 1) return false;
            for (int n = 9; n <= 10; n++)
            {
                int soma = 0;
                for (int i = 0; i < n; i++) soma += (d[i] - '0') * (n + 1 - i);
                if (soma * 10 % 11 % 10 != d[n] - '0') return false;
            }
            return true;
        }
    }
}
