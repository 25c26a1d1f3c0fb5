/*
 * Drives a time clock over TCP through the WatchComm library. The constructor maps the configured
 * model name to a protocol type, and that type decides whether CPF-based calls and RSA key files
 * are used. Each public operation builds a new WatchComm through InstanciaWatchComm, opens the
 * connection, runs its exchange and closes the connection in a finally block. Batches of users and
 * templates are walked with Utils.jsonIter and static callbacks, which get the instance and the
 * result array through an object[] context. User records are first queued by Add* calls and then
 * sent together by an Include or Exclude list call, so the queueing pass must come before the list
 * call. Device listings are read page by page, with Inquiry and ConfirmationReceipt calls, until a
 * null page is returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using org.cesar.dmplight.watchComm.api;
using org.cesar.dmplight.watchComm.business;
using org.cesar.dmplight.watchComm.impl;
using org.cesar.dmplight.watchComm.impl.printpoint;

namespace lantavex
{
    public partial class Dimep : NativeDevice
    {
        /// <summary>
        /// Set only when the model name matches one of the constructor's aliases. Otherwise it
        /// keeps the enum's default value.
        /// </summary>
        WatchProtocolType type;
        /// <summary>
        /// Replaced on every InstanciaWatchComm call. The static callbacks reach it through the
        /// Dimep instance they receive in pars[0].
        /// </summary>
        private WatchComm _watchComm = null;
        /// <summary>
        /// Fixed CPF passed to the CPF-taking overloads for PrintPoint_3 and Smart_671 (date
        /// setting, list inclusion, and Smart_671 fingerprints). Per-user calls use the user's own
        /// CPF instead.
        /// </summary>
        private string cpf = "10000000019";
        private string firmwareVer = "01.00.0000"; //versao minima para cartao tipo 9 com qrcode
        /// <summary>
        /// Filled, together with _expoente_RSA, by AbreArquivoChaveRSA. Both keep their previous
        /// values if the key file cannot be read.
        /// </summary>
        private string _chavePublica_RSA = "";
        private string _expoente_RSA = "";
        /// <summary>
        /// Sent back by GetInfo under "msg" when the status query throws. AbreArquivoChaveRSA
        /// replaces it with the failing file name.
        /// </summary>
        private String statusMsg = "Falha comunicacao...";

        public Dimep(JObject c) : base(c)
        {
            // Reads "ip", "porta" and "modelo" from the config. If a key is missing, GetValue
            // returns null and ToString throws, so the device is not built.
            ip = c.GetValue("ip").ToString();
            port = c.GetValue("porta").ToString();
            verboseDEBUG("init: "+ip+":"+port+"  CPF: "+cpf);
            string model = c.GetValue("modelo").ToString();

            // Each row pairs model aliases with a protocol type. The comparison ignores case, so a
            // model of "SMART" selects PrintPoint_3.
            object[] types = new object[] { 
                 new object[] { new String[] { "printpoint3", "smart"}, WatchProtocolType.PrintPoint_3 },
                 new object[] { new String[] { "miniprint"}, WatchProtocolType.MiniPrint },
                 new object[] { new String[] { "printpoint", "printpoint2"}, WatchProtocolType.PrintPoint },
                 new object[] { new String[] { "Dimep_Smart671"}, WatchProtocolType.Smart_671 }
                };
            foreach(object[] models in types)
            {
                foreach(string modelLst in (String[])models[0])
                {
                    WatchProtocolType protype = (WatchProtocolType)models[1];
                    if (string.Compare(model, modelLst, true) == 0)
                        type = protype;
                }
            }
        }

        public override int GetEvents(JArray offs)
        {
            // Delegates to getMRP with a fixed set of flags.
            return this.getMRP(offs, false, false, true, false, false);
        }
        /// <summary>
        /// On success, adds the clock's status fields to info, with "unixtime" holding the date
        /// value itself. On an exception, only "msg" is added. If the WatchComm cannot be built, or
        /// the status comes back null, info is left without "unixtime".
        /// </summary>
        public override void GetInfo(JObject info)
        {
            if (!this.InstanciaWatchComm())
                return;
            try
            {
                _watchComm.OpenConnection();
                PrintPointStatusMessage statusMessage = _watchComm.GetPrintPointStatus();
                if (statusMessage == null)
                    return;
                info.Add("unixtime", statusMessage.DataAndTime);
                info.Add("DataAndTime", statusMessage.DataAndTime + "");
                info.Add("FinallyNSR", statusMessage.FinallyNSR ?? "");
                info.Add("SerialNumber", statusMessage.SerialNumber ?? "");
                info.Add("SerialNumberPlate", statusMessage.SerialNumberPlate ?? "");
                info.Add("FirmwareVersion", statusMessage.FirmwareVersion ?? "");
                info.Add("MACAddress", statusMessage.MACAddress ?? "");
                info.Add("MRPSerialNumber", statusMessage.MRPSerialNumber ?? "");
                info.Add("MRPSealNumber", statusMessage.MRPSealNumber ?? "");
                info.Add("MRPFirmwareVersion", statusMessage.MRPFirmwareVersion ?? "");
                info.Add("BobbinState", statusMessage.BobbinState + "" ?? "");
            }
            catch (Exception exception)
            {
                this.verboseERROR("Error getInfo: " + exception.Message);
                this.verboseERROR("Verifique o arquivo CHAVE");
                info.Add("msg", statusMsg);
            }
            finally {
                if (this._watchComm != null)
                    this._watchComm.CloseConnection();
            }
        }

        /// <summary>
        /// Reuses GetInfo. Any failure there leaves out "unixtime", and this method then returns
        /// DateTime.MinValue.
        /// </summary>
        public override DateTime GetTime()
        {
            JObject info = new JObject();
            this.GetInfo(info);
            if (!info.ContainsKey("unixtime"))
            {
                this.verboseERROR("Error getTime");
                return DateTime.MinValue;
            }
            DateTime date = (DateTime) info.GetValue("unixtime");
            return date;
        }
        public override bool SetTime(int diff)
        {
            if (!this.InstanciaWatchComm())
                return false;
            // diff is an hour offset applied to local time. For example, diff -3 at 12:00 sends
            // 09:00.
            DateTime date = DateTime.Now.AddHours(diff);
            try
            {
                _watchComm.OpenConnection();
                // PrintPoint_3 and Smart_671 send the date together with the fixed CPF. Other
                // models use the plain overload.
                if (type == WatchProtocolType.PrintPoint_3)
                    _watchComm.SetDateTime(date, this.cpf);
                else if(type == WatchProtocolType.Smart_671)
                    _watchComm.SetDateTime(date, this.cpf);
                else
                    _watchComm.SetDateTime(date);
            }
            catch (Exception exception)
            {
                this.verboseERROR(exception.Message);
                return false;
            }
            finally
            {
                if (this._watchComm != null)
                    this._watchComm.CloseConnection();
            }
            return true;
        }

        /// <summary>
        /// Card callback with pars {Dimep, pis, cpf}. It skips cards without "nro" and cards whose
        /// "ativo" is "0". It only queues the card, and always returns 0 so every card is visited.
        /// count grows only for cards that were queued.
        /// </summary>
        public static int insertUserIterCartaoIter(JObject jcartao, object[] pars, ref int count)
        {
            Dimep rep = (Dimep)pars[0];
            string pis = (string)pars[1];
            string cpf = (string)pars[2];

            if (!jcartao.ContainsKey("nro"))
                return 0;
            if (jcartao.ContainsKey("ativo") && (string)jcartao.GetValue("ativo") == "0")
                return 0;
            if (rep.type == WatchProtocolType.PrintPoint_3 || rep.type == WatchProtocolType.Smart_671)
                rep._watchComm.AddCredencialWithCpf((string)jcartao.GetValue("nro"), cpf, 0);
            else
                rep._watchComm.AddCredential((string)jcartao.GetValue("nro"), pis, 0);
            count++;

            return 0;
        }

        /// <summary>
        /// User callback with pars {Dimep, results}. Users with tipo_operacao "3" are left for
        /// deleteUsersIter. The user is queued by CPF for Smart_671 and by PIS otherwise, and a
        /// missing key skips the user with no result entry.
        /// </summary>
        public static int insertUserIter(JObject juser,object[] pars,ref int count)
        {
            Utils.JSONPerformElement callback = new Utils.JSONPerformElement(insertUserIterCartaoIter);
            Dimep rep = (Dimep)pars[0];
            JArray results = (JArray) pars[1];
            string nome = (string) juser.GetValue("nome");
            string pis = (string) juser.GetValue("pis");
            string cpf = (string) juser.GetValue("cpf");
            string cracha = (string)juser.GetValue("codigo");
            if (cpf != null)
                cpf = Regex.Replace(cpf, "[^0-9]", "");
            JArray cartoesiter;
            int ncount = 0;

            if (juser.ContainsKey("tipo_operacao") && juser.GetValue("tipo_operacao").ToString() == "3")
                return 0;
            try
            {
                if (rep.type == WatchProtocolType.Smart_671)
                {
                    if (cpf == null)
                        return 0;
                    rep._watchComm.AddEmployeeWithCpf(cpf, nome, "0");
                    Console.Error.WriteLine("add: nome " + nome + "\ncpf " + cpf + "\ncracha " + cracha);
                }
                else
                { 
                    if (pis == null)
                        return 0;
                    rep._watchComm.AddEmployee(pis, nome, "0");
                    Console.Error.WriteLine("add: nome " + nome + "\npis " + pis + "\ncracha " + cracha);
                }
                // Records code 0 before the list has reached the clock. insertUsers rewrites this
                // to 600 if sending the list fails.
                rep.AddResult(juser, results, 0);
                count++;
                if (!juser.ContainsKey("nro_cartao"))
                    return 0;
                cartoesiter = (JArray)juser.GetValue("nro_cartao");
                // Cards are queued with this user's PIS and CPF. Their count stays local and is
                // not added to the user count.
                Utils.jsonIter(cartoesiter, callback,new object[]{rep,pis,cpf}, ref ncount);
            }
            catch (Exception exception)
            {
                // A failure while queueing this user records code 600 for that user only, and
                // iteration continues.
                rep.verboseERROR(Result.GetMsg(600) + ": " + exception.Message);
                rep.AddResult(juser, results, 600);
            }
            return 0;
        }
        /// <summary>
        /// Queues every eligible user, then sends the employee and credential lists over one
        /// connection. Returns the number of users queued.
        /// </summary>
        protected int insertUsers(JArray users,JArray results)
        {
            Utils.JSONPerformElement callback = new Utils.JSONPerformElement(insertUserIter);
            object[] pars = new object[] { this, results };
            int count = 0;
            // Marks where this batch's entries start in results, so the catch block rewrites only
            // entries added here.
            int antes = results.Count;
            Utils.jsonIter(users, callback, pars, ref count);
            try
            {
                if (count < 1)
                    return 0;
                JObject juser = (JObject)users[0];
                // The biometric-verification flag is read from the first user only and applies to
                // the whole list.
                string verDigBio = (string)juser["verificar_biometria"];
                _watchComm.OpenConnection();
                if (type == WatchProtocolType.PrintPoint_3 || type == WatchProtocolType.Smart_671)
                {
                    // With "1", the flags are (false, true), otherwise (true, false). Both are
                    // passed with the fixed CPF.
                    if (verDigBio == "1")
                        _watchComm.IncludeEmployeesList(false, true, cpf);
                    else
                        _watchComm.IncludeEmployeesList(true, false, cpf);
                    _watchComm.IncludeCredentialList(true, cpf);
                    Console.Error.WriteLine("IncludeEmployeesList");
                    Console.Error.WriteLine("IncludeCredentialList");
                }
                else
                {
                    _watchComm.IncludeEmployeesList(true,false);
                    _watchComm.IncludeCredentialList(true);
                }
            }
            catch (Exception exception)
            {
                this.verboseERROR(Result.GetMsg(600) + ": " + exception.Message);
                // a lista nao chegou ao relogio: quem estava nela nao foi incluido
                for (int i = antes; i < results.Count; i++)
                    if ((int)results[i]["code"] == 0) { results[i]["code"] = 600; results[i]["msg"] = Result.GetMsg(600); }
            }
            finally {
                if (this._watchComm != null)
                    this._watchComm.CloseConnection();
            }
            return count;
        }

        /// <summary>
        /// Callback that queues removals. It acts only on users whose tipo_operacao is "3".
        /// Removals are queued through the one-argument AddEmployeeWithCpf or AddEmployee
        /// overloads, keyed by CPF on PrintPoint_3 and Smart_671 and by PIS otherwise.
        /// </summary>
        public static int deleteUsersIter(JObject juser,object[] pars,ref int count)
        {
            Dimep rep = (Dimep)pars[0];
            JArray results = (JArray)pars[1];
            if (!juser.ContainsKey("tipo_operacao"))
                return 0;
            string pis = (string)juser.GetValue("pis");
            string cpf = (string)juser.GetValue("cpf");
            string tipoOperacao = juser.GetValue("tipo_operacao").ToString();

            if (cpf != null)
                cpf = Regex.Replace(cpf, "[^0-9]", "");
            if (tipoOperacao != "3")
                return 0;
            try
            {
                if (rep.type == WatchProtocolType.PrintPoint_3 || rep.type == WatchProtocolType.Smart_671)
                {
                    if (cpf == null)
                        return 0;
                    rep._watchComm.AddEmployeeWithCpf(cpf);
                    Console.Error.WriteLine("delete:  cpf " + cpf);
                }
                else
                {
                    if (pis == null)
                        return 0;
                    rep._watchComm.AddEmployee(pis);
                    Console.Error.WriteLine("delete:  pis " + pis);
                }
                rep.AddResult(juser, results,0);
                count++;
            }
            catch (Exception exception)
            {
                rep.verboseERROR(Result.GetMsg(700) + ": " + exception.Message);
                // A queueing failure gives code 700 for that user.
                rep.AddResult(juser, results, 700);
            }
            return 0;
        }
        protected int deleteUsers(JArray users, JArray results)
        {
            Utils.JSONPerformElement callback = new Utils.JSONPerformElement(deleteUsersIter);
            object[] pars = new object[] { this, results };
            int count = 0;
            int antes = results.Count;
            Utils.jsonIter(users, callback, pars, ref count);
            // When nothing was queued, no connection is opened.
            if (count < 1)
                return 0;
            try
            {
                _watchComm.OpenConnection();
                if (type == WatchProtocolType.PrintPoint_3 || type == WatchProtocolType.Smart_671)
                    _watchComm.ExcludeEmployeesList();
                else
                    _watchComm.ExcludeEmployeesList();
                Console.Error.WriteLine("ExcludeEmployeesList");
            }
            catch (Exception exception)
            { 
                this.verboseERROR(Result.GetMsg(700) + ": " + exception.Message);
                // a lista nao chegou ao relogio: quem estava nela nao foi excluido
                for (int i = antes; i < results.Count; i++)
                    if ((int)results[i]["code"] == 0) { results[i]["code"] = 700; results[i]["msg"] = Result.GetMsg(700); }
            }
            finally
            {
                if (this._watchComm != null)
                    this._watchComm.CloseConnection();
            }
            return count;
        }

        /// <summary>
        /// Runs the insert pass and then the delete pass over the same array and the same
        /// WatchComm. Each pass opens and closes its own connection. Returns the number of users
        /// inserted plus the number removed.
        /// </summary>
        public override int SendUsers(JArray users,JArray results)
        {
            this.verboseERROR("Envia: " + users.ToString());
            if (!this.InstanciaWatchComm())
                return 0;
            int incluidos = insertUsers(users, results);
            int excluidos = deleteUsers(users, results);
            return incluidos + excluidos;
        }

        /// <summary>
        /// Callback with pars {credential}. It compares PIS values after stripping leading zeros,
        /// so "00012345" matches "12345". It appends {"nro": credential} to the user's nro_cartao
        /// array, creating the array if needed. Returning 1 stops at the first matching user.
        /// </summary>
        public static int getUsersIter(JObject juser, object[] pars, ref int count)
        {
            PrintPointCredential cred = (PrintPointCredential)pars[0];
            char[] trimchar = { '0' };
            string cpis = cred.Pis.TrimStart(trimchar);
            string api = juser.GetValue("pis").ToString().TrimStart(trimchar);
            if (!string.Equals(api, cpis))
                return 0;
            JArray cartoes;
            if (juser.ContainsKey("nro_cartao"))
            {
                cartoes = (JArray)juser.GetValue("nro_cartao");
            }
            else
            {
                cartoes = new JArray();
                juser.Add("nro_cartao", cartoes);
            }
            JObject cjobj = new JObject();
            cartoes.Add(cjobj);
            cjobj.Add("nro", cred.Credential);
            count++;
            return 1;
        }

        /// <summary>
        /// Returns -1 when no WatchComm can be built and -2 on a communication error. Otherwise it
        /// returns how many credentials were attached to users.
        /// </summary>
        public int getUsersCredentials(JArray jusers)
        {
            Utils.JSONPerformElement callback = new Utils.JSONPerformElement(getUsersIter);
            int count = 0;
            int countCred = 0;
            if (!this.InstanciaWatchComm())
                return -1;
            try
            {
                _watchComm.OpenConnection();
                List<PrintPointCredential> listCredentials = _watchComm.InquiryCredentialsList(InquiryCredentialListSearchType.ALL);
                // Each confirmation returns the next page of credentials. A null page ends the
                // loop.
                while (listCredentials != null)
                {
                    foreach (PrintPointCredential cred in listCredentials)
                    {
                        countCred = 0;
                        Utils.jsonIter(jusers, callback, new object[] { cred }, ref countCred);
                        count += countCred;
                    }
                    listCredentials = _watchComm.ConfirmationReceiptCredentialsList();
                }
            }
             catch (Exception exception)
            {
                this.verboseERROR(exception.Message);
                return -2;
            }
            finally
            {
                if (this._watchComm != null)
                    this._watchComm.CloseConnection();
            }
            return count;
        }

        /// <summary>
        /// Returns null when the WatchComm cannot be built or the employee listing fails.
        /// </summary>
        public override JArray GetUsers()
        {
            JArray jusers = new JArray();

            if (!this.InstanciaWatchComm())
                return null;
            try
            {
                _watchComm.OpenConnection();
                // Set after opening, to give the paged listing 15 s per exchange.
                _watchComm.GeneralTimeout = 15000;
                JObject juser;
                PrintPointEmployee[] lisEmployee = _watchComm.InquiryEmployeeList();
                while (lisEmployee != null)
                {
                    foreach (PrintPointEmployee employee in lisEmployee)
                    {
                        juser = new JObject();
                        juser.Add("pis", employee.Pis);
                        juser.Add("cpf", employee.Cpf);
                        juser.Add("nome", employee.Name.Trim());
                        juser.Add("senha", employee.Password);
                        jusers.Add(juser);
                    }
                    lisEmployee = _watchComm.ConfirmationReceiptEmployeeList();
                }
            }
            catch (Exception exception)
            {
                this.verboseERROR(exception.Message);
                return null;
            }
            finally
            {
                if (this._watchComm != null)
                    this._watchComm.CloseConnection();
            }
            // Runs after the employee connection is closed and opens a new one. Its return value
            // is ignored, so users are returned even if their cards could not be read.
            getUsersCredentials(jusers);
            return jusers;
        }

        //converte o template da biblioteca morpho para formato sagem usado pelo printpoint
        //fonte: watchcommprototype
        public static string morphoToSagem(byte[] template)
        {
            int tamanho = template.Length;
            byte[] dados = new byte[tamanho + 1];
            int i = 0;
            int valor;
            int nibble1;
            int nibble2;
            string sagem = "";
            int pos = 1;
            dados[0] = (byte)tamanho;
            foreach (byte b in template)
                dados[pos++] = b;
            for (i = 0; i < dados.Length; ++i)
            {
                valor = dados[i];
                nibble1 = valor / 16;
                nibble2 = valor % 16;
                sagem = sagem + (char)(nibble1 | 48) + (char)(nibble2 | 48);
            }
            sagem += sagem;
            return sagem;
        }

        /// <summary>
        /// Accepts only "b64" and "raw", matched case-sensitively. Any other value returns null,
        /// and the caller treats null as a decode failure.
        /// </summary>
        public static byte[] DecodeTemplate(string encode, string template)
        {
            byte[] decodeTemplate = null;
            if (encode.Equals("b64"))
                decodeTemplate = System.Convert.FromBase64String(template);
            else if (encode.Equals("raw"))
                decodeTemplate = System.Text.Encoding.ASCII.GetBytes(template);
            return decodeTemplate;
        }
        //envia template por template p/ suportar+1 template futuramente
        public static int sendBioTemplateIter(JObject jtemp,object[] pars,ref int count)
        {
            Dimep rep = (Dimep)pars[0];
            JObject juser = (JObject)pars[1];
            JArray results = (JArray)pars[2];
            string pis = juser.GetValue("pis").ToString();
            EfingerPrintSensor vendStatus = EfingerPrintSensor.None;
            string [] requiredTemplateParams = { "dedo1", "dedo2", "vendor" ,"template"};

            count++;
            foreach(string param in requiredTemplateParams)
                if (!jtemp.ContainsKey(param))
                {
                    rep.AddResult(juser, results, 134);
                    return 0;
                }
            string dedo1 = jtemp.GetValue("dedo1").ToString();
            string dedo2 = jtemp.GetValue("dedo2").ToString();
            string template = jtemp.GetValue("template").ToString();
            string vendor = jtemp.GetValue("vendor").ToString();
            string encode = "b64";
            
            if (jtemp.ContainsKey("encode"))
                encode = jtemp.GetValue("encode").ToString();
            byte[] decodedTemp = DecodeTemplate(encode, template);
            if (decodedTemp == null)
            {
                rep.verboseERROR("Falha ao tentar decodificar template. Encode: " + encode);
                return 0;
            }
            if(vendor.Equals("morpho"))
            {
                template = morphoToSagem(decodedTemp);
                vendor = "Sagem";
            }
            // verificar os fabricantes da leitora biometrica
            object[][] vendorStatusVet = new object[][] { new object[]{EfingerPrintSensor.None.ToString(),EfingerPrintSensor.None},
                     new object[]{EfingerPrintSensor.Topazip.ToString(), EfingerPrintSensor.Topazip },
                     new object[]{EfingerPrintSensor.Futronic.ToString(),EfingerPrintSensor.Futronic},
                     new object[]{EfingerPrintSensor.Siference.ToString(),EfingerPrintSensor.Siference},
                     new object[]{EfingerPrintSensor.SuperIDSystem.ToString(),EfingerPrintSensor.SuperIDSystem},
                     new object[]{EfingerPrintSensor.DigitalPersona.ToString(),EfingerPrintSensor.DigitalPersona}};
            bool foundVend = false;
            // Vendors match enum names exactly and case-sensitively. The converted morpho template
            // is labelled "Sagem", which must match one of these names.
            foreach (object[] vendors in vendorStatusVet)
            {
                foundVend = String.Equals(vendor, (string)vendors[0]);
                if (foundVend)
                {
                    vendStatus = (EfingerPrintSensor)vendors[1];
                    break;
                }

            }
            if(!foundVend)
            {
                rep.AddResult(juser, results, 400);
                return 0;
            }
            try
            {
                // dedo1 and dedo2 are parsed as short and cast to the finger enum. A parse failure
                // lands in the catch block as code 600.
                if (rep.type == WatchProtocolType.Smart_671)
                    // no caso do Smart_671, o cadastro de biometria sera feito apenas para o Single CPF
                    rep._watchComm.IncludeFingerPrint(pis, template, (EFingerPrintType)short.Parse(dedo1), (EFingerPrintType)short.Parse(dedo2), vendStatus, rep.cpf);
                else
                    rep._watchComm.IncludeFingerPrint(pis, template, (EFingerPrintType)short.Parse(dedo1), (EFingerPrintType)short.Parse(dedo2), vendStatus);
                rep.AddResult(juser, results, 0);
            }
            catch (Exception exception)
            {
                rep.AddResult(juser, results, 600);
                rep.verboseERROR(exception.Message);
                return 0;
            }
            return 0;
        }

        // iterador por usuario que possua o campo template, para cadastrar suas biometrias
        public static int sendBioIter(JObject juser,object[] pars,ref int count)
        {
            Utils.JSONPerformElement callback = new Utils.JSONPerformElement(sendBioTemplateIter);

            string[] requiredUserParams = { "pis", "templates"};
            foreach(string param in requiredUserParams)
                if (!juser.ContainsKey(param))
                    return 0;
            pars[1] = juser;
            Utils.jsonIter((JArray)juser.GetValue("templates"), callback, pars, ref count);
            return 0;
        }
        /// <summary>
        /// Sends every template over a single connection. Returns the number of templates
        /// attempted, -1 when no WatchComm can be built, or -2 when the connection or a callback
        /// throws.
        /// </summary>
        public override int SendBio(JArray users, JArray results)
        {
            Utils.JSONPerformElement callback = new Utils.JSONPerformElement(sendBioIter);
            int count = 0;
            if (!this.InstanciaWatchComm())
                return -1;

            try
            { 
                _watchComm.OpenConnection();
                _watchComm.GeneralTimeout = 15000;
                Utils.jsonIter(users, callback, new object[] { this,null,results }, ref count);
            }
            catch (Exception exception)
            {
                this.verboseERROR(exception.Message);
                return -2;
            }
            finally
            {
                if (this._watchComm != null)
                    this._watchComm.CloseConnection();
            }
            
            return count;
        }


        /// <summary>
        /// Matches the fingerprint's PIS against the user's PIS after stripping leading zeros. It
        /// appends a template object marked encode "raw", so SendBio can decode it later. Returns
        /// 0, so the template is added to every matching user.
        /// </summary>
        public static int getBioInsertIter(JObject juser,object[] pars,ref int count)
        {
            PrintPointFingerPrintMessage fingerPrintMessage = (PrintPointFingerPrintMessage)pars[0];

            string digital = fingerPrintMessage.FingerPrint;
            char[] trimchar = { '0' };
            string cpis = fingerPrintMessage.PIS.TrimStart(trimchar);
            if (!juser.ContainsKey("pis"))
                return 0;
            string api = juser.GetValue("pis").ToString().TrimStart(trimchar);
            if (!string.Equals(api,cpis))
                return 0;
            JArray bios;
            if (juser.ContainsKey("templates"))
            {
                bios = (JArray)juser.GetValue("templates");
            }
            else
            {
                bios = new JArray();
                juser.Add("templates", bios);
            }
            JObject biobj = new JObject();
            bios.Add(biobj);
            biobj.Add("dedo1", (int)fingerPrintMessage.FingerprintTypeOne);
            biobj.Add("dedo2", (int)fingerPrintMessage.FingerprintTypeTwo);
            biobj.Add("vendor", fingerPrintMessage.FingerPrintSensor.ToString());
            biobj.Add("template",digital);
            biobj.Add("encode", "raw");
            count++;

            return 0;
        }

        /// <summary>
        /// Pages through all fingerprints on the clock. Invalid ones are logged and skipped, but
        /// are still confirmed so the next one is returned. Returns the number of templates
        /// attached, or -1 or -2 on failure.
        /// </summary>
        public override int GetBio(JArray users)
        {
            Utils.JSONPerformElement callback = new Utils.JSONPerformElement(getBioInsertIter);
            int count = 0;
            if (!this.InstanciaWatchComm())
                return -1;

            try
            {
                _watchComm.OpenConnection();
                _watchComm.GeneralTimeout = 15000;
                PrintPointFingerPrintMessage fingerPrintMessage = _watchComm.InquiryFingerPrint(InquiryFingerPrintType.ALL);
                while (fingerPrintMessage != null)
                {
                   
                    object[] pars = new object[] { fingerPrintMessage};
                    if (fingerPrintMessage.IsValid)
                    {
                        Utils.jsonIter(users, callback, pars, ref count);
                    }
                    else
                    {
                        verboseERROR("Digital Invalida: " + fingerPrintMessage.ToString()); 
                    }
                    fingerPrintMessage = _watchComm.ConfirmationReceiptFingerPrint();
                }
            }
            catch (Exception exception)
            {
                this.verboseERROR(exception.Message);
                return -2;
            }
            finally
            {
                if (_watchComm != null)
                    _watchComm.CloseConnection();
            }
            return count;
        }

        /// <summary>
        /// Returns the first line of key.txt in the working directory, or an empty string when the
        /// file is absent.
        /// </summary>
        private string AbreArquivoChaveComunicacao()
        {
            String chave = "key.txt";
            String data = "";
            if (File.Exists(chave))
            {
                StreamReader sr = File.OpenText(chave);
                data = sr.ReadLine();
                sr.Close();
            }
            return data;
        }

        private void AbreArquivoChaveRSA()
        {
            // The file name uses this device's nro. The first line is the RSA public key and the
            // second is the exponent.
            String chave = "conf\\CHAVE_" + this.nro.ToString() + ".txt";
            try
            {
                StreamReader sr = File.OpenText(chave);
                _chavePublica_RSA = sr.ReadLine();
                _expoente_RSA = sr.ReadLine();
                sr.Close(); 
            }
            catch (Exception err)
            {
                statusMsg = "Erro arquivo: '"+chave+"'";
                verboseERROR(err.Message);
            }
        }


        /// <summary>
        /// Builds the TCP transport with a 30 s timeout and a WatchComm for the current protocol
        /// type. It does not open a connection. An invalid port or a constructor error returns
        /// false.
        /// </summary>
        private bool InstanciaWatchComm()
        {
            try
            {
                String chave = AbreArquivoChaveComunicacao();

                TCPComm comm = new TCPComm(ip, int.Parse(port));
                comm.SetTimeOut(30000);
                // Only PrintPoint_3 and Smart_671 load the RSA file and use the constructor that
                // takes the key and login values.
                if (type == WatchProtocolType.PrintPoint_3 || type == WatchProtocolType.Smart_671)
                {
                    AbreArquivoChaveRSA();
                    _watchComm = new WatchComm(type, comm, 1, chave, WatchConnectionType.Ethernet, firmwareVer, _chavePublica_RSA,_expoente_RSA, "login", "senha");
                }
                else
                {
                    _watchComm = new WatchComm(type, comm, 1, chave, WatchConnectionType.Ethernet, firmwareVer);
                }
                return true;
            }
            catch (Exception exception)
            {
                this.verboseERROR(exception.Message);
                return false;
            }
        }
    }
}
