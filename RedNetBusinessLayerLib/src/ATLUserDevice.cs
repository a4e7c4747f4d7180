namespace RedNetBusinessLayerLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of ATLUserDeviceClass: the device's dual interface plus its events. It
    /// shares the GUID of IATLUserDevice.
    /// </summary>
    [ComImport, Guid("E4FC1A5A-668B-4989-B2E4-DCC100EB75F0"), CoClass(typeof(ATLUserDeviceClass))]
    public interface ATLUserDevice : IATLUserDevice, _IATLUserDeviceEvents_Event
    {
    }
}
