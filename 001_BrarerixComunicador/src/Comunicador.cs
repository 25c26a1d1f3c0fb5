/*
 * Exposes a COM-visible entry point that raises four events to client code and prepares the
 * communication layer. A client must call Inicializar first. Inicializar configures the log,
 * routes log exceptions to OnExcecao through DispararExcecao, registers the protocol command table
 * and marks the equipment list as initialized. LocalizarEquipamentos refuses to run until then.
 * The internal Disparar methods all take the same mutex, mtx, before reading an event, so raising
 * events is serialized. OnDesconecta, OnSolicitarAcesso and OnStatusAcesso subscribers are started
 * one by one through BeginInvoke and not awaited, while OnExcecao handlers run synchronously on
 * the calling thread.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Brarerix.Comunicador.ActiveX;

namespace Brarerix.Comunicador
{
    /// <summary>
    /// Classe para comunicação com os leitores de cartões.
    /// Permite localizar e estabelecer comunicação com os leitores utilizando diversos tipos de periféricos.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IComunicadorEvents))]
    public class Comunicador : ActiveX.IComunicador
    {
        /// <summary>
        /// Set only after a fully successful Inicializar; it makes a second Inicializar return 4
        /// and makes LocalizarEquipamentos return 1 while it is still false.
        /// </summary>
        private bool inicializado = false;
        private ListaEquipamentos listaEquipamentos;
        /// <summary>
        /// Holds the shared log and command list; it is handed to the equipment list and to each
        /// equipment search, and it is built with a reference back to this instance.
        /// </summary>
        private ComunicadorObjetos comunicadorObjetos;


        public event DesconectaDelegate OnDesconecta;

        internal void DispararOnDesconecta(string numeroEquipamento, int indiceEquipamento)
        {
            // The calling thread owns the mutex until the finally releases it, so concurrent
            // raisers of any of the four events wait for each other; a thread that already owns it
            // can enter again.
            mtx.WaitOne();
            try
            {
                if (OnDesconecta != null)
                {
                    // Each subscriber is started separately through BeginInvoke, so the caller
                    // returns without waiting for any handler to finish.
                    foreach (DesconectaDelegate evento in OnDesconecta.GetInvocationList())
                        evento.BeginInvoke(numeroEquipamento, indiceEquipamento, null, null);
                }
            }
            finally
            {
                mtx.ReleaseMutex();
            }

        }

        public event ExcecaoDelegate OnExcecao;

        internal void DispararExcecao(string classeExcecao, string msgExcecao)
        {
            mtx.WaitOne();
            try
            {

                if (OnExcecao != null)
                {
                    // Unlike the other raisers, handlers run synchronously while the mutex is
                    // held, so the caller waits until every OnExcecao handler returns.
                    OnExcecao(classeExcecao, msgExcecao);
                }
            }
            finally
            {
                mtx.ReleaseMutex();
            }
        }

        public event SolicitarAcessoDelegate OnSolicitarAcesso;

        /// <summary>
        /// Returns true when at least one subscriber exists and the request was dispatched to all
        /// of them, and false when nobody is subscribed.
        /// </summary>
        internal bool DispararSolicitarAcesso(string numeroEquipamento, int indiceEquipamento, string numeroCracha, int periferico, int operacao, string dataHora, string crachaMestre, byte[] template)
        {
            mtx.WaitOne();
            try
            {
                if (OnSolicitarAcesso != null)
                {
                    // The debug entry is written only when debug mode is on and a subscriber
                    // exists; index and number are joined as "index: number", so index 3 and
                    // equipment "0042" give "3: 0042".
                    if (ComunicadorDefs.Config.DebugAtivo)
                    {
                        comunicadorObjetos.LogEventos.AdicionarInformacao(
                            string.Format("Solicitação de acesso. Indice\\Equipamento: {0} , Número do crachá: {1}, DataHora: {2} .", indiceEquipamento + ": " + numeroEquipamento, numeroCracha, dataHora));
                    }

                    foreach (SolicitarAcessoDelegate evento in OnSolicitarAcesso.GetInvocationList())
                        evento.BeginInvoke(numeroEquipamento, indiceEquipamento, numeroCracha, periferico, operacao, dataHora, crachaMestre, ref template, null, null);
                    // Returning inside try still runs the finally, so the mutex is released on
                    // both return paths.
                    return true;
                }
            }
            finally
            {
                mtx.ReleaseMutex();
            }

            return false;
        }

        public event StatusAcessoDelegate OnStatusAcesso;

        internal void DispararStatusAcesso(string numeroEquipamento, int indiceEquipamento, int status)
        {
            mtx.WaitOne();
            try
            {
                if (OnStatusAcesso != null)
                {
                    foreach (StatusAcessoDelegate evento in OnStatusAcesso.GetInvocationList())
                        evento.BeginInvoke(numeroEquipamento, indiceEquipamento, status, null, null);
                }
            }
            finally
            {
                mtx.ReleaseMutex();
            }
        }

        /// <summary>
        /// Registers one protocol entry per command code. Only the access request and access status
        /// entries carry a handler, both taken from listaEquipamentos, so the equipment list must
        /// exist before this runs. The last argument is true only for the three CMD_ACESSO entries.
        /// Inicializar calls it after the log is configured.
        /// </summary>
        private void CriarListaComandos()
        {
            comunicadorObjetos.ListaComandos.Adicionar(
                new ComandoProtocolo(
                    ComandosDefs.CMD_DADOS_SAUDACAO,
                    null,
                    true,
                    32,
                    false));

            comunicadorObjetos.ListaComandos.Adicionar(
                new ComandoProtocolo(
                    ComandosDefs.CMD_DADOS_LOGIN,
                    null,
                    true,
                    2,
                    false));

            comunicadorObjetos.ListaComandos.Adicionar(
                new ComandoProtocolo(
                    ComandosDefs.CMD_DADOS_LOGOUT,
                    null,
                    true,
                    1,
                    false));

            comunicadorObjetos.ListaComandos.Adicionar(
                new ComandoProtocolo(
                    ComandosDefs.CMD_DADOS_GRAVABLOCO,
                    null,
                    true,
                    2,
                    false));

            comunicadorObjetos.ListaComandos.Adicionar(
                new ComandoProtocolo(
                    ComandosDefs.CMD_DADOS_LEBLOCO,
                    null,
                    true,
                    266,
                    false));

            comunicadorObjetos.ListaComandos.Adicionar(
                new ComandoProtocolo(
                    ComandosDefs.CMD_DADOS_AJUSTADATA,
                    null,
                    true,
                    2,
                    false));

            comunicadorObjetos.ListaComandos.Adicionar(
                new ComandoProtocolo(
                    ComandosDefs.CMD_DADOS_OBTEMDATA,
                    null,
                    true,
                    7,
                    false));

            comunicadorObjetos.ListaComandos.Adicionar(
                new ComandoProtocolo(
                    ComandosDefs.CMD_DADOS_USUARIOS,
                    null,
                    true,
                    2,
                    false));

            comunicadorObjetos.ListaComandos.Adicionar(
                new ComandoProtocolo(
                    ComandosDefs.CMD_DADOS_CONFIGURACAO,
                    null,
                    true,
                    2,
                    false));

            comunicadorObjetos.ListaComandos.Adicionar(
                new ComandoProtocolo(
                    ComandosDefs.CMD_DADOS_INICIAR_COLETA,
                    null,
                    true,
                    4,
                    false));

            comunicadorObjetos.ListaComandos.Adicionar(
                new ComandoProtocolo(
                    ComandosDefs.CMD_DADOS_LERBLOCO_COLETA,
                    null,
                    true,
                    0,
                    false));

            comunicadorObjetos.ListaComandos.Adicionar(
                new ComandoProtocolo(
                    ComandosDefs.CMD_DADOS_FINALIZAR_COLETA,
                    null,
                    true,
                    2,
                    false));

            comunicadorObjetos.ListaComandos.Adicionar(
                new ComandoProtocolo(
                    ComandosDefs.CMD_DADOS_FORMATAR,
                    null,
                    true,
                    1,
                    false));

            comunicadorObjetos.ListaComandos.Adicionar(
                new ComandoProtocolo(
                    ComandosDefs.CMD_ACESSO_SOLICITACAO,
                    listaEquipamentos.OnTratarSolicitacaoAcesso,
                    true,
                    0,
                    true));

            comunicadorObjetos.ListaComandos.Adicionar(
                new ComandoProtocolo(
                    ComandosDefs.CMD_ACESSO_LIBERACAO,
                    null,
                    true,
                    1,
                    true));

            comunicadorObjetos.ListaComandos.Adicionar(
               new ComandoProtocolo(
                   ComandosDefs.CMD_ACESSO_STATUS,
                   listaEquipamentos.OnStatusAcesso,
                   true,
                   2,
                   true));
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the mutex exists before any event
        /// can be raised.
        /// </summary>
        private Mutex mtx = new Mutex();
        /// <summary>
        /// Construtor da classe. Cria os objetos internos do comunicador e a lista de equipamentos.
        /// </summary>
        public Comunicador()
        {
            // comunicadorObjetos must be built first because the equipment list receives it in its
            // constructor.
            comunicadorObjetos = new ComunicadorObjetos(this);
            listaEquipamentos = new ListaEquipamentos(comunicadorObjetos);
        }

        #region IComunicador Members

        /// <summary>
        /// Retorna a lista dos equipamentos configurados.
        /// </summary>
        public ListaEquipamentos ListaEquipamentos
        {
            get { return listaEquipamentos; }
        }

        /// <summary>
        /// Efetua uma busca na rede pelos equipamentos locais conectados a esta máquina, retornando os dados do equipamento em uma estrutura de string.
        /// </summary>
        /// <param name="listaEquipamentos">String com as informações dos equipamentos, um equipamento por linha.
        /// </param>
        /// <returns>Retorna 0 se conseguir buscar na rede. Retorna diferente de 0 em caso de erro.</returns>
        public int LocalizarEquipamentos(out string listaEquipamentos)
        {
            // The out value is assigned before any early return, so callers get at least an empty
            // string on every path.
            listaEquipamentos = "";

            if (!inicializado)
                return 1;

            try
            {
                BuscaEquipamentos buscaEquipamentos = new BuscaEquipamentos(comunicadorObjetos);
                buscaEquipamentos.ListarEquipamentos(1500);

                for (int i = 0; i < buscaEquipamentos.Count; i++)
                {
                    // Joins entries with CRLF and no trailing separator: three devices A, B and C
                    // give "A\r\nB\r\nC". When nothing is found the string stays empty and the
                    // method still returns 0.
                    listaEquipamentos += ((i == 0) ? "" : "\r\n") + buscaEquipamentos[i];
                }

                return 0;
            }
            catch (Exception e)
            {
                comunicadorObjetos.LogEventos.AdicionarExcecao("Erro ao localizar equipamentos.", e);
                // Failures are logged and reported as code 16; the out string keeps any entries
                // appended before the exception.
                return 16;
            }

        }


        /// <summary>
        /// Inicializa o comunicador. Inicializa o log de mensagens do comunicador e a lista de comandos do protocolo.
        /// </summary>
        /// <param name="caminhoNomeLog">Caminho e nome do arquivo de log a ser inicializado. 
        /// Caso seja uma string vazia, então o nome será ComunicadorDalrorel.log na pasta de log configurada.</param>
        /// <returns>Retorna 0 caso comunicador inicialize com sucesso. 
        /// Retornos diferentes de 0 indicam falha de inicialização. O código da falha pode ser consultado em ComunicadorErros.</returns>
        public int Inicializar(ref string caminhoNomeLog)
        {
            // A call after a successful initialization returns 4 without touching the log or the
            // command list.
            if (inicializado)
                return 4;

            try
            {
                // Removing before adding leaves exactly one DispararExcecao subscription even when
                // Inicializar is called again after a failed attempt.
                comunicadorObjetos.LogEventos.OnExcecao -= new Brarerix.ExcecaoDelegate(DispararExcecao);
                comunicadorObjetos.LogEventos.OnExcecao += new Brarerix.ExcecaoDelegate(DispararExcecao);

                if (string.IsNullOrEmpty(caminhoNomeLog))
                {
                    // Because the parameter is passed by ref, a caller that passed null or empty
                    // receives back the default path built from the configured log folder.
                    caminhoNomeLog = ComunicadorDefs.Config.PastaLog + "ComunicadorDalrorel.log";
                }

                comunicadorObjetos.LogEventos.ConfigurarLog(caminhoNomeLog, ComunicadorDefs.Config.TamMaximoLog, ComunicadorDefs.Config.DebugAtivo);

                comunicadorObjetos.LogEventos.AdicionarInformacao("Comunicador iniciado com sucesso!");

            }
            catch (Exception e)
            {
                // The log may not be usable at this point, so the error goes straight to
                // OnExcecao, outside the mutex, with no log entry, and the result is 18.
                if (OnExcecao != null)
                    OnExcecao(e.GetType().FullName, e.Message);
                return 18;
            }

            try
            {
                // Both flags are set only after the command table is built, so a failure here
                // leaves inicializado false and returns 2, which allows another call.
                CriarListaComandos();
                this.ListaEquipamentos.Inicializado = true;
                inicializado = true;
                return 0;
            }
            catch (Exception e)
            {
                // By now the log is configured, so this error is both raised to subscribers and
                // written to the log.
                if (OnExcecao != null)
                    OnExcecao(e.GetType().FullName, e.Message);

                comunicadorObjetos.LogEventos.AdicionarExcecao("Erro ao inicializar o comunicador.", e);
                return 2;
            }
        }

        #endregion
    }
}
