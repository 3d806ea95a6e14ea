using System;
using System.Net;
using System.Net.Sockets;

namespace RfidConsoleApp
{
    public class UdpHelper
    {
        public bool IsUdpcRecvStart = false;
        private UdpClient udpclient = null;
        public Action<byte[], EndPoint> ReceiveDataAction;
        /// <summary>
        /// 绑定本地节点
        /// </summary>
        public bool Init(int port)
        {
            try
            {
                // Binding to the port on any address; on failure the client stays null, which
                // makes Send and OpenReceive do nothing. A client from an earlier Init is closed first.
                CloseReceive();
                udpclient = new UdpClient(port);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                udpclient = null;
                return false;
            }
        }
        /// <summary>
        /// 绑定本地节点
        /// </summary>
        public bool Init(string ip, int port)
        {
            try
            {
                //本机IP和监听端口号
                CloseReceive();
                IPEndPoint localhostpoint = new IPEndPoint(IPAddress.Parse(ip), port);
                udpclient = new UdpClient(localhostpoint);

                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                udpclient = null;
                return false;
            }


        }
        public void Send(byte[] bytes, IPEndPoint RemoteEndPoint)
        {
            try
            {
                if (udpclient == null)
                {
                    return;
                }
                // The buffer is handed to the socket asynchronously, so the caller must not change
                // it until the send completes.
                udpclient.BeginSend(bytes, bytes.Length, RemoteEndPoint, new AsyncCallback(SendCallback), null);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                // If CloseReceive disposes the client before this runs, EndSend throws.
                int sentBytes = udpclient.EndSend(ar);
                if (sentBytes == 0)
                {
                    Console.WriteLine("Send a message failure...");
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        public void CloseReceive()
        {
            if (IsUdpcRecvStart)
            {
                IsUdpcRecvStart = false;
                // Closing the client also stops sending; this instance cannot be reused without
                // calling Init again.
                udpclient.Close();
                Console.WriteLine("udpclient.Close()");
            }
            else
                udpclient?.Close(); // a client used only for sending is closed too, freeing its port
        }
        public void OpenReceive(Action<byte[], EndPoint> action)
        {
            ReceiveDataAction = action;
            // Without a client the flag stays clear, so OpenReceive after a later Init starts receiving.
            if (!IsUdpcRecvStart && udpclient != null)
            {
                IsUdpcRecvStart = true;
                udpclient.BeginReceive(new AsyncCallback(ReceiveCallback), null);
                Console.WriteLine("udpclient.Open()");
            }
        }
        private void ReceiveCallback(IAsyncResult ar)
        {

            IPEndPoint remoteIpEndPoint = null;
            byte[] buffs = null;
            try
            {
                // The endpoint is filled with the sender's address.
                buffs = udpclient.EndReceive(ar, ref remoteIpEndPoint);
                ReceiveDataAction?.Invoke(buffs, remoteIpEndPoint);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            finally
            {
                // Receiving is rearmed even after an exception so one bad datagram does not stop
                // the loop; clearing the flag ends it.
                if (IsUdpcRecvStart && udpclient != null)
                    udpclient.BeginReceive(new AsyncCallback(ReceiveCallback), null);
            }
        }

    }
}
