using Newtonsoft.Json.Linq;

namespace lantavex
{
    /// <summary>
    /// Base dos drivers dos relógios Topdata (SDK Sdk_Inner_Rep): o CPF do responsável e a chave de comunicação
    /// vêm dos parâmetros do equipamento ("cpf" e "chave").
    /// </summary>
    public abstract class Topdata : NativeDevice
    {
        /// <summary>Retornos do SDK: ainda aguardando a resposta do relógio, e erro.</summary>
        public static int AGUARDANDO, ERRO;

        protected string cpf, chave;

        /// <summary>Situação do papel da impressora, pelo índice que o relógio informa.</summary>
        protected string[] status_printer = { "Papel OK", "Pouco papel", "Sem papel" };

        public Topdata(JObject c) : base(c)
        {
            if (c.ContainsKey("cpf")) cpf = c.GetValue("cpf").ToString();
            if (c.ContainsKey("chave")) chave = c.GetValue("chave").ToString();
        }
    }
}
