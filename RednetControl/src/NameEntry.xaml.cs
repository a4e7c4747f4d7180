/*
 * A name-entry dialog. OK and Cancel set DialogResult, which closes a window opened with
 * ShowDialog and makes that call return true or false.
 */
using System.Windows;
using System.Windows.Controls;

namespace RednetControl
{
    /// <summary>
    /// Interaction logic for NameEntry.xaml
    /// </summary>
    public partial class NameEntry : Window
    {
        public NameEntry()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
