/*
 * A drop target for dragged device controls. A drop raises _DeviceDropEvent, and the control can
 * be resized to match the layout orientation and can show or hide a drag prompt row.
 */
using System.Windows;
using System.Windows.Controls;

namespace RednetControl
{
    /// <summary>
    /// Interaction logic for NewDeviceSeparator.xaml
    /// </summary>
    public partial class NewDeviceSeparator : UserControl
    {
        private const double _SeparatorSize = 20;
        private const double _DragPromptHeight = 130;

        public NewDeviceSeparator()
        {
            InitializeComponent();
        }

        internal void SetOrientation(Orientation NewOrientation)
        {
            // Vertical fixes the height at 20 and clears Width so that layout decides it.
            // Horizontal does the reverse, fixing the width at 20.
            if (NewOrientation == Orientation.Vertical)
            {
                this.ClearValue(UserControl.WidthProperty);
                this.Height = _SeparatorSize;
            }
            else
            {
                this.Width = _SeparatorSize;
                this.ClearValue(UserControl.HeightProperty);
            }
        }

        public delegate void DeviceDropEvent(object source, object dropped, object target);
        public event DeviceDropEvent _DeviceDropEvent = null;

        private void Grid_Drop(object sender, DragEventArgs e)
        {
            // The dragged data must be stored under the "Device" format as a DeviceControl.
            // Anything else yields null and raises nothing, but the drop is still marked handled.
            // The separator is passed as both source and target.
            DeviceControl dropped = e.Data.GetData("Device") as DeviceControl;
            if (dropped != null && _DeviceDropEvent != null)
            {
                _DeviceDropEvent(this, dropped, this);
            }
            e.Handled = true;

        }
        public void ShowDragPromptRow(bool bShow)
        {
            if (bShow)
            {
                DragPromptRow.Height = new GridLength(_DragPromptHeight);
            }
            else
            {
                DragPromptRow.Height = new GridLength(0);
            }
        }
    }
}
