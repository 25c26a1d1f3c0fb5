/*
 * Runs one fingerprint or contactless-card operation per invocation from the command line,
 * printing each library call's name, numeric result and description. Main loads the implementation
 * through SwitchCV and creates the shared UCBioAPI instance. It opens the device automatically for
 * the operations that need it, dispatches to one handler, then closes the device. Most call
 * results pass through Mostra, which records any code other than NONE so the exit code becomes 1;
 * usage errors return 2. Several handlers return at their first failed step, and fingerprint
 * records move between runs as text files through LerFIR and GravarFIR.
 */
using System;
using System.IO;
using System.Linq;

namespace RALTATRA.SDK.UCBioBSP.Exemplo
{
    /// <summary>
    /// Exemplo da 002: carrega uma vez a implementação Cama (004) na SwitchCV e executa, pela UCBioAPI,
    /// a operação pedida na linha de comando. Os FIRs vão e voltam em arquivos de texto (o FIR_TEXTENCODE).
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Printed both when no arguments are given and for an unknown operation; bracketed items
        /// are optional, and busca takes a base file followed by one subcommand.
        /// </summary>
        const string USO =
@"uso: exemplo <operação> [argumentos]
  versao                                  versão do módulo e INIT_INFO_0
  dispositivos                            lista, abre (AUTO) e fecha o dispositivo
  info                                    DEVICE_INFO_0 do dispositivo
  dedo                                    há um dedo no sensor?
  capturar <fir.txt>                      captura uma digital e grava o FIR em texto
  processar <fir.txt>                     processa o FIR do arquivo
  criartemplate <fir.txt> <saida.txt> [<guardado.txt>]
  cadastrar <saida.txt>                   cadastro pelo diálogo; lê o novo FIR completo, o cabeçalho e o texto
  comparar <a.txt> <b.txt>                VerifyMatch e VerifyMatchEx
  verificar <guardado.txt>                captura e compara (Verify)
  exportar <fir.txt>                      exporta os templates, importa de volta e compara com o original
  auditoria                               captura e lê a imagem de auditoria
  busca <base> adicionar <usuario> <fir.txt> | identificar <fir.txt> | removerdedo <usuario> <dedo>
        | removerusuario <usuario> | contar | salvar <arquivo> | limpar | carregar <arquivo>
  cartao [<chave hex>]                    serial, bloco, setor e valor do cartão sem contato
  iso14443                                REQA, seleção, RATS, PPS, bloco I, DESELECT, WUPA e HLTA";

        /// <summary>
        /// Shared by every handler; Main creates it after SwitchCV.Carregador.Carregar() and before
        /// dispatching, so handlers can use it without checks.
        /// </summary>
        static UCBioAPI api;
        /// <summary>
        /// Failure flag that only Mostra sets and nothing clears, so one failed call anywhere makes
        /// Main return 1.
        /// </summary>
        static bool falhou = false;

