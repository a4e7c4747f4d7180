/*
 * Polls a progress source every 300 ms on the UI thread and shows its percent and message. On each
 * tick the owner's _ProgressDialogUpdate handler fills four out values. _StepFinished is raised on
 * every tick that reports a finished step. _UpdateFinished is raised when the whole update reports
 * done, and polling stops at that point. The timer starts only once the control has loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Runtime.CompilerServices;

namespace RednetControl
{
    /// <summary>
    /// Interaction logic for ProgressPanel.xaml
    /// </summary>
    public partial class ProgressPanel : UserControl
    {

        public delegate void ProgressDialogUpdate(object Sender, out long PercentProgress, out string Message,
            out bool CompletedStep, out bool CompletedAll);
        /// <summary>
        /// Makes the event's add and remove accessors lock on the panel instance while a handler is
        /// attached or removed.
        /// </summary>
        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event ProgressDialogUpdate _ProgressDialogUpdate;

        public delegate void UpdateFinished(object sender);
        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event UpdateFinished _UpdateFinished;
        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event UpdateFinished _StepFinished;

        DispatcherTimer _Timer = new DispatcherTimer();

        public ProgressPanel()
        {
            InitializeComponent();
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Polling begins when the panel is loaded, not when it is constructed.
            _Timer.Tick += new EventHandler(_Timer_Tick);
            _Timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            _Timer.Start();
        }

        void _Timer_Tick(object sender, EventArgs e)
        {
            // With no subscriber a tick changes nothing, but the timer keeps running.
            if (_ProgressDialogUpdate != null)
            {
                string Message;
                long Percent;
                bool stepDone, updateDone;
                _ProgressDialogUpdate(this, out Percent, out Message, out stepDone, out updateDone);
                // The percent goes straight to the bar's Value, so the bar's own range limits what
                // is shown.
                Progress.Value = Percent;
                ProgressCaption.Text = Message;
                if (stepDone && _StepFinished != null)
                {
                    _StepFinished(this);
                }
                // If one tick reports both a finished step and a finished update, _StepFinished is
                // raised before _UpdateFinished.
                if (updateDone)
                {
                    // Stopped before the finish notice so no further ticks poll the source.
                    _Timer.Stop();
                    if (_UpdateFinished != null)
                    {
                        _UpdateFinished(this);
                    }
                }
            }
        }


    }
}
