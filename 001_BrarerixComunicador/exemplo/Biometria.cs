/*
 * Runs the example host's biometric command-line operations against an Equipamento. Each operation
 * takes its arguments from the shared queue in command-line order, and the method reports whether
 * it recognised the operation name. The read operations print the byte count of each template
 * through Mostrar and can save one Base64 string per line. The write operations read that same
 * file layout back, so a file saved by lertemplates can be given to gravartemplates. Export
 * watches a file beside the assembly and reports it when its write time changes.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Brarerix.Comunicador.Exemplo
{
    /// <summary>
    /// Operações biométricas do host de exemplo (gerenciador biométrico, exportação e templates por usuário).
    /// Templates: Base64 de N x [índice do dedo][498 bytes], um por linha no arquivo; "-" é o crachá vazio.
    /// </summary>
    static class Biometria
    {
        /// <summary>
        /// Executa a operação biométrica; false quando a operação não é biométrica.
        /// </summary>
        internal static bool Executar(Equipamento equipamento, string operacao, Queue<string> fila, out int retorno)
        {
            string cracha, arquivo;
            string[] templates;
            // Each case dequeues exactly its own arguments, in order, because Program's loop reads
            // the next operation name from the same queue.
            switch (operacao)
            {
                case "gerenciador":
                    retorno = equipamento.GerenciadorBiometrico();
                    return true;
                case "exportar":
                    // The file is looked up in the directory of the assembly that defines
                    // Equipamento; this code only observes it and never writes it.
                    string exportadas = Path.Combine(Path.GetDirectoryName(typeof(Equipamento).Assembly.Location), "DigitaisExportadas.bin");
                    // When the file is absent, MinValue serves as the previous time, so a file
                    // that appears during the export counts as written.
                    DateTime antes = File.Exists(exportadas) ? File.GetLastWriteTime(exportadas) : DateTime.MinValue;
                    // Only the argument "1" gives true; "0" or any other text gives false.
                    retorno = equipamento.ExportarDigitais(fila.Dequeue() == "1");
                    if (File.Exists(exportadas) && File.GetLastWriteTime(exportadas) != antes)
                        Console.WriteLine("arquivo escrito: {0} ({1} bytes)", exportadas, new FileInfo(exportadas).Length);
                    return true;
                case "ativarbio":
                    retorno = equipamento.AtivarGerencimentoBiometrico();
                    return true;
                case "desativarbio":
                    retorno = equipamento.DesativarGerencimentoBiometrico();
                    return true;
                case "listarbio":
                    KeyValuePair<string, string>[] lista;
                    retorno = equipamento.ListarUsuariosBiometria(out lista);
                    // When lista is null nothing is printed, but the return code is still passed
                    // back for Program to show.
                    if (lista != null)
                        foreach (KeyValuePair<string, string> par in lista)
                            Console.WriteLine("crachá {0}: {1} digitais", par.Key, par.Value);
                    return true;
                case "lertemplates":
                    cracha = Program.Nome(fila.Dequeue());
                    // An output path of "-" means print only (see Mostrar).
                    arquivo = fila.Dequeue();
                    retorno = equipamento.LerTemplatesUsuario(cracha, out templates);
                    Mostrar(templates, arquivo);
                    return true;
                case "lertemplatesc":
                    cracha = Program.Nome(fila.Dequeue());
                    arquivo = fila.Dequeue();
                    string concatenados;
                    int quantidade;
                    // This overload yields one concatenated string plus a count. It is wrapped in
                    // a one-element array, so Mostrar prints a single byte total for all fingers.
                    retorno = equipamento.LerTemplatesUsuario(cracha, out concatenados, out quantidade);
                    Console.WriteLine("{0} digitais", quantidade);
                    Mostrar(concatenados == null ? null : new string[] { concatenados }, arquivo);
                    return true;
                case "gravartemplates":
                    cracha = Program.Nome(fila.Dequeue());
                    // Each line of the file is one template, the same layout that Mostrar writes.
                    templates = File.ReadAllLines(fila.Dequeue());
                    // The array is passed by ref, so the method may replace it, but the returned
                    // array is not used here.
                    retorno = equipamento.GravarTemplatesUsuario(cracha, ref templates);
                    return true;
                case "gravartemplatesc":
                    cracha = Program.Nome(fila.Dequeue());
                    // Trim drops the line break that a file saved by Mostrar ends with, along with
                    // any surrounding whitespace, before the concatenated Base64 is sent.
                    retorno = equipamento.GravarTemplatesUsuario(cracha, File.ReadAllText(fila.Dequeue()).Trim());
                    return true;
                case "excluirtemplates":
                    retorno = equipamento.ExcluirTemplatesUsuario(Program.Nome(fila.Dequeue()));
                    return true;
            }
            // Returning false with -1 lets Program print its unknown-operation message.
            retorno = -1;
            return false;
        }

        /// <summary>
        /// Mostra quantos bytes tem cada template e, quando o arquivo não é "-", grava um Base64 por linha.
        /// </summary>
        private static void Mostrar(string[] templates, string arquivo)
        {
            if (templates == null)
            {
                Console.WriteLine("nenhum template");
                return;
            }
            foreach (string t in templates)
                Console.WriteLine("template: {0} bytes", Convert.FromBase64String(t).Length);
            if (arquivo != "-")
            {
                File.WriteAllLines(arquivo, templates);
                // The size is read back from disk after the write.
                Console.WriteLine("arquivo escrito: {0} ({1} bytes)", arquivo, new FileInfo(arquivo).Length);
            }
        }
    }
}
