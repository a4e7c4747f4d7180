/*
 * Declares the dual COM interface through which BusinessLayerClass's methods are reached. It
 * groups device counting and lookup by index, filter or IP address; bus creation and network
 * refresh; saving and loading with an error string; sample rate and network interface selection;
 * and MIDI port and translator selection. Early-bound calls go through vtable slots taken from
 * declaration order after IDispatch's methods. Late-bound calls go through the DispIds. Inserting,
 * removing or reordering a member therefore breaks binding with the native object.
 */
using System;
using System.Runtime.InteropServices;
namespace RedNetBusinessLayerLib
{
    /// <summary>
    /// This Guid is the IID queried on the created object. FDual with no InterfaceType attribute
    /// lets the runtime treat the interface as dual, so slot positions start after IUnknown and
    /// IDispatch.
    /// </summary>
    [Guid("B425DFC0-CB89-451B-8664-7E0480FAE5E2")]
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IBusinessLayer
    {
        /// <summary>
        /// These DispIds are the same numbers that BusinessLayerClass repeats on its members.
        /// Changing one side alone makes late-bound callers reach a different method from
        /// early-bound ones.
        /// </summary>
        [DispId(1)]  // DISPID_BUSINESSLAYER_GETDEVICECOUNT
        void GetDeviceCount([Out] out System.Int32 Count, [In] eIBusinessLayerDeviceFilter_t DeviceFilter);
        /// <summary>
        /// Device is marshalled as IUnknown, not as a typed interface, so the caller picks the
        /// interface to query for.
        /// </summary>
        [DispId(2)]  // DISPID_BUSINESSLAYER_GETDEVICE
        void GetDevice([In] System.Int32 Index, [Out, MarshalAs(UnmanagedType.IUnknown)] out System.Object Device, [In] eIBusinessLayerDeviceFilter_t DeviceFilter);
        [DispId(3)]  // DISPID_BUSINESSLAYER_CREATEBUS
        void CreateBus();
        [DispId(4)]  // DISPID_BUSINESSLAYER_REFRESHNETWORK
        void RefreshNetwork();
        [DispId(5)]  // DISPID_BUSINESSLAYER_DELETEDEVICE
        void DeleteDevice([In, MarshalAs(UnmanagedType.IUnknown)] System.Object pDevice);
        [DispId(6)]  // DISPID_BUSINESSLAYER_SAVE
        void Save([In, MarshalAs(UnmanagedType.BStr)] System.String filePath, [MarshalAs(UnmanagedType.BStr)] out System.String pErrorString);
        [DispId(7)]  // DISPID_BUSINESSLAYER_LOAD
        void Load([In, MarshalAs(UnmanagedType.BStr)] System.String filePath, [MarshalAs(UnmanagedType.BStr)] out System.String pErrorString);
        /// <summary>
        /// The address goes in as a BSTR and the device comes back as an IUnknown wrapper, as in
        /// GetDevice.
        /// </summary>
        [DispId(8)]
        void GetDeviceByIp([In, MarshalAs(UnmanagedType.BStr)] System.String IPAddress, [Out, MarshalAs(UnmanagedType.IUnknown)] out System.Object Device);
        [DispId(9)]  // DISPID_BUSINESSLAYER_SETSAMPLERATE
        void SetSampleRate([In] System.Int32 SampleRate);
        [DispId(10)]  // DISPID_BUSINESSLAYER_GETSAMPLERATE
        void GetSampleRate([Out] out System.Int32 pSampleRate);
        [DispId(11)]  // DISPID_BUSINESSLAYER_SYSTEMSLEEPNOTFICATION
        void SystemSleepNotfication([In] System.Int32 bIsSleeping);
        [DispId(12)]  // DISPID_BUSINESSLAYER_GETNUMINTERFACES
        System.Int32 GetNumInterfaces();
        /// <summary>
        /// The BSTR retval is copied into a managed string and the native copy is freed by the
        /// marshaller.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(13)]  // DISPID_BUSINESSLAYER_GETINTERFACENAME
        System.String GetInterfaceName([In] System.Int32 nIndex);
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(14)]  // DISPID_BUSINESSLAYER_GETSELECTEDINTERFACE
        System.String GetSelectedInterface();
        [DispId(15)]  // DISPID_BUSINESSLAYER_SETSELECTEDINTERFACE
        void SetSelectedInterface([In, MarshalAs(UnmanagedType.BStr)] System.String bstrName);
        /// <summary>
        /// pbstrExclName has no direction attribute. A string parameter defaults to in-only, so
        /// changes the native side makes to it are not copied back.
        /// </summary>
        [DispId(16)]  // DISPID_BUSINESSLAYER_IOCHANGESATFS
        void IOChangesAtFS(System.Int32 SampleRate, ref System.Int32 pIoWillChange, [MarshalAs(UnmanagedType.BStr)] System.String pbstrExclName);
        [DispId(17)]  // DISPID_BUSINESSLAYER_DOPENDINGDEVICEREBOOTS
        void DoPendingDeviceReboots();
        /// <summary>
        /// Because this is ref and not out, the caller's string is passed in and then overwritten
        /// by the returned BSTR.
        /// </summary>
        [DispId(18)]  // DISPID_BUSINESSLAYER_GETVERSIONSTRING
        void GetVersionString([MarshalAs(UnmanagedType.BStr)] ref System.String pbstrVersion);
        [DispId(19)]  // DISPID_BUSINESSLAYER_MAINTHREADTIMERTICK
        void MainThreadTimerTick([In] System.Int32 IntervalMS);
        [DispId(20)]  // DISPID_BUSINESSLAYER_GETNUMMIDIOPS
        void GetNumMidiOps([Out] out System.Int32 Count);
        [DispId(21)]  // DISPID_BUSINESSLAYER_GETNUMMIDIIPS
        void GetNumMidiIps([Out] out System.Int32 Count);
        [DispId(22)]  // DISPID_BUSINESSLAYER_GETMIDIOPBYINDEX
        void GetMidiOpByIndex([In] System.Int32 Index, [Out, MarshalAs(UnmanagedType.BStr)] out System.String pDevPortName, [Out] out System.Int32 pIsVirtual);
        [DispId(23)]  // DISPID_BUSINESSLAYER_GETMIDIIPBYINDEX
        void GetMidiIpByIndex([In] System.Int32 Index, [Out, MarshalAs(UnmanagedType.BStr)] out System.String pDevPortName, [Out] out System.Int32 pIsVirtual);
        [DispId(24)]  // DISPID_BUSINESSLAYER_GETACTIVEMIDIIP
        void GetActiveMidiIp([Out, MarshalAs(UnmanagedType.BStr)] out System.String pPortName);
        [DispId(25)]  // DISPID_BUSINESSLAYER_GETACTIVEMIDIOP
        void GetActiveMidiOp([Out, MarshalAs(UnmanagedType.BStr)] out System.String pPortName);
        [DispId(26)]  // DISPID_BUSINESSLAYER_SETACTIVEMIDIIP
        void SetActiveMidiIp([In, MarshalAs(UnmanagedType.BStr)] System.String PortName);
        [DispId(27)]  // DISPID_BUSINESSLAYER_SETACTIVEMIDIOP
        void SetActiveMidiOp([In, MarshalAs(UnmanagedType.BStr)] System.String PortName);
        [DispId(28)]  // DISPID_BUSINESSLAYER_GETNUMMIDIIPTRANSLATORS
        void GetNumMidiIpTranslators([Out] out System.Int32 Count);
        [DispId(29)]  // DISPID_BUSINESSLAYER_GETNUMMIDIOPTRANSLATORS
        void GetNumMidiOpTranslators([Out] out System.Int32 Count);
        [DispId(30)]  // DISPID_BUSINESSLAYER_GETMIDIIPTRANSLATORNAME
        void GetMidiIpTranslatorName([In] System.Int32 Index, [Out, MarshalAs(UnmanagedType.BStr)] out System.String pTranslatorName);
        [DispId(31)]  // DISPID_BUSINESSLAYER_GETMIDIOPTRANSLATORNAME
        void GetMidiOpTranslatorName([In] System.Int32 Index, [Out, MarshalAs(UnmanagedType.BStr)] out System.String pTranslatorName);
        [DispId(32)]  // DISPID_BUSINESSLAYER_SETMIDIIPTRANSLATOR
        void SetMidiIpTranslator([In, MarshalAs(UnmanagedType.BStr)] System.String TranslatorName);
        [DispId(33)]  // DISPID_BUSINESSLAYER_SETMIDIOPTRANSLATOR
        void SetMidiOpTranslator([In, MarshalAs(UnmanagedType.BStr)] System.String TranslatorName);
        [DispId(34)]  // DISPID_BUSINESSLAYER_GETACTIVEMIDIIPTRANSLATOR
        void GetActiveMidiIpTranslator([Out, MarshalAs(UnmanagedType.BStr)] out System.String pTranslatorName);
        [DispId(35)]  // DISPID_BUSINESSLAYER_GETACTIVEMIDIOPTRANSLATOR
        void GetActiveMidiOpTranslator([Out, MarshalAs(UnmanagedType.BStr)] out System.String pTranslatorName);
        /// <summary>
        /// The parameter is named by a string and given an Int32 value. This is the last member, so
        /// any new one goes after it to keep existing vtable slots in place.
        /// </summary>
        [DispId(36)]  // DISPID_BUSINESSLAYER_SETDYNAMICMODEPARAMETER
        void SetDynamicModeParameter([In, MarshalAs(UnmanagedType.BStr)] System.String ParameterName, [In] System.Int32 Value);
    }
}
