/*
 * Tests connecting to equipment over the local network, using catracas from Ambiente and raw
 * sockets. They cover discovery, login, the device clock and disconnection, error codes for bad
 * password, unknown number and closed port, and the OnDesconecta event. The last test works
 * directly with ProtocoloPacotes against a TcpListener, showing that frames are acknowledged, that
 * bad frames are dropped, and that each frame is logged through Monitor.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Brarerix.Comunicador;
using Brarerix.Net;
using Brarerix.Net.Protocolo;
using EquipamentoStandIn;
using Xunit;

namespace Comunicador.Tests
{
    public class ConexaoTests : IClassFixture<Ambiente>
    {
        [Fact]
        public void LocalizarEquipamentos()
        {
            using (Catraca catraca = Ambiente.NovaCatraca("0042"))
            {
                string lista;
                Assert.Equal(0, Ambiente.NovoComunicador().LocalizarEquipamentos(out lista));
                // Discovery returns one string per device: IP, TCP port, Fechada, number and FIXO,
                // separated by semicolons.
                Assert.Equal("127.0.0.1;" + catraca.PortaTcp + ";Fechada;0042;FIXO", lista);
            }
        }

        [Fact]
        public void ConectarRelogioEDesconectar()
        {
            using (Catraca catraca = Ambiente.NovaCatraca())
            {
                Equipamento equipamento;
                Assert.Equal(0, Ambiente.Conectar(Ambiente.NovoComunicador(), catraca, out equipamento));
                Assert.True(catraca.Logado);

                Assert.Equal(0, equipamento.AjustarDataHora(1, 2, 2025, 10, 20, 30));
                int dia, mes, ano, hora, minuto, segundo;
                Assert.Equal(0, equipamento.ObterDataHora(out dia, out mes, out ano, out hora, out minuto, out segundo));
                // The year written as 2025 reads back as the two-digit 25, and seconds are checked
                // apart because time passes between the two calls.
                Assert.Equal(new[] { 1, 2, 25, 10, 20 }, new[] { dia, mes, ano, hora, minuto });
                Assert.True(segundo >= 30 && segundo < 35);
                Assert.InRange(catraca.Relogio, new DateTime(2025, 2, 1, 10, 20, 30), new DateTime(2025, 2, 1, 10, 20, 40));

                Assert.Equal(0, equipamento.Desconectar());
                // Esperar polls until the catraca notices the socket closed, because Desconectar
                // does not wait for the other side.
                Assert.True(Ambiente.Esperar(() => !catraca.Conectado));
                Assert.Equal(StatusEquipamento.Desconectado, equipamento.Status);
            }
        }

        [Fact]
        public void ConectarComIPVazioPelaBusca()
        {
            using (Catraca catraca = Ambiente.NovaCatraca("0007"))
            {
                Brarerix.Comunicador.Comunicador comunicador = Ambiente.NovoComunicador();
                int indice;
                comunicador.ListaEquipamentos.AdicionarEquipamento("0007", out indice);
                // The equipamento was added with only its number, so Conectar must find its
                // address by locating number 0007 before it logs in with password 100001.
                Assert.Equal(0, comunicador.ListaEquipamentos[indice].Conectar("100001"));
                Assert.True(catraca.Logado);
            }
        }

        [Fact]
        public void ErrosDeConexao()
        {
            Brarerix.Comunicador.Comunicador comunicador = Ambiente.NovoComunicador();
            Equipamento equipamento;
            using (Catraca catraca = Ambiente.NovaCatraca())
            {
                // A wrong password yields PasswordEquipamento and leaves the catraca not logged
                // in.
                Assert.Equal((int)StatusIOPortaTibbo.PasswordEquipamento, Ambiente.Conectar(comunicador, catraca, out equipamento, "123456"));
                Assert.False(catraca.Logado);
            }

            int indice;
            comunicador.ListaEquipamentos.AdicionarEquipamento("0009", out indice);
            // With no catraca running, locating number 0009 finds nothing, and Conectar returns
            // InvalidParameter.
            Assert.Equal((int)StatusIOPortaTibbo.InvalidParameter, comunicador.ListaEquipamentos[indice].Conectar("100001"));

            int portaLivre;
            // The system hands out a free port through a UDP bind, which is released at once, so
            // no catraca listens there and the TCP connect fails with ConnectException.
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                portaLivre = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            comunicador.ListaEquipamentos.AdicionarEquipamento("0008", "127.0.0.1", (short)portaLivre, out indice);
            Assert.Equal((int)StatusIOPortaTibbo.ConnectException, comunicador.ListaEquipamentos[indice].Conectar("100001"));
        }

        [Fact]
        public void OnDesconectaQuandoOEquipamentoDerrubaACliente()
        {
            using (Catraca catraca = Ambiente.NovaCatraca())
            {
                Brarerix.Comunicador.Comunicador comunicador = Ambiente.NovoComunicador();
                string desconectado = null;
                comunicador.OnDesconecta += (numero, indice) => desconectado = numero + "/" + indice;
                Equipamento equipamento;
                Assert.Equal(0, Ambiente.Conectar(comunicador, catraca, out equipamento));

                catraca.Derrubar();
                Assert.True(Ambiente.Esperar(() => desconectado != null));
                // The event passes the number and the list index, so the first equipamento added
                // reports "0001/0".
                Assert.Equal("0001/0", desconectado);
                // After the drop, further commands return Disconnected and do not try to
                // reconnect.
                Assert.Equal((int)StatusIOPortaTibbo.Disconnected, equipamento.AjustarDataHora(1, 1, 25, 0, 0, 0));
            }
        }

        [Fact]
        public void ProtocoloRespondeCadaQuadroEDescartaOInvalido()
        {
            TcpListener servidor = new TcpListener(IPAddress.Loopback, 0);
            servidor.Start();
            ProtocoloPacotes protocolo = new ProtocoloPacotes();
            byte[] recebido = null;
            int desconexoes = 0;
            protocolo.OnRecebePacote += (canal, dados) => recebido = dados;
            protocolo.OnDesconecta += () => desconexoes++;
            Brarerix.Net.Monitor monitor = new Brarerix.Net.Monitor();
            monitor.CaminhoNomeLog = System.IO.Path.Combine(Ambiente.NovaPasta(), "0001.txt");
            protocolo.Monitor = monitor;
            // The listener plays the equipment side and reads and writes raw frames, with no
            // Catraca involved.
            protocolo.Conectar("127.0.0.1", ((IPEndPoint)servidor.LocalEndpoint).Port, 2000);

            using (TcpClient lado = servidor.AcceptTcpClient())
            {
                NetworkStream fluxo = lado.GetStream();
                byte[] retorno = new byte[8];
                fluxo.Write(new byte[] { 0x02, 0x00, 0x01, 0x00, 0x02, 0x09, 0x07, 0x00, 0x03 }, 0, 9);   // checksum errado
                Assert.Equal(8, fluxo.Read(retorno, 0, 8));
                // The bad frame still gets an eight-byte reply, but its payload never reaches
                // OnRecebePacote.
                Assert.Equal(new byte[] { 0x02, 0x01, 0x01, 0x00, 0x01, 0x03, 0x02, 0x03 }, retorno);
                Assert.Null(recebido);

                fluxo.Write(new byte[] { 0x02, 0x00, 0x01, 0x00, 0x02, 0x09, 0x07, 0x0D, 0x03 }, 0, 9);
                Assert.Equal(8, fluxo.Read(retorno, 0, 8));
                // A correct frame gets a different eight-byte reply, and OnRecebePacote receives
                // only its data bytes, 09 07.
                Assert.Equal(new byte[] { 0x02, 0x01, 0x01, 0x00, 0x01, 0x00, 0x01, 0x03 }, retorno);
                Assert.True(Ambiente.Esperar(() => recebido != null));
                Assert.Equal(new byte[] { 0x09, 0x07 }, recebido);
            }
            // Closing the accepted socket raises OnDesconecta exactly once.
            Assert.True(Ambiente.Esperar(() => desconexoes == 1));
            string quadros = System.IO.File.ReadAllText(monitor.CaminhoNomeLog);
            Assert.Contains(" RECEBIDO 02 00 01 00 02 09 07 0D 03", quadros);
            Assert.Contains(" ENVIO    02 01 01 00 01 00 01 03", quadros);
            protocolo.Desconectar();
            // Calling Desconectar twice must not raise OnDesconecta again, and the pause gives a
            // late event time to show up.
            protocolo.Desconectar();
            Thread.Sleep(100);
            Assert.Equal(1, desconexoes);
            servidor.Stop();
        }
    }
}
