using System.Xml;
using GlobalDebug;
using TalleLia;
using Xunit;

namespace TalleLia.Tests
{
    /// <summary>
    /// Project tree nodes and the devices they stand for.
    /// </summary>
    public class Test_设备节点
    {
        [Fact]
        public void 工程组与模块节点得到设备()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement 工程 = doc.CreateElement("Project");
            工程.SetAttribute("ID", "00");
            工程.SetAttribute("Type", "Project");
            doc.AppendChild(工程);

            XmlElement 组 = Class_设备节点.组节点(工程, "03");
            工程.AppendChild(组);
            Assert.Equal("Group", 组.GetAttribute("Type"));
            Assert.Equal("0", 组.GetAttribute("Count"));

            Class_设备 设备 = new Class_设备(0x03, 0x05);
            设备.MacDatas = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
            XmlElement 模块 = Class_设备节点.设备节点(工程, 设备);
            组.AppendChild(模块);
            Assert.Equal("05", 模块.GetAttribute("ID"));
            Assert.Equal("01 02 03 04 05 06 07 08", 模块.GetAttribute("Mac"));
            Assert.Equal("0.001", 模块.GetAttribute(Class_常用.修正上行程));

            Class_设备 工程设备 = Class_设备节点.得到设备(工程);
            Assert.Equal(0, 工程设备.地址H);
            Assert.Equal(0, 工程设备.地址L);

            Class_设备 组设备 = Class_设备节点.得到设备(组);
            Assert.Equal(0x03, 组设备.地址H);
            Assert.Equal(0, 组设备.地址L);

            Class_设备 模块设备 = Class_设备节点.得到设备(模块);
            Assert.Equal(0x03, 模块设备.地址H);
            Assert.Equal(0x05, 模块设备.地址L);
            Assert.Equal(设备.MacDatas, 模块设备.MacDatas);

            模块.RemoveAttribute("Mac");
            Class_设备 无Mac = Class_设备节点.得到设备(模块);
            Assert.Equal(0x05, 无Mac.地址L);
            Assert.Equal("FF FF FF FF FF FF FF FF", 无Mac.strMac);
            Assert.Same(模块, 无Mac.mXmlElement);
        }
    }
}
