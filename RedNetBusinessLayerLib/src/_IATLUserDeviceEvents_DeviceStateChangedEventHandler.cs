/*
 * Callback shape for DeviceStateChanged: no arguments, and ComVisible false keeps it hidden from
 * COM.
 */
namespace RedNetBusinessLayerLib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void _IATLUserDeviceEvents_DeviceStateChangedEventHandler();
}
