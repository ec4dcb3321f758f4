/*
 * Opening a nonexistent port must return false rather than throw, and closing afterwards must
 * still succeed.
 */
using TalleLia;
using Xunit;

namespace TalleLia.Tests
{
    /// <summary>
    /// Opening the serial port.
    /// </summary>
    public class Test_串口
    {
        [Fact]
        public void 打不开的串口返回false()
        {
            Class_串口 串口 = new Class_串口();
            Assert.False(串口.打开串口("/dev/不存在的串口", "9600"));
            串口.关闭串口();
        }
    }
}
