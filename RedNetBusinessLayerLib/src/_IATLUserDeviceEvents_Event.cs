namespace RedNetBusinessLayerLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The .NET events of _IATLUserDeviceEvents. The runtime serves them on an ATLUserDeviceClass
    /// through the event provider named here, which advises one sink per handler.
    /// </summary>
    [ComEventInterface(typeof(_IATLUserDeviceEvents), typeof(_IATLUserDeviceEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
    public interface _IATLUserDeviceEvents_Event
    {
        event _IATLUserDeviceEvents_DeviceStateChangedEventHandler DeviceStateChanged;
        event _IATLUserDeviceEvents_RoutingStateChangedEventHandler RoutingStateChanged;
        event _IATLUserDeviceEvents_FirmwareUpdateStatusEventHandler FirmwareUpdateStatus;
        event _IATLUserDeviceEvents_DeviceSampleRateChangedEventHandler DeviceSampleRateChanged;
    }
}
