/*
 * Connects COM events and methods of a native device library to .NET code. The two sink helper
 * classes implement COM event interfaces. When the native side calls one of their methods, the
 * helper forwards the call, and its integer argument if it has one, to the matching public
 * delegate field. If that field is null, the call does nothing. ATLUserDeviceClass is an imported
 * COM class whose methods have no managed body, so every call crosses into the native object, and
 * its events are tied to _IATLUserDeviceEvents. A delegate field must be set before the native
 * side raises its event, or that event is lost.
 */
namespace RedNetBusinessLayerLib
{
    /// <summary>
    /// FHidden keeps this type out of type-library browsers. ClassInterfaceType.None means COM
    /// callers reach it only through the _IATLUserDeviceEvents interface it implements, with no
    /// generated class interface.
    /// </summary>
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(global::System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _IATLUserDeviceEvents_SinkHelper : _IATLUserDeviceEvents
    {
        /// <summary>
        /// The delegate fields are public so the code wiring up events can assign them directly.
        /// Each may hold a multicast delegate, and then every combined handler runs in order when
        /// the event fires.
        /// </summary>
        public _IATLUserDeviceEvents_DeviceStateChangedEventHandler m_DeviceStateChangedDelegate;

        public _IATLUserDeviceEvents_RoutingStateChangedEventHandler m_RoutingStateChangedDelegate;

        public _IATLUserDeviceEvents_FirmwareUpdateStatusEventHandler m_FirmwareUpdateStatusDelegate;

        public _IATLUserDeviceEvents_DeviceSampleRateChangedEventHandler m_DeviceSampleRateChangedDelegate;

        /// <summary>
        /// Starts at 0 from the constructor, and nothing in this class changes it afterwards.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// A null check decides whether the event is dropped: with no handler assigned, the native
        /// call returns with no effect. An exception thrown by a handler is not caught here. It
        /// stops the remaining handlers of a multicast delegate and propagates back toward the
        /// native caller.
        /// </summary>
        public void DeviceStateChanged()
        {
            if (this.m_DeviceStateChangedDelegate != null)
            {
                this.m_DeviceStateChangedDelegate();
            }
        }

        public void RoutingStateChanged()
        {
            if (this.m_RoutingStateChangedDelegate != null)
            {
                this.m_RoutingStateChangedDelegate();
            }
        }

        /// <summary>
        /// Status is passed through unchanged, and this class gives no meaning to its value.
        /// </summary>
        public void FirmwareUpdateStatus(int Status)
        {
            if (this.m_FirmwareUpdateStatusDelegate != null)
            {
                this.m_FirmwareUpdateStatusDelegate(Status);
            }
        }

        public void DeviceSampleRateChanged()
        {
            if (this.m_DeviceSampleRateChangedDelegate != null)
            {
                this.m_DeviceSampleRateChangedDelegate();
            }
        }

        /// <summary>
        /// The constructor is internal, so only code in this assembly can create a helper. It
        /// starts with no handlers, so every event method does nothing until a delegate field is
        /// assigned.
        /// </summary>
        internal _IATLUserDeviceEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_DeviceStateChangedDelegate = null;
            this.m_RoutingStateChangedDelegate = null;
            this.m_FirmwareUpdateStatusDelegate = null;
            this.m_DeviceSampleRateChangedDelegate = null;
        }
    }
    
    /// <summary>
    /// This class has the same shape as the device sink above, here for _IBusinessLayerEvents. Each
    /// of its four methods forwards to one delegate field and ignores the call when that field is
    /// null.
    /// </summary>
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(global::System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _IBusinessLayerEvents_SinkHelper : _IBusinessLayerEvents
    {
        public _IBusinessLayerEvents_BusChangedEventHandler m_BusChangedDelegate;

        public _IBusinessLayerEvents_RoutingChangedEventHandler m_RoutingChangedDelegate;

        public _IBusinessLayerEvents_SampleRateMismatchEventHandler m_SampleRateMismatchDelegate;

        public _IBusinessLayerEvents_MidiDeviceChangeEventHandler m_MidiDeviceChangeDelegate;

        public int m_dwCookie;

        /// <summary>
        /// The call carries no argument, so the handler learns only that the event fired and gets
        /// no data with it.
        /// </summary>
        public void BusChanged()
        {
            if (this.m_BusChangedDelegate != null)
            {
                this.m_BusChangedDelegate();
            }
        }

        /// <summary>
        /// flags is forwarded as a raw int, and this class reads no bits from it.
        /// </summary>
        public void RoutingChanged(int flags)
        {
            if (this.m_RoutingChangedDelegate != null)
            {
                this.m_RoutingChangedDelegate(flags);
            }
        }

        /// <summary>
        /// bMismatch arrives as an int, not a bool, so handlers see whatever integer the native
        /// side sends, not only 0 or 1.
        /// </summary>
        public void SampleRateMismatch(int bMismatch)
        {
            if (this.m_SampleRateMismatchDelegate != null)
            {
                this.m_SampleRateMismatchDelegate(bMismatch);
            }
        }

        /// <summary>
        /// This method uses the same parameter name as SampleRateMismatch but calls its own
        /// delegate, m_MidiDeviceChangeDelegate, so the two events never share handlers.
        /// </summary>
        public void MidiDeviceChange(int bMismatch)
        {
            if (this.m_MidiDeviceChangeDelegate != null)
            {
                this.m_MidiDeviceChangeDelegate(bMismatch);
            }
        }

        /// <summary>
        /// As with the device sink, only this assembly can create the helper, and all four
        /// delegates start null.
        /// </summary>
        internal _IBusinessLayerEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_BusChangedDelegate = null;
            this.m_RoutingChangedDelegate = null;
            this.m_SampleRateMismatchDelegate = null;
            this.m_MidiDeviceChangeDelegate = null;
        }
    }
    
