using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TalleLia.EditableTextBlock
{
    /// <summary>
    /// A text that turns into a text box while it is renamed; Enter or leaving the box keeps the
    /// new text, Escape brings the old one back.
    /// </summary>
    public partial class EditableTextBlock : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(EditableTextBlock),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private string m原文本;
        private bool m编辑中 = false;

        public EditableTextBlock()
        {
            InitializeComponent();
            IsEditable = true;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsEditable { get; set; }

        public bool IsInEditMode
        {
            get { return m编辑中; }
            set
            {
                m编辑中 = value;
                if (value)
                {
                    m原文本 = Text;
                    TextBox_编辑.Visibility = Visibility.Visible;
                    TextBlock_显示.Visibility = Visibility.Collapsed;
                }
                else
                {
                    TextBox_编辑.Visibility = Visibility.Collapsed;
                    TextBlock_显示.Visibility = Visibility.Visible;
                    Global.isEdit = false;
                }
            }
        }

        private void TextBox_编辑_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (TextBox_编辑.IsVisible)
            {
                TextBox_编辑.Focus();
                TextBox_编辑.SelectAll();
            }
        }

        private void TextBox_编辑_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                IsInEditMode = false;
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                Text = m原文本;
                IsInEditMode = false;
                e.Handled = true;
            }
        }

        private void TextBox_编辑_LostFocus(object sender, RoutedEventArgs e)
        {
            IsInEditMode = false;
        }
    }
}
