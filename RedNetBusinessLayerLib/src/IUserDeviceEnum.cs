/*
 * Declares a COM interface for walking a collection of devices: GetDeviceCount reports how many
 * there are and GetDevice returns one by index as an untyped IUnknown reference held in an object.
 */
namespace RedNetBusinessLayerLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("E92B23DD-A283-4481-993C-C0E121F65C49"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FOleAutomation)]
    public interface IUserDeviceEnum
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        void GetDeviceCount(out int Count);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        void GetDevice([In] int Index, [MarshalAs(UnmanagedType.IUnknown)] out object Device);
    }
}
