/*
 * Sends a frame the user types as text, with an optional CRC8 added as the last byte. A password
 * box unlocks an extra monitor column and the send control, and sets the global super-user flag.
 */
using System.Windows;
using System.Windows.Controls;

using GlobalDebug;


namespace TalleLia
{
    /// <summary>
    /// Page_工程.xaml 的交互逻辑，发送自定义数据
    /// </summary>
    public partial class Page_工程 : Page
    {
        private delegate void 委托_更新UI(string str);
        private event 委托_更新UI 事件_更新UI;


        public Page_工程()
        {
            InitializeComponent();
        }

        private void Button发送自定义数据_Click(object sender, RoutedEventArgs e)
        {
            byte[] bs;

            if (CheckBox_CRC.IsChecked == true)
            {
                // Appending " 00" reserves one last byte; CRC8 over the bytes before it then
                // overwrites that byte. For example, "01 02" becomes three bytes whose third holds
                // the CRC of the first two.
                bs = Class_常用.得到_串行数据(TextBox自定义数据.Text + " 00");
                byte crc = Class_常用.得到_Crc8(bs, bs.Length - 1);
                bs[bs.Length - 1] = crc;
            }
            else
            {
                bs = Class_常用.得到_串行数据(TextBox自定义数据.Text);
            }

            // The raw bytes are wrapped as a frame and go through the main window's normal send
            // path.
            Class_IX报文 mClass_报文 = new Class_IX报文(bs);
            Global.mWindow_Main.发送报文到串口(mClass_报文);
        }

        /// <summary>
        /// 工程密码更改
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Every change of the text re-checks it; only an exact match with the fixed password
            // goes on, any other input returns without changing anything.
            if (!PasswordBox_工程密码.Password.Equals("q2w3e4")) return;
            // Shows column 5 of the main window's monitor grid and enables sending custom data.
            Global.mWindow_Main.dataGrid_报文监视.Columns[5].Visibility = Visibility.Visible;
            发送自定义数据.IsEnabled = true;

            Global.is超级用户 = true;
        }
    }
}