    /// <summary>
    /// ComImport with this Guid ties the class to a COM class. Constructing it with new asks COM to
    /// create that object, which fails unless the class is registered. FCanCreate marks it
    /// creatable. The ComSourceInterfaces string names the event interface, and the double null
    /// ends that list.
    /// </summary>
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(global::System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [global::System.Runtime.InteropServices.GuidAttribute("858E9BBE-2ED3-4860-A9C0-52005BBC38A5")]
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComSourceInterfacesAttribute("RedNetBusinessLayerLib._IATLUserDeviceEvents\0\0")]
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    public class ATLUserDeviceClass : IATLUserDevice, ATLUserDevice, _IATLUserDeviceEvents_Event
    {
        /// <summary>
        /// InternalCall with extern means the runtime supplies the body and forwards the call to
        /// the native object. A failing HRESULT from the object surfaces as an exception. For BStr
        /// out arguments, the runtime turns the returned BSTR into a managed string.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        public virtual extern void GetName([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string Name);

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        public virtual extern void GetResourcePath([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string ResourcePath);
        
        /// <summary>
        /// The ID comes back through an out int, not as a return value.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        public virtual extern void GetID(out int pID);
        
        /// <summary>
        /// A call sends an Index, a numeric Value and a string sValue, plus the ParamName. Callers
        /// must pass something for every argument even when only one value form applies. The two
        /// strings are marshalled in only, as BSTRs.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(4)]
        public virtual extern void SetParameter([global::System.Runtime.InteropServices.InAttribute()] int Index, [global::System.Runtime.InteropServices.InAttribute()] double Value, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string sValue, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string ParamName);
        
        /// <summary>
        /// The lookup is by ParamName, and the value comes back in both numeric and string form
        /// through two out arguments.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(5)]
        public virtual extern void GetParameter([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string ParamName, out double pValue, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string psValue);
        
        /// <summary>
        /// Input and output counts come back together in one call.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(6)]
        public virtual extern void GetNumIO(out int pInCount, out int pOutCount);
        
        /// <summary>
        /// The address comes back as a string through a BStr out argument, not as a return value.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(8)]
        public virtual extern void GetIPAddress([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string pIPAddress);

        /// <summary>
        /// Takes one path string, marshalled in only. Nothing comes back through arguments, so a
        /// native failure shows up only as an exception.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(9)]
        public virtual extern void TriggerFirmwareUpdate([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string FilePathOnDevice);
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(10)]
        public virtual extern void GetParameterTooltip([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string ParamName, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string TooltipText);
        
        /// <summary>
        /// Returns a plain int as its result, the same way NeedsBridgingUpdate does, not through an
        /// out argument.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(11)]
        public virtual extern int CheckFirmwareUpdate();
        
        /// <summary>
        /// RefSampleRate goes in by value, and the answer comes back in pIOChanges.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(14)]
        public virtual extern void IOChangesAtFS([global::System.Runtime.InteropServices.InAttribute()] int RefSampleRate, out int pIOChanges);
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(15)]
        public virtual extern int NeedsBridgingUpdate();
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(16)]
        public virtual extern void PushFirmwareUpdate([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string filePath);
     
        /// <summary>
        /// Status, total and done come back together as unsigned ints. Callers that read them into
        /// signed types must allow for values above int.MaxValue.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(17)]
        public virtual extern void GetFirmwareUpdateStatus(out uint pStatus, out uint pTotal, out uint pDone);
        
        /// <summary>
        /// Reports existence through an int out argument, not a bool.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(18)]
        public virtual extern void HasParameter([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string ParamName, out int pExists);

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(19)]
        public virtual extern void HasRouting(out int pHasRouting);

        /// <summary>
        /// Declared with ref, unlike HasRouting's out. The caller must initialise the int before
        /// the call, and its value is marshalled to the native side as well as back.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(20)]
        public virtual extern void HasRxRoutings(ref int pHasRxRoutings);

        /// <summary>
        /// Same ref rule as HasRxRoutings: initialise the int before calling, because it travels
        /// both ways.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(21)]
        public virtual extern void HasTxRoutings(ref int pHasTxRoutings);

        /// <summary>
        /// The events of _IATLUserDeviceEvents; the runtime serves them through the event provider.
        /// </summary>
        public virtual extern event _IATLUserDeviceEvents_DeviceStateChangedEventHandler DeviceStateChanged;

        /// <summary>
        /// Adding or removing a handler goes through the runtime, and no handler is stored in this
        /// class's own fields.
        /// </summary>
        public virtual extern event _IATLUserDeviceEvents_RoutingStateChangedEventHandler RoutingStateChanged;

        public virtual extern event _IATLUserDeviceEvents_FirmwareUpdateStatusEventHandler FirmwareUpdateStatus;

        /// <summary>
        /// Like the other three events, this one has no managed accessor body, so subscribing
        /// depends on the native object exposing _IATLUserDeviceEvents.
        /// </summary>
        public virtual extern event _IATLUserDeviceEvents_DeviceSampleRateChangedEventHandler DeviceSampleRateChanged;
    }
}
