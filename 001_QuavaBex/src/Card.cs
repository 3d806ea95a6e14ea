using System.Windows.Forms;
using System.Timers;

namespace QuavaBex
{
    public class Card
    {
        private uint _slot;
        private uint _cardId;

        private string _extDataHex;

        private sbyte[] _rssi;
        //rssi 数组计数从0开始
        private int _rssiCnt;

        private uint _distance;
        private string _voltage;
        private string _onlineTime;
        //在线时间
        private int _seconds;
        //超时时间
        private int _timeout;
        private string _strDistance;
        //接收的包个数
        private uint _rcvPackets;

        public uint Slot
        {
            get
            {
                return _slot;
            }
            set
            {
                _slot = value;
            }
        }
        public uint CardId
        {
            get
            {
                return _cardId;
            }
            set
            {
                _cardId = value;
            }
        }
        public string ExtDataHex
        {
            get
            {
                return _extDataHex;
            }
            set
            {
                _extDataHex = value;
            }
        }
        //rssi 数组计数从0开始
        public int RssiCnt
        {
            get
            {
                return _rssiCnt;
            }
            set
            {
                _rssiCnt = value;
            }
        }
        /// <summary>
        /// The setter swaps in whatever array it gets, so the length is five only while the
        /// constructor's array is kept.
        /// </summary>
        public sbyte[] Rssi
        {
            get
            {
                return _rssi;
            }
            set
            {
                _rssi = value;
            }
        }
        public uint Distance
        {
            get
            {
                return _distance;
            }
            set
            {
                _distance = value;
            }
        }
        public string Voltage
        {
            get
            {
                return _voltage;
            }
            set
            {
                _voltage = value;
            }
        }
        public string OnlineTime
        {
            get
            {
                return _onlineTime;
            }
            set
            {
                _onlineTime = value;
            }
        }
        //在线时间
        public int Seconds
        {
            get
            {
                return _seconds;
            }
            set
            {
                _seconds = value;
            }
        }
        //超时时间
        public int Timeout
        {
            get
            {
                return _timeout;
            }
            set
            {
                _timeout = value;
            }
        }
        public string StrDistance
        {
            get
            {
                return _strDistance;
            }
            set
            {
                _strDistance = value;
            }
        }
        //接收的包个数
        public uint RcvPackets
        {
            get
            {
                return _rcvPackets;
            }
            set
            {
                _rcvPackets = value;
            }
        }

        /// <summary>
        /// OnlineTime and StrDistance stay null, and Distance and Timeout stay zero, until a caller
        /// sets them.
        /// </summary>
        public Card() {
            // The array is fixed at five entries, so RssiCnt must stay between 0 and 4 whenever it
            // is used as an index, or the access throws IndexOutOfRangeException.
            Rssi = new sbyte[5];
            RssiCnt = 0;
            Seconds = 0;
            // Starts empty rather than null, so it can be shown before any extra data is set.
            ExtDataHex = "";
            // A new tag starts with the normal voltage status text.
            Voltage = "正常";
            RcvPackets = 0;
        }

    }
}
