using System.Windows;

namespace RednetControl
{
    /// <summary>
    /// Interaction logic for AboutDialog.xaml; HostWindow fills Version and CopyrightString.
    /// </summary>
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
