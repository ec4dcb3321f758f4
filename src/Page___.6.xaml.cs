/*
 * Code-behind for a page whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace TalleLia
{
    /// <summary>
    /// Page_通道.xaml 的交互逻辑
    /// </summary>
    public partial class Page_通道 : Page
    {
        public Page_通道()
        {
            InitializeComponent();
        }
    }
}
