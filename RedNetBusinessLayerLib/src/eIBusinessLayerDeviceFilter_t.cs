/*
 * Device filter values: AllDevices is 0, IODevices 1 and HostDevices 2, listed out of numeric
 * order.
 */
namespace RedNetBusinessLayerLib
{
    public enum eIBusinessLayerDeviceFilter_t
    {
        AllDevices = 0,
        HostDevices = 2,
        IODevices = 1
    }
}
