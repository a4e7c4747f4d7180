/*
 * Callback shape for RoutingChanged, passing on the int flags marked [In].
 */
namespace RedNetBusinessLayerLib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void _IBusinessLayerEvents_RoutingChangedEventHandler([In] int flags);
}
