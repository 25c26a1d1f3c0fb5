// STAND-IN: não é o SDK do fabricante. Só os membros que Topdata1510.cs (InnerRepPlusSDK, por PIS) e
// Topdata671.cs (InnerRepPlus_V5, por CPF) chamam, escritos a partir dessas chamadas, sobre o relógio simulado
// de Relogio.cs. Cada chamada "Enviar"/"Solicitar" lê o relógio do arquivo, confere a chave de comunicação e
// grava o que mudou; as listas montadas antes do envio ficam na instância.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;

namespace Sdk_Inner_Rep
{
    /// <summary>Situação de cada entrada de uma lista de empregados enviada; cada geração a informa com seu código.</summary>
    public enum Situacao { Ok, Alterado, SemAlteracao, BaseCheia, CpfInvalido, NaoRealizada }

    /// <summary>A parte comum às duas gerações do SDK.</summary>
    public abstract class InnerRepBase
    {
        protected string ip = "", cpf = "", chave = "";
        protected int porta = 3000;
        protected EstadoRelogio estado;
        protected List<Empregado> listaEmpregados = new List<Empregado>(), listaExclusao = new List<Empregado>(),
                                  listaBio = new List<Empregado>(), resultados = new List<Empregado>(), leitura = new List<Empregado>();
        protected Empregado atual = new Empregado();
        int statusColeta, resultadoColeta;
        string linha, relogio = "";

        /// <summary>Código que esta geração dá a uma situação da lista de empregados.</summary>
        protected abstract int Codigo(Situacao s);

        /// <summary>O empregado do relógio a que a entrada se refere (por PIS ou por CPF), ou null.</summary>
        protected abstract Empregado Achar(EstadoRelogio e, Empregado entrada);

        /// <summary>Só a rede TCP/IP (modelo 0) é simulada.</summary>
        public void DefinirModeloRede(int modelo) { }

        /// <summary>0 ok, 1 IP inválido, 2 chave vazia, 6 CPF do responsável inválido.</summary>
        public int DefinirParametrosComunicacao(string cpf, string ip, string chave, int opcao)
        {
            IPAddress end;
            if (!IPAddress.TryParse(ip ?? "", out end)) return 1;
            if (string.IsNullOrEmpty(chave)) return 2;
            if (!Relogio.CpfValido(cpf)) return 6;
            this.cpf = cpf; this.ip = ip; this.chave = chave;
            return 0;
        }

        public void DefinirPortaComunicacao(int porta) { this.porta = porta; }

        /// <summary>Conecta ao relógio: null se não há relógio em ip:porta ou se ele recusa a chave.</summary>
        protected EstadoRelogio Conectar()
        {
            EstadoRelogio e = Relogio.Carregar(ip, porta);
            estado = (e != null && e.Chave == chave) ? e : null;
            return estado;
        }

        protected void Gravar() { Relogio.Gravar(ip, porta, estado); }

        // Resultado dos envios de listas de empregados.
        public int LerQuantidade() { return resultados.Count(r => r.Status == Codigo(Situacao.Ok) || r.Status == Codigo(Situacao.Alterado) || r.Status == Codigo(Situacao.SemAlteracao)); }
        public void LerResultado(int i) { atual = i >= 0 && i < resultados.Count ? resultados[i] : new Empregado { Status = Codigo(Situacao.NaoRealizada) }; }
        public int LerStatus() { return atual.Status; }

        /// <summary>A lista enviada passa a ser a dos resultados; sem conexão, todas as entradas ficam não realizadas.</summary>
        bool Receber(List<Empregado> lista)
        {
            resultados = new List<Empregado>(lista);
            if (Conectar() != null) return true;
            foreach (Empregado r in resultados) r.Status = Codigo(Situacao.NaoRealizada);
            return false;
        }

        /// <summary>Envia a lista de inclusão/alteração: 0 se o relógio a recebeu, 1 se não há conexão.</summary>
        protected int EnviarEmpregados(bool validarCpf)
        {
            if (!Receber(listaEmpregados)) return 1;
            foreach (Empregado r in resultados)
            {
                Empregado emp = Achar(estado, r);
                if (validarCpf && !Relogio.CpfValido(r.Cpf)) r.Status = Codigo(Situacao.CpfInvalido);
                else if (emp == null && estado.Empregados.Count >= estado.Capacidade) r.Status = Codigo(Situacao.BaseCheia);
                else if (emp == null)
                {
                    emp = new Empregado();
                    Copiar(r, emp);
                    estado.Empregados.Add(emp);
                    Relogio.RegistrarEmpregado(estado, 'I', emp, cpf);
                    r.Status = Codigo(Situacao.Ok);
                }
                else if (Igual(r, emp)) r.Status = Codigo(Situacao.SemAlteracao);
                else
                {
                    Copiar(r, emp);
                    Relogio.RegistrarEmpregado(estado, 'A', emp, cpf);
                    r.Status = Codigo(Situacao.Alterado);
                }
            }
            Gravar();
            return 0;
        }

