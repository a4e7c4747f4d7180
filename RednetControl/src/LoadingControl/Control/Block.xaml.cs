/*
 * Empty code-behind for a XAML control: it only loads its markup.
 */
using System.Windows.Controls;

namespace LoadingControl.Control
{
    public partial class Block : UserControl
    {
        public Block()
        {
            InitializeComponent();
        }
    }
}
