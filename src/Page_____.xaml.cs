/*
 * Edits a number for a target TextBox through digit combo boxes in decimal or hexadecimal mode.
 * Callers set TextBox_输入目标 and 进制, then show the page; OK computes Value, writes it to the target
 * and hides the page.
 */
using System.Windows;
using System.Windows.Controls;
namespace TalleLia
{
    /// <summary>
    /// Page_数字输入.xaml 的交互逻辑
    /// </summary>
    public partial class Page_数字输入 : Page
    {
        /// <summary>
        /// Assumes the target text has at least two characters, or Substring throws; the first two
        /// characters go into the high and low hex boxes.
        /// </summary>
        public TextBox TextBox_输入目标 { get => this._TextBox_输入目标; 
            set { 
                _TextBox_输入目标 = value;
                string str = _TextBox_输入目标.Text;
                ComboBox_H.Text = str.Substring(0, 1);
                ComboBox_L.Text = str.Substring(1, 1);
            } 
        }
        public const byte 十进制 = 1, 十六进制 = 2;
        private byte _进制 = 十六进制;
        public byte 进制
        {
            get => this._进制;
            set
            {
                // Values other than the two constants leave both panels as they were.
                this._进制 = value;
                if  (_进制 == 十进制)
                {
                    this.StackPanel_十进制.Visibility = Visibility.Visible;
                    this.StackPanel_十六进制.Visibility = Visibility.Hidden;
                }
                if  (_进制 == 十六进制)
                {
                    this.StackPanel_十六进制.Visibility = Visibility.Visible;
                    this.StackPanel_十进制.Visibility = Visibility.Hidden;
                }
            }
        }
        private TextBox _TextBox_输入目标;
        public int Value;
        public Page_数字输入()
        {
            InitializeComponent();
            this.Visibility = Visibility.Hidden;
        }
        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            if (this.进制 == 十进制)
            {
                // Each SelectedIndex is taken as a digit, so indices 2, 5 and 5 give 255.
                this.Value = ComboBox_100.SelectedIndex * 100 + ComboBox_10.SelectedIndex * 10 + ComboBox_1.SelectedIndex;
                this.TextBox_输入目标.Text = this.Value.ToString();
            }
            if (this.进制 == 十六进制)
            {
                this.Value = ComboBox_H.SelectedIndex * 16 + ComboBox_L.SelectedIndex;
                // Indices 15 and 15 give 255, which fits the byte cast; the text comes from
                // Class_常用.得到_十六进制字符串.
                this.TextBox_输入目标.Text = Class_常用.得到_十六进制字符串((byte)this.Value);
            }
            this.Visibility = Visibility.Hidden;
        }
    }
}
