/*
 * Loads the communicator settings from an INI file beside the running assembly, through an IniFile
 * held for the object's lifetime. The constructor sets in-memory defaults. It then either seeds a
 * missing file with them or loads the log size and folder from an existing one, and in both cases
 * reads the network search address and port. Some getters go back to the file on every access,
 * passing the matching field as the default. The rest return values fixed at construction or by
 * SetLatencia.
 */
using System.Reflection;
using Brarerix.Util;

namespace Brarerix.Comunicador
{
    /// <summary>
    /// Classe responsável por pegar as configurações existentes no arquivo de configuração
    /// </summary>
    class ComunicadorConfig
    {
        const string NOME_ARQUIVO_CONFIGURACAO = "Comunicador.ini";
        const string LOG_SECAO = "LOG";
        const string LOG_CHAVE_PASTA = "Pasta";
        const string LOG_CHAVE_PASTAMONITOR = "SavarLogMonitor";
        const string LOG_CHAVE_TAMMAXIMO = "TamMaximo";

        const string DEBUG_SECAO = "DEBUG";
        const string DEBUG_CHAVE_ATIVO = "Ativo";

        const string GERAL_SECAO = "GERAL";
        const string GERAL_CHAVE_ESPELHO = "Espelho";        

        const string REDE_SECAO = "REDE";
        const string REDE_CHAVE_ENDERECOBUSCA = "EnderecoBusca";
        const string REDE_CHAVE_PORTABUSCA = "PortaBusca";


        IniFile arqConfiguracao;
        string pastaLog;
        string pastaLogMonitor = "";
        int tamMaximoLog;
        bool debugAtivo;
        string equipamentoEspelho = "";
        /// <summary>
        /// These timing values, in milliseconds, are used until SetLatencia replaces them; they are
        /// never read from the file.
        /// </summary>
        int tempoTimeoutConfirmarRecebimento = 3000;
        int tempoEsperaRespostaBio = 5000; 
        int tempoReenvioComando = 1500;
        string enderecoBusca = "255.255.255.255";
        int portaBusca = 0;


        public string PastaLog
        {
            get { return arqConfiguracao.IniReadValue(LOG_SECAO, LOG_CHAVE_PASTA, pastaLog); }
        }

        public string PastaLogMonitor
        {
            // Read from the DEBUG section under the SavarLogMonitor key, not from the LOG section.
            get { return arqConfiguracao.IniReadValue(DEBUG_SECAO, LOG_CHAVE_PASTAMONITOR, pastaLogMonitor); }
        }

        public bool DebugAtivo
        {
            get { return arqConfiguracao.IniReadValue(DEBUG_SECAO, DEBUG_CHAVE_ATIVO, debugAtivo); }
        }

        public string EquipamentoEspelho
        {
            get 
            { 
                // Stores what was read, so a later get passes the last value seen as its default.
                // The setter writes only to the file, and the field catches up on the next get.
                equipamentoEspelho = arqConfiguracao.IniReadValue(GERAL_SECAO, GERAL_CHAVE_ESPELHO, equipamentoEspelho);
                return  equipamentoEspelho; 
            }
            set { arqConfiguracao.IniWriteValue(GERAL_SECAO, GERAL_CHAVE_ESPELHO, value); }
        }

        /// <summary>
        /// Endereço para onde é enviada a busca dos módulos de rede (lido uma vez, ao criar a configuração).
        /// </summary>
        public string EnderecoBusca
        {
            get { return enderecoBusca; }
        }

        /// <summary>
        /// Porta UDP dos módulos de rede; 0 quando não informada (lida uma vez, ao criar a configuração).
        /// </summary>
        public int PortaBusca
        {
            get { return portaBusca; }
        }

        public int TamMaximoLog
        {
            get { return tamMaximoLog; }
            set { tamMaximoLog = value; }
        }

        public int TempoTimeoutConfirmarRecebimento
        {
            get { return tempoTimeoutConfirmarRecebimento; }
            set { tempoTimeoutConfirmarRecebimento = value; }
        }

