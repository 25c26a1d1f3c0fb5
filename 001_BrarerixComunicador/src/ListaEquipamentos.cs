/*
 * Keeps the COM-visible list of Equipamento objects, adds and removes items, and routes incoming
 * access-request and access-status packets to the equipment at a given index. Adding is refused
 * until Inicializado is set, and it rejects invalid or duplicate numbers and invalid IPs. With
 * debug on, adding also attaches a packet monitor that logs to a file per equipment. One Mutex is
 * held around list changes and for the whole handling of each packet, so the list cannot change
 * while a handler runs. Failures are logged and returned as ResultadoOperacao codes rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarerix.Util;
using Brarerix.LogEventos;
using System.Threading;
using System.Net;

namespace Brarerix.Comunicador
{
    /// <summary>
    /// Coleção de equipamentos.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ListaEquipamentos : ActiveX.IListaEquipamento
    {
        /// <summary>
        /// The indexer and RemoverEquipamento work by list position, while IndiceEquipamento
        /// returns each item's own Indice.
        /// </summary>
        List<Equipamento> equipamentos;
        private bool inicializado;
        /// <summary>
        /// Taken by AdicionarEquipamento and RemoverEquipamento only around Add and RemoveAt, and
        /// by both packet handlers for their whole run.
        /// </summary>
        Mutex mtx = new Mutex();

        /// <summary>
        /// Both delegates are bound to this object's own handlers in the constructor; invoking them
        /// runs the handler with the packet data, its status and the equipment index.
        /// </summary>
        internal TratarPacoteDelegate OnTratarSolicitacaoAcesso;
        internal TratarPacoteDelegate OnStatusAcesso;
        private ComunicadorObjetos comunicadorObjetos;
        internal bool Inicializado
        {
            get { return inicializado; }
            set { inicializado = value; }
        }



        /// <summary>
        /// Cria uma coleção vazia.
        /// </summary>
        public ListaEquipamentos(Object comunicadorObjetos)
        {
            // The argument must be a ComunicadorObjetos; any other type makes the cast throw
            // InvalidCastException.
            this.comunicadorObjetos = (ComunicadorObjetos)comunicadorObjetos;
            equipamentos = new List<Equipamento>();
            Inicializado = false;

            this.OnTratarSolicitacaoAcesso += new TratarPacoteDelegate(this.TratarSolicitarAcessoItem);
            this.OnStatusAcesso += new TratarPacoteDelegate(this.TratarStatusAcessoItem);
        }

        /// <summary>
        /// Does nothing unless debug is on. Otherwise the log file is the configured monitor
        /// folder, or the running assembly's folder when none is set, followed by the equipment
        /// number and .txt, and the monitor's exceptions go to DispararExcecao.
        /// </summary>
        private void CriarMonitorPacotesArquivo(int idxEquipamento)
        {
            //Ativa o monitor dos pacotes no arquivo
            if (ComunicadorDefs.Config.DebugAtivo)
            {
                string dir = ComunicadorDefs.Config.PastaLogMonitor;

                Brarerix.Net.Monitor mon = new Brarerix.Net.Monitor();
                mon.OnExcecao += new ExcecaoDelegate(comunicadorObjetos.Comumicador.DispararExcecao);

                if (!String.IsNullOrEmpty(dir))
                {
                    mon.CaminhoNomeLog = Util.PutSlash(dir) + this[idxEquipamento].NumeroEquipamento + ".txt";
                }
                else
                {
                    mon.CaminhoNomeLog = Util.PutSlash(System.IO.Path.GetDirectoryName(
                            System.Reflection.Assembly.GetExecutingAssembly().Location)) +
                            this[idxEquipamento].NumeroEquipamento + ".txt";
                }

                this[idxEquipamento].Protocolo.Monitor = mon;
            }
        }

        /// <summary>
        /// Obtém o equipamento de acordo com o índice informado.
        /// </summary>
        /// <param name="indice">O índice do equipamento dentro da lista.</param>
        /// <returns>O objeto do tipo Equipamento com base no índice seja informado</returns>
        public Equipamento this[int indice]
        {
            get
            {
                return equipamentos[indice];
            }
        }

        /// <summary>
        /// Adiciona um equipamento à lista sem informar IP ou Porta.
        /// </summary>
        /// <param name="numeroEquipamento">O número do equipamento.</param>
        /// <param name="indice">Contém o índice do equipamento criado.</param>
        /// <returns>Constante com o resultado da operação</returns>
        public int AdicionarEquipamento(string numeroEquipamento, out int indice)
        {
            // Equipment added without network details gets an empty IP and port 5151.
            return AdicionarEquipamento(numeroEquipamento, "",5151,out indice);
        }

        /// <summary>
        /// Adiciona um equipamento à lista informando IP e Porta para efetuar conexão na rede.
        /// </summary>
        /// <param name="numeroEquipamento">O número do equipamento.</param>
        /// <param name="ip">Endereço IP do equipamento</param>
        /// <param name="porta">Porta TCP</param>
        /// <param name="indice">Contém o índice do equipamento criado.</param>
        /// <returns>Constante com o resultado da operação</returns>
        public int AdicionarEquipamento(string numeroEquipamento, string ip, short porta, out int indice)
        {
            Equipamento item;
            indice = -1;

            // Until Inicializado is set, every addition returns Nao_Permitido with indice left at
            // -1.
            if (!Inicializado)
                return (int)ResultadoOperacao.Nao_Permitido;

            if (!Util.ValidarNumeroEquipamento(numeroEquipamento))
            {
                comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O número do equipamento {0} é inválido.", numeroEquipamento));
                return (int)ResultadoOperacao.Nr_Equipamento_Invalido;
            }

            // Numbers are compared as integers, so "007" and "7" count as the same equipment.
            if (IndiceEquipamento(numeroEquipamento) != -1)
            {
                return (int)ResultadoOperacao.Equipamento_Ja_Existe;
            }

            // A null IP is treated as empty and an empty IP skips parsing; any other string must
            // parse as an IP address.
            if (ip == null)
                ip = "";
            else if (ip != "")
            {
                try
                {
                    IPAddress.Parse(ip);
                }
                catch (Exception ex)
                {
                    comunicadorObjetos.LogEventos.AdicionarExcecao(String.Format("O IP informado {0} é inválido.", ip), ex);
                    return (int)ResultadoOperacao.IP_Invalido;
                }
            }

            try
            {
                // The equipment receives the shared list itself, and its Indice is what the caller
                // gets back in indice.
                item = new Equipamento(numeroEquipamento, comunicadorObjetos, equipamentos);
                item.ConfigurarIPPortaEquipamento(ip, porta);
                mtx.WaitOne();
                try
                {
                    equipamentos.Add(item);
                }
                finally
                {
                    mtx.ReleaseMutex();
                }
                indice = equipamentos.LastIndexOf(item);
                // CriarMonitorPacotesArquivo passes this value to the positional indexer, so it
                // relies on Indice matching the item's place in the list.
                indice = item.Indice;

                comunicadorObjetos.LogEventos.AdicionarInformacao(String.Format(
                    "o Equipamento {0}, IP {1}, porta {2} e indice {3}, foi adicionado com sucesso", numeroEquipamento, ip, porta, indice));
                
                CriarMonitorPacotesArquivo(indice);

                return (int)ResultadoOperacao.Sucesso;
            }
            catch (Exception ex)
            {
                comunicadorObjetos.LogEventos.AdicionarExcecao("Erro ao adicionar equipamento.", ex);
                return (int)ResultadoOperacao.Erro_Inesperado;
            }
            
        }

        /// <summary>
        /// Remove um equipamento do índice informado.
        /// </summary>
        /// <param name="indice">Índice do equipamento a ser removido.</param>
        /// <returns>Constante com o resultado da operação</returns>
        public int RemoverEquipamento(int indice)
        {
            // A connected equipment whose Desconectar does not succeed has its status forced to
            // Desconectado before removal. An out-of-range index throws in the indexer and is
            // reported as Equipamento_Nao_Existe.
            try
            {
                if ((this[indice].Status != StatusEquipamento.Desconectado) && (this[indice].Desconectar() != (int)ResultadoOperacao.Sucesso))
                {
                    this[indice].AlterarStatusEquipamento(StatusEquipamento.Desconectado);
                }
                if (ComunicadorDefs.Config.DebugAtivo)
                {
                    comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("RemoverEquipamento - Indice {0} .", indice));
                }

                // Detaches the packet monitor before the item leaves the list.
                this[indice].Protocolo.Monitor = null;

                mtx.WaitOne();
                try
                {
                    // RemoveAt shifts every later item down one place, so positions obtained
                    // earlier for those items no longer match.
                    equipamentos.RemoveAt(indice);
                }
                finally
                {
                    mtx.ReleaseMutex();
                }
                return (int)ResultadoOperacao.Sucesso;
            }
            catch (Exception ex)
            {
                comunicadorObjetos.LogEventos.AdicionarExcecao("Ocorreu um erro ao remover um equipamento do lista.", ex);
                return (int)ResultadoOperacao.Equipamento_Nao_Existe;
            }

        }

        /// <summary>
        /// Pesquisa o índice do equipamento com base no número do equipamento.
        /// </summary>
        /// <param name="numeroEquipamento">O número do equipamento a ser pesquisado</param>
        /// <returns>Caso o equipamento seja encontrado o seu índice é retornado, caso contrário, -1 é retornado</returns>
        public int IndiceEquipamento(string numeroEquipamento)
        {
            // Returns the matching item's Indice, not its list position, or -1 when nothing
            // matches. int.Parse throws if the searched number or any stored number is not
            // numeric.
            int indice = -1;
            int indiceEncontrado;
            int equipamentoSolicitadoInt = int.Parse(numeroEquipamento);

            foreach (Equipamento eqp in equipamentos)
            {
                indiceEncontrado = int.Parse(eqp.NumeroEquipamento);

                if (indiceEncontrado.Equals(equipamentoSolicitadoInt))
                {
                    indice = eqp.Indice;
                    break;
                }
            }

            return indice;
        }

        public int QuantidadeEquipamentos
        {
            get { return equipamentos.Count; }
        }

        /// <summary>
        /// Runs the equipment's access-request handling while holding the mutex. An out-of-range
        /// index is logged and ignored, and any exception is raised through DispararExcecao and
        /// logged but never passed back to the caller.
        /// </summary>
        internal void TratarSolicitarAcessoItem(byte[] dados, StatusPacote status, int indiceEquipamento)
        {
            string numeroEquip = "";
            
            mtx.WaitOne();
            try
            {
                if (indiceEquipamento < 0 || equipamentos.Count <= indiceEquipamento)
                {
                    comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O indice {0} do equipamento informado não foi encontrado na lista de equipamentos", indiceEquipamento));                  
                    return;
                }

                // In debug mode, logs the index, the equipment number and the packet bytes in hex
                // before handling.
                if (ComunicadorDefs.Config.DebugAtivo)
                {
                    comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("TratarSolicitarAcessoItem - Indice\\Equipamento {0} dados {1}.", indiceEquipamento + ": " + this.equipamentos[indiceEquipamento].NumeroEquipamento, Conversor.ByteArrayToHexStr(dados)));
                }

                // numeroEquip is captured first so the error message can name the equipment even
                // when the handling throws.
                numeroEquip = this.equipamentos[indiceEquipamento].NumeroEquipamento;
                this.equipamentos[indiceEquipamento].TratarSolicitacaoAcesso(dados, status);
            }
            catch (Exception ex)
            {
                comunicadorObjetos.Comumicador.DispararExcecao(ex.GetType().FullName, ex.Message);
                comunicadorObjetos.LogEventos.AdicionarExcecao(String.Format("Erro ao tratar a solicitação do acesso do equipamento {0}", numeroEquip), ex);
            }
            finally
            {
                mtx.ReleaseMutex();
            }
        }

        /// <summary>
        /// Same locking and error handling for access-status packets, but only the data reaches the
        /// equipment; the status argument is not forwarded and nothing is logged in debug mode.
        /// </summary>
        internal void TratarStatusAcessoItem(byte[] dados, StatusPacote status, int indiceEquipamento)
        {
            string numeroEquip = "";

            mtx.WaitOne();

            try
            {
                if (indiceEquipamento < 0 || this.equipamentos.Count <= indiceEquipamento)
                {
                    comunicadorObjetos.LogEventos.AdicionarErro(String.Format("O indice {0} do equipamento informado não foi encontrado na lista de equipamentos", indiceEquipamento));
                    return;
                }
                numeroEquip = this.equipamentos[indiceEquipamento].NumeroEquipamento;
                this.equipamentos[indiceEquipamento].TratarStatusAcesso(dados);
            }
            catch (Exception ex)
            {
                comunicadorObjetos.Comumicador.DispararExcecao(ex.GetType().FullName, ex.Message);
                comunicadorObjetos.LogEventos.AdicionarExcecao(String.Format("Erro ao tratar a resposta do status do acesso do equipamento {0}", numeroEquip), ex);
            }
            finally
            {
                mtx.ReleaseMutex();
            }
        }
    }
}
