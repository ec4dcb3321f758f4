using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace TalleLia
{
    /// <summary>
    /// Shared helpers: XML attribute names of the travel calibration, hex text and byte
    /// conversions, the bus CRCs and a few visual-tree searches.
    /// </summary>
    public static class Class_常用
    {
        public const string 上行程 = "上行程";
        public const string 中行程 = "中行程";
        public const string 下行程 = "下行程";
        public const string 上行程霍尔数 = "上行程霍尔数";
        public const string 中行程霍尔数 = "中行程霍尔数";
        public const string 下行程霍尔数 = "下行程霍尔数";
        public const string 修正上行程 = "修正上行程";
        public const string 修正中行程 = "修正中行程";
        public const string 修正下行程 = "修正下行程";

        #region 字符串转换
        public static byte 得到_Byte(string str)
        {
            str = str.Trim();
            return str.Length == 0 ? (byte)0 : Convert.ToByte(str, 16);
        }
        public static ushort 得到_Uint16(string str)
        {
            return Convert.ToUInt16(str.Trim(), 16);
        }
        public static ushort 得到_Uint16_十进制(string str)
        {
            str = str.Trim();
            return str.Length == 0 ? (ushort)0 : ushort.Parse(str);
        }
        /// <summary>
        /// Two hex digits a byte, white space ignored; a lone last digit is a byte of its own.
        /// </summary>
        public static byte[] 得到_串行数据(string str)
        {
            StringBuilder digits = new StringBuilder();
            foreach (char ch in str)
            {
                if (!char.IsWhiteSpace(ch)) digits.Append(ch);
            }
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < digits.Length; i += 2)
            {
                bytes.Add(Convert.ToByte(digits.ToString(i, Math.Min(2, digits.Length - i)), 16));
            }
            return bytes.ToArray();
        }
        public static string 得到_十六进制字符串(byte[] bs)
        {
            return BitConverter.ToString(bs).Replace('-', ' ');
        }
        public static string 得到_十六进制字符串(byte b)
        {
            return b.ToString("X2");
        }
        public static string 得到_十六进制字符串(ushort v)
        {
            return 得到_十六进制字符串((byte)(v >> 8)) + " " + 得到_十六进制字符串((byte)v);
        }
        #endregion

        #region 校验
        public static ushort 得到_Crc16(byte[] bs)
        {
            return 得到_Crc16(bs, 0, bs.Length);
        }
        public static ushort 得到_Crc16(byte[] bs, int len)
        {
            return 得到_Crc16(bs, 0, len);
        }
        /// <summary>
        /// CRC-16/MODBUS: reflected polynomial 0xA001, start 0xFFFF.
        /// </summary>
        public static ushort 得到_Crc16(byte[] bs, int start, int len)
        {
            ushort crc = 0xFFFF;
            for (int i = start; i < start + len; i++)
            {
                crc ^= bs[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return crc;
        }
        public static byte 得到_Crc8(byte[] bs)
        {
            return 得到_Crc8(bs, 0, bs.Length);
        }
        public static byte 得到_Crc8(byte[] bs, int len)
        {
            return 得到_Crc8(bs, 0, len);
        }
        /// <summary>
        /// CRC-8: polynomial 0x07, start 0, no final XOR, so a block with its CRC appended gives 0.
        /// </summary>
        public static byte 得到_Crc8(byte[] bs, int start, int len)
        {
            byte crc = 0;
            for (int i = start; i < start + len; i++)
            {
                crc ^= bs[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x80) != 0 ? (byte)((crc << 1) ^ 0x07) : (byte)(crc << 1);
                }
            }
            return crc;
        }
        #endregion

        #region 界面
        public static T FindVisualParent<T>(DependencyObject obj) where T : DependencyObject
        {
            while (obj != null && !(obj is T))
            {
                obj = VisualTreeHelper.GetParent(obj);
            }
            return (T)obj;
        }
        public static bool IsMouseOverScrollbar(object sender, Point p)
        {
            HitTestResult result = VisualTreeHelper.HitTest(sender as Visual, p);
            return result != null && FindVisualParent<ScrollBar>(result.VisualHit) != null;
        }
        public static void ScrollToBottom(TreeView mTreeView)
        {
            ScrollViewer mScrollViewer = DragDropExtension.GetFirstVisualChild<ScrollViewer>(mTreeView);
            if (mScrollViewer != null) mScrollViewer.ScrollToEnd();
        }
        #endregion
    }
}
