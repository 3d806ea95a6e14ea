/*
 * Opens a UDP endpoint on port 9000, prints each received datagram as lowercase hex, and sends a
 * log-on frame and then a call-tag frame to port 4099. The local and remote addresses come from
 * the first two arguments, or from built-in defaults if they are missing.
 */
using System;
using System.Net;

namespace RfidConsoleApp
{
    class Program
    {
        public static UdpHelper MyUdpHelper;
        static void Main(string[] args)
        {
            Console.WriteLine("Hello World RFID!");
            string localip = args.Length > 0 ? args[0] : "192.168.30.158";
            int localport = 9000;

            MyUdpHelper = new UdpHelper();
            MyUdpHelper.Init(localip, localport);
            // Receiving starts before the sends, so that replies are caught.
            MyUdpHelper.OpenReceive(ReceiveData);

            string stip = args.Length > 1 ? args[1] : "192.168.30.108";
            int stport = 4099;
            //远端地址
            IPEndPoint remoteip = new IPEndPoint(IPAddress.Parse(stip), stport);
            MyUdpHelper.Send(PDU.GetLogOn_Buffer(), remoteip);
            // Calls slot 0, tag 1906309, for 5 seconds in mode 5.
            MyUdpHelper.Send(PDU.GetCallTag_Buffer(0, 1906309, 5, 5), remoteip);

            // Keeps the process alive while the receive callbacks run.
            Console.ReadLine();
        }
        private static void ReceiveData(byte[] buff, EndPoint ep)
        {
            string receivestr = BitConverter.ToString(buff, 0).ToLower();
            Console.WriteLine("Rece:" + receivestr);
        }
    }
}
