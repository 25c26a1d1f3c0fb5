// Stand-in: o programa de console do stand-in do equipamento (stubs/Equipamento), uma catraca com módulo de rede e
// leitor biométrico simulados, escutando só em 127.0.0.1.
//
//   mono Equipamento.exe [-numero 0001] [-senha 100001] [-porta 5151] [-udp 32767] [-firmware 02.00.21]
//                        [-leitor N|C|S|V] [-latencia 1] [-usuarios 12620] [opções do leitor]
//
// Comandos digitados (uma pessoa na catraca):
//   cracha <numero> [periferico 1..7] [operacao] [pis]   apresenta um crachá: com o host logado envia o pedido de
//                                                        acesso (comando 6) e espera a resposta; sem host decide
//                                                        pela lista de usuários (LiberarUsuarios)
//   passa                                                a pessoa gira o braço liberado agora (status 1)
//   giro s|n                                             se o braço gira ao fim de uma liberação (padrão s)
//   registro <dd/MM/yyyy> <HH:mm[:ss]> <cracha> <fonte 1..7> <E|S|D|M> <s|n> [tipo 0..3]
//                                                        grava uma passagem com esses dados
//   relogio | registros | usuarios | senha               mostra o relógio, os registros, os usuários, a senha
//   desconectar                                          derruba o cliente TCP
//   bio <comando>                                        comando para o leitor biométrico
//   sair
using System;
using System.Collections.Generic;
using System.Threading;

namespace EquipamentoStandIn
{
    public static class Programa
    {
        public static int Main(string[] args)
        {
            Dictionary<string, string> opcoes = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (!args[i].StartsWith("-")) { Console.Error.WriteLine("opção inválida: " + args[i]); return 2; }
                opcoes[args[i].Substring(1).ToLowerInvariant()] = args[i + 1];
            }
            string v;
            Catraca catraca = new Catraca(opcoes.TryGetValue("numero", out v) ? v : "0001",
                opcoes.TryGetValue("porta", out v) ? int.Parse(v) : 5151,
                opcoes.TryGetValue("udp", out v) ? int.Parse(v) : 32767);
            if (opcoes.TryGetValue("senha", out v)) catraca.Senha = v;
            if (opcoes.TryGetValue("firmware", out v)) catraca.Firmware = v;
            if (opcoes.TryGetValue("latencia", out v)) catraca.Latencia = int.Parse(v);
            if (opcoes.TryGetValue("usuarios", out v)) catraca.CapacidadeUsuarios = int.Parse(v);
            char tipo = opcoes.TryGetValue("leitor", out v) ? char.ToUpperInvariant(v[0]) : 'N';
            if (tipo != 'N')
            {
                catraca.Leitor = Leitor.Criar(tipo, opcoes);
                if (catraca.Leitor == null) { Console.Error.WriteLine("leitor desconhecido: " + tipo); return 2; }
            }
            catraca.Saida = Console.Out;
            catraca.Iniciar();

            string linha;
            while ((linha = Console.ReadLine()) != null)
            {
                if (linha.Trim() == "sair") break;
                catraca.Executar(linha);
            }
            if (linha == null) Thread.Sleep(Timeout.Infinite);
            catraca.Parar();
            return 0;
        }
    }
}
