/*
 * Mirrors the audio devices that a business-layer object (_UserBus) discovers on the network as a
 * stack of DeviceControl elements in this ribbon window, and drives the layer's file, MIDI,
 * sample-rate and firmware features from the ribbon. The layer's BusChanged, RoutingChanged,
 * SampleRateMismatch and MidiDeviceChange events lead to stack rebuilds, routing refreshes, a
 * latched mismatch flag and MIDI menu rebuilds. A 50 ms dispatcher timer pumps the layer's
 * main-thread work. Two restartable timers, one for sample-rate mismatch and one for firmware
 * checks, are pushed back on every bus change, so each check runs only after the device list has
 * been quiet for its timeout. MIDI port and conversion choices are cached in fields and stored in
 * the registry through the Midi*Name properties.
 */
namespace RednetControl
{
    using Microsoft.Win32;
    using Odyssey.Controls;
    using RednetControl.ASIOSettings;
    using RednetControl.FirmwareUpdate;
    using RednetControl.RegistryAccess;
    using RedNetBusinessLayerLib;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using Win32 = Microsoft.Win32;

    /// <summary>
    /// Interaction logic for HostWindow.xaml
    /// </summary>
    public partial class HostWindow : RibbonWindow, IUserDeviceEnum
    {
        internal const string _PrefMasterParam = "PrefMaster";
        private const string _HasWordClockParam = "HasWordClock";
        private const string _SyncSourceParam = "SyncSource";
        /// <summary>
        /// In seconds, because BumpOrCheckTimer builds the interval as a TimeSpan of whole seconds.
        /// With 20, the mismatch check fires 20 s after the last restart.
        /// </summary>
        private const int _SampleRateCheckTimeout = 20;
        /// <summary>
        /// Longer wait that SetSampleRate uses when it restarts the mismatch timer, so devices have
        /// 40 s to settle on the new rate before rates are compared.
        /// </summary>
        private const int _SampleRateBackoffTimeout = 40;
        private const int _SampleRateLongBackoffTimeout = 40;
        /// <summary>
        /// Seconds of quiet after the last bus change before _FirmwareUpdateCheckTimer_Tick runs
        /// the firmware check.
        /// </summary>
        private const int _FirmwareUpdateCheckTimeout = 20;

        /// <summary>
        /// Static, so every HostWindow shares the flags set from command-line switches in
        /// On_Loaded. DynamicDebug also shows the debug ribbon tab and makes BuildVersionString
        /// append the build suffix.
        /// </summary>
        private static bool _dynamic_debug = false;
        private static bool _expose_loopback = false;
        private static bool _expose_gain_display_offset = false;
        /// <summary>
        /// Registry key under which RegRW reads and writes the four MIDI name values named below.
        /// </summary>
        public static readonly string _RednetControlKeyPath = "SOFTWARE\\Selsato\\Rednet Control\\";
        private static readonly string _HostModeKeyName = "HostingMode";
        private static readonly string _MidiInputDevKeyName = "MidiIpDev";
        private static readonly string _MidiOutputDevKeyName = "MidiOpDev";
        private static readonly string _MidiInputTransKeyName = "MidiIpTrans";
        private static readonly string _MidiOutputTransKeyName = "MidiOpTrans";
        /// <summary>
        /// Written by InterestingObject with the last DeviceControl met while the visual tree is
        /// dumped.
        /// </summary>
        private static object _LastDeviceControl = null;

        /// <summary>
        /// Path of the last file that loaded or saved without an error. It stays null until then,
        /// which makes Save fall through to Save As.
        /// </summary>
        private string _CurrentFilePath;
        /// <summary>
        /// When true, a device's sample-rate change is pushed to the other devices, the mismatch
        /// timer stops itself, and the mismatch dialog is never shown.
        /// </summary>
        private bool _sample_rate_follows_daw;
        /// <summary>
        /// Set for the whole time the modal multi-device update window is open. While it is set,
        /// the mismatch timer tick shows no dialog.
        /// </summary>
        private bool FirmwareUpdateInProgress;
        private bool DoSampleRateMismatchCheck;
        /// <summary>
        /// Created lazily by BumpOrCheckTimer on first use, so it can be null. Code that stops it
        /// checks for null first.
        /// </summary>
        private DispatcherTimer _SampleRateCheckTimer;
        /// <summary>
        /// True only while the mismatch message box is open. It keeps the timer tick from opening a
        /// second box, and keeps a DAW-follow rate change from running underneath it.
        /// </summary>
        private bool _SampleRateMismatchDialogVisible;
        /// <summary>
        /// Latched by the layer's SampleRateMismatch event and cleared as soon as
        /// DisplaySampleRateMismatchDialog starts. The timer tick acts only while it is set.
        /// </summary>
        private bool _SampleRateMismatchDetected;
        /// <summary>
        /// True while the firmware prompt is open, so a check that runs during the dialog cannot
        /// open a second prompt.
        /// </summary>
        private bool _FirmwareUpdateDialogVisible;
        /// <summary>
        /// Once the user declines an update, bus changes stop restarting the firmware check for the
        /// rest of the session.
        /// </summary>
        private bool _FirmwareUpdateCancelled;
        private DispatcherTimer _FirmwareUpdateCheckTimer;
        /// <summary>
        /// Set by UpdatePluginDevices and consumed on the next 50 ms tick, which then refreshes
        /// plugin parameters on every DeviceControl once.
        /// </summary>
        private bool plug_devices_dirty;
        /// <summary>
        /// Started in On_Loaded with its default interval. The first tick swaps in the 50 ms
        /// handler.
        /// </summary>
        private DispatcherTimer _MainThreadIntervalTimer = new DispatcherTimer();
        /// <summary>
        /// Created along with the window. Every device, MIDI, file and sample-rate operation in
        /// this class goes through it.
        /// </summary>
        private BusinessLayer _UserBus = new BusinessLayerClass();
        /// <summary>
        /// Marker kept in the device stack. Controls above it keep the order the user dragged them
        /// into, and controls below it are unarranged. Its own drop event also moves a dragged
        /// device.
        /// </summary>
        private NewDeviceSeparator _NewDeviceSeparator = new NewDeviceSeparator();
        /// <summary>
        /// Combo index last set from the layer's rate, or -1 for an unlisted rate. DropDownClosed
        /// compares against it to re-apply a reselected rate.
        /// </summary>
        private int _SelectedSamplerateIndex = -1;
        /// <summary>
        /// Always placed last in the stack by RebuildContainerStack. DropDevice treats a drop onto
        /// an Image as a drop just above it.
        /// </summary>
        private Image _LogoImage = new Image() { Margin = new Thickness(20.0), Stretch = Stretch.None, VerticalAlignment = VerticalAlignment.Bottom, HorizontalAlignment = HorizontalAlignment.Right };
        /// <summary>
        /// An empty string means not read yet. The matching Midi*Name getter fills these from the
        /// registry on first use.
        /// </summary>
        private string _midi_input_device_name = "";
        private string _midi_output_device_name = "";
        private string _midi_input_translator_name = "";
        private string _midi_output_translator_name = "";

        /// <summary>
        /// Constructor
        /// </summary>
        public HostWindow()
        {
            // Only builds the elements declared in XAML; all wiring to the business layer waits
            // until On_Loaded.
            this.InitializeComponent();
        }

        /// <summary>
        /// The start: takes the command line switches, joins the business layer and the window's
        /// handlers, and lets the layer start finding devices.
        /// </summary>
        private void On_Loaded(object sender, RoutedEventArgs e)
        {
            // Switches arrive as keys in the application properties. Only their presence matters,
            // except StartupFileName, whose value is a path.
            System.Collections.IDictionary startup = Application.Current.Properties;
            DynamicDebug = startup.Contains("DynamicDebug");
            ExposeLoopback = startup.Contains("ExposeLoopback");
            ExposeGainDisplayOffset = startup.Contains("GainDisplayOffset");
            // One switch gives both visibility and initial state. With SRFollow the toggle shows
            // checked and following starts on; without it the toggle is hidden and following is
            // off.
            ExposeFollowSampleRateSelector(startup.Contains("SRFollow"), startup.Contains("SRFollow"));
            RibbonDebugTab.Visibility = DynamicDebug ? Visibility.Visible : Visibility.Collapsed;
            _LogoImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/Logo.png"));

            int vMajor, vMinor;
            // Runs after DynamicDebug is set, because that flag decides whether the build suffix
            // is appended. The two numbers it returns are not kept.
            VersionString = BuildVersionString(out vMajor, out vMinor);

            // Handlers are attached before CreateBus so that events raised while the bus starts up
            // already reach this window.
            _UserBus.BusChanged += _UserBus_BusChanged;
            _UserBus.RoutingChanged += _UserBus_RoutingChanged;
            _UserBus.SampleRateMismatch += _UserBus_SampleRateMismatch;
            _UserBus.MidiDeviceChange += _UserBus_MidiDeviceChange;
            // Selects the interface itself when exactly one exists, otherwise it warns. CreateBus
            // runs in either case.
            MaybeForceNetworkSelection();
            _UserBus.CreateBus();

            // The MIDI ports and conversions chosen last time, as the combo handlers stored them.
            RestoreMidiSetting(_UserBus.SetActiveMidiIp, MidiInputDeviceName, "MIDI Ip Device");
            // Each restore passes the stored name to the layer. A failure is only logged, so one
            // bad port does not stop the others from being restored.
            RestoreMidiSetting(_UserBus.SetActiveMidiOp, MidiOutputDeviceName, "MIDI Op Device");
            RestoreMidiSetting(_UserBus.SetMidiIpTranslator, MidiInputTranslatorName, "MIDI Ip translator");
            RestoreMidiSetting(_UserBus.SetMidiOpTranslator, MidiOutputTranslatorName, "MIDI Op translator");
            // Menus are built after the restores, so each combo marks the stored name as its
            // selected item.
            RebuildMidiDeviceMenus();
            RebuildMidiTranslatorMenus();

            // The first tick only reconfigures the timer to 50 ms with the regular handler
            // attached.
            _MainThreadIntervalTimer.Tick += _MainThreadIntervalTimer_FirstTick;
            _MainThreadIntervalTimer.Start();
            // Forwards system suspend and resume to the layer.
            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
            // Layout passes can move the separator, so the background gradient is realigned after
            // each one.
            DeviceContainerStack.LayoutUpdated += DeviceContainerStack_LayoutUpdated;
            SizeChanged += DeviceWindow_SizeChanged;
            // Drops onto the separator go through the same DropDevice as drops onto device
            // controls.
            _NewDeviceSeparator._DeviceDropEvent += (source, dropped, target) => DropDevice(dropped as DeviceControl, target);
            UpdateSampleRateDisplay();

            // The startup file is loaded last, once the bus and every handler exist, so any bus
            // events it raises are handled normally.
            if (startup.Contains("StartupFileName"))
            {
                FileOpenCore((string)startup["StartupFileName"]);
            }
        }

        /// <summary>
        /// Applies one stored MIDI name through the given layer setter. Any exception is written to
        /// the console with the label and name, and startup carries on.
        /// </summary>
        void RestoreMidiSetting(Action<string> apply, string name, string what)
        {
            try
            {
                apply(name);
            }
            catch (Exception ex)
            {
                Console.WriteLine("RNC: failed to open {0} {1}{2}", what, name, ex.Message);
            }
        }

        /// <summary>
        /// Backed by a static field, so all instances of the window see the same value.
        /// </summary>
        public bool DynamicDebug { get { return _dynamic_debug; } set { _dynamic_debug = value; } }

        public bool ExposeLoopback { get { return _expose_loopback; } set { _expose_loopback = value; } }
        public bool ExposeGainDisplayOffset { get { return _expose_gain_display_offset; } set { _expose_gain_display_offset = value; } }
       

