/*
 * Embeds a native settings view for a device inside a WPF container. Create sizes the container
 * from the plug wrapper's reported dimensions and inserts a Win32Wrap host as its child. When the
 * host's window is ready, the wrapper is attached to that window handle and _IPlugReady is raised.
 * Detach undoes the event wiring and must follow a Create.
 */
using System;
using ATLIPlugLib;
using System.Windows.Controls;

namespace RednetControl
{
    class DeviceSettings
    {
        public IPlugWrap PlugWrapper
        {
            get { return _PlugWrapper; }
            set { _PlugWrapper = value; }
        }

        Win32Wrap _Win32Host = null;
        public Win32Wrap Win32Host
        {
            get { return _Win32Host; }
            set { _Win32Host = value; }
        }

        public delegate void IPlugReady(object sender);
        public event IPlugReady _IPlugReady = null;

        IPlugWrap _PlugWrapper = new IPlugWrapClass();
        public void Create(Decorator Container, string ResourcePath, ScrollViewer scroller)
        {
            // Set resource path and create settings ui element
            _PlugWrapper.SetResourcePath(ResourcePath);

            int Width, Height;
            _PlugWrapper.GetDimensions(out Width, out Height);
            Container.Width = Width;
            Container.Height = Height;

            _Win32Host = new Win32Wrap(Width, Height, scroller);

            _Win32Host._Win32HostWindowReady += new Win32Wrap.Win32HostWindowReady(_Win32Host__Win32HostWindowReady);

            _Win32Host.Initialized += new EventHandler(_Win32Host_Initialized);
            Container.Child = _Win32Host;
        }

        internal void Detach(Decorator Container)
        {
            _Win32Host._Win32HostWindowReady -= new Win32Wrap.Win32HostWindowReady(_Win32Host__Win32HostWindowReady);
            _Win32Host.Initialized -= new EventHandler(_Win32Host_Initialized);
            // A fresh wrapper replaces the old one, so the next Create sets its resource path on a
            // new instance. Detach throws if Create has not run, because _Win32Host is still null.
            _PlugWrapper = new IPlugWrapClass();
        }

        void _Win32Host__Win32HostWindowReady(object sender)
        {
            IntPtr hWnd = _Win32Host.hwndHostWindow;

            try
            {
                // The handle is passed as a long. If hosting fails, the error is shown in a
                // message box and _IPlugReady is not raised.
                _PlugWrapper.HostIt((long)hWnd);
                if (_IPlugReady != null)
                    _IPlugReady(this);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show("Failed to show the device settings: " + e.Message);
            }


        }

        void _Win32Host_Initialized(object sender, EventArgs e)
        {

        }

        internal void SetValue(System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            
        }
    }
}
