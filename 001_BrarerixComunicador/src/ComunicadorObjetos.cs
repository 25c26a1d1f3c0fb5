using Brarerix.LogEventos;

namespace Brarerix.Comunicador
{
    /// <summary>
    /// Objetos compartilhados pelas classes do comunicador.
    /// </summary>
    class ComunicadorObjetos
    {
        private Log logEventos;
        private Comunicador comunicador;
        private ListaComandosProtocolo listaComandos;
        private LeitorBio tipoLeitorBio = LeitorBio.Nenhum;

        /// <summary>
        /// Construtor da classe.
        /// </summary>
        /// <param name="comunicador">Comunicador dono dos objetos</param>
        public ComunicadorObjetos(Comunicador comunicador)
        {
            this.comunicador = comunicador;
            logEventos = new Log();
            listaComandos = new ListaComandosProtocolo();
        }

        /// <summary>
        /// Log de eventos do comunicador.
        /// </summary>
        public Log LogEventos
        {
            get { return logEventos; }
        }

        /// <summary>
        /// Comunicador dono dos objetos.
        /// </summary>
        public Comunicador Comumicador
        {
            get { return comunicador; }
        }

        /// <summary>
        /// Lista dos comandos do protocolo.
        /// </summary>
        public ListaComandosProtocolo ListaComandos
        {
            get { return listaComandos; }
        }

        /// <summary>
        /// Tipo do leitor biométrico do equipamento em uso.
        /// </summary>
        public LeitorBio TipoLeitorBio
        {
            get { return tipoLeitorBio; }
            set { tipoLeitorBio = value; }
        }
    }

    /// <summary>
    /// Definições globais do comunicador.
    /// </summary>
    static class ComunicadorDefs
    {
        /// <summary>
        /// Configurações lidas do arquivo Comunicador.ini.
        /// </summary>
        public static ComunicadorConfig Config = new ComunicadorConfig();

        /// <summary>
        /// Delegate para alterar o texto de um controle a partir de outra thread.
        /// </summary>
        public delegate void SetaTextoDelegate(System.Windows.Forms.Control controle, string texto);
    }
}
