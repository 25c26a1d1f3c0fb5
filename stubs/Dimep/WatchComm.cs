// STAND-IN: não é o SDK do fabricante. Só os membros que Dimep.cs chama, escritos a partir dessas chamadas, sobre o
// relógio simulado de Relogio.cs. OpenConnection lê o relógio de ip:porta e confere a chave (e, nos protocolos com
// RSA, o módulo e o expoente); as listas Add* ficam na instância até o Include*/Exclude*, que as grava no relógio;
// as consultas Inquiry*/ConfirmationReceipt* devolvem uma página por vez, até null. Erros saem como exceções.
using System;
using System.Collections.Generic;
using System.Linq;
using org.cesar.dmplight.watchComm.api;
using org.cesar.dmplight.watchComm.business;
using org.cesar.dmplight.watchComm.impl.printpoint;

namespace org.cesar.dmplight.watchComm.api
{
    public enum WatchProtocolType { PrintPoint, PrintPoint_3, MiniPrint, Smart_671 }
    public enum WatchConnectionType { Ethernet }
    public enum EfingerPrintSensor { None, Topazip, Futronic, Siference, SuperIDSystem, DigitalPersona }
    public enum EFingerPrintType : short { None, RightThumb, RightIndex, RightMiddle, RightRing, RightLittle, LeftThumb, LeftIndex, LeftMiddle, LeftRing, LeftLittle }
    public enum InquiryFingerPrintType { ALL }
    public enum InquiryCredentialListSearchType { ALL }
}

namespace org.cesar.dmplight.watchComm.business
{
    public class PrintPointStatusMessage
    {
        public DateTime DataAndTime;
        public string FinallyNSR, SerialNumber, SerialNumberPlate, FirmwareVersion, MACAddress, MRPSerialNumber, MRPSealNumber, MRPFirmwareVersion;
        public int BobbinState;
    }

    public class PrintPointEmployee { public string Pis, Cpf, Name, Password; }

    public class PrintPointCredential { public string Pis, Credential; }

    public class PrintPointFingerPrintMessage
    {
        public string FingerPrint, PIS;
        public EFingerPrintType FingerprintTypeOne, FingerprintTypeTwo;
        public EfingerPrintSensor FingerPrintSensor;
        public bool IsValid;
        public override string ToString() { return "PIS " + PIS + " dedos " + FingerprintTypeOne + "/" + FingerprintTypeTwo + " sensor " + FingerPrintSensor; }
    }

    /// <summary>Um registro da memória de registro de ponto (MRP).</summary>
    public class PrintPointMRPRecord { public int NSR, Type; public DateTime DateTime; public string Pis, Cpf; }
}

namespace org.cesar.dmplight.watchComm.impl
{
    public class TCPComm
    {
        public string Ip;
        public int Port, TimeOut;
        public TCPComm(string ip, int port) { Ip = ip; Port = port; }
        public void SetTimeOut(int ms) { TimeOut = ms; }
    }

    public class WatchComm
    {
        const int Pagina = 8;
        WatchProtocolType tipo;
        TCPComm comm;
        string chave, modulo, expoente;
        EstadoRelogio estado;
        List<Empregado> incluir = new List<Empregado>(), excluir = new List<Empregado>();
        List<Credencial> credenciais = new List<Credencial>();
        int cursor;

        public int GeneralTimeout { get; set; }

        public WatchComm(WatchProtocolType type, TCPComm comm, int address, string key, WatchConnectionType connection, string firmware)
        {
            tipo = type; this.comm = comm; chave = key;
        }

        public WatchComm(WatchProtocolType type, TCPComm comm, int address, string key, WatchConnectionType connection, string firmware,
                         string rsaModulus, string rsaExponent, string login, string password) : this(type, comm, address, key, connection, firmware)
        {
            modulo = rsaModulus; expoente = rsaExponent;
        }

        bool Rsa { get { return tipo == WatchProtocolType.PrintPoint_3 || tipo == WatchProtocolType.Smart_671; } }

        /// <summary>Conecta ao relógio de ip:porta; falha se ninguém responde ou se a chave não é a dele.</summary>
        public void OpenConnection()
        {
            EstadoRelogio e = Relogio.Carregar(comm.Ip, comm.Port);
            if (e == null)
                throw new Exception("Sem resposta do relogio em " + comm.Ip + ":" + comm.Port);
            if (e.Chave != chave || (Rsa && (e.ModuloRSA != modulo || e.ExpoenteRSA != expoente)))
                throw new Exception("Chave de comunicacao recusada pelo relogio");
            estado = e;
        }

