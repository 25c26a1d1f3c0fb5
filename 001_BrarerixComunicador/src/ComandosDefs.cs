/*
 * Holds the byte codes of the commands exchanged with the equipment, grouped into data, access and
 * collection commands, plus protocol and firmware constants. Each code is written in hex, with its
 * decimal value in the comment beside it.
 */
using System;



namespace Brarerix.Comunicador
{
    class ComandosDefs
    {
        internal const byte PROTOCOLO_CATRACA = 0x00;
        internal const String VERSAO_FIRMWARE_COM_SEGUNDO = "01.03.00";
        internal const byte COMUNICACAO_SUPORTA_SEGUNDO = 0x01;                               
 
        internal const byte CMD_DADOS_SAUDACAO = (0x00); //(0)
        internal const byte CMD_DADOS_LOGIN = (0x01); //(1)
        internal const byte CMD_DADOS_LOGOUT = (0x02); //(2)
        internal const byte CMD_DADOS_CONEXAOATIVA = (0x03); //(3)
        internal const byte CMD_DADOS_CONEXAOATIVA_BIO = (0x33); //(51)
        internal const byte CMD_DADOS_GRAVABLOCO = (0x04); //(4) 
        internal const byte CMD_DADOS_LEBLOCO = (0x05); //(5)    
        internal const byte CMD_DADOS_AJUSTADATA = (0x08);// (8)
        internal const byte CMD_DADOS_OBTEMDATA = (0x09); //(9)
        internal const byte CMD_DADOS_USUARIOS = (0x0a); //(10)
        internal const byte CMD_DADOS_CONFIGURACAO = (0x0B); //(11)
        internal const byte CMD_DADOS_FORMATAR = (0x12); //(18)

        /// <summary>
        /// The access codes are not consecutive: request is 6, status 7 and release 17.
        /// </summary>
        internal const byte CMD_ACESSO_SOLICITACAO = (0x06); //(6)
        internal const byte CMD_ACESSO_LIBERACAO = (0x11); // (17)
        internal const byte CMD_ACESSO_STATUS = (0x07); //(7)

        /// <summary>
        /// Three consecutive codes, 12 to 14, named for starting a collection, reading a collection
        /// block and finishing it.
        /// </summary>
        internal const byte CMD_DADOS_INICIAR_COLETA = (0x0C); //(12)
        internal const byte CMD_DADOS_LERBLOCO_COLETA = (0x0D); //(13)
        internal const byte CMD_DADOS_FINALIZAR_COLETA = (0x0E); //(14)
        
    }
}
