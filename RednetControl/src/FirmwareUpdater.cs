/*
 * Drives a firmware update for one device in two stages shown in a progress panel. First, the
 * image is sent by FTP into /tmp on the device while the panel polls the upload progress. When
 * that step finishes, the handler waits for the upload's completion event, then either starts the
 * flash stage or reports the failure and lets the panel finish. Filename, device, panel and FTP
 * state live in fields shared by these handlers, so starting a second update on the same instance
 * overwrites them.
 */
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.IO;

namespace RednetControl
{
    partial class FirmwareUpdater
    {
        /// <summary>
        /// Null or empty text is rejected before parsing; otherwise the result is whatever
        /// IPAddress.TryParse reports, so IPv6 text passes too.
        /// </summary>
        public bool IsValidIP(string addr)
        {
            if (addr == null || addr == string.Empty)
                return false;

            IPAddress address;
            return IPAddress.TryParse(addr, out address);
        }

        internal bool DoFirmwareUpdateByIP(string Filename, string IPAddress, RedNetBusinessLayerLib.BusinessLayer UserBus)
        {

            // The dialog's embedded panel receives the update's progress, and because the panel's
            // parent is this dialog, CopyFtpFile later shows the dialog modally.
            ProgressDialog progressDialog = new ProgressDialog();
            progressDialog.Owner = Application.Current.MainWindow;
            progressDialog.Title = "Update Firmware";

            if (!IsValidIP(IPAddress))
            {
                MessageBox.Show("An invalid IP address was specified");
                return false;
            }

            object NewDev = null;
            try
            {
                UserBus.GetDeviceByIp(IPAddress, out NewDev);
            }
            catch
            {
            }
            // Only the lookup is covered: an error in the update itself goes to the caller.
            if (NewDev is RedNetBusinessLayerLib.ATLUserDevice)
            {
                return DoFirmwareUpdateByIPAndDevice(Filename, IPAddress, NewDev as RedNetBusinessLayerLib.ATLUserDevice, progressDialog.ProgressPanelUI);
            }
            MessageBox.Show("A device could not be found with the IP address provided");
            return false;
            
        }

        private DeviceControl.FirmwareUpdateDoneHandler _FirmwareUpdateDoneCallback;

        public bool DoFirmwareUpdate(string Filename, RedNetBusinessLayerLib.ATLUserDevice UserDevice, DeviceControl.FirmwareUpdateDoneHandler OnUpdateDone)
        {
            ProgressDialog progressDialog = new ProgressDialog();
            progressDialog.Owner = Application.Current.MainWindow;
            progressDialog.Title = "Update Firmware";
            _FirmwareUpdateDoneCallback = OnUpdateDone;
            return DoFirmwareUpdate(Filename, UserDevice, progressDialog.ProgressPanelUI);
        }

        public bool DoFirmwareUpdate(string Filename, RedNetBusinessLayerLib.ATLUserDevice UserDevice, ProgressPanel ProgressPanelUI)
        {
            string IPAddress;
            try
            {
                // If the device's address cannot be read, the update ends here with false, before
                // any upload starts.
                UserDevice.GetIPAddress(out IPAddress);
            }
            catch
            {
                return false;
            }
            return DoFirmwareUpdateByIPAndDevice(Filename, IPAddress, UserDevice, ProgressPanelUI);
        }

        public bool DoFirmwareUpdateByIPAndDevice(string Filename, string IPAddress, RedNetBusinessLayerLib.ATLUserDevice UserDevice, ProgressPanel ProgressPanelUI)
        {
            _ProgressPanelUI = ProgressPanelUI;
            _UserDevice = UserDevice;
            _Filename = Filename;

            // True means the upload was started and, with a dialog parent, that the dialog has
            // closed. Transfer and flash outcomes are reported through the panel and message
            // boxes, not through this value.
            if (!CopyFtpFile(Filename, IPAddress))
                return false;

            return true;
        }

        private FtpState _FtpState = null;

        private bool _ContinueRemoteUpdate = false;
        private string _RemoteUpdateStatus;
        private int _DummyProgress = 0;

        private ProgressPanel _ProgressPanelUI;
        private string _Filename;
        private RedNetBusinessLayerLib.ATLUserDevice _UserDevice;

        private enum eAudinateUpgradeStatus
        {
            CONMON_AUDINATE_UPGRADE_START = 1,
            CONMON_AUDINATE_UPGRADE_END_SUCCESS,
            CONMON_AUDINATE_UPGRADE_END_FAIL,
            CONMON_AUDINATE_UPGRADE_FLASH_START
        }

