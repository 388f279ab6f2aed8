/*
 * Builds a settings page that shows and edits four DPI presets and a precision-aim value for one
 * mouse model, and writes them to the device. The page opens the device when its template is
 * applied or when the plugged-in device changes, and accepts a device only if its alias matches a
 * fixed GUID. A `ReadMouseMode` poller reports mode switches made on the mouse, which select the
 * matching radio button and animate the double slider to that preset's X and Y values. Slider
 * drags edit the selected preset in memory. Only Apply writes all four presets to the device,
 * followed by one commit. Polling starts and stops with load, unload and editor focus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Zalvazo.Interfaces;
using IxraDex;
using Zalvazo.Helpers;
using Zalvazo.CustomArgs;
using Zalvazo.Devices;

namespace CyborgMouse_V5
{
    /// <summary>
    /// Interaction logic for COD_Stealth_Settings.xaml
    /// </summary>
    public partial class COD_Stealth_Settings : System.Windows.Controls.UserControl, Zalvazo.Interfaces.IWPFSettingsPage
    {
        /// <summary>
        /// A device is opened only when `TorontoDevice.GetAlias` for its link name compares equal
        /// to this GUID.
        /// </summary>
        private Guid StealthMouseAliasGuid = new Guid("cdafc361-948a-4973-989a-29affdef280f");
        /// <summary>
        /// Points at one of `m_dpi1`..`m_dpi4`, taken from the checked radio button's content, so
        /// slider edits change that preset object directly. It stays null until a radio button is
        /// first checked.
        /// </summary>
        private DPISettingValues m_currentDPISetting = null;
        /// <summary>
        /// Poller bound to the currently opened device. Before a replacement is created, the old
        /// one is stopped and dropped.
        /// </summary>
        private ReadMouseMode m_readMouseMode = null;

        DoubleAnimation m_animLeftDPI = null;
        Storyboard m_animSBLeftDPI = null;
        DoubleAnimation m_animRightDPI = null;
        Storyboard m_animSBRightDPI = null;
        /// <summary>
        /// True while the matching storyboard drives the slider, so the slider's value-changed
        /// handlers do not copy animation frames into the current preset.
        /// </summary>
        bool m_animRunningLeft = false;
        bool m_animRunningRight = false;
        ThicknessAnimation m_animCrosshair_Step1 = null;
        ThicknessAnimation m_animCrosshair_Step2 = null;
        ThicknessAnimation m_animCrosshair_Step3 = null;
        Storyboard m_animSBCrosshair = null;
        /// <summary>
        /// Margins for the three crosshair steps. Only `Left` of steps 1 and 2 is ever changed, so
        /// step 3 stays at zero and ends each cycle centred.
        /// </summary>
        Thickness m_crosshairThicknes_Step1 = new Thickness(0);
        Thickness m_crosshairThicknes_Step2 = new Thickness(0);
        Thickness m_crosshairThicknes_Step3 = new Thickness(0);

        IProfileEvents m_events = null;
        DpiDevice m_deviceDPI = null;
        /// <summary>
        /// Reused buffer for each preset write in `SetDpiToMouse(DPI_Mode)`.
        /// </summary>
        DpiPair m_dpiPair = new DpiPair();

        /// <summary>
        /// The four preset models, each set as the `Content` of its radio button. Handlers get back
        /// the preset from the sender's `Content`.
        /// </summary>
        DPISettingValues m_dpi1 = null;
        DPISettingValues m_dpi2 = null;
        DPISettingValues m_dpi3 = null;
        DPISettingValues m_dpi4 = null;



        public COD_Stealth_Settings()
        {
            InitializeComponent();
            mainSlider.LeftValueChanged += new RoutedEventHandler(mainSlider_LeftValueChanged);
            mainSlider.RightValueChanged += new RoutedEventHandler(mainSlider_RightValueChanged);

            m_dpi1 = new DPISettingValues(DPI_Mode.Mode1);
            m_dpi2 = new DPISettingValues(DPI_Mode.Mode2);
            m_dpi3 = new DPISettingValues(DPI_Mode.Mode3);
            m_dpi4 = new DPISettingValues(DPI_Mode.Mode4);

            DPIRadioButton1.Content = m_dpi1;
            DPIRadioButton2.Content = m_dpi2;
            DPIRadioButton3.Content = m_dpi3;
            DPIRadioButton4.Content = m_dpi4;
            // `Checked` fires for both user and programmatic changes, so it only updates the page.
            // `Click` fires only on user clicks, so only that handler tells the device to switch
            // modes. This stops a mode read from the device from being written straight back.
            DPIRadioButton1.Checked += new RoutedEventHandler(DPIRadioButton_Checked);
            DPIRadioButton2.Checked += new RoutedEventHandler(DPIRadioButton_Checked);
            DPIRadioButton3.Checked += new RoutedEventHandler(DPIRadioButton_Checked);
            DPIRadioButton4.Checked += new RoutedEventHandler(DPIRadioButton_Checked);

            DPIRadioButton1.Click += new RoutedEventHandler(DPIRadioButton_Click);
            DPIRadioButton2.Click += new RoutedEventHandler(DPIRadioButton_Click);
            DPIRadioButton3.Click += new RoutedEventHandler(DPIRadioButton_Click);
            DPIRadioButton4.Click += new RoutedEventHandler(DPIRadioButton_Click);

            // The first LED shows until a mode is selected.
            DPI_LED_1.Visibility = Visibility.Visible;
            DPI_LED_2.Visibility = Visibility.Hidden;
            DPI_LED_3.Visibility = Visibility.Hidden;
            DPI_LED_4.Visibility = Visibility.Hidden;

            m_dpiPair = new DpiPair();

            this.Loaded += new RoutedEventHandler(Settings_Loaded);
            this.Unloaded += new RoutedEventHandler(Settings_Unloaded);

        }

        private void Settings_Loaded(object sender, RoutedEventArgs e)
        {
            // Polling starts only when a matching device is open and the page is visible. If the
            // device opens later, `OpenMouseAsDPIDevice` starts polling itself when the page is
            // already loaded.
            if (m_deviceDPI == null || m_readMouseMode == null)
            {
                return;
            }
            if (Visibility != System.Windows.Visibility.Visible)
            {
                return;
            }

            m_readMouseMode.Start();
            ReadAndSetDpiFromMouse();
        }

        private void Settings_Unloaded(object sender, RoutedEventArgs e)
        {
            if (m_readMouseMode != null)
            {
                m_readMouseMode.Stop();
            }
        }
        /// <summary>
        /// The finalizer also stops polling in case `Unloaded` never ran.
        /// </summary>
        ~COD_Stealth_Settings()
        {
            if (m_readMouseMode != null)
            {
                m_readMouseMode.Stop();
            }
        }

 

        private void DPIRadioButton_Click(object sender, RoutedEventArgs e)
        {
            RadioButton button = sender as RadioButton;
            if (button == null)
            {
                return;
            }
            // Sends the clicked preset's mode number to the device as its active mode. The
            // checked-state update happens separately, in `DPIRadioButton_Checked`.
            DPISettingValues setting = button.Content as DPISettingValues;
            if (m_deviceDPI != null)
            {
                m_deviceDPI.SetCurrentDpiMode((int)setting.Mode);
            }
        }

        private void DPIRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton button = sender as RadioButton;
            if (button == null)
            {
                return;
            }
            DPISettingValues setting = button.Content as DPISettingValues;

            SetPageDPIMode(setting.Mode);
        }
        /// <summary>
        /// Makes `mode` the current preset, checks its button, shows only its LED and animates the
        /// slider to its values. Setting `IsChecked` on a button that is not yet checked raises
        /// `Checked` and re-enters this method, which then finds the button already checked and
        /// does not recurse again. A mode outside Mode1..Mode4 leaves `m_current[DPI]Setting` as it
        /// was.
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

            // All LEDs are hidden first so that exactly one stays visible after the switch below.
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
            AnimateToNewValues(m_currentDPISetting.X_Value, m_currentDPISetting.Y_Value);
        }

        #region Localize
        public void ApplyLocalisationStrings()
        {
            // Both headings are uppercased. Button captions keep the case of the localized string.
            label_DPISettings.Content = GetLocaleString(label_DPISettings.Content as string, Pr0fileEditorForms.Localize.DPISettings, true);
            label_PrecisionAim.Content = GetLocaleString(label_PrecisionAim.Content as string, Pr0fileEditorForms.Localize.PresisionAim, true);
            resetToDefaults.Content = GetLocaleString(resetToDefaults.Content as string, Pr0fileEditorForms.Localize.ResetToDefaults);
            applyButton.Content = GetLocaleString(applyButton.Content as string, Pr0fileEditorForms.Localize.Apply);
            // An instance is created only to get its `Type`, which `LoadRTFFromDLL` uses to locate
            // the rich-text resources.
            Type localizeType = new Pr0fileEditorForms.Localize().GetType();
            GeneralHelpers.LoadRTFFromDLL(InformationDPI_Text, Pr0fileEditorForms.Localize.CyborgRATDoubleSliderDPIAdjustment, localizeType);
            GeneralHelpers.LoadRTFFromDLL(InformationPrecisionAim_Text, Pr0fileEditorForms.Localize.CyborgRATPrecisionAim, localizeType);
        }

        private string GetLocaleString(string defaultString, string newString)
        {
            return GetLocaleString(defaultString, newString, false);
        }
        /// <summary>
        /// Returns `newString` when it is not null and falls back to `defaultString` otherwise. It
        /// uppercases the result with the current culture if asked. For example, a default of
        /// "Apply", a new string of null and `uppercase` true give "APPLY".
        /// </summary>
        private string GetLocaleString(string defaultString, string newString, bool uppercase)
        {
            string locString = defaultString;
            if (null != newString)
            {
                locString = newString;
            }
            if (uppercase)
            {
                locString = locString.ToUpper();
            }
            return locString;
        }
        #endregion

        #region Event Handlers
        public void InitEvents()
        {
            // The handlers registered here must be removed through `Uninitialize`. Otherwise the
            // shared event hub keeps referencing this page.
            m_events = Zalvazo.ProfileEvents.EventsInstance.Events;
            if (m_events != null)
            {
                m_events.EditorGotFocus.Register(Handler_EditorGotFocus);
                m_events.EditorLostFocus.Register(Handler_EditorLostFocus);
                m_events.LanguageChanged.Register(Handler_LanguageChanged);
                m_events.DeviceChanged.Register(Handler_DeviceChanged);
            }
        }
        public void Uninitialize()
        {
            UnregisterEvents();
        }
        private void UnregisterEvents()
        {
            if (null == m_events)
            {
                return;
            }
            m_events.EditorGotFocus.Unregister(Handler_EditorGotFocus);
            m_events.EditorLostFocus.Unregister(Handler_EditorLostFocus);
            m_events.LanguageChanged.Unregister(Handler_LanguageChanged);
            m_events.DeviceChanged.Unregister(Handler_DeviceChanged);
        }

        private void Handler_DeviceChanged(DeviceChangedArgs args)
        {
            // A null device means nothing usable is attached: the page is disabled and polling is
            // torn down. A non-null device that fails the alias check leaves the current device,
            // poller and enabled state unchanged.
            if (args.Device == null)
            {
                m_deviceDPI = null;
                this.IsEnabled = false;
                if (m_readMouseMode != null)
                {
                    m_readMouseMode.Stop();
                    m_readMouseMode = null;
                }
                return;
            }
            if (OpenMouseAsDPIDevice(args.Device.LinkName))
            {
                ReadAndSetDpiFromMouse();
            }
        }
        /// <summary>
        /// Gaining focus refreshes the presets from the device and resumes polling. Losing focus
        /// refreshes them too but stops polling, so mode switches on the mouse are missed until
        /// focus returns.
        /// </summary>
        private void Handler_EditorGotFocus(EventArgs args)
        {
            if (m_deviceDPI != null)
            {
                ReadAndSetDpiFromMouse();
            }
            if (m_readMouseMode != null)
            {
                m_readMouseMode.Start();
            }
        }
        private void Handler_EditorLostFocus(EventArgs args)
        {
            if (m_deviceDPI != null)
            {
                ReadAndSetDpiFromMouse();
            }
            if (m_readMouseMode != null)
            {
                m_readMouseMode.Stop();
            }
        }
        private void Handler_LanguageChanged(NoArgs args)
        {
            ApplyLocalisationStrings();
        }
        #endregion

        /// <summary>
        /// Returns false, touching nothing, for devices whose alias differs from
        /// `StealthMouseAliasGuid`. On success the old poller is replaced and the new one
        /// subscribed to `MouseModeChanged`. Polling starts at once only if the page is loaded and
        /// visible; otherwise `Settings_Loaded` or `Handler_EditorGotFocus` starts it later. The
        /// page is enabled on success.
        /// </summary>
        private bool OpenMouseAsDPIDevice(string LinkName)
        {
            if (TorontoDevice.GetAlias(LinkName).CompareTo(StealthMouseAliasGuid) != 0)
            {
                return false;
            }
            Device device = new Device(LinkName);
            if (null == device)
            {
                return false;
            }
            m_deviceDPI = new DpiDevice(device);
            if (m_readMouseMode != null)
            {
                m_readMouseMode.Stop();
                m_readMouseMode = null;
            }
            m_readMouseMode = new ReadMouseMode(m_deviceDPI);

            m_readMouseMode.MouseModeChanged += new EventHandler<MouseModeEventArgs>(MouseModeChanged);

            if (IsLoaded && Visibility == System.Windows.Visibility.Visible)
            {
                m_readMouseMode.Start();
            }
            this.IsEnabled = true;
            return true;
        }


        /// <summary>
        /// Converts the poller's integer mode to `DPI_Mode`. Integers other than the four modes
        /// become `None` and are ignored. A report equal to the current preset's mode returns
        /// early, so repeated polls of an unchanged mode do not restart the slider animation.
        /// </summary>
        private void MouseModeChanged(object sender, MouseModeEventArgs e)
        {
            DPI_Mode newMode = DPI_Mode.None;
            switch (e.Mode)
            {
                case (int)DPI_Mode.Mode1:
                    newMode = DPI_Mode.Mode1;
                    break;
                case (int)DPI_Mode.Mode2:
                    newMode = DPI_Mode.Mode2;
                    break;
                case (int)DPI_Mode.Mode3:
                    newMode = DPI_Mode.Mode3;
                    break;
                case (int)DPI_Mode.Mode4:
                    newMode = DPI_Mode.Mode4;
                    break;
            }
            if (e.Mode == (int)m_currentDPISetting.Mode)
            {
                return;
            }
            if (newMode != DPI_Mode.None)
            {
                SetPageDPIMode(newMode);
            }
        }

        #region DPI Settings



        private void mainSlider_LeftValueChanged(object sender, EventArgs e)
        {
            // Only a real drag updates the preset: the left button must be down over the slider
            // and no animation may be running. Programmatic or animated value changes are not
            // treated as edits. A drag enables Apply, because nothing is written to the device
            // until Apply is clicked.
            if (!m_animRunningLeft && (Mouse.LeftButton == MouseButtonState.Pressed) && (mainSlider.IsMouseOver))
            {
                m_currentDPISetting.X_Value = mainSlider.steppedLeftValue();
                applyButton.IsEnabled = true;
            }
        }

        private void mainSlider_RightValueChanged(object sender, EventArgs e)
        {
            if (!m_animRunningRight && (Mouse.LeftButton == MouseButtonState.Pressed) && (mainSlider.IsMouseOver))
            {
                m_currentDPISetting.Y_Value = mainSlider.steppedRightValue();
                applyButton.IsEnabled = true;
            }
        }

        #endregion DPI Settings

        #region Precision Aim

        /// <summary>
        /// The one slider value goes to both axes and is written to the device as it changes,
        /// without waiting for Apply.
        /// </summary>
        private void PrecisionSlider_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (m_deviceDPI != null)
            {
                m_deviceDPI.PrecisionX = (int)precisionSlider.Value;
                m_deviceDPI.PrecisionY = (int)precisionSlider.Value;
            }
        }
        #endregion Precision Aim

        #region Set Device
        /// <summary>
        /// Writes all four presets, whichever one is selected, and then commits once.
        /// </summary>
        private void SetDpiToMouse()
        {
            SetDpiToMouse(DPI_Mode.Mode1);
            SetDpiToMouse(DPI_Mode.Mode2);
            SetDpiToMouse(DPI_Mode.Mode3);
            SetDpiToMouse(DPI_Mode.Mode4);
            if (m_deviceDPI != null)
            {
                m_deviceDPI.Commit();
            }
        }
        /// <summary>
        /// Copies the chosen preset into the shared `m_dpiPair`, truncating the doubles to int
        /// (1600.7 becomes 1600), and sends it for that mode number.
        /// </summary>
        private void SetDpiToMouse(DPI_Mode mode)
        {
            if (m_deviceDPI != null)
            {
                switch (mode)
                {
                    case DPI_Mode.Mode1:
                        m_dpiPair.X = (int)m_dpi1.X_Value;
                        m_dpiPair.Y = (int)m_dpi1.Y_Value;
                        break;
                    case DPI_Mode.Mode2:
                        m_dpiPair.X = (int)m_dpi2.X_Value;
                        m_dpiPair.Y = (int)m_dpi2.Y_Value;
                        break;
                    case DPI_Mode.Mode3:
                        m_dpiPair.X = (int)m_dpi3.X_Value;
                        m_dpiPair.Y = (int)m_dpi3.Y_Value;
                        break;
                    case DPI_Mode.Mode4:
                        m_dpiPair.X = (int)m_dpi4.X_Value;
                        m_dpiPair.Y = (int)m_dpi4.Y_Value;
                        break;
                }
                m_deviceDPI.MouseDpi((int)mode, m_dpiPair);
            }
        }

        /// <summary>
        /// Returns null with no device open. Callers treat null as "keep the current preset
        /// values".
        /// </summary>
        private DpiPair ReadDpiFromMouse(DPI_Mode mode)
        {
            if (m_deviceDPI == null)
            {
                return null;
            }

            return m_deviceDPI.MouseDpi((int)mode);
        }

        private DpiPair ReadPrecisionSlider()
        {
            if (m_deviceDPI == null)
            {
                return null;
            }
            // The slider shows only X, because `PrecisionSlider_ValueChanged` always writes the
            // same value to both axes.
            return new DpiPair(m_deviceDPI.PrecisionX, m_deviceDPI.PrecisionY);
            
        }
        #endregion Set Device




        /// <summary>
        /// The animations are built here because `Storyboard.SetTargetName` resolves `mainSlider`
        /// and `precisionCrosshair` by name within this control, and `Begin(this)` is later called
        /// with this control as the name scope. Until this runs, `AnimateToNewValues` sets slider
        /// values directly and `RunCrosshairAnimation` only zeroes the margin.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            //DPI Settings Animation
            m_animLeftDPI = new DoubleAnimation();
            m_animSBLeftDPI = new Storyboard();
            m_animLeftDPI.Duration = new Duration(TimeSpan.FromMilliseconds(150));
            m_animSBLeftDPI.Children.Add(m_animLeftDPI);
            // With `FillBehavior.Stop` the animated property returns to its base value when the
            // storyboard ends. The completion handlers therefore assign the final value
            // themselves.
            m_animSBLeftDPI.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            Storyboard.SetTargetName(m_animLeftDPI, mainSlider.Name);
            Storyboard.SetTargetProperty(m_animLeftDPI, new PropertyPath(Zalvazo.WPF_ControlLib.DoubleSlider.LeftValueProperty));
            m_animSBLeftDPI.Completed += new EventHandler(animSBLeftDPI_Completed);

            m_animRightDPI = new DoubleAnimation();
            m_animSBRightDPI = new Storyboard();
            m_animRightDPI.Duration = new Duration(TimeSpan.FromMilliseconds(150));
            m_animSBRightDPI.Children.Add(m_animRightDPI);
            m_animSBRightDPI.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            Storyboard.SetTargetName(m_animRightDPI, mainSlider.Name);
            Storyboard.SetTargetProperty(m_animRightDPI, new PropertyPath(Zalvazo.WPF_ControlLib.DoubleSlider.RightValueProperty));
            m_animSBRightDPI.Completed += new EventHandler(animSBRightDPI_Completed);

            //Precision Aim Animation
            m_animCrosshair_Step1 = new ThicknessAnimation();
            m_animCrosshair_Step2 = new ThicknessAnimation();
            m_animCrosshair_Step3 = new ThicknessAnimation();
            m_animSBCrosshair = new Storyboard();

            m_animCrosshair_Step1.Duration = new Duration(TimeSpan.FromMilliseconds(150));
            m_animSBCrosshair.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            Storyboard.SetTargetName(m_animCrosshair_Step1, precisionCrosshair.Name);
            Storyboard.SetTargetProperty(m_animCrosshair_Step1, new PropertyPath(MarginProperty));

            // The three steps run back to back: 0 to 150 ms out to the offset, 150 to 450 ms
            // across to the mirrored offset, and 450 to 600 ms back to centre.
            m_animCrosshair_Step2.BeginTime = TimeSpan.FromMilliseconds(150);
            m_animCrosshair_Step2.Duration = new Duration(TimeSpan.FromMilliseconds(300));
            m_animSBCrosshair.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            Storyboard.SetTargetName(m_animCrosshair_Step2, precisionCrosshair.Name);
            Storyboard.SetTargetProperty(m_animCrosshair_Step2, new PropertyPath(MarginProperty));

            m_animCrosshair_Step3.BeginTime = TimeSpan.FromMilliseconds(450);
            m_animCrosshair_Step3.Duration = new Duration(TimeSpan.FromMilliseconds(150));
            m_animSBCrosshair.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            Storyboard.SetTargetName(m_animCrosshair_Step3, precisionCrosshair.Name);
            Storyboard.SetTargetProperty(m_animCrosshair_Step3, new PropertyPath(MarginProperty));

            m_animSBCrosshair.Children.Add(m_animCrosshair_Step1);
            m_animSBCrosshair.Children.Add(m_animCrosshair_Step2);
            m_animSBCrosshair.Children.Add(m_animCrosshair_Step3);
            m_animSBCrosshair.Completed += new EventHandler(animSBCrosshair_Completed);

            // Apply the radio button templates so their content shows up
            DPIRadioButton1.ApplyTemplate();
            DPIRadioButton2.ApplyTemplate();
            DPIRadioButton3.ApplyTemplate();
            DPIRadioButton4.ApplyTemplate();

            //Read current values from mouse or default values if mouse is not attached
            SetDefaults(false);
            if (Zalvazo.DeviceSeeds.Seeds.Instance.PluggedInSeed != null)
            {
                if (OpenMouseAsDPIDevice(Zalvazo.DeviceSeeds.Seeds.Instance.PluggedInSeed.LinkName))
                {
                    ReadAndSetDpiFromMouse();
                }
            }
            // Starts the crosshair loop, which restarts itself from its `Completed` handler and
            // keeps running from then on.
            RunCrosshairAnimation();

            if (Zalvazo.DeviceSeeds.Seeds.Instance.CurSeedPluggedIn)
            {
                IsEnabled = true;
            }
            // With no device, the first preset is checked so that `m_currentDPISetting` is not
            // null when the user drags the slider.
            if (m_deviceDPI == null)
            {
                DPIRadioButton1.IsChecked = true;
            }
            ApplyLocalisationStrings();
            InitEvents();
        }



        #region AnimationHelpers

        /// <summary>
        /// Sets the final value as the slider's real value, because the stop fill behaviour
        /// discards the animated one. It also stores that value in the preset and clears the
        /// running flag so drags count as edits again.
        /// </summary>
        void animSBLeftDPI_Completed(object sender, EventArgs e)
        {
            mainSlider.LeftValue = (double)m_animLeftDPI.To;
            m_currentDPISetting.X_Value = (double)m_animLeftDPI.To;
            m_animRunningLeft = false;
        }

        void animSBRightDPI_Completed(object sender, EventArgs e)
        {
            mainSlider.RightValue = (double)m_animRightDPI.To;
            m_currentDPISetting.Y_Value = (double)m_animRightDPI.To;
            m_animRunningRight = false;
        }

        void animSBCrosshair_Completed(object sender, EventArgs e)
        {
            RunCrosshairAnimation();
        }

        /// <summary>
        /// Animates each slider thumb over 150 ms from its current value only when its target
        /// differs. It sets the running flag so `mainSlider_*ValueChanged` ignores the frames.
        /// Before `OnApplyTemplate` has created the animations, the values are copied from
        /// `m_currentDPISetting` at once instead.
        /// </summary>
        private void AnimateToNewValues(double newLeftValue, double newRightValue)
        {
            m_animRunningLeft = false;
            if (mainSlider.LeftValue != newLeftValue)
            {
                if (m_animLeftDPI != null && m_animSBLeftDPI != null)
                {
                    m_animLeftDPI.To = newLeftValue;
                    m_animLeftDPI.From = mainSlider.LeftValue;

                    m_animSBLeftDPI.Begin(this);
                    m_animRunningLeft = true;
                }
                else
                {
                    mainSlider.LeftValue = m_currentDPISetting.X_Value;
                }
            }
            if (mainSlider.RightValue != newRightValue)
            {
                m_animRunningRight = false;
                if (m_animRightDPI != null && m_animSBRightDPI != null)
                {
                    m_animRightDPI.To = newRightValue;
                    m_animRightDPI.From = mainSlider.RightValue;

                    m_animSBRightDPI.Begin(this);
                    m_animRunningRight = true;
                }
                else
                {
                    mainSlider.RightValue = m_currentDPISetting.Y_Value;
                }
            }
        }

        /// <summary>
        /// Moves the crosshair by a fraction of the free width given by the precision slider,
        /// treated as a percentage. For example, a 200-pixel grid and a 20-pixel crosshair leave
        /// 180 pixels. A value of 50 gives a left margin of 90, then -90, then 0. A slider at 0
        /// makes the crosshair sit still.
        /// </summary>
        private void RunCrosshairAnimation()
        {
            if (m_animCrosshair_Step1 == null)
            {
                precisionCrosshair.Margin = new Thickness(0);
                return;
            }
            double widthToCltdrFrom = precisionPointerGrid.ActualWidth - precisionCrosshair.ActualWidth;
            double pntrCent = (precisionSlider.Value * widthToCltdrFrom / 100);
            m_crosshairThicknes_Step1.Left = pntrCent;
            m_crosshairThicknes_Step2.Left = (pntrCent * -1);

            m_animCrosshair_Step1.To = m_crosshairThicknes_Step1;
            // Step 1 starts from the current margin, so a restart continues from wherever the
            // crosshair is.
            m_animCrosshair_Step1.From = precisionCrosshair.Margin;

            m_animCrosshair_Step2.From = m_crosshairThicknes_Step1;
            m_animCrosshair_Step2.To = m_crosshairThicknes_Step2;

            m_animCrosshair_Step3.From = m_crosshairThicknes_Step2;
            m_animCrosshair_Step3.To = m_crosshairThicknes_Step3;

            m_animSBCrosshair.Begin(this);
        }

        #endregion AnimationHelpers

        #region UI Events
        /// <summary>
        /// `resetMouse` false only refills the in-memory presets with 800, 1600, 3200 and 5600 for
        /// both axes. True also resets and commits the device, pausing 100 ms after each call on
        /// the calling thread, then reads the values back so the page shows what the device holds.
        /// A reset through the device therefore replaces these defaults with whatever the device
        /// reports.
        /// </summary>
        private void SetDefaults(bool resetMouse)
        {
            m_dpi1.X_Value = 800;
            m_dpi1.Y_Value = 800;
            m_dpi2.X_Value = 1600;
            m_dpi2.Y_Value = 1600;
            m_dpi3.X_Value = 3200;
            m_dpi3.Y_Value = 3200;
            m_dpi4.X_Value = 5600;
            m_dpi4.Y_Value = 5600;

            if (resetMouse && m_deviceDPI != null)
            {
                m_deviceDPI.Reset();
                System.Threading.Thread.Sleep(100);
                m_deviceDPI.Commit();
                System.Threading.Thread.Sleep(100);
                ReadAndSetDpiFromMouse();
            }
        }

        /// <summary>
        /// Each mode is read separately. A mode the device does not return keeps its previous
        /// values, and a mode it returns is clamped to the slider range first. After reading, the
        /// slider animates to the current preset, Apply is disabled because the page now matches
        /// the device, and the radio button for the device's active mode is checked. Any mode
        /// number outside 2..4 selects Mode1.
        /// </summary>
        private void ReadAndSetDpiFromMouse()
        {
            DpiPair readDpi = null;
            readDpi = ReadDpiFromMouse(DPI_Mode.Mode1);
            if (readDpi != null)
            {
                readDpi = CheckAndSetValues(readDpi);
                m_dpi1.X_Value = readDpi.X;
                m_dpi1.Y_Value = readDpi.Y;
            }

            readDpi = ReadDpiFromMouse(DPI_Mode.Mode2);
            if (readDpi != null)
            {
                readDpi = CheckAndSetValues(readDpi);
                m_dpi2.X_Value = readDpi.X;
                m_dpi2.Y_Value = readDpi.Y;
            }

            readDpi = ReadDpiFromMouse(DPI_Mode.Mode3);
            if (readDpi != null)
            {
                readDpi = CheckAndSetValues(readDpi);
                m_dpi3.X_Value = readDpi.X;
                m_dpi3.Y_Value = readDpi.Y;
            }

            readDpi = ReadDpiFromMouse(DPI_Mode.Mode4);
            if (readDpi != null)
            {
                readDpi = CheckAndSetValues(readDpi);
                m_dpi4.X_Value = readDpi.X;
                m_dpi4.Y_Value = readDpi.Y;
            }

            readDpi = ReadPrecisionSlider();
            if (readDpi != null)
            {
                precisionSlider.Value = readDpi.X;
            }

            if (m_currentDPISetting != null)
            {
                AnimateToNewValues(m_currentDPISetting.X_Value, m_currentDPISetting.Y_Value);
                resetToDefaults.IsEnabled = true;
                applyButton.IsEnabled = false;
            }

            if (m_deviceDPI != null)
            {
                switch ((DPI_Mode)m_deviceDPI.GetCurrentDpiMode())
                {
                    case DPI_Mode.Mode2:
                        DPIRadioButton2.IsChecked = true;
                        break;
                    case DPI_Mode.Mode3:
                        DPIRadioButton3.IsChecked = true;
                        break;
                    case DPI_Mode.Mode4:
                        DPIRadioButton4.IsChecked = true;
                        break;
                    default:
                        DPIRadioButton1.IsChecked = true;
                        break;
                }
            }

        }

        /// <summary>
        /// Clamps both axes to the slider's range, modifying and returning the same object. For
        /// example, with a range of 100..5600, a read of X 50 and Y 8000 becomes X 100 and Y 5600.
        /// </summary>
        private DpiPair CheckAndSetValues(DpiPair dpiValues)
        {
            if (dpiValues.X < (int)mainSlider.Minimum)
            {
                dpiValues.X = (int)mainSlider.Minimum;
            }

            if (dpiValues.X > (int)mainSlider.Maximum)
            {
                dpiValues.X = (int)mainSlider.Maximum;
            }

            if (dpiValues.Y < (int)mainSlider.Minimum)
            {
                dpiValues.Y = (int)mainSlider.Minimum;
            }

            if (dpiValues.Y > (int)mainSlider.Maximum)
            {
                dpiValues.Y = (int)mainSlider.Maximum;
            }

            return dpiValues;
        }

        /// <summary>
        /// Reset writes to the device at once, so both buttons are disabled until the next edit or
        /// device read.
        /// </summary>
        private void ResetToDefaults_Click(object sender, RoutedEventArgs e)
        {
            SetDefaults(true);
            resetToDefaults.IsEnabled = false;
            applyButton.IsEnabled = false;
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            SetDpiToMouse();
            applyButton.IsEnabled = false;
            resetToDefaults.IsEnabled = true;
        }
        #endregion UI Events

        /// <summary>
        /// Explicit set-only implementation that forwards to the control's own `IsEnabled`.
        /// </summary>
        bool Zalvazo.Interfaces.IWPFSettingsPage.IsEnabled
        {
            set
            {
                this.IsEnabled = value;
            }
        }
    }
}
