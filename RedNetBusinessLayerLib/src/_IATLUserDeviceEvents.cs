/*
 * Declares a dispatch-only event interface with four notifications: device state, routing state
 * and device sample rate changes take no data, while FirmwareUpdateStatus carries an int status.
 * Because it is InterfaceIsIDispatch, calls arrive through IDispatch by DispId, so renumbering a
 * DispId stops that event reaching its handler.
 */
namespace RedNetBusinessLayerLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("45CC61DE-6919-432D-B786-8B69ED023CBC"), TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IATLUserDeviceEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        void DeviceStateChanged();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        void RoutingStateChanged();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        void FirmwareUpdateStatus(int Status);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        void DeviceSampleRateChanged();
    }
}
