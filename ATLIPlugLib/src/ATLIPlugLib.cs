/*
 * Declares the managed view of a native COM object and of the event it raises. Calls from managed
 * code go through IPlugWrap or IPlugWrapClass, whose extern members have no managed body; the
 * runtime dispatches each one to the native object by the DispIds declared in IIPlugWrap. Events
 * travel the other way: the native object calls ParamRecieved on _IIPlugWrapEvents, a
 * _IIPlugWrapEvents_SinkHelper receives that call and invokes the delegate stored in its field.
 * Adding a handler through _IIPlugWrapEvents_Event is routed by the runtime to the event provider
 * named in ComEventInterface. The GUIDs, DispIds and parameter order here must stay equal to those
 * of the native type.
 */
namespace ATLIPlugLib {
    /// <summary>
    /// Receives ParamRecieved callbacks from the native object and forwards them to a managed
    /// delegate, one sink per subscribed handler.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _IIPlugWrapEvents_SinkHelper : _IIPlugWrapEvents {
        
        /// <summary>
        /// Set by the event plumbing when a handler is added; stays null until then, which is why
        /// ParamRecieved checks it before invoking.
        /// </summary>
        public _IIPlugWrapEvents_ParamRecievedEventHandler m_ParamRecievedDelegate;
        /// <summary>
        /// Connection cookie returned when this sink is advised; it must be kept so the same
        /// connection can be unadvised later. Zero means not connected.
        /// </summary>
        public int m_dwCookie;
        /// <summary>
        /// The parameters are passed straight to the delegate in the order idx, value, sValue,
        /// ParamName; with no subscriber the event is dropped silently rather than failing back
        /// into the native caller.
        /// </summary>
        public void ParamRecieved(int idx, double value, string sValue, string ParamName) {
            // Null means no handler has been attached to this sink yet; if the delegate combines
            // several handlers, the next line runs each of them in turn.
            if (m_ParamRecievedDelegate != null) {
                // An exception thrown by a handler is not caught here, so it leaves this method
                // and travels back into the COM call that raised the event.
                m_ParamRecievedDelegate(idx, value, sValue, ParamName);
            }
        }
        
