using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace QuavaBex
{
    /// <summary>
    /// Uses the library as its caller would: starts the SDK, adds a reader, calls tags and keeps a
    /// Card for each tag that answers.
    /// </summary>
    class Program
    {
        //卡ID -> 卡片状态
        private static Dictionary<uint, Card> _cards = new Dictionary<uint, Card>();
        // Kept in a field so the delegate lives as long as the SDK holds it.
        private static TelveBex.TelveBex_Event_CallBack _eventCb = EventCallBack;

        /// <summary>
        /// Calls run strictly in this order and DelReader comes last.
        /// </summary>
        static void Main()
        {
            Show("TelveBex_Init", TelveBex.TelveBex_Init((IntPtr)0x01, _eventCb));
            Show("TelveBex_NewReader", TelveBex.TelveBex_NewReader("127.0.0.1"));
            Show("TelveBex_CallLabel", TelveBex.TelveBex_CallLabel("127.0.0.1", 1, 1906309, 0, 5));
            TelveBex.TELVEBEX_CALL_CARD[] cards =
            {
                new TelveBex.TELVEBEX_CALL_CARD { cardNo = 1906309, mode = 0 },
                new TelveBex.TELVEBEX_CALL_CARD { cardNo = 1906310, mode = 1 },
            };
            Show("TelveBex_BulkCallLabel", TelveBex.TelveBex_BulkCallLabel("127.0.0.1", 2, 3, cards, (uint)cards.Length));
            Show("TelveBex_SmsNotify", TelveBex.TelveBex_SmsNotify("127.0.0.1", 3, 1906309, 2, "#hello"));
            Show("TelveBex_OpenTelnetDebug", TelveBex.TelveBex_OpenTelnetDebug(2323));
            Show("TelveBex_CloseTelnetDebug", TelveBex.TelveBex_CloseTelnetDebug(2323));
            // The tests show a keepSeconds of 0 is rejected with TELVEBEX_ERR_PARAM_WRONG, so this
            // line prints that error rather than OK.
            Show("TelveBex_CallLabel keepSeconds 0", TelveBex.TelveBex_CallLabel("127.0.0.1", 1, 1906309, 0, 0));
            Show("TelveBex_DelReader", TelveBex.TelveBex_DelReader("127.0.0.1"));
        }

        private static void Show(string call, int result)
        {
            // Casting to the enum prints the member name, or the plain number when the code has no
            // member.
            Console.WriteLine(call + ": " + (TelveBex.EN_RESULT)result);
        }

        /// <summary>
        /// Always returns 0 to the SDK, whatever the event.
        /// </summary>
        private static int EventCallBack(int eventCode, int result, string devIp, IntPtr pCard)
        {
            Console.WriteLine("  " + (TelveBex.EN_EVENT_CODE)eventCode + " " + (TelveBex.EN_RESULT)result + " " + devIp);
            if (eventCode == (int)TelveBex.EN_EVENT_CODE.EVENT_CARD_READ)
            {
                // The card pointer is read only for EVENT_CARD_READ, the event that carries a tag
                // reading.
                TelveBex.TELVEBEX_CARD read = (TelveBex.TELVEBEX_CARD)Marshal.PtrToStructure(pCard, typeof(TelveBex.TELVEBEX_CARD));
                Card card;
                if (!_cards.TryGetValue(read.cardNo, out card))
                {
                    card = new Card();
                    card.CardId = read.cardNo;
                    // OnlineTime is set only when a card number is first seen, so it records first
                    // contact rather than the latest read.
                    card.OnlineTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    _cards[read.cardNo] = card;
                }
                card.Slot = read.slot;
                // Rssi is a ring indexed by RssiCnt modulo its length; with five slots, the sixth
                // reading (RssiCnt 5) overwrites slot 0.
                card.Rssi[card.RssiCnt % card.Rssi.Length] = read.rssi;
                card.RssiCnt++;
                // Hex without separators, so seven zero bytes become fourteen zero characters.
                card.ExtDataHex = BitConverter.ToString(read.extData).Replace("-", "");
                Console.WriteLine("  Card " + card.CardId + ": slot " + card.Slot + ", rssi " + string.Join(" ", card.Rssi)
                    + ", readings " + card.RssiCnt + ", ext " + card.ExtDataHex + ", online " + card.OnlineTime);
            }
            return 0;
        }
    }
}
