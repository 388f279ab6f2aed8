using System;
using System.Globalization;
using System.Windows;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using Zalvazo.Interfaces;
using Zalvazo.ProfileEvents;

using Zalvazo.File;
using Zalvazo.Devices;
using Zalvazo.DeviceSeeds;
using Zalvazo.Helpers;
using Zalvazo.Localization;
using Zalvazo.ProfileEditor_Control;
using Zalvazo.CustomArgs;
using Zalvazo.Internet;  // for launching websites.

namespace SmartTechnology
{

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public sealed partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Created in ProfileEditor_Initialized; null until then, which is why the visibility,
        /// activation and template handlers test it before use.
        /// </summary>
        MainForm m_mainForm;            // managed ProfileEditor
        WindowRestore m_windowRestore;  // restores window size and location to last state
        List<Seed> m_seeds;             // list of supported devices for combo box
        Guid m_defaultAlias;            // alias of controller we initialize with
        Guid m_defaultBalias;           // balias of controller we initialize with
        Device m_connectedDevice;       // connected device
        IApplicationView m_mainView;    // view provided by controller ProfileEditor.dll
        System.Windows.SplashScreen m_splashScreen;
        string m_controllerOverride;
        ProfileEventsClass m_profileEvents;

        Guid m_linkAlias = Guid.Empty;
        Guid m_linkBalias = Guid.Empty;

        /// <summary>
        /// Backing field for m_driverVersion; the property setter refreshes the view's driver text
        /// on every assignment, so write through the property when the display should follow.
        /// </summary>
        private VersionInfo m_dv;
        private VersionInfo m_driverVersion {
            get { return m_dv; }
            set { m_dv = value; this.UpdateDriverVersion(); }
        }

        /// <summary>
        /// The splash is shown and the UI culture forced to "en" before InitializeComponent, so
        /// anything built during XAML load sees English until WindowRestore reads the stored
        /// culture.
        /// </summary>
        public MainWindow()
        {
            m_splashScreen = new System.Windows.SplashScreen("SplashScreen.png");
            m_splashScreen.Show(true);

            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
            // Must run before InitializeComponent: ProfileEditor_Initialized fires during XAML
            // load and branches on m_controllerOverride.
            ProcessCmdLineArgs();

            m_profileEvents = new ProfileEventsClass();
            // Published before InitializeComponent because ProfileEditor_Initialized registers
            // handlers on EventsInstance.Events during XAML load.
            EventsInstance.Events = m_profileEvents;

            InitializeComponent();

            // track visibility, for changes in active tabs
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(MainWindow_IsVisibleChanged);

            // needed for maximizing window
            SourceInitialized += new EventHandler(win_SourceInitialized);

            // Step 9 associate the handler to the button-click event
            ContextMenu_Close.Click += new RoutedEventHandler(this.CloseButton_Clicked);
            ContextMenu_Maximize.Click += new RoutedEventHandler(this.MaximizeButton_Clicked);
            ContextMenu_Minimize.Click += new RoutedEventHandler(this.MinimizeButton_Clicked);
        }

        /// <summary>
        /// Closing the splash can throw if it has already gone, so the error is swallowed; Close
        /// still runs Window_Closing, which may cancel the close.
        /// </summary>
        private void CloseSmartTechnology() {
            if (m_splashScreen != null) {
                try { m_splashScreen.Close(new TimeSpan(0, 0, 1)); } catch (Exception) {}
            }
            this.Close();
        }

        /// <summary>
        /// Only the last "-d" argument wins; "-dfoo" gives "foo" and a bare "-d" gives an empty
        /// string, which is treated as no override.
        /// </summary>
        private void ProcessCmdLineArgs()
        {
            string[] sCmdLine = Environment.GetCommandLineArgs();

            string s;
            for (int i = 0; i < sCmdLine.Length; i++)
            {
                s = sCmdLine[i];
                if (s.StartsWith("-d", StringComparison.Ordinal))     // test app overriding controller to look at
                    m_controllerOverride = s.Remove(0, 2);
            }
        }

