/*
 * Holds named integer codes for configuration settings; each name prefix, such as GRAVARREGISTRO_,
 * MEMORIACHEIA_ or PERIFERICO_, groups the alternatives of one setting, so callers can pass and
 * compare names instead of bare numbers.
 */
namespace Brarerix.Comunicador
{
    /// <summary>
    /// Has no state or methods, and with no access modifier it is internal, so only this assembly
    /// sees these codes; as const values they are copied into the using code at compile time.
    /// </summary>
    static class ValorConfiguracaoMemoria
    {

        public const int LAYOUT_PADRAOEQUIPAMENTO = 1;

        public const int VALOR_SIM = 1;

        public const int VALOR_NAO = 0;

        /// <summary>
        /// Codes in this group start at 1, so 0 has no name here.
        /// </summary>
        public const int EXIGEBIO_LISTA = 1;

        public const int EXIGEBIO_REMOTO = 2;

        public const int SENTIDOENTRADA_HORARIO = 0;

        public const int SENTIDOENTRADA_ANTIHORARIO = 1;

        public const int LIBERARUSR_CADASTRADOS = 1;

        public const int LIBERARUSR_NAOCADASTRADOS = 0;

        /// <summary>
        /// Record-writing codes run from 0 to 3, with 3 meaning no record is written.
        /// </summary>
        public const int GRAVARREGISTRO_TODOS = 0;

        public const int GRAVARREGISTRO_BLOQUEADOS = 1;

        public const int GRAVARREGISTRO_LIBERADOS = 2;

        public const int GRAVARREGISTRO_NAOGRAVAR = 3;

        public const int MANTERBRACOLIBERADO_DESATIVADO = 0;

        public const int MANTERBRACOLIBERADO_ENTRADA = 1;

        public const int MANTERBRACOLIBERADO_SAIDA = 2;

        public const int MANTERBRACOLIBERADO_AMBOS = 3;

        public const int MEMORIACHEIA_NAOREGISTRAR = 0;

        public const int MEMORIACHEIA_BLOQUEAR = 1;

        public const int MEMORIACHEIA_SOBRESCREVER = 2;

        public const int APOSTIMEOUT_LIBERAR = 0;

        public const int APOSTIMEOUT_BLOQUEAR = 1;

        public const int TIPOLEITOR_INFRAVERMELHO = 0;

        public const int TIPOLEITOR_PROXIMIDADE = 1;

        public const int TIPOCODIGOCRACHA_25 = 0;

        public const int TIPOCODIGOCRACHA_39 = 1;

        public const int TIPOCODIGOCRACHA_25C = 2;

        public const int TIPOCODIGOCRACHA_ABA = 3;

        public const int TIPOCODIGOCRACHA_WI = 4;

        /// <summary>
        /// Check-digit codes start at 1, so 0 has no name here.
        /// </summary>
        public const int DIGITOVERIFICADOR_MODULO10 = 1;

        public const int DIGITOVERIFICADOR_MODULO101 = 2;

        public const int DIGITOVERIFICADOR_MODULO11 = 3;

        public const int DIGITOVERIFICADOR_MODULO111 = 4;

        /// <summary>
        /// Peripheral codes run from 1 to 6 with no gaps.
        /// </summary>
        public const int PERIFERICO_ENTRADASAIDA = 1;

        public const int PERIFERICO_ENTRADA = 2;

        public const int PERIFERICO_SAIDA = 3;

        public const int PERIFERICO_SAIDAENTRADA = 4;

        public const int PERIFERICO_AUTOMATICO = 5;

        public const int PERIFERICO_PERGUNTA = 6;
    }
}
