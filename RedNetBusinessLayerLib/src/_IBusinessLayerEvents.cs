/*
 * Declares a dispatch-only event interface with four notifications, delivered by DispId 1 to 4:
 * BusChanged carries nothing, RoutingChanged carries int flags, and SampleRateMismatch and
 * MidiDeviceChange each carry an int bMismatch. The DispIds and the parameter types must match
 * what the COM source sends, or that event is not delivered.
 */
namespace RedNetBusinessLayerLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("9BA5057F-81F3-42F0-B1C6-0E95E6511780"), TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), ComImport]
    public interface _IBusinessLayerEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        void BusChanged();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        void RoutingChanged([In] int flags);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        void SampleRateMismatch(int bMismatch);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        void MidiDeviceChange(int bMismatch);
    }
}