        public int TempoReenvioComando
        {
            get { return tempoReenvioComando; }
        }

        public int TempoEsperaRespostaBio
        {
            get { return tempoEsperaRespostaBio; }
        }
        /// <summary>
        /// Construtor da classe, pegando as configurações existentes no arquivo de configuração
        /// </summary>
        public ComunicadorConfig()
        {
            AtribuirValoresDefault();

            // Built with a backslash so the file sits beside the assembly, independent of the
            // working directory.
            string nomeCaminhoArquivoConfiguracao = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + ComunicadorConfig.NOME_ARQUIVO_CONFIGURACAO;
            // Existence is checked before any write, so the first-run decision reflects the file
            // as it was found.
            bool arquivoExiste = System.IO.File.Exists(nomeCaminhoArquivoConfiguracao);

            arqConfiguracao = new IniFile(nomeCaminhoArquivoConfiguracao);

            if (!arquivoExiste)
            {
                // On first run the file is seeded with the defaults; PortaBusca is not written, so
                // it stays 0 until that key is added.
                arqConfiguracao.IniWriteValue(ComunicadorConfig.LOG_SECAO, ComunicadorConfig.LOG_CHAVE_PASTA, pastaLog);
                arqConfiguracao.IniWriteValue(ComunicadorConfig.LOG_SECAO, ComunicadorConfig.LOG_CHAVE_TAMMAXIMO, tamMaximoLog);
                arqConfiguracao.IniWriteValue(ComunicadorConfig.DEBUG_SECAO, ComunicadorConfig.DEBUG_CHAVE_ATIVO, debugAtivo);
                arqConfiguracao.IniWriteValue(ComunicadorConfig.REDE_SECAO, ComunicadorConfig.REDE_CHAVE_ENDERECOBUSCA, enderecoBusca);
            }
            else
            {
                debugAtivo = false;
                // int.TryParse sets the out value to 0 when parsing fails, so TamMaximo=abc gives
                // 0 rather than 5; the string default only matters when IniReadValue returns it.
                int.TryParse(arqConfiguracao.IniReadValue(LOG_SECAO, LOG_CHAVE_TAMMAXIMO, "5"), out tamMaximoLog);
                pastaLog = arqConfiguracao.IniReadValue(LOG_SECAO, LOG_CHAVE_PASTA, pastaLog);
            }

            // Runs for both branches; on first run this reads back the address just written. A
            // port that fails to parse becomes 0, the same as not configured.
            enderecoBusca = arqConfiguracao.IniReadValue(REDE_SECAO, REDE_CHAVE_ENDERECOBUSCA, enderecoBusca);
            int.TryParse(arqConfiguracao.IniReadValue(REDE_SECAO, REDE_CHAVE_PORTABUSCA, "0"), out portaBusca);
        }

        internal void SetLatencia(int tempoLatencia)
        {
            // Example: 2000 gives timeout 2000, biometric wait 5000 and resend 1000. Any other
            // value, say 4000, gives timeout 4000, wait 9000 and a fixed resend of 3500.
            if (tempoLatencia == 2000)
            {//2 segundos
                tempoTimeoutConfirmarRecebimento = tempoLatencia;
                tempoEsperaRespostaBio = 5000;
                tempoReenvioComando = tempoLatencia / 2;
            }
            else
            {
                tempoTimeoutConfirmarRecebimento = tempoLatencia;
                tempoEsperaRespostaBio = 9000;
                tempoReenvioComando = 3500;

            }
        }

        /// <summary>
        /// Atribui os valores padrão das configurações, dependendo da ausência de valor no arquivo de configuração
        /// </summary>
        private void AtribuirValoresDefault()
        {
            // The log folder defaults to the assembly folder with a trailing backslash.
            pastaLog = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";
            tamMaximoLog = 5;            
            debugAtivo = false;
        }
    }
}
