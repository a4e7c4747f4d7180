/*
 * Routing status values: Good 0, Warning 1, Error 2, InProgress 3, listed out of numeric order.
 */
namespace RedNetBusinessLayerLib
{
    public enum eIBusinessLayerRoutingStatus_t
    {
        Error = 2,
        Good = 0,
        InProgress = 3,
        Warning = 1
    }
}
