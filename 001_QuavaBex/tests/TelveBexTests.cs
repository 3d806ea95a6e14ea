/*
 * xUnit tests drive the TelveBex SDK against loopback addresses, with each test using its own
 * address so readers added by one test never clash with another. A static callback records every
 * event in a shared list. The constructor re-runs Init and clears that list before each test.
 * Assertions inspect Events right after each call, so they expect the SDK to deliver the matching
 * callbacks before the call returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Xunit;

namespace QuavaBex.Tests
{
    public class TelveBexTests
    {
        /// <summary>
        /// One recorded callback; Card stays at its default when the SDK passes no card pointer.
        /// </summary>
        class Event
        {
            public TelveBex.EN_EVENT_CODE Code;
            public string DevIp;
            public TelveBex.TELVEBEX_CARD Card;
        }

        /// <summary>
        /// Static, so it outlives each test instance; the constructor clears it.
        /// </summary>
        static readonly List<Event> Events = new List<Event>();
        // Kept in a static field so the delegate lives as long as the SDK holds it.
        static readonly TelveBex.TelveBex_Event_CallBack Callback = (eventCode, result, devIp, pCard) =>
        {
            Event e = new Event { Code = (TelveBex.EN_EVENT_CODE)eventCode, DevIp = devIp };
            // Ack events also carry a card record; the tests read its slot.
            if (pCard != IntPtr.Zero)
                e.Card = (TelveBex.TELVEBEX_CARD)Marshal.PtrToStructure(pCard, typeof(TelveBex.TELVEBEX_CARD));
            Events.Add(e);
            return 0;
        };

        public TelveBexTests()
        {
            // Init must return OK on every call, since each test's constructor runs it again.
            Assert.Equal(TelveBex.EN_RESULT.TELVEBEX_OK, (TelveBex.EN_RESULT)TelveBex.TelveBex_Init((IntPtr)0x01, Callback));
            // Cleared after Init so events from Init or an earlier test are not counted.
            Events.Clear();
        }

        static TelveBex.EN_RESULT Result(int code)
        {
            return (TelveBex.EN_RESULT)code;
        }

        [Fact]
        public void NewReaderConnectsOnceOnly()
        {
            Assert.Equal(TelveBex.EN_RESULT.TELVEBEX_OK, Result(TelveBex.TelveBex_NewReader("127.0.0.2")));
            Assert.Equal(TelveBex.EN_RESULT.TELVEBEX_ERR_READER_ALREADY_EXIST, Result(TelveBex.TelveBex_NewReader("127.0.0.2")));
            // The rejected duplicate raises no second connect event.
            Event connected = Assert.Single(Events);
            Assert.Equal(TelveBex.EN_EVENT_CODE.EVENT_CONNECT_OK, connected.Code);
            Assert.Equal("127.0.0.2", connected.DevIp);
            TelveBex.TelveBex_DelReader("127.0.0.2");
        }

        [Fact]
        public void DelReaderDisconnectsKnownReaderOnly()
        {
            TelveBex.TelveBex_NewReader("127.0.0.3");
            // Drops the connect event so only the disconnect remains.
            Events.Clear();
            Assert.Equal(TelveBex.EN_RESULT.TELVEBEX_OK, Result(TelveBex.TelveBex_DelReader("127.0.0.3")));
            Assert.Equal(TelveBex.EN_RESULT.TELVEBEX_ERR_READER_READER_NOT_EXIST, Result(TelveBex.TelveBex_DelReader("127.0.0.3")));
            Event disconnected = Assert.Single(Events);
            Assert.Equal(TelveBex.EN_EVENT_CODE.EVENT_DISCONNECT, disconnected.Code);
            Assert.Equal("127.0.0.3", disconnected.DevIp);
        }

        [Fact]
        public void CallLabelAcksThenReadsTheCard()
        {
            TelveBex.TelveBex_NewReader("127.0.0.4");
            Events.Clear();
            Assert.Equal(TelveBex.EN_RESULT.TELVEBEX_OK, Result(TelveBex.TelveBex_CallLabel("127.0.0.4", 3, 1906309, 1, 5)));
            // A keepSeconds of 0 and an unknown reader are both rejected, and neither adds an
            // event, as the next assertion shows.
            Assert.Equal(TelveBex.EN_RESULT.TELVEBEX_ERR_PARAM_WRONG, Result(TelveBex.TelveBex_CallLabel("127.0.0.4", 3, 1906309, 1, 0)));
            Assert.Equal(TelveBex.EN_RESULT.TELVEBEX_ERR_READER_READER_NOT_EXIST, Result(TelveBex.TelveBex_CallLabel("127.0.0.99", 3, 1906309, 1, 5)));

            // The accepted call yields an ack followed by the card reading, in that order.
            Assert.Equal(new[] { TelveBex.EN_EVENT_CODE.EVENT_CALL_ACK, TelveBex.EN_EVENT_CODE.EVENT_CARD_READ }, Events.Select(e => e.Code).ToArray());
            Assert.Equal(3u, Events[0].Card.slot);
            TelveBex.TELVEBEX_CARD read = Events[1].Card;
            Assert.Equal("127.0.0.4", Events[1].DevIp);
            Assert.Equal(3u, read.slot);
            Assert.Equal(1906309u, read.cardNo);
            Assert.Equal(7, read.extData.Length);
            // The SDK reports seven bytes of extData and an rssi of -45 for this card.
            Assert.Equal(-45, read.rssi);
            TelveBex.TelveBex_DelReader("127.0.0.4");
        }

        [Fact]
        public void BulkCallLabelReadsEveryCard()
        {
            TelveBex.TelveBex_NewReader("127.0.0.5");
            Events.Clear();
            TelveBex.TELVEBEX_CALL_CARD[] cards =
            {
                new TelveBex.TELVEBEX_CALL_CARD { cardNo = 1906309, mode = 0 },
                new TelveBex.TELVEBEX_CALL_CARD { cardNo = 0xFFFFFE, mode = 1 },
            };
            Assert.Equal(TelveBex.EN_RESULT.TELVEBEX_OK, Result(TelveBex.TelveBex_BulkCallLabel("127.0.0.5", 2, 3, cards, 2)));

            Assert.Equal(TelveBex.EN_EVENT_CODE.EVENT_BULK_CALL_ACK, Events[0].Code);
            Assert.Equal(2u, Events[0].Card.slot);
            // After the bulk ack, one read event follows per card, in the array's order.
            Assert.Equal(new[] { 1906309u, 0xFFFFFEu }, Events.Skip(1).Select(e => e.Card.cardNo));
            Assert.All(Events.Skip(1), e => Assert.Equal(TelveBex.EN_EVENT_CODE.EVENT_CARD_READ, e.Code));
            TelveBex.TelveBex_DelReader("127.0.0.5");
        }

        [Fact]
        public void SmsNotifyAcksTheSlot()
        {
            TelveBex.TelveBex_NewReader("127.0.0.6");
            Events.Clear();
            Assert.Equal(TelveBex.EN_RESULT.TELVEBEX_OK, Result(TelveBex.TelveBex_SmsNotify("127.0.0.6", 4, 1906309, 2, "#hello")));
            Event ack = Assert.Single(Events);
            Assert.Equal(TelveBex.EN_EVENT_CODE.EVENT_SMS_ACK, ack.Code);
            // The SMS ack reports the slot passed to SmsNotify.
            Assert.Equal(4u, ack.Card.slot);
            TelveBex.TelveBex_DelReader("127.0.0.6");
        }

        [Fact]
        public void TelnetDebugOpensAndClosesThePort()
        {
            Assert.Equal(TelveBex.EN_RESULT.TELVEBEX_OK, Result(TelveBex.TelveBex_OpenTelnetDebug(23231)));
            // A TCP connect succeeds while the debug port is open.
            using (TcpClient telnet = new TcpClient("127.0.0.1", 23231))
                Assert.True(telnet.Connected);
            Assert.Equal(TelveBex.EN_RESULT.TELVEBEX_OK, Result(TelveBex.TelveBex_CloseTelnetDebug(23231)));
            // Once closed, the port refuses connections, so the TcpClient constructor throws.
            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", 23231));
            // Closing a port that is already closed returns TELVEBEX_ERR_PARAM_WRONG.
            Assert.Equal(TelveBex.EN_RESULT.TELVEBEX_ERR_PARAM_WRONG, Result(TelveBex.TelveBex_CloseTelnetDebug(23231)));
        }

        [Fact]
        public void CardKeepsFiveReadingsOfTheCalledTag()
        {
            TelveBex.TelveBex_NewReader("127.0.0.7");
            Card card = new Card();
            // Six reads into five RSSI slots, so the ring wraps once.
            for (int i = 0; i < 6; i++)
            {
                Events.Clear();
                TelveBex.TelveBex_CallLabel("127.0.0.7", 1, 1906309, 0, 1);
                TelveBex.TELVEBEX_CARD read = Events.Single(e => e.Code == TelveBex.EN_EVENT_CODE.EVENT_CARD_READ).Card;
                card.CardId = read.cardNo;
                card.Slot = read.slot;
                // Same ring update as the example program's callback.
                card.Rssi[card.RssiCnt % card.Rssi.Length] = read.rssi;
                card.RssiCnt++;
                card.ExtDataHex = BitConverter.ToString(read.extData).Replace("-", "");
            }
            Assert.Equal(1906309u, card.CardId);
            Assert.Equal(6, card.RssiCnt);
            // The sixth reading overwrote slot 0; every reading is -45, so all five slots match.
            Assert.Equal(new sbyte[] { -45, -45, -45, -45, -45 }, card.Rssi);
            // Seven zero bytes of extData give fourteen zero characters.
            Assert.Equal("00000000000000", card.ExtDataHex);
            TelveBex.TelveBex_DelReader("127.0.0.7");
        }
    }
}