        /// <summary>
        /// Internal so only the event plumbing in this assembly creates sinks; each starts
        /// unconnected and with no handler.
        /// </summary>
        internal _IIPlugWrapEvents_SinkHelper() {
          // Zero is the value the cookie field treats as not connected, so a new sink counts as
          // unadvised until a connection stores its real cookie.
          m_dwCookie = 0;
          // Any ParamRecieved that arrives before a handler is attached takes the null branch and
          // does nothing.
          m_ParamRecievedDelegate = null;
        }
    }

    /// <summary>
    /// Methods are bound by the DispIds and vtable order declared here; reordering members or
    /// changing a DispId breaks calls into the native object.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("2A348F27-B87C-431C-BDA0-A9B73EE43332")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface IIPlugWrap
    {

        /// <summary>
        /// InternalCall with MethodCodeType.Runtime means the runtime builds the call into the
        /// native object under DispId 1; lHWnd is a 64-bit long and is passed in only.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl
        (System.Runtime.CompilerServices.MethodImplOptions.InternalCall, 
        MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [System.Runtime.InteropServices.DispId(1)]
        void HostIt([System.Runtime.InteropServices.InAttribute()] long lHWnd);

        /// <summary>
        /// sValue is marshaled as a BSTR, and all three parameters are in-only, so nothing flows
        /// back through them to the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl
        (System.Runtime.CompilerServices.MethodImplOptions.InternalCall, 
        MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [System.Runtime.InteropServices.DispId(2)]
        void SetParam([System.Runtime.InteropServices.InAttribute()] int idx, [System.Runtime.InteropServices.InAttribute()] double value, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sValue);

        /// <summary>
        /// Both sizes come back only through the out parameters; since there is no PreserveSig, a
        /// failure HRESULT from the native side surfaces as an exception instead of a return value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl
        (System.Runtime.CompilerServices.MethodImplOptions.InternalCall, 
        MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [System.Runtime.InteropServices.DispId(3)]
        void GetDimensions(out int Width, out int Height);

        /// <summary>
        /// ResourcePath goes in as a BSTR under DispId 4; the interface offers no member that reads
        /// it back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl
        (System.Runtime.CompilerServices.MethodImplOptions.InternalCall, 
        MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [System.Runtime.InteropServices.DispId(4)]
        void SetResourcePath([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ResourcePath);

        /// <summary>
        /// The count comes back through the out parameter rather than as a return value, in the
        /// same style as GetDimensions.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl
        (System.Runtime.CompilerServices.MethodImplOptions.InternalCall, 
        MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [System.Runtime.InteropServices.DispId(5)]
        void GetParamCount(out int ParamCount);

        /// <summary>
        /// pParamName is an out BSTR, so the native side allocates the string and the marshaler
        /// turns it into a managed string and frees the BSTR.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl
        (System.Runtime.CompilerServices.MethodImplOptions.InternalCall, 
        MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [System.Runtime.InteropServices.DispId(6)]
        void GetParamConfig([System.Runtime.InteropServices.InAttribute()] int ParamNum, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pParamName);

        /// <summary>
        /// Takes one in-only int under DispId 7 and returns nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl
        (System.Runtime.CompilerServices.MethodImplOptions.InternalCall, 
        MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [System.Runtime.InteropServices.DispId(7)]
        void TestFn([System.Runtime.InteropServices.InAttribute()] int ParamTest);

        /// <summary>
        /// idx has the same int type as idx in SetParam and in the ParamRecieved event; the tooltip
        /// text goes in as a BSTR.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl
        (System.Runtime.CompilerServices.MethodImplOptions.InternalCall, 
        MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [System.Runtime.InteropServices.DispId(8)]
        void SetParamTooltip([System.Runtime.InteropServices.InAttribute()] int idx, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sToolTip);

        /// <summary>
        /// hide is an int rather than a bool, so the native side receives exactly the number
        /// passed; the control is chosen by the BSTR name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl
        (System.Runtime.CompilerServices.MethodImplOptions.InternalCall, 
        MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [System.Runtime.InteropServices.DispId(9)]
        void HideControlByName([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ParamName, [System.Runtime.InteropServices.InAttribute()] int hide);
    }

    /// <summary>
    /// FCanCreate lets this class be instantiated; the ComSourceInterfaces string is a
    /// null-separated list ended by the doubled null, naming _IIPlugWrapEvents as its only source
    /// interface. The class implements both IIPlugWrap and IPlugWrap, which share one GUID, so a
    /// cast to either reaches the same native interface.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.Guid("EF663621-4648-4928-8C04-AF0C9D2651CE")]
    [System.Runtime.InteropServices.ComSourceInterfaces("ATLIPlugLib._IIPlugWrapEvents\0\0")]
    public class IPlugWrapClass : IIPlugWrap, IPlugWrap, _IIPlugWrapEvents_Event
    {

        /// <summary>
        /// Each extern member of this class repeats the signature and DispId of its IIPlugWrap
        /// counterpart; if a parameter type or DispId drifts from the interface, the call no longer
        /// matches the native member.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl
        (System.Runtime.CompilerServices.MethodImplOptions.InternalCall, 
        MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [System.Runtime.InteropServices.DispId(1)]
        public virtual extern void HostIt([System.Runtime.InteropServices.InAttribute()] long lHWnd);

        /// <summary>
        /// Same marshaling as IIPlugWrap.SetParam: idx and value by value, sValue in as a BSTR.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl
        (System.Runtime.CompilerServices.MethodImplOptions.InternalCall, 
        MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [System.Runtime.InteropServices.DispId(2)]
        public virtual extern void SetParam([System.Runtime.InteropServices.InAttribute()] int idx, [System.Runtime.InteropServices.InAttribute()] double value, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sValue);

        /// <summary>
        /// Width and Height are written by the native side; their values before the call are not
        /// passed in.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl
        (System.Runtime.CompilerServices.MethodImplOptions.InternalCall, 
        MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [System.Runtime.InteropServices.DispId(3)]
        public virtual extern void GetDimensions(out int Width, out int Height);

        /// <summary>
        /// Mirrors DispId 4 of the interface, with the path marshaled as a BSTR.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl
        (System.Runtime.CompilerServices.MethodImplOptions.InternalCall, 
        MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [System.Runtime.InteropServices.DispId(4)]
        public virtual extern void SetResourcePath([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ResourcePath);

        /// <summary>
        /// Mirrors DispId 5; the count is returned only through the out parameter.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl
        (System.Runtime.CompilerServices.MethodImplOptions.InternalCall, 
        MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [System.Runtime.InteropServices.DispId(5)]
        public virtual extern void GetParamCount(out int ParamCount);

        /// <summary>
        /// Mirrors DispId 6; the returned name is converted from a BSTR allocated on the native
        /// side.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl
        (System.Runtime.CompilerServices.MethodImplOptions.InternalCall, 
        MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [System.Runtime.InteropServices.DispId(6)]
        public virtual extern void GetParamConfig([System.Runtime.InteropServices.InAttribute()] int ParamNum, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pParamName);

        /// <summary>
        /// Mirrors DispId 7 with one in-only int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl
        (System.Runtime.CompilerServices.MethodImplOptions.InternalCall, 
        MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [System.Runtime.InteropServices.DispId(7)]
        public virtual extern void TestFn([System.Runtime.InteropServices.InAttribute()] int ParamTest);

        /// <summary>
        /// Mirrors DispId 8, with the tooltip sent as a BSTR.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl
        (System.Runtime.CompilerServices.MethodImplOptions.InternalCall, 
        MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [System.Runtime.InteropServices.DispId(8)]
        public virtual extern void SetParamTooltip([System.Runtime.InteropServices.InAttribute()] int idx, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sToolTip);

        /// <summary>
        /// Mirrors DispId 9; hide stays an int here as well, so callers pass a number, not a bool.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl
        (System.Runtime.CompilerServices.MethodImplOptions.InternalCall, 
        MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [System.Runtime.InteropServices.DispId(9)]
        public virtual extern void HideControlByName([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ParamName, [System.Runtime.InteropServices.InAttribute()] int hide);

        /// <summary>
        /// The event of _IIPlugWrapEvents; the runtime serves it through the event provider.
        /// </summary>
        public virtual extern event _IIPlugWrapEvents_ParamRecievedEventHandler ParamRecieved;
    }

    /// <summary>
    /// Coclass interface of IPlugWrapClass: the dual interface plus its event, under the GUID of
    /// IIPlugWrap.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("2A348F27-B87C-431C-BDA0-A9B73EE43332")]
    [System.Runtime.InteropServices.CoClass(typeof(IPlugWrapClass))]
    public interface IPlugWrap : IIPlugWrap, _IIPlugWrapEvents_Event
    {
    }

    /// <summary>
    /// The .NET event of _IIPlugWrapEvents, served on an IPlugWrapClass by the event provider named
    /// here.
    /// </summary>
    [System.Runtime.InteropServices.ComEventInterface(typeof(_IIPlugWrapEvents), typeof(_IIPlugWrapEvents_EventProvider))]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface _IIPlugWrapEvents_Event
    {
        /// <summary>
        /// Adding or removing a handler on this event is what the runtime turns into a call on the
        /// event provider named in the ComEventInterface attribute above.
        /// </summary>
        event _IIPlugWrapEvents_ParamRecievedEventHandler ParamRecieved;
    }

    /// <summary>
    /// InterfaceIsIDispatch means the native source calls this interface only through IDispatch, so
    /// the sink's method is found by DispId 1 rather than by a vtable slot.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.Guid("C6DDD789-F2BF-413F-88C1-2DF5D872C64A")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IIPlugWrapEvents
    {

        /// <summary>
        /// The four parameters arrive in this order; the sink method and the handler delegate both
        /// copy it, so changing it here means changing both of them together.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl
        (System.Runtime.CompilerServices.MethodImplOptions.InternalCall, 
        MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [System.Runtime.InteropServices.DispId(1)]
        void ParamRecieved([System.Runtime.InteropServices.InAttribute()] int idx, [System.Runtime.InteropServices.InAttribute()] double value, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sValue, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ParamName);
    }

    /// <summary>
    /// Not visible to COM: this delegate exists only on the managed side, and its signature must
    /// match _IIPlugWrapEvents.ParamRecieved for the sink to forward calls.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _IIPlugWrapEvents_ParamRecievedEventHandler([System.Runtime.InteropServices.InAttribute()] int idx, [System.Runtime.InteropServices.InAttribute()] double value, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sValue, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ParamName);
}