        /// <summary>Envia a lista de exclusão: 0 se o relógio a recebeu, 1 se não há conexão.</summary>
        protected int EnviarExclusao()
        {
            if (!Receber(listaExclusao)) return 1;
            foreach (Empregado r in resultados)
            {
                Empregado emp = Achar(estado, r);
                if (emp == null) { r.Status = Codigo(Situacao.NaoRealizada); continue; }
                estado.Empregados.Remove(emp);
                Relogio.RegistrarEmpregado(estado, 'E', emp, cpf);
                r.Status = Codigo(Situacao.Ok);
            }
            Gravar();
            return 0;
        }

        /// <summary>Copia para a leitura os empregados do relógio (vazia se não há conexão).</summary>
        protected void SolicitarLista()
        {
            leitura = Conectar() == null ? new List<Empregado>() : estado.Empregados;
        }

        static void Copiar(Empregado de, Empregado para)
        {
            para.Nome = de.Nome; para.NomeExibicao = de.NomeExibicao; para.Pis = de.Pis; para.Cpf = de.Cpf; para.Senha = de.Senha;
            para.CartaoBarras = de.CartaoBarras; para.Teclado = de.Teclado; para.CartaoProx = de.CartaoProx; para.Biometria = de.Biometria;
        }

        static bool Igual(Empregado a, Empregado b)
        {
            return a.Nome == b.Nome && a.NomeExibicao == b.NomeExibicao && a.Senha == b.Senha && a.CartaoBarras == b.CartaoBarras
                && a.Teclado == b.Teclado && a.CartaoProx == b.CartaoProx && a.Biometria == b.Biometria;
        }

        /// <summary>Campos de uma inclusão: 0 se válidos; 1 nome, 9 cartão, 15 nome de exibição ou senha inválidos.</summary>
        protected static int Validar(string nome, string cartaoBarras, string teclado, string cartaoProx, string nomeExibicao, string senha)
        {
            if (string.IsNullOrEmpty(nome) || nome.Length > 52) return 1;
            if (new[] { cartaoBarras, teclado, cartaoProx }.Any(c => c == null || c.Length > 20 || !c.All(char.IsDigit))) return 9;
            if (nomeExibicao == null || nomeExibicao.Length > 15) return 15;
            if (senha == null || senha.Length > 8 || !senha.All(char.IsDigit)) return 15;
            return 0;
        }

        // Coleta do AFD, um registro por vez.
        public int SolicitarRegistroNsr(int nsr)
        {
            linha = null;
            if (Conectar() == null) { statusColeta = 5; return 0; }
            if (nsr < 1 || nsr > estado.Registros.Count) { statusColeta = 4; resultadoColeta = 3; return 0; }
            linha = estado.Registros[nsr - 1];
            statusColeta = nsr < estado.Registros.Count ? 2 : 3;
            return 0;
        }
        public int LerStatusColeta() { return statusColeta; }
        public int LerResultadoColeta() { return resultadoColeta; }
        public string LerRegistroLinha() { return linha; }
        public void FinalizarLeitura() { statusColeta = 0; linha = null; }

        // Papel e informações: 1 (erro) sem conexão, 0 quando o relógio respondeu.
        public int SolicitarStatusPapel() { return Conectar() == null ? 1 : 0; }
        public int LerStatusPapel() { return estado.Papel; }
        public int SolicitarInformacoesRep() { return Conectar() == null ? 1 : 0; }
        public string LerVersaoFirmware() { return estado.Firmware; }
        public string LerModeloBiometrico() { return estado.ModeloBiometrico; }
        public string LerStatusRep() { return estado.StatusRep; }
        public string LerNumSerieRep() { return estado == null ? "" : estado.Serial; }

        // Relógio: hora do equipamento = hora do computador + deslocamento.
        public int SolicitarRelogio()
        {
            if (Conectar() == null) return 1;
            relogio = Relogio.Agora(estado).ToString("dd/MM/yy HH:mm:ss", CultureInfo.InvariantCulture);
            return 0;
        }
        public string LerRelogio() { return relogio; }

