/*
 * UdpHelper binds a UDP socket in Init, either to an address and port or to a port alone.
 * OpenReceive passes each datagram and its sender endpoint to an action, CloseReceive stops that
 * delivery, and Send sends to an endpoint. Each test uses its own ports so their sockets don't
 * collide.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace RfidConsoleApp.Tests
{
    public class UdpHelperTests
    {
        [Fact]
        public async Task SendHandsBytesAndSenderToAction()
        {
            UdpHelper receiver = new UdpHelper();
            Assert.True(receiver.Init("127.0.0.1", 9101));
            // The action runs on a receive thread; TrySetResult records the first datagram and
            // ignores repeats.
            TaskCompletionSource<(byte[], EndPoint)> got = new TaskCompletionSource<(byte[], EndPoint)>();
            receiver.OpenReceive((bytes, ep) => got.TrySetResult((bytes, ep)));
            UdpHelper sender = new UdpHelper();
            Assert.True(sender.Init(9102));

            sender.Send(new byte[] { 1, 2, 3 }, new IPEndPoint(IPAddress.Loopback, 9101));

            // WhenAny returns the receive task only if a datagram arrived within the 5-second
            // delay.
            Assert.Same(got.Task, await Task.WhenAny(got.Task, Task.Delay(5000)));
            (byte[] bytes, EndPoint from) = await got.Task;
            Assert.Equal(new byte[] { 1, 2, 3 }, bytes);
            // The reported sender is the loopback address with the port bound by Init(9102).
            Assert.Equal(new IPEndPoint(IPAddress.Loopback, 9102), from);
            receiver.CloseReceive();
        }

        [Fact]
        public async Task InitOnForeignAddressFailsAndALaterInitReceives()
        {
            UdpHelper receiver = new UdpHelper();
            Assert.False(receiver.Init("192.0.2.1", 9103));
            receiver.OpenReceive((bytes, ep) => { });
            receiver.CloseReceive();

            // The same instance can be initialized again after a failed Init.
            Assert.True(receiver.Init("127.0.0.1", 9103));
            TaskCompletionSource<byte[]> got = new TaskCompletionSource<byte[]>();
            receiver.OpenReceive((bytes, ep) => got.TrySetResult(bytes));
            UdpHelper sender = new UdpHelper();
            Assert.True(sender.Init("127.0.0.1", 9106));
            sender.Send(new byte[] { 7 }, new IPEndPoint(IPAddress.Loopback, 9103));

            Assert.Same(got.Task, await Task.WhenAny(got.Task, Task.Delay(5000)));
            receiver.CloseReceive();
        }

        [Fact]
        public void CloseReceiveStopsReceiving()
        {
            UdpHelper receiver = new UdpHelper();
            Assert.True(receiver.Init("127.0.0.1", 9104));
            int received = 0;
            receiver.OpenReceive((bytes, ep) => Interlocked.Increment(ref received));
            UdpHelper sender = new UdpHelper();
            Assert.True(sender.Init("127.0.0.1", 9105));
            sender.OpenReceive((bytes, ep) => { });

            // Receiving is closed before the datagram is sent, so the action should never see it.
            receiver.CloseReceive();
            sender.Send(new byte[] { 1 }, new IPEndPoint(IPAddress.Loopback, 9104));
            sender.CloseReceive();
            // Leaves 500 ms for any late delivery before checking the count.
            Thread.Sleep(500);

            Assert.Equal(0, received);
        }
    }
}
