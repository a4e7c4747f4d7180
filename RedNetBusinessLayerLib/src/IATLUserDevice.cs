/*
 * Declares a dual COM interface for one device: name, resource path, ID, named parameters, IO
 * counts, IP address, firmware update calls and routing flags. Early-bound calls use vtable slots
 * in declaration order after the IDispatch methods, and late-bound calls use the DispIds, so both
 * the order and the numbers must match the native side.
 */
using System;
using System.Runtime.InteropServices;
namespace RedNetBusinessLayerLib
{
    /// <summary>
    /// This Guid is the interface IID used in QueryInterface. FNonExtensible marks the dispatch
    /// implementation as not adding members at run time.
    /// </summary>
    [Guid("E4FC1A5A-668B-4989-B2E4-DCC100EB75F0")]
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IATLUserDevice
    {
        [DispId(1)]  // DISPID_DEVICE_GETNAME
        void GetName([MarshalAs(UnmanagedType.BStr)] out System.String Name);
        [DispId(2)]  // DISPID_DEVICE_GETRESOURCEPATH
        void GetResourcePath([MarshalAs(UnmanagedType.BStr)] out System.String ResourcePath);
        [DispId(3)]  // DISPID_DEVICE_GETID
        void GetID([Out] out System.Int32 pID);
        [DispId(4)]  // DISPID_DEVICE_SETPARAMETER
        void SetParameter([In] System.Int32 Index, [In] System.Double Value, [In, MarshalAs(UnmanagedType.BStr)] System.String sValue, [In, MarshalAs(UnmanagedType.BStr)] System.String ParamName);
        /// <summary>
        /// One call returns two forms of the parameter, a Double and a string, through two out
        /// values.
        /// </summary>
        [DispId(5)]  // DISPID_DEVICE_GETPARAMETER
        void GetParameter([In, MarshalAs(UnmanagedType.BStr)] System.String ParamName, [Out] out System.Double pValue, [MarshalAs(UnmanagedType.BStr)] out System.String psValue);
        [DispId(6)]
        void GetNumIO([Out] out System.Int32 pInCount, [Out] out System.Int32 pOutCount);
        [DispId(8)]  // DISPID_DEVICE_GETIPADDRESS
        void GetIPAddress([MarshalAs(UnmanagedType.BStr)] out System.String pIPAddress);
        [DispId(9)]  // DISPID_DEVICE_TRIGGERFIRMWAREUPDATE
        void TriggerFirmwareUpdate([In, MarshalAs(UnmanagedType.BStr)] System.String FilePathOnDevice);
        [DispId(10)]  // DISPID_DEVICE_GETPARAMETERTOOLTIP
        void GetParameterTooltip([In, MarshalAs(UnmanagedType.BStr)] System.String ParamName, [MarshalAs(UnmanagedType.BStr)] out System.String TooltipText);
        /// <summary>
        /// The Int32 result is the native retval. A failing HRESULT still throws instead of
        /// returning.
        /// </summary>
        [DispId(11)]
        System.Int32 CheckFirmwareUpdate();
        [DispId(14)]  // DISPID_DEVICE_IOCHANGESATFS
        void IOChangesAtFS([In] System.Int32 RefSampleRate, [Out] out System.Int32 pIOChanges);
        [DispId(15)]  // DISPID_DEVICE_NEEDSBRIDGINGUPDATE
        System.Int32 NeedsBridgingUpdate();
        [DispId(16)]  // DISPID_DEVICE_PUSHFIRMWAREUPDATE
        void PushFirmwareUpdate([In, MarshalAs(UnmanagedType.BStr)] System.String filePath);
        [DispId(17)]  // DISPID_DEVICE_GETFIRMWAREUPDATESTATUS
        void GetFirmwareUpdateStatus([Out] out System.UInt32 pStatus, [Out] out System.UInt32 pTotal, [Out] out System.UInt32 pDone);
        [DispId(18)]  // DISPID_DEVICE_HASPARAMETER
        void HasParameter([In, MarshalAs(UnmanagedType.BStr)] System.String ParamName, [Out] out System.Int32 pExists);
        /// <summary>
        /// Nonzero when the device has any audio routing; the Rx and Tx calls narrow it to one
        /// direction. New members take numbers after 18, leaving the gaps as they are.
        /// </summary>
        [DispId(19)]
        void HasRouting([Out] out System.Int32 pHasRouting);
        /// <summary>
        /// Unlike HasRouting's out, these ref parameters send the caller's Int32 in as well. C#
        /// therefore requires the variable to be assigned before the call.
        /// </summary>
        [DispId(20)]
        void HasRxRoutings(ref System.Int32 pHasRxRoutings);
        [DispId(21)]
        void HasTxRoutings(ref System.Int32 pHasTxRoutings);
    }
}
