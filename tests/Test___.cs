/*
 * Checks the CRC functions against reference values, frame encoding and decoding in Class_IX报文 and
 * Class_IX485协议, and how Class_设备 reads scan replies, including its fallback for damaged or short
 * replies.
 */
using System.Linq;
using System.Text;
using GlobalDebug;
using TalleLia;
using Xunit;

namespace TalleLia.Tests
{
    /// <summary>
    /// Bus frames: the scan request and its reply, address writes and group control.
    /// </summary>
    public class Test_报文
    {
        // A scan reply from group 05, device 03: type 0x0011 and an 8-byte hardware ID.
        private static byte[] 扫描应答()
        {
            byte[] 数据 = { 0xF0, 0x0A, 0x00, 0x11, 0x82, 0x57, 0x2D, 0x98, 0x09, 0xF6, 0x01, 0x02 };
            // Serialized with 得到_报文 so the tests parse the same bytes a device would send back.
            return new Class_IX报文(0x05, 0x03, 0, Class_IX485协议.命令_读, 数据).得到_报文();
        }

        [Fact]
        public void 校验码与标准值一致()
        {
            byte[] bs = Encoding.ASCII.GetBytes("123456789");
            // Both CRCs are checked against their reference values over the ASCII string
            // "123456789".
            Assert.Equal(0x4B37, Class_常用.得到_Crc16(bs));
            Assert.Equal(0xF4, Class_常用.得到_Crc8(bs));
        }

        [Fact]
        public void 刷新设备发送读240长度10()
        {
            Class_IX报文 报文 = Class_IX485协议.读命令(new Class_设备((byte)0, (byte)0), 240, 10);
            // The frame is 0x55, two address bytes, command 0x07, data F0 0A, then the CRC16 low
            // byte first, as the short-frame test builds it.
            Assert.Equal(new byte[] { 0x55, 0x00, 0x00, 0x07, 0xF0, 0x0A, 0x79, 0xD8 }, 报文.得到_报文());
        }

        [Fact]
        public void 扫描应答解析出设备()
        {
            byte[] bs = 扫描应答();
            Class_IX报文 报文 = new Class_IX报文(bs);
            Assert.True(报文.is解析成功);
            Assert.Equal(7, 报文.命令);
            Assert.Equal(240, 报文.数据[0]);
            // The length byte must cover the 8-byte hardware ID.
            Assert.True(报文.数据[1] >= 8);

            Class_设备 设备 = new Class_设备(bs);
            Assert.Equal(0x05, 设备.地址H);
            Assert.Equal(0x03, 设备.地址L);
            Assert.Equal(0x0011, 设备.类型);
            Assert.Equal("82 57 2D 98 09 F6 01 02", 设备.strMac);
        }

        [Fact]
        public void 改动一个字节的应答被拒绝()
        {
            byte[] bs = 扫描应答();
            // Flipping one bit breaks the CRC, so parsing fails and the device falls back to
            // address 0 and an all-FF ID.
            bs[9] ^= 0x01;
            Assert.False(new Class_IX报文(bs).is解析成功);

            Class_设备 设备 = new Class_设备(bs);
            Assert.Equal(0, 设备.地址L);
            Assert.Equal(0, 设备.地址H);
            Assert.Equal("FF FF FF FF FF FF FF FF", 设备.strMac);
        }

        [Fact]
        public void 太短的报文解析失败()
        {
            byte[] bs = { 0x55, 0x00, 0x00 };
            ushort crc = Class_常用.得到_Crc16(bs);
            // A frame with a valid CRC16 but no command or data is still rejected.
            byte[] 报文 = { 0x55, 0x00, 0x00, (byte)crc, (byte)(crc >> 8) };
            Assert.False(new Class_IX报文(报文).is解析成功);

            byte[] 短应答 = new Class_IX报文(0x05, 0x03, 0, 0x07, new byte[] { 0xF0, 0x08, 0x00, 0x11, 1, 2, 3, 4 }).得到_报文();
            // 4 header bytes, 8 data bytes and 2 CRC bytes make 14; the length byte promises 8 ID
            // bytes but only 4 follow, so the ID falls back to all FF.
            Assert.Equal(14, 短应答.Length);
            Assert.Equal("FF FF FF FF FF FF FF FF", new Class_设备(短应答).strMac);
        }

        [Fact]
        public void 监视描述按命令取名()
        {
            byte[] 读 = new Class_IX报文(0x05, 0x03, 0, 0x07, new byte[] { 0x00, 0x01 }).得到_报文();
            // Command 0x07 gets the description "读"; command 0x0D, which has no name, leaves it
            // null.
            Assert.Equal("读", new Class_IX报文(读).str描述);
            byte[] 未知 = new Class_IX报文(0x05, 0x03, 0, 0x0D, new byte[] { 0x00, 0x01 }).得到_报文();
            Assert.Null(new Class_IX报文(未知).str描述);
        }

        [Fact]
        public void 写地址带硬件ID与新地址低字节在前()
        {
            Class_设备 设备 = new Class_设备(0x03, 0x0A);
            // Reading and writing back str地址 must leave both address bytes unchanged.
            设备.str地址 = 设备.str地址;
            Assert.Equal(0x0A, 设备.地址L);
            Assert.Equal(0x03, 设备.地址H);
            设备.MacDatas = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
            Class_IX报文 报文 = Class_IX485协议.写地址(设备, 0x07, 0x09);
            Assert.Equal(Class_IX485协议.命令_写, 报文.命令);
            // The data is register F2, length 0A, the 8-byte ID, then the new address bytes in
            // reverse of the arguments, 0x09 before 0x07.
            Assert.Equal(new byte[] { 0xF2, 0x0A, 1, 2, 3, 4, 5, 6, 7, 8, 0x09, 0x07 }, 报文.数据);

            Class_IX报文 广播 = Class_IX485协议.写地址_广播(0x07, 0x09);
            // Only the first eight bytes are compared, which leaves out the trailing CRC.
            Assert.Equal(new byte[] { 0x55, 0x00, 0x00, 0x02, 0x00, 0x02, 0x09, 0x07 }, 广播.得到_报文().Take(8));
        }

        [Fact]
        public void 控制命令带参数与不带参数()
        {
            Class_设备 组 = new Class_设备(0x03, 0x00);
            // Control data is the command byte followed by its parameters.
            Assert.Equal(new byte[] { 0x04, 50, 90 }, Class_IX485协议.控制命令(组, 4, new byte[] { 50, 90 }).数据);

            // Both an empty parameter text and null yield just the command byte; comparing only
            // five frame bytes keeps the CRC out of the check.
            Class_IX报文 报文 = Class_IX485协议.控制命令(组, 0x0A, Class_常用.得到_串行数据(""));
            Assert.Equal(new byte[] { 0x0A }, 报文.数据);
            Assert.Equal(new byte[] { 0x0A }, Class_IX485协议.控制命令(组, 0x0A, null).数据);
            Assert.Equal(new byte[] { 0x55, 0x00, 0x03, 0x03, 0x0A }, 报文.得到_报文().Take(5));
        }
    }
}
