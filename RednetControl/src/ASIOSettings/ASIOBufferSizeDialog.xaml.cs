using System.Windows;
using RednetControl.RegistryAccess;

namespace RednetControl.ASIOSettings
{
    /// <summary>
    /// Shows the ASIO buffer size in force and stores the one the user picks.
    /// </summary>
    public partial class ASIOBufferSizeDialog : Window
    {
        private const string _BufferSizeKeyName = "ASIOBufferSize";

        public ASIOBufferSizeDialog()
        {
            InitializeComponent();

            // The sizes an ASIO driver takes: powers of two from 32 to 2048 samples.
            for (uint size = 32; size <= 2048; size *= 2)
            {
                BufferSizeCombo.Items.Add(size);
            }

            // With no value stored yet, nothing is selected.
            uint current;
            if (RegRW.GetRegDWORD(HostWindow._RednetControlKeyPath, _BufferSizeKeyName, out current))
            {
                BufferSizeCombo.SelectedItem = current;
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if ((BufferSizeCombo.SelectedItem != null) &&
                !RegRW.SetRegDWORD(HostWindow._RednetControlKeyPath, _BufferSizeKeyName, (uint)BufferSizeCombo.SelectedItem))
            {
                MessageBox.Show("The buffer size could not be stored", "RedNet Control");
                return;
            }
            DialogResult = true;
        }
    }
}
