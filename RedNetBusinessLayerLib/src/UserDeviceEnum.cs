namespace RedNetBusinessLayerLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of UserDeviceEnumClass, which raises no events. It shares the GUID of
    /// IUserDeviceEnum.
    /// </summary>
    [ComImport, Guid("E92B23DD-A283-4481-993C-C0E121F65C49"), CoClass(typeof(UserDeviceEnumClass))]
    public interface UserDeviceEnum : IUserDeviceEnum
    {
    }
}
