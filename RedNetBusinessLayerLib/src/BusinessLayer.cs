namespace RedNetBusinessLayerLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface: the dual interface plus its events, standing for BusinessLayerClass, so
    /// callers hold the bus through one type. It shares the GUID of IBusinessLayer.
    /// </summary>
    [ComImport, Guid("B425DFC0-CB89-451B-8664-7E0480FAE5E2"), CoClass(typeof(BusinessLayerClass))]
    public interface BusinessLayer : IBusinessLayer, _IBusinessLayerEvents_Event
    {
    }
}
