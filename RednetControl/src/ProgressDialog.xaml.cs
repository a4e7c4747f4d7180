/*
 * A progress window wrapping a ProgressPanel. Once loaded, it strips the system menu from its
 * native window, and it closes itself when the panel raises _UpdateFinished.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace RednetControl
{
    /// <summary>
    /// Interaction logic for ProgressDialog.xaml
    /// </summary>
    public partial class ProgressDialog : Window
    {
        #region Constructors

        public ProgressDialog()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ProgressDialog_Loaded);
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        const int GWL_STYLE = -16;
        const int WS_SYSMENU = 0x80000;

        private void ProgressDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // The handle is read here rather than in the constructor because it is zero until the
            // window's source exists. The AND with ~WS_SYSMENU then clears only the 0x80000 bit
            // and keeps the other style bits.
            IntPtr handle = new WindowInteropHelper(this).Handle;

            // Remove the system menu so the user cannot close the window
            SetWindowLong(handle, GWL_STYLE, GetWindowLong(handle, GWL_STYLE) & ~WS_SYSMENU);

            ProgressPanelUI._UpdateFinished += new ProgressPanel.UpdateFinished(ProgressPanelUI__UpdateFinished);
        }

        private void ProgressPanelUI__UpdateFinished(object sender)
        {
            Close();
        }

        #endregion
    }
}
