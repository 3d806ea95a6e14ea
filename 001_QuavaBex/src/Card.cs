using System.Windows.Forms;
using System.Timers;

namespace QuavaBex
{
    /// <summary>
    /// One row of tag state kept by the demo, filled from callback events and aged by the Seconds
    /// and Timeout counters.
    /// </summary>
    public class Card
    {
        //发送时隙
        private uint _slot;
        //卡ID
        private uint _cardId;

        //扩展数据16进制格式显示
        private string _extDataHex;

        /// <summary>
        /// Fixed history of five readings, sized by the constructor; writers must keep indexes inside
        /// that length.
        /// </summary>
        //存储历史MAX_RSSI个信号强度值
        private sbyte[] _rssi;
        /// <summary>
        /// Grows with every sighting, so an index into Rssi has to be reduced modulo the array
        /// length.
        /// </summary>
        //rssi 数组计数从0开始
        //发送次数计算器
        private int _rssiCnt;

        //计算出来的卡片距离(mm)
        private uint _distance;
        //卡片电池状态
        private string _voltage;
        //卡片上线时间
        private string _onlineTime;
        //在线时间
        //剩余显示秒数
        private int _seconds;
        //超时时间
        //超时秒数
        private int _timeout;
        //计算的距离字符串(带前景色)
        private string _strDistance;
        /// <summary>
        /// Counts packets received on a fixed slot, starting at zero for a new tag.
        /// </summary>
        //接收的包个数
        //固定时隙下收到的数据包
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
        /// Gives every new tag an empty five-reading history, blank extra data and a normal battery
        /// state until real data arrives.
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
