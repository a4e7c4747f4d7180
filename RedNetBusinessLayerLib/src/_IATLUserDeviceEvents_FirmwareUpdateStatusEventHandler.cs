/*
 * Callback shape for FirmwareUpdateStatus, passing on the int Status unchanged.
 */
namespace RedNetBusinessLayerLib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void _IATLUserDeviceEvents_FirmwareUpdateStatusEventHandler(int Status);
}
