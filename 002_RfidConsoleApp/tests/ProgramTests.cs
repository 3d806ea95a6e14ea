/*
 * Runs the console app's entry point with loopback arguments while a UDP socket on port 4099 plays
 * the reader. It checks that log-on comes first, then the call-tag packet. It also checks that an
 * echoed packet is printed as "Rece:" plus lowercase dash-separated hex.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace RfidConsoleApp.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void MainLogsOnCallsTagAndPrintsReplies()
        {
            using UdpClient reader = new UdpClient(new IPEndPoint(IPAddress.Loopback, 4099));
            reader.Client.ReceiveTimeout = 5000;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            // Gives the program one empty line of input.
            Console.SetIn(new StringReader(Environment.NewLine));

            typeof(PDU).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "127.0.0.1", "127.0.0.1" } });

            IPEndPoint sender = null;
            Assert.Equal(PDU.GetLogOn_Buffer(), reader.Receive(ref sender));
            byte[] call = reader.Receive(ref sender);
            Assert.Equal(PDU.GetCallTag_Buffer(0, 1906309, 5, 5), call);
            reader.Send(call, call.Length, sender);
            string printed = "Rece:" + BitConverter.ToString(call).ToLower();
            // The reply is sent only after Invoke returns, so it is printed from another thread;
            // this polls up to 50 × 100 ms.
            for (int i = 0; i < 50 && !output.ToString().Contains(printed); i++)
                Thread.Sleep(100);
            Assert.Contains(printed, output.ToString());
        }
    }
}