        /// <summary>Acerta o relógio do equipamento com a hora do computador mais <paramref name="horas"/> horas (registro tipo 4).</summary>
        public int EnviarRelogioComIncremento(int horas)
        {
            if (Conectar() == null) return 1;
            DateTime antes = Relogio.Agora(estado);
            estado.DeslocamentoSegundos = horas * 3600;
            Relogio.RegistrarAjuste(estado, antes, Relogio.Agora(estado), cpf);
            Gravar();
            return 0;
        }

        // Dados da posição lida (lista de empregados, resultado ou lista de biometria).
        public string LerNome() { return atual.Nome; }
        public string LerNomeExibicao() { return atual.NomeExibicao; }
        public string LerSenha() { return atual.Senha; }
        public string LerCartaoBarras() { return atual.CartaoBarras; }

        // Lista de biometria: exclusão, envio e leitura de templates.
        public void InicializarListaBio() { listaBio = new List<Empregado>(); }

        public void EnviarListaBioExclusao()
        {
            if (Conectar() == null) return;
            foreach (Empregado r in listaBio)
            {
                Empregado emp = Achar(estado, r);
                if (emp != null) emp.Templates.Clear();
            }
            Gravar();
        }
    }

    /// <summary>SDK dos relógios da Portaria 1510: empregados pelo PIS.</summary>
    public class InnerRepPlusSDK : InnerRepBase
    {
        protected override int Codigo(Situacao s)
        {
            switch (s)
            {
                case Situacao.Ok: return 0;
                case Situacao.Alterado: return 1;
                case Situacao.BaseCheia: return 2;
                case Situacao.SemAlteracao: return 3;
                case Situacao.NaoRealizada: return 4;
            }
            return 6;
        }

        protected override Empregado Achar(EstadoRelogio e, Empregado entrada)
        {
            string pis = Relogio.Digitos(entrada.Pis).TrimStart('0');
            return e.Empregados.FirstOrDefault(x => Relogio.Digitos(x.Pis).TrimStart('0') == pis);
        }

        public void InicializarListaEmpregados() { listaEmpregados = new List<Empregado>(); }

        /// <summary>0 se a entrada entrou na lista; 3 PIS inválido; os demais códigos em Validar.</summary>
        public int IncluirEmpregadosLista(string nome, string pis, string cartaoBarras, string teclado, string cartaoProx, string nomeExibicao, string senha, bool atualizarBio)
        {
            if (pis == null || pis.Length != 11 || !pis.All(char.IsDigit) || pis.Trim('0') == "") return 3;
            int ret = Validar(nome, cartaoBarras, teclado, cartaoProx, nomeExibicao, senha);
            if (ret != 0) return ret;
            listaEmpregados.Add(new Empregado { Nome = nome, Pis = pis, CartaoBarras = cartaoBarras, Teclado = teclado, CartaoProx = cartaoProx,
                                                NomeExibicao = nomeExibicao, Senha = senha, Biometria = atualizarBio });
            return 0;
        }

        public int EnviarListaIndividualEmpregados() { return EnviarEmpregados(false); }
        public string LerPis() { return atual.Pis; }

        public void InicializarListaPisEmpregadosExclusao() { listaExclusao = new List<Empregado>(); }

        public int IncluirPisEmpregadoListaExclusao(string pis)
        {
            if (Relogio.Digitos(pis) == "" || Relogio.Digitos(pis) != pis) return 2;
            listaExclusao.Add(new Empregado { Pis = pis });
            return 0;
        }

        public int EnviarListaExclusaoEmpregados() { return EnviarExclusao(); }

        public void SolicitarListaEmpregados() { SolicitarLista(); }
        public int LerQtdeEmpregados() { return leitura.Count; }
        public void LerPosicaoEmpregado(int i) { atual = leitura[i]; }
        public string LerCartaoProx() { return atual.CartaoProx; }
        public string LerTeclado() { return atual.Teclado; }

        public void IncluirPisEmpregadoListaBio(string pis) { listaBio.Add(new Empregado { Pis = pis }); }
        public void IncluirEmpregadoListaBio(string pis, string template) { listaBio.Add(new Empregado { Pis = pis, Templates = { template } }); }
        public void IncluirEmpregadoListaBioDuasDigitais(string pis, string template, string template2)
        {
            listaBio.Add(new Empregado { Pis = pis, Templates = { template, template2 } });
        }