        /// <summary>
        /// Allows this window to be maximized, see comments in MaximizeWindow.cs for details
        /// </summary>
        private void win_SourceInitialized(object sender, EventArgs e)
        {

            MaximiseWindow.InstallWndProcHook();
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            try
            {
                // Reads stored size, position, state and UI culture; the 700 by 700 size and the
                // current Left and Top are the fallbacks when nothing usable is stored.
                m_windowRestore = new WindowRestore("Software\\Zalvazo\\ProfileEditor", this, 700, 700, (int)this.Left, (int)this.Top, this.WindowState);
                
                // send language changed event double check that languages are set?
                if (EventsInstance.Events != null)
                    EventsInstance.Events.LanguageChanged.Broadcast(new NoArgs());
            }
            catch (Exception exception)
            {
                // Failures here are only logged, so m_windowRestore can stay null and
                // Window_Closing then skips saving.
                this.PR("Window_SourceInitialized: " + exception.Message);
            }
        }
        private void ProfileEditor_Initialized(object sender, EventArgs e)
        {
            // With an override none of the seed, device or HID handlers are registered, so
            // plugging or removing hardware will not change the view.
            if (String.IsNullOrEmpty(m_controllerOverride))
            {
                // subscribe to seed change event
                EventsInstance.Events.SeedChanged.Register(new Zalvazo.Interfaces.Handler<SeedChangedArgs>(Handler_SeedChanged));
                
                // subscribe to language change event
                EventsInstance.Events.LanguageChanged.Register(new Zalvazo.Interfaces.Handler<NoArgs>(Handler_LanguageChanged));

                // register notification of usb device added/removed - used to update selection of device
                EventsInstance.Events.HidDevicePluggedIn.Register(new Zalvazo.Interfaces.Handler<DeviceChangeEventArgs>(this.Handler_HidDevicePluggedIn));
                EventsInstance.Events.HidDeviceRemoved.Register(new Zalvazo.Interfaces.Handler<DeviceChangeEventArgs>(this.Handler_HidDeviceRemoved));

                // subscribe to device connected change event
                EventsInstance.Events.DeviceChanged.Register(new Handler<DeviceChangedArgs>(Handler_DeviceChanged));
            }


            
            // NOTE: m_mainForm will be a control embedded inside each controller specific UserControl (such that each control will have an embedded USER control)
            m_mainForm = new MainForm();

            // give front end access to FoA events
            m_mainForm.InitEvents(m_profileEvents);

            // use containment, embed profile editor in windows form
            this.ProfileEditor.Child = m_mainForm;
            // CreateControl forces the handle now; Window_Closing returns early without
            // AskForClose when the handle is missing.
            m_mainForm.Font = System.Drawing.SystemFonts.DefaultFont;
                            
            // for some reason a handle is being created for profileDocument, and because of this we will have 2 routed profile events subscribed from the same control, leak like hell?
            // switch it so only this one creates the handle
            m_mainForm.CreateControl();

            // allow no controller hardware - useful for testing; needs m_mainForm's document
            if (!String.IsNullOrEmpty(m_controllerOverride))
                LoadControllerDLL(m_controllerOverride);
        }

