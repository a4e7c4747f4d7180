namespace RedNetBusinessLayerLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The .NET events of _IBusinessLayerEvents. The runtime serves them on a BusinessLayerClass
    /// through the event provider named here, which advises one sink per handler.
    /// </summary>
    [ComEventInterface(typeof(_IBusinessLayerEvents), typeof(_IBusinessLayerEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
    public interface _IBusinessLayerEvents_Event
    {
        event _IBusinessLayerEvents_BusChangedEventHandler BusChanged;
        event _IBusinessLayerEvents_RoutingChangedEventHandler RoutingChanged;
        event _IBusinessLayerEvents_SampleRateMismatchEventHandler SampleRateMismatch;
        event _IBusinessLayerEvents_MidiDeviceChangeEventHandler MidiDeviceChange;
    }
}
