// Stand-in for the RFID reader device, not the device itself: it listens on UDP 127.0.0.1:4099,
// checks each DSRF frame and answers the log-on, heartbeat, call and short-message requests with
// their responses, carrying the request's data field unchanged.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace RfidReader
{
    class Program
    {
        static void Main()
        {
            UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 4099));
            Console.WriteLine("Stand-in reader listening on 127.0.0.1:4099");
            while (true)
            {
                IPEndPoint sender = null;
                byte[] frame = server.Receive(ref sender);
                string fault = Check(frame);
                if (fault != null)
                {
                    Console.WriteLine("Bad frame from " + sender + ": " + fault);
                    continue;
                }
                byte id = frame[5];
                string line = "Msg_ID 0x" + id.ToString("X2");
                if (id == 0x06 && frame.Length >= 15)
                {
                    uint cardNo = (uint)(frame[11] << 24 | frame[12] << 16 | frame[13] << 8 | frame[14]);
                    line += ", slot " + frame[10] + ", card " + cardNo;
                }
                Console.WriteLine(line);
                if (id == 0x01 || id == 0x04 || id == 0x06 || id == 0x09)
                {
                    // The CRC covers only the length and data bytes, which the response keeps, so
                    // the same CRC frames it.
                    frame[5] = (byte)(id + 1);
                    server.Send(frame, frame.Length, sender);
                }
            }
        }

        /// <summary>
        /// Why the frame is bad, or null for a good one.
        /// </summary>
        static string Check(byte[] frame)
        {
            if (frame.Length < 10)
                return "shorter than header and length";
            if (Encoding.ASCII.GetString(frame, 0, 4) != "DSRF")
                return "no DSRF magic";
            if (frame[4] != 2)
                return "version " + frame[4];
            int length = frame[8] << 8 | frame[9];
            if (length != frame.Length - 10)
                return "length " + length + " but " + (frame.Length - 10) + " data bytes";
            ushort crc = 0xFFFF;
            for (int i = 8; i < frame.Length; i++)
            {
                crc ^= frame[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            if (frame[6] != (byte)crc || frame[7] != (byte)(crc >> 8))
                return "CRC mismatch";
            return null;
        }
    }
}
