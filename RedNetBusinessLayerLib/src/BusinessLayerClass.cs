/*
 * Binds the managed side to a creatable COM object whose methods cover devices, sample rate,
 * network interface choice, MIDI ports and translators, and saving and loading. Constructing
 * BusinessLayerClass makes the runtime create the native object from the class Guid. Each extern
 * method has no managed body and implements the IBusinessLayer member with the same name and
 * signature, so a call is forwarded through that interface to native code. Devices come back as
 * plain IUnknown objects that the caller casts to a device interface. Four events are raised
 * natively through the _IBusinessLayerEvents source interface and reach managed handlers via
 * connection points.
 */
using System;
using System.Runtime.InteropServices;
namespace RedNetBusinessLayerLib
{
    /// <summary>
    /// Because of ComImport, `new BusinessLayerClass()` runs CoCreateInstance with this Guid as the
    /// CLSID. ClassInterfaceType.None means no class interface is generated, so the object is
    /// reached only through the interfaces it lists. The ComSourceInterfaces string ends each
    /// source interface name with a null and closes the list with one more null; here it names only
    /// one interface.
    /// </summary>
    [ComImport]
    [Guid("48999B5F-A8F3-4443-B770-605D8EA51D8D")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ComSourceInterfaces("RedNetBusinessLayerLib._IBusinessLayerEvents\0\0")]
    [ClassInterface(ClassInterfaceType.None)]
    public class BusinessLayerClass :
        IBusinessLayer,
        BusinessLayer,
        _IBusinessLayerEvents_Event
    {
        /// <summary>
        /// Each void extern here returns an HRESULT natively. The runtime turns a failing HRESULT
        /// into an exception, usually a COMException, so results arrive only through out and ref
        /// parameters or a marked return value. An out Int32 sends nothing in; the native side's
        /// value replaces whatever the variable held.
        /// </summary>
        [DispId(1)]  // DISPID_BUSINESSLAYER_GETDEVICECOUNT
        public virtual extern void GetDeviceCount([Out] out System.Int32 Count, [In] eIBusinessLayerDeviceFilter_t DeviceFilter);
        /// <summary>
        /// The device arrives as IUnknown wrapped in a runtime callable wrapper. Casting it to a
        /// ComImport interface issues QueryInterface and throws InvalidCastException if the object
        /// lacks that interface.
        /// </summary>
        [DispId(2)]  // DISPID_BUSINESSLAYER_GETDEVICE
        public virtual extern void GetDevice([In] System.Int32 Index, [Out, MarshalAs(UnmanagedType.IUnknown)] out System.Object Device, [In] eIBusinessLayerDeviceFilter_t DeviceFilter);
        [DispId(3)]  // DISPID_BUSINESSLAYER_CREATEBUS
        public virtual extern void CreateBus();
        [DispId(4)]  // DISPID_BUSINESSLAYER_REFRESHNETWORK
        public virtual extern void RefreshNetwork();
        [DispId(5)]  // DISPID_BUSINESSLAYER_DELETEDEVICE
        public virtual extern void DeleteDevice([In, MarshalAs(UnmanagedType.IUnknown)] System.Object pDevice);
        /// <summary>
        /// For out BSTR parameters the marshaller copies the native string into a managed string
        /// and frees the BSTR. A null BSTR arrives as null.
        /// </summary>
        [DispId(6)]  // DISPID_BUSINESSLAYER_SAVE
        public virtual extern void Save([In, MarshalAs(UnmanagedType.BStr)] System.String filePath, [MarshalAs(UnmanagedType.BStr)] out System.String pErrorString);
        [DispId(7)]  // DISPID_BUSINESSLAYER_LOAD
        public virtual extern void Load([In, MarshalAs(UnmanagedType.BStr)] System.String filePath, [MarshalAs(UnmanagedType.BStr)] out System.String pErrorString);
        [DispId(8)]
        public virtual extern void GetDeviceByIp([In, MarshalAs(UnmanagedType.BStr)] System.String IPAddress, [Out, MarshalAs(UnmanagedType.IUnknown)] out System.Object Device);
        [DispId(9)]  // DISPID_BUSINESSLAYER_SETSAMPLERATE
        public virtual extern void SetSampleRate([In] System.Int32 SampleRate);
        [DispId(10)]  // DISPID_BUSINESSLAYER_GETSAMPLERATE
        public virtual extern void GetSampleRate([Out] out System.Int32 pSampleRate);
        [DispId(11)]  // DISPID_BUSINESSLAYER_SYSTEMSLEEPNOTFICATION
        public virtual extern void SystemSleepNotfication([In] System.Int32 bIsSleeping);
        /// <summary>
        /// The Int32 return value is the native method's trailing out/retval parameter; the HRESULT
        /// is still checked and thrown on failure.
        /// </summary>
        [DispId(12)]  // DISPID_BUSINESSLAYER_GETNUMINTERFACES
        public virtual extern System.Int32 GetNumInterfaces();
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(13)]  // DISPID_BUSINESSLAYER_GETINTERFACENAME
        public virtual extern System.String GetInterfaceName([In] System.Int32 nIndex);
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(14)]  // DISPID_BUSINESSLAYER_GETSELECTEDINTERFACE
        public virtual extern System.String GetSelectedInterface();
        [DispId(15)]  // DISPID_BUSINESSLAYER_SETSELECTEDINTERFACE
        public virtual extern void SetSelectedInterface([In, MarshalAs(UnmanagedType.BStr)] System.String bstrName);
        /// <summary>
        /// The ref Int32 goes both ways: the caller's current value is sent in and the native value
        /// written back.
        /// </summary>
        [DispId(16)]  // DISPID_BUSINESSLAYER_IOCHANGESATFS
        public virtual extern void IOChangesAtFS(System.Int32 SampleRate, ref System.Int32 pIoWillChange, [MarshalAs(UnmanagedType.BStr)] System.String pbstrExclName);
        [DispId(17)]  // DISPID_BUSINESSLAYER_DOPENDINGDEVICEREBOOTS
        public virtual extern void DoPendingDeviceReboots();
        /// <summary>
        /// With ref, the caller's string is marshalled in as a BSTR and the variable is then
        /// replaced by the one the native side returns.
        /// </summary>
        [DispId(18)]  // DISPID_BUSINESSLAYER_GETVERSIONSTRING
        public virtual extern void GetVersionString([MarshalAs(UnmanagedType.BStr)] ref System.String pbstrVersion);
        [DispId(19)]  // DISPID_BUSINESSLAYER_MAINTHREADTIMERTICK
        public virtual extern void MainThreadTimerTick([In] System.Int32 IntervalMS);
        [DispId(20)]  // DISPID_BUSINESSLAYER_GETNUMMIDIOPS
        public virtual extern void GetNumMidiOps([Out] out System.Int32 Count);
        [DispId(21)]  // DISPID_BUSINESSLAYER_GETNUMMIDIIPS
        public virtual extern void GetNumMidiIps([Out] out System.Int32 Count);
        /// <summary>
        /// One call yields two results for the same index: the port name and an Int32 flag passed
        /// back as a plain integer.
        /// </summary>
        [DispId(22)]  // DISPID_BUSINESSLAYER_GETMIDIOPBYINDEX
        public virtual extern void GetMidiOpByIndex([In] System.Int32 Index, [Out, MarshalAs(UnmanagedType.BStr)] out System.String pDevPortName, [Out] out System.Int32 pIsVirtual);
        [DispId(23)]  // DISPID_BUSINESSLAYER_GETMIDIIPBYINDEX
        public virtual extern void GetMidiIpByIndex([In] System.Int32 Index, [Out, MarshalAs(UnmanagedType.BStr)] out System.String pDevPortName, [Out] out System.Int32 pIsVirtual);
        [DispId(24)]  // DISPID_BUSINESSLAYER_GETACTIVEMIDIIP
        public virtual extern void GetActiveMidiIp([Out, MarshalAs(UnmanagedType.BStr)] out System.String pPortName);
        [DispId(25)]  // DISPID_BUSINESSLAYER_GETACTIVEMIDIOP
        public virtual extern void GetActiveMidiOp([Out, MarshalAs(UnmanagedType.BStr)] out System.String pPortName);
        [DispId(26)]  // DISPID_BUSINESSLAYER_SETACTIVEMIDIIP
        public virtual extern void SetActiveMidiIp([In, MarshalAs(UnmanagedType.BStr)] System.String PortName);
        [DispId(27)]  // DISPID_BUSINESSLAYER_SETACTIVEMIDIOP
        public virtual extern void SetActiveMidiOp([In, MarshalAs(UnmanagedType.BStr)] System.String PortName);
        [DispId(28)]  // DISPID_BUSINESSLAYER_GETNUMMIDIIPTRANSLATORS
        public virtual extern void GetNumMidiIpTranslators([Out] out System.Int32 Count);
        [DispId(29)]  // DISPID_BUSINESSLAYER_GETNUMMIDIOPTRANSLATORS
        public virtual extern void GetNumMidiOpTranslators([Out] out System.Int32 Count);
        [DispId(30)]  // DISPID_BUSINESSLAYER_GETMIDIIPTRANSLATORNAME
        public virtual extern void GetMidiIpTranslatorName([In] System.Int32 Index, [Out, MarshalAs(UnmanagedType.BStr)] out System.String pTranslatorName);
        [DispId(31)]  // DISPID_BUSINESSLAYER_GETMIDIOPTRANSLATORNAME
        public virtual extern void GetMidiOpTranslatorName([In] System.Int32 Index, [Out, MarshalAs(UnmanagedType.BStr)] out System.String pTranslatorName);
        [DispId(32)]  // DISPID_BUSINESSLAYER_SETMIDIIPTRANSLATOR
        public virtual extern void SetMidiIpTranslator([In, MarshalAs(UnmanagedType.BStr)] System.String TranslatorName);
        [DispId(33)]  // DISPID_BUSINESSLAYER_SETMIDIOPTRANSLATOR
        public virtual extern void SetMidiOpTranslator([In, MarshalAs(UnmanagedType.BStr)] System.String TranslatorName);
        [DispId(34)]  // DISPID_BUSINESSLAYER_GETACTIVEMIDIIPTRANSLATOR
        public virtual extern void GetActiveMidiIpTranslator([Out, MarshalAs(UnmanagedType.BStr)] out System.String pTranslatorName);
        [DispId(35)]  // DISPID_BUSINESSLAYER_GETACTIVEMIDIOPTRANSLATOR
        public virtual extern void GetActiveMidiOpTranslator([Out, MarshalAs(UnmanagedType.BStr)] out System.String pTranslatorName);
        [DispId(36)]  // DISPID_BUSINESSLAYER_SETDYNAMICMODEPARAMETER
        public virtual extern void SetDynamicModeParameter([In, MarshalAs(UnmanagedType.BStr)] System.String ParameterName, [In] System.Int32 Value);
        /// <summary>
        /// The events of _IBusinessLayerEvents; the runtime serves them through the event provider.
        /// </summary>
        public virtual extern event _IBusinessLayerEvents_BusChangedEventHandler BusChanged;
        /// <summary>
        /// Adding or removing a handler on any of these events makes the runtime advise or unadvise
        /// a sink on the object's connection point for the source interface.
        /// </summary>
        public virtual extern event _IBusinessLayerEvents_RoutingChangedEventHandler RoutingChanged;
        public virtual extern event _IBusinessLayerEvents_SampleRateMismatchEventHandler SampleRateMismatch;
        public virtual extern event _IBusinessLayerEvents_MidiDeviceChangeEventHandler MidiDeviceChange;
    }
}
