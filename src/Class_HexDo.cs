/*
 * Loads firmware images from Intel HEX text or raw binary files into a single 64 KB byte buffer
 * and exposes the loaded span as fixed-size packets for transfer. Both loaders fill the buffer and
 * record two bounds: the full 32-bit start address, whose low 16 bits index the buffer, and an
 * exclusive end index. The HEX loader takes the lowest data address as the start and the highest
 * plus one as the end. 起始包_地址, 包个数 and 得到_包地址 then derive packet-aligned addresses from those
 * bounds, so they are only meaningful after a successful load.
 */
using System;
using System.IO;


namespace TalleLia
{
    class Class_HexDo
    {
        
        /// <summary>
        /// Exclusive end of loaded data as a buffer index; starts at 0 so the first data byte
        /// raises it.
        /// </summary>
        uint 缓存_结束地址 = 0x00;
        /// <summary>
        /// Buffer index of the start, taken from the low 16 bits of 完整的起始地址; the setter replaces
        /// only those bits, e.g. 0x0800FFFF set to 0x1234 gives 0x08001234.
        /// </summary>
        ushort 缓存_起始地址 { get { return (ushort)(完整的起始地址 & 0xFFFF); } set { 完整的起始地址 &= 0xFFFF0000;  完整的起始地址 |= value; } }



        ///////////////////////////////////////////////////////////
        public uint 起始包_地址
        {
            // Rounds the start down to a packet boundary, e.g. 0x08001234 with 256-byte packets
            // gives 0x08001200.
            get { return 完整的起始地址 / 包尺寸 * 包尺寸; }
        }

        public ushort 包个数
        {
            get
            {
                // Packet count from the aligned start to the end, rounded up: start 0x08001234 and
                // end 0x1300 give (0x1300 - 0x1200 + 255) / 256 = 1.
                return (ushort)((缓存_结束地址 - (起始包_地址 & 0xFFFF) + (包尺寸 - 1)) / 包尺寸);//Hex文件里每行是连续地址，而WriteAdrPage参数是按256字节对齐
            }
        }

        public uint 得到_包地址(ushort 包索引)
        {
            // Address of packet 包索引, counted in 包尺寸 steps from the aligned start.
            return ((uint)(起始包_地址 + 包索引 * 包尺寸));
        }



        ///////////////////////////////////////////////////////////

        public byte[] 缓存 = new byte[(UInt16.MaxValue + 1)];
        public uint 完整的起始地址 = 0;
        public ushort 包尺寸 = 256;

        public Class_HexDo()
        {
            // The low half starts at 0xFFFF so the first data address found while parsing becomes
            // the minimum.
            完整的起始地址 = (UInt16.MaxValue);
            缓存_结束地址 = 0x00;
        }



        public bool 解析HEX文件单行文本(string Hex文件单行文本)
        {
            if (Hex文件单行文本.Length == 0) return false;

            //文件格式校验
            if (!Hex文件单行文本.StartsWith(":")) return false;
            // Fields are read by fixed character position as in Intel HEX: byte count, 16-bit load
            // offset, record type, then data from character 9.
            byte cnt行字节数 = Class_常用.得到_Byte(Hex文件单行文本.Substring(1, 2));//Hex文件字节数
            ushort 行的起始地址 = Class_常用.得到_Uint16(Hex文件单行文本.Substring(3, 4));//Hex文件V1.0是分段的
            byte cnt行的命令 = Class_常用.得到_Byte(Hex文件单行文本.Substring(7, 2));//第7、8个为00，表示正常继续取数据

            // A type 04 record sets the upper 16 bits from its data and resets the low half to
            // 0xFFFF, so the minimum search restarts; ":02000004080..." gives 0x0800FFFF.
            if(cnt行的命令==0x04) {完整的起始地址 = (uint)(Class_常用.得到_Uint16(Hex文件单行文本.Substring(9, 4))*65536+ (UInt16.MaxValue)) ;} //遇到0x04就需设置地址高位作为起始地址
            // Every record other than type 00, including 04 after it is handled, returns false and
            // stores no data.
            if (cnt行的命令 != 0x00) return false;

            for (int i = 0; i < cnt行字节数; i++)
            {
                int 字节地址 = 行的起始地址+i;
                // Each data byte goes into the buffer at its 16-bit offset while the lowest and
                // highest addresses are tracked.
                缓存[字节地址] = Class_常用.得到_Byte(Hex文件单行文本.Substring(9 + 2 * i, 2));
                if (字节地址 < 缓存_起始地址) 缓存_起始地址 = (ushort)字节地址;
                if (字节地址 >= 缓存_结束地址) 缓存_结束地址 = (uint)字节地址 + 1;
            }

            return true;
        }

        public bool 解析HEX文件(string FileName)
        {
            // Both bounds are reset before each file so the minimum and maximum searches start
            // fresh.
            完整的起始地址 = (UInt16.MaxValue);
            缓存_结束地址 = 0x00;
            try
            {
                using (StreamReader streamReader = new StreamReader(FileName))
                {
                    if (streamReader != null)
                    {
                        string str = null;
                        while ((str = streamReader.ReadLine()) != null) this.解析HEX文件单行文本(str);
                        return true;
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                // Any failure, such as a missing file, is reported only as false.
                return false;
            }
        }

        /// <summary>
        /// 从BIN文件加载缓存
        /// </summary>
        /// <param name="FileName">BIN文件名</param>
        /// <param name="装载地址">装载追加的地址</param>
        /// <returns></returns>
        public bool 解析Bin文件(string FileName, uint 装载地址 = 0x08001800)
        {
            try
            {
                using (FileStream fileStream = new FileStream(FileName, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader binaryReader = new BinaryReader(fileStream);
                    if (binaryReader != null)
                    {
                        // The load address sets the start; its low 16 bits become the buffer
                        // offset, e.g. 0x08001800 gives offset 0x1800.
                        完整的起始地址 =装载地址;
                        // Reads the whole file from that offset; a file too long to fit past it
                        // makes Read throw, which returns false.
                        int cnt = binaryReader.Read(缓存, 缓存_起始地址, (int)fileStream.Length);

                        // End index is offset plus bytes read, e.g. 0x1800 + 0x400 = 0x1C00.
                        缓存_结束地址 = (ushort)(缓存_起始地址 + cnt);

                        return true;
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                return false;
            }

        }
    }

}
