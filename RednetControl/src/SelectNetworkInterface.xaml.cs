/*
 * A dialog that lists the network interfaces reported by the BusinessLayer and stores the user's
 * choice. UpdateInterfaceCombo fills the list, adding a placeholder entry when no interface is
 * selected yet, and preselects the current choice. OK_Clicked saves a different choice and offers
 * to restart the application. UserBus must be set before the window loads, because the list is
 * filled from it.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Shell;

namespace RednetControl
{
    /// <summary>
    /// Interaction logic for SelectNetworkInterface.xaml
    /// </summary>
    public partial class SelectNetworkInterface : Window
    {
        private const string _UnselectedInterface = "Interface not selected";
        private RedNetBusinessLayerLib.BusinessLayer _UserBus = null;

        public string UnselectedInterface
        {
            get { return _UnselectedInterface; }
        }

        public RedNetBusinessLayerLib.BusinessLayer UserBus
        {
            get
            {
                return _UserBus;
            }
            set
            {
                _UserBus = value;
            }
        }

        public SelectNetworkInterface()
        {
            InitializeComponent();
            // _UserBus is still null during construction, so this returns at once. OnLoaded fills
            // the list.
            UpdateInterfaceCombo();
        }


        void OK_Clicked(object sender, RoutedEventArgs e)
        {
            // Without UserBus the OK button does nothing and the window stays open.
            if (_UserBus == null) { return; }
            ComboBoxItem item = InterfaceCombo.SelectedItem as ComboBoxItem;
            if (item == null) { Close(); return; }

            string sval = item.Content as string;

            // Choosing the placeholder closes the dialog without changing anything.
            if (sval == UnselectedInterface)
            {
                Close();
                return;
            }
            
            // Only a choice different from the stored one is saved. Picking the same interface
            // closes without a prompt.
            string selected = _UserBus.GetSelectedInterface();
            ///////////////////////////////////////////
            // Notify user that restart required.
            ////////////////////////////////////////
            if (selected == null || 
                    selected != sval)
            {
                // The window closes before the restart prompt appears, so the choice is already
                // saved even if the user answers No.
                _UserBus.SetSelectedInterface(sval);
                Close();
            }
            else
            {
                Close();
                return;
            }
            string msg = "RedNet Control must be restarted for the change to take effect.\n";
            msg += "Do you want to restart now?";
            if (System.Windows.MessageBox.Show(msg,
                "RedNet Control Adaptor Change", MessageBoxButton.YesNo,
                MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Restarts through Windows Forms so the new adapter is picked up at startup.
                // Only one instance may run: let go of ours, or the new one would hand over and end.
                SingleInstance<App>.Cleanup();
                System.Windows.Forms.Application.Restart();
                Application.Current.Shutdown();
            }
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateInterfaceCombo();
            // The attached handler is empty, so changing the selection has no effect until OK is
            // pressed.
            InterfaceCombo.SelectionChanged += new SelectionChangedEventHandler(InterfaceCombo_SelectionChanged);
        }

        void InterfaceCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        void UpdateInterfaceCombo()
        {
            if (_UserBus == null) { return; }
            InterfaceCombo.Items.Clear();
            int numifaces = _UserBus.GetNumInterfaces();
            string selected = _UserBus.GetSelectedInterface();
            //////////////////////////////////////////////
            // Add the entry to let User select none
            // if there is no selection
            //////////////////////////////////////////////
            if (selected == null || selected.Length == 0)
            {
                // The placeholder goes in before any interface, so it sits at index 0.
                ComboBoxItem item = new ComboBoxItem();
                item.Content = UnselectedInterface;
                InterfaceCombo.Items.Add(item);
            }
            for (int i = 0; i < numifaces; i++)
            {
                string ifacename = _UserBus.GetInterfaceName(i);
                ComboBoxItem item = new ComboBoxItem();
                item.Content = ifacename;
                InterfaceCombo.Items.Add(item);
                // Selection needs an exact string match with the stored interface name.
                if ((selected != null) && selected == ifacename)
                {
                    InterfaceCombo.SelectedItem = item;
                }
            }
            if (selected == null || selected.Length == 0)
            {
                // With no stored interface, the placeholder at index 0 is shown as selected.
                InterfaceCombo.SelectedIndex = 0;
            }
        }
    }
}