        /// <summary>
        /// Grava os templates de cada entrada. Resultado por entrada: 1 ok, 0 sem conexão, 4 empregado não cadastrado,
        /// 2 template que não está em Base64.
        /// </summary>
        public void EnviarListaBioEmpregados()
        {
            bool conectado = Conectar() != null;
            foreach (Empregado r in listaBio)
            {
                Empregado emp = conectado ? Achar(estado, r) : null;
                if (!conectado) r.ResultadoBio = 0;
                else if (emp == null) r.ResultadoBio = 4;
                else if (!r.Templates.All(Base64)) r.ResultadoBio = 2;
                else { emp.Templates = new List<string>(r.Templates); r.ResultadoBio = 1; }
            }
            if (conectado) Gravar();
        }

        static bool Base64(string t)
        {
            try { return t != "" && Convert.FromBase64String(t).Length > 0; }
            catch (FormatException) { return false; }
        }

        public int LerQtdeListaBio() { return listaBio.Count; }
        public void LerPosicaoListaBio(int i) { atual = listaBio[i]; }
        public int LerResultadoBiometria() { return atual.ResultadoBio; }

        /// <summary>Troca cada entrada da lista pelos templates que o relógio tem do empregado; ficam só as que têm.</summary>
        public void SolicitarTemplatesListaBio()
        {
            if (Conectar() == null) { listaBio.Clear(); return; }
            foreach (Empregado r in listaBio)
            {
                Empregado emp = Achar(estado, r);
                r.Templates = emp == null ? new List<string>() : new List<string>(emp.Templates);
            }
            listaBio.RemoveAll(r => r.Templates.Count == 0);
        }

        public string LerTemplate() { return atual.Templates.Count > 0 ? atual.Templates[0] : ""; }
        public string LerTemplate2() { return atual.Templates.Count > 1 ? atual.Templates[1] : ""; }
    }

    /// <summary>SDK dos relógios da Portaria 671: empregados pelo CPF.</summary>
    public class InnerRepPlus_V5 : InnerRepBase
    {
        protected override int Codigo(Situacao s)
        {
            switch (s)
            {
                case Situacao.Ok: case Situacao.Alterado: case Situacao.SemAlteracao: return 0;
                case Situacao.CpfInvalido: return 2;
                case Situacao.BaseCheia: return 3;
            }
            return 4;
        }

        protected override Empregado Achar(EstadoRelogio e, Empregado entrada)
        {
            string cpf = Relogio.Digitos(entrada.Cpf);
            return e.Empregados.FirstOrDefault(x => Relogio.Digitos(x.Cpf) == cpf);
        }

        public void InicializarListaFuncionarios() { listaEmpregados = new List<Empregado>(); }

        /// <summary>0 se a entrada entrou na lista; 2 CPF sem 11 dígitos; os demais códigos em Validar.</summary>
        public int IncluirFuncionariosLista(string nome, string cpf, string cartaoBarras, string teclado, string cartaoProx, string nomeExibicao, string senha, bool atualizarBio)
        {
            if (cpf == null || cpf.Length != 11 || !cpf.All(char.IsDigit)) return 2;
            int ret = Validar(nome, cartaoBarras, teclado, cartaoProx, nomeExibicao, senha);
            if (ret != 0) return ret;
            listaEmpregados.Add(new Empregado { Nome = nome, Cpf = cpf, CartaoBarras = cartaoBarras, Teclado = teclado, CartaoProx = cartaoProx,
                                                NomeExibicao = nomeExibicao, Senha = senha, Biometria = atualizarBio });
            return 0;
        }

        /// <summary>Envia a lista; o relógio confere os dígitos verificadores de cada CPF (situação 2).</summary>
        public int EnviarListaIndividualFuncionarios() { return EnviarEmpregados(true); }

        public void InicializarListaCpfFuncionariosExclusao() { listaExclusao = new List<Empregado>(); }

        public int IncluirCpfFuncionarioListaExclusao(string cpf)
        {
            if (cpf == null || cpf.Length != 11 || !cpf.All(char.IsDigit)) return 2;
            listaExclusao.Add(new Empregado { Cpf = cpf });
            return 0;
        }

        public int EnviarListaExclusaoFuncionarios() { return EnviarExclusao(); }
        public string LerCPF() { return atual.Cpf; }

        public void SolicitarListaFuncionarios() { SolicitarLista(); }
        public int LerQtdeFuncionarios() { return leitura.Count; }
        public void LerPosicaoFuncionario(int i) { atual = leitura[i]; }

        public void IncluirCpfFuncionarioListaBio(string cpf) { listaBio.Add(new Empregado { Cpf = cpf }); }
    }
}
