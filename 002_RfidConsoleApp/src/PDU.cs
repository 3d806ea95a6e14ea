/*
 * Builds outgoing protocol frames. Each public Get…_Buffer method starts from GetMsgHead_Buffer,
 * which fills the header with the "DSRF" tag, version 2 and a message ID, and then sets a two-byte
 * big-endian length and a data field. CreateMsg_buffer runs CRC.usMBCRC16 over the length and data
 * bytes, stores the result in the header and puts the marshalled 8-byte header in front. The
 * result is header + length + data. StructToBytes and BytesToStruct convert sequential structs to
 * and from raw bytes through unmanaged memory.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace RfidConsoleApp
{
    /*生成报文*/
    /*消息类型*/
    public enum Msg_ID : byte
    {
        /// <summary>
        ///  登录请求消息
        /// </summary>
        Log_On_REQ = 0x01,
        /// <summary>
        /// 登录响应
        /// </summary>
        Log_On_RES = 0x02,
        /// <summary>
        /// 电子标签消息
        /// </summary>
        EleLabel_DATA = 0x03,
        /// <summary>
        /// 心跳请求
        /// </summary>
        Heart_Beat_REQ = 0x04,
        /// <summary>
        /// 心跳响应
        /// </summary>
        Heart_Beat_RES = 0x05,
        /// <summary>
        /// 呼叫标签请求（蜂鸣器）
        /// </summary>
        Call_EleLabel_REQ = 0x06,
        /// <summary>
        /// 呼叫电子标签响应消息
        /// </summary>
        Call_EleLabel_RES = 0x07,
        /// <summary>
        ///  呼叫标签请求（拒绝响应）
        /// </summary>
        Call_EleLabel_Reject = 0x08,
        /// <summary>
        /// 发送电子标签短消息
        /// </summary>
        Call_EleLabel_MSG_REQ = 0x09,
        /// <summary>
        /// 发送电子标签短消息响应
        /// </summary>
        Call_EleLabel_MSG_RES = 0x0A,
        /// <summary>
        /// 发送（无线中继器、电子标签）短消息拒绝响应
        /// </summary>
        Call_EleLabel_MSG_Reject = 0x0B,
    }
    /// <summary>
    /// Uses the default int underlying type, so unlike the byte-based Msg_ID it is not one byte
    /// wide; its values 0x03 to 0x0B coincide numerically with Msg_ID's.
    /// </summary>
    public enum LMsg_ID
    {
        /// <summary>
        /// 电子标签上报消息
        /// </summary>
        Send_EleLabel_Data = 0x03,
        /// <summary>
        /// 握手请求消息
        /// </summary>
        HandShake_REQ = 0x04,
        /// <summary>
        /// 握手响应消息
        /// </summary>
        HandShake_RES = 0x05,
        /// <summary>
        /// 呼叫电子标签请求消息
        /// </summary>
        Call_EleLabel_REQ = 0x06,
        /// <summary>
        /// 呼叫电子标签响应消息
        /// </summary>
        Call_EleLabel_RES = 0x07,
        /// <summary>
        /// 呼叫电子标签拒绝消息
        /// </summary>
        Call_EleLabel_Reject = 0x08,
        /// <summary>
        /// 发送电子标签短消息
        /// </summary>
        Send_Message_REQ = 0x09,
        /// <summary>
        /// 发送电子标签短消息响应
        /// </summary>
        Send_Message_RES = 0x0A,
        /// <summary>
        /// 发送（无线中继器、电子标签）短消息拒绝响应
        /// </summary>
        Send_Message_Reject = 0x0B,
    }
    /// <summary>
    /// 报文头格式
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Msg_Head
    {
        /// <summary>
        /// 包头“DSRF”
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] ProtocolType;
        /// <summary>
        /// 当前为Ver2
        /// </summary>
        public byte Version;
        /// <summary>
        /// 消息标识
        /// </summary>
        public Msg_ID Msg_ID;
        /// <summary>
        /// CRC 指数据域的CRC，检验数据域内容
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] CRC_Data;
    }
    /// <summary>
    /// 报文结构
    /// </summary>
    public struct Msg_Data
    {
        /// <summary>
        /// 报文头结构
        /// </summary>
        public Msg_Head Msg_Head;
        /// <summary>
        /// 消息内容长度 2Byte：0x0002 ~ 0x013A
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] Data_Length;
        /// <summary>
        /// 数据域；52~386 Byte
        /// </summary>
        public byte[] Data;
    }
    /// <summary>
    /// 接收电子标签信息 52B
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TELVEBEX_CARD
    {
        /// <summary>
        /// 感应天线，接收器编号
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public byte slot;
        /// <summary>
        /// 卡号
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] cardNo;
        /// <summary>
        /// 卡属性
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public byte attr;

        /// <summary>
        /// Unlike the other array fields, this one carries no MarshalAs size.
        /// </summary>
        public byte[] extData;
        /// <summary>
        /// 功率
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public byte rssi;
    }
    /// <summary>
    /// 协议封包工具
    /// </summary>
    public static class PDU
    {
        /// <summary>
        /// 设置头部
        /// </summary>
        private static Msg_Data GetMsgHead_Buffer(Msg_ID id)
        {
            // CRC_Data is left null here; CreateMsg_buffer fills it only after the data field is
            // final, since the CRC depends on it.
            Msg_Data data = new Msg_Data();
            data.Msg_Head = new Msg_Head();
            // ASCII "DSRF" gives exactly the four bytes that the ByValArray size of ProtocolType
            // requires for marshalling.
            data.Msg_Head.ProtocolType = Encoding.ASCII.GetBytes("DSRF");
            data.Msg_Head.Version = 0x02;
            data.Msg_Head.Msg_ID = id;
            return data;
        }
        /// <summary>
        /// 获取Log_On_REQ
        /// </summary>
        public static byte[] GetLogOn_Buffer()
        {
            // The data field is two zero-padded 16-byte ASCII fields, so data is 32 bytes and the
            // whole frame is 8 + 2 + 32 = 42 bytes.
            Msg_Data msg_data = GetMsgHead_Buffer(Msg_ID.Log_On_REQ);
            List<byte> ls = new List<byte>();
            byte[] username = Encoding.ASCII.GetBytes("admin");
            byte[] userbyte = new byte[16];
            // CopyTo places the text at the start and leaves the rest of the 16 bytes zero; text
            // longer than 16 bytes would make CopyTo throw.
            username.CopyTo(userbyte, 0);
            ls.AddRange(userbyte);
            byte[] password = Encoding.ASCII.GetBytes("888888");
            byte[] passwordbyte = new byte[16];
            password.CopyTo(passwordbyte, 0);
            ls.AddRange(passwordbyte);

            ushort datalen = (ushort)ls.Count;
            // BitConverter emits the host's byte order (little-endian on common platforms), so
            // reversing gives big-endian: 32 becomes {0x00, 0x20}.
            msg_data.Data_Length = BitConverter.GetBytes(datalen).Reverse().ToArray();
            msg_data.Data = ls.ToArray();
            return CreateMsg_buffer(msg_data);
        }
        /// <summary>
        /// 获取  Heart_Beat_REQ
        /// </summary>
        public static byte[] GetHeartBeat_Buffer()
        {

            Msg_Data data = GetMsgHead_Buffer(Msg_ID.Heart_Beat_REQ);
            // A null data field is skipped by CreateMsg_buffer, so the CRC covers only the two
            // zero length bytes and the frame is 10 bytes.
            data.Data = null;
            data.Data_Length = new byte[] { 0x00, 0x00 };
            return CreateMsg_buffer(data);
        }
        /// <summary>
        /// 7.3.呼叫标签请求（蜂鸣器）
        /// 当服务器收到蜂鸣器消息后，根据数据域中的标签，发送呼叫标签命令给RFID接入管理器（中继器）或RFID远距离电子标签（发射器），发送的方式由数据域中模式决定。
        /// </summary>
        public static byte[] GetCallTag_Buffer(int Slot, int id, int Mode, int seconds)
        {
            // Big-endian tag number: 1906309 is 0x001D1685, giving 00 1D 16 85.
            byte[] cardid = BitConverter.GetBytes(id).Reverse().ToArray();
            Msg_Data data = GetMsgHead_Buffer(Msg_ID.Call_EleLabel_REQ);
            data.Data_Length = new byte[] { 0x00, 0x07 };
            // Data layout: slot, four ID bytes, seconds, mode, making a 17-byte frame.
            data.Data = new byte[7]; // {Slot, cardID[0], cardID[1], cardID[2], cardID[3], seconds, Mode};
            // The cast keeps only the low byte of Slot, while Convert.ToByte below throws
            // OverflowException for seconds or Mode outside 0 to 255.
            data.Data[0] = (byte)Slot;//给data.Data赋值
            Array.Copy(cardid, 0, data.Data, 1, 4);
            data.Data[5] = Convert.ToByte(seconds);
            data.Data[6] = Convert.ToByte(Mode);
            return CreateMsg_buffer(data);
        }
        /// <summary>
        /// 发送短消息
        /// 当上位机收到后台发送的短消息信息后，根据数据域中的ID，选择合适的数据发送渠道，向对应的电子标签发送短消息
        /// </summary>
        public static byte[] GetSendShortMsg_Buffer(string smsg, int id)
        {
            // Null or empty text yields an empty array, not a frame, so callers must not treat the
            // result as always sendable.
            if (string.IsNullOrEmpty(smsg))
                return new byte[] { };
            // Encoding.Default depends on the runtime (UTF-8 on .NET Core, the system ANSI code
            // page on .NET Framework), so the byte count can differ from the character count.
            byte[] msgbuffer = Encoding.Default.GetBytes(smsg);
            byte[] idbuff = BitConverter.GetBytes(id).Reverse().ToArray();
            Msg_Data data = GetMsgHead_Buffer(Msg_ID.Call_EleLabel_MSG_REQ);
            // The data field is a fixed 124 bytes: type byte, 4-byte ID, 2 zero bytes, 6 time
            // bytes, a length byte and 110 text bytes (14 + 110 = 124), with unused text bytes
            // left zero.
            data.Data = new byte[124];
            data.Data[0] = 2;
            Array.Copy(idbuff, 0, data.Data, 1, 4);
            byte[] count = new byte[2];
            // The copied array is freshly zeroed, so bytes 5 and 6 stay zero.
            Array.Copy(count, 0, data.Data, 5, 2);
            // The year is sent as an offset from 2020 (2025 becomes 5); years before 2020 make
            // Convert.ToByte throw.
            data.Data[7] = Convert.ToByte(DateTime.Now.Year - 2020);
            data.Data[8] = Convert.ToByte(DateTime.Now.Month);
            data.Data[9] = Convert.ToByte(DateTime.Now.Day);
            data.Data[10] = Convert.ToByte(DateTime.Now.Hour);
            data.Data[11] = Convert.ToByte(DateTime.Now.Minute);
            data.Data[12] = Convert.ToByte(DateTime.Now.Second);
            // The limit counts bytes, not characters, so a multibyte character at the cut is
            // split.
            if (msgbuffer.Length > 110)
            {
                data.Data[13] = 110;
                Array.Copy(msgbuffer, 0, data.Data, 14, 110);
            }
            else
            {
                data.Data[13] = Convert.ToByte(msgbuffer.Length);
                Array.Copy(msgbuffer, 0, data.Data, 14, msgbuffer.Length);
            }
            // Only the low length byte is set, which is enough because the data field is always
            // 124 bytes, giving {0x00, 0x7C}.
            data.Data_Length = new byte[2] { 0x00, Convert.ToByte(data.Data.Length) };
            return CreateMsg_buffer(data);
        }
        /// <summary>
        /// 封包
        /// </summary>
        private static byte[] CreateMsg_buffer(Msg_Data msg_data)
        {
            //生成以下区域字节数据
            List<byte> ls = new List<byte>();
            ls.AddRange(msg_data.Data_Length);
            if (msg_data.Data != null)
                ls.AddRange(msg_data.Data);
            //消息数据区域计算CRC
            byte[] crc = CRC.usMBCRC16(ls.ToArray(), ls.Count);
            msg_data.Msg_Head.CRC_Data = crc;//赋值头部CRC
            // Marshals with Pack = 1 into 8 bytes: 4 tag, version, ID, 2 CRC.
            byte[] head = StructToBytes(msg_data.Msg_Head);
            List<byte> ls2 = head.ToList();
            ls2.AddRange(ls);
            return ls2.ToArray();
        }


        #region 结构体互相转换 无法在unity使用，无manage
        //结构体转字节组
        /// <summary>
        /// 结构体转  
        /// </summary>
        public static byte[] StructToBytes(object obj)
        {
            //取得结构体的大小  
            int size = Marshal.SizeOf(obj);
            // Marshal.SizeOf counts the marshalled layout, so fixed-size array fields add their
            // SizeConst and not a reference size.
            byte[] bytes = new byte[size];
            //分配结构体大小的内存空间
            IntPtr structPtr = Marshal.AllocHGlobal(size);
            //将结构体拷到分配好的内存空间  
            Marshal.StructureToPtr(obj, structPtr, false);
            //从内存空间拷到byte数组  
            Marshal.Copy(structPtr, bytes, 0, size);
            //释放内存空间  
            Marshal.FreeHGlobal(structPtr);
            //返回byte数组  
            return bytes;
        }
        /// <summary>
        /// 字节数组转结构体
        /// </summary>
        public static object BytesToStruct(byte[] bytes, Type type)
        {
            //得到结构体的大小  
            int size = Marshal.SizeOf(type);
            // Input shorter than the struct returns null; longer input is read only up to the
            // struct's size.
            if (size > bytes.Length) return null;
            //分配结构体大小的内存空间  
            IntPtr structPtr = Marshal.AllocHGlobal(size);
            //将byte数组拷到分配好的内存空间 
            Marshal.Copy(bytes, 0, structPtr, size);
            //将内存空间转换为目标结构体  
            object obj = Marshal.PtrToStructure(structPtr, type);
            //释放内存空间  
            Marshal.FreeHGlobal(structPtr);
            //返回结构体  
            return obj;
        }
        #endregion
    }
}
