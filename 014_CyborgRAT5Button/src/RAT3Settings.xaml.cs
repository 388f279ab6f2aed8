/*
 * A WPF settings page for a mouse with four DPI presets, each held by a DPISettingValues object
 * that also serves as the Content of one radio button. Selecting a button makes that preset
 * current, animates the slider to its value and shows the matching LED. Dragging the slider writes
 * the new value into the current preset. Apply writes all four presets to the device and commits
 * them. OnApplyTemplate sets up the slider, the animation and the first device, then registers the
 * profile events. The device stays open until its HID close event, and a ReadMouseMode poller
 * switches the page when the mouse reports a mode change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Zalvazo.Devices;
using Zalvazo.DeviceSeeds;
using Zalvazo.CustomArgs;
using Zalvazo.Interfaces;
using Zalvazo.ProfileEvents;
using Pr0fileEditorForms;



namespace CyborgRAT_5Button
{
    /// <summary>
    /// Interaction logic for RAT3Settings.xaml
    /// </summary>
    /// 
    public partial class RAT3Settings : UserControl, IWPFSettingsPage
    {
        /// <summary>
        /// The preset that slider drags edit and that the slider shows. OnApplyTemplate sets it to
        /// m_dpi1, and dpiSlider_ValueChanged and MouseModeChanged read it without a null check.
        /// </summary>
        private DPISettingValues m_currentDPISetting;
        private ReadMouseMode m_readMouseMode;
        DoubleAnimation m_animDpi;
        Storyboard m_animSBDpi;
        /// <summary>
        /// True while the storyboard runs; dpiSlider_ValueChanged then skips writing into the
        /// preset, so animated slider values are not stored.
        /// </summary>
        bool m_dpiAnimRunning;
        IProfileEvents m_events;
        /// <summary>
        /// Null means no device is open; OpenMouseAsDPIDevice opens at most one at a time.
        /// </summary>
        DpiDevice m_deviceDPI = null;
        /// <summary>
        /// Reused for every slot write in SetDpiToMouse, with X and Y always set to the same value.
        /// </summary>
        DpiPair m_dpiPair;

        /// <summary>
        /// The same four objects are the radio buttons' Content, so editing a preset here also
        /// changes what its button shows.
        /// </summary>
        DPISettingValues m_dpi1;
        DPISettingValues m_dpi2;
        DPISettingValues m_dpi3;
        DPISettingValues m_dpi4;

        /// <summary>
        /// OpenMouseAsDPIDevice opens a device only when its alias equals this value.
        /// </summary>
        Guid RAT3Alias = new Guid("447d7623-0a5b-48ba-8bb1-f608ce4d4ca4");

        public RAT3Settings()
        {
            InitializeComponent();
            ApplyLocalisationStrings();

            dpiSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(dpiSlider_ValueChanged);

            m_dpi1 = new DPISettingValues(DPI_Mode.Mode1);
            m_dpi2 = new DPISettingValues(DPI_Mode.Mode2);
            m_dpi3 = new DPISettingValues(DPI_Mode.Mode3);
            m_dpi4 = new DPISettingValues(DPI_Mode.Mode4);

            // Storing the preset itself as Content lets DPIRadioButton_Checked recover the mode
            // from the sender.
            DPIRadioButton1.Content = m_dpi1;
            DPIRadioButton2.Content = m_dpi2;
            DPIRadioButton3.Content = m_dpi3;
            DPIRadioButton4.Content = m_dpi4;

            DPIRadioButton1.Checked += new RoutedEventHandler(DPIRadioButton_Checked);
            DPIRadioButton2.Checked += new RoutedEventHandler(DPIRadioButton_Checked);
            DPIRadioButton3.Checked += new RoutedEventHandler(DPIRadioButton_Checked);
            DPIRadioButton4.Checked += new RoutedEventHandler(DPIRadioButton_Checked);


            // Matches the initial selection of preset 1.
            DPI_LED_1.Visibility = Visibility.Visible;
            DPI_LED_2.Visibility = Visibility.Hidden;
            DPI_LED_3.Visibility = Visibility.Hidden;
            DPI_LED_4.Visibility = Visibility.Hidden;

            m_dpiPair = new DpiPair();


            this.Loaded += Settings_Loaded;
            this.Unloaded += Settings_Unloaded;
        }
        /// <summary>
        /// Polling starts only when a device and poller exist and the page is shown; the re-read
        /// keeps the page in step with the device after returning to it.
        /// </summary>
        private void Settings_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_deviceDPI == null) return;
            if (m_readMouseMode == null) return;
            if (this.Visibility != Visibility.Visible) return;
            
            m_readMouseMode.Start();
            ReadAndSetDpiFromMouse();
        }

        private void Settings_Unloaded(object sender, RoutedEventArgs e)
        {
            // The poller object is kept so the next Loaded can restart it.
            if (m_readMouseMode != null) m_readMouseMode.Stop();
        }

        private void DPIRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (rb == null) return;

            DPISettingValues s = rb.Content as DPISettingValues;
            SetPageDPIMode(s.Mode);
        }

        /// <summary>
        /// When called from MouseModeChanged, setting IsChecked raises Checked, which re-enters
        /// this method with the same mode. The nested pass finishes first, and then the outer pass
        /// repeats the animation and LED steps with the same values. A mode of None leaves the
        /// current preset unchanged.
        /// </summary>
        private void SetPageDPIMode(DPI_Mode mode)
        {
            switch (mode)
            {
                case DPI_Mode.Mode1:
                    m_currentDPISetting = DPIRadioButton1.Content as DPISettingValues;
                    DPIRadioButton1.IsChecked = true;
                    break;
                case DPI_Mode.Mode2:
                    m_currentDPISetting = DPIRadioButton2.Content as DPISettingValues;
                    DPIRadioButton2.IsChecked = true;
                    break;
                case DPI_Mode.Mode3:
                    m_currentDPISetting = DPIRadioButton3.Content as DPISettingValues;
                    DPIRadioButton3.IsChecked = true;
                    break;
                case DPI_Mode.Mode4:
                    m_currentDPISetting = DPIRadioButton4.Content as DPISettingValues;
                    DPIRadioButton4.IsChecked = true;
                    break;
            }
            AnimateToNewValues(m_currentDPISetting.Dpi_Value);

            // Hiding all four and then showing one keeps exactly one LED lit.
            DPI_LED_1.Visibility = Visibility.Hidden;
            DPI_LED_2.Visibility = Visibility.Hidden;
            DPI_LED_3.Visibility = Visibility.Hidden;
            DPI_LED_4.Visibility = Visibility.Hidden;

            switch (m_currentDPISetting.Mode)
            {
                case DPI_Mode.Mode1:
                    DPI_LED_1.Visibility = Visibility.Visible;
                    break;
                case DPI_Mode.Mode2:
                    DPI_LED_2.Visibility = Visibility.Visible;
                    break;
                case DPI_Mode.Mode3:
                    DPI_LED_3.Visibility = Visibility.Visible;
                    break;
                case DPI_Mode.Mode4:
                    DPI_LED_4.Visibility = Visibility.Visible;
                    break;
            }

        }

        /// <summary>
        /// Runs from the constructor, from OnApplyTemplate and on LanguageChanged. Each control's
        /// present text is the fallback when no localized string is available.
        /// </summary>
        public void ApplyLocalisationStrings()
        {
            label_DPISettings.Content = GetLocaleString((string)label_DPISettings.Content, Localize.DPISettings, true);
            resetToDefaults.Content = GetLocaleString((string)resetToDefaults.Content, Localize.ResetToDefaults);
            applyButton.Content = GetLocaleString((string)applyButton.Content, Localize.Apply);
            Zalvazo.Helpers.GeneralHelpers.LoadRTFFromDLL(InformationDPI_Text, GetLocaleString(string.Empty, Localize.CyborgRATSingleSliderDPIAdjustment), typeof(Localize));
        }

        private string GetLocaleString(string defaultString, string newString)
        {
            return GetLocaleString(defaultString, newString, false);
        }

        /// <summary>
        /// Returns newString unless it is null, in which case defaultString is kept. For example, a
        /// null newString with "Apply" gives "Apply"; "Dpi Settings" with uppercase true gives "DPI
        /// SETTINGS".
        /// </summary>
        private string GetLocaleString(string defaultString, string newString, bool uppercase)
        {
            string retString = defaultString;
            if (newString != null) retString = newString;
            if (uppercase) retString = retString.ToUpper();
            return retString;
        }

        /// <summary>
        /// Called once at the end of OnApplyTemplate. Uninitialize must be called to remove the
        /// same four handlers.
        /// </summary>
        public void InitEvents()
        {
            m_events = EventsInstance.Events;

            if (m_events != null)
            {
                m_events.HidDeviceOpened.Register(Handler_HidDeviceOpened);
                m_events.HidDeviceClosed.Register(Handler_HidDeviceClosed);
                m_events.EditorGotFocus.Register(Handler_EditorGotFocus);
                m_events.LanguageChanged.Register(Handler_LanguageChanged);
            }
        }

        public void Uninitialize()
        {
            UnregisterEvents();
        }

        private void UnregisterEvents()
        {
            if (m_events == null) return;

            m_events.HidDeviceOpened.Unregister(Handler_HidDeviceOpened);
            m_events.HidDeviceClosed.Unregister(Handler_HidDeviceClosed);
            m_events.EditorGotFocus.Unregister(Handler_EditorGotFocus);
            m_events.LanguageChanged.Unregister(Handler_LanguageChanged);
        }

        private void Handler_HidDeviceOpened(HidDeviceOpenedArgs args)
        {
            // Opening fails quietly for other aliases or when a device is already held, and the
            // presets are then not re-read.
            if (OpenMouseAsDPIDevice(args.HidDevice.LinkName))
                ReadAndSetDpiFromMouse();
        }

        /// <summary>
        /// Closes of other devices are ignored. For the held device, the page is disabled and the
        /// poller dropped, then it retries with the seed still reported as plugged in.
        /// </summary>
        private void Handler_HidDeviceClosed(HidDeviceClosedArgs args)
        {
            if (m_deviceDPI == null) return;

            if (args.LinkName != m_deviceDPI.LinkName) return;

            m_deviceDPI = null;
            this.IsEnabled = false;
            if (m_readMouseMode != null)
            {
                m_readMouseMode.Stop();
                m_readMouseMode = null;
            }

            if (Seeds.Instance.CurSeedPluggedIn)
            {
                if (OpenMouseAsDPIDevice(Seeds.Instance.PluggedInSeed.LinkName))
                    ReadAndSetDpiFromMouse();
            }
        }

        private void Handler_EditorGotFocus(EventArgs args)
        {
            // Re-reading on focus shows any preset changes made on the device while the editor was
            // away.
            if (m_deviceDPI != null)
                ReadAndSetDpiFromMouse();
        }

        private void Handler_LanguageChanged(NoArgs args)
        {
            ApplyLocalisationStrings();
        }

        /// <summary>
        /// Returns true only when this call opened a new device. Polling starts here only if the
        /// page is already loaded and visible; otherwise Settings_Loaded starts it.
        /// </summary>
        private bool OpenMouseAsDPIDevice(string LinkName)
        {
            if (TorontoDevice.GetAlias(LinkName).CompareTo(RAT3Alias) != 0)
                return false;

            if (m_deviceDPI != null)
                return false;

            Device device = new Device(LinkName);
            if (device == null) return false;

            m_deviceDPI = new DpiDevice(device);
            m_readMouseMode = new ReadMouseMode(m_deviceDPI);
            m_readMouseMode.MouseModeChanged += new EventHandler<MouseModeEventArgs>(MouseModeChanged);
            if (this.IsLoaded && this.Visibility == Visibility.Visible)
                m_readMouseMode.Start();
            this.IsEnabled = true;
            return true;
        }

        /// <summary>
        /// Maps reported modes 1–4 to presets; any other number becomes None and is ignored.
        /// </summary>
        private void MouseModeChanged(object sender, MouseModeEventArgs e)
        {
            DPI_Mode settingToSet = DPI_Mode.None;


            switch (e.Mode)
            {
                case 1:
                    settingToSet = DPI_Mode.Mode1;
                    break;
                case 2:
                    settingToSet = DPI_Mode.Mode2;
                    break;
                case 3:
                    settingToSet = DPI_Mode.Mode3;
                    break;
                case 4:
                    settingToSet = DPI_Mode.Mode4;
                    break;
            }

            // Skipping the mode already shown avoids restarting the slider animation on every
            // poll. For example, a report of 3 while Mode2 is current calls SetPageDPIMode(Mode3).
            if (e.Mode == (int)m_currentDPISetting.Mode) return;

            if (settingToSet != DPI_Mode.None)
                SetPageDPIMode(settingToSet);
        }

        private void dpiSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Only a user drag writes to the preset: the left button is down, the pointer is over
            // the slider, and no animation is running. Programmatic and animated value changes
            // therefore never overwrite a preset.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                if (dpiSlider.IsMouseOver)
                {
                    if (!m_dpiAnimRunning)
                    {
                        applyButton.IsEnabled = true;
                        if (m_currentDPISetting != null) m_currentDPISetting.Dpi_Value = dpiSlider.Value;
                    }
                }
            }

            // The label shows the preset value, not the raw slider value, so during an animation
            // it already shows the target.
            dpiDisplay.Content = m_currentDPISetting.Dpi_Value.ToString();
        }

        /// <summary>
        /// All four slots are written before the single Commit.
        /// </summary>
        private void SetDpiToMouse()
        {
            SetDpiToMouse(DPI_Mode.Mode1);
            SetDpiToMouse(DPI_Mode.Mode2);
            SetDpiToMouse(DPI_Mode.Mode3);
            SetDpiToMouse(DPI_Mode.Mode4);

            // Tell the mouse about the change.
            if (m_deviceDPI != null)
                m_deviceDPI.Commit();
        }
        /// <summary>
        /// The slot index is the mode number minus one, so Mode1 maps to slot 0 and Mode4 to slot
        /// 3. The int cast truncates, so 1650.7 is sent as 1650 on both axes.
        /// </summary>
        private void SetDpiToMouse(DPI_Mode mode)
        {
            if (m_deviceDPI != null)
            {
                switch (mode)
                {
                    case DPI_Mode.Mode1:
                        m_dpiPair.X = (int)m_dpi1.Dpi_Value;
                        m_dpiPair.Y = (int)m_dpi1.Dpi_Value;
                        break;
                    case DPI_Mode.Mode2:
                        m_dpiPair.X = (int)m_dpi2.Dpi_Value;
                        m_dpiPair.Y = (int)m_dpi2.Dpi_Value;
                        break;
                    case DPI_Mode.Mode3:
                        m_dpiPair.X = (int)m_dpi3.Dpi_Value;
                        m_dpiPair.Y = (int)m_dpi3.Dpi_Value;
                        break;
                    case DPI_Mode.Mode4:
                        m_dpiPair.X = (int)m_dpi4.Dpi_Value;
                        m_dpiPair.Y = (int)m_dpi4.Dpi_Value;
                        break;
                }
                m_deviceDPI.Dpi((int)mode - 1, m_dpiPair);
            }
        }

        private DpiPair ReadDpiFromMouse(DPI_Mode mode)
        {
            // Callers treat null as "slot not read" and keep the preset's old value.
            if (m_deviceDPI == null) return null;
            return m_deviceDPI.Dpi((int)mode - 1);
        }

        /// <summary>
        /// Order matters here: the current preset and the storyboard must exist before IsChecked is
        /// set. Checking button 1 raises Checked, which calls SetPageDPIMode and
        /// AnimateToNewValues.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            ApplyLocalisationStrings();


            m_currentDPISetting = m_dpi1;

            // Read-back values are clamped to this 400–3200 range by CheckAndSetValues.
            dpiSlider.Minimum = 400;
            dpiSlider.Maximum = 3200;
            dpiSlider.SmallChange = 200;
            dpiSlider.LargeChange = 200;


            m_animDpi = new DoubleAnimation();
            m_animSBDpi = new Storyboard();
            m_animDpi.Duration = new Duration(TimeSpan.FromMilliseconds(150));
            m_animSBDpi.Children.Add(m_animDpi);
            // With Stop, the animated value is removed after completion, so
            // animSBLeftDPI_Completed writes the final value into the slider's base value.
            m_animSBDpi.FillBehavior = FillBehavior.Stop;
            Storyboard.SetTargetName(m_animDpi, dpiSlider.Name);
            Storyboard.SetTargetProperty(m_animDpi, new PropertyPath(RangeBase.ValueProperty));
            m_animSBDpi.Completed += new EventHandler(animSBLeftDPI_Completed);

            // Applying the templates first makes the buttons' parts exist before the check below.
            DPIRadioButton1.ApplyTemplate();
            DPIRadioButton2.ApplyTemplate();
            DPIRadioButton3.ApplyTemplate();
            DPIRadioButton4.ApplyTemplate();

            DPIRadioButton1.IsChecked = true;


            if (Seeds.Instance.PluggedInSeed != null)
            {
                if (OpenMouseAsDPIDevice(Seeds.Instance.PluggedInSeed.LinkName))
                    ReadAndSetDpiFromMouse();

            }
            // With no device, the presets become 800/1600/2400/3200.
            if (m_deviceDPI == null) SetDefaults();

            // This enables the page whenever a seed is plugged in, even if OpenMouseAsDPIDevice
            // rejected it.
            if (Seeds.Instance.CurSeedPluggedIn)
                this.IsEnabled = true;

            InitEvents();

        }

        /// <summary>
        /// Setting the base value keeps the slider at the target after the Stop fill. Clearing the
        /// flag lets later user drags write into the preset again.
        /// </summary>
        void animSBLeftDPI_Completed(object sender, EventArgs e)
        {
            dpiSlider.Value = (double)m_animDpi.To;
            m_currentDPISetting.Dpi_Value = (double)m_animDpi.To;
            m_dpiAnimRunning = false;
        }

        /// <summary>
        /// Does nothing when the slider is already at the value. Before OnApplyTemplate builds the
        /// storyboard, the slider is set directly; every caller passes the current preset's value,
        /// so both paths agree.
        /// </summary>
        private void AnimateToNewValues(double newDpiValue)
        {


            if (dpiSlider.Value != newDpiValue)
            {
                if (m_animDpi != null && m_animSBDpi != null)
                {
                    m_animDpi.To = newDpiValue;
                    m_animDpi.From = dpiSlider.Value;
                    m_animSBDpi.Begin(this);
                    m_dpiAnimRunning = true;

                }
                else
                    dpiSlider.Value = m_currentDPISetting.Dpi_Value;
            }
        }

        /// <summary>
        /// With a device present, the defaults are written and committed, then read back so the
        /// page shows what the device reports.
        /// </summary>
        private void SetDefaults()
        {
            m_dpi1.Dpi_Value = 800;
            m_dpi2.Dpi_Value = 1600;
            m_dpi3.Dpi_Value = 2400;
            m_dpi4.Dpi_Value = 3200;

            AnimateToNewValues(m_currentDPISetting.Dpi_Value);

            if (m_deviceDPI != null)
            {
                SetDpiToMouse();
                ReadAndSetDpiFromMouse();
            }
        }
        /// <summary>
        /// Each slot is read, clamped, and only its X stored; Y is not used because one slider
        /// drives both axes. Apply is disabled afterwards because the page now matches the device.
        /// </summary>
        private void ReadAndSetDpiFromMouse()
        {
            DpiPair dpiValues = null;

            // Read DPI 1.
            dpiValues = ReadDpiFromMouse(DPI_Mode.Mode1);
            if (dpiValues != null)
            {
                dpiValues = CheckAndSetValues(dpiValues);
                m_dpi1.Dpi_Value = dpiValues.X;
            }

            // Read DPI 2.
            dpiValues = ReadDpiFromMouse(DPI_Mode.Mode2);
            if (dpiValues != null)
            {
                dpiValues = CheckAndSetValues(dpiValues);
                m_dpi2.Dpi_Value = dpiValues.X;
            }

            // Read DPI 3.
            dpiValues = ReadDpiFromMouse(DPI_Mode.Mode3);
            if (dpiValues !=null)
            {
                dpiValues = CheckAndSetValues(dpiValues);
                m_dpi3.Dpi_Value = dpiValues.X;
            }

            // Read DPI 4.
            dpiValues = ReadDpiFromMouse(DPI_Mode.Mode4);            
            if (dpiValues != null)
            {
                dpiValues = CheckAndSetValues(dpiValues);
                m_dpi4.Dpi_Value = dpiValues.X;
            }

            if (m_currentDPISetting != null)
            {
                AnimateToNewValues(m_currentDPISetting.Dpi_Value);

                resetToDefaults.IsEnabled = true;
                applyButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Mutates and returns the same pair. For example, X=100 becomes 400 and Y=5000 becomes
        /// 3200.
        /// </summary>
        private DpiPair CheckAndSetValues(DpiPair dpiValues)
        {
            if (dpiValues.X < (int)dpiSlider.Minimum) dpiValues.X = (int)dpiSlider.Minimum;
            if (dpiValues.X > (int)dpiSlider.Maximum) dpiValues.X = (int)dpiSlider.Maximum;

            if (dpiValues.Y < (int)dpiSlider.Minimum) dpiValues.Y = (int)dpiSlider.Minimum;
            if (dpiValues.Y > (int)dpiSlider.Maximum) dpiValues.Y = (int)dpiSlider.Maximum;

            return dpiValues;
        }

        /// <summary>
        /// Reset stays disabled until a later read or Apply re-enables it.
        /// </summary>
        private void ResetToDefaults_Click(object sender, RoutedEventArgs e)
        {
            SetDefaults();
            resetToDefaults.IsEnabled = false;
            applyButton.IsEnabled = false;
        }

        /// <summary>
        /// Writes all four presets, not only the one being edited.
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            SetDpiToMouse();
            applyButton.IsEnabled = false;
            resetToDefaults.IsEnabled = true;
        }

        /// <summary>
        /// A write-only explicit interface member that forwards to the control's own IsEnabled.
        /// </summary>
        bool IWPFSettingsPage.IsEnabled
        {
            set { this.IsEnabled = value; }
        }
    }
    /// <summary>
    /// Values 1–4 match the mode numbers MouseModeEventArgs reports and, minus one, the device slot
    /// indices; None marks an unmapped mode.
    /// </summary>
    public enum DPI_Mode : int
    {
        None = 0,
        Mode1 = 1,
        Mode2 = 2,
        Mode3 = 3,
        Mode4 = 4
    }
}
