/*
 * Wraps one COM device in a WPF control. The constructor subscribes to the device's state, routing
 * and sample-rate events and to the settings panel's ready event, then shows the name, routing
 * light and native panel. Values the user sets in the panel go from the plug wrapper's
 * ParamRecieved into the device's SetParameter, and device state changes come back through
 * UpdatePluginParameters. Rename, routing edit, refresh, removal, drops and the mouse wheel are
 * not acted on here but raised as events for the host window. Release undoes the constructor's
 * device subscriptions and tears down the native panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using RedNetBusinessLayerLib;

namespace RednetControl
{
    /// <summary>
    /// One device in the device stack: a header with its name and routing status, and below it the
    /// device's own native settings panel.
    /// </summary>
    public partial class DeviceControl : UserControl
    {
        public delegate void DeviceEventHandler(object sender);
        public delegate void NameChangeHandler(object sender, string name);
        /// <summary>
        /// Win32Host_MouseWheel passes the host's Down flag through unchanged as Direction.
        /// </summary>
        public delegate void MouseWheelHandler(object sender, bool Direction);
        /// <summary>
        /// DeviceControl_Drop passes this control as both the first and the last argument and the
        /// dropped control in the middle; the returned bool is not used here.
        /// </summary>
        public delegate bool DropHandler(object source, object dropped, object target);
        public delegate void FirmwareUpdateDoneHandler(object sender);

        public event NameChangeHandler NameChangeEvent;
        public event DeviceEventHandler SampleRateChangedEvent;
        public event DeviceEventHandler StateChangedEvent;
        public event DeviceEventHandler RefreshDevicesEvent;
        public event DeviceEventHandler UpdateDoneEvent;
        public event MouseWheelHandler _MouseWheelEvent;
        public event DeviceEventHandler _EditRoutingEvent;
        public event DeviceEventHandler _DeviceDeletedEvent;
        public event DropHandler _DropEvent;

        private ATLUserDevice _UserDevice;
        private ScrollViewer _Scroller;
        /// <summary>
        /// Created once with the field, so the same settings object serves every rebuild of the
        /// panel; only the plug wrapper and Win32 host subscriptions are redone by each
        /// CreateSettingsPanel.
        /// </summary>
        private DeviceSettings _Settings = new DeviceSettings();
        /// <summary>
        /// The path the current panel was built from; CheckDeviceSkin compares the device's path
        /// against it.
        /// </summary>
        private string _ResourcePath;
        /// <summary>
        /// Made anew each time the device menu opens, and run by PrefMaster_Click.
        /// </summary>
        private MenuAction _PrefMasterAction;
        /// <summary>
        /// Set when the header is pressed and cleared when a drag starts. Still set at button up
        /// means the press was a click, which folds the panel.
        /// </summary>
        private Point? _HeaderPressPoint;

        public ATLUserDevice UserDevice
        {
            get { return _UserDevice; }
        }

        public DeviceControl(ATLUserDevice device, ScrollViewer scroller)
        {
            InitializeComponent();
            _UserDevice = device;
            _Scroller = scroller;

            // Each subscription here has its matching removal in Release; adding one means
            // removing it there too.
            _UserDevice.DeviceStateChanged += UserDevice_DeviceStateChanged;
            _UserDevice.RoutingStateChanged += UpdateRoutingStatus;
            _UserDevice.DeviceSampleRateChanged += UserDevice_DeviceSampleRateChanged;
            // Subscribed before CreateSettingsPanel runs, so the handler is already in place when
            // the panel reports ready.
            _Settings._IPlugReady += Settings_IPlugReady;

            ShowName();
            UpdateRoutingStatus();
            CreateSettingsPanel();
        }

        /// <summary>
        /// Lets go of the device's events and the native panel; the control is not used again.
        /// </summary>
        internal void Release()
        {
            _UserDevice.DeviceStateChanged -= UserDevice_DeviceStateChanged;
            _UserDevice.RoutingStateChanged -= UpdateRoutingStatus;
            _UserDevice.DeviceSampleRateChanged -= UserDevice_DeviceSampleRateChanged;
            ReleaseSettingsPanel();
        }

        void ShowName()
        {
            string name;
            _UserDevice.GetName(out name);
            DeviceName.Text = name;
        }

        public void UpdateRoutingStatus()
        {
            // Starts as Error, so an exception from GetParameter leaves Error, which falls to the
            // default branch and lights red.
            eIBusinessLayerRoutingStatus_t status = eIBusinessLayerRoutingStatus_t.Error;
            try
            {
                double value;
                string text;
                _UserDevice.GetParameter("RoutingStatus", out value, out text);
                // The double is cut to an int before the enum cast, so a value of 1.0 becomes the
                // member numbered 1.
                status = (eIBusinessLayerRoutingStatus_t)(int)value;
            }
            catch (Exception)
            {
            }

            switch (status)
            {
                case eIBusinessLayerRoutingStatus_t.Good:
                    RoutingStatusLight.Fill = Brushes.LimeGreen;
                    break;
                case eIBusinessLayerRoutingStatus_t.Warning:
                    RoutingStatusLight.Fill = Brushes.Orange;
                    break;
                case eIBusinessLayerRoutingStatus_t.InProgress:
                    RoutingStatusLight.Fill = Brushes.DodgerBlue;
                    break;
                default:
                    RoutingStatusLight.Fill = Brushes.Red;
                    break;
            }
            // Enum ToString is used, so a number with no named member shows as digits in the
            // tooltip.
            RoutingStatusLight.ToolTip = "Routing: " + status;
        }

        #region Settings panel

        void CreateSettingsPanel()
        {
            // Stored so that CheckDeviceSkin can later tell whether the skin has changed.
            _UserDevice.GetResourcePath(out _ResourcePath);
            _Settings.PlugWrapper.ParamRecieved += PlugWrapper_ParamRecieved;
            _Settings.Create(SettingsContainer, _ResourcePath, _Scroller);
            _Settings.Win32Host._MouseWheel += Win32Host_MouseWheel;
        }

        void ReleaseSettingsPanel()
        {
            // Handlers come off before the host is detached and disposed, so nothing from the old
            // panel reaches the device during teardown. Clearing Child empties the container for
            // the next CreateSettingsPanel.
            _Settings.PlugWrapper.ParamRecieved -= PlugWrapper_ParamRecieved;
            _Settings.Win32Host._MouseWheel -= Win32Host_MouseWheel;
            _Settings.Detach(SettingsContainer);
            _Settings.Win32Host.Dispose();
            SettingsContainer.Child = null;
        }

        /// <summary>
        /// Makes the panel again when the device's resource path (its skin) has changed.
        /// </summary>
        public void CheckDeviceSkin()
        {
            string path;
            _UserDevice.GetResourcePath(out path);
            // Compared by value: the same path does nothing, and a different path rebuilds the
            // panel.
            if (path != _ResourcePath)
            {
                ReskinForSampleRate();
            }
        }

        /// <summary>
        /// Makes the panel again, so the native side draws it for the rate now in force.
        /// </summary>
        public void ReskinForSampleRate()
        {
            ReleaseSettingsPanel();
            CreateSettingsPanel();
        }

        /// <summary>
        /// True when the device's channels change above 96 kHz.
        /// </summary>
        public bool DeviceNeedsHighSampleRateSkin()
        {
            // Starts at zero, so if the call throws, the method answers false.
            int changes = 0;
            try
            {
                // Asks about 192000 Hz. Any nonzero answer means the device's channels change at
                // that rate.
                _UserDevice.IOChangesAtFS(192000, out changes);
            }
            catch (Exception)
            {
            }
            return changes != 0;
        }

        void Settings_IPlugReady(object sender)
        {
            HostWindow host = Window.GetWindow(this) as HostWindow;
            // A control not yet inside a HostWindow gets null here and hides both controls, just
            // as when the host does not expose them.
            if ((null == host) || (false == host.ExposeLoopback))
            {
                _Settings.PlugWrapper.HideControlByName("Loopback", 1);
            }
            if ((null == host) || (false == host.ExposeGainDisplayOffset))
            {
                _Settings.PlugWrapper.HideControlByName("GainDisplayOffset", 1);
            }
            // Runs after the hiding, so the values are filled into the panel as it will be shown.
            UpdatePluginParameters();
        }

        /// <summary>
        /// Gives each parameter of the panel the device's value and tooltip.
        /// </summary>
        public void UpdatePluginParameters()
        {
            // Stays 0 if the count cannot be read, and then the loop below does nothing.
            int count = 0;
            try
            {
                _Settings.PlugWrapper.GetParamCount(out count);
            }
            catch (Exception)
            {
            }

            for (int i = 0; i < count; i++)
            {
                // A parameter the device does not know leaves the rest of the panel to be filled.
                try
                {
                    string name, sValue, tooltip;
                    double value;
                    // The panel maps index i to a name. The device is asked by name, and the
                    // answer is set back by index.
                    _Settings.PlugWrapper.GetParamConfig(i, out name);
                    _UserDevice.GetParameter(name, out value, out sValue);
                    _Settings.PlugWrapper.SetParam(i, value, sValue);
                    _UserDevice.GetParameterTooltip(name, out tooltip);
                    _Settings.PlugWrapper.SetParamTooltip(i, tooltip);
                }
                catch (Exception)
                {
                }
            }
        }

        void PlugWrapper_ParamRecieved(int idx, double value, string sValue, string ParamName)
        {
            _UserDevice.SetParameter(idx, value, sValue, ParamName);
        }

        void Win32Host_MouseWheel(object sender, bool Down)
        {
            if (_MouseWheelEvent != null)
                _MouseWheelEvent(this, Down);
        }

        #endregion

        #region Device events

        void UserDevice_DeviceStateChanged()
        {
            // The panel shows the new state before listeners hear of it.
            UpdatePluginParameters();
            if (StateChangedEvent != null)
                StateChangedEvent(this);
        }

        void UserDevice_DeviceSampleRateChanged()
        {
            if (SampleRateChangedEvent != null)
                SampleRateChangedEvent(this);
        }

        #endregion

        #region Header: fold, drag and drop

        void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capturing the mouse keeps move and up events on the header even when the pointer
            // leaves it.
            _HeaderPressPoint = e.GetPosition(this);
            Header.CaptureMouse();
        }

        void Header_MouseMove(object sender, MouseEventArgs e)
        {
            if ((_HeaderPressPoint == null) || (e.LeftButton != MouseButtonState.Pressed))
                return;

            // If the system minimum is 4, a move of 5 in either direction starts a drag and a move
            // of 3 does not.
            Vector moved = e.GetPosition(this) - _HeaderPressPoint.Value;
            if ((Math.Abs(moved.X) > SystemParameters.MinimumHorizontalDragDistance) ||
                (Math.Abs(moved.Y) > SystemParameters.MinimumVerticalDragDistance))
            {
                // A drag, not a click: the header will not fold the panel.
                _HeaderPressPoint = null;
                Header.ReleaseMouseCapture();
                // The "Device" format is the one DeviceControl_Drop reads back; DoDragDrop returns
                // only when the drag ends.
                DragDrop.DoDragDrop(this, new DataObject("Device", this), DragDropEffects.Move);
            }
        }

        void Header_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Capture is released on every button up. After a drag, _HeaderPressPoint is already
            // null, so the panel does not fold.
            Header.ReleaseMouseCapture();
            if (_HeaderPressPoint != null)
            {
                _HeaderPressPoint = null;
                SettingsContainer.Visibility = (SettingsContainer.Visibility == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        void DeviceControl_Drop(object sender, DragEventArgs e)
        {
            // Data in any other format, or not a DeviceControl, gives null, and the drop is
            // ignored.
            DeviceControl dropped = e.Data.GetData("Device") as DeviceControl;
            if ((dropped != null) && (_DropEvent != null))
            {
                _DropEvent(this, dropped, this);
            }
            // Marked handled even when nothing was done, so the drop is not passed on to parent
            // elements.
            e.Handled = true;
        }

        /// <summary>
        /// Carries over what a rebuild of the stack would lose: whether the panel is folded away.
        /// </summary>
        public void CopyUIState(DeviceControl from)
        {
            SettingsContainer.Visibility = from.SettingsContainer.Visibility;
        }

        #endregion

        #region Device menu

        void DeviceMenu_Opened(object sender, RoutedEventArgs e)
        {
            // A fresh toggle each time, for the device as it is now.
            _PrefMasterAction = new MenuAction() { ParameterName = HostWindow._PrefMasterParam, Value = -1, UserDevice = _UserDevice, UIDevice = this };
            _PrefMasterAction.UpdateMenuState(PrefMasterItem);
        }

        void PrefMaster_Click(object sender, RoutedEventArgs e)
        {
            // Uses the action built in DeviceMenu_Opened, which runs when the menu opens, before
            // any item can be clicked.
            _PrefMasterAction.Execute();
        }

        void Rename_Click(object sender, RoutedEventArgs e)
        {
            NameEntry entry = new NameEntry();
            entry.Title = "Rename device";
            entry.TextLabel.Text = "Enter a new name";
            entry.Text.Text = DeviceName.Text;
            entry.Owner = Window.GetWindow(this);

            // ShowDialog returns a nullable bool, so both false and null count as cancelled. An
            // empty name is ignored, and the rename itself comes back through DoDeviceRename.
            if ((entry.ShowDialog() == true) && (entry.Text.Text.Length > 0) && (NameChangeEvent != null))
            {
                NameChangeEvent(this, entry.Text.Text);
            }
        }

        /// <summary>
        /// HostWindow's answer to a name change: the name to give the device, or null when it is
        /// taken, and the device keeps the name it has.
        /// </summary>
        public void DoDeviceRename(string name)
        {
            if (name != null)
            {
                // The name travels in the string argument under "DeviceName"; the index 0 and
                // value 0.0 carry nothing here.
                _UserDevice.SetParameter(0, 0.0, name, "DeviceName");
            }
            // Runs in both cases and reads the name back from the device, so the header shows
            // whatever the device now holds.
            ShowName();
        }

        void DeviceInformation_Click(object sender, RoutedEventArgs e)
        {
            DeviceInfo info = new DeviceInfo() { UserDevice = _UserDevice, Owner = Window.GetWindow(this) };
            info.ShowDialog();
        }

        void UpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.FileName = "RedNet Firmware";
            dlg.DefaultExt = ".dnt";
            dlg.Filter = "RedNet Firmware (.dnt)|*.dnt";

            if (dlg.ShowDialog() == true)
            {
                FirmwareUpdater updater = new FirmwareUpdater();
                // FirmwareUpdateDone is the completion callback, and it raises UpdateDoneEvent
                // with this control as sender.
                updater.DoFirmwareUpdate(dlg.FileName, _UserDevice, new FirmwareUpdateDoneHandler(FirmwareUpdateDone));
            }
        }

        void FirmwareUpdateDone(object sender)
        {
            if (UpdateDoneEvent != null)
                UpdateDoneEvent(this);
        }

        void EditRouting_Click(object sender, RoutedEventArgs e)
        {
            if (_EditRoutingEvent != null)
                _EditRoutingEvent(this);
        }

        void Refresh_Click(object sender, RoutedEventArgs e)
        {
            if (RefreshDevicesEvent != null)
                RefreshDevicesEvent(this);
        }

        void Remove_Click(object sender, RoutedEventArgs e)
        {
            // Release runs before the control leaves its panel, so the device stops calling into a
            // control no longer shown.
            Release();
            Panel stack = Parent as Panel;
            if (stack != null)
                stack.Children.Remove(this);

            if (_DeviceDeletedEvent != null)
                _DeviceDeletedEvent(this);
        }

        #endregion
    }
}
