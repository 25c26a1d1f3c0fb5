/*
 * Adapts the generic Topdata device operations to the InnerRepPlusSDK. Every public override opens
 * a fresh SDK instance through open(), which applies the connection settings held by the base
 * class and returns null when a parameter is rejected. User sync goes through SendUsers, which
 * sorts the list by pis and runs InsertUsers and then DeleteUsers over the same JObjects. Each of
 * those builds an SDK list, stamps an "index" on every queued user, sends the list and lets
 * handleEnviarLista read the per-position outcome back into results. GetEvents pulls records one
 * NSR at a time and turns each line into JSON through decodeAFD, while SendBio and GetBio move
 * fingerprint templates filtered by the configured vendor string.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Threading;
using Sdk_Inner_Rep;
using System.Globalization;

namespace lantavex
{
    public class Topdata1510 : Topdata
    {
        /// <summary>
        /// AGUARDANDO and ERRO are assigned through the type name, so they are static on Topdata
        /// and apply to every instance. GetInfo, GetTime and SetTime compare SDK return values
        /// against them.
        /// </summary>
        public Topdata1510(JObject c) : base(c) {
            Topdata.AGUARDANDO = 4;
            Topdata.ERRO = 1;
        }

        /// <summary>
        /// Builds a new SDK handle for a single operation from the base-class fields cpf, ip, chave
        /// and port. It returns null when the parameter call reports one of the three known
        /// rejection codes, and callers treat that null as their early-exit case.
        /// </summary>
        private InnerRepPlusSDK open()
        {
            InnerRepPlusSDK innerRep = new InnerRepPlusSDK();

            innerRep.DefinirModeloRede(0);

            int ret = innerRep.DefinirParametrosComunicacao(cpf, ip, chave, 0);
            // The port is applied before the parameter result is checked. Int32.Parse throws on a
            // non-numeric port string instead of returning null.
            innerRep.DefinirPortaComunicacao(Int32.Parse(port));
            // Any return value other than 6, 1 or 2 counts as success, including codes not listed
            // here.
            if (ret == 6) {
                verboseERROR("CPF invalido: " + cpf); return null;
            } else if (ret == 1) {
                verboseERROR("IP invalido: " + ip); return null;
            } else if (ret == 2) {
                verboseERROR("Erro chave: " + chave); return null;
            } else {
                verboseDEBUG("Definir parametros OK");
            }

            return innerRep;
        }


        /// <summary>
        /// Translates the biometric result from LerResultadoBiometria into the shared result codes,
        /// and any unlisted value falls back to 600. For example, InsertUserBio passes -1 when no
        /// list entry matched its PIS, which yields 600.
        /// </summary>
        static public int GetResIncluirBio(int ret) {
            switch (ret) {
                case 0: return 500;
                case 1: return 0;
                case 2: return 140;
                case 4: return 121;
                case 5: return 301;
                case 6: return 202;
                case 9: return 100;
                case 22: return 400;
            }
            return 600;
        }

        /// <summary>
        /// Translates IncluirEmpregadosLista return values into result codes, with 600 for anything
        /// unlisted. Success is 0 in both directions, and 9 and 12 both map to 122.
        /// </summary>
        static public int GetResIncluirEmpregado(int ret) {
            switch (ret) {
                case 0: return 0;
                case 1: return 602;
                case 2: return 603;
                case 3: return 601;
                case 8: return 121;
                case 9: return 122;
                case 10: return 201;
                case 11: return 500;
                case 12: return 122;
                case 14: return 601;
                case 15: return 101;
            }
            return 600;
        }

        /// <summary>
        /// Reads the per-user outcome after a list was sent. It does this by selecting each queued
        /// user's stored "index" position with LerResultado and reading back the PIS and status. It
        /// returns the device's processed count from LerQuantidade, not the number of users
        /// reported.
        /// </summary>
        private int handleEnviarLista(InnerRepPlusSDK innerRep, JArray users, string operacao, JArray results)
        {
            int qtd_processada = innerRep.LerQuantidade();
            string msg, pis;
            int res, error_code;

            if (operacao.Equals("inclusao"))
                error_code = 600;
            else
                error_code = 700;
            // The fallback code is 600 for inclusion and 700 for any other operation string. It is
            // kept for statuses that do not set their own code.
            int default_error_code = error_code;

            foreach (JObject user in users) {
                // Users without "index" were never queued on the device (they failed validation or
                // belong to the other list), so no result is read for them.
                if (!user.ContainsKey("pis") || !user.ContainsKey("index")) continue;

                // The code is reset for every user so that one user's status cannot leak into the
                // next.
                error_code = default_error_code;
                string index = user.GetValue("index").ToString();
                innerRep.LerResultado(int.Parse(index));
                pis = innerRep.LerPis();
                res = innerRep.LerStatus();
                // Status 0 only counts as success when a PIS came back. Status 0 with an empty PIS
                // falls through to the final else branch as an unknown error with the default
                // code.
                if (res == 0 && !string.IsNullOrEmpty(pis)) {
                    msg = "PIS: "+pis+" "+operacao+" OK.";
                    error_code = 0;
                } else if (res == 1) {
                    msg = "PIS: "+pis+" alteracao OK. (" + operacao + ")";
                    error_code = 0;
                } else if (res == 2) {
                    msg = "PIS: " + pis + " base cheia.";
                    error_code = 200;
                } else if (res == 3) {
                    msg = "PIS: "+pis+" sem alteracoes.";
                    error_code = 0;
                } else if (res == 4)
                    msg = "PIS: "+pis+" "+operacao+" nao realizada.";
                else if (res == 5) {
                    msg = "REP sem empregador.";
                    error_code = 1900;
                }
                else if (res == 6)
                    msg = "PIS: " + pis + " Erro "+operacao;
                else if (res == 200) {
                    msg = "CPF nao cadastrado.";
                    error_code = 1901; 
                } else
                    msg = "PIS: " + pis + " erro desconhecido.";

                // Every queued user gets a result entry, successful or not. The message is also
                // logged at error level regardless of outcome.
                string s = MakeResultMsg(user, msg, error_code);
                AddResult(user, results, s, error_code);
                verboseERROR(msg);
            }

            return qtd_processada;
        }


        /// <summary>
        /// Turns one fixed-width record line into a JSON event and appends it to offs. Characters
        /// 0-8 are the NSR and character 9 is the record type.
        /// </summary>
        private void decodeAFD(JArray offs, string line)
        {
            JObject o = new JObject();
            string afd = line, pis = "", datahora;
            int nsr, cod_leitor = 0;
            string tipo_marcacao;

            // The reader code comes from config "codigo", defaulting to 0. int.Parse throws if
            // that value is not numeric.
            if (config.ContainsKey("codigo")) cod_leitor = int.Parse(config.GetValue("codigo").ToString());

            nsr = int.Parse(line.Substring(0, 9));
            tipo_marcacao = line.Substring(9, 1);

            o.Add("cod_leitor", cod_leitor);
            o.Add("afd", afd.Trim());
            o.Add("nsr", nsr);

            // Only type "3" records carry a timestamp and PIS. Other types produce an object with
            // just cod_leitor, afd and nsr.
            if (tipo_marcacao == "3") {
                // Characters 10-17 hold day, month and a four-digit year, and 18-21 hold hours and
                // minutes. They are reassembled as yyyy-MM-dd HH:mm:00, with seconds always 00,
                // followed by a 12-character PIS at 22-33.
                datahora = line.Substring(14, 4) + "-" + line.Substring(12, 2) + "-" + line.Substring(10, 2) + " " + 
                           line.Substring(18, 2) + ":" + line.Substring(20, 2) + ":00";
                pis = line.Substring(22, 12);
                o.Add("pis", pis);
                o.Add("datahora", datahora);
            }

            verboseDEBUG(o.ToString());
            offs.Add(o);
        }

        /// <summary>
        /// Returns true only if every listed key is present, so an empty key array gives true.
        /// </summary>
        private bool ContainsKeys(JObject obj, string[] keys) {
            foreach (var k in keys) if (!obj.ContainsKey(k)) return false;
            return true;
        }

        /// <summary>
        /// Queues every non-deletion user into the SDK inclusion list, sends it once and records a
        /// result per user. It returns how many users were queued, not how many the device
        /// confirmed.
        /// </summary>
        private int InsertUsers(JArray users, JArray results)
        {
            InnerRepPlusSDK innerRep = open();
            int ret;
            int index = 0;

            if (innerRep == null) return 0;

            innerRep.InicializarListaEmpregados();

            string err_msg;
            // Entries come in name/default pairs. A null default marks a required field, and
            // missing required fields fail the user with code 130. Other missing fields are
            // written into the user object with the given default.
            string[] default_fields = {
                "nome", null, //1
                "pis", null, //2
                "codigo", null, //3
                "verificar_biometria", "0", //4 Nao deixa inserir digital
                "tipo_operacao", "1", // 1-Inclui 2-Altera 3-Exclui
                "senha", "1234" }; //5

            bool err = false;
            foreach (JObject user in users) {
                err = false;
                // quem vai ser excluido fica para a lista de exclusao (DeleteUsers)
                if (user.ContainsKey("pis") && ((string)user["tipo_operacao"] == "3" || (string)user["tipo"] == "excluir")) continue;
                // Steps two entries at a time. The i+1 bound keeps the default lookup inside the
                // array.
                for (int i=0 ; i+1 < default_fields.Length ; i+=2) {
                    if (!user.ContainsKey(default_fields[i])) {
                        if (default_fields[i+1] == null) {
                            err_msg = MakeResultMsg(user, "Falha ao incluir", 130);
                            AddResult(user, results, err_msg, 130);

                            err = true; break;
                        }
                        // Defaults are added to the caller's JObject itself, so later steps and
                        // DeleteUsers see them as if supplied.
                        user.Add(default_fields[i], default_fields[i+1]);
                    }
                }
                if (err) continue;

                string oper = "", tipo = "";
                string nome = user.GetValue("nome").ToString();
                string senha = user.GetValue("senha").ToString();
                string nome_exib = nome;
                string pis = user.GetValue("pis").ToString(), cartao = user.GetValue("codigo").ToString();
                string bio = user.GetValue("verificar_biometria").ToString();
                if (user.ContainsKey("tipo_operacao")) oper = user.GetValue("tipo_operacao").ToString();
                if (user.ContainsKey("tipo")) tipo = user.GetValue("tipo").ToString();
                bool atualizar_bio = true;

                // The PIS is normalised to exactly 11 characters. "123" becomes "00000000123", and
                // a 12-character value keeps only its last 11 characters.
                int len = pis.Length;
                if (len > 11) pis = pis.Substring(len - 11);
                else pis = pis.PadLeft(11, '0');

                // Biometric update is enabled unless the value is exactly "0", which is also the
                // default applied above.
                if (bio == "0") atualizar_bio = false;

                if (oper.Equals("3") || tipo.Equals("excluir")) continue;
                // Only the display name is cut to 15 characters; the full name is still sent.
                if (nome.Length > 15) nome_exib = nome.Substring(0, 15);

                // The single "codigo" value is used for all three card slots.
                ret = innerRep.IncluirEmpregadosLista(
                            nome, // nome
                            pis, // PIS
                            cartao, // Num. cartão
                            cartao, // Num. teclado
                            cartao, // Num. cartão proximidade
                            nome_exib, // Nome de exibição
                            senha, // Senha
                            atualizar_bio // Atualizar Bio ?
                );
                // Indices are assigned only on success, so they follow the SDK list positions that
                // handleEnviarLista later reads back with LerResultado.
                if (ret == 0) user.Add("index", index++);
                else {
                    int code = GetResIncluirEmpregado(ret);
                    err_msg = MakeResultMsg(user, "Falha ao incluir", code);
                    AddResult(user, results, err_msg, code);

                    err_msg = Result.GetMsg(code);
                    verboseDEBUG(err_msg);
                }
            }

            // When nothing was queued, the list is not sent and 0 is returned.
            if (!(index > 0)) return 0;

            // Results are read back on both success and failure, so queued users still get
            // per-user entries when the send itself fails.
            ret = innerRep.EnviarListaIndividualEmpregados();
            if (ret == 0) {
                err_msg = handleEnviarLista(innerRep, users, "inclusao", results).ToString() + "/" + index.ToString() + " empregados incluidos.";
                verboseINFO(err_msg);
            } else {
                handleEnviarLista(innerRep, users, "inclusao", results);

                err_msg = "Erro ao tentar incluir empregados... (" + ret.ToString() + ")";
                verboseERROR(err_msg);
            }

            return index;
        }


        /// <summary>
        /// Mirrors InsertUsers for users marked with tipo_operacao "3" or tipo "excluir". Each one
        /// has its biometrics removed and its PIS queued in the exclusion list, and then the list
        /// is sent. It returns the number of PIS values queued.
        /// </summary>
        private int DeleteUsers(JArray users, JArray results)
        {
            InnerRepPlusSDK innerRep = open();
            int ret;
            int index = 0;
            string msg;
            string op = "", tipo = "";

            if (innerRep == null) return 0;

            innerRep.InicializarListaPisEmpregadosExclusao();
            foreach (JObject user in users) {
                if (!ContainsKeys(user, new string[] { "pis" } )) continue;
                // Drops any "index" left by InsertUsers. That way only users queued here are read
                // back by handleEnviarLista, and the Add below does not collide with an existing
                // key.
                user.Remove("index");

                op = "";
                tipo = "";
                string pis = user.GetValue("pis").ToString();
                if (user.ContainsKey("tipo_operacao")) op = user.GetValue("tipo_operacao").ToString();
                if (user.ContainsKey("tipo")) tipo = user.GetValue("tipo").ToString();
                if (!op.Equals("3") && !tipo.Equals("excluir")) continue;

                // Biometric data is removed before the PIS is queued, whether or not the queuing
                // succeeds.
                DeleteUserBio(innerRep, pis);

                ret = innerRep.IncluirPisEmpregadoListaExclusao(pis);
                if (ret == 0) {
                    user.Add("index", index++);

                    msg = Result.GetMsg(0);
                    verboseDEBUG(msg);
                } else {
                    msg = MakeResultMsg(user, "Falha ao excluir", 700);
                    AddResult(user, results, msg, 700);

                    msg = Result.GetMsg(700);
                    verboseDEBUG(msg);
                }
            }

            // Nothing queued means nothing is sent and 0 is returned.
            if (!(index > 0)) return 0;
            ret = innerRep.EnviarListaExclusaoEmpregados();
            if (ret == 0) {
                ret = handleEnviarLista(innerRep, users, "exclusao", results);
                verboseINFO(ret.ToString() + "/" + index.ToString() + " empregados excluidos.");
            }
            else {
                handleEnviarLista(innerRep, users, "exclusao", results);
                verboseERROR("Erro ao tentar excluir empregados... (" + ret.ToString() + ")");
            }

            return index;
        }


        /// <summary>
        /// Collects records sequentially from currentNSR into offs. It returns the NSR to resume
        /// from, 0 after a connection, read or exception failure, and -1, -2 or -3 when offs is
        /// null, the SDK cannot be opened, or a request is refused.
        /// </summary>
        override public int GetEvents(JArray offs)
        {
            int ret, status_coleta, retcount;
            int currentRegister = 0;
            int nsr = currentNSR;
            string linha;

            bool loopEnd = false;

            if (offs == null) return -1;

            InnerRepPlusSDK innerRep = open();
            if (innerRep == null) return -2;

            verboseINFO("Consulta NSR: " + nsr.ToString());

            while (!loopEnd) {
                // Caps one call at a small batch: once offs holds more than 10 entries, no further
                // record is requested.
                if (offs.Count > 10) break;
                try {
                    ret = innerRep.SolicitarRegistroNsr(nsr);
                    if (ret != 0) {
                        verboseERROR("Falha ao solicitar NSR: " + nsr.ToString());
                        innerRep.FinalizarLeitura();
                        return -3;
                    }
                    // The counter is advanced right after the request, so on a normal exit it
                    // already points at the next record to fetch.
                    nsr++;

                    status_coleta = innerRep.LerStatusColeta();
                    retcount = 0;
                    // Polls while the status is 0 or 1, waiting one second between checks for up
                    // to 30 checks, or roughly 30 seconds per record.
                    while( status_coleta <= 1 && 
                           retcount < 30 ) {
                        
                        Thread.Sleep(1000); // 1 sec
                        status_coleta = innerRep.LerStatusColeta();
                        retcount++;
                    }

                    if (status_coleta == 5) {
                        verboseERROR("Falha coleta (conexao)");
                        nsr = 0;
                        break; // Nao conectado
                    } else if (status_coleta == 4) {
                        ret = innerRep.LerResultadoColeta();
                        if (ret == 3) {
                            verboseWARN("Registro inexistente.");
                            nsr--;
                        }
                        if (ret == 4)  {
                            verboseERROR("Erro ao ler registro.");
                            nsr = 0;
                        }
                        break;
                    }

                    linha = innerRep.LerRegistroLinha();
                    if (linha=="" || linha==null) {
                        verboseERROR("Linha vazia");
                        break;
                    }

                    // The serial number is read once before the first record, and the returned
                    // value is not used.
                    if (currentRegister < 1)
                        innerRep.LerNumSerieRep();

                    decodeAFD(offs, linha);
                    currentRegister++;

                    // Status 2 means more records follow and status 3 ends collection. Any other
                    // status also loops on to the next NSR.
                    if (status_coleta == 2) continue;

                    if (status_coleta == 3) {
                        loopEnd = true; break;
                    }
                    
                } catch (Exception) {
                    verboseERROR("Falha coleta... (thread)");
                    nsr = 0;
                    break;
                }
            }

            innerRep.FinalizarLeitura();

            if (currentRegister > 0)
                verboseDEBUG("offs: " + offs.ToString());

            // Example: starting at 100, records 100 and 101 are decoded and 101 reports status 3,
            // so 102 is returned.
            return nsr;
        }


        /// <summary>
        /// Fills info with printer status and device details. When the paper status request returns
        /// ERRO, nothing is added.
        /// </summary>
        override public void GetInfo(JObject info)
        {
            int ret;

            InnerRepPlusSDK innerRep = open();
            if (innerRep == null) return;

            ret = innerRep.SolicitarStatusPapel();
            if (ret == ERRO) return;
            ret = innerRep.LerStatusPapel();
            // LerStatusPapel's value is used directly as an index into the base-class
            // status_printer table.
            info.Add("printer", status_printer[ret]);

            // When the information request returns ERRO or AGUARDANDO, info holds only the printer
            // entry.
            ret = innerRep.SolicitarInformacoesRep();
            if (ret == ERRO)
            {
                
            }
            else if (ret == AGUARDANDO)
            {
                verboseWARN("Aguarda Info...");
            }
            else
            {
                info.Add("firmware", innerRep.LerVersaoFirmware());
                info.Add("modelo_biometrico", innerRep.LerModeloBiometrico());
                info.Add("status", innerRep.LerStatusRep());
                info.Add("serial", innerRep.LerNumSerieRep());
            }
        }


        /// <summary>
        /// Reads the device clock. DateTime.MinValue signals every failure, including an open
        /// failure, ERRO and AGUARDANDO.
        /// </summary>
        override public DateTime GetTime()
        {
            InnerRepPlusSDK innerRep = open();
            if (innerRep == null) return DateTime.MinValue;
            
            int ret = innerRep.SolicitarRelogio();
            if (ret == ERRO) { // Erro
                return DateTime.MinValue;
            } else if (ret == AGUARDANDO) {
                verboseWARN("Aguarda Time...");
                return DateTime.MinValue;
            } else {
                string ret_date = innerRep.LerRelogio();
                var p = new CultureInfo("pt-BR");
                // The clock string must match dd/MM/yy HH:mm:ss exactly. ParseExact throws
                // FormatException otherwise.
                var dateTime = DateTime.ParseExact(ret_date, "dd/MM/yy HH:mm:ss", p);
                return dateTime;
            }
        }


        /// <summary>
        /// Sends the clock adjustment diff to the device. Any return value other than ERRO or
        /// AGUARDANDO is treated as success.
        /// </summary>
        override public bool SetTime(int diff)
        {
            InnerRepPlusSDK innerRep = open();
            if (innerRep == null) return false;
            int ret = innerRep.EnviarRelogioComIncremento(diff);
            if (ret == ERRO) { // Erro
                return false;
            } else if (ret == AGUARDANDO) {
                verboseWARN("Aguarda setTime...");
                return false;
            }
            return true;
        }


        /// <summary>
        /// Runs inclusion and then exclusion over a pis-sorted array. It returns the sum of users
        /// queued by both, or 0 for a null list.
        /// </summary>
        override public int SendUsers(JArray users, JArray results)
        {
            int ret_insert = 0;
            int ret_delete = 0;

            if (users == null) return 0;

            JArray orderedUsers = new JArray(users.OrderBy(obj => (string)obj["pis"]));
            ret_insert = InsertUsers(orderedUsers, results);

            // Must run after InsertUsers, because DeleteUsers clears the "index" keys InsertUsers
            // left on the shared objects.
            ret_delete = DeleteUsers(orderedUsers, results);
            
            return (ret_insert + ret_delete);
        }


        /// <summary>
        /// Lists every employee stored on the device. Each user gets "nro_cartao" as three card
        /// objects in barcode, proximity and keypad order.
        /// </summary>
        override public JArray GetUsers()
        {
            JArray users = new JArray();
            InnerRepPlusSDK innerRep = open();
            if (innerRep == null) return users;

            innerRep.InicializarListaEmpregados();
            innerRep.SolicitarListaEmpregados();

            int qtd = innerRep.LerQtdeEmpregados();

            for (int i = 0; i < qtd; i++) {
                JObject user = new JObject();

                JArray cards = new JArray();
                JObject card1 = new JObject();
                JObject card2 = new JObject();
                JObject card3 = new JObject();

                user.Add("nro_cartao", cards);

                innerRep.LerPosicaoEmpregado(i);
                user.Add("nome", innerRep.LerNome());
                user.Add("nome_exibicao", innerRep.LerNomeExibicao());
                user.Add("pis", innerRep.LerPis());
                user.Add("senha", innerRep.LerSenha());
                card1.Add("nro", innerRep.LerCartaoBarras());
                card2.Add("nro", innerRep.LerCartaoProx());
                card3.Add("nro", innerRep.LerTeclado());

                cards.Add(card1);
                cards.Add(card2);
                cards.Add(card3);

                users.Add(user);
            }

            return users;
        }


        /// <summary>
        /// Builds a one-PIS biometric list and sends it as an exclusion. The SDK return values are
        /// not checked.
        /// </summary>
        public void DeleteUserBio(InnerRepPlusSDK innerRep, string pis)
        {
            innerRep.InicializarListaBio();
            innerRep.IncluirPisEmpregadoListaBio(pis);
            innerRep.EnviarListaBioExclusao();
        }


        /// <summary>
        /// Uploads one or two templates for a PIS and returns the translated result code.
        /// </summary>
        public int InsertUserBio(InnerRepPlusSDK innerRep, string pis, string template, string template2)
        {
            int ret = -1;
            innerRep.InicializarListaBio();
            if (string.IsNullOrEmpty(template2))
                innerRep.IncluirEmpregadoListaBio(pis, template); 
            else 
                innerRep.IncluirEmpregadoListaBioDuasDigitais(pis, template, template2);
            innerRep.EnviarListaBioEmpregados();

            // Scans the returned list for entries matching the PIS, and the last match wins. With
            // no match, ret stays -1 and GetResIncluirBio maps it to 600.
            int qtd = innerRep.LerQtdeListaBio();

            int i = 0;
            while (i < qtd) {
                innerRep.LerPosicaoListaBio(i);
                string p = innerRep.LerPis();
                if (p != pis) { i++; continue; }

                ret = innerRep.LerResultadoBiometria();
                i++;
            }
            return GetResIncluirBio(ret);
        }


        /// <summary>
        /// Replaces fingerprint templates on the device for each non-deletion user. It returns the
        /// code of the last user processed, 604 when no user reached the upload, or 500 when the
        /// SDK cannot be opened.
        /// </summary>
        override public int SendBio(JArray users, JArray results)
        {
            int ret = 604;
            string model = "Topdata";

            InnerRepPlusSDK innerRep = open();
            if (innerRep == null) return 500;
            if (config.ContainsKey("modelo_biometrico")) model = config.GetValue("modelo_biometrico").ToString();
            
            foreach (JObject user in users) {
                int i = 0;
                string template = "", template2 = "";

                // Deletions are skipped without any result entry.
                if (user.ContainsKey("tipo") && user.GetValue("tipo").ToString().Equals("excluir")) continue;

                if (!user.ContainsKey("pis") || !user.ContainsKey("templates")) {
                    AddResult(user, results, 130);
                    continue;
                }

                // Leading zeros are stripped before use, so "00012345678" is sent as "12345678".
                string pis = user.GetValue("pis").ToString().TrimStart(new char[] { '0' });
                var templatesJArr = (JArray)user.GetValue("templates");

                foreach (JObject tpl in templatesJArr) {
                    if (!(tpl.ContainsKey("vendor") && tpl.ContainsKey("template"))) continue;

                    // Only templates whose vendor equals the configured model string exactly are
                    // used. The model defaults to "Topdata" unless config "modelo_biometrico"
                    // overrides it.
                    if (!tpl.GetValue("vendor").ToString().Equals(model)) continue;

                    // Takes the first two matching templates and stops at a third.
                    if (i == 0) template = tpl.GetValue("template").ToString();
                    else if (i == 1) template2 = tpl.GetValue("template").ToString();
                    else break;

                    i++;
                }

                // A user with no matching template gets code 302 and the device is not touched.
                if (i < 1) {
                    AddResult(user, results, 302);
                    continue;
                }

                // Existing biometrics are removed first, so the upload replaces rather than adds
                // to them.
                DeleteUserBio(innerRep, pis);
                ret = InsertUserBio(innerRep, pis, template, template2);
                AddResult(user, results, ret);
            }

            return ret;
        }


        /// <summary>
        /// Requests stored templates per PIS and writes them into each user's "templates" array,
        /// tagged with the configured model. It returns how many users received templates.
        /// </summary>
        override public int GetBio(JArray users)
        {

            InnerRepPlusSDK innerRep = open();
            if (innerRep == null) return 0;
            int ret = 0;
            string model = "Topdata";

            if (config.ContainsKey("modelo_biometrico")) model = config.GetValue("modelo_biometrico").ToString();
            
            foreach (JObject user in users) {
                if (!user.ContainsKey("pis")) continue;

                // Leading zeros are stripped the same way SendBio does, so both query the same PIS
                // form.
                string pis = user.GetValue("pis").ToString().TrimStart(new char[] { '0' });
                
                innerRep.InicializarListaBio();
                innerRep.IncluirPisEmpregadoListaBio(pis);
                innerRep.SolicitarTemplatesListaBio();
                int qtd = innerRep.LerQtdeListaBio();
                // When the device returns no entry, the user's existing "templates" is left
                // untouched.
                if (qtd < 1) continue;

                innerRep.LerPosicaoListaBio(0);
                string template = innerRep.LerTemplate();
                string template2 = null;
                template2 = innerRep.LerTemplate2();

                JArray arr = new JArray();
                // Any previous "templates" value is replaced, not merged.
                if (user.ContainsKey("templates")) user.Remove("templates");
                user.Add("templates", arr);

                JObject tpl = new JObject();
                arr.Add(tpl);
                tpl.Add("template", template);
                tpl.Add("vendor", model);

                // The second template is added only when the device returned a non-empty one.
                if (!string.IsNullOrEmpty(template2)) {
                    tpl = new JObject();
                    arr.Add(tpl);
                    tpl.Add("template", template2);
                    tpl.Add("vendor", model);
                }

                ret++;
            }
            return ret;
        }
    }
}
