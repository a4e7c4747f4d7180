/*
 * Callback shape for MidiDeviceChange, passing on the int bMismatch unchanged.
 */
namespace RedNetBusinessLayerLib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void _IBusinessLayerEvents_MidiDeviceChangeEventHandler(int bMismatch);
}
