/*
 * Connects one menu entry to a single device parameter. ExecuteConfirmAction shows an OK/Cancel
 * warning built from ActionText and HeaderText, and only on OK calls Execute. Execute writes Value
 * to ParameterName through UserDevice, then writes AltParameterValue to AltParameterName if a name
 * is set. A negative Value switches on toggle mode: the current device value is read and flipped
 * between 0 and 1. UpdateMenuState reads the same parameter and sets a MenuItem's check mark by
 * the same toggle-or-exact-match rule.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RednetControl
{
    class MenuAction
    {
        public string _action_text = "Action";//The text shown to user when selecting the MenuItem
        public string _header_text = "Consequence";//Describes what happens as a result of selecting the Item
        private RedNetBusinessLayerLib.ATLUserDevice _UserDevice;
        private DeviceControl _ui_dev;
        /// <summary>
        /// A negative value means toggle mode. Zero or a positive value is written to the device as
        /// it is.
        /// </summary>
        private double _Value;
        private string _ParameterName;
        /// <summary>
        /// Null means Execute makes no second write.
        /// </summary>
        private string _AltParameterName;

        public string ActionText
        {
            get { return _action_text; }
            set { _action_text = value; }
        }

        public string HeaderText
        {
            get { return _header_text; }
            set { _header_text = value; }
        }

        public DeviceControl UIDevice
        {
            get { return _ui_dev; }
            set { _ui_dev = value; }
        }

        public RedNetBusinessLayerLib.ATLUserDevice UserDevice
        {
            get
            {
                return _UserDevice;
            }
            set
            {
                _UserDevice = value;
            }
        }


        public double Value
        {
            get { return _Value; }
            set { _Value = value; }
        }


        public string ParameterName
        {
            get { return _ParameterName; }
            set { _ParameterName = value; }
        }

        /// <summary>
        /// Some actions require a second parameter.
        /// Mainly used for midi ext interface
        /// </summary>
        public double AltParameterValue
        {
            get;
            set;
        }


        public string AltParameterName
        {
            get { return _AltParameterName; }
            set { _AltParameterName = value; }
        }

        /// <summary>
        /// Cancel, or closing the box, leaves the device untouched.
        /// </summary>
        internal void ExecuteConfirmAction()
        {
            MessageBoxResult result = MessageBox.Show(ActionText, HeaderText, MessageBoxButton.OKCancel, MessageBoxImage.Warning);


            if (result == MessageBoxResult.OK)
            {

                Execute();

            }


        }



        internal virtual void Execute()
        {
            // Without a device there is nothing to write, so selecting the item does nothing.
            if (_UserDevice == null) { return; }
            // Stays empty unless toggle mode's GetParameter fills it, so a fixed-value write
            // passes an empty device name.
            string devname = "";
            // Toggle mode keeps its negative Value, so each run toggles again.
            double value = _Value;
            try
            {
                // Toggle example: with Value -1, a device reading of 1 writes 0, and a reading of
                // 0 or below writes 1.
                if (_Value < 0)
                {
                    _UserDevice.GetParameter(_ParameterName, out value, out devname);

                    //////////////////////////
                    // Default to positive setting
                    /////////////////////////
                    // If negative, go positive
                    // if positive, go off
                    //////////////////////////
                    if (value > 0)
                    {
                        value = 0;
                    }
                    else
                    {
                        value = 1;//Global Mute is Now Positive
                    }

                }
                _UserDevice.SetParameter(0, value, devname, _ParameterName);
                if (_AltParameterName != null)
                {
                    // Written after the main parameter and never toggled. If the main write
                    // throws, this write is skipped.
                    _UserDevice.SetParameter(0, AltParameterValue, devname, _AltParameterName);
                }
            }
            catch
            {
                // Any failure in the read or either write lands here. The message names only the
                // main parameter.
                MessageBox.Show("Failed to set " + _ParameterName + " on the device");
            }
        }

        internal void UpdateMenuState(MenuItem item)
        {
            double val = 0;
            // If the read throws, including when UserDevice is null, the exception is swallowed
            // and IsChecked keeps its old state.
            try
            {
                string tname;
                _UserDevice.GetParameter(_ParameterName, out val, out tname);
                bool ison = false;
                // Same rule as Execute. In toggle mode any positive reading counts as on.
                // Otherwise the item is checked only on an exact match, for example Value 2 checks
                // only when the device reports exactly 2.
                if (_Value < 0)
                {
                    if (val > 0)
                    {
                        ison = true;
                    }
                    else
                    {
                        ison = false;
                    }
                }
                else if (val == _Value)
                {
                    ison = true;
                }
                else
                {
                    ison = false;
                }

                if (ison)
                {
                    item.IsChecked = true;
                }
                else
                {
                    item.IsChecked = false;
                }
            }
            catch
            {
            }
        }
    }
}