        /// <summary>
        /// IsVisibleChanged is only fired when a visual element is visible, but the state of this elements parent/grandparent should be checked.
        /// </summary>
        void MainWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Closing hides the profile views whenever the window is hidden or minimised.
            if (m_mainForm != null)
                m_mainForm.ViewsVisible = this.IsVisible;                       // will catch when app is minimized
        }
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // reactivate hid control input
            if (m_mainForm != null)
                m_mainForm.ActiveHidControlInput();
        }
        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);

            // deactivate hid control input
            if (m_mainForm != null)
                m_mainForm.DeactivateHidControlInput();
        }

        /// <summary>
        /// Here we can be the window has set everything up, and allow the init code in forms to run.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Views start hidden; ProgrammingVisible_Changed turns them back on when the
            // programming area becomes visible.
            if (m_mainForm != null)
                m_mainForm.ViewsVisible = false;

            ApplyLocalizationStrings();
        }

        /// <summary>
        /// Allows a change in language to be applied to the current UI culture.
        /// </summary>
        private void support_Languages_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            System.Windows.Controls.ComboBox comboBox = sender as System.Windows.Controls.ComboBox;
            if (comboBox == null)
                return;

            // A SelectedValue that is not a CultureInfo yields null here.
            Thread.CurrentThread.CurrentUICulture = comboBox.SelectedValue as CultureInfo;

            // fire language changed event
            EventsInstance.Events.LanguageChanged.Broadcast(new NoArgs());
        }

        private void CloseButton_Clicked(object sender, EventArgs e)
        {
            this.CloseSmartTechnology();
        }
        private void MinimizeButton_Clicked(object sender, EventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }
        private void MaximizeButton_Clicked(object sender, EventArgs e)
        {
            System.Windows.WindowState state = this.WindowState;            // get current window state

            // determine state to set window to...
            switch (state)
            {
                // Any state other than Maximized, including Minimized, maximises.
                case System.Windows.WindowState.Maximized:
                    this.WindowState = System.Windows.WindowState.Normal;
                    break;
                default:
                    this.WindowState = System.Windows.WindowState.Maximized;
                    break;
            }

        }

        private void ApplyLocalizationStrings()
        {
            UpdateDriverVersion();
            UpdateSoftwareVersion();
        }

        /// <summary>
        /// Picks the device for a seed in priority order: command-line link device, then the
        /// current default controller, then the suggested link name, then any plugged-in device
        /// with the seed's balias. Every path broadcasts DeviceChanged, even with a null device,
        /// which reaches Handler_DeviceChanged.
        /// </summary>
        private Device SetDevice(Seed seed, string suggestedLinkName)
        {
            // calculate the device to connect to
            Device dev = null;

            // Step 8 calculate device to connect to
            Guid alias = Guid.Empty, defAlias = Guid.Empty, suggest = Guid.Empty;

            // have we passed in a linux device as a parameter, strip alias, and balias?
            if (false == String.IsNullOrEmpty(Seeds.Instance.CmdLineLink))
            {
                // The command-line aliases are parsed once and kept for the rest of the session.
                if (0 == m_linkAlias.CompareTo(Guid.Empty)) {    // if guids not already set
                    m_linkAlias = TorontoDevice.GetAlias(Seeds.Instance.CmdLineLink);
                    m_linkBalias = TorontoDevice.GetBalias(Seeds.Instance.CmdLineLink);
                }
            }

            // if seed is twitchy connected (screwed down), search for an actual plugged in Twitchy device, not just logically connected
            // only need to do it on first initialisation of the linux linked device
            if (seed.Guid == m_linkBalias)
            {
                Guid linkAlias = Guid.Empty;
                linkAlias = TorontoDevice.GetAlias(Seeds.Instance.CmdLineLink);
                // A non-empty alias means the command-line link is matched by exact link name,
                // case-insensitively; otherwise the stored alias is searched among plugged-in
                // devices.
                if (linkAlias != Guid.Empty)        // knows abot Irid, Twitchy windows just seems to pass through dummy Guid.Empty when device selected as a param
                {
                    foreach (Device devw in Seeds.Instance.DeviceList.Devices)
                    {
                        if (String.Compare(devw.LinkName, Seeds.Instance.CmdLineLink, true) == 0)
                        {
                            dev = devw;
                            break;
                        }
                    }
                }
                else
                {
                    dev = Seeds.Instance.FindPluggedInDeviceWithAlias(m_linkAlias);   // find the twitchy alias #, with x device number that we want to attach to fronst end
                }

                EventsInstance.Events.DeviceChanged.Broadcast(new DeviceChangedArgs(dev));
                return dev;
            }



            // if device not connected (by cmd line), fall through here - if we're on a linux run with a linux controller
            if (dev == null)
            {
                // no device, no default set, maybe default seed, or 'First run'
                if (String.IsNullOrEmpty(suggestedLinkName) == false)
                {
                    defAlias = TorontoDevice.GetAlias(suggestedLinkName);
                    suggest = TorontoDevice.GetBalias(suggestedLinkName);
                }
            }

            // if no dev calculated above
            if (dev == null)
            {
                // devices - connected device - does it support this seed, then connect. this is done in detection code in seed class
                if (seed.Guid == m_defaultBalias)
                {
                    // If the connected device is the one being reported, as on removal, it is
                    // dropped so that a different plugged-in device can be found.
                    if (m_connectedDevice != null)
                    {
                        if (String.Compare(m_connectedDevice.LinkName, suggestedLinkName, true) == 0)
                            m_connectedDevice = null;
                        else
                            dev = m_connectedDevice;
                    }

                    // availible but not connected
                    if (dev == null)
                    {
                        if (seed.Guid == suggest)
                        {
                            dev = Seeds.Instance.FindDeviceWithLinkName(suggestedLinkName);
                            // The alias values assigned in this method are never read afterwards.
                            alias = defAlias;
                        }
                    }

                    if (dev == null)
                        dev = Seeds.Instance.FindPluggedInDeviceWithAlias(m_defaultAlias);

                    if (dev == null)
                        alias = m_defaultAlias;

                    EventsInstance.Events.DeviceChanged.Broadcast(new DeviceChangedArgs(dev));
                    return dev;
                }
            }


            // Reached only for seeds that are neither the link seed nor the current default seed.
            if (dev == null)
            {
                if (seed.Guid == suggest)                                   // fall through to here when there is no m_connectedDevice currently set
                    dev = Seeds.Instance.FindDeviceWithLinkName(suggestedLinkName);

                if (dev == null)
                    dev = Seeds.Instance.FindPluggedInDeviceWithBalias(seed.Guid);
            }

            EventsInstance.Events.DeviceChanged.Broadcast(new DeviceChangedArgs(dev));

            return dev;
        }
        private bool LoadControllerDLL(string file)
        {
            bool result = false;
            // A device interface of null makes the three-argument overload show an error box and
            // close the app.
            IProfileDevice device = GetDeviceInterface(file);

            result = LoadControllerDLL(device, string.Empty);

            if (!result)
                PR("LoadControllerDLL: Failed to get ApplicationView for - " + file);

            return result;
        }
        private bool LoadControllerDLL(Guid balias, Guid alias)
        {
            bool result = false;
            IProfileDevice device;
            string sAlias;

            device = GetDeviceInterface(balias);
            sAlias = alias.ToString();

            result = LoadControllerDLL(device, sAlias);

            if (result)
                m_mainForm.ShowController(balias, alias);
            else
                PR("LoadControllerDLL: Failed to get ApplicationView for - " + balias + " - " + alias);

            return result;
        }
        private bool LoadControllerDLL(IProfileDevice device, string skinId)
        {
            bool result = false;

            if (device == null)
            {
                System.Windows.MessageBox.Show("The Smart Technology profile editor has failed to start correctly. The most common cause for this problem is missing files. Please check your installation.");
                this.CloseSmartTechnology();
                return false;
            }

            IApplicationView view = null;
            try
            {
                // Exceptions from the device library are logged and handled as a missing view, so
                // the caller gets false.
                view = device.ApplicationView(skinId);  // we have the Skin Id get the interface
            }
            catch (Exception exception)
            {
                PR("LoadControllerDLL: Failed to get ApplicationView for skinId - " + skinId);
                PR(exception.ToString());
            }


            if (view == null)
                return false;

                

            // Step 5 release the old reference if it exists
            if (m_mainView != null)
                m_mainView.Uninitialize();

            // Step 7 populate list of devices
            m_mainView = view;
            if (m_mainView != null)
            {
                m_mainView.SeedList = m_seeds;

                // Step 19 subscribe to buttons on controller userControl
                m_mainView.Close_Clicked += new EventHandler(this.CloseButton_Clicked);
                m_mainView.Maximize_Clicked += new EventHandler(this.MaximizeButton_Clicked);
                m_mainView.Minimize_Clicked += new EventHandler(this.MinimizeButton_Clicked);
                m_mainView.ContactUs_Clicked += this.ContactUs_Clicked;
                m_mainView.DownloadProfiles_Clicked += this.DownloadProfiles_Clicked;
                m_mainView.DownloadSoftware_Clicked += this.DownloadSoftware_Clicked;
                m_mainView.ViewManual_Clicked += this.ShowManual_Click;
                m_mainView.ShowTips_Clicked += this.ShowStartupTipsPage_Click;
                m_mainView.ProgrammingVisible_Changed += this.ProgrammingVisible_Changed;

                // Step 18 pass document to controller
                m_mainView.Initialize(m_mainForm.ProfileDocument.CurrentController, m_mainForm.ProfileDocument.CurrentProfile);

                // Step 21 now that the viewer has room for the embedded profile editor set the parent of the managed control to the viewers profile editor
                if (m_mainForm != null && m_mainView.ProfileEditor != null)
                {
                    m_mainForm.ViewsVisible = false;                // may lose focus?
                    // Moving m_mainForm into the view's host takes it out of the window's own
                    // host; both hosts are cleared from LayoutRoot next.
                    m_mainView.ProfileEditor.Child = m_mainForm;
                }

                // put the requested view in the window
                LayoutRoot.Children.Clear();
                // If the view is not a UserControl, the cast gives null and is added as a null
                // child.
                LayoutRoot.Children.Add(m_mainView as System.Windows.Controls.UserControl);

                result = true;
            }
            else
            {
                PR("LoadControllerDll: Failed to grab an application view");
            }

            UpdateDriverVersion();
            UpdateSoftwareVersion();

            return result;
        }

        private void ProgrammingVisible_Changed(object sender, EventArgs e)
        {
            // cast sender to a UIElement, and see if it is visible
            System.Windows.UIElement control = sender as System.Windows.UIElement;
            if (control != null)
                m_mainForm.ViewsVisible = control.IsVisible;
            else
                m_mainForm.ViewsVisible = true;
        }

        private void Handler_SeedChanged(SeedChangedArgs args)
        {
            // Clearing the defaults makes SetDevice skip the default-controller branch and search
            // by the new seed's balias instead.
            m_connectedDevice = null;
            m_defaultAlias = Guid.Empty;
            m_defaultBalias = Guid.Empty;
            this.SetDevice(args.Seed, string.Empty);
        }
        private void Handler_DeviceChanged(DeviceChangedArgs args)
        {
            String linkName = null;

            if (args.Device == null)
            {
                // Assigning through the property already refreshes the driver text, so the call
                // below repeats that refresh.
                m_driverVersion = null;
                m_connectedDevice = null;
                this.UpdateDriverVersion();

                // The view is reloaded only when the current seed differs from the default
                // controller's seed; the command-line alias is used as the skin only for the
                // linked seed.
                if (Seeds.Instance.CurBalias != m_defaultBalias) {
                    Guid guid = Guid.Empty;
                    if (m_linkBalias != Guid.Empty) {
                        if (m_linkBalias == Seeds.Instance.CurBalias)
                            guid = m_linkAlias;
                    }

                    this.LoadControllerDLL(Seeds.Instance.CurSeed.Guid, guid);
                }
            }
            else
            {
                linkName = args.Device.LinkName;
                Guid alias = TorontoDevice.GetAlias(linkName);

                m_driverVersion = TorontoDevice.GetDriverVersion(linkName);
                m_connectedDevice = Seeds.Instance.FindDeviceWithLinkName(linkName);

                // if alias changed - this might happen on linux, reload dll with correct skin and profile
                if (alias != m_defaultAlias)
                    this.LoadControllerDLL(Seeds.Instance.CurSeed.Guid, alias);

                if (m_connectedDevice != null)
                {
                    m_defaultAlias = TorontoDevice.GetAlias(m_connectedDevice.LinkName);
                    m_defaultBalias = TorontoDevice.GetBalias(m_connectedDevice.LinkName);
                }
            }
        }
        private void Handler_HidDevicePluggedIn(DeviceChangeEventArgs args)
        {
            this.SetDevice(Seeds.Instance.CurSeed, args.Device.LinkName);
        }
        private void Handler_HidDeviceRemoved(DeviceChangeEventArgs args)
        {
            // When a device is connected, removal of any other device is ignored; with none
            // connected, every removal triggers a new search.
            if (m_connectedDevice != null)
                if (String.Compare(args.Device.LinkName, m_connectedDevice.LinkName, true) != 0)
                    return;

            this.SetDevice(Seeds.Instance.CurSeed, args.Device.LinkName);
        }

        private void UpdateDriverVersion()
        {
            if (m_mainView != null)
            {
                if (m_driverVersion == null)
                {
                    m_mainView.DriverVersionString = Pr0fileEditorForms.Localize.DriverNotLoaded ?? "";
                }
                else
                {
                    m_mainView.DriverVersionString = Pr0fileEditorForms.Localize.DriverVersion + " - " + m_driverVersion.ToString();
                }
            }
        }
        private void UpdateSoftwareVersion()
        {
            if (m_mainView != null)
            {
                Version version = Assembly.GetExecutingAssembly().GetName().Version;

                // When the SoftwareVersion resource is missing, the old text is kept unchanged.
                m_mainView.SoftwareVersionString = Pr0fileEditorForms.Localize.SoftwareVersion != null ? Pr0fileEditorForms.Localize.SoftwareVersion + " - " + version.ToString() : m_mainView.SoftwareVersionString;
            }
        }

        private void Handler_LanguageChanged(NoArgs args)
        {
            ApplyLocalizationStrings();
        }

        private IProfileDevice GetDeviceInterface(Guid balias)
        {
            IProfileDevice device = null;
            string file = Filenames.MakeDeviceDLLFilename(balias);
            string dfault = Filenames.MakeDeviceDLLFilename("Default");

            // Falls back to the "default" device library when the balias-specific file is missing
            // or yields no IProfileDevice.
            if (System.IO.File.Exists(file))
                device = GeneralHelpers.GrabInterface(file, "IProfileDevice") as IProfileDevice;

            if (device == null) {
                if (System.IO.File.Exists(dfault))
                    device = GeneralHelpers.GrabInterface(dfault, "IProfileDevice") as IProfileDevice;
            }

            return device;
        }
        private IProfileDevice GetDeviceInterface(string file)
        {
            IProfileDevice device = null;
            string filename = Filenames.MakeDeviceDLLFilename(file);

            if (System.IO.File.Exists(filename))
                device = GeneralHelpers.GrabInterface(filename, "IProfileDevice") as IProfileDevice;

            return device;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // dont close till managed code tidies up
            if (m_mainForm != null)
            {
                
                // Without a handle the close goes ahead unconfirmed, and window placement is not
                // saved either.
                if (!m_mainForm.IsHandleCreated)        // if no handle created, then about to bomb at AskForClose
                    return;

                // A refusal in AskForClose cancels the close and also skips saving placement.
                if (m_mainForm.AskForClose() == false)
                    e.Cancel = true;
            }

            if (m_windowRestore != null)
                m_windowRestore.Save();
        }

        // if this is too early, then the splash gets moved and iETO will not load if 
        // the skin has the alignment set to be right, in which case when splash is moved iEto will fail to align itself properly?
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs before the exit checks so that m_seeds exists before any view is loaded.
            populateProductList();

            // for some test apps we don't have splash screen
            if (m_splashScreen != null)
            {
                try { m_splashScreen.Close(new TimeSpan(0, 0, 0, 0, 850)); m_splashScreen = null; } catch (Exception) {}
            }

            // An index of -1 means there is no current seed, so the app logs and quits.
            if (Seeds.Instance.CurIndex == -1)
            {
                this.PR("Window_Loaded: Exiting because Seeds.Instance,CurIndex == -1");
                this.CloseSmartTechnology();
            }
            else if (Seeds.Instance.CurSeedPluggedIn == false) {
                // Without an override, a first seed that is not plugged in and no seed list to
                // choose from shows NoControllersFound and then closes.
                if (m_controllerOverride == null)
                {
                    if (Seeds.Instance.CurIndex == 0) {     // pulling the data from a file containing available devices
                        if (Seeds.Instance.ShowSeedList == false)
                        {
                            NoControllersFound form = new NoControllersFound();
                            form.ShowDialog();
                            this.CloseSmartTechnology();
                        }
                    }
                }
            }
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);

            // Do not show start up page on Jetfighter
            bool showStartupPage = true;
            Guid balias = Seeds.Instance.CurBalias;
            // The startup page is skipped for these two bootstrap aliases.
            if (balias.Equals(new Guid("49a934cf-79af-4ad0-8971-84735cec20e1")))
                showStartupPage = false;
            if (balias.Equals(new Guid("c265e53d-8e01-4623-82df-a6f16047a580")))
                showStartupPage = false;

            if (showStartupPage) {
                StartupPage startup = new StartupPage();
                if (startup.ShowStartupPage)
                    startup.Show();
            }
        }

        private void populateProductList()
        {
            Seeds seedCollection = Seeds.Instance;

            // seeds collection contains seeds = device name, guid, missing, skin id....
            m_seeds = new List<Seed>();
            foreach (Seed seed in seedCollection)
                m_seeds.Add(seed);

            // set event that causes the populate of the change collection box after seeds have been loaded
            if (m_mainView != null)
                m_mainView.SeedList = m_seeds;
        }

        private void ContactUs_Clicked(object sender, ContactUsArgs e)
        {

            // The second argument is passed as the fallback when the event supplies no url.
            Url.Launch(e.url, "http://www.zalvazo.com/uk/info/contact.htm");
        }
        private void DownloadProfiles_Clicked(object sender, DownloadProfilesArgs e)
        {

            Url.Launch(e.url, "http://www.zalvazo.com/uk/down/profiles.htm");
        }
        private void DownloadSoftware_Clicked(object sender, DownloadSoftwareArgs e)
        {

            Url.Launch(e.url, "http://www.zalvazo.com/uk/down/drivers.php");
        }
        private void ShowManual_Click(object sender, ViewManualArgs e)
        {
            bool result = false;

            result = Url.Launch(e.url, e.htmlFile);
            // When the manual link cannot be launched, the localised manual file in the local
            // manuals folder is opened instead.
            if (!result)
            {
                string manualDirectory = Zalvazo.Folders.Manuals;
                string fileLocation = manualDirectory + Pr0fileEditorForms.Localize.Manual;

                Url.Launch(fileLocation, null);
            }
        }
        private void ShowStartupTipsPage_Click(object sender, EventArgs e)
        {
            StartupPage page = new StartupPage();
            page.Show();
        }

        /// <summary>
        /// This all allows dragging of borderless window
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so the state is checked first.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                this.DragMove();
        }

        private void PR(string message)
        {
            System.Console.WriteLine("SmartTechnology: " + message);
        }
    }

    /// <summary>
    /// Stores and restores window placement and UI culture under the given registry key.
    /// </summary>
    internal class WindowRestore
    {
        private Window fWindow;
        private string sRegKey;

        public WindowRestore() { }
        public WindowRestore(string FromRegistryKey, Window Window, int width, int height, int left, int top, WindowState DefaultState)
        {
            Restore(FromRegistryKey, Window, width, height, left, top, DefaultState);
        }

        public void Restore(string FromRegistryKey, Window Window, int width, int height, int left, int top, WindowState DefaultState)
        {
            sRegKey = FromRegistryKey;
            fWindow = Window;

            // some defaults
            int Width = width;
            int Height = height;
            int Left = left;
            int Top = top;
            WindowState State = DefaultState;

            int culture = 0;

            // load
            Microsoft.Win32.RegistryKey key = Zalvazo.Registry.OpenKey(sRegKey, false);
            int restLeft = 0;
            int restTop = 0;
            int restWidth = 0;
            int restHeight = 0;
            int restState = 0;

            if (key != null)
            {
                // Position and size are each applied only when both of their values are read.
                if (Zalvazo.Registry.GetInt(key, "PosX", ref restLeft))
                    if (Zalvazo.Registry.GetInt(key, "PosY", ref restTop))
                    {
                        Left = restLeft;
                        Top = restTop;
                    }

                if (Zalvazo.Registry.GetInt(key, "Width", ref restWidth))
                    if (Zalvazo.Registry.GetInt(key, "Height", ref restHeight))
                    {
                        Width = restWidth;
                        Height = restHeight;
                    }

                if (Zalvazo.Registry.GetInt(key, "State", ref restState))
                {
                    // The stored integer is cast without range checking.
                    State = (WindowState)restState;
                }

                // The culture is reset to "en", and a stored LCID is used only when it matches one
                // of the supported languages.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                if (Zalvazo.Registry.GetInt(key, "Culture", ref culture))
                {
                    var languages = Language.SupportedLanguages();

                    foreach (LanguageInfo linfo in languages)
                    {
                        CultureInfo cinfo = (CultureInfo)linfo;
                        if (culture == cinfo.LCID)
                        {
                            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
                            break;
                        }
                    }
                }
            }


            // establish window area
            Rectangle displayArea = new Rectangle(0, 0, 0, 0);
            foreach (Screen monitor in Screen.AllScreens)
            {
                displayArea.Width += monitor.Bounds.Width;
                if (displayArea.Height < monitor.Bounds.Height)
                    displayArea.Height = monitor.Bounds.Height;

                if (displayArea.X > monitor.Bounds.X)
                    displayArea.X = monitor.Bounds.X;

                if (displayArea.Y > monitor.Bounds.Y)
                    displayArea.Y = monitor.Bounds.Y;
            }

            // make sure the stored size is valid
            if (Height < height)
                Height = height;

            if (Width < width)
                Width = width;

            // see if we should use the stored size because it is suitable
            Rectangle storedArea = new Rectangle(Left, Top, Width, Height);
            // If the stored rectangle does not fit inside the display area, every default is used,
            // including the default state, not just the size.
            if (displayArea.Contains(storedArea) == true)
                SetWindow(Window, Width, Height, Left, Top, State);
            else
                SetWindow(Window, width, height, left, top, DefaultState);
        }

        public void Save()
        {
            if (fWindow == null)
                return;

            if (String.IsNullOrEmpty(sRegKey))
                return;

            Save(sRegKey, fWindow);
        }

        public static void Save(string Key, Window Window)
        {
            Microsoft.Win32.RegistryKey key = Zalvazo.Registry.OpenKey(Key, true);
            if (key == null)
                return;

            // Values are truncated to int; the culture is saved by its LCID.
            key.SetValue("PosX", (int)(Window.Left));
            key.SetValue("PosY", (int)(Window.Top));
            key.SetValue("Width", (int)(Window.Width));
            key.SetValue("Height", (int)(Window.Height));
            key.SetValue("State", (int)(Window.WindowState));

            key.SetValue("Culture", (int)(Thread.CurrentThread.CurrentUICulture.LCID));

            key.Flush();
        }

        public static void SetWindow(Window Window, int SetWidth, int SetHeight, int SetLeft, int SetTop, WindowState SetState)
        {
            // Size and position are set before the state, so that placement applies to the
            // normal-state bounds.
            Window.Width  = SetWidth;
            Window.Height = SetHeight;
            Window.Left = SetLeft;
            Window.Top = SetTop;
            Window.WindowState = SetState;
        }
    }
}
