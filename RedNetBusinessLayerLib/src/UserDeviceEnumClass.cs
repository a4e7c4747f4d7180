/*
 * Creates and wraps a COM object, with new, under the class Guid, as the FCanCreate flag allows.
 * The extern methods have no managed body, so the runtime forwards every call to that object
 * through the two implemented interfaces.
 */
namespace RedNetBusinessLayerLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("86D889DA-53F6-454B-9580-A5B8C4D809FB")]
    public class UserDeviceEnumClass : IUserDeviceEnum, UserDeviceEnum
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        public virtual extern void GetDeviceCount(out int Count);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        public virtual extern void GetDevice([In] int Index, [MarshalAs(UnmanagedType.IUnknown)] out object Device);
    }
}
