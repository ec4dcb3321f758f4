/*
 * Loads small HEX and BIN images into Class_HexDo and checks the start address, the packet count,
 * packet addresses and buffer contents, which sits at the low 16 bits of each address. The
 * expected counts match 256-byte packets counted from the first data address.
 */
using System.IO;
using TalleLia;
using Xunit;

namespace TalleLia.Tests
{
    /// <summary>
    /// Firmware files loaded into the upgrade buffer.
    /// </summary>
    public class Test_HexDo
    {
        /// <summary>
        /// Writes the lines to a temp file, requires the parse to return true, then deletes the
        /// file.
        /// </summary>
        private static Class_HexDo 解析HEX(params string[] 行)
        {
            string 文件 = Path.GetTempFileName();
            File.WriteAllLines(文件, 行);
            Class_HexDo hex = new Class_HexDo();
            Assert.True(hex.解析HEX文件(文件));
            File.Delete(文件);
            return hex;
        }

        [Fact]
        public void HEX文件带扩展地址()
        {
            Class_HexDo hex = 解析HEX(
                ":020000040800F2",
                ":10180000000102030405060708090A0B0C0D0E0F60",
                ":10190000101112131415161718191A1B1C1D1E1F5F",
                ":00000001FF");

            // The type-04 record supplies the upper address half 0x0800, so the first data record
            // lands at 0x08001800. The record at 0x1900 then starts packet 1, 256 bytes later.
            Assert.Equal(0x08001800u, hex.起始包_地址);
            Assert.Equal(2, hex.包个数);
            Assert.Equal(0x08001900u, hex.得到_包地址(1));
            // Offset 0x180F holds the last byte of the first record, showing the buffer uses only
            // the low 16 address bits.
            Assert.Equal(0x0F, hex.缓存[0x180F]);
            Assert.Equal(0x10, hex.缓存[0x1900]);
        }

        [Fact]
        public void 末字节在新包首地址也算一包()
        {
            Class_HexDo hex = 解析HEX(
                ":10180000000102030405060708090A0B0C0D0E0F60",
                ":01190000AA3C",
                ":00000001FF");
            // A single byte at 0x1900 still opens a second packet.
            Assert.Equal(2, hex.包个数);
        }

        [Fact]
        public void BIN文件装在装载地址()
        {
            string 文件 = Path.GetTempFileName();
            byte[] 数据 = new byte[300];
            for (int i = 0; i < 数据.Length; i++) 数据[i] = (byte)(i + 1);
            File.WriteAllBytes(文件, 数据);
            Class_HexDo hex = new Class_HexDo();
            Assert.True(hex.解析Bin文件(文件));
            File.Delete(文件);

            // 300 bytes from the default load address fill one full packet and 44 bytes of a
            // second; the last byte is (byte)(299 + 1) = 300 & 0xFF = 44.
            Assert.Equal(0x08001800u, hex.起始包_地址);
            Assert.Equal(2, hex.包个数);
            Assert.Equal(1, hex.缓存[0x1800]);
            Assert.Equal(44, hex.缓存[0x1800 + 299]);
        }

        [Fact]
        public void 缺失的文件返回false()
        {
            Class_HexDo hex = new Class_HexDo();
            // A missing file makes the parse return false instead of throwing.
            Assert.False(hex.解析HEX文件(Path.Combine(Path.GetTempPath(), "不存在的固件.hex")));
        }
    }
}