        /// <summary>Grava o que mudou e desconecta; nada faz se não está conectado.</summary>
        public void CloseConnection()
        {
            if (estado != null)
                Relogio.Gravar(comm.Ip, comm.Port, estado);
            estado = null;
        }

        EstadoRelogio Estado()
        {
            if (estado == null) throw new InvalidOperationException("Conexao nao aberta");
            return estado;
        }

        void Responsavel(string operatorCpf)
        {
            if (!Relogio.CpfValido(operatorCpf)) throw new ArgumentException("CPF do responsavel invalido: " + operatorCpf);
        }

        public PrintPointStatusMessage GetPrintPointStatus()
        {
            EstadoRelogio e = Estado();
            return new PrintPointStatusMessage
            {
                DataAndTime = e.Agora, FinallyNSR = e.Registros.Count.ToString("D9"), SerialNumber = e.Serial, SerialNumberPlate = e.Placa,
                FirmwareVersion = e.Firmware, MACAddress = e.MAC, MRPSerialNumber = e.SerialMRP, MRPSealNumber = e.SeloMRP,
                MRPFirmwareVersion = e.FirmwareMRP, BobbinState = e.Bobina
            };
        }

        public void SetDateTime(DateTime dateTime)
        {
            EstadoRelogio e = Estado();
            e.DeslocamentoSegundos = Math.Round((dateTime - DateTime.Now).TotalSeconds);
            e.Registrar(4, null, null, null);
        }

        public void SetDateTime(DateTime dateTime, string operatorCpf)
        {
            Responsavel(operatorCpf);
            SetDateTime(dateTime);
            estado.Registros.Last().Cpf = operatorCpf;
        }

        public void AddEmployee(string pis, string name, string password) { incluir.Add(new Empregado { Pis = pis, Nome = name, Senha = password }); }
        public void AddEmployeeWithCpf(string cpf, string name, string password) { incluir.Add(new Empregado { Cpf = cpf, Nome = name, Senha = password }); }
        public void AddEmployee(string pis) { excluir.Add(new Empregado { Pis = pis }); }
        public void AddEmployeeWithCpf(string cpf) { excluir.Add(new Empregado { Cpf = cpf }); }

        public void AddCredential(string credential, string pis, int via) { credenciais.Add(new Credencial { Numero = credential, Pis = pis }); }

        public void AddCredencialWithCpf(string credential, string cpf, int via)
        {
            if (string.IsNullOrEmpty(cpf)) throw new ArgumentException("Credencial " + credential + " sem CPF");
            credenciais.Add(new Credencial { Numero = credential, Cpf = cpf });
        }

        static Empregado Achar(EstadoRelogio e, Empregado x)
        {
            return e.Empregados.FirstOrDefault(y => Relogio.MesmoNumero(y.Pis, x.Pis) || Relogio.MesmoNumero(y.Cpf, x.Cpf));
        }

        /// <summary>Grava a lista de empregados pendente (inclusão ou alteração), cada um com um registro tipo 5.</summary>
        public void IncludeEmployeesList(bool checkCredential, bool checkFingerPrint)
        {
            EstadoRelogio e = Estado();
            foreach (Empregado x in incluir)
            {
                Empregado emp = Achar(e, x);
                if (emp != null) e.Empregados.Remove(emp);
                x.VerificarBiometria = checkFingerPrint;
                e.Empregados.Add(x);
                e.Registrar(5, x.Pis, x.Cpf, emp == null ? "I" : "A");
            }
            incluir.Clear();
        }

        public void IncludeEmployeesList(bool checkCredential, bool checkFingerPrint, string operatorCpf)
        {
            Responsavel(operatorCpf);
            IncludeEmployeesList(checkCredential, checkFingerPrint);
        }

        /// <summary>Grava as credenciais pendentes; um número já usado passa ao novo dono.</summary>
        public void IncludeCredentialList(bool replace)
        {
            EstadoRelogio e = Estado();
            foreach (Credencial c in credenciais)
            {
                e.Credenciais.RemoveAll(x => x.Numero == c.Numero);
                e.Credenciais.Add(c);
            }
            credenciais.Clear();
        }

        public void IncludeCredentialList(bool replace, string operatorCpf)
        {
            Responsavel(operatorCpf);
            IncludeCredentialList(replace);
        }

