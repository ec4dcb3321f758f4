/*
 * An empty Windows Forms window that only runs the designer's initialisation.
 */
using System.Windows.Forms;

namespace TalleLia
{
    public partial class  Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }
    }
}
