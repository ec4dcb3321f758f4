/*
 * Hosts a WPF page whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
namespace TalleLia
{
    /// <summary>
    /// Page_模块.xaml 的交互逻辑
    /// </summary>
    public partial class Page_模块 : Page
    {
        public Page_模块()
        {
            InitializeComponent();

        }
    }
}
