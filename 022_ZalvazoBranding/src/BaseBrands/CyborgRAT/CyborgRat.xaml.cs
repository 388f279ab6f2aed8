/*
 * Implements the CyborgRAT-branded WPF shell: version labels, product list, settings and
 * programming tabs, support buttons and a battery gauge. It forwards window and support clicks to
 * the host as events. Global language and device events re-apply localized strings and restart
 * battery polling. ReadBatteryCapacity polls the plugged-in device on a background thread and
 * marshals each changed reading back to the UI thread. CyborgRat then writes that reading into the
 * Battery indicator. The host constructs the control, then WPF calls OnApplyTemplate, and
 * Uninitialize detaches the handlers and stops polling.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Resources;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Threading;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Globalization;
using Zalvazo.Interfaces;
using Zalvazo.Helpers;
using Zalvazo.WPF_ControlLib;
using Zalvazo.Localization;
using Pr0fileEditorForms;
using Zalvazo.DeviceSeeds;
using Zalvazo.CustomArgs;
using Zalvazo.Devices;
using Zalvazo.Exceptions;

namespace Zalvazo.Branding.BaseBrands.CyborgRAT
{
    public partial class CyborgRat : UserControl, IBrand, IApplicationView
    {
        /// <summary>
        /// The one active battery poller, or null when no device is open or opening failed; it is
        /// always stopped before being replaced or dropped.
        /// </summary>
        private ReadBatteryCapacity m_readBatteryCapacity;

        /// <summary>
        /// Milliseconds between battery reads, passed to each ReadBatteryCapacity; it overrides
        /// that class's own 1000 ms default.
        /// </summary>
        private int m_batteryPollInterval = 500;

        string m_driverString;

        public string DriverVersionString
        {
            get { return m_driverString; }
            // The same text is shown on both the home and support pages, so both labels are
            // updated together.
            set
            {
                m_driverString = value;
                home_DriverVersion.Content = m_driverString;
                support_DriverVersion.Content = m_driverString;
            }
        }

        string m_softwareString;

        public string SoftwareVersionString
        {
            get { return m_softwareString; }
            set
            {
                m_softwareString = value;
                home_SoftwareVersion.Content = m_softwareString;
                support_SoftwareVersion.Content = m_softwareString;
            }
        }

        List<Seed> m_seedList;

        public List<Seed> SeedList
        {
            get { return m_seedList; }
            // Assigning a list rebinds the product list at once; the selection is then restored
            // from Seeds.Instance.CurSeed.
            set 
            { 
                m_seedList = value;
                populateProductList(); 
            }
        }

        public WindowsFormsHost ProfileEditor
        {
            get { return ProfileEditorHost; }
        }

        List<CultureInfo> m_languageList;

        public List<CultureInfo> LanguageList
        {
            set { m_languageList = value; }
            get { return m_languageList; }
        }

        public Image ProductImage1 { get { return home_ProductImage; } set { home_ProductImage = value; } }
        public Image ProductImage2 { get { return support_ProductImage; } set { support_ProductImage = value; } }
        public Label ProductTitle { get { return home_ProductTitle; } set { home_ProductTitle = value; } }
        IWPFSettingsPage m_settingsPage;

        public IWPFSettingsPage SettingsPage
        {
            // A null page also collapses the Settings tab, so no empty tab is left in the
            // navigation bar.
            set
            {
                m_settingsPage = value;
                Settings.Content = m_settingsPage;
                if (m_settingsPage != null)
                {
                    Settings.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    Settings.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            get
            {
                return m_settingsPage;
            }
        }

        UserControl m_name;

        public UserControl ProductName
        {
            get { return m_name; }
            // The previous control is removed from productSelection before the new one is added,
            // so the panel holds at most one product-name control. Assigning the same instance
            // again removes it and re-adds it.
            set
            {
                if (m_name != null)
                {
                    productSelection.Children.Remove(m_name);
                }
                if (value != null)
                {
                    productSelection.Children.Add(value);
                }
                m_name = value;
            }
        }
        public event EventHandler Close_Clicked;
        public event EventHandler Maximize_Clicked;
        public event EventHandler Minimize_Clicked;
        public event EventHandler ShowTips_Clicked;
        public event DownloadProfilesEventHandler DownloadProfiles_Clicked;
        public event DownloadSoftwareEventHandler DownloadSoftware_Clicked;
        public event ViewManualEventHandler ViewManual_Clicked;
        public event ContactUsEventHandler ContactUs_Clicked;
        public event EventHandler ProgrammingVisible_Changed;

        public WPF_ControlLib.BatteryChargeIndicator BatteryCharge
        {
            get
            {
                return Battery;
            }
        }

        /// <summary>
        /// Shows the battery gauge (wireless mice); false hides it and keeps its layout space.
        /// </summary>
        public bool UseBattery
        {
            get { return Battery.Visibility == System.Windows.Visibility.Visible; }
            set { Battery.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden; }
        }

        /// <summary>
        /// Registers for language and device events right away; they stay registered until
        /// Uninitialize is called.
        /// </summary>
        public CyborgRat(String skinID)
        {
            InitializeComponent();
            ProfileEventsRegister();

            // The gauge starts visible at 0 only when skinID equals this fixed GUID, compared
            // case-insensitively; every other skin hides it but keeps its layout space.
            if (String.Compare(skinID, "ad4560db-1749-405c-a571-b09790fd7fc4", true) == 0)
            {
                Battery.Visibility = System.Windows.Visibility.Visible;
                Battery.Value = 0;
            }
            else
            {
                Battery.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        public void Initialize(BraveRia.Schema.SD.Controller Controller, BraveRia.Schema.SD.Profile Profile)
        {
            // not required
        }

        /// <summary>
        /// Tears down in the reverse order of setup: the settings page, then the global event
        /// handlers, then the list handler added in OnApplyTemplate, and finally the poller thread.
        /// Stop only clears the run flag, so the thread ends after its current sleep.
        /// </summary>
        public void Uninitialize()
        {
            if (m_settingsPage != null)
            {
                m_settingsPage.Uninitialize();
                SettingsPage = null;
            }
            ProfileEventsUnregister();
            home_ProductList.SelectionChanged -= new SelectionChangedEventHandler(home_ProductList_SelectionChanged);

            if (m_readBatteryCapacity != null)
            {
                m_readBatteryCapacity.Stop();
            }
        }

        void ProfileEventsRegister()
        {
            ProfileEvents.EventsInstance.Events.LanguageChanged.Register(new Zalvazo.Interfaces.Handler<NoArgs>(Handler_LanguageChanged));
            ProfileEvents.EventsInstance.Events.DeviceChanged.Register(new Zalvazo.Interfaces.Handler<DeviceChangedArgs>(Handler_DeviceChanged));
        }

        void ProfileEventsUnregister()
        {
            ProfileEvents.EventsInstance.Events.LanguageChanged.Unregister(new Zalvazo.Interfaces.Handler<NoArgs>(Handler_LanguageChanged));
            ProfileEvents.EventsInstance.Events.DeviceChanged.Unregister(new Zalvazo.Interfaces.Handler<DeviceChangedArgs>(Handler_DeviceChanged));
        }

        void Handler_LanguageChanged(NoArgs args)
        {
            ApplyLocalizationStrings();
        }

        /// <summary>
        /// Stops and drops any running poller first, so two threads never feed the gauge. A null
        /// device means the device was removed, so the gauge is reset to 0 and disabled.
        /// </summary>
        void Handler_DeviceChanged(DeviceChangedArgs args)
        {
            if (m_readBatteryCapacity != null)
            {
                m_readBatteryCapacity.Stop();
                m_readBatteryCapacity = null;
            }
            if (args.Device == null)
            {
                Battery.Value = 0;
                Battery.IsEnabled = false;
                return;
            }

            StartBatteryChargeIndicator(args.Device.LinkName);
        }

        /// <summary>
        /// Runs on the UI thread, because ReadBatteryCapacity raises its event through the
        /// dispatcher of the thread that created it.
        /// </summary>
        void Handler_BatteryCapacityChanged(Object sender, BatteryCapacityEventArgs args)
        {
            Console.WriteLine("Setting battery capacity to " + args.Value + "%");
            Battery.Value = args.Value;
        }

        /// <summary>
        /// Each current text is passed as the default, so a missing locale entry leaves the
        /// previous language's text (or the XAML text) in place. Link buttons are shown in upper
        /// case, but their tooltips are not.
        /// </summary>
        void ApplyLocalizationStrings()
        {
            Product.Header = GetLocaleString((String)Product.Header, Pr0fileEditorForms.Localize.Product);
            Settings.Header = GetLocaleString((String)Settings.Header, Pr0fileEditorForms.Localize.Settings);
            Programming.Header = GetLocaleString((String)Programming.Header, Pr0fileEditorForms.Localize.Programming);
            Support.Header = GetLocaleString((String)Support.Header, Pr0fileEditorForms.Localize.Support);
            Tips_Button.Content = GetLocaleString((String)Tips_Button.Content, Pr0fileEditorForms.Localize.Support_Tips_Link, true);
            Tips_Button.ToolTip = GetLocaleString((String)Tips_Button.ToolTip, Pr0fileEditorForms.Localize.Support_Tips_Link_Tip);
            DownloadSoftware_Button.Content = GetLocaleString((String)DownloadSoftware_Button.Content, Pr0fileEditorForms.Localize.Support_Download_Link, true);
            DownloadSoftware_Button.ToolTip = GetLocaleString((String)DownloadSoftware_Button.ToolTip, Pr0fileEditorForms.Localize.Support_Download_Link_Tip);
            DownloadProfiles_Button.Content = GetLocaleString((String)DownloadProfiles_Button.Content, Pr0fileEditorForms.Localize.Support_Profile_Link, true);
            DownloadProfiles_Button.ToolTip = GetLocaleString((String)DownloadProfiles_Button.ToolTip, Pr0fileEditorForms.Localize.Support_Profile_Link_Tip);
            Manual_Button.Content = GetLocaleString((String)Manual_Button.Content, Pr0fileEditorForms.Localize.Support_Manual_Link, true);
            Manual_Button.ToolTip = GetLocaleString((String)Manual_Button.ToolTip, Pr0fileEditorForms.Localize.Support_Manual_Link_Tip);
            ContactUs_Button.Content = GetLocaleString((String)ContactUs_Button.Content, Pr0fileEditorForms.Localize.Support_Contact_Link, true);
            ContactUs_Button.ToolTip = GetLocaleString((String)ContactUs_Button.ToolTip, Pr0fileEditorForms.Localize.Support_Contact_Link_Tip);
            support_LanguageSelect.Content = GetLocaleString((String)support_LanguageSelect.Content, Pr0fileEditorForms.Localize.SelectLanguage);
            // The intro is loaded as RTF; the localized resource name comes from
            // Localize.CyborgRATIntro, with an empty string as the fallback.
            GeneralHelpers.LoadRTFFromDLL(home_TextBox, GetLocaleString(String.Empty, Pr0fileEditorForms.Localize.CyborgRATIntro), ((new Pr0fileEditorForms.Localize()).GetType()));
        }

        string GetLocaleString(string defaultString, string newString)
        {
            return GetLocaleString(defaultString, newString, false);
        }

        /// <summary>
        /// Picks newString unless it is null, then optionally upper-cases the result. For example,
        /// ("Support", null) gives "Support", and ("Support", "Soporte", true) gives "SOPORTE".
        /// </summary>
        string GetLocaleString(string defaultString, string newString, bool uppercase)
        {
            String lString = defaultString;

            // Only accept the new string if it isn't null as it means the locale entry is empty
            if (newString != null)
            {
                lString = newString;
            }

            // Format the string as required
            if (uppercase == true)
            {
                lString = lString.ToUpper();
            }

            return lString;
        }

        /// <summary>
        /// Template-dependent setup happens here rather than in the constructor: strings, the
        /// selection handler (removed again in Uninitialize), list visibility and the flag grid
        /// layout.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ApplyLocalizationStrings();
            home_ProductList.SelectionChanged += new SelectionChangedEventHandler(home_ProductList_SelectionChanged);
            if (Seeds.Instance.ShowSeedList)
            {
                home_ProductList.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                home_ProductList.Visibility = System.Windows.Visibility.Hidden;
            }

            // One column per supported language, so the flags sit in a single row.
            LocalizationFlags.Columns = Zalvazo.Localization.Language.SupportedLanguages().Count;
            // The gauge stays disabled until a poller starts for a plugged-in device.
            Battery.IsEnabled = false;

            if (Seeds.Instance.PluggedInSeed != null)
            {
                StartBatteryChargeIndicator(Seeds.Instance.PluggedInSeed.LinkName);
            }
        }

        /// <summary>
        /// Opening the device by its link name can throw DeviceException. In that case the error is
        /// only logged and no poller is kept, so the gauge stays disabled. The poller is created
        /// here on the UI thread, which binds its dispatcher to that thread.
        /// </summary>
        void StartBatteryChargeIndicator(string LinkName)
        {
            try
            {
                TorontoDevice l_testDevice = new TorontoDevice(LinkName);
                Battery.IsEnabled = true;
                m_readBatteryCapacity = new ReadBatteryCapacity(l_testDevice, m_batteryPollInterval);
                m_readBatteryCapacity.BatteryCapaciyChanged += new System.EventHandler<BatteryCapacityEventArgs>(Handler_BatteryCapacityChanged);
                m_readBatteryCapacity.Start();
            }
            catch (DeviceException e)
            {
                PR("Handler_DeviceChanged: " + e.Message);
                m_readBatteryCapacity = null;
            }
        }

        private void TabItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking anywhere on a tab item makes that tab the selected one.
            navigationTab.SelectedItem = sender;
        }

        private void programmingTab_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void minButton_Click(object sender, RoutedEventArgs e)
        {
            if (Minimize_Clicked != null)
            {
                Minimize_Clicked(sender, new EventArgs());
            }
        }

        private void maxButton_Click(object sender, RoutedEventArgs e)
        {
            if (Maximize_Clicked != null)
            {
                Maximize_Clicked(sender, new EventArgs());
            }
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            if (Close_Clicked != null)
            {
                Close_Clicked(sender, new EventArgs());
            }
        }

        private void populateProductList()
        {
            // WPF throws if Items is not empty when ItemsSource is set, so any earlier binding is
            // removed and Items is cleared first.
            BindingOperations.ClearBinding(home_ProductList, ItemsControl.ItemsSourceProperty);
            home_ProductList.Items.Clear();
            Binding b = new Binding();
            b.Source = m_seedList;
            home_ProductList.SetBinding(ItemsControl.ItemsSourceProperty, b);
            // Restoring CurSeed raises SelectionChanged, which writes the same seed back to
            // Seeds.Instance.
            home_ProductList.SelectedItem = Seeds.Instance.CurSeed;
        }

        private void home_ProductList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null or non-Seed selection, as happens while the list is being cleared or rebound,
            // is ignored so CurSeed is not overwritten.
            Seed seed = home_ProductList.SelectedItem as Seed;
            if (seed == null)
            {
                return;
            }
            Seeds.Instance.CurSeed = seed;
        }

        /// <summary>
        /// Fires when the hosted profile editor is shown or hidden, which follows switching to or
        /// away from the Programming tab.
        /// </summary>
        private void ProfileEditorHost_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ProgrammingVisible_Changed != null)
            {
                ProgrammingVisible_Changed(sender, new EventArgs());
            }
        }

        private void ContactUs_Button_Click(object sender, RoutedEventArgs e)
        {
            if (ContactUs_Clicked != null)
            {
                ContactUs_Clicked(sender, new ContactUsArgs("http://www.peripherals.example/contact.asp"));
            }
        }

        private void Manual_Button_Click(object sender, RoutedEventArgs e)
        {
            if (ViewManual_Clicked != null)
            {
                // The localized manual file name is appended to both the online base and the local
                // manuals folder, so the host can use either location.
                ViewManual_Clicked(sender, new ViewManualArgs(Url.Cyborg_Manual + Localize.Manual, Folders.Manuals_Cyborg + Localize.Manual));
            }
        }

        private void DownloadProfiles_Button_Click(object sender, RoutedEventArgs e)
        {
            if (DownloadProfiles_Clicked != null)
            {
                DownloadProfiles_Clicked(sender, new DownloadProfilesArgs());
            }
        }

        private void DownloadSoftware_Button_Click(object sender, RoutedEventArgs e)
        {
            if (DownloadSoftware_Clicked != null)
            {
                DownloadSoftware_Clicked(sender, new DownloadSoftwareArgs("http://www.peripherals.example/download.htm"));
            }
        }

        private void Tips_Button_Click(object sender, RoutedEventArgs e)
        {
            if (ShowTips_Clicked != null)
            {
                ShowTips_Clicked(sender, new EventArgs());
            }
        }

        void PR(String msg)
        {
            Console.WriteLine("Branding: CyborgRAT: " + msg);
        }
    }

    /// <summary>
    /// Polls one device's battery level on a background thread and raises BatteryCapaciyChanged
    /// only when the value changes. The event is raised on the thread that constructed this object.
    /// </summary>
    class ReadBatteryCapacity
    {
        public event EventHandler<BatteryCapacityEventArgs> BatteryCapaciyChanged;

        const uint BatteryIoctal = 0xBA;
        private delegate void SetBatteryDelegate(int value);

        /// <summary>
        /// A throwaway control used only for its Dispatcher, which belongs to the thread that
        /// created this instance.
        /// </summary>
        private System.Windows.Controls.Button m_threadSafeControl;
        private TorontoDevice m_batteryDevice;
        private Thread m_readThread;
        private bool m_readThreadRun;
        int m_pollInterval = 1000;
        /// <summary>
        /// Points back to ThreadSafe_SetBattery, so a call from the poller thread re-enters that
        /// method on the dispatcher thread.
        /// </summary>
        SetBatteryDelegate SetBattery_Call;

        public ReadBatteryCapacity(TorontoDevice device, int pollInterval)
        {
            m_pollInterval = pollInterval;
            m_threadSafeControl = new Button();
            m_batteryDevice = device;
            SetBattery_Call = new SetBatteryDelegate(ThreadSafe_SetBattery);
        }

        /// <summary>
        /// Starts a new thread only when none exists or the last one has finished; otherwise the
        /// call does nothing. It is a background thread, so it does not keep the process alive on
        /// exit.
        /// </summary>
        public void Start()
        {
            bool wasStopped = false;
            if (m_readThread == null)
            {
                wasStopped = true;
            }
            else if (m_readThread.ThreadState == System.Threading.ThreadState.Stopped)
            {
                wasStopped = true;
            }

            if (wasStopped)
            {
                ThreadStart threadStart = new ThreadStart(BatteryReadThread);
                m_readThread = new Thread(threadStart);
                m_readThread.IsBackground = true;
                m_readThreadRun = true;
                m_readThread.Start();
            }
        }

        /// <summary>
        /// Only signals the loop to end; the thread finishes after its current sleep and read, up
        /// to one poll interval later.
        /// </summary>
        public void Stop()
        {
            m_readThreadRun = false;
        }

        /// <summary>
        /// Each pass sleeps first, so the first reading arrives one interval after Start (500 ms
        /// from CyborgRat). A result of -1 is skipped, and lastVal starts at 0, so an initial
        /// reading of 0 is never reported. For example, readings 80, 80, -1, 75 raise events for 80
        /// and then 75.
        /// </summary>
        private void BatteryReadThread()
        {
            int val = 100, lastVal = 0;
            if (m_batteryDevice == null)
            {
                m_readThreadRun = false;
            }
            while (m_readThreadRun)
            {
                Thread.Sleep(m_pollInterval);
                val = GetBatteryChrageLevel(m_batteryDevice);
                if (val != -1 && lastVal != val)
                {
                    lastVal = val;
                    ThreadSafe_SetBattery(val);
                }
            }
        }

        int GetBatteryChrageLevel(TorontoDevice batteryDevice)
        {
            if (m_batteryDevice == null)
            {
                m_batteryDevice = new TorontoDevice(batteryDevice.LinkName);
            }

            return m_batteryDevice.GetBatteryChrageLevel();
        }

        /// <summary>
        /// Invoke is synchronous, so the poller thread waits until the UI-thread handlers have run
        /// before it sleeps again.
        /// </summary>
        void ThreadSafe_SetBattery(int value)
        {
            if (!m_threadSafeControl.Dispatcher.CheckAccess())
            {
                m_threadSafeControl.Dispatcher.Invoke(SetBattery_Call, value);
                return;
            }

            if(BatteryCapaciyChanged != null)
            {
                BatteryCapaciyChanged(this, new BatteryCapacityEventArgs(value));
            }
        }
    }

    /// <summary>
    /// Carries one battery reading from the device, which CyborgRat logs as a percentage and
    /// assigns to Battery.Value.
    /// </summary>
    class BatteryCapacityEventArgs : EventArgs
    {
        int m_value;
        public BatteryCapacityEventArgs(int value)
        {
            m_value = value;
        }

        public int Value
        {
            get { return m_value; }
        }
    }
}
