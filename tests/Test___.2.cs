using System.Xml;
using TalleLia;
using Xunit;

namespace TalleLia.Tests
{
    /// <summary>
    /// Register values from the property template, as the property page writes them.
    /// </summary>
    public class Test_属性
    {
        private static Class_属性 属性(string 类型, string 值, string 只读)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement e = doc.CreateElement("Param");
            e.SetAttribute("Name", "霍尔数");
            e.SetAttribute("Address", "0x0C");
            e.SetAttribute("Len", "2");
            e.SetAttribute("Type", 类型);
            e.SetAttribute("Value", 值);
            e.SetAttribute("OnlyRead", 只读);
            return new Class_属性(e);
        }

        [Fact]
        public void D16十进制值写成高字节在前()
        {
            Class_属性 p = 属性("D16", "300", "F");
            p.修正值();
            Assert.Equal(new byte[] { 0x01, 0x2C }, p.值内容);
            Assert.Equal("300", p.str值);
            Assert.Equal(0x0C, p.值起始地址);
            Assert.False(p.只读);
        }

        [Fact]
        public void D8只保留低字节()
        {
            Class_属性 p = 属性("D8", "300", "T");
            p.修正值();
            Assert.Equal(new byte[] { 44 }, p.值内容);
            Assert.Equal("44", p.str值);
            Assert.True(p.只读);
        }

        [Fact]
        public void HEX值按字节显示()
        {
            Class_属性 p = 属性("HEX", "0x0A0B", "F");
            p.修正值();
            Assert.Equal(new byte[] { 0x0A, 0x0B }, p.值内容);
            Assert.Equal("0A 0B", p.str值);
        }
    }
}
