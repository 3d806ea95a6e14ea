namespace QuavaBex
{
    /// <summary>
    /// One row of tag state kept by the demo, filled from callback events and aged by the Seconds
    /// and Timeout counters.
    /// </summary>
    public class Card
    {
      private uint     _slot;            //发送时隙
      private uint     _cardId;          //卡ID
      private string   _extDataHex;      //扩展数据16进制格式显示
      /// <summary>
      /// Fixed history of five readings, sized by the constructor; writers must keep indexes inside
      /// that length.
      /// </summary>
      private sbyte[]  _rssi;            //存储历史MAX_RSSI个信号强度值
      /// <summary>
      /// Grows with every sighting, so an index into Rssi has to be reduced modulo the array
      /// length.
      /// </summary>
      private int      _rssiCnt;         //发送次数计算器
      private uint     _distance;        //计算出来的卡片距离(mm)
      private string   _voltage ;        //卡片电池状态
      private string   _onlineTime;      //卡片上线时间
      private int       _seconds;         //剩余显示秒数
      private int       _timeout;         //超时秒数
      private string  _strDistance;     //计算的距离字符串(带前景色)
      /// <summary>
      /// Counts packets received on a fixed slot, starting at zero for a new tag.
      /// </summary>
      private uint    _rcvPackets;      //固定时隙下收到的数据包

      public uint Slot
      {
          get { return _slot; }
          set { _slot = value; }
      }

      public uint CardId
      {
          get { return _cardId; }
          set { _cardId = value; }
      }

      public string ExtDataHex
      {
          get { return _extDataHex; }
          set { _extDataHex = value; }
      }

      public int RssiCnt
      {
          get { return _rssiCnt; }
          set { _rssiCnt = value; }
      }

      public sbyte[] Rssi
      {
          get { return _rssi; }
          set { _rssi = value; }
      }

      public uint Distance
      {
          get { return _distance; }
          set { _distance = value; }
      }

      public string Voltage
      {
          get { return _voltage; }
          set { _voltage = value; }
      }

      public string OnlineTime
      {
          get { return _onlineTime; }
          set { _onlineTime = value; }
      }

      public int Seconds
      {
          get { return _seconds; }
          set { _seconds = value; }
      }

      public int Timeout
      {
          get { return _timeout; }
          set { _timeout = value; }
      }

      public string StrDistance
      {
          get { return _strDistance; }
          set { _strDistance = value; }
      }

      public uint RcvPackets
      {
          get { return _rcvPackets; }
          set { _rcvPackets = value; }
      }

      /// <summary>
      /// Gives every new tag an empty five-reading history, blank extra data and a normal battery
      /// state until real data arrives.
      /// </summary>
      public Card()
      {
          Rssi = new sbyte[5];
          this.RssiCnt = 0;
          this.Seconds = 0;
          this.ExtDataHex = "";
          this.Voltage = "正常";
          this.RcvPackets = 0;
      }

     

    }
}
