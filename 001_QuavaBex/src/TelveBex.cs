using System;
using System.Runtime.InteropServices;

/*
    TelveBex.net 2013-10-06

    1.使用Dllimport导入TelveBex.dll库调用 ; 如果出现MarshaL错误, 选用IntPtr类型封装
*/


namespace QuavaBex
{
    /// <summary>
    /// Thin P/Invoke wrapper over the native reader library; every call returns an int to compare
    /// against EN_RESULT, and the SDK must be initialised before readers are added.
    /// </summary>
    public class TelveBex
    {
        /*-----------------------------------------------------------------
         * 返回值错误代码
         *-----------------------------------------------------------------*/
        public enum EN_RESULT
        {
            /// <summary>
            /// Values are positional from zero, so the order of members must match the native error
            /// codes exactly; inserting or reordering a member silently changes every later code.
            /// </summary>
            TELVEBEX_OK = 0,                      //OK
            TELVEBEX_ERR_READER_NOT_CONNECT,      //标签阅读器未连接到服务器
            TELVEBEX_ERR_READER_TIMEOUT,          //标签阅读器请求超时或无响应
            TELVEBEX_ERR_READER_ALREADY_EXIST,    //标签阅读器已存在
            TELVEBEX_ERR_READER_READER_NOT_EXIST, //标签阅读器不存在
            TELVEBEX_ERR_SDK_NOT_INIT,            //SDK还未初始化
            TELVEBEX_ERR_PARAM_WRONG,             //输入参数错误
            TELVEBEX_ERR_DEV_COUNT_REACH_MAX,     //达到SDK可支持标签阅读器的最大个数
            TELVEBEX_ERR_SLOT_NOT_EXIST,          //发送时隙不存在
            TELVEBEX_ERR_READER_BUF_FULL,         //标签阅读器缓冲区已满
        };

        
        /* -------------------------------------------------------------------
         * 本SDK通知客户端函数 EventCallBack 的事件码
         * --------------------------------------------------------------------*/
        public enum EN_EVENT_CODE : uint
        {
            /// <summary>
            /// Codes are fixed explicitly and are not contiguous, since 2 is unused; cast the int
            /// eventCode from the callback to this enum.
            /// </summary>
            EVENT_CONNECT_OK = 1,        //标签阅读器连接成功
            EVENT_DISCONNECT = 3,        //标签阅读器断开
            EVENT_CARD_READ = 4,         //收到标签数据
            /// <summary>
            /// For the three acknowledgement events only the slot field of the card record is
            /// meaningful, which lets the ack be matched to the request sent on that slot.
            /// </summary>
            EVENT_CALL_ACK = 5,          //收到发送的点名应答(pCard中的slot字段有效)
            EVENT_SMS_ACK = 6,           //收到发送的短消息应答(pCard中的slot字段有效)
            EVENT_BULK_CALL_ACK = 7,     //收到发送的批量点名应答(pCard中的slot字段有效)
        };
        /* -------------------------------------------------------------------
         * EventCallBack的回调函数
         * --------------------------------------------------------------------*/
        public delegate int TelveBex_Event_CallBack(int eventCode, int result, string devIp, IntPtr pCard);
        /* ---------------------------------------------------------------------
         * TelveBex_Event_CallBack函数里 pCard 指向有效数据的结构体
         * ---------------------------------------------------------------------*/
        public struct TELVEBEX_CARD
        {
            /// <summary>
            /// Field order and types form the native memory layout read through pCard with
            /// Marshal.PtrToStructure; changing either misreads every field after the change.
            /// </summary>
            public uint slot;        //对应卡片发送时隙编号
            public uint cardNo;      //卡号
            public byte attr;        //卡属性标记
            /// <summary>
            /// Exactly seven bytes are copied inline, so the array always arrives with length 7
            /// regardless of content.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7, ArraySubType = UnmanagedType.U1)]
                public byte[] extData;  //卡扩展数据
            /// <summary>
            /// Signed so that negative signal strengths survive marshalling.
            /// </summary>
            public sbyte rssi;       //当前信号强度(SDK等效换算后)
        };

        /// <summary>
        /// One entry of the batch passed to TelveBex_BulkCallLabel; layout must match the native
        /// record, and a batch holds at most 500 entries.
        /// </summary>
        public struct TELVEBEX_CALL_CARD
        {
            public uint cardNo;      //卡号[输入参数]
            public byte mode;        //卡工作模式[输入参数]
        };
        

        /*------------------------------------------------------------------
         * 功能：初始化TelveBex
         * 输入:
         *      ver        : 0x01
         *      eventCb    : TelveBex_EventCallBack函数指针
         *  正常返回： TELVEBEX_OK
         *  错误返回： TELVEBEX_ERR_xxx
         *------------------------------------------------------------------*/
        [DllImport("TelveBex.dll")]
        public static extern int TelveBex_Init(IntPtr ver, TelveBex_Event_CallBack eventCb);

