using System.IO;

namespace RednetControl
{
    /// <summary>
    /// The flash step, once the file has been copied to the device: the device writes it to flash
    /// and reports through FirmwareUpdateStatus until it ends in success or failure.
    /// </summary>
    partial class FirmwareUpdater
    {
        void FlashUpdate(string Filename, RedNetBusinessLayerLib.ATLUserDevice UserDevice)
        {
            UserDevice.FirmwareUpdateStatus += new RedNetBusinessLayerLib._IATLUserDeviceEvents_FirmwareUpdateStatusEventHandler(UserDevice_FirmwareUpdateStatus);

            _RemoteUpdateStatus = "Starting firmware update";
            _ContinueRemoteUpdate = true;
            _ProgressPanelUI._ProgressDialogUpdate += new ProgressPanel.ProgressDialogUpdate(Progress__ProgressDialogUpdateRemote);

            // CopyFtpFile put the file into /tmp/ on the device.
            UserDevice.TriggerFirmwareUpdate("/tmp/" + Path.GetFileName(Filename));
        }

        void _ProgressPanelUI__FlashStepFinished(object sender)
        {
            _ProgressPanelUI._StepFinished -= new ProgressPanel.UpdateFinished(_ProgressPanelUI__FlashStepFinished);
            _ProgressPanelUI._ProgressDialogUpdate -= new ProgressPanel.ProgressDialogUpdate(Progress__ProgressDialogUpdateRemote);
            _UserDevice.FirmwareUpdateStatus -= new RedNetBusinessLayerLib._IATLUserDeviceEvents_FirmwareUpdateStatusEventHandler(UserDevice_FirmwareUpdateStatus);
        }
    }
}
