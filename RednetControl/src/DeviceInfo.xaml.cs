/*
 * Fills a window with one device's details when it loads. Each value comes from UserDevice through
 * a name, address, resource-path or named-parameter call, so UserDevice must be set before the
 * window is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RednetControl
{
    /// <summary>
    /// Interaction logic for DeviceInfo.xaml
    /// </summary>
    public partial class DeviceInfo : Window
    {
        #region Properties
        private RedNetBusinessLayerLib.ATLUserDevice _UserDevice;
        public RedNetBusinessLayerLib.ATLUserDevice UserDevice
        {
            get { return _UserDevice; }
            set { _UserDevice = value; }
        }
        #endregion

        #region Constructors

        public DeviceInfo()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(DeviceInfo_Loaded);
        }

        private void DeviceInfo_Loaded(object sender, RoutedEventArgs e)
        {
            //Update Name
            string DeviceNameString;
            // Each read sits in its own try with an empty catch, so a failing call leaves only its
            // own text box unchanged and the remaining fields are still filled.
            try
            {
                UserDevice.GetName(out DeviceNameString);
                DeviceName.Text = DeviceNameString;
            }
            catch { }
            // IP Address
            string AddressStr;
            try
            {
                UserDevice.GetIPAddress(out AddressStr);
                IPAddress.Text = AddressStr;
            }
            catch { }
            // Skin
            string ResourcePath;
            // Unlike the other reads, this call is not guarded. A throw here, including one from a
            // null UserDevice, ends the handler and leaves every field below unfilled.
            UserDevice.GetResourcePath(out ResourcePath);
            Skin.Text = ResourcePath;

            try
            {
                double dummy;
                string DeviceIDStr;
                // GetParameter hands back both a number and a string. Text parameters such as this
                // one keep the string and discard the number. The rate and channel counts below do
                // the reverse and show the number through ToString, so 8 displays as "8".
                UserDevice.GetParameter("DeviceID", out dummy, out DeviceIDStr);
                DeviceID.Text = DeviceIDStr;
            }
            catch { }

            // Firmware Version
            try
            {
                double dummy;
                string _FirmwareVersion;
                UserDevice.GetParameter("FirmwareVersionString", out dummy, out _FirmwareVersion);
                FirmwareVersion.Text = _FirmwareVersion;
            }
            catch { }
            // Samplerate
            try
            {
                double _SampleRate;
                string dummy;
                UserDevice.GetParameter("SampleRate", out _SampleRate, out dummy);
                SampleRate.Text = _SampleRate.ToString();
            }
            catch { }
            // NumRx
            try
            {
                double _NumRxChans;
                string dummy;
                UserDevice.GetParameter("NumRxChans", out _NumRxChans, out dummy);
                NumRx.Text = _NumRxChans.ToString();
            }
            catch { }
            // NumTx
            try
            {
                double _NumTxChans;
                string dummy;
                UserDevice.GetParameter("NumTxChans", out _NumTxChans, out dummy);
                NumTx.Text = _NumTxChans.ToString();
            }
            catch { }
        }
        #endregion

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