        public bool SampleRateFollowsDaw
        {
            get { return _sample_rate_follows_daw; }
            set { _sample_rate_follows_daw = value; }
        }

        /// <summary>
        /// A visible toggle applies initialState to both the flag and the button. A hidden toggle
        /// forces following off, so the user cannot be left in a follow mode they cannot turn off.
        /// </summary>
        private void ExposeFollowSampleRateSelector(bool visible, bool initialState)
        {
                if (visible)
                {
                    this.SRFollowDawButton.Visibility = System.Windows.Visibility.Visible;

                    SampleRateFollowsDaw = initialState;
                    this.SRFollowDawButton.IsChecked = initialState;
                }
                else
                {
                    this.SRFollowDawButton.Visibility = System.Windows.Visibility.Hidden;
                    SampleRateFollowsDaw = false;
                }
        }

        /// <summary>
        /// Callback handed to MultiFirmwareUpdateWindow. It asks the layer to reboot the devices it
        /// queued during the updates, then clears the flag that held back mismatch dialogs.
        /// </summary>
        private void OnMultipleFirmwareUpdateDone()
        {
            this._UserBus.DoPendingDeviceReboots();
            FirmwareUpdateInProgress = false;
            return;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Assumes a live connection until the layer reports both the MIDI input and the MIDI
            // output as the literal 'Off'.
            bool haveActiveMidiConnection = true;

            if (null != _UserBus)
            {
                string inputname;
                _UserBus.GetActiveMidiIp(out inputname);

                if (inputname == "Off")
                {
                    string outname;
                    _UserBus.GetActiveMidiOp(out outname);

                    if (outname == "Off")
                    {
                        haveActiveMidiConnection = false;
                    }
                }
            }

            // The close is confirmed only when something would stop with the window, meaning DAW
            // following or a MIDI port. Otherwise the window closes without a prompt.
            if ((SampleRateFollowsDaw) || (haveActiveMidiConnection == true))
            {
                String message;

                // Both conditions together give the combined text; otherwise the message names
                // whichever one holds.
                if ((SampleRateFollowsDaw == true) && (haveActiveMidiConnection != false))
                {
                    message = "You have active MIDI connections and device\nsample rate is currently tracking the DAW";
                }
                else if (SampleRateFollowsDaw == true)
                {
                    message = "Device sample rate is currently following the DAW value";
                }
                else
                {
                    message = "You have active MIDI connections";
                }

                message += "\n\nReally close Rednet Control?";

                // Any answer other than OK, including dismissing the box, sets Cancel and keeps
                // the window open.
                MessageBoxResult result = MessageBox.Show(message, "RedNet Control - Confirm Close", MessageBoxButton.OKCancel, MessageBoxImage.Question);

                if (result != MessageBoxResult.OK)
                {
                    e.Cancel = true;
                }
            }

        }

        /// <summary>
        /// Chooses a network interface before CreateBus. With zero interfaces it warns, with
        /// several it asks the user to pick one from the menu, and with exactly one it selects that
        /// one and reads the selection back.
        /// </summary>
        void MaybeForceNetworkSelection()
        {
            bool bAllowBusCreate = false;
            string slabel = "";
            int num_interfaces = _UserBus.GetNumInterfaces();

            if (num_interfaces < 1)
            {
                slabel = "No valid interfaces detected.\nPlease check your system configuration";
            }
            else
            {
                if (num_interfaces > 1)
                {
                    slabel = "Please select an interface from the Network Interface menu";
                }
                else
                {
                    string sName = _UserBus.GetInterfaceName(0);
                    _UserBus.SetSelectedInterface(sName);
                    // The selection is read back so that a null or empty result is reported as a
                    // failure instead of being assumed to work.
                    sName = _UserBus.GetSelectedInterface();

                    if ((null == sName) || (sName.Length == 0))
                    {
                        slabel = "Unable to select a Dante network interface.\nPlease check your system configuration";
                    }
                    else
                    {
                        bAllowBusCreate = true;
                    }
                }
            }

            // bAllowBusCreate only decides whether a warning is shown; the caller creates the bus
            // either way.
            if (false == bAllowBusCreate)
            {
                MessageBox.Show(slabel, "RedNet Control Interface Selection", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            return;
        }

        /// <summary>
        /// When the separator is the first child, nothing has been arranged above it, and it shows
        /// its drag prompt row.
        /// </summary>
        private void DeviceContainerStack_LayoutUpdated(object sender, EventArgs e)
        {
            if (DeviceContainerStack.Children.Count > 1)
            {
                _NewDeviceSeparator.ShowDragPromptRow(DeviceContainerStack.Children[0] == _NewDeviceSeparator);
            }

            RefreshGradient();
        }

        private void DeviceWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RefreshGradient();
        }

        /// <summary>
        /// The layer gets 1 on suspend and 0 on resume. Other power modes are ignored, and any
        /// exception from the layer is swallowed inside this system event handler.
        /// </summary>
        void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            if (_UserBus == null)
                return;

            try
            {
                switch (e.Mode)
                {
                    case Microsoft.Win32.PowerModes.Resume:
                        _UserBus.SystemSleepNotfication(0);
                        break;
                    case Microsoft.Win32.PowerModes.Suspend:
                        _UserBus.SystemSleepNotfication(1);
                        break;
                }
            }
            catch { }

        }


