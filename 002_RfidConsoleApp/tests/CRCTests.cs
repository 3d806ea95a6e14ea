using System.Text;
using Xunit;

namespace RfidConsoleApp.Tests
{
    public class CRCTests
    {
        [Fact]
        public void ModbusCheckValueIsLowByteFirst()
        {
            byte[] data = Encoding.ASCII.GetBytes("123456789");
            Assert.Equal(new byte[] { 0x37, 0x4B }, CRC.usMBCRC16(data, data.Length));
        }
    }
}