        /// <summary>Exclui os empregados pendentes, com suas credenciais e digitais.</summary>
        public void ExcludeEmployeesList()
        {
            EstadoRelogio e = Estado();
            foreach (Empregado x in excluir)
            {
                Empregado emp = Achar(e, x);
                if (emp == null) continue;
                e.Empregados.Remove(emp);
                e.Credenciais.RemoveAll(c => Relogio.MesmoNumero(c.Pis, emp.Pis) || Relogio.MesmoNumero(c.Cpf, emp.Cpf));
                e.Digitais.RemoveAll(d => Relogio.MesmoNumero(d.Pis, emp.Pis));
                e.Registrar(5, emp.Pis, emp.Cpf, "E");
            }
            excluir.Clear();
        }

        T[] Pagina_<T>(IEnumerable<T> itens, bool primeira)
        {
            if (primeira) cursor = 0;
            T[] p = itens.Skip(cursor).Take(Pagina).ToArray();
            cursor += p.Length;
            return p.Length == 0 ? null : p;
        }

        IEnumerable<PrintPointEmployee> Empregados()
        {
            return Estado().Empregados.Select(x => new PrintPointEmployee { Pis = x.Pis, Cpf = x.Cpf, Name = (x.Nome ?? "").PadRight(52), Password = x.Senha });
        }

        public PrintPointEmployee[] InquiryEmployeeList() { return Pagina_(Empregados(), true); }
        public PrintPointEmployee[] ConfirmationReceiptEmployeeList() { return Pagina_(Empregados(), false); }

        IEnumerable<PrintPointCredential> Credenciais()
        {
            return Estado().Credenciais.Select(c => new PrintPointCredential { Pis = c.Pis ?? c.Cpf, Credential = c.Numero });
        }

        public List<PrintPointCredential> InquiryCredentialsList(InquiryCredentialListSearchType type)
        {
            PrintPointCredential[] p = Pagina_(Credenciais(), true);
            return p == null ? null : p.ToList();
        }

        public List<PrintPointCredential> ConfirmationReceiptCredentialsList()
        {
            PrintPointCredential[] p = Pagina_(Credenciais(), false);
            return p == null ? null : p.ToList();
        }

        /// <summary>Grava a digital (dedos f1/f2) do PIS; a do mesmo dedo é substituída.</summary>
        public void IncludeFingerPrint(string pis, string template, EFingerPrintType f1, EFingerPrintType f2, EfingerPrintSensor sensor)
        {
            EstadoRelogio e = Estado();
            if (string.IsNullOrEmpty(pis) || string.IsNullOrEmpty(template))
                throw new ArgumentException("Digital sem PIS ou sem template");
            e.Digitais.RemoveAll(d => Relogio.MesmoNumero(d.Pis, pis) && d.Dedo1 == (short)f1);
            e.Digitais.Add(new Digital { Pis = pis, Template = template, Dedo1 = (short)f1, Dedo2 = (short)f2, Sensor = (int)sensor });
        }

        public void IncludeFingerPrint(string pis, string template, EFingerPrintType f1, EFingerPrintType f2, EfingerPrintSensor sensor, string operatorCpf)
        {
            Responsavel(operatorCpf);
            IncludeFingerPrint(pis, template, f1, f2, sensor);
        }

        PrintPointFingerPrintMessage Digital(int i)
        {
            EstadoRelogio e = Estado();
            if (i >= e.Digitais.Count) return null;
            Digital d = e.Digitais[i];
            return new PrintPointFingerPrintMessage
            {
                FingerPrint = d.Template, PIS = d.Pis, FingerprintTypeOne = (EFingerPrintType)d.Dedo1, FingerprintTypeTwo = (EFingerPrintType)d.Dedo2,
                FingerPrintSensor = (EfingerPrintSensor)d.Sensor, IsValid = !string.IsNullOrEmpty(d.Template)
            };
        }

        public PrintPointFingerPrintMessage InquiryFingerPrint(InquiryFingerPrintType type) { cursor = 0; return Digital(cursor); }
        public PrintPointFingerPrintMessage ConfirmationReceiptFingerPrint() { return Digital(++cursor); }

        IEnumerable<PrintPointMRPRecord> Registros(int nsr)
        {
            return Estado().Registros.Where(r => r.NSR >= nsr).Select(r => new PrintPointMRPRecord { NSR = r.NSR, Type = r.Tipo, DateTime = r.DataHora, Pis = r.Pis, Cpf = r.Cpf });
        }

        int nsrInicial;

        /// <summary>Registros da MRP a partir do NSR dado, uma página por vez.</summary>
        public PrintPointMRPRecord[] InquiryMRPRecords(int nsr) { nsrInicial = nsr; return Pagina_(Registros(nsr), true); }
        public PrintPointMRPRecord[] ConfirmationReceiptMRPRecords() { return Pagina_(Registros(nsrInicial), false); }
    }
}
