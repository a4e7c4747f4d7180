using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using RedNetBusinessLayerLib;

namespace RednetControl.FirmwareUpdate
{
    public delegate void MultipleUpdateDoneDelegate();

    /// <summary>
    /// Updates the firmware of DevicesToUpdate one after another, each with the .dnt file in its
    /// resource folder, then calls the done delegate and closes. The user cannot close it before.
    /// </summary>
    public partial class MultiFirmwareUpdateWindow : Window
    {
        private MultipleUpdateDoneDelegate _UpdateDone;
        private int _NextDevice = 0;
        private bool _BatchEnded = false;

        public List<ATLUserDevice> DevicesToUpdate { get; set; }

        public MultiFirmwareUpdateWindow(MultipleUpdateDoneDelegate UpdateDone)
        {
            InitializeComponent();
            _UpdateDone = UpdateDone;
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateNextDevice();
        }

        void UpdateNextDevice()
        {
            while (_NextDevice < DevicesToUpdate.Count)
            {
                ATLUserDevice device = DevicesToUpdate[_NextDevice++];
                DeviceCountText.Text = String.Format("Updating device {0} of {1}", _NextDevice, DevicesToUpdate.Count);

                try
                {
                    string resourcePath;
                    device.GetResourcePath(out resourcePath);
                    string firmware = Directory.GetFiles(resourcePath, "*.dnt").FirstOrDefault();

                    // A panel's timer stops when its device is done, so each device gets a new one.
                    ProgressPanel panel = new ProgressPanel();
                    panel._UpdateFinished += new ProgressPanel.UpdateFinished(Panel_UpdateFinished);
                    PanelHolder.Child = panel;

                    if ((firmware != null) && new FirmwareUpdater().DoFirmwareUpdate(firmware, device, panel))
                    {
                        return; // Panel_UpdateFinished goes on with the next device
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("RNC: firmware update not started: {0}", ex.Message);
                }
            }

            _UpdateDone();
            _BatchEnded = true;
            Close();
        }

        void OnClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = !_BatchEnded;
        }

        void Panel_UpdateFinished(object sender)
        {
            UpdateNextDevice();
        }
    }
}
