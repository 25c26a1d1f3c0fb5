// Stand-in: parte do stand-in do equipamento (stubs/Equipamento). Cria o leitor do tipo escolhido pela opção -leitor.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace EquipamentoStandIn
{
    public static class Leitores
    {
        /// <summary>
        /// Cria o leitor do tipo dado ('C', 'S', 'V'); null para 'N' (sem leitor).
        /// opcoes: as opções da linha de comando, sem o '-' (ex.: opcoes["firmwareleitor"]).
        /// Para o Virdi, -firmwareleitor (hexadecimal) escolhe o firmware: 263207 é o protocolo novo,
        /// 263206 pede atualização; o padrão é um firmware do protocolo antigo.
        /// </summary>
        public static Leitor Criar(char tipo, IDictionary<string, string> opcoes)
        {
            switch (char.ToUpperInvariant(tipo))
            {
                case 'C':
                    return new LeitorCama();
                case 'S':
                    return new LeitorSuprema();
                case 'V':
                    string firmware;
                    if (opcoes != null && opcoes.TryGetValue("firmwareleitor", out firmware))
                        return new LeitorVirdi(int.Parse(firmware, NumberStyles.HexNumber));
                    return new LeitorVirdi(LeitorVirdi.FIRMWARE_ANTIGO);
            }
            return null;
        }
    }
}
