/*
 * A user control showing a loading animation with a message text. SetMessageText replaces the
 * text, and Start and Stop flip _IsRunning.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace LoadingControl.Control
{
    public partial class LoadingAnimation : UserControl
    {
        private bool _IsRunning = true;

        public LoadingAnimation()
        {
            InitializeComponent();
        }

        internal void Stop()
        {
            Storyboard storyboard = FindResource("ProgressAnimation") as Storyboard;
            // The flag changes only when the ProgressAnimation resource is a Storyboard.
            // FindResource throws rather than returning null when the key is missing.
            if (storyboard != null && _IsRunning)
            {
                _IsRunning = false;
            }
        }

        internal void SetMessageText(string Message)
        {
            MessageText.Text = Message;
        }

        internal void Start()
        {
            Storyboard storyboard = FindResource("ProgressAnimation") as Storyboard;
            if (storyboard != null && !_IsRunning)
            {
                _IsRunning = true;
            }
        }
    }
}
