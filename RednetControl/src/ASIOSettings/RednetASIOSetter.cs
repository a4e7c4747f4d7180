using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Security.Principal;
using System.Windows;
using Microsoft.Shell;

namespace RednetControl.ASIOSettings
{
    /// <summary>
    /// The driver settings live under HKEY_LOCAL_MACHINE, so changing them takes administrator rights.
    /// </summary>
    static class RednetASIOSetter
    {
        public static bool IsAdmin
        {
            get { return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator); }
        }

        /// <summary>
        /// Starts this program again with administrator rights and the given arguments, and ends this
        /// instance. If the user refuses the elevation, this instance goes on running.
        /// </summary>
        public static void ElevatedExecute(string args)
        {
            // Only one instance may run: let go of ours, or the new one would hand over and end.
            SingleInstance<App>.Cleanup();

            ProcessStartInfo startInfo = new ProcessStartInfo(Assembly.GetEntryAssembly().Location, args);
            startInfo.UseShellExecute = true;
            startInfo.Verb = "runas";

            try
            {
                Process.Start(startInfo);
            }
            catch (Win32Exception)
            {
                SingleInstance<App>.InitializeAsFirstInstance(App.Unique);
                return;
            }

            Application.Current.Shutdown();
        }
    }
}
