/*
 * Hosts the command center window, which lists plug-ins from a Domain.CommandCenterManager in
 * AppListBox, launches the selected one into plugInContainer, and closes one or all of them. On
 * Loaded it hooks the window procedure, asks the manager to load plug-ins, and may pre-launch a
 * plug-in named by the application. The manager's PlugInsLoaded and PlugInClosing events call back
 * into BindingPlugIns and CloseApplication. LockedLB is shared by these paths so that selection
 * changes made by code do not launch a plug-in through AppListBox_SelectionChanged. Closing the
 * window closes every plug-in, removes the hook, shuts the application down and sends an
 * app-closed message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Reflection;
using System.Drawing;
using GarriVel.Tools;

using GarriVel.CommandCenter.Tools;
using GarriVel.CC_PlugIn;

namespace GarriVel.CommandCenter
{
    /// <summary>
    /// Interaction logic for Main.xaml
    /// </summary>
    public partial class Main : Window
    {
        /// <summary>
        /// WM_COMMAND is the Win32 command message; WndProc reads the two custom command codes
        /// below from MathUtils.HiWord of its wParam and passes MathUtils.LoWord on as their
        /// argument.
        /// </summary>
        private const int WM_COMMAND = 0x0111;
        private const int SYSCOMMAND_CUSTOM_SC_EXIT = 1326;
        private const int SYSCOMMAND_CUSTOM_SC_HIDE = 1327;

        /// <summary>
        /// Kept so that OnClosing can remove the hook SetWndProc installed on this same source.
        /// </summary>
        private HwndSource source;
        private Domain.CommandCenterManager CCManager;
        /// <summary>
        /// Guard flag: while it is true, AppListBox_SelectionChanged returns at once, so selection
        /// changes made by code during binding, pre-launch or closing do not launch a plug-in a
        /// second time.
        /// </summary>
        private bool LockedLB;
        private IntPtr _handle = IntPtr.Zero;
        /// <summary>
        /// Stays empty if the version cannot be parsed, and the About box then shows an empty
        /// version.
        /// </summary>
        private string AssVersion = "";

        public Main()
        {
            InitializeComponent();
            CCManager = new Domain.CommandCenterManager();
            // Both events are wired in the constructor, before CommandCenter_Loaded asks the
            // manager to load plug-ins.
            CCManager.PlugInsLoaded += new Domain.CommandCenterManager.PlugInsLoadedEventHandler(BindingPlugIns);
            CCManager.PlugInClosing += new Domain.CommandCenterManager.PlugInClosingEventHandler(CloseApplication);

            GetCommandCenterApp();

            Closebutton.ToolTip = GarriVel.CommandCenter.Properties.Resources.CloseCommandCenter;

            // Now we insert the Version    
            this.SetCurrentVersionAndCultureFlag();

            Splash_Text.Content = GarriVel.CommandCenter.Properties.Resources.AccessCommandCenter;
        }

        private void SetCurrentVersionAndCultureFlag()
        {
            try
            {
                Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

                string[] tokens = assembly.FullName.Split(new char[] { ',' });

                if ((tokens != null) && (tokens.Length >= 4))
                {
                    this.AssVersion = tokens[1].Split(new char[] { '=' })[1];

                    this.versionlab.Content = "v-" + this.AssVersion;
                }
            }
            catch
            {
                // Any failure is ignored, leaving the label as designed and AssVersion empty.
                ;
            }
        }

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Returns null when bm is null. The HBITMAP from GetHbitmap is a GDI handle that this
        /// method releases once the BitmapSource is made from it.
        /// </summary>
        public BitmapSource ConvertGDI_To_WPF(Bitmap bm)
        {
            BitmapSource bs = null;

            if (bm != null)
            {
                IntPtr ip = bm.GetHbitmap();

                // Get our BitmapSource
                bs = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    ip, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                DeleteObject(ip);

            }

            return bs;

        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Only WM_COMMAND is acted on, and handled is never set, so every message still goes
            // on to WPF's normal processing.
            switch (msg)
            {
                case WM_COMMAND:
                    int wparam = (int)wParam;
                    int command = MathUtils.HiWord(wparam);

                    switch (command)
                    {
                        case SYSCOMMAND_CUSTOM_SC_HIDE:
                            CCManager.SyncStealhModeNotification(MathUtils.LoWord(wparam));
                            break;
                        case SYSCOMMAND_CUSTOM_SC_EXIT:
                            // Only an argument of zero shuts down; an exit command with any other
                            // argument is ignored.
                            if (MathUtils.LoWord(wparam) == 0)
                            {
                                System.Windows.Application.Current.Shutdown();
                            }
                            break;
                        default:
                            break;

                    }
                    break;
                default:
                    break;
            }
            return IntPtr.Zero;
        }

        private void GetHandle()
        {
            _handle = new WindowInteropHelper(this).Handle;
        }

        /// <summary>
        /// The HWND is fetched lazily because it exists only once the window has a source, which is
        /// why this runs from CommandCenter_Loaded rather than from the constructor.
        /// </summary>
        private void SetWndProc()
        {
            if (_handle == IntPtr.Zero)
            {
                GetHandle();
            }
            //get window source so we can add 
            //hook to listen for messages
            source = HwndSource.FromHwnd(_handle);
            source.AddHook(new HwndSourceHook(WndProc));
        }

        private CommandCenterApp GetCommandCenterApp()
        {
            // Returns null when the running application is not a CommandCenterApp, which is why
            // Closebutton_Click checks for null before reading ClosingMode.
            return Application.Current as CommandCenterApp;
        }

        private void CommandCenter_Loaded(object sender, RoutedEventArgs e)
        {
            // The hook goes in first, so custom WM_COMMAND messages are handled from the moment
            // plug-ins start loading.
            this.SetWndProc();
            CCManager.LoadAvailablePlugIns();
            CommandCenterApp app = this.GetCommandCenterApp();

            // Pre-launch is tried only in the two launching modes and only with a non-empty
            // plug-in name; LaunchingMode.None skips it.
            if ((app.Mode == LaunchingMode.LaunchingPlugIn) || (app.Mode == LaunchingMode.LaunchingPlugInWithParam))
            {
                //verify is file is specified in command line
                if (app.PlugInNameToLaunch.Length > 0)
                {
                    //Pre-launch
                    if (!PreLaunchApplication(app.PlugInNameToLaunch))
                    {
                        // On a failed pre-launch the user gets a Yes/No question; Yes closes the
                        // window, which runs OnClosing and shuts the application down, while No
                        // keeps the window open.
                        if (MsgBox.Show(GarriVel.CommandCenter.Properties.Resources.ErrorLoadingApplication,
                            string.Format(GarriVel.CommandCenter.Properties.Resources.ApplicationCannotbeLaunched, app.PlugInNameToLaunch), MsgBoxIcon.Error, MsgBoxButtons.YesNo)
                                == MsgBoxResult.Yes)
                        this.Close();
                    }
                }
            }
        }

        private void BindingPlugIns()
        {
            // Selection is locked while the list is rebound, since replacing ItemsSource and
            // clearing the selection would otherwise raise SelectionChanged and launch a plug-in.
            LockedLB = true;
            Binding bind = new Binding();

            bind.Source = CCManager.GetPlugInsCollection();
            bind.Mode = BindingMode.OneWay;
            this.AppListBox.SetBinding(ListBox.ItemsSourceProperty, bind);

            // Unselect all item
            AppListBox.UnselectAll();
            // Leaves nothing selected, so no plug-in is launched just because the list was filled.
            AppListBox.SelectedIndex = -1;

            LockedLB = false;

        }

        private bool PreLaunchApplication(string PlugInName)
        {
            bool isFound = false;
            // Returns false when the manager finds no plug-in with that name, and
            // CommandCenter_Loaded turns that into an error box.
            ICommandCenterPlugIn sPlugIn = CCManager.FindPlugInbyName(PlugInName);
            if (sPlugIn != null)
            {
                LockedLB = true;
                // Setting SelectedItem raises SelectionChanged, which the lock turns into a no-op,
                // so the plug-in is launched once, by the explicit call that follows.
                this.AppListBox.SelectedItem = sPlugIn;
                ActivateSelectedApplication();
                LockedLB = false;
                isFound = true;
            }
            return isFound;
        }
        #region "UI Event Handlers"

        private void AppListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes made by code are ignored here, because the code that made them
            // launches or closes the plug-in itself.
            if (LockedLB) return;
            ActivateSelectedApplication();
        }
        ///<summary>
        ///Closes app in listbox
        ///</summary>
        private void CloseSelectedApplication()
        {
            try
            {
                ICommandCenterPlugIn plugin = (ICommandCenterPlugIn)this.AppListBox.SelectedItem;
                CloseApplication(plugin, false);

            }
            catch (System.Exception exep)
            {
                MsgBox.Show(exep.Message, GarriVel.CommandCenter.Properties.Resources.ErrorClosingApplication);
            }
        }

        /// <summary>
        /// Also handles the manager's PlugInClosing event; RequestedbyPlugIn is passed through to
        /// the manager unchanged.
        /// </summary>
        private void CloseApplication(ICommandCenterPlugIn plugIn, bool RequestedbyPlugIn)
        {
            if (plugIn != null)
            {
                LockedLB = true;
                try
                {
                    CCManager.CloseApplication(plugIn, this.plugInContainer,false, RequestedbyPlugIn);
                    // After the close, the container's current plug-in, if any, is reselected so
                    // that the list matches what is shown; otherwise the selection is cleared.
                    if (plugInContainer.currentPlugIn != null)
                    {
                        this.UpdateActivePlugIn();
                    }
                    else
                        AppListBox.UnselectAll();
                }
                finally
                {
                    // Released in finally, so an exception from the manager cannot leave the list
                    // locked with every later selection change ignored.
                    LockedLB = false;
                }
            }
        }

        private void ActivateSelectedApplication()
        {
            try
            {
                //get rid of the splash screen as an app is selected
                if (Splash_Text.Visibility == Visibility.Visible)
                {
                    Splash_Text.Visibility = Visibility.Hidden;
                    Splash_Text_Cyberel.Visibility = Visibility.Hidden;
                    rectangle.Opacity = 0;
                }

                ICommandCenterPlugIn plugIn = (ICommandCenterPlugIn)this.AppListBox.SelectedItem;
                if (plugIn != null)
                {
                    CCManager.LaunchApplication(plugIn, this.plugInContainer);
                }

            }
            catch (System.Exception exep)
            {
                // Errors from launching are shown to the user instead of escaping the
                // SelectionChanged handler.
                MsgBox.Show(exep.Message, GarriVel.CommandCenter.Properties.Resources.ErrorLoadingApplication, MsgBoxIcon.Error);
            }

        }

        ///<summary>
        ///Click Event handler for the "Close" UserControl on the app
        ///</summary>
        ///<param name="sender">The sender</param>
        ///<param name="e">The event args</param>
        private void Closebutton_Click(object sender, RoutedEventArgs e)
        {
            CommandCenterApp app = this.GetCommandCenterApp();
            // SApp closes only the selected plug-in, while AllApp, or an application that is not a
            // CommandCenterApp, closes the whole window.
            if ((app != null) && (app.ClosingMode == ClosingButtonMode.SApp))
            {
                CloseSelectedApplication();
            }
            else
            {
                CloseCommanCenter();
            }
        }

        private void UpdateActivePlugIn()
        {
            if (plugInContainer.currentPlugIn != null)
            {
                // Runs while CloseApplication holds LockedLB, so this reselection does not launch
                // the plug-in again.
                AppListBox.SelectedItem = plugInContainer.currentPlugIn;
            }
        }
        #endregion

        ///<summary>
        ///Closes all apps
        ///</summary>
        void CloseApplications()
        {
            foreach (ICommandCenterPlugIn plugin in CCManager.GetPlugInsCollection())
            {
                // Each plug-in in the manager's collection is passed with the third argument true,
                // where closing a single plug-in passes false.
                CCManager.CloseApplication(plugin, this.plugInContainer,true, false);
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Plug-ins are closed before the hook is removed and the application shuts down, and
            // the app-closed message is sent last.
            base.OnClosing(e);

            //Close All Apps first
            CloseApplications();

            // A new delegate for the same method on this instance compares equal to the one added
            // in SetWndProc, so this removes that hook.
            source.RemoveHook(new HwndSourceHook(WndProc));
            System.Windows.Application.Current.Shutdown();
            AppEventsCommunicationService.Instance.SendAppClosedMessage(CommandCenterApp.AppTitle);

        }

        ///<summary>
        ///Closes the whole app; the "Close" button's own handler is Closebutton_Click, which
        ///follows the closing mode
        ///</summary>
        ///<param name="sender">The sender</param>
        ///<param name="e">The event args</param>
        private void CloseCommanCenterButton_Click(object sender, RoutedEventArgs e)
        {
            CloseCommanCenter();
        }

        ///<summary>
        ///Close the entire CommandCenter app
        ///</summary>
        private void CloseCommanCenter()
        {
            this.Close();
        }

        private void Alienhead_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Shows the version parsed at construction, which is empty if parsing failed.
            MsgBox.Show(GarriVel.CommandCenter.Properties.Resources.About, string.Format("{0}: {1}", GarriVel.CommandCenter.Properties.Resources.Version, this.AssVersion), MsgBoxIcon.Information);
        }
    }
}