        /// <summary>
        /// Starts the external routing controller program from a fixed path under Program Files. If
        /// it cannot be started, a message box shows the path that was tried.
        /// </summary>
        private void RunDanteController()
        {
            String dante_controller_path;
            // A 64-bit process, or a 32-bit process on a 64-bit OS (PROCESSOR_ARCHITEW6432 is
            // set), takes the x86 Program Files folder, where a 32-bit program is installed.
            if ((8 == IntPtr.Size) || (!String.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"))))
            {
                dante_controller_path = System.Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            }
            else
            {
                dante_controller_path = System.Environment.GetEnvironmentVariable("ProgramFiles");
            }

            dante_controller_path += "\\Audinate\\Dante Controller\\DanteController.exe";
            try
            {
                System.Diagnostics.Process.Start(dante_controller_path);
            }
            catch (System.Exception)
            {
                string error_msg = "The dante controller application could not be found - please reinstall this application to restore it.\n";
                error_msg += "[Path: ";
                error_msg += dante_controller_path;
                error_msg += "]";
                System.Windows.Forms.MessageBox.Show(error_msg);
            }

        }

        ///////////////////////////////////////////////
        //
        // Events from Business Layer.
        //
        ///////////////////////////////////////////////
        void _UserBus_RoutingChanged(int flags)
        {
          // flags is ignored; every DeviceControl in the stack refreshes its routing status.
          UpdateDevicesRoutingStatus();
        }

        /// <summary>
        /// Only records the state. The dialog is shown later by the mismatch timer tick, once the
        /// device list has been quiet.
        /// </summary>
        void _UserBus_SampleRateMismatch(int bMismatch)
        {
            if (bMismatch == 0)
            {
                _SampleRateMismatchDetected = false;
            }
            else
            {
                _SampleRateMismatchDetected = true;
            }
        }

        /// <summary>
        /// Refills a conversion combo from the layer. With no conversions it shows a single
        /// selected placeholder; otherwise it lists every name and selects the one equal to the
        /// stored name.
        /// </summary>
        void RebuildMidiTranslatorMenu(RibbonComboBox combo, bool IsOutput)
        {
            combo.Items.Clear();
            int num_translators;

            if (IsOutput == true)
            {
                _UserBus.GetNumMidiOpTranslators(out num_translators);
            }
            else
            {
                _UserBus.GetNumMidiIpTranslators(out num_translators);
            }



            // The placeholder returns early, so the name loop never runs with a zero count.
            if (num_translators == 0)
            {
                RibbonComboBoxItem item;

                item = new RibbonComboBoxItem();
                item.Content = "no conversions available";
                item.IsSelected = true;
                item.Width = 250;
                combo.Items.Add(item);
                return;
            }

            string activeName = "";
            string name = null;

            if (IsOutput == true)
            {
                activeName = MidiOutputTranslatorName;
            }
            else
            {
                activeName = MidiInputTranslatorName;
            }

            for (int i = 0; i < num_translators; i++)
            {
                if (IsOutput == true)
                {
                    _UserBus.GetMidiOpTranslatorName(i, out name);
                }
                else
                {
                    _UserBus.GetMidiIpTranslatorName(i, out name);
                }

                RibbonComboBoxItem item;
                item = new RibbonComboBoxItem();

                // Exact string match. If the stored name is no longer in the layer's list, no item
                // ends up selected.
                if (name == activeName)
                {
                    item.IsSelected = true;
                }

                item.Content = name;
                combo.Items.Add(item);
            }
        }

        /// <summary>
        /// Rebuilds both directions; called after a conversion choice is stored so the new
        /// selection shows.
        /// </summary>
        void RebuildMidiTranslatorMenus()
        {
            if (null != _UserBus)
            {
                RebuildMidiTranslatorMenu(this.MidiIpTranslatorSelectCombo, false);
                RebuildMidiTranslatorMenu(this.MidiOpTranslatorSelectCombo, true);
            }
        }

        /// <summary>
        /// The order is fixed: 'Off' first, then the layer's ports except those whose name starts
        /// with the tool's own port name, then one entry for the tool's own port at the end.
        /// </summary>
        void RebuildMidiDeviceMenu(RibbonComboBox combo, bool IsOutput)
        {
            combo.Items.Clear();
            int num_devices;

            if (IsOutput == true)
            {
                _UserBus.GetNumMidiOps(out num_devices);
            }
            else
            {
                _UserBus.GetNumMidiIps(out num_devices);
            }

            // With no ports at all, the combo holds only this placeholder, and neither 'Off' nor
            // the tool's own entry is offered.
            if (num_devices == 0)
            {
                RibbonComboBoxItem item;
                item = new RibbonComboBoxItem();
                item.Content = "no devices";
                item.IsSelected = true;
                item.Width = 200;
                combo.Items.Add(item);
                return;
            }

            string activeName = "";
            string name = null;

            if (IsOutput == true)
            {
                activeName = MidiOutputDeviceName;
            }
            else
            {
                activeName = MidiInputDeviceName;
            }


            int device_state;
            RibbonComboBoxItem off_Item;
            off_Item = new RibbonComboBoxItem();

            // 'Off' is also what GetRegistryMidiStringValue returns when nothing is stored, so a
            // first run selects this item.
            if (activeName == "Off")
            {
                off_Item.IsSelected = true;
            }

            off_Item.Content = "Off";
            combo.Items.Add(off_Item);

            for (int i = 0; i < num_devices; i++)
            {
                if (IsOutput == true)
                {
                    _UserBus.GetMidiOpByIndex(i, out name, out device_state);
                }
                else
                {
                    _UserBus.GetMidiIpByIndex(i, out name, out device_state);
                }

                // Every port whose name starts with the tool's own name is skipped here. The
                // single fixed entry added after the loop stands in for them.
                if (!name.StartsWith("RedNet Control"))
                {
                    RibbonComboBoxItem item;
                    item = new RibbonComboBoxItem();

                    if (name == activeName)
                    {
                        item.IsSelected = true;
                    }

                    item.Content = name;
                    combo.Items.Add(item);
                }
            }

            RibbonComboBoxItem rncItem;
            rncItem = new RibbonComboBoxItem();
            if (activeName == "RedNet Control")
            {
                rncItem.IsSelected = true;
            }

            rncItem.Content = "RedNet Control";
            combo.Items.Add(rncItem);
        }

        /// <summary>
        /// Rebuilds the output menu and then the input menu, each from the layer's current port
        /// list.
        /// </summary>
        void RebuildMidiDeviceMenus()
        {
            if (null != _UserBus)
            {
                RebuildMidiDeviceMenu(this.MidiOpDeviceSelectCombo, true);
                RebuildMidiDeviceMenu(this.MidiIpDeviceSelectCombo, false);
            }
        }




        /// <summary>
        /// Applies the highlighted conversion when the dropdown closes. A changed name is stored
        /// first, in the field and the registry, then handed to the layer, then both menus are
        /// rebuilt. An unchanged name does nothing.
        /// </summary>
        private void OnMidiIpTranslatorComboClosed(object sender, System.EventArgs e)
        {
            int current_index = this.MidiIpTranslatorSelectCombo.SelectedIndex;

            if (current_index >= 0)
            {
                // Get the currently-highlighted menu item
                RibbonComboBoxItem rcbi = this.MidiIpTranslatorSelectCombo.Items[current_index] as RibbonComboBoxItem;

                if (rcbi != null)
                {
                    // Get the menu item's translator name
                    string old_name = MidiInputTranslatorName;
                    string new_name = rcbi.Content as string;

                    if (new_name != old_name)
                    {
                        // Tell the business layer that the translator has changed and store it in th registry for next time
                        MidiInputTranslatorName = new_name;

                        try
                        {
                            _UserBus.SetMidiIpTranslator(new_name);
                        }
                        catch (Exception ex)
                        {
                            // A layer failure is only logged. The stored name stays changed, so
                            // the next start tries that name again.
                            Console.WriteLine("RNC: failed to open MIDI Ip translator {0}{1}", new_name, ex.Message);
                        }

                        // The rebuild marks the newly stored name as selected in the refreshed
                        // list.
                        RebuildMidiTranslatorMenus();
                    }

                }
            }
        }

        /// <summary>
        /// Same steps as the input conversion handler, applied to the output conversion combo and
        /// the layer's output setter.
        /// </summary>
        private void OnMidiOpTranslatorComboClosed(object sender, System.EventArgs e)
        {
            int current_index = this.MidiOpTranslatorSelectCombo.SelectedIndex;

            if (current_index >= 0)
            {
                // Get the currently-highlighted menu item
                RibbonComboBoxItem rcbi = this.MidiOpTranslatorSelectCombo.Items[current_index] as RibbonComboBoxItem;

                if (rcbi != null)
                {
                    // Get the menu item's translator name
                    string old_name = MidiOutputTranslatorName;
                    string new_name = rcbi.Content as string;

                    if (new_name != old_name)
                    {
                        // Tell the business layer that the translator has changed and store it in th registry for next time
                        MidiOutputTranslatorName = new_name;

                        try
                        {
                            _UserBus.SetMidiOpTranslator(new_name);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("RNC: failed to open MIDI Op translator {0}{1}", new_name, ex.Message);
                        }

                        RebuildMidiTranslatorMenus();
                    }
                }
            }
        }


        /// <summary>
        /// Applies the highlighted output port. Choosing 'Off' stores the literal string and passes
        /// it to the layer like any other port name.
        /// </summary>
        private void OnMidiOpDevicesComboClosed(object sender, System.EventArgs e)
        {
            int current_index = this.MidiOpDeviceSelectCombo.SelectedIndex;

            if (current_index >= 0)
            {
                // Get the currently-highlighted menu item
                RibbonComboBoxItem rcbi = this.MidiOpDeviceSelectCombo.Items[current_index] as RibbonComboBoxItem;

                if (rcbi != null)
                {
                    // Get the menu item's driver name
                    string old_name = MidiOutputDeviceName;
                    string new_name = rcbi.Content as string;

                    if (new_name != old_name)
                    {
                        // Tell the business layer that the midi device has changed and store it in the registry for next time
                        MidiOutputDeviceName = new_name;

                        try
                        {
                            _UserBus.SetActiveMidiOp(new_name);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("RNC: failed to open MIDI Op Device {0}{1}", new_name, ex.Message);
                        }


                        RebuildMidiDeviceMenus();
                    }

                }
            }
        }

        /// <summary>
        /// Same steps as the output port handler, applied to the MIDI input port.
        /// </summary>
        private void OnMidiIpDevicesComboClosed(object sender, System.EventArgs e)
        {
            int current_index = this.MidiIpDeviceSelectCombo.SelectedIndex;

            if (current_index >= 0)
            {
                // Get the currently-highlighted menu item
                RibbonComboBoxItem rcbi = this.MidiIpDeviceSelectCombo.Items[current_index] as RibbonComboBoxItem;

                if (rcbi != null)
                {
                    // Get the menu item's driver name
                    string old_name = MidiInputDeviceName;
                    string new_name = rcbi.Content as string;

                    if (new_name != old_name)
                    {
                        // Tell the business layer that the trnaslator has changed and store it in th registry for next time
                        MidiInputDeviceName = new_name;

                        try
                        {
                            _UserBus.SetActiveMidiIp(new_name);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("RNC: failed to open MIDI Ip Device {0}{1}", new_name, ex.Message);
                        }
                        RebuildMidiDeviceMenus();
                    }
                }
            }
        }

        /// <summary>
        /// flags is ignored; both port menus are rebuilt from the layer's current lists, keeping
        /// the stored names selected where they still appear.
        /// </summary>
        void _UserBus_MidiDeviceChange(int flags)
        {
            // Rebuild the MIDI Ip & Op device menus
            RebuildMidiDeviceMenus();
        }

        /// <summary>
        /// Only DeviceControl children are updated; the separator and logo fail the cast and are
        /// skipped.
        /// </summary>
        void UpdateDevicesRoutingStatus()
        {
            foreach (UIElement device_uie in DeviceContainerStack.Children)
            {
                DeviceControl dc = device_uie as DeviceControl;
                if (null != dc)
                {
                    dc.UpdateRoutingStatus();
                }
            }
        }

        /// <summary>
        /// Counts the controls in the stack whose device needs the high-sample-rate skin;
        /// non-device children add nothing.
        /// </summary>
        int DevicesNeedingHighFsSkin
        {
            get
            {
                int num_needing = 0;
                UIElementCollection UIContainer = this.DeviceContainerStack.Children;

                for (int i = 0, n = UIContainer.Count; i < n; ++i)
                {
                    DeviceControl device = UIContainer[i] as DeviceControl;

                    if ((null != device) && device.DeviceNeedsHighSampleRateSkin())
                    {
                        ++num_needing;
                    }
                }

                return num_needing;
            }
        }

        /// <summary>
        ///   Called by the business layer - whenever a device's state
        ///   changes
        /// </summary>
        void _UserBus_BusChanged()
        {
            Handle_UserBus_BusChanged();
        }

        /// <summary>
        /// For every DeviceControl in the collection, deletes its device from the layer, logging
        /// each failure and carrying on, then empties the collection. RebuildContainerStack uses it
        /// for controls whose device has gone.
        /// </summary>
        void ClearDeviceUIContainer(UIElementCollection UIContainer)
        {
            for (int i = 0; i < UIContainer.Count; i++)
            {
                DeviceControl device = UIContainer[i] as DeviceControl;
                // remove dead device entries from the UI and the business layer as we go
                if (null != device)
                {
                    try
                    {
                        _UserBus.DeleteDevice(device.UserDevice);
                    }
                    catch (System.Exception e)
                    {
                        System.Console.Write("caught exception deleting user device {0}\n", e.Message);
                    }
                }
            }

            UIContainer.Clear();
        }

        /// <summary>
        /// Matches the stack to the devices the bus reports for the filter, one new DeviceControl a
        /// device: those the user has arranged above the separator keep their order there, the
        /// others stay below it with devices seen for the first time after them, and the logo ends
        /// the stack. Returns whether the stack changed.
        /// </summary>
        bool RebuildContainerStack(StackPanel stack, eIBusinessLayerDeviceFilter_t filter, ScrollViewer scroller)
        {
            // Snapshot of the devices the layer reports. Existing controls remove their device
            // from it as they are matched, so whatever is left afterwards is new.
            List<ATLUserDevice> devices = new List<ATLUserDevice>();
            int num_of_devices = 0;
            this._UserBus.GetDeviceCount(out num_of_devices, filter);

            for (int i = 0; i < num_of_devices; ++i)
            {
                object device;
                this._UserBus.GetDevice(i, out device, filter);

                ATLUserDevice atl_device = device as ATLUserDevice;
                if (null != atl_device)
                {
                    devices.Add(atl_device);
                }
            }

            // The old children are kept so that RestoreDeviceStackState can copy UI state from
            // them and decide whether anything changed.
            UIElement[] beforeChange = new UIElement[stack.Children.Count];
            stack.Children.CopyTo(beforeChange, 0);
            stack.Children.Clear();

            // Each old control gives way to a new one for its device; a device that has dropped
            // out is released with its control.
            List<UIElement> arranged = new List<UIElement>();
            // Controls go to arranged until the separator is passed, then to unarranged. This
            // keeps the user's drag order across rebuilds.
            List<UIElement> unarranged = new List<UIElement>();
            List<UIElement> current = arranged;
            // Temporary panel that gives ClearDeviceUIContainer a UIElementCollection holding the
            // controls whose devices have gone.
            StackPanel droppedOut = new StackPanel();

            foreach (UIElement uie in beforeChange)
            {
                DeviceControl old = uie as DeviceControl;
                if (uie == _NewDeviceSeparator)
                {
                    current = unarranged;
                }
                else if (null != old)
                {
                    // The old control is released and unsubscribed before it is replaced, so it no
                    // longer refreshes the rate display when its device changes state.
                    old.Release();
                    old.UserDevice.DeviceStateChanged -= AtlDevice_DeviceStateChanged;

                    // List.Remove takes the first equal entry. A device still reported keeps its
                    // place; a second old control for the same device finds it already taken and
                    // is treated as gone.
                    if (devices.Remove(old.UserDevice))
                    {
                        current.Add(MakeDeviceControl(old.UserDevice, scroller));
                    }
                    else
                    {
                        droppedOut.Children.Add(old);
                    }
                }
            }

            // Devices that no old control claimed are new, and go to the end of the unarranged
            // group.
            foreach (ATLUserDevice device in devices)
            {
                unarranged.Add(MakeDeviceControl(device, scroller));
            }

            // Devices that have gone are also deleted from the layer here, not only from the UI.
            ClearDeviceUIContainer(droppedOut.Children);

            _NewDeviceSeparator.SetOrientation(stack.Orientation);
            // Final order: arranged, separator, unarranged, logo. For example, [A, sep, B, logo]
            // with B gone and C new becomes [A', sep, C', logo], where the primes are fresh
            // controls.
            arranged.Add(_NewDeviceSeparator);
            arranged.AddRange(unarranged);
            arranged.Add(_LogoImage);

            foreach (UIElement uie in arranged)
            {
                stack.Children.Add(uie);
            }

            // The result is true when the child count differs or a new control has no old match by
            // device ID.
            bool change = RestoreDeviceStackState(beforeChange, stack);

            // The first rebuild that finds any device removes the loading animation and fades the
            // container in. After that the grid is hidden, so later rebuilds skip this step.
            if ((num_of_devices > 0) && (DeviceLoadingAnimationGrid.Visibility == Visibility.Visible))
            {
                ZapDeviceLoadingAnimation();
                FadeIn();
            }

            return change;
        }

        /// <summary>
        /// Subscribes this window to every control event and to the device's state change.
        /// RebuildContainerStack removes the device subscription when the control is replaced.
        /// </summary>
        DeviceControl MakeDeviceControl(ATLUserDevice device, ScrollViewer scroller)
        {
            DeviceControl devcon = new DeviceControl(device, scroller);

            devcon.NameChangeEvent += Device_NameChangeEvent;
            devcon.SampleRateChangedEvent += Device_SampleRateChangedEvent;
            devcon.StateChangedEvent += DeviceUI_StateChangedEvent;
            devcon.RefreshDevicesEvent += DeviceUI_RefreshDevicesEvent;
            devcon.UpdateDoneEvent += DeviceUI_UpdateDoneEvent;
            devcon._MouseWheelEvent += DeviceUI__MouseWheelEvent;
            devcon._EditRoutingEvent += DeviceUI__EditRoutingEvent;
            devcon._DeviceDeletedEvent += DeviceUI__DeviceDeletedEvent;
            devcon._DropEvent += DeviceUI__DropEvent;
            device.DeviceStateChanged += AtlDevice_DeviceStateChanged;

            return devcon;
        }

        /// <summary>
        /// Full refresh after any bus change: rebuild the stack, requery commands, refresh the rate
        /// display, push back both check timers, then look for devices in safe mode.
        /// </summary>
        void Handle_UserBus_BusChanged()
        {
            bool was_minimal = false;

            // RebuildContainerStack and RestoreDeviceStackState work together to match the
            // user interface to the known existing devices - removing/adding UI items as necessary
            //
            was_minimal = RebuildContainerStack(this.DeviceContainerStack, eIBusinessLayerDeviceFilter_t.AllDevices, this.DeviceScroller);

            // File command availability depends on the device count, so WPF is asked to requery
            // CanExecute after the stack changes.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();

            BuildNetworkUI();

            UpdateSampleRateDisplay();

            // The mismatch timer is pushed back only if it already exists. The firmware timer, in
            // contrast, is created here on the first bus change.
            if (_SampleRateCheckTimer != null)
            {
                BumpOrCheckTimer(ref _SampleRateCheckTimer, _SampleRateCheckTimeout, new EventHandler(this.SampleRateMismatchTimer_Tick));
            }

            // After the user has declined an update, bus changes schedule no further firmware
            // checks.
            if (_FirmwareUpdateCancelled == false)
            {
                BumpOrCheckTimer(ref _FirmwareUpdateCheckTimer, _FirmwareUpdateCheckTimeout, new EventHandler(this._FirmwareUpdateCheckTimer_Tick));
            }

            // has any unit had a firmware corruption?
            CheckForSafeMode();
        }

        // A device that boots with corrupted firmware comes up in safe mode;
        // tell the user so it is not left running in that state.
        void CheckForSafeMode()
        {
            // Scans every device the layer reports for its safe-mode parameter, and tells the user
            // about the first device it finds in safe mode.
            int num_of_devices = 0;
            this._UserBus.GetDeviceCount(out num_of_devices, eIBusinessLayerDeviceFilter_t.AllDevices);

            for (int i = 0; i < num_of_devices; ++i)
            {
                object device;
                this._UserBus.GetDevice(i, out device, eIBusinessLayerDeviceFilter_t.AllDevices);

                ATLUserDevice atl_device = device as ATLUserDevice;
                if (null != atl_device)
                {
                    double value = 0.0;
                    string text;
                    atl_device.GetParameter("IsInSafeMode", out value, out text);

                    // Any value above zero counts as safe mode; the text output of the parameter
                    // call is reused for the device name.
                    if (value > 0)
                    {
                        // uh-oh - audio device has no firmware, firmware updater didn't kick in, probably a dodgy board.
                        // the device will have already rebooted in 'safe mode', i.e. into the firmware download, so we need to give
                        // the demo to restart the machine

                        atl_device.GetName(out text);
                        MessageBox.Show("The device '" + text + "' has booted in safe mode, please restart the device");
                        // The scan stops at the first such device, so each bus change produces at
                        // most one message.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Checks the general routing flag, then receive, then transmit, stopping at the first
        /// non-zero one. The result is true if any of them is set.
        /// </summary>
        public bool UserDeviceHasRoutings(ATLUserDevice udev)
        {
            int has_tx_or_rx;
            udev.HasRouting(out has_tx_or_rx);
            if (has_tx_or_rx == 0)
            {
                udev.HasRxRoutings(ref has_tx_or_rx);
                if (has_tx_or_rx == 0)
                {
                    udev.HasTxRoutings(ref has_tx_or_rx);
                }
            }

            return has_tx_or_rx != 0;
        }

        /// <summary>
        /// Ulpink sample rate change
        /// </summary>
        void AtlDevice_DeviceSampleRateChanged()
        {
            // not used at moment.
        }
        /// <summary>
        /// device name changes
        /// </summary>
        /// <param name="name"></param>
        void Device_NameChangeEvent(object sender, string name)
        {
            // Checks the new name against every device's current name, ignoring case. On a clash
            // it shows a message and calls DoDeviceRename(null); otherwise it applies the name.
            DeviceControl devcon = sender as DeviceControl;

            // The sending device's own current name is among those compared, so a rename that
            // changes only letter case also counts as a duplicate.
            string newName = name.ToLower();
            int num_of_devices = 0;
            this._UserBus.GetDeviceCount(out num_of_devices, eIBusinessLayerDeviceFilter_t.AllDevices);

            for (int i = 0; i < num_of_devices; ++i)
            {
                object device;
                this._UserBus.GetDevice(i, out device, eIBusinessLayerDeviceFilter_t.AllDevices);

                ATLUserDevice atl_device = device as ATLUserDevice;
                if (null != atl_device)
                {
                    double value = 0.0;
                    string text;
                    atl_device.GetParameter("DeviceName", out value, out text);
                    if (null != text)
                    {
                        string textLower = text.ToLower();
                        if (textLower == newName)
                        {
                            System.Windows.MessageBox.Show("Dante does not allow duplicate device names (case insensitive)\nPlease enter a unique name.");
                            devcon.DoDeviceRename(null);
                            return;
                        }
                    }
                }
            }

            devcon.DoDeviceRename(name);
        }

        /// <summary>
        /// This is fired from the ui and the event sink devices
        /// </summary>
        /// <param name="sender"></param>
        void Device_SampleRateChangedEvent(object sender)
        {
            // Re-skins the control for its new rate, then lets HandleDeviceSampleRateChange
            // propagate the rate when following the DAW.
            DeviceControl DevCon = sender as DeviceControl;

            if (null != DevCon)
            {
                DevCon.CheckDeviceSkin();
                HandleDeviceSampleRateChange(DevCon.UserDevice);
            }
        }

        /// <summary>
        /// In DAW-follow mode, takes the changed device's rate as the target for every other device
        /// and applies it, asking first when routed I/O would change.
        /// </summary>
        void HandleDeviceSampleRateChange(ATLUserDevice RefDevice)
        {
            // Does nothing while the mismatch dialog is open, or when following is off.
            if ((SampleRateFollowsDaw == true) && (_SampleRateMismatchDialogVisible == false))
            {
                // Pushes the mismatch check back so that it does not compare rates while devices
                // are being changed.
                BumpOrCheckTimer(ref _SampleRateCheckTimer, _SampleRateCheckTimeout, new EventHandler(this.SampleRateMismatchTimer_Tick));

                double value = 0.0;
                int Refsamplerate = 0;
                string text;

                List<ATLUserDevice> ChangingDevices = new List<ATLUserDevice>();

                // Only consider listed RedNet devices:
                // We get responses from third party devices, but they don't support a sample rate change  request
                // but there is no harm in only sending them to RedNet devices anyway - reducing network traffic.

                RefDevice.GetParameter("ProductID", out value, out text);

                // Only a change reported by one of these two product IDs is propagated; changes
                // reported by any other device are ignored.
                if ((text == "RedNet5") || (text == "PCIe"))
                {
                    RefDevice.GetParameter("SampleRate", out value, out text);
                    // The rate arrives as a double; for example 96000.0 becomes the integer 96000.
                    Refsamplerate = System.Convert.ToInt32(value);

                    int num_of_devices = 0;
                    this._UserBus.GetDeviceCount(out num_of_devices, eIBusinessLayerDeviceFilter_t.AllDevices);

                    bool has_high_rate_routings = false;

                    for (int i = 0; i < num_of_devices; i++)
                    {
                        object dev;
                        this._UserBus.GetDevice(i, out dev, eIBusinessLayerDeviceFilter_t.AllDevices);

                        ATLUserDevice atl_device = dev as ATLUserDevice;
                        // only RedNet Devices
                        if ((null != atl_device) && (RefDevice != atl_device))
                        {
                            // Every other device whose rate differs is collected, whatever its
                            // product, and the changed device itself is left out.
                            atl_device.GetParameter("SampleRate", out value, out text);
                            int device_sample_rate = System.Convert.ToInt32(value);

                            if (device_sample_rate != Refsamplerate)
                            {
                                ChangingDevices.Add(atl_device);

                                // affects IO if this device has any audio routings
                                if (UserDeviceHasRoutings(atl_device) == true)
                                {
                                    int has_io;

                                    // Asked only of routed devices: a non-zero has_io means moving
                                    // to the target rate changes that device's channel count,
                                    // which makes a prompt necessary.
                                    atl_device.IOChangesAtFS(Refsamplerate, out has_io);

                                    if (has_io != 0)
                                    {
                                        has_high_rate_routings = true;
                                    }
                                }
                            }
                        }
                    }

                    bool do_fs_change = true;

                    // For example, with the reference at 96000 and one routed device at 48000
                    // whose I/O changes at 96000, the user is asked. Without such routes the rate
                    // change goes ahead without a prompt.
                    if (ChangingDevices.Count > 0)
                    {
                        if (has_high_rate_routings == true)
                        {
                            MessageBoxResult result = MessageBox.Show("Following the detected sample rate will affect the channel count of routed devices\n\nContinue?", "RedNet Control - host sample rate change detected", MessageBoxButton.OKCancel, MessageBoxImage.Question);

                            if (result != MessageBoxResult.OK)
                            {
                                do_fs_change = false;
                            }
                        }
                    }

                    if (do_fs_change == true)
                    {
                        for (int j = 0; j < ChangingDevices.Count; ++j)
                        {
                            ATLUserDevice dev = ChangingDevices[j];
                            // Written under the same SampleRate parameter name that is read above.
                            dev.SetParameter(0, Refsamplerate, "", "SampleRate");
                        }
                    }
                }
                // The list is local and cleared at the end either way, so nothing carries over to
                // the next call.
                ChangingDevices.Clear();
            }
        }

        /// <summary>
        /// This is called from the conrols and the anchor events
        /// </summary>
        /// <param name="sender"></param>
        void DeviceUI_StateChangedEvent(object sender)
        {
            // Only re-skins; no rate or routing work happens here.
            DeviceControl devcon = sender as DeviceControl;

            if (null != devcon)
            {
                devcon.CheckDeviceSkin();
            }
        }

        /// <summary>
        /// Runs the same full refresh as a bus event, then updates routing status on every control.
        /// </summary>
        void DeviceUI_RefreshDevicesEvent(object sender)
        {
            if (null != _UserBus)
            {
                Handle_UserBus_BusChanged();
            }

            UpdateDevicesRoutingStatus();
        }

        /// <summary>
        /// Raised when one device finishes an update; the layer then reboots whatever it queued. It
        /// throws if there is no layer.
        /// </summary>
        void DeviceUI_UpdateDoneEvent(object sender)
        {
            if (_UserBus == null)
            {
                throw new Exception("device update finished but without context!");
            }

            _UserBus.DoPendingDeviceReboots();
        }

        /// <summary>
        /// true scrolls the device list one line down, false one line up.
        /// </summary>
        void DeviceUI__MouseWheelEvent(object sender, bool Direction)
        {
            if (Direction == true)
            {
                DeviceScroller.LineDown();
            }
            else
            {
                DeviceScroller.LineUp();
            }
        }

        /// <summary>
        /// Runs only when following is off and a mismatch was flagged. Clearing the flag first
        /// means one event yields at most one dialog.
        /// </summary>
        void DisplaySampleRateMismatchDialog()
        {
            if ((SampleRateFollowsDaw == false) && (_SampleRateMismatchDetected == true))
            {
                _SampleRateMismatchDetected = false;
                eIBusinessLayerDeviceFilter_t filter = eIBusinessLayerDeviceFilter_t.AllDevices;

                int num_of_devices;
                _UserBus.GetDeviceCount(out num_of_devices, filter);

                string message = "";
                string devicefSCheck = "";
                double previousValue = -1.0;
                bool hasMismatch = false;

                for (int i = 0; i < num_of_devices; i++)
                {
                    object dev;
                    _UserBus.GetDevice(i, out dev, filter);

                    if (dev != null)
                    {
                        ATLUserDevice atl_device = dev as ATLUserDevice;

                        if (null != atl_device)
                        {
                            string deviceName;
                            atl_device.GetName(out deviceName);

                            string prodID;
                            double value;
                            // The text output is ignored; only the numeric rate is compared and
                            // listed.
                            atl_device.GetParameter("SampleRate", out value, out prodID);

                            // skip irrelevant devices.
                            if (value != 0.0)
                            {
                                // Devices reporting 0 are left out of both the comparison and the
                                // list. -1 marks that there is no reference yet, so the first
                                // non-zero rate becomes the reference. For example, rates 48000,
                                // 0, 96000 take 48000 as reference, skip 0 and flag 96000.
                                if (previousValue == -1.0)
                                {
                                    previousValue = value;
                                }
                                else if (value != previousValue)
                                {
                                    hasMismatch = true;
                                }

                                devicefSCheck += "     ";
                                devicefSCheck += deviceName;
                                devicefSCheck += ": ";
                                devicefSCheck += System.Convert.ToString(value);
                                devicefSCheck += "\n";
                            }
                        }
                    }
                }

                // A flagged mismatch that the current rates do not confirm shows nothing, and the
                // flag is already cleared.
                if (hasMismatch == true)
                {
                    // Set around the modal box, so that the timer tick and the DAW-follow handler
                    // stay out while it is open.
                    _SampleRateMismatchDialogVisible = true;
                    message = "Not all detected RedNet devices are using the same Sample-rate\n\n";
                    message += devicefSCheck;
                    message += "\nYou may set the RedNet sample rate from the Settings menu.";
                    MessageBox.Show(message, "RedNet Sample Rate Check");

                    _SampleRateMismatchDialogVisible = false;
                }
            }
        }

        /// <summary>
        /// Runs at each timeout. It shows the dialog when allowed, refreshes the rate display, then
        /// rearms itself for 20 s, unless following the DAW, in which case it stops.
        /// </summary>
        private void SampleRateMismatchTimer_Tick(object sender, System.EventArgs e)
        {
            // No dialog during a multi-device firmware update, while one is already open, or
            // without a flagged mismatch.
            if ((FirmwareUpdateInProgress == false) && (_SampleRateMismatchDialogVisible == false) && (_SampleRateMismatchDetected == true))
            {
                DisplaySampleRateMismatchDialog();
            }

            UpdateSampleRateDisplay();

            if (this.SampleRateFollowsDaw != true)
            {
                BumpOrCheckTimer(ref _SampleRateCheckTimer, _SampleRateCheckTimeout, new EventHandler(this.SampleRateMismatchTimer_Tick));
            }
            else
            {
                if (_SampleRateCheckTimer != null)
                {
                    _SampleRateCheckTimer.Stop();
                }
            }
        }

        /// <summary>
        /// The 50 passed to the layer is a fixed figure matching the timer interval, not a measured
        /// time. Layer exceptions are swallowed so the timer keeps running.
        /// </summary>
        private void _MainThreadIntervalTimerTick(object sender, System.EventArgs e)
        {
            int ms_since_last_timer = 50;

            if (null != _UserBus)
            {
                try
                {
                    _UserBus.MainThreadTimerTick(ms_since_last_timer);
                }
                catch (Exception)
                {
                }
            }

            // However many times UpdatePluginDevices ran since the last tick, the plugin refresh
            // happens once here; the flag is cleared before the loop.
            if (PlugDevicesDirty)
            {
                PlugDevicesDirty = false;
                foreach (UIElement device_uie in DeviceContainerStack.Children)
                {
                    DeviceControl dc = device_uie as DeviceControl;
                    if (null != dc)
                    {
                        dc.UpdatePluginParameters();
                    }
                }
            }
        }

        /// <summary>
        /// Runs once: it stops the timer, swaps this handler for the regular one, and restarts the
        /// timer with a 50 ms interval.
        /// </summary>
        private void _MainThreadIntervalTimer_FirstTick(object sender, System.EventArgs e)
        {
            _MainThreadIntervalTimer.Stop();
            _MainThreadIntervalTimer.IsEnabled = false;
            _MainThreadIntervalTimer.Tick -= _MainThreadIntervalTimer_FirstTick;
            _MainThreadIntervalTimer.Tick += _MainThreadIntervalTimerTick;

            _MainThreadIntervalTimer.Interval = new TimeSpan(0, 0, 0, 0, 50);
            _MainThreadIntervalTimer.IsEnabled = true;
            _MainThreadIntervalTimer.Start();
        }

        /// <summary>
        /// Creates the timer and attaches the handler only on the first call. Later calls ignore
        /// the handler and restart the timer, so each call moves the next tick to timeout seconds
        /// from now; a timeout of 20 gives 20 s.
        /// </summary>
        void BumpOrCheckTimer(ref DispatcherTimer timer, int timeout, EventHandler handler)
        {
            // Timer may not exist.
            // if it does we just 'kick it again' and postpone the trigger time for another timeout period.

            if (timer == null)
            {
                timer = new DispatcherTimer();
                timer.Tick += handler;
            }
            else
            {
                timer.Stop();
            }

            timer.Interval = new TimeSpan(0, 0, 0, timeout, 0);
            timer.Start();
        }

        /// <summary>
        /// Make a call once after 20 seconds of no state change in the device list to check fs and firmware.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _FirmwareUpdateCheckTimer_Tick(object sender, System.EventArgs e)
        {
            // Stopped so that the check runs once per quiet period; the next bus change restarts
            // it.
            _FirmwareUpdateCheckTimer.Stop();
            CheckForFirmwareUpdates();

            // Afterwards the mismatch timer takes over, unless following the DAW.
            if (SampleRateFollowsDaw == false)
            {
                BumpOrCheckTimer(ref _SampleRateCheckTimer, _SampleRateCheckTimeout, new EventHandler(this.SampleRateMismatchTimer_Tick));
            }
        }

        /// <summary>
        /// Check UI devices for firmware updates.
        /// </summary>
        private void CheckForFirmwareUpdates()
        {
            // keep a count of devices needing an update
            int total_num_devices;
            // Counts the devices that report a pending update, and among them those that need a
            // two-step bridging update. These counts decide the prompt text.
            int total_num_fw_update_devices;
            int total_num_dual_update_devices;
            total_num_fw_update_devices = 0;
            total_num_dual_update_devices = 0;
            this._UserBus.GetDeviceCount(out total_num_devices, eIBusinessLayerDeviceFilter_t.AllDevices);

            for (int i = 0; i < total_num_devices; i++)
            {
                object dev;
                this._UserBus.GetDevice(i, out dev, eIBusinessLayerDeviceFilter_t.AllDevices);

                ATLUserDevice atl_device = dev as ATLUserDevice;
                if (null != atl_device)
                {
                    // for each device check for firmware updates.
                    if (Convert.ToBoolean(atl_device.CheckFirmwareUpdate()) == true)
                    {
                        // record devices needing update
                        total_num_fw_update_devices++;

                        // record devices needing 2 part update
                        if (Convert.ToBoolean(atl_device.NeedsBridgingUpdate()) == true)
                        {
                            total_num_dual_update_devices += 1;
                        }
                    }
                }
            }

            // No prompt while one is already open, or when nothing needs updating.
            if ((_FirmwareUpdateDialogVisible == false) && (total_num_fw_update_devices > 0))
            {
                // Prevent more update checks while a dialog is displayed,  dialog queries do not spawn messages.
                _FirmwareUpdateDialogVisible = true;
                string message;

                // The text names one device or gives a count, and adds a note for two-step
                // updates. For example, 3 needing updates with 1 two-step gives the count
                // sentence, the 'One device' note and the note about rerunning after the restart.
                if (total_num_fw_update_devices == 1)
                {
                    message = "One of your devices needs a firmware update. The update will reboot your device, do you want to continue?";
                }
                else
                {
                    message = String.Format("{0} devices need a firmware update. The update will reboot your devices, do you want to continue?", total_num_fw_update_devices);
                }

                if (total_num_dual_update_devices == 1)
                {
                    if (total_num_fw_update_devices == 1)
                    {
                        message += "\n\nNote: The device needs two consecutive updates, with an intervening restart.";
                    }
                    else
                    {
                        message += "\n\nNote: One device needs two consecutive updates, with an intervening restart.";
                    }
                }
                else if (total_num_dual_update_devices > 1)
                {
                    message += "\n\nNote: Some devices need two consecutive updates, with an intervening restart.";
                }

                if (total_num_dual_update_devices > 0)
                {
                    message += " You must run RedNet Control after the restart to complete the update.";
                }

                if (MessageBox.Show(message, "RedNet Control", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // false skips UpgradeAllFirmware's own confirmation, since the user has just
                    // agreed here.
                    this.UpgradeAllFirmware(false);
                }
                else
                {
                    // Declining stops later bus changes from rescheduling the check.
                    _FirmwareUpdateCancelled = true;
                }

                _FirmwareUpdateDialogVisible = false;
            }
        }

        void DeviceUI__EditRoutingEvent(object sender)
        {
            this.RunDanteController();
        }

        /// <summary>
        /// Removes the loading animation the first time; later calls find the grid hidden and do
        /// nothing.
        /// </summary>
        void ZapDeviceLoadingAnimation()
        {
            MaybeInitialiseOnBusChange(DeviceLoadingAnimationGrid, DeviceContainerStackBorder, DeviceContainerGrid, DeviceLoadingAnimationControl);
        }

        private void MaybeInitialiseOnBusChange(Grid AnimationGrid, Border border, Grid container, LoadingControl.Control.LoadingAnimation animation)
        {
            if (AnimationGrid.Visibility == Visibility.Visible)
            {
                animation.Stop();
                AnimationGrid.Visibility = Visibility.Hidden;
                // The grid is removed from its container as well as hidden, and the device border
                // is shown in its place.
                container.Children.Remove(AnimationGrid);
                border.Visibility = Visibility.Visible;
            }
        }

        void BuildNetworkUI()
        {
        }



        bool PlugDevicesDirty { get { return plug_devices_dirty; } set { plug_devices_dirty = value; } }

        /// <summary>
        /// Reskins only when the rate crosses 96000 in either direction. For example, 96000 to
        /// 192000 reskins, while 44100 to 96000 does not.
        /// </summary>
        void UpdateSkinsForSampleRateChange(int oldFS, int newFS)
        {
            bool needsSkinChange = ((oldFS > 96000) && (newFS <= 96000)) ||
                            ((oldFS <= 96000) && (newFS > 96000));

            if (needsSkinChange == false)
            {
                return; // nothing to do
            }

            foreach (UIElement device_uie in DeviceContainerStack.Children)
            {
                DeviceControl dc = device_uie as DeviceControl;

                // Only controls whose device needs the high-rate skin are reskinned.
                if ((null != dc) && dc.DeviceNeedsHighSampleRateSkin())
                {
                    dc.ReskinForSampleRate();
                }
            }
        }

        /// <summary>
        /// Deferred: the refresh waits for the next 50 ms main-thread tick, so several calls
        /// collapse into one refresh.
        /// </summary>
        void UpdatePluginDevices()
        {
            PlugDevicesDirty = true; // takes the next main thread timer update.
        }


        /// <summary>
        /// Any device state change refreshes the rate combo from the layer.
        /// </summary>
        void AtlDevice_DeviceStateChanged()
        {
            UpdateSampleRateDisplay();
        }

        /// <summary>
        /// Matches each new control to the old ones by DeviceID text and copies UI state across. It
        /// reports a change when the counts differ, an ID cannot be read, or a new control has no
        /// match.
        /// </summary>
        bool RestoreDeviceStackState(UIElement[] beforeChange, StackPanel stack)
        {
            double value = 0.0;
            bool change = false;
            change = (beforeChange.Length != stack.Children.Count);
            string text = null;
            string beforeText = null;

            foreach (UIElement afterUIE in stack.Children)
            {
                DeviceControl afterDC = afterUIE as DeviceControl;
                if (null != afterDC)
                {
                    try
                    {
                        afterDC.UserDevice.GetParameter("DeviceID", out value, out text);
                    }
                    catch
                    {
                        change = true;
                        continue;
                    }
                    bool foundMatchingDevice = false;

                    foreach (UIElement beforeUIE in beforeChange)
                    {
                        DeviceControl beforeDC = beforeUIE as DeviceControl;
                        // Any non-device element in the old stack, such as the separator or the
                        // logo, also sets the change flag while a new control is being checked.
                        if (null == beforeDC)
                        {
                            change = true;
                            continue; // not a device control update
                        }
                        else
                        {
                            try
                            {
                                beforeDC.UserDevice.GetParameter("DeviceID", out value, out beforeText);
                            }
                            catch
                            {
                                change = true;
                                continue;
                            }

                            // Every old control with the same ID copies its state, so with
                            // duplicate IDs the last match wins.
                            if (beforeText == text) // serial number, MAC or similar differentiator
                            {
                                foundMatchingDevice = true;
                                afterDC.CopyUIState(beforeDC);
                            }
                        }
                    }

                    if (foundMatchingDevice == false)
                    {
                        change = true;
                    }
                }
            }

            return change;
        }

        /// <summary>
        /// Deletes the device from the layer; errors from the layer are ignored.
        /// </summary>
        private void DeviceUI__DeviceDeletedEvent(object sender)
        {
            DeviceControl device = sender as DeviceControl;

            if ((null != device) && (null != _UserBus))
            {
                try
                {
                    _UserBus.DeleteDevice(device.UserDevice);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// A target that is not a DeviceControl arrives as null, so DropDevice refuses the drop.
        /// </summary>
        private bool DeviceUI__DropEvent(object source, object dropped, object target)
        {
            // Returning false allows the DeviceControl to move itself in the UI as it's being dragged, and avoids having to do the move at the end
            //
            // Returning true allow us to do the move, thus we must not allow the Control to move itself
            //
            return this.DropDevice(dropped as DeviceControl, target as DeviceControl);
        }

        private void EventSink__PluginEvent(object source, int Index, double Param)
        {
        }

        /// <summary>
        /// Moves the dropped control to the target's index in its parent panel. A target that is
        /// not a UIElement leaves the index at 0, so the control goes first; a UIElement not in the
        /// panel gives -1, so it is appended.
        /// </summary>
        bool DropDevice(DeviceControl dropped, object target)
        {
            if (dropped == null || target == null || dropped == target)    // If anything is invalid
            {
                return false;                                               // Do nothing
            }

            // Only a control that sits directly in a StackPanel can be moved; otherwise nothing
            // moves and false is returned.
            StackPanel parentPanel = VisualTreeHelper.GetParent(dropped) as StackPanel;

            if (parentPanel != null)
            {
                int insertionIndex = 0;

                UIElement targetUIE = target as UIElement;
                if (null != targetUIE)
                {
                    // The index is taken before removal. With [A, B, sep, C, logo], dropping A on
                    // C gives index 3, and after removal A lands after C: [B, sep, C, A, logo].
                    insertionIndex = parentPanel.Children.IndexOf(targetUIE);

                    // Dropping on the logo steps back one place, so the control lands just above
                    // the logo, which stays last.
                    if (targetUIE is Image)
                    {
                        insertionIndex--;
                    }
                }

                parentPanel.Children.Remove(dropped);       // Delete it from its current position

                if (insertionIndex > -1)                    // If the target wasn't the panel itself, ie we're inserting in a specific position
                {
                    parentPanel.Children.Insert(insertionIndex, dropped);      // Insert it into its new position
                }                                                               // Otherwise
                else                                       // We're re-inserting at the end
                {
                    parentPanel.Children.Add(dropped);        // Insert it into its new position
                }

                return true;
            }
            else
            {
                return false;                                           // Do nothing
            }
        }

        #region IUserDeviceEnum

        /// <summary>
        /// Index is a position in the stack, which includes the separator and the logo; those
        /// positions yield a null device.
        /// </summary>
        public void GetDevice(int Index, out object Device)
        {
            DeviceControl child = DeviceContainerStack.Children[Index] as DeviceControl;

            if (null == child)
            {
                Device = null;
                return;
            }

            Device = child.UserDevice;
        }

        /// <summary>
        /// Always throws; lookup by IP address is not offered from this side.
        /// </summary>
        public void GetDeviceByIp(string IPAddress, out object Device)
        {
            Device = null;
            throw new NotImplementedException("Not implementd by UI layer, no need to lookup by IP from business layer upwards");
        }

        /// <summary>
        /// The count includes non-device children, so some indexes passed to GetDevice return null.
        /// </summary>
        public void GetDeviceCount(out int Count)
        {
            Count = DeviceContainerStack.Children.Count;
        }

        #endregion IUserDeviceEnum

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            // Runs the same full refresh as a bus event.
            this._UserBus_BusChanged();
        }

        private void RefreshNetworkButton_Click(object sender, RoutedEventArgs e)
        {
            // Asks the layer to refresh the network; any changes come back as bus events.
            this._UserBus.RefreshNetwork();
        }

        /// <summary>
        /// Moves stops 1 and 2 of the BackgroundWashBrush resource to the separator line. The
        /// offset is the line's height as a fraction of the distance from the stack top to the
        /// window bottom, so stops 1 and 2 share one offset and the colour changes at a hard edge
        /// there.
        /// </summary>
        private void RefreshGradient()
        {
            // Screen positions need the separator to be in the stack's visual tree; before the
            // first rebuild adds it there is nothing to align.
            if ((null == _NewDeviceSeparator) || (false == _NewDeviceSeparator.IsDescendantOf(this.DeviceContainerStack)))
            {
                return;
            }

            try
            {
                Point promptPointOnScreen = _NewDeviceSeparator.SeparatorLine.PointToScreen(new Point(0.0, 0.0));
                Point pointOfWindowOnScreen = this.DeviceContainerStack.PointToScreen(new Point(0.0, 0.0));
                Point pointofHostOnScreen = this.PointToScreen(new Point(0.0, 0.0));

                double gradientLocOrigin = promptPointOnScreen.Y - pointOfWindowOnScreen.Y + 8;

                if (this.ActualHeight > 0)
                {
                    double bottomOfWindowOnScreen = this.ActualHeight + pointofHostOnScreen.Y;

                    double gradientPoint = gradientLocOrigin / (bottomOfWindowOnScreen - pointOfWindowOnScreen.Y);

                    LinearGradientBrush gradient = this.Resources["BackgroundWashBrush"] as LinearGradientBrush;
                    if (null != gradient)
                    {
                        gradient.GradientStops[1].Offset = gradientPoint;
                        gradient.GradientStops[2].Offset = gradientPoint;
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// A non-null error message from the layer means failure and is shown. The path and caption
        /// change only on success, and any exception gives a generic message.
        /// </summary>
        private void FileOpenCore(string filename)
        {
            try
            {
                string error_message;

                _UserBus.Load(filename, out error_message);

                if (null != error_message)
                {
                    MessageBox.Show(error_message, "A problem occured loading the file");
                }
                else
                {
                    _CurrentFilePath = filename;
                    UpdateWindowCaption();
                }
            }
            catch
            {
                MessageBox.Show("Failed to load file " + filename);
            }
        }

        void UpdateWindowCaption()
        {
            // Only the file name, without its folder, goes into the window and ribbon titles.
            if (_CurrentFilePath.Length > 0)
            {
                string path = Path.GetFileName(_CurrentFilePath);
                ribbonBar.Title = this.Title = "RedNet Control - " + path;
            }
        }

        private void OpenFileMenu_Click(object sender, RoutedEventArgs e)
        {
            // Create OpenFileDialog 
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            // Set filter for file extension and default file extension 
            dlg.FileName = "RedNetControl";
            dlg.DefaultExt = ".rnt";
            dlg.Filter = "RedNet Control documents (.rnt)|*.rnt";

            // Display OpenFileDialog by calling ShowDialog method 
            Nullable<Boolean> result = dlg.ShowDialog();

            // Get the selected file name and open it
            if (result == true)
            {
                // Open document 
                if (_UserBus != null)
                {
                    // Both the dialog and the command binding funnel into FileOpenCore, so error
                    // handling is the same for each.
                    FileOpenCore(dlg.FileName);
                }
            }
        }

        private void SaveFileMenu_Click(object sender, RoutedEventArgs e)
        {
            // With no current file, the user is asked for one through Save As, which stores the
            // path on success.
            if (null == _CurrentFilePath)
            {
                this.SaveAsFileMenu_Click(sender, e);
                return;
            }
            try
            {
                string error_message;
                _UserBus.Save(_CurrentFilePath, out error_message);

                // A null or empty error message means the save worked.
                if (!String.IsNullOrEmpty(error_message))
                {
                    MessageBox.Show(error_message, "A problem occured saving the file");
                }
            }
            catch
            {
                MessageBox.Show("Failed to save file " + _CurrentFilePath);
            }
        }

        private void SaveAsFileMenu_Click(object sender, RoutedEventArgs e)
        {
            // Create SaveFileDialog 
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

            // Set filter for file extension and default file extension 
            dlg.FileName = "RedNetControl";
            dlg.DefaultExt = ".rnt";
            dlg.Filter = "RedNet Control documents (.rnt)|*.rnt";

            // Display SaveFileDialog by calling ShowDialog method 
            Nullable<Boolean> result = dlg.ShowDialog();

            // Get the selected file name and save to it
            if (result == true)
            {
                // Save document 
                if (_UserBus != null)
                {
                    string filename = dlg.FileName;
                    string error_message = "";
                    try
                    {
                        // The save path and caption are updated only when Save neither throws nor
                        // reports an error message.
                        _UserBus.Save(filename, out error_message);
                        // The path and caption change only if Save did not throw or report an
                        // error message.
                        if (!String.IsNullOrEmpty(error_message))
                        {
                            MessageBox.Show(error_message, "A problem occured saving the file");
                        }
                        else
                        {
                            _CurrentFilePath = filename;
                            UpdateWindowCaption();
                        }
                    }
                    catch
                    {
                        MessageBox.Show("Failed to save file " + filename);
                    }
                }
            }
        }

        /// <summary>
        /// Manual update path: asks for an IP address, then a firmware file, then runs the updater
        /// directly against that address with the wait cursor shown.
        /// </summary>
        private void UpgradeFirmware(object sender, RoutedEventArgs e)
        {
            // Get the IP address for the device to update

            NameEntry DeviceIpaddress = new NameEntry();
            // The same name-entry dialog is reused here with a different label and title to ask
            // for an address.
            DeviceIpaddress.TextLabel.Text = "Enter IP address";
            DeviceIpaddress.Title = "Upgrade firmware by IP Address";
            DeviceIpaddress.Owner = this;
            DeviceIpaddress.ShowDialog();

            if (DeviceIpaddress.DialogResult != true)
            {
                return;
            }

            // Create openFileDialog
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            // Set filter for file extension and default file extension 
            dlg.FileName = "RedNet Firmware";
            dlg.DefaultExt = ".dnt";
            dlg.Filter = "RedNet Firmware (.dnt)|*.dnt";

            // Display OpenFileDialog by calling ShowDialog method 
            Nullable<Boolean> result = dlg.ShowDialog();

            // if a file and an ip address are provided, start the firmware update process.
            if (result == true && DeviceIpaddress.Text.Text.Length > 0)
            {
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    FirmwareUpdater f = new FirmwareUpdater();
                    // Doing a firmware update this way, the selected device is not within the business logic. This is how the 
                    // firmware must initially be updated in an Ethercon, and the original APIs need to be kept to allow this.
                    f.DoFirmwareUpdateByIP(dlg.FileName, DeviceIpaddress.Text.Text, _UserBus);
                    Mouse.OverrideCursor = null;
                }
                catch
                {
                    // The cursor is reset on both paths, so a failure does not leave the wait
                    // cursor showing.
                    Mouse.OverrideCursor = null;
                    MessageBox.Show("Failed to initiate firmware update " + dlg.FileName);
                }
            }
        }

        private void ExitFileMenu_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Sets one rate on all devices through the layer after a Yes/No prompt, whose text warns
        /// when channel counts would change. The same rate does nothing, and a refusal or failure
        /// resyncs the combo with the layer's rate.
        /// </summary>
        private void SetSampleRate(int SampleRateHz)
        {
            string message = "Sample rate on all devices will be changed, do you want to continue?";

            if (_UserBus != null)
            {
                int samplerate;
                _UserBus.GetSampleRate(out samplerate);

                // If the sample rate selection result is the same as the existing one, keep silent!
                if (samplerate != SampleRateHz)
                {
                    // has_io is set non-zero by the layer when the new rate changes any device's
                    // channel count, which switches the prompt to the stronger warning.
                    int has_io = 0;
                    _UserBus.IOChangesAtFS(SampleRateHz, ref has_io, "");
                    if (has_io != 0)
                    {
                        message = "Changing the sample rate will affect device channel counts. Do you want to continue?";
                    }

                    MessageBoxResult result = MessageBox.Show(message, "RedNet Control - Sample Rate Change", MessageBoxButton.YesNo);
                    if (result != MessageBoxResult.Yes)
                    {
                        this.UpdateSampleRateDisplay();
                        return;
                    }

                    try
                    {
                        Cursor oldcursor;
                        oldcursor = Mouse.OverrideCursor;
                        Mouse.OverrideCursor = Cursors.Wait;
                        // The mismatch check is pushed back by the longer backoff, so devices can
                        // settle before rates are compared.
                        BumpOrCheckTimer(ref _SampleRateCheckTimer, _SampleRateBackoffTimeout, new EventHandler(this.SampleRateMismatchTimer_Tick));
                        _UserBus.SetSampleRate(SampleRateHz);
                    }
                    catch
                    {
                        MessageBox.Show("An error occured setting the Samplerate");
                        this.UpdateSampleRateDisplay();
                        Mouse.OverrideCursor = null;
                        return;
                    }

                    
                    Mouse.OverrideCursor = null;


                    // On success the plugin refresh is deferred to the timer tick, and skins
                    // change if the rate crosses 96000.
                    UpdatePluginDevices();
                    UpdateSkinsForSampleRateChange(samplerate, SampleRateHz);
                }
            }
        }


        /// <summary>
        /// Maps the layer's rate to the combo index: 44100 to 0, 48000 to 1, 88200 to 2, 96000 to
        /// 3, 192000 to 4, anything else to -1. The index is remembered for DropDownClosed.
        /// </summary>
        void UpdateSampleRateDisplay()
        {
            if (null == _UserBus)
            {
                return;
            }

            try
            {
                int samplerate;
                _UserBus.GetSampleRate(out samplerate);

                switch (samplerate)
                {
                    case 44100:
                        this.SampleRateCombo.SelectedIndex = 0;
                        break;
                    case 48000:
                        this.SampleRateCombo.SelectedIndex = 1;
                        break;
                    case 88200:
                        this.SampleRateCombo.SelectedIndex = 2;
                        break;
                    case 96000:
                        this.SampleRateCombo.SelectedIndex = 3;
                        break;
                    case 192000:
                        this.SampleRateCombo.SelectedIndex = 4;
                        break;
                    default:
                        this.SampleRateCombo.SelectedIndex = -1;
                        break;
                }

                this._SelectedSamplerateIndex = this.SampleRateCombo.SelectedIndex;

                // The combo text is also set to the number, so an unlisted rate still shows as
                // digits.
                if (samplerate != -1.0)
                {
                    SampleRateCombo.Text = samplerate.ToString();
                }
            }
            catch { }
        }


        /// <summary>
        /// The file commands bound here are enabled only when the layer reports at least one
        /// device; otherwise CanExecute keeps its default false.
        /// </summary>
        private void CommandBindingFileOperation_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if(null == _UserBus)
            {// console only build.
                return;
            }

            int DeviceCount = 0;
            this._UserBus.GetDeviceCount(out DeviceCount, eIBusinessLayerDeviceFilter_t.AllDevices);

            if (DeviceCount > 0)
            {
                e.CanExecute = true;
            }
        }

        private void CommandBindingOpen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OpenFileMenu_Click(sender, e);
        }

        private void CommandBindingCloseOperation_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // close should close on modal dialogs regardless.
            e.CanExecute = true;
        }

        private void CommandBindingSave_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SaveFileMenu_Click(sender, e);
        }
        private void CommandBindingSaveAs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SaveAsFileMenu_Click(sender, e);
        }
        private void CommandBindingClose_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.ExitFileMenu_Click(sender, e);
        }
        private void CommandBindingUpgradeFirmware_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.UpgradeFirmware(sender, e);
        }

        /// <summary>
        /// Builds the version text from the layer's version string when it is non-empty, otherwise
        /// from the assembly version. The third dotted number picks the label: below 32 Interim, 32
        /// Alpha, 64 Release with 'b' plus the fourth number, 128 Release.
        /// </summary>
        string BuildVersionString(out int vMajor, out int vMinor)
        {
            string assemblyVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            string svnset = "";
            string peer_version = "";
            string[] split_versions = null;
            string version_type = "";
            int bridging_version;

            // We don't have a business layer in 'console' app
            if (null != _UserBus)
            {
                string peer_version_str = null;
                _UserBus.GetVersionString(ref peer_version_str);

                if (peer_version_str.Length > 0)
                {
                    // we can allow this for interim version (0.0.x.y) where x is revision and y is build, 
                    // otherwise just show the assembly version:
                    string[] splits = peer_version_str.Split('[');

                    // The text before the first '[' is split into dotted numbers; the text after
                    // it is appended after '. '.
                    split_versions = splits[0].Split('.');
                    peer_version = ". " + splits[1];
                }
                else
                {
                    split_versions = assemblyVersion.Split('.');
                }
            }

            // A fifth dotted field goes in parentheses, and is shown only for Alpha builds or in
            // debug mode.
            if (split_versions.Length == 5)
            {
                svnset = " (" + split_versions[4] + ")";
            }
            else
            {
                svnset = "()";
            }

            vMajor = Convert.ToInt32(split_versions[0]);
            vMinor = Convert.ToInt32(split_versions[1]);
            bridging_version = Convert.ToInt32(split_versions[2]);

            if (bridging_version < 32)
            {
                version_type = "Interim ";
                svnset = " ()";
            }
            else if (bridging_version == 32)
            {
                version_type = "Alpha ";
                assemblyVersion = split_versions[0] + "." + split_versions[1];
            }
            else if (bridging_version == 64)
            {
                version_type = "Release ";
                assemblyVersion = split_versions[0] + "." + split_versions[1] + "b" + split_versions[3];
                split_versions[2] = "b" + split_versions[3];
            }
            else if (bridging_version == 128)
            {
                version_type = "Release ";
                assemblyVersion = split_versions[0] + "." + split_versions[1];
            }

            string versionString = version_type + assemblyVersion;

            if ((bridging_version == 32) || (DynamicDebug == true))
            {
                versionString += svnset;
            }

            versionString += peer_version;

            return versionString;
        }

        /// <summary>
        /// Filled in On_Loaded and shown in the About dialog.
        /// </summary>
        public string VersionString;

        private void CommandBindingAbout_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AboutDialog about = new AboutDialog();

            // make the version match what is logged in the bus
            about.Version.Text = this.VersionString;


            // Set the copyright and company strings
            AssemblyCompanyAttribute company = GetAssemblyObject(typeof(AssemblyCompanyAttribute)) as AssemblyCompanyAttribute;
            AssemblyCopyrightAttribute copyright = GetAssemblyObject(typeof(AssemblyCopyrightAttribute)) as AssemblyCopyrightAttribute;

            if ((copyright != null) && (company != null))
            {
                about.CopyrightString.Text = copyright.Copyright + " " + company.Company;
            }

            about.Owner = this;
            about.ShowDialog();
        }

        /// <summary>
        /// Returns the first attribute of the given type found on the executing assembly, or null
        /// when there is none.
        /// </summary>
        private object GetAssemblyObject(Type type)
        {
            object[] objects = Assembly.GetExecutingAssembly().GetCustomAttributes(type, true);
            object obj = null;

            if (objects.Count() > 0)
                obj = objects[0];

            return obj;
        }

        private void CommandBindingHelp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens the support web page with the system's default handler.
            Process.Start("http://www.selsato.example/support/");
        }

        private void CommandBindingWebsite_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Process.Start("http://www.selsato.example/");
        }

        /// <summary>
        /// The reverse of UpdateSampleRateDisplay's mapping; index -1 or any unknown index does
        /// nothing.
        /// </summary>
        private void SetSampleRateFromComboIndex()
        {
            int SR;
            switch (SampleRateCombo.SelectedIndex)
            {
                case 0:
                    SR = 44100;
                    break;
                case 1:
                    SR = 48000;
                    break;
                case 2:
                    SR = 88200;
                    break;
                case 3:
                    SR = 96000;
                    break;
                case 4:
                    SR = 192000;
                    break;
                default:
                    return;
            }
            SetSampleRate(SR);
        }

        /// <summary>
        /// Selection changes made while the combo does not hold mouse capture, such as setting
        /// SelectedIndex in code, are ignored here.
        /// </summary>
        private void SampleRateCombo_SelChanged(object sender, SelectionChangedEventArgs e)
        {
            if (false == SampleRateCombo.IsMouseCaptured)
            {
                return;
            }

            SetSampleRateFromComboIndex();
        }

        /// <summary>
        /// Re-applies when the closed dropdown still shows the index from the last display update,
        /// as after reselecting the current rate. SetSampleRate then does nothing unless the
        /// layer's rate differs.
        /// </summary>
        private void SampleRateCombo_DropDownClosed(object sender, EventArgs e)
        {
            int cr = SampleRateCombo.SelectedIndex;

            // data on 4 item - fix content switch Samplerates when Sample Rate combo changes.
            if (cr == _SelectedSamplerateIndex)
            {
                SetSampleRateFromComboIndex();
            }
        }

        /// <summary>
        /// Runs a one-second opacity animation from 0 to 1 on DeviceContainerGrid, which is found
        /// by name within this window.
        /// </summary>
        private void FadeIn()
        {
            Storyboard fadeInStoryboard = new Storyboard();
            TimeSpan fadeInDuration = new TimeSpan(0, 0, 1);

            DoubleAnimation fade_In = new DoubleAnimation();
            fade_In.From = 0.0;
            fade_In.To = 1.0;
            fade_In.Duration = new Duration(fadeInDuration);

            Storyboard.SetTargetName(fade_In, DeviceContainerGrid.Name);
            Storyboard.SetTargetProperty(fade_In, new PropertyPath(UIElement.OpacityProperty));
            fadeInStoryboard.Children.Add(fade_In);

            fadeInStoryboard.Begin(this);
        }

        private void SelectInterface_Click(object sender, RoutedEventArgs e)
        {
            // The dialog gets the layer so it can work on the network interfaces through it.
            SelectNetworkInterface SelectInterfaceDialog = new SelectNetworkInterface() { UserBus = _UserBus };
            SelectInterfaceDialog.Owner = this;
            SelectInterfaceDialog.ShowDialog();
        }

        void UpgradeAllFirmware(bool ShowMessageBox)
        {
            // Count the devices that need an update
            int DeviceCount = 0;
            // Collects the devices whose CheckFirmwareUpdate result is non-zero, in the layer's
            // order.
            List<ATLUserDevice> UpdateDeviceList = new List<ATLUserDevice>();

            this._UserBus.GetDeviceCount(out DeviceCount, eIBusinessLayerDeviceFilter_t.AllDevices);
            for (int i = 0; i < DeviceCount; i++)
            {
                object obj;
                ATLUserDevice device;

                // Get each device
                this._UserBus.GetDevice(i, out obj, eIBusinessLayerDeviceFilter_t.AllDevices);

                device = obj as ATLUserDevice;

                if (null != device)
                {
                    // If this device needs an update, add it to the update list
                    if (Convert.ToBoolean(device.CheckFirmwareUpdate()) == true)
                    {
                        UpdateDeviceList.Add(device);
                    }
                }
            }

            // If no devices need an update
            if (UpdateDeviceList.Count() == 0)
            {
                // Even when nothing needs updating, the user gets a message.
                MessageBox.Show("All your RedNet devices are already up to date, no firmware update will be installed.", "RedNet Control");
                return;
            }

            if (ShowMessageBox == true)
            {
                // Only an explicit No cancels here.
                if (MessageBox.Show(UpdateDeviceList.Count().ToString() + " of your RedNet devices will have their firmware updated, the devices will be rebooted at the end of this process, do you want to continue?", "RedNet Control", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    return;
                }
            }

            MultipleUpdateDoneDelegate update_done_delegate = new MultipleUpdateDoneDelegate(OnMultipleFirmwareUpdateDone);
            MultiFirmwareUpdateWindow dlg = new MultiFirmwareUpdateWindow(update_done_delegate) { DevicesToUpdate = UpdateDeviceList };
            dlg.Owner = this;

            // Set before the modal update window opens and cleared by OnMultipleFirmwareUpdateDone.
            // While it is set, the mismatch timer shows no dialog.
            FirmwareUpdateInProgress = true;

            // Blocks until the update window closes; OnMultipleFirmwareUpdateDone then reboots the
            // devices.
            dlg.ShowDialog();
        }

        private void SRFollowButton_Click(object sender, RoutedEventArgs e)
        {
            RibbonToggleButton rcb = sender as RibbonToggleButton;
            if (null != rcb)
            {
                // Turning following on stops the mismatch timer, and turning it off restarts it at
                // 20 s.
                if (rcb.IsChecked.Value == true)
                {
                    if (this._SampleRateCheckTimer != null)
                    {
                        this._SampleRateCheckTimer.Stop();
                    }

                    SampleRateFollowsDaw = true;
                }
                else
                {
                    BumpOrCheckTimer(ref _SampleRateCheckTimer, _SampleRateCheckTimeout, new EventHandler(this.SampleRateMismatchTimer_Tick));
                    SampleRateFollowsDaw = false;
                }
            }
        }

        /// <summary>
        /// Without admin rights it asks, calls ElevatedExecute and returns; the buffer dialog opens
        /// only when the process already has admin rights.
        /// </summary>
        private void SetASIOBufferSize_Click(object sender, RoutedEventArgs e)
        {
            if (false == RednetASIOSetter.IsAdmin)
            {
                if (MessageBox.Show("RedNet control needs to run with elevated privileges to change driver settings, do you want to continue?", "RedNet Control", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                {
                    return;
                }

                RednetASIOSetter.ElevatedExecute("");
                return;
            }

            ASIOBufferSizeDialog asioBufferSizeDialog = new ASIOBufferSizeDialog();

            asioBufferSizeDialog.Owner = this;
            asioBufferSizeDialog.ShowDialog();


        }

        private void RibbonWindow_ContentRendered(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// True when o1's logical parent is an ancestor of o2, so o2 may be a sibling or any deeper
        /// descendant of that parent. Non-null arguments are used as FrameworkElements.
        /// </summary>
        static bool ObjectsAreSiblings(object o1, object o2)
        {
            bool sibling = false;
            
            if (o1 != null && o2 != null)
            {               
                FrameworkElement fe1 = (o1 as FrameworkElement);               
                if (fe1.Parent != null)
                {                  
                    FrameworkElement fe1Parent = (fe1.Parent as FrameworkElement);                    
                    if (fe1Parent.IsAncestorOf(o2 as DependencyObject))
                    {
                        sibling = true;
                    }
                }
            }
            
            return sibling;
        }

        /// <summary>
        /// Falls back to 'Off' whenever RegRW reports that no value was read.
        /// </summary>
        string GetRegistryMidiStringValue(string key)
        {
            string result;

            bool worked = RegRW.GetRegString(_RednetControlKeyPath, key, out result);

            if (worked == false)
            {
                result = "Off";
            }

            return result;
        }

        /// <summary>
        /// Returns RegRW's success flag; the Midi*Name setters ignore it.
        /// </summary>
        bool SetRegistryMidiStringValue(string key, string value)
        {
            return RegRW.SetRegString(_RednetControlKeyPath, key, value);
        }

        /// <summary>
        /// Reads the registry only while the cached value is empty. The setter writes both the
        /// cache and the registry.
        /// </summary>
        string MidiInputDeviceName
        {
            get
            {
                // Cache the result
                if (_midi_input_device_name.Length == 0)
                {
                    // An empty stored value leaves the cache empty, so it is read again on every
                    // access.
                    _midi_input_device_name = GetRegistryMidiStringValue(_MidiInputDevKeyName);
                }

                return _midi_input_device_name;
            }

            set
            {
                // Store result in regitstry
                _midi_input_device_name = value;
                // The cache changes even if the registry write fails, so the choice holds for this
                // session only.
                SetRegistryMidiStringValue(_MidiInputDevKeyName, value);
            }
        }

        string MidiOutputDeviceName
        {
            get
            {
                // Cache the result
                if (_midi_output_device_name.Length == 0)
                {
                    _midi_output_device_name = GetRegistryMidiStringValue(_MidiOutputDevKeyName);
                }

                return _midi_output_device_name;
            }

            set
            {
                _midi_output_device_name = value;
                SetRegistryMidiStringValue(_MidiOutputDevKeyName, value);
            }
        }

        string MidiInputTranslatorName
        {
            get
            {
                if (_midi_input_translator_name.Length == 0)
                {
                    _midi_input_translator_name = GetRegistryMidiStringValue(_MidiInputTransKeyName);
                }

                return _midi_input_translator_name;
            }

            set
            {
                _midi_input_translator_name = value;
                SetRegistryMidiStringValue(_MidiInputTransKeyName, value);
            }
        }

        string MidiOutputTranslatorName
        {
            get
            {
                if (_midi_output_translator_name.Length == 0)
                {
                    _midi_output_translator_name = GetRegistryMidiStringValue(_MidiOutputTransKeyName);
                }

                return _midi_output_translator_name;
            }

            set
            {
                _midi_output_translator_name = value;
                SetRegistryMidiStringValue(_MidiOutputTransKeyName, value);
            }
        }

        /// <summary>
        /// Filters the dump. Containers of the listed types count only when their Name starts with
        /// one of three prefixes; DeviceControls, splitters and the separator always count, and
        /// DeviceControls are also recorded in _LastDeviceControl. Every other type never counts.
        /// </summary>
        static bool InterestingObject(object o, out string oname, out string otype)
        {
            System.Type t = o.GetType();
            FrameworkElement e = o as FrameworkElement;
            oname = e.Name;
            DeviceControl dc = null;

            bool is_interesting = true;

            string type_string = t.ToString();
            // Short type name after the last dot; for example, System.Windows.Controls.Grid gives
            // Grid.
            string type_name = type_string.Substring(type_string.LastIndexOf(".") + 1);
            otype = type_name;

            switch (type_name)
            {
                case "DockPanel":
                    is_interesting = (oname.StartsWith("Host") || oname.StartsWith("Device") || oname.StartsWith("Red"));
                    break;

                case "ScrollViewer":
                    is_interesting = (oname.StartsWith("Host") || oname.StartsWith("Device") || oname.StartsWith("Red"));
                    break;

                case "Grid":
                    is_interesting = (oname.StartsWith("Host") || oname.StartsWith("Device") || oname.StartsWith("Red"));
                    break;

                case "Border":
                    is_interesting = (oname.StartsWith("Host") || oname.StartsWith("Device") || oname.StartsWith("Red"));
                    break;

                case "StackPanel":
                    is_interesting = (oname.StartsWith("Host") || oname.StartsWith("Device") || oname.StartsWith("Red"));
                    break;

                case "LoadingAnimation":
                    is_interesting = (oname.StartsWith("Host") || oname.StartsWith("Device") || oname.StartsWith("Red"));
                    break;

                case "DeviceControl":
                    dc = o as DeviceControl;
                    oname = dc.Name;
                    _LastDeviceControl = o;
                    break;

                case "GridSplitter":
                    break;

                case "NewDeviceSeparator":
                    break;

                default:
                    is_interesting = false;
                    break;
            }

            return is_interesting;
        }

        /// <summary>
        /// Walks the whole visual tree depth first, printing each interesting element with its
        /// depth, size, position relative to origin and visibility. The indent is level plus 2
        /// spaces.
        /// </summary>
        static void EnumVisual(System.Windows.Media.Visual vis, int level, System.Windows.Point origin)
        {
            string obname, obtype;
            bool interesting = InterestingObject(vis, out obname, out obtype);
            
            int indent = 2 + level;
            string indent_str = "";
            for (int a = 0; a < indent; ++a)
            {
                indent_str += " ";
            }

            if (interesting == true)
            {
                UIElement uie = vis as UIElement;
                bool visible = (uie.Visibility == System.Windows.Visibility.Visible);
                // Position is the screen offset of the element's top-left corner from origin.
                System.Windows.Point pos = uie.PointToScreen(new System.Windows.Point(0.0, 0.0));

                System.Console.WriteLine("od[{3}]: {0}{1} -- {2}[{6}+{4} x {7}+{5}].{8}",
                    indent_str, obtype, obname, level, uie.GetValue(System.Windows.FrameworkElement.ActualWidthProperty),
                        uie.GetValue(System.Windows.FrameworkElement.ActualHeightProperty),
                        (pos.X - origin.X), (pos.Y - origin.Y), (visible == true) ? "vis" : "invis");
            }


            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(vis); i++)
            {
                System.Windows.Media.Visual child = (Visual)VisualTreeHelper.GetChild(vis, i);
                EnumVisual(child, level + 1, origin);
            }
        }

        /// <summary>
        /// Positions are measured from DeviceContainerGrid's top-left corner. The header's count
        /// includes the separator and the logo.
        /// </summary>
        void DumpVisualHierarchy()
        {
            System.Console.WriteLine("------------ Visual hierarchy dump ( d = {0} --------------", this.DeviceContainerStack.Children.Count);
            System.Windows.Point origin = this.DeviceContainerGrid.PointToScreen(new System.Windows.Point(0.0, 0.0));
            EnumVisual(this, 0, origin);
        }

        private void DumpVisualHierarchyButton_Click(object sender, RoutedEventArgs e)
        {
            // Debug-tab button; the output goes to the console only.
            DumpVisualHierarchy();
        }
    }
}
