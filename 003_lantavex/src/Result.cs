/*
 * Maps the per-user result codes returned by the drivers to fixed message texts; GetMsg is the
 * only lookup and backs NativeDevice.AddResult and MakeResultMsg.
 */
using System.Collections.Generic;

namespace lantavex
{
    /// <summary>
    /// Códigos de resultado que os drivers devolvem por usuário, com o texto padrão de cada um.
    /// </summary>
    public static class Result
    {
        /// <summary>
        /// Keys must stay unique: a duplicate key in this initializer throws when the class is
        /// first used.
        /// </summary>
        private static readonly Dictionary<int, string> msgs = new Dictionary<int, string>()
        {
            { 0, "OK" },
            { 100, "Biometria: parametro invalido" },
            { 101, "Empregado: dado invalido" },
            { 104, "CPF invalido" },
            { 121, "Biometria: empregado nao cadastrado" },
            { 122, "Empregado: cartao invalido" },
            { 130, "Campo obrigatorio ausente" },
            { 134, "Campo do template ausente" },
            { 140, "Biometria: template invalido" },
            { 200, "Base cheia" },
            { 201, "Empregado: cartao ja utilizado" },
            { 202, "Biometria: base cheia" },
            { 301, "Biometria: digital ja cadastrada" },
            { 302, "Nenhum template para este modelo biometrico" },
            { 400, "Modelo biometrico nao suportado" },
            { 500, "Falha de comunicacao com o relogio" },
            { 600, "Falha ao incluir" },
            { 601, "Empregado: PIS invalido" },
            { 602, "Empregado: nome invalido" },
            { 603, "Empregado: ja cadastrado" },
            { 604, "Nenhum usuario" },
            { 700, "Falha ao excluir" },
            { 1500, "Operacao nao suportada" },
            { 1900, "REP sem empregador" },
            { 1901, "CPF nao cadastrado" },
        };

        /// <summary>Texto padrão do código; "Erro &lt;codigo&gt;" para um código sem texto.</summary>
        public static string GetMsg(int code)
        {
            string msg;
            // An unknown code falls back to a built text, e.g. 999 gives "Erro 999", so GetMsg
            // never returns null.
            if (msgs.TryGetValue(code, out msg))
                return msg;
            return "Erro " + code;
        }
    }
}
