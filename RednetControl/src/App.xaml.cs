using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Shell;

namespace RednetControl
{
    /// <summary>
    /// Application Class for RednetControl
    /// </summary>
    public partial class App : Application, ISingleInstanceApp
    {
	    /// <summary>
	    /// Keep the unique string as all other code can use, and one day it will change
	    /// </summary>
        internal const string Unique = "RednetControl-{D7705CE8-71C3-434e-89CD-3280312A9CEF}";

		/// <summary>
		/// Allow single instance, run the application if there is not already one running, otherwise we have already "signalled"
		/// so do nothing.
		/// </summary>
		[STAThread]
		public static void Main()
        {
            // Only the first process goes on to run the application; a later launch falls through
            // and exits here.
            if (SingleInstance<App>.InitializeAsFirstInstance(Unique))
            {
                var application = new App();

                // This Main replaces the generated one, so InitializeComponent is needed to load
                // App.xaml and its StartupUri window.
                application.InitializeComponent();
                application.Run();

                // Allow single instance code to perform cleanup operations
                SingleInstance<App>.Cleanup();
            }
        }

		/// <summary>
		/// Signal that there is another instance of the application running.
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		public bool SignalExternalCommandLineArgs(IList<String> args)
        {
			// Window standard procedure to make it active for this program
	        MainWindow.Activate();
            // Arguments from the later launch are ignored; only the window is activated.
            return true;
        }

	    protected override void OnStartup(StartupEventArgs e)
	    {
			if (e.Args != null)
			{
				int args = e.Args.Count();
				if (args > 0)
				{
					for (int i = 0; i < args; i++)
					{
						// Switches match exactly and are case-sensitive.
						if (e.Args[i] == "-DynamicDebug")
						{
							Properties["DynamicDebug"] = true;
						}
						else if (e.Args[i] == "-ExposeLoopback")
						{
							Properties["ExposeLoopback"] = true;
						}
						else if (e.Args[i] == "-SRFollow")
						{
							Properties["SRFollow"] = true;
						}
						else if (e.Args[i] == "-ExposeGainDisplayOffset")
						{
							// The property key differs from the switch name.
							Properties["GainDisplayOffset"] = true;
						}
						else
						{
							// Each unmatched argument overwrites the last, so only the final one
							// is kept.
							Properties["StartupFileName"] = e.Args[i];
						}
					}
				}
			}
	        // Proceed with the rest of the window construction etc.
		    base.OnStartup(e);
	    }

    }
}
