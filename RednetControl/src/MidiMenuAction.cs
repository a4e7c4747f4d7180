namespace RednetControl
{
    class MidiMenuAction : MenuAction
    {
        public MidiMenuAction(string param, double val, RedNetBusinessLayerLib.ATLUserDevice udev)
        {
            ParameterName = param;
            Value = val;
            UserDevice = udev;
        }

        /// <summary>
        /// Always writes the fixed Value. There is no toggle mode and AltParameterName is not
        /// written. A failed write is reported to the user.
        /// </summary>
        internal override void Execute()
        {
            if (UserDevice == null) { return; }
            string devname = "";
            try
            {
                UserDevice.SetParameter(0, Value, devname, ParameterName);
            }
            catch
            {
                System.Windows.MessageBox.Show("Failed to set " + ParameterName + " on the device");
            }
        }
    }
}