        private void UserDevice_FirmwareUpdateStatus(int Status)
        {
            string DeviceName;
            _UserDevice.GetName(out DeviceName);
            // The raw status maps onto the enum: 1 is START, 2 END_SUCCESS, 3 END_FAIL and 4
            // FLASH_START. Any other number matches no case and changes nothing.
            switch ((eAudinateUpgradeStatus)(Status))
            {
                case eAudinateUpgradeStatus.CONMON_AUDINATE_UPGRADE_START:
                    _RemoteUpdateStatus = "Firmware update in progress on " + DeviceName;
                    break;
                case eAudinateUpgradeStatus.CONMON_AUDINATE_UPGRADE_END_SUCCESS:
                    // The success message and the done callback happen only when the panel sits in
                    // a ProgressDialog. In either case, clearing _ContinueRemoteUpdate lets the
                    // remote poll report the update finished.
                    if (_ProgressPanelUI.Parent is ProgressDialog)
                    {
                        MessageBox.Show(Application.Current.MainWindow, "Firmware update succeeded, " + DeviceName + " will now reboot");
                        if (_FirmwareUpdateDoneCallback != null)
                            _FirmwareUpdateDoneCallback(this);
                    }
                    _ContinueRemoteUpdate = false;
                    break;
                case eAudinateUpgradeStatus.CONMON_AUDINATE_UPGRADE_END_FAIL:
                    MessageBox.Show(Application.Current.MainWindow, "Firmware update failed on " + DeviceName);
                    _ContinueRemoteUpdate = false;
                    break;
                case eAudinateUpgradeStatus.CONMON_AUDINATE_UPGRADE_FLASH_START:
                    _RemoteUpdateStatus = "Writing firmware update to flash on " + DeviceName;
                    break;
            }
        }

        private bool CopyFtpFile(string Filename, string IPAddress)
        {
            bool bResult = false;

            // Get the filename from the path
            string Destination = Path.GetFileName(Filename);

            // Now add the path where they should go on the device
            string TargetUriString = "ftp://" + IPAddress + "/tmp/" + Destination;

            _FtpState = AsynchronousFtpUpLoader.Upload(Filename, TargetUriString);
            
            // Upload progress is reported to the panel through this handler.
            // ProgressPanelUI__StepFinished takes over when the panel signals that the step has
            // finished.
            _ProgressPanelUI._ProgressDialogUpdate += new ProgressPanel.ProgressDialogUpdate(Progress__ProgressDialogUpdate);

            ProgressDialog PD = _ProgressPanelUI.Parent as ProgressDialog;

            _ProgressPanelUI._StepFinished += new ProgressPanel.UpdateFinished(ProgressPanelUI__StepFinished);
            bResult = true;

            // ShowDialog blocks until the dialog closes, so with a dialog parent this method
            // returns only after that. Without one, it returns as soon as the upload has started.
            if (PD != null)
                PD.ShowDialog();
            return bResult;
        }

        void ProgressPanelUI__StepFinished(object sender)
        {
            // Polling for upload progress stops first. WaitOne then blocks until the FTP callbacks
            // set OperationComplete, which they do only after setting Status, so Status is final
            // below.
            _ProgressPanelUI._ProgressDialogUpdate -= new ProgressPanel.ProgressDialogUpdate(Progress__ProgressDialogUpdate);

            _FtpState.OperationComplete.WaitOne();

            _ProgressPanelUI._StepFinished -= new ProgressPanel.UpdateFinished(ProgressPanelUI__StepFinished);
            // The finished-step handler is swapped so that the next step's end goes to the flash
            // handler instead of re-entering this one.
            _ProgressPanelUI._StepFinished += new ProgressPanel.UpdateFinished(_ProgressPanelUI__FlashStepFinished);
            if (_FtpState.Status == FtpState.FtpStatus.Failed)
            {
                MessageBox.Show("Ftp transfer to device failed:" + _FtpState.OperationException.ToString());

                // Nothing is flashed; the next poll reports the update over, which ends the dialog.
                _ContinueRemoteUpdate = false;
                _ProgressPanelUI._ProgressDialogUpdate += new ProgressPanel.ProgressDialogUpdate(Progress__ProgressDialogUpdateRemote);
            }
            else
            {
                FlashUpdate(_Filename, _UserDevice);
            }
            _FtpState = null;
        }

        void Progress__ProgressDialogUpdate(object Sender, out long PercentProgress, out string Message, out bool CompletedStep, out bool CompletedAll)
        {
            string DeviceName;
            _UserDevice.GetName(out DeviceName);

            if (_FtpState != null)
            {
                PercentProgress = _FtpState.PercentWritten;
                Message = "Copying firmware to " + DeviceName;
                // Failed counts as a finished step as well as Completed, so a failed upload also
                // ends this step and is reported in ProgressPanelUI__StepFinished.
                CompletedStep = ((_FtpState.Status == FtpState.FtpStatus.Completed) ||
                                (_FtpState.Status == FtpState.FtpStatus.Failed));

            }
            else
            {
                PercentProgress = 0;
                Message = "Error: No FtpState exists " + DeviceName;
                CompletedStep = true;
            }

            CompletedAll = false;
        }
        void Progress__ProgressDialogUpdateRemote(object Sender, out long PercentProgress, out string Message, out bool CompletedStep, out bool CompletedAll)
        {
            // Each poll moves the counter by one and wraps it at 100, giving 1, 2 ... 99, 0, 1,
            // while the message shows the latest status text.
            _DummyProgress++;
            _DummyProgress %= 100;
            PercentProgress = _DummyProgress;
            Message = _RemoteUpdateStatus;
            // Both flags turn true together once a success status, a failure status or a failed
            // upload clears _ContinueRemoteUpdate.
            CompletedStep = !_ContinueRemoteUpdate;
            CompletedAll = CompletedStep;
        }
    }
}
