/*
 * Checks the byte layout PDU builds. Each packet is the ASCII magic "DSRF", version byte 2, a
 * message id byte, and two CRC bytes stored low byte first. These are followed by a two-byte
 * big-endian body length and the body. The CRC covers everything after itself: the length field
 * plus the body.
 */
using System;
using System.Linq;
using System.Text;
using Xunit;

namespace RfidConsoleApp.Tests
{
    public class PDUTests
    {
        static readonly byte[] Magic = Encoding.ASCII.GetBytes("DSRF");

        [Fact]
        public void ModbusCheckValueIsLowByteFirst()
        {
            byte[] data = Encoding.ASCII.GetBytes("123456789");
            // The Modbus CRC-16 check value of "123456789" is 0x4B37, returned low byte first.
            Assert.Equal(new byte[] { 0x37, 0x4B }, CRC.usMBCRC16(data, data.Length));
        }

        [Fact]
        public void LogOnCarriesPaddedUserAndPassword()
        {
            // User and password are each zero-padded to 16 bytes ("admin" 5+11, "888888" 6+10),
            // giving a body length of 0x20 = 32.
            byte[] expected = Magic.Concat(new byte[] { 0x02, 0x01, 0xB6, 0x82, 0x00, 0x20 })
                .Concat(Encoding.ASCII.GetBytes("admin")).Concat(new byte[11])
                .Concat(Encoding.ASCII.GetBytes("888888")).Concat(new byte[10]).ToArray();
            Assert.Equal(expected, PDU.GetLogOn_Buffer());
        }

        [Fact]
        public void HeartBeatHasCrcOverZeroLength()
        {
            // With an empty body, the CRC covers only the two zero length bytes.
            byte[] expected = Magic.Concat(new byte[] { 0x02, 0x04, 0x01, 0xB0, 0x00, 0x00 }).ToArray();
            Assert.Equal(expected, PDU.GetHeartBeat_Buffer());
        }

        [Fact]
        public void CallTagPutsSlotCardSecondsMode()
        {
            byte[] expected = Magic.Concat(new byte[] { 0x02, 0x06, 0x71, 0xE6, 0x00, 0x07, 0x00, 0x00, 0x1D, 0x16, 0x85, 0x05, 0x05 }).ToArray();
            // Body length 7: slot, card 1906309 (0x1D1685) big-endian, then seconds 5 and mode 5.
            Assert.Equal(expected, PDU.GetCallTag_Buffer(0, 1906309, 5, 5));
        }

        [Fact]
        public void ShortMessageHasFixedFieldAndCutsText()
        {
            byte[] packet = PDU.GetSendShortMsg_Buffer(new string('a', 120), 1906309);
            // 134 bytes = 8 header + 2 length + 124 body (0x7C).
            Assert.Equal(134, packet.Length);
            Assert.Equal(Magic.Concat(new byte[] { 0x02, 0x09 }), packet.Take(6));
            // The CRC spans the 126 bytes from offset 8 to the end.
            Assert.Equal(CRC.usMBCRC16(packet.Skip(8).ToArray(), 126), packet.Skip(6).Take(2));
            Assert.Equal(new byte[] { 0x00, 0x7C, 0x02, 0x00, 0x1D, 0x16, 0x85, 0x00, 0x00 }, packet.Skip(8).Take(9));
            // The year is stored as an offset from 2020 and the month as-is, both from the current
            // clock.
            Assert.Equal(DateTime.Now.Year - 2020, packet[17]);
            Assert.Equal(DateTime.Now.Month, packet[18]);
            // The text length byte is capped at 110, and the text field is always 110 bytes,
            // zero-padded.
            Assert.Equal(110, packet[23]);
            Assert.Equal(Enumerable.Repeat((byte)'a', 110), packet.Skip(24));

            packet = PDU.GetSendShortMsg_Buffer("hi", 1);
            Assert.Equal(2, packet[23]);
            Assert.Equal(new byte[] { (byte)'h', (byte)'i' }.Concat(new byte[108]), packet.Skip(24));
            // Empty text produces an empty array rather than a packet.
            Assert.Empty(PDU.GetSendShortMsg_Buffer("", 1));
        }

        [Fact]
        public void StructRoundTripsAndShortInputGivesNull()
        {
            Msg_Head head = new Msg_Head { ProtocolType = Magic, Version = 2, Msg_ID = Msg_ID.Heart_Beat_REQ, CRC_Data = new byte[] { 0x01, 0xB0 } };
            byte[] bytes = PDU.StructToBytes(head);
            // Msg_Head serializes to 8 bytes in field order.
            Assert.Equal(Magic.Concat(new byte[] { 0x02, 0x04, 0x01, 0xB0 }), bytes);
            Msg_Head back = (Msg_Head)PDU.BytesToStruct(bytes, typeof(Msg_Head));
            Assert.Equal(Msg_ID.Heart_Beat_REQ, back.Msg_ID);
            Assert.Equal(head.CRC_Data, back.CRC_Data);
            // Input shorter than the 8-byte struct yields null.
            Assert.Null(PDU.BytesToStruct(new byte[7], typeof(Msg_Head)));
        }
    }
}