        [STAThread]
        static int Main(string[] args)
        {
            // With no arguments only the usage text is printed and nothing is loaded or opened;
            // exit code 2 tells this apart from a failed call, which gives 1.
            if (args.Length == 0)
            {
                Console.WriteLine(USO);
                return 2;
            }

            // The loader runs before the UCBioAPI instance is constructed.
            SwitchCV.Carregador.Carregar();
            api = new UCBioAPI();

            // Operation names are matched without regard to case, so VERSAO and versao behave
            // alike; busca subcommands are compared exactly as typed.
            string operacao = args[0].ToLowerInvariant();
            // These four operations skip the automatic open: versao queries no device,
            // dispositivos opens and closes by itself, and the two card operations run without the
            // open done here.
            bool abre = operacao != "versao" && operacao != "dispositivos" && operacao != "cartao" && operacao != "iso14443";
            // The open result is shown but not tested, so the handler still runs after a failed
            // open and its own calls report the resulting errors.
            if (abre) Mostra("OpenDevice(AUTO)", api.OpenDevice(UCBioAPI.Type.DEVICE_ID.AUTO));

            switch (operacao)
            {
                case "versao": Versao(); break;
                case "dispositivos": Dispositivos(); break;
                case "info": Info(); break;
                case "dedo": Dedo(); break;
                case "capturar": Capturar(args[1]); break;
                case "processar": Processar(args[1]); break;
                // The stored FIR is optional; without it CreateTemplate receives null for it.
                case "criartemplate": CriarTemplate(args[1], args[2], args.Length > 3 ? args[3] : null); break;
                case "cadastrar": Cadastrar(args[1]); break;
                case "comparar": Comparar(args[1], args[2]); break;
                case "verificar": Verificar(args[1]); break;
                case "exportar": Exportar(args[1]); break;
                case "auditoria": Auditoria(); break;
                case "busca": Busca(args.Skip(1).ToArray()); break;
                // Without a hex key argument the card handler is given six 0xFF bytes as its key.
                case "cartao": Cartao(args.Length > 1 ? Hex(args[1]) : new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }); break;
                case "iso14443": Iso14443(); break;
                // An unknown operation prints the usage text and returns 2.
                default:
                    Console.WriteLine(USO);
                    return 2;
            }