        /*------------------------------------------------------------------
         * 功能：新增标签阅读器
         * 输入:
         *      devIp           : 标签阅读器IP
         *  正常返回： TELVEBEX_OK
         *  错误返回： TELVEBEX_ERR_xxx
         *------------------------------------------------------------------*/
        [DllImport("TelveBex.dll")]
        public static extern int TelveBex_NewReader(string devIp);

        /*------------------------------------------------------------------
         * 功能：删除标签阅读器
         * 输入:
         *      devIp           : 标签阅读器IP
         *  正常返回： TELVEBEX_OK
         *  错误返回： TELVEBEX_ERR_xxx
         *------------------------------------------------------------------*/
        [DllImport("TelveBex.dll")]
        public static extern int TelveBex_DelReader(string devIp);

        /*------------------------------------------------------------------
         * 功能：单个发送卡片点名请求
         * 输入:
         *      devIp          : 标签阅读器IP, 0表示连接到该阅读器上的所有标签阅读器
         *      slot           : 发送时隙，取值1,2,3 ...
         *      CardNo         : 卡号, 取值[1,0xFFFFFE], 全0xFF表示随机低功耗发送
         *      mode           : 卡片工作模式, 0x00 一体机唤醒方式 ; 0x01 低功耗收发方式
         *      keepSeconds    : 持续发送时间,单位秒,取值1-10秒, 1秒100次发送
         *  正常返回： TELVEBEX_OK
         *  错误返回： TELVEBEX_ERR_xxx
         *------------------------------------------------------------------*/
        [DllImport("TelveBex.dll")]
        public static extern int TelveBex_CallLabel(string devIp, uint slot, uint CardNo, uint mode, uint keepSeconds);
    

        /*------------------------------------------------------------------
         * 功能：批量发送卡片点名请求
         * 输入:
         *      devIp          : 标签阅读器IP, 0表示连接到该阅读器上的所有标签阅读器
         *      slot           : 发送时隙，取值1,2,3 ...
         *      keepSeconds    : 持续发送时间,单位秒,取值1-10秒
         *      card           : 卡片点名数组
         *      cardNum        : 卡片数量，最大500
         *  正常返回： TELVEBEX_OK
         *  错误返回： TELVEBEX_ERR_xxx
         *------------------------------------------------------------------*/
        [DllImport("TelveBex.dll")]
        public static extern int TelveBex_BulkCallLabel(string devIp, uint slot, uint keepSeconds, TELVEBEX_CALL_CARD [] card, uint cardNum); 
       
        
        /*------------------------------------------------------------------
         * 功能：发送下行短消息
         * 输入:
         *      devIp          : 标签阅读器IP, 0表示连接到该阅读器上的所有标签阅读器
         *      slot           : 发送时隙,取值1,2,3 ...
         *      CardNo         : 卡号,取值[1,0xFFFFFE],全0xFF表示发送时隙广播方式
         *      code           : 0=点名无应答通知, 1=点名有应答通知, 
         *                       2=循环显示短消息/应答通知模式1, 3=循环显示电量度计/应答通知模式2
         *      Content        : 输入参数，发送的短语法格式短消息("ascii",0)
         *  正常返回： TELVEBEX_OK
         *  错误返回： TELVEBEX_ERR_xxx
         *  消息格式："#" + ascii码组成的字符串(前景/背景选择,闪烁/间隔时间,字体大小,左中右显示,消息) 
         *-----------------------------------------------------------------*/
        [DllImport("TelveBex.dll")]
        public static extern int TelveBex_SmsNotify(string devIp, uint slot, uint CardNo, uint code, string content);
        

        /*------------------------------------------------------------------
         * 功能：开启TCP的telnet debug功能
         * 输入：
         *      port             : debug定位的端口
         *  正常返回： TELVEBEX_OK
         *  错误返回： TELVEBEX_ERR_xxx
         *-----------------------------------------------------------------*/
        [DllImport("TelveBex.dll")]
        public static extern int TelveBex_OpenTelnetDebug(UInt16 port);
       

        /*------------------------------------------------------------------
         * 功能：关闭TCP的telnet debug功能
         * 输入：
         *      port             : 指定port的debug功能, 0关闭所有port的debug功能

         *  正常返回： TELVEBEX_OK
         *  错误返回： TELVEBEX_ERR_xxx
         *------------------------------------------------------------------*/
        [DllImport("TelveBex.dll")]
        public static extern int TelveBex_CloseTelnetDebug(UInt16 port);
       
    }
}
