/*
 * Command-line example host that registers one equipment from the first four arguments and treats
 * the remaining arguments as a queue of operations, each followed by its own arguments.
 * List-management operations and waiting run without a connection. Every other operation first
 * connects lazily through Conectar, whose result is cached in codigoConexao, and falls through to
 * Biometria.Executar for biometric names. The "responder" operation stores a canned reply in
 * static fields, which the SolicitarAcesso event handler sends whenever an access request arrives.
 * ComArquivos snapshots a folder's write times so it can list the files that an operation created
 * or changed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Brarerix.Comunicador.Exemplo
{
    /// <summary>
    /// Host de exemplo do comunicador: cria o Comunicador, inicializa, assina os quatro eventos, adiciona o equipamento,
    /// conecta quando uma operação precisa do equipamento, executa as operações da linha de comando e desconecta.
    /// Uso: Exemplo.exe numero ip porta senha operacao [argumentos] [operacao [argumentos]]...
    /// </summary>
    class Program
    {
        static Comunicador comunicador;
        /// <summary>
        /// Stays null when AdicionarEquipamento returns a negative index.
        /// </summary>
        static Equipamento equipamento;
        static string senha;
        /// <summary>
        /// -1 means no attempt yet. Any other value is the result of the one attempt already made,
        /// and Conectar returns it without contacting the device again.
        /// </summary>
        static int codigoConexao = -1;
        /// <summary>
        /// These fields are set by "responder" and read by SolicitarAcesso; while linha1Resposta is
        /// null, requests are only logged.
        /// </summary>
        static int acaoResposta, exigeBioResposta, tempoResposta;
        static string linha1Resposta, linha2Resposta;

        [STAThread]
        static int Main(string[] args)
        {
            // The four fixed arguments are number, ip, port and password. With exactly four, the
            // equipment is still initialised and added, but no operation runs.
            if (args.Length < 4)
            {
                Console.WriteLine("Uso: Exemplo.exe numero ip porta senha operacao [argumentos]...");
                return 1;
            }

            comunicador = new Comunicador();
            comunicador.OnDesconecta += (numero, indice) => Console.WriteLine("evento OnDesconecta: equipamento {0}, indice {1}", numero, indice);
            comunicador.OnExcecao += (classe, mensagem) => Console.WriteLine("evento OnExcecao: {0}: {1}", classe, mensagem);
            comunicador.OnSolicitarAcesso += SolicitarAcesso;
            comunicador.OnStatusAcesso += (numero, indice, status) => Console.WriteLine("evento OnStatusAcesso: equipamento {0}, indice {1}, status {2}", numero, indice, status);

            string log = "";
            // Arguments are evaluated left to right, so Inicializar fills log before log is read
            // for printing.
            Console.WriteLine("Inicializar: {0} (log {1})", comunicador.Inicializar(ref log), log);

            int indiceEquipamento;
            // short.Parse rejects ports above 32767, for example 40000.
            Console.WriteLine("AdicionarEquipamento({0}, {1}, {2}): {3}", args[0], args[1], args[2],
                comunicador.ListaEquipamentos.AdicionarEquipamento(args[0], args[1], short.Parse(args[2]), out indiceEquipamento));
            if (indiceEquipamento >= 0)
                equipamento = comunicador.ListaEquipamentos[indiceEquipamento];
            senha = args[3];

            // The queue starts with all the arguments; the four fixed ones are then dropped so
            // that the first Dequeue gives an operation name.
            Queue<string> fila = new Queue<string>(args);
            for (int i = 0; i < 4; i++)
                fila.Dequeue();

            while (fila.Count > 0)
            {
                string operacao = fila.Dequeue();
                Console.WriteLine("{0}: {1}", operacao, Executar(operacao, fila));
                // A positive connection code ends the loop, and any remaining operations are
                // skipped.
                if (codigoConexao > 0)
                    break;
            }

            // Disconnects only if the equipment is still connected, so a run that ended with
            // "desconectar" does not disconnect twice.
            if (equipamento != null && equipamento.Status == StatusEquipamento.Conectado)
                Console.WriteLine("Desconectar: {0}", equipamento.Desconectar());

            Thread.Sleep(300);
            return 0;
        }

        static int Conectar()
        {
            // Only the first call reaches the equipment; later calls reuse the cached code.
            if (codigoConexao == -1)
            {
                codigoConexao = equipamento.Conectar(senha);
                Console.WriteLine("Conectar: {0}", codigoConexao);
            }
            return codigoConexao;
        }

        static int Executar(string operacao, Queue<string> fila)
        {
            int indice, dia, mes, ano, hora, minuto, segundo;
            string texto;

            // These operations run without a connection.
            switch (operacao)
            {
                case "inicializar":
                    texto = "";
                    return comunicador.Inicializar(ref texto);
                case "adicionar":
                    string numero = fila.Dequeue(), ip = fila.Dequeue();
                    return comunicador.ListaEquipamentos.AdicionarEquipamento(numero, ip, short.Parse(fila.Dequeue()), out indice);
                case "remover":
                    // The index is passed on unchecked, so an unknown number reaches
                    // RemoverEquipamento as whatever IndiceEquipamento returned.
                    return comunicador.ListaEquipamentos.RemoverEquipamento(comunicador.ListaEquipamentos.IndiceEquipamento(fila.Dequeue()));
                case "indice":
                    return comunicador.ListaEquipamentos.IndiceEquipamento(fila.Dequeue());
                case "quantidade":
                    return comunicador.ListaEquipamentos.QuantidadeEquipamentos;
                case "localizar":
                    int retorno = comunicador.LocalizarEquipamentos(out texto);
                    Console.WriteLine(texto);
                    return retorno;
                case "aguardar":
                    // The argument is in seconds: "3" sleeps 3000 ms, and events keep printing in
                    // the meantime.
                    Thread.Sleep(int.Parse(fila.Dequeue()) * 1000);
                    return 0;
                case "conectar":
                    return Conectar();
            }

            // Every later name, including unknown ones, triggers a connection attempt. A nonzero
            // code is returned in place of the operation's result.
            if (Conectar() != 0)
                return codigoConexao;

            switch (operacao)
            {
                case "desconectar":
                    // Resetting the cache makes the next operation that needs the equipment
                    // connect again.
                    codigoConexao = -1;
                    return equipamento.Desconectar();
                case "obterdatahora":
                    int resultado = equipamento.ObterDataHora(out dia, out mes, out ano, out hora, out minuto, out segundo);
                    Console.WriteLine("{0:00}/{1:00}/{2:00} {3:00}:{4:00}:{5:00}", dia, mes, ano, hora, minuto, segundo);
                    return resultado;
                case "ajustardatahora":
                    // Date (dd/MM/yy) and time (HH:mm:ss) arrive as two arguments joined by a
                    // space; the two-digit year becomes a full year in data.Year.
                    DateTime data = DateTime.ParseExact(fila.Dequeue() + " " + fila.Dequeue(), "dd/MM/yy HH:mm:ss", CultureInfo.InvariantCulture);
                    return equipamento.AjustarDataHora(data.Day, data.Month, data.Year, data.Hour, data.Minute, data.Second);
                case "responder":
                    // There are six arguments: action, biometric flag, two display lines, time,
                    // and finally the seconds to stay in this operation.
                    acaoResposta = int.Parse(fila.Dequeue());
                    exigeBioResposta = int.Parse(fila.Dequeue());
                    linha1Resposta = fila.Dequeue();
                    linha2Resposta = fila.Dequeue();
                    tempoResposta = int.Parse(fila.Dequeue());
                    // Access requests that arrive during this sleep are answered by
                    // SolicitarAcesso with the values stored above.
                    Thread.Sleep(int.Parse(fila.Dequeue()) * 1000);
                    return 0;
                case "liberar":
                    return equipamento.LiberarAcesso(int.Parse(fila.Dequeue()), fila.Dequeue(), fila.Dequeue(), int.Parse(fila.Dequeue()));
                case "coletar":
                    // The folder is dequeued first. The name and flag are dequeued inside the
                    // lambda, which ComArquivos calls once after its snapshot, so the command-line
                    // order is still folder, name, flag.
                    return ComArquivos(fila.Dequeue(), pasta => equipamento.ColetarRegistros(pasta, Nome(fila.Dequeue()), fila.Dequeue() == "1"));
                case "recuperar":
                    return ComArquivos(fila.Dequeue(), pasta =>
                    {
                        string nome = Nome(fila.Dequeue());
                        // Dates use the day/month/year pattern; index 2 is the year, 1 the month
                        // and 0 the day, passed in that year-month-day order.
                        string[] inicio = fila.Dequeue().Split('/'), fim = fila.Dequeue().Split('/');
                        return equipamento.RecuperarRegistros(pasta, nome, int.Parse(inicio[2]), int.Parse(inicio[1]), int.Parse(inicio[0]),
                            int.Parse(fim[2]), int.Parse(fim[1]), int.Parse(fim[0]), fila.Dequeue() == "1");
                    });
                case "atualizar":
                    string pastaAtualizacao = fila.Dequeue();
                    return equipamento.AtualizarEquipamento(pastaAtualizacao, fila.Dequeue() == "1");
                case "espelho":
                    return ComArquivos(fila.Dequeue(), pasta => equipamento.GerarEspelhoMT(pasta, fila.Dequeue() == "1"));
                case "formatar":
                    return equipamento.FormatarEquipamento();
            }

            // Biometric names reach this point only after a successful connection.
            int retornoBio; // biometria: operações de exemplo/Biometria.cs
            if (Biometria.Executar(equipamento, operacao, fila, out retornoBio))
                return retornoBio;
            Console.WriteLine("Operação desconhecida: {0}", operacao);
            return -1;
        }

        /// <summary>
        /// "-" na linha de comando é o nome (ou o crachá) vazio.
        /// </summary>
        internal static string Nome(string argumento)
        {
            return argumento == "-" ? "" : argumento;
        }

        /// <summary>
        /// Executa a operação e mostra os arquivos que ela criou ou alterou na pasta.
        /// </summary>
        static int ComArquivos(string pasta, Func<string, int> operacao)
        {
            // If the folder does not exist yet, the snapshot is empty and every file found
            // afterwards counts as new.
            Dictionary<string, DateTime> antes = new Dictionary<string, DateTime>();
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta))
                    antes[arquivo] = File.GetLastWriteTime(arquivo);

            int retorno = operacao(pasta);

            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta))
                    if (!antes.ContainsKey(arquivo) || antes[arquivo] != File.GetLastWriteTime(arquivo))
                        Console.WriteLine("arquivo escrito: {0} ({1} bytes)", arquivo, new FileInfo(arquivo).Length);
            return retorno;
        }

        static void SolicitarAcesso(string numeroEquipamento, int indiceEquipamento, string numeroCracha, int periferico, int operacao, string dataHora, string crachaMestre, ref byte[] template)
        {
            Console.WriteLine("evento OnSolicitarAcesso: equipamento {0}, indice {1}, cracha {2}, periferico {3}, operacao {4}, data/hora {5}, cracha mestre {6}, template {7} bytes",
                numeroEquipamento, indiceEquipamento, numeroCracha, periferico, operacao, dataHora, crachaMestre, template == null ? 0 : template.Length);

            // The reply goes to the equipment at the index carried by the event, which need not be
            // the static equipamento.
            if (linha1Resposta != null)
                Console.WriteLine("ResponderSolicitacaoAcesso: {0}", comunicador.ListaEquipamentos[indiceEquipamento].ResponderSolicitacaoAcesso(
                    acaoResposta, exigeBioResposta, linha1Resposta, linha2Resposta, tempoResposta));
        }
    }
}