            // The opened ID is asked for again rather than stored, so the close targets whatever
            // device the AUTO open actually selected.
            if (abre) Mostra("CloseDevice", api.CloseDevice(api.GetOpenedDeviceID()));
            // Exit code is 0 only when every result passed to Mostra was NONE, otherwise 1.
            return falhou ? 1 : 0;
        }

        /// <summary>
        /// Returns the code unchanged so callers can test it inline, as in if (Mostra(...) != NONE)
        /// return; the text comes from GetErrorDescription.
        /// </summary>
        static uint Mostra(string chamada, uint retorno)
        {
            Console.WriteLine("{0}: {1} ({2})", chamada, retorno, UCBioAPI.Error.GetErrorDescription(retorno));
            if (retorno != UCBioAPI.Error.NONE) falhou = true;
            return retorno;
        }

        /// <summary>
        /// Builds the text-encoded FIR the API takes as input, with IsWideChar set; Trim drops
        /// surrounding whitespace such as a final newline added by an editor.
        /// </summary>
        static UCBioAPI.Type.FIR_TEXTENCODE LerFIR(string arquivo)
        {
            UCBioAPI.Type.FIR_TEXTENCODE texto = new UCBioAPI.Type.FIR_TEXTENCODE();
            texto.IsWideChar = true;
            texto.TextFIR = File.ReadAllText(arquivo).Trim();
            return texto;
        }

        /// <summary>O FIR do handle em texto, gravado no arquivo; diz quantos dedos ele traz.</summary>
        static void GravarFIR(UCBioAPI.Type.HFIR hFIR, string arquivo)
        {
            // Nothing is written when the conversion fails, so any earlier file at that path is
            // left unchanged.
            UCBioAPI.Type.FIR_TEXTENCODE texto;
            if (Mostra("GetTextFIRFromHandle", api.GetTextFIRFromHandle(hFIR, out texto, true)) != UCBioAPI.Error.NONE) return;
            File.WriteAllText(arquivo, texto.TextFIR);
            Console.WriteLine("FIR em texto ({0} caracteres) gravado em {1}", texto.TextFIR.Length, arquivo);
        }

        static string Hexa(byte[] dados)
        {
            // Null yields an empty string; otherwise each byte becomes two hex digits separated by
            // spaces, e.g. {0x0A, 0xFF} gives "0A FF".
            return dados == null ? "" : BitConverter.ToString(dados).Replace("-", " ");
        }

        static byte[] Hex(string texto)
        {
            // Two hex characters per byte, read in base 16: "A0b1" gives {0xA0, 0xB1}. Integer
            // division halves the length, so an odd trailing character is ignored, and non-hex
            // text makes Convert.ToByte throw.
            byte[] dados = new byte[texto.Length / 2];
            for (int i = 0; i < dados.Length; i++) dados[i] = Convert.ToByte(texto.Substring(2 * i, 2), 16);
            return dados;
        }

        static void Versao()
        {
            UCBioAPI.Type.VERSION versao;
            Mostra("GetVersion", api.GetVersion(out versao));
            // Each 32-bit field is printed as its low 16 bits then its high 16 bits; for example
            // Major = 0x00020004 prints as 4.2.
            Console.WriteLine("versão: {0}.{1}.{2}.{3}", versao.Major & 0xFFFF, versao.Major >> 16, versao.Minor & 0xFFFF, versao.Minor >> 16);

            UCBioAPI.Type.INIT_INFO_0 info;
            Mostra("GetInitInfo", api.GetInitInfo(out info));
            Console.WriteLine("MaxFingersForEnroll={0} NecessaryEnrollNum={1} SamplesPerFinger={2} DefaultTimeout={3} SecurityLevelForEnroll={4} SecurityLevelForVerify={5} SecurityLevelForIdentify={6} TemplateFormat={7} LiveDetectLevel={8}",
                info.MaxFingersForEnroll, info.NecessaryEnrollNum, info.SamplesPerFinger, info.DefaultTimeout,
                info.SecurityLevelForEnroll, info.SecurityLevelForVerify, info.SecurityLevelForIdentify, info.TemplateFormat, info.LiveDetectLevel);
        }

        static void Dispositivos()
        {
            uint quant;
            short[] ids;
            UCBioAPI.Type.DEVICE_INFO_EX[] infos;
            Mostra("EnumerateDevice", api.EnumerateDevice(out quant, out ids, out infos));
            // quant bounds the loop, and both arrays are read at the same index, pairing each ID
            // with its info entry.
            for (int i = 0; i < quant; i++)
                Console.WriteLine("dispositivo {0}: {1} - {2} ({3})", ids[i], infos[i].Name, infos[i].Description, infos[i].Dll);

            // This open and close belong to the handler itself because Main skips the automatic
            // open here; the second print shows what GetOpenedDeviceID reports once the device is
            // closed.
            Mostra("OpenDevice(AUTO)", api.OpenDevice(UCBioAPI.Type.DEVICE_ID.AUTO));
            Console.WriteLine("aberto: {0}", api.GetOpenedDeviceID());
            Mostra("CloseDevice", api.CloseDevice(api.GetOpenedDeviceID()));
            Console.WriteLine("aberto depois de fechar: {0}", api.GetOpenedDeviceID());
        }

        static void Info()
        {
            UCBioAPI.Type.DEVICE_INFO_0 info;
            Mostra("GetDeviceInfo", api.GetDeviceInfo(api.GetOpenedDeviceID(), out info));
            Console.WriteLine("imagem {0}x{1}, brilho {2}, contraste {3}, ganho {4}", info.ImageWidth, info.ImageHeight, info.Brightness, info.Contrast, info.Gain);
        }

        static void Dedo()
        {
            bool existe;
            Mostra("CheckFinger", api.CheckFinger(out existe));
            Console.WriteLine("dedo no sensor: {0}", existe ? "sim" : "não");
        }

        static void Capturar(string arquivo)
        {
            UCBioAPI.Type.HFIR hFIR;
            if (Mostra("Capture", api.Capture(out hFIR)) != UCBioAPI.Error.NONE) return;
            GravarFIR(hFIR, arquivo);
        }

        static void Processar(string arquivo)
        {
            UCBioAPI.Type.HFIR hFIR;
            // The FIR is read from text and processed into a new handle, of which only the header
            // is shown; the processed FIR is not saved.
            if (Mostra("Process", api.Process(LerFIR(arquivo), out hFIR)) != UCBioAPI.Error.NONE) return;
            UCBioAPI.Type.FIR_HEADER cabecalho;
            Mostra("GetHeaderFromHandle", api.GetHeaderFromHandle(hFIR, out cabecalho));
            Console.WriteLine("processado: handle {0}, DataType {1}, {2} bytes", hFIR.hFIR, cabecalho.DataType, cabecalho.DataLength);
        }

        static void CriarTemplate(string arquivo, string saida, string guardado)
        {
            UCBioAPI.Type.HFIR hNovo;
            // The cast makes the call resolve to the FIR_TEXTENCODE overload when no stored FIR is
            // given.
            uint retorno = guardado == null
                ? api.CreateTemplate(LerFIR(arquivo), (UCBioAPI.Type.FIR_TEXTENCODE)null, out hNovo, null)
                : api.CreateTemplate(LerFIR(arquivo), LerFIR(guardado), out hNovo, null);
            if (Mostra("CreateTemplate", retorno) != UCBioAPI.Error.NONE) return;
            GravarFIR(hNovo, saida);
        }

        static void Cadastrar(string saida)
        {
            UCBioAPI.Type.HFIR hNovo;
            // A failed enrollment stops here; otherwise the same handle supplies the full FIR, the
            // header and the text file.
            if (Mostra("Enroll", api.Enroll(out hNovo, null)) != UCBioAPI.Error.NONE) return;

            UCBioAPI.Type.FIR fir;
            Mostra("GetFIRFromHandle", api.GetFIRFromHandle(hNovo, out fir));
            Console.Write("FIR: formato {0}, {1} bytes, dedos:", fir.Format, fir.Data.Length);
            // Prints the data byte found at offsets 0, 499, 998 and so on.
            for (int i = 0; i < fir.Data.Length; i += 499) Console.Write(" {0}", fir.Data[i]);
            Console.WriteLine();

            UCBioAPI.Type.FIR_HEADER cabecalho;
            Mostra("GetHeaderFromHandle", api.GetHeaderFromHandle(hNovo, out cabecalho));
            Console.WriteLine("cabeçalho: Length {0}, DataLength {1}, Version {2}, DataType {3}, Purpose {4}, Quality {5}",
                cabecalho.Length, cabecalho.DataLength, cabecalho.Version, cabecalho.DataType, cabecalho.Purpose, cabecalho.Quality);

            GravarFIR(hNovo, saida);
        }

        static void Comparar(string a, string b)
        {
            bool confere;
            // Each call gets freshly read FIRs and a new empty payload; confere is reused, so the
            // second line reflects only VerifyMatchEx.
            Mostra("VerifyMatch", api.VerifyMatch(LerFIR(a), LerFIR(b), out confere, new UCBioAPI.Type.FIR_PAYLOAD()));
            Console.WriteLine("VerifyMatch confere: {0}", confere ? "sim" : "não");

            UCBioAPI.Type.MATCH_OPTION_0 opcao = new UCBioAPI.Type.MATCH_OPTION_0();
            Mostra("VerifyMatchEx", api.VerifyMatchEx(LerFIR(a), LerFIR(b), out confere, new UCBioAPI.Type.FIR_PAYLOAD(), opcao));
            Console.WriteLine("VerifyMatchEx confere: {0}", confere ? "sim" : "não");
        }

        static void Verificar(string guardado)
        {
            bool confere;
            // Verify takes a new reading from the opened device and compares it with the stored
            // FIR read from the file.
            Mostra("Verify", api.Verify(LerFIR(guardado), out confere, new UCBioAPI.Type.FIR_PAYLOAD()));
            Console.WriteLine("Verify confere: {0}", confere ? "sim" : "não");
        }

        static void Exportar(string arquivo)
        {
            UCBioAPI.Export export = new UCBioAPI.Export(api);
            UCBioAPI.Export.EXPORT_DATA dados;
            // Stops if the export fails; SIZE400 sets the template type of the exported blocks.
            if (Mostra("FIRToTemplate", export.FIRToTemplate(LerFIR(arquivo), out dados, UCBioAPI.Type.TEMPLATE_TYPE.SIZE400)) != UCBioAPI.Error.NONE) return;
            Console.WriteLine("exportado: {0} dedo(s), {1} amostra(s) por dedo, dedo padrão {2}", dados.FingerNum, dados.SamplesPerFinger, dados.DefaultFingerID);
            foreach (UCBioAPI.Export.FINGER_BLOCK dedo in dados.FingerInfo)
                Console.WriteLine("  dedo {0}: {1}", dedo.FingerID, string.Join(", ", dedo.Template.Select(t => t.Data.Length + " bytes")));

            UCBioAPI.Type.HFIR hImportado;
            // The exported data is imported back for VERIFY purpose, giving a handle that
            // VerifyMatch compares with the original text FIR; here the payload is null, unlike in
            // Comparar.
            if (Mostra("ImportDataToFIR", export.ImportDataToFIR(dados, UCBioAPI.Type.FIR_PURPOSE.VERIFY, out hImportado)) != UCBioAPI.Error.NONE) return;
            bool confere;
            UCBioAPI.Type.FIR_TEXTENCODE original = LerFIR(arquivo);
            Mostra("VerifyMatch", api.VerifyMatch(hImportado, original, out confere, null));
            Console.WriteLine("o importado confere com o original: {0}", confere ? "sim" : "não");
        }

        static void Auditoria()
        {
            UCBioAPI.Type.HFIR hFIR;
            if (Mostra("Capture", api.Capture(out hFIR)) != UCBioAPI.Error.NONE) return;
            UCBioAPI.Export.EXPORT_AUDIT_DATA auditoria;
            if (Mostra("AuditFIRToImage", new UCBioAPI.Export(api).AuditFIRToImage(hFIR, out auditoria)) != UCBioAPI.Error.NONE) return;
            Console.WriteLine("auditoria: {0} dedo(s), {1} amostra(s), imagem {2}x{3}", auditoria.FingerNum, auditoria.SamplesPerFinger, auditoria.ImageWidth, auditoria.ImageHeight);
            // Average treats each image byte as a number, and the format prints it with no
            // decimals, giving the mean byte value of each image.
            foreach (UCBioAPI.Export.AUDIT_DATA dedo in auditoria.AuditData)
                foreach (UCBioAPI.Export.IMAGE_DATA imagem in dedo.Image)
                    Console.WriteLine("  dedo {0}: {1} bytes de imagem, tom médio {2:0}", dedo.FingerID, imagem.Data.Length, imagem.Data.Average(b => (double)b));
        }

        /// <summary>
        /// A base de busca vive num arquivo: carregada no início de cada operação e salva quando muda.
        /// </summary>
        static void Busca(string[] args)
        {
            // args[0] is the base file and args[1] the subcommand; any further arguments depend on
            // the subcommand.
            string arquivo = args[0];
            UCBioAPI.FastSearch busca = new UCBioAPI.FastSearch(api);
            Mostra("InitEngine", busca.InitEngine());
            // A missing base file is not an error: the engine starts empty, and the first
            // subcommand that saves creates the file.
            if (File.Exists(arquivo)) Mostra("LoadDBFromFile", busca.LoadDBFromFile(arquivo));

            // Starts true so subcommands that change the base save it at the end; identificar,
            // contar and salvar clear it, and an unrecognised subcommand leaves it set.
            bool mudou = true;
            switch (args[1])
            {
                case "adicionar":
                    UCBioAPI.FastSearch.FP_INFO[] amostras;
                    // args[2] is the user ID and args[3] the FIR file; each FP_INFO entry returned
                    // is printed on its own line.
                    Mostra("AddFIR", busca.AddFIR(LerFIR(args[3]), uint.Parse(args[2]), out amostras));
                    foreach (UCBioAPI.FastSearch.FP_INFO a in amostras)
                        Console.WriteLine("  usuário {0}, dedo {1}, amostra {2}", a.ID, a.FingerID, a.SampleNumber);
                    break;
                case "identificar":
                    mudou = false;
                    int comparadas = 0;
                    UCBioAPI.FastSearch.CALLBACK_INFO_0 callback = new UCBioAPI.FastSearch.CALLBACK_INFO_0();
                    // The callback only counts how often the engine invokes it and always answers
                    // OK; the delegate captures comparadas, so the total is read after Identify
                    // returns.
                    callback.CallBackFunction = delegate (ref UCBioAPI.FastSearch.CALLBACK_PARAM_0 p, IntPtr u)
                    {
                        comparadas++;
                        return UCBioAPI.FastSearch.CALLBACK_RETURN.OK;
                    };
                    UCBioAPI.FastSearch.FP_INFO achado;
                    // The match is printed only when Identify returns NONE; any other result also
                    // sets falhou through Mostra.
                    if (Mostra("Identify", busca.Identify(LerFIR(args[2]), UCBioAPI.Type.FIR_SECURITY_LEVEL.NORMAL, out achado, callback)) == UCBioAPI.Error.NONE)
                        Console.WriteLine("identificado: usuário {0}, dedo {1}, amostra {2}", achado.ID, achado.FingerID, achado.SampleNumber);
                    Console.WriteLine("digitais comparadas: {0}", comparadas);
                    break;
                case "removerdedo":
                    // args[2] is the user ID and args[3] the finger number, parsed as a byte (0 to
                    // 255); the last argument is passed as 0.
                    Mostra("RemoveFp", busca.RemoveFp(uint.Parse(args[2]), byte.Parse(args[3]), 0));
                    break;
                case "removerusuario":
                    Mostra("RemoveUser", busca.RemoveUser(uint.Parse(args[2])));
                    break;
                case "contar":
                    mudou = false;
                    break;
                case "salvar":
                    mudou = false;
                    // Writes to the file named in args[2], not to the base file, so mudou is
                    // cleared and the base file keeps what was loaded.
                    Mostra("SaveDBToFile", busca.SaveDBToFile(args[2]));
                    break;
                case "limpar":
                    Mostra("ClearDB", busca.ClearDB());
                    break;
                case "carregar":
                    // mudou stays true, so whatever the engine holds after this load is saved
                    // under the base file name.
                    Mostra("LoadDBFromFile", busca.LoadDBFromFile(args[2]));
                    break;
            }

            uint quant;
            // Every subcommand ends by printing the count, which is all contar needs; the save
            // happens before the engine is terminated.
            Mostra("GetFpCount", busca.GetFpCount(out quant));
            Console.WriteLine("digitais na base: {0}", quant);
            if (mudou) Mostra("SaveDBToFile", busca.SaveDBToFile(arquivo));
            Mostra("TerminateEngine", busca.TerminateEngine());
        }

        static void Cartao(byte[] chave)
        {
            UCBioAPI.SmartCard cartao = new UCBioAPI.SmartCard(api);
            // Every block, sector and value call uses key A with the command-line key and the LED
            // mode read from the card wrapper.
            UCBioAPI.SmartCard.AUTH_MODE modo = UCBioAPI.SmartCard.AUTH_MODE.KEYA;
            UCBioAPI.SmartCard.LED_MODE led = cartao.GetLED();
            byte[] lido;
            Mostra("RFPowerOn", cartao.RFPowerOn());
            Mostra("ReadSerial", cartao.ReadSerial(out lido));
            Console.WriteLine("serial: {0}", Hexa(lido));

            // The text is exactly 16 ASCII bytes.
            byte[] bloco = System.Text.Encoding.ASCII.GetBytes("Bloco 1 setor 1!");
            Mostra("WriteBlock(1,1)", cartao.WriteBlock(1, 1, bloco, chave, modo, led));
            Mostra("ReadBlock(1,1)", cartao.ReadBlock(1, 1, out lido, chave, modo, led));
            Console.WriteLine("bloco: {0}", Hexa(lido));

            // Bytes 0 to 63 in order, so the read-back hex shows at a glance which positions came
            // back as written.
            byte[] setor = new byte[64];
            for (int i = 0; i < setor.Length; i++) setor[i] = (byte)i;
            Mostra("WriteSector(2)", cartao.WriteSector(2, setor, chave, modo, led));
            Mostra("ReadSector(2)", cartao.ReadSector(2, out lido, chave, modo, led));
            Console.WriteLine("setor: {0}", Hexa(lido));

            uint valor;
            // If each call acts as its name says, the value at sector 3, block 0 goes 100, 125,
            // then 120 for ReadValue; the raw block read after it shows how that value is stored.
            Mostra("PreValue(3,0,100)", cartao.PreValue(3, 0, 100, chave, modo, led));
            Mostra("IncrementValue(3,0,25)", cartao.IncrementValue(3, 0, 25, chave, modo, led));
            Mostra("DecrementValue(3,0,5)", cartao.DecrementValue(3, 0, 5, chave, modo, led));
            Mostra("ReadValue(3,0)", cartao.ReadValue(3, 0, out valor, chave, modo, led));
            Console.WriteLine("valor: {0}", valor);
            Mostra("ReadBlock(3,0)", cartao.ReadBlock(3, 0, out lido, chave, modo, led));
            Console.WriteLine("bloco de valor: {0}", Hexa(lido));
            Mostra("RFPowerOff", cartao.RFPowerOff());
        }

        static void Iso14443()
        {
            UCBioAPI.SmartCard cartao = new UCBioAPI.SmartCard(api);
            byte[] resposta;
            Mostra("RFPowerOn", cartao.RFPowerOn());
            // The calls follow the ISO 14443 activation order: request, select with anticollision,
            // RATS, PPS, one I-block, then DESELECT.
            Mostra("ReqA", cartao.ReqA(out resposta)); Console.WriteLine("ATQA: {0}", Hexa(resposta));
            Mostra("Select", cartao.Select(out resposta)); Console.WriteLine("UID e SAK: {0}", Hexa(resposta));
            Mostra("Rats", cartao.Rats(5, 1, out resposta)); Console.WriteLine("ATS: {0}", Hexa(resposta));
            Mostra("PpsRequest", cartao.PpsRequest(1, 0x11, 0x00, out resposta)); Console.WriteLine("PPS: {0}", Hexa(resposta));
            Mostra("BlockFormat", cartao.BlockFormat(0x0A, 1, new byte[] { 0x00, 0xA4, 0x04, 0x00, 0x00 }, out resposta)); Console.WriteLine("bloco I: {0}", Hexa(resposta));
            Mostra("Deselect", cartao.Deselect(1, out resposta)); Console.WriteLine("DESELECT: {0}", Hexa(resposta));
            // This ReqA bypasses Mostra because after DESELECT the card no longer answers a plain
            // REQA, so only the description is printed and falhou stays unchanged.
            Console.WriteLine("ReqA com o cartão parado: {0}", UCBioAPI.Error.GetErrorDescription(cartao.ReqA(out resposta)));
            // WUPA, unlike REQA, also wakes a halted card, so it gets an ATQA again.
            Mostra("WupA", cartao.WupA(out resposta)); Console.WriteLine("ATQA: {0}", Hexa(resposta));
            Mostra("TypeA_ActiveState", cartao.TypeA_ActiveState(out resposta)); Console.WriteLine("ativo: {0}", Hexa(resposta));
            // HaltA puts the card back into halt before the RF field is switched off.
            Mostra("HaltA", cartao.HaltA());
            Mostra("RFPowerOff", cartao.RFPowerOff());
        }
    }
}
