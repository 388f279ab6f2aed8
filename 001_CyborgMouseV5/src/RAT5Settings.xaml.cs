/*
 * Runs a WPF settings page that edits four DPI presets and a precision value for one mouse model
 * and writes them to the device. The constructor creates the four DPISettingValues presets and
 * makes each one the Content of a radio button, so handlers can get the preset back from the
 * sender. OnApplyTemplate builds the storyboards, fills in default presets, opens the plugged-in
 * device when its alias matches, starts the looping crosshair animation and registers the profile
 * events. Device values reach the page through ReadAndSetDpiFromMouse and go back through
 * SetDpiToMouse when Apply is clicked. A ReadMouseMode poller reports mode changes made on the
 * mouse itself and runs only while the page is loaded, visible or focused.
 */
namespace CyborgMouse_V5 {
    using Zalvazo.CustomArgs;
    using Zalvazo.DeviceSeeds;
    using Zalvazo.Devices;
    using Zalvazo.Helpers;
    using Zalvazo.Interfaces;
    using Zalvazo.ProfileEvents;

    using Zalvazo.WPF_ControlLib;

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    using System.Runtime.InteropServices;
    using System.Threading;

    public partial class RAT5Settings : UserControl, Zalvazo.Interfaces.IWPFSettingsPage {

        #region FIELDS

        /// <summary>
        /// Refers to the same object as one radio button's Content, so writing X_Value or Y_Value
        /// here changes that preset directly; it stays null until a radio button is first checked.
        /// </summary>
        private DPISettingValues m_currentDPISetting;
        /// <summary>
        /// Created again for each opened device in OpenMouseAsDPIDevice; it is started and stopped
        /// as the page loads, unloads, gains or loses editor focus, and its MouseModeChanged event
        /// switches the shown preset.
        /// </summary>
        private ReadMouseMode m_readMouseMode = null;
        
        /// <summary>
        /// The left and right storyboards are built in OnApplyTemplate; until then they are null,
        /// and AnimateToNewValues sets the slider directly.
        /// </summary>
        private System.Windows.Media.Animation.DoubleAnimation m_animLeftDPI = null;
        private System.Windows.Media.Animation.Storyboard m_animSBLeftDPI = null;
        private System.Windows.Media.Animation.DoubleAnimation m_animRightDPI = null;
        private System.Windows.Media.Animation.Storyboard m_animSBRightDPI = null;

        /// <summary>
        /// Three timed steps that sweep the crosshair right, then left, then back to centre inside
        /// one storyboard.
        /// </summary>
        private ThicknessAnimation m_animCrosshair_Step1 = null;
        private ThicknessAnimation m_animCrosshair_Step2 = null;
        private ThicknessAnimation m_animCrosshair_Step3 = null;
        private Storyboard m_animSBCrosshair = null;
        /// <summary>
        /// The Left values of steps 1 and 2 are rewritten on every run; step 3 is never changed, so
        /// each sweep ends at a zero margin.
        /// </summary>
        Thickness m_crosshairThicknes_Step1 = new Thickness(0);
        Thickness m_crosshairThicknes_Step2 = new Thickness(0);
        Thickness m_crosshairThicknes_Step3 = new Thickness(0);

        /// <summary>
        /// True while a storyboard is moving a slider thumb, so the value-changed handlers ignore
        /// the in-between values the animation produces.
        /// </summary>
        private bool m_animRunningLeft = false;
        private bool m_animRunningRight = false;

        /// <summary>
        /// Our QuickStrike device event handler object
        /// </summary>
        private IProfileEvents m_events = null;
        /// <summary>
        /// Locally stored qsDevice
        /// </summary>
        private DpiDevice m_deviceDPI = null;

        /// <summary>
        /// A scratch pair reused for every preset written in SetDpiToMouse.
        /// </summary>
        private DpiPair m_dpiPair = new DpiPair();

        /// <summary>
        /// The four presets, one per mode; each is also the Content of the matching DPIRadioButton.
        /// </summary>
        private DPISettingValues m_dpi1;
        private DPISettingValues m_dpi2;
        private DPISettingValues m_dpi3;
        private DPISettingValues m_dpi4;
        #endregion

        #region SETUP

        /// <summary>
        /// Wires the slider and radio button handlers and binds each preset to its button; only LED
        /// 1 starts visible, which matches the first preset being the default choice.
        /// </summary>
        public RAT5Settings() {
            InitializeComponent();

            mainSlider.LeftValueChanged += new RoutedEventHandler(mainSlider_LeftValueChanged);
            mainSlider.RightValueChanged += new RoutedEventHandler(mainSlider_RightValueChanged);

            // Each preset carries its mode, which the handlers later use to pick the LED and the
            // device slot.
            m_dpi1 = new DPISettingValues(DPI_Mode.Mode1);
            m_dpi2 = new DPISettingValues(DPI_Mode.Mode2);
            m_dpi3 = new DPISettingValues(DPI_Mode.Mode3);
            m_dpi4 = new DPISettingValues(DPI_Mode.Mode4);

            DPIRadioButton1.Content = m_dpi1;
            DPIRadioButton2.Content = m_dpi2;
            DPIRadioButton3.Content = m_dpi3;
            DPIRadioButton4.Content = m_dpi4;

            this.DPIRadioButton1.Checked += new RoutedEventHandler(DPIRadioButton_Checked);
            this.DPIRadioButton2.Checked += new RoutedEventHandler(DPIRadioButton_Checked);
            this.DPIRadioButton3.Checked += new RoutedEventHandler(DPIRadioButton_Checked);
            this.DPIRadioButton4.Checked += new RoutedEventHandler(DPIRadioButton_Checked);

            this.DPIRadioButton1.Click += new RoutedEventHandler(DPIRadioButton_Click);
            this.DPIRadioButton2.Click += new RoutedEventHandler(DPIRadioButton_Click);
            this.DPIRadioButton3.Click += new RoutedEventHandler(DPIRadioButton_Click);
            this.DPIRadioButton4.Click += new RoutedEventHandler(DPIRadioButton_Click);

            DPI_LED_1.Visibility = System.Windows.Visibility.Visible;
            DPI_LED_2.Visibility = System.Windows.Visibility.Hidden;
            DPI_LED_3.Visibility = System.Windows.Visibility.Hidden;
            DPI_LED_4.Visibility = System.Windows.Visibility.Hidden;

            // Polling is tied to the control's lifetime: Loaded may start it and Unloaded stops
            // it.
            this.Loaded += new System.Windows.RoutedEventHandler(Settings_Loaded);
            this.Unloaded += new System.Windows.RoutedEventHandler(Settings_Unloaded);
        }
        /// <summary>
        /// Polling and a device refresh start only when a device is open and the page is visible;
        /// otherwise OpenMouseAsDPIDevice or the editor focus handler starts polling later.
        /// </summary>
        private void Settings_Loaded(object sender, RoutedEventArgs e) {

            if (m_deviceDPI == null) return;
            if (m_readMouseMode == null) return;
            if (this.Visibility != Visibility.Visible) return;

            m_readMouseMode.Start();
            ReadAndSetDpiFromMouse();
        }
        /// <summary>
        /// Stops polling but keeps the poller, so a later Loaded can restart it.
        /// </summary>
        private void Settings_Unloaded(object sender, RoutedEventArgs e) {
            if (m_readMouseMode != null) m_readMouseMode.Stop();
        }
        /// <summary>
        /// Stops the poller when the page is finalized.
        /// </summary>
        ~RAT5Settings() {
            if (m_readMouseMode != null) m_readMouseMode.Stop();
        }
        /// <summary>
        /// Click is raised only by user interaction, not when code sets IsChecked, so only a user's
        /// choice is sent to the device; a mode change reported by the mouse is not echoed back.
        /// </summary>
        private void DPIRadioButton_Click(object sender, RoutedEventArgs e) {
            RadioButton btn = sender as RadioButton;
            if (btn == null) return;

            DPISettingValues inSetting = btn.Content as DPISettingValues;

            // need to adjust the dpi to mouse, otherwise buttons/wheel affects won't work
            if (m_deviceDPI != null) {
                // The mode enum is cast to int and used as the device's mode index.
                m_deviceDPI.SetCurrentDpiMode((int)inSetting.Mode);
            }
        }
        /// <summary>
        /// Checked fires for both user clicks and code that sets IsChecked, so the display follows
        /// whichever preset gets selected.
        /// </summary>
        private void DPIRadioButton_Checked(object sender, RoutedEventArgs e) {
            RadioButton btn = sender as RadioButton;
            if (btn == null) return;

            // setup the mode for our displaying stuff
            DPISettingValues inSetting = btn.Content as DPISettingValues;
            SetPageDPIMode(inSetting.Mode);
        }

        /// <summary>
        /// Makes the preset for the given mode current, animates the slider thumbs to its values
        /// and lights its LED; a mode outside Mode1 to Mode4 leaves the current preset unchanged.
        /// When this is called from the Checked handler, setting IsChecked to true on a button that
        /// is already checked does not change the value, so no second Checked event is raised.
        /// </summary>
        private void SetPageDPIMode(DPI_Mode mode) {
            switch (mode) {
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

            AnimateToNewValues(m_currentDPISetting.X_Value, m_currentDPISetting.Y_Value);

            // All four LEDs are hidden first, so exactly one is visible after the switch below.
            DPI_LED_1.Visibility = Visibility.Hidden;
            DPI_LED_2.Visibility = Visibility.Hidden;
            DPI_LED_3.Visibility = Visibility.Hidden;
            DPI_LED_4.Visibility = Visibility.Hidden;

            switch (m_currentDPISetting.Mode) {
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
        /// Replaces the labels with localized text, keeping the current content when no translation
        /// exists; the two section labels are uppercased and the two buttons keep their case.
        /// </summary>
        public void ApplyLocalisationStrings() {
            label_DPISettings.Content = GetLocaleString((string)label_DPISettings.Content, Pr0fileEditorForms.Localize.DPISettings, true);
            label_PrecisionAim.Content = GetLocaleString((string)label_PrecisionAim.Content, Pr0fileEditorForms.Localize.PresisionAim, true);
            resetToDefaults.Content = GetLocaleString((string)resetToDefaults.Content, Pr0fileEditorForms.Localize.ResetToDefaults);
            applyButton.Content = GetLocaleString((string)applyButton.Content, Pr0fileEditorForms.Localize.Apply);

            // The Localize type is passed to the helper together with the resource text for each
            // information box.
            Type localize = new Pr0fileEditorForms.Localize().GetType();
            GeneralHelpers.LoadRTFFromDLL(InformationDPI_Text, Pr0fileEditorForms.Localize.CyborgRATDoubleSliderDPIAdjustment, localize);
            GeneralHelpers.LoadRTFFromDLL(InformationPrecisionAim_Text, Pr0fileEditorForms.Localize.CyborgRATPrecisionAim, localize);
        }
        private string GetLocaleString(string defaultString, string newString) {
            return GetLocaleString(defaultString, newString, false);
        }
        /// <summary>
        /// Uses newString when it is not null, otherwise the default; for example, a default of
        /// "Apply" with a null newString gives "Apply", and newString "Dpi settings" with uppercase
        /// gives "DPI SETTINGS" under the current culture.
        /// </summary>
        private string GetLocaleString(string defaultString, string newString, bool uppercase) {
            string ret = defaultString;

            if (newString != null) {
                ret = newString;
            }
            if (uppercase) {
                ret = ret.ToUpper();
            }
            return ret;
        }
        /// <summary>
        /// Subscribes the page to the shared profile events; it is called at the end of
        /// OnApplyTemplate and is undone by Uninitialize.
        /// </summary>
        public void InitEvents() {
            m_events = EventsInstance.Events;
            if (m_events != null) {
                m_events.EditorGotFocus.Register(Handler_EditorGotFocus);
                m_events.EditorLostFocus.Register(Handler_EditorLostFocus);
                m_events.LanguageChanged.Register(Handler_LanguageChanged);
                m_events.DeviceChanged.Register(Handler_DeviceChanged);
            }
        }
        public void Uninitialize() {
            UnregisterEvents();
        }
        /// <summary>
        /// Mirrors the four registrations in InitEvents; a null m_events means InitEvents found no
        /// events instance, so there is nothing to remove.
        /// </summary>
        private void UnregisterEvents() {
            if (m_events == null) return;

            m_events.EditorGotFocus.Unregister(Handler_EditorGotFocus);
            m_events.EditorLostFocus.Unregister(Handler_EditorLostFocus);
            m_events.LanguageChanged.Unregister(Handler_LanguageChanged);
            m_events.DeviceChanged.Unregister(Handler_DeviceChanged);
        }
        /// <summary>
        /// A null device disables the page and drops the poller. A non-null device is opened and
        /// read only if its alias matches this model; any other device leaves the current device
        /// and enabled state as they are.
        /// </summary>
        void Handler_DeviceChanged(DeviceChangedArgs args) {
            if (args.Device == null) {
                m_deviceDPI = null;
                this.IsEnabled = false;
                if (m_readMouseMode != null) {
                    m_readMouseMode.Stop();
                    m_readMouseMode = null;
                }
            } else if (OpenMouseAsDPIDevice(args.Device.LinkName)) {
                ReadAndSetDpiFromMouse();
            }

        }
        /// <summary>
        /// Refreshes the presets from the mouse and resumes polling while the editor has focus.
        /// </summary>
        void Handler_EditorGotFocus(EventArgs args) {
            if (m_deviceDPI != null) {
                ReadAndSetDpiFromMouse();
            }
            if (m_readMouseMode != null) {
                m_readMouseMode.Start();
            }
        }
        /// <summary>
        /// Refreshes once more before losing focus, then stops polling until focus returns.
        /// </summary>
        void Handler_EditorLostFocus(EventArgs args) {
            if (m_deviceDPI != null) {
                ReadAndSetDpiFromMouse();
            }
            if (m_readMouseMode != null) {
                m_readMouseMode.Stop();
            }
        }
        void Handler_LanguageChanged(NoArgs args) {
            ApplyLocalisationStrings();
        }
        /// <summary>
        /// Returns false, touching nothing, unless the device alias equals RAT5AliasGuid. On a
        /// match it wraps the device, stops and replaces any earlier poller so two never run, and
        /// starts the new one only when the page is loaded and visible; Settings_Loaded covers the
        /// other case.
        /// </summary>
        bool OpenMouseAsDPIDevice(string LinkName) {
            if (TorontoDevice.GetAlias(LinkName).CompareTo(RAT5AliasGuid) != 0) {
                return false;
            }

            Device device = new Device(LinkName);
            if (device == null) {
                return false;
            }
            m_deviceDPI = new DpiDevice(device);
            if (m_readMouseMode != null) {
                m_readMouseMode.Stop();
                m_readMouseMode = null;
            }
            m_readMouseMode = new ReadMouseMode(m_deviceDPI);
            m_readMouseMode.MouseModeChanged += new EventHandler<MouseModeEventArgs>(MouseModeChanged);

            if (this.IsLoaded && this.Visibility == Visibility.Visible) {
                m_readMouseMode.Start();
            }
            this.IsEnabled = true;
            return true;
        }
        /// <summary>
        /// Maps the polled mode number 1 to 4 onto a DPI_Mode; any other number stays None and is
        /// ignored. The early return compares the raw number with the current preset's mode cast to
        /// int, so repeated polls of an unchanged mode do not restart the slider animation; for
        /// example, 3 reported while Mode2 is current switches the page to Mode3.
        /// </summary>
        private void MouseModeChanged(object sender, MouseModeEventArgs e) {
            DPI_Mode mode = DPI_Mode.None;
            switch (e.Mode) {
                case 1:
                    mode = DPI_Mode.Mode1;
                    break;
                case 2:
                    mode = DPI_Mode.Mode2;
                    break;
                case 3:
                    mode = DPI_Mode.Mode3;
                    break;
                case 4:
                    mode = DPI_Mode.Mode4;
                    break;
            }
            if (e.Mode == (int)m_currentDPISetting.Mode) return;

            if (mode != DPI_Mode.None) {
                SetPageDPIMode(mode);
            }
        }
        #endregion

        #region EVENTS

        /// <summary>
        /// Only a real drag counts as an edit: the left button is down, the pointer is over the
        /// slider and no animation is running. The stepped value is stored in the current preset,
        /// and the device is not written until Apply.
        /// </summary>
        private void mainSlider_LeftValueChanged(object sender, EventArgs e) {
            if (m_animRunningLeft == false && Mouse.LeftButton == MouseButtonState.Pressed && mainSlider.IsMouseOver) {
                // current value
                m_currentDPISetting.X_Value = mainSlider.steppedLeftValue();
                applyButton.IsEnabled = true;
            }
        }
        /// <summary>
        /// Same rule as the left thumb, feeding the preset's Y value.
        /// </summary>
        private void mainSlider_RightValueChanged(object sender, EventArgs e) {
            if (m_animRunningRight == false && Mouse.LeftButton == MouseButtonState.Pressed && mainSlider.IsMouseOver) {
                // current value
                m_currentDPISetting.Y_Value = mainSlider.steppedRightValue();
                applyButton.IsEnabled = true;
            }
        }
        /// <summary>
        /// The one slider value goes to both axes, truncated to int (37.8 becomes 37), and is
        /// written to the device object straight away rather than held back for Apply.
        /// </summary>
        private void PrecisionSlider_ValueChanged(object sender, RoutedEventArgs e) {
            if (m_deviceDPI != null) {
                m_deviceDPI.PrecisionX = (int)(precisionSlider.Value);
                m_deviceDPI.PrecisionY = (int)(precisionSlider.Value);
            }
        }
        #endregion

        #region DEVICE SPECIFIC SECTIONS

        /// <summary>
        /// All four presets are written before a single Commit.
        /// </summary>
        private void SetDpiToMouse() {
            SetDpiToMouse(DPI_Mode.Mode1);
            SetDpiToMouse(DPI_Mode.Mode2);
            SetDpiToMouse(DPI_Mode.Mode3);
            SetDpiToMouse(DPI_Mode.Mode4);
            if (m_deviceDPI != null) {
                m_deviceDPI.Commit();
            }
        }
        /// <summary>
        /// Copies the preset into the shared pair, truncating each double to int (1500.0 becomes
        /// 1500), then writes it to the device slot for that mode; nothing happens when no device
        /// is open.
        /// </summary>
        private void SetDpiToMouse(DPI_Mode mode) {
            if (m_deviceDPI != null) {
                switch (mode) {
                    case DPI_Mode.Mode1:
                        m_dpiPair.X = (int)(m_dpi1.X_Value);
                        m_dpiPair.Y = (int)(m_dpi1.Y_Value);
                        break;
                    case DPI_Mode.Mode2:
                        m_dpiPair.X = (int)(m_dpi2.X_Value);
                        m_dpiPair.Y = (int)(m_dpi2.Y_Value);
                        break;
                    case DPI_Mode.Mode3:
                        m_dpiPair.X = (int)(m_dpi3.X_Value);
                        m_dpiPair.Y = (int)(m_dpi3.Y_Value);
                        break;
                    case DPI_Mode.Mode4:
                        m_dpiPair.X = (int)(m_dpi4.X_Value);
                        m_dpiPair.Y = (int)(m_dpi4.Y_Value);
                        break;
                }
                m_deviceDPI.MouseDpi((int)mode, m_dpiPair);
            }
        }

        /// <summary>
        /// Returns null when no device is open; callers treat null as "leave this preset
        /// unchanged".
        /// </summary>
        private DpiPair ReadDpiFromMouse(DPI_Mode mode) {
            if (m_deviceDPI == null) {
                return null;
            }

            DpiPair dpiPairInfo = m_deviceDPI.MouseDpi((int)mode);
            return dpiPairInfo;
        }

        /// <summary>
        /// Packs the device's precision axes into a pair; ReadAndSetDpiFromMouse uses only X.
        /// </summary>
        private DpiPair ReadPrecisionSlider() {
            if (m_deviceDPI == null) {
                return null;
            }
            DpiPair dpiPairInfo = new DpiPair(m_deviceDPI.PrecisionX, m_deviceDPI.PrecisionY);
            return dpiPairInfo;
        }
        #endregion
        #region GUI FUNCTIONALITY

        /// <summary>
        /// The order matters: storyboards are built before the defaults are set and the device is
        /// read, so the later calls to AnimateToNewValues can animate instead of jumping.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            // setup our sliders

            #region DPI Left/Right animation setup
            m_animLeftDPI = new DoubleAnimation();
            m_animSBLeftDPI = new Storyboard();
            // A 0.15 s move. FillBehavior.Stop releases the animated value once the storyboard
            // ends, which is why the Completed handler writes the final value into the slider
            // itself.
            m_animLeftDPI.Duration = new Duration(TimeSpan.FromSeconds(0.15));
            m_animSBLeftDPI.Children.Add(m_animLeftDPI);
            m_animSBLeftDPI.FillBehavior = FillBehavior.Stop; // only animate once.
            // The target is looked up by name in the element passed to Begin(this).
            Storyboard.SetTargetName(m_animLeftDPI, mainSlider.Name); // set the target ready for when we begin
            Storyboard.SetTargetProperty(m_animLeftDPI, new PropertyPath(DoubleSlider.LeftValueProperty));
            m_animSBLeftDPI.Completed += animSBLeftDPI_Completed;

            m_animRightDPI = new DoubleAnimation();
            m_animSBRightDPI = new Storyboard();
            m_animRightDPI.Duration = new Duration(TimeSpan.FromSeconds(0.15));
            m_animSBRightDPI.Children.Add(m_animRightDPI);
            m_animSBRightDPI.FillBehavior = FillBehavior.Stop; // only animate once.
            Storyboard.SetTargetName(m_animRightDPI, mainSlider.Name); // set the target ready for when we begin
            Storyboard.SetTargetProperty(m_animRightDPI, new PropertyPath(DoubleSlider.RightValueProperty));
            m_animSBRightDPI.Completed += animSBRightDPI_Completed;
            #endregion

            #region Crosshair Animation Setup
            #region Step 1
            // Step 1 runs from 0 to 0.15 s and moves from the current margin to +offset.
            m_animCrosshair_Step1 = new ThicknessAnimation();
            m_animCrosshair_Step1.Duration = new Duration(TimeSpan.FromSeconds(0.15));
            #endregion Step 1
            #region Step 2
            m_animCrosshair_Step2 = new ThicknessAnimation();
            // Step 2 runs from 0.15 s to 0.45 s and covers twice the distance, from +offset to
            // -offset, in twice the time, so the speed matches step 1.
            m_animCrosshair_Step2.BeginTime = TimeSpan.FromSeconds(0.15);
            m_animCrosshair_Step2.Duration = new Duration(TimeSpan.FromSeconds(0.30));
            #endregion Step 2
            #region Step 3
            m_animCrosshair_Step3 = new ThicknessAnimation();
            // Step 3 starts at 0.45 s and returns to zero in 0.15 s; the whole sweep takes 0.6 s
            // before Completed starts it again.
            m_animCrosshair_Step3.BeginTime = TimeSpan.FromSeconds(0.15 + 0.15 + 0.15);
            m_animCrosshair_Step3.Duration = new Duration(TimeSpan.FromSeconds(0.15));
            #endregion Step 3

            m_animSBCrosshair = new Storyboard();
            m_animSBCrosshair.FillBehavior = FillBehavior.Stop; // only animate once.

            // step 1
            m_animSBCrosshair.Children.Add(m_animCrosshair_Step1);
            Storyboard.SetTargetName(m_animCrosshair_Step1, precisionCrosshair.Name); // set the target ready for when we begin
            Storyboard.SetTargetProperty(m_animCrosshair_Step1, new PropertyPath(Rectangle.MarginProperty));

            // step 2
            m_animSBCrosshair.Children.Add(m_animCrosshair_Step2);
            Storyboard.SetTargetName(m_animCrosshair_Step2, precisionCrosshair.Name); // set the target ready for when we begin
            Storyboard.SetTargetProperty(m_animCrosshair_Step2, new PropertyPath(Rectangle.MarginProperty));

            // step 3
            m_animSBCrosshair.Children.Add(m_animCrosshair_Step3);
            Storyboard.SetTargetName(m_animCrosshair_Step3, precisionCrosshair.Name); // set the target ready for when we begin
            Storyboard.SetTargetProperty(m_animCrosshair_Step3, new PropertyPath(Rectangle.MarginProperty));

            // completed event
            m_animSBCrosshair.Completed += animSBCrosshair_Completed;
            #endregion Crosshair Animationn

            // Builds the radio buttons' templates now, before presets are filled in and buttons
            // are checked below.
            DPIRadioButton1.ApplyTemplate();
            DPIRadioButton2.ApplyTemplate();
            DPIRadioButton3.ApplyTemplate();
            DPIRadioButton4.ApplyTemplate();

            // Fills the four presets with the built-in values without touching the device; a
            // mouse already plugged in then replaces them with its own.
            SetDefaults(false);

            // A mouse already plugged in when the page is created is opened and read here, because
            // no DeviceChanged event will report it.
            if (Seeds.Instance.PluggedInSeed != null) {
                if (OpenMouseAsDPIDevice(Seeds.Instance.PluggedInSeed.LinkName)) {
                    ReadAndSetDpiFromMouse();
                }
            }

            // Starts the endless crosshair loop; animSBCrosshair_Completed keeps it going.
            RunCrosshairAnimation();

            if (Seeds.Instance.CurSeedPluggedIn) {
                this.IsEnabled = true;
            }

            // Without a device nothing else checks a button, so the first one is checked here; its
            // Checked handler sets m_currentDPISetting, which stays null otherwise.
            if (m_deviceDPI == null) {
                DPIRadioButton1.IsChecked = true;
            }

            // Localisation and event registration come last, after the controls they touch are
            // ready.
            ApplyLocalisationStrings();
            InitEvents();
        }

        /// <summary>
        /// Because of FillBehavior.Stop, the final value is written to the slider and the preset
        /// explicitly, then the flag is cleared so drags are counted again.
        /// </summary>
        void animSBLeftDPI_Completed(object sender, EventArgs e) {
            mainSlider.LeftValue = (double)m_animLeftDPI.To.Value;
            m_currentDPISetting.X_Value = (double)m_animLeftDPI.To.Value;
            m_animRunningLeft = false;
        }
        void animSBRightDPI_Completed(object sender, EventArgs e) {
            mainSlider.RightValue = (double)m_animRightDPI.To.Value;
            m_currentDPISetting.Y_Value = (double)m_animRightDPI.To.Value;
            m_animRunningRight = false;
        }

        /// <summary>
        /// Restarting from Completed makes the crosshair loop forever and picks up the latest
        /// precision value on each pass.
        /// </summary>
        void animSBCrosshair_Completed(object sender, EventArgs e) {
            RunCrosshairAnimation();
        }

        /// <summary>
        /// Animates each thumb only if its value differs, setting the matching running flag. Before
        /// OnApplyTemplate has built the storyboards, it assigns the current preset's values
        /// directly; callers pass those same values.
        /// </summary>
        private void AnimateToNewValues(double newLeftValue, double newRightValue) {
            // left animate
            if (mainSlider.LeftValue != newLeftValue) {
                if (m_animLeftDPI != null && m_animSBLeftDPI != null) {
                    m_animLeftDPI.To = newLeftValue;
                    m_animLeftDPI.From = mainSlider.LeftValue;
                    m_animSBLeftDPI.Begin(this);
                    m_animRunningLeft = true;
                } else {
                    mainSlider.LeftValue = m_currentDPISetting.X_Value;
                }
            }

            // right animate
            if (mainSlider.RightValue != newRightValue) {
                if (m_animRightDPI != null && m_animSBRightDPI != null) {
                    m_animRightDPI.To = newRightValue;
                    m_animRightDPI.From = mainSlider.RightValue;
                    m_animSBRightDPI.Begin(this);
                    m_animRunningRight = true;
                } else {
                    mainSlider.RightValue = m_currentDPISetting.Y_Value;
                }
            }
        }

        /// <summary>
        /// The travel is the grid width minus the crosshair width, and the offset is the precision
        /// value taken as a percentage of it. For example, a 200-wide grid, a 20-wide crosshair and
        /// precision 50 give 180 × 50 / 100 = 90, so the margin goes 0 → 90 → -90 → 0. Before the
        /// storyboard exists, the margin is only reset to zero.
        /// </summary>
        private void RunCrosshairAnimation() {
            if (m_animCrosshair_Step1 == null) {
                precisionCrosshair.Margin = new Thickness(0);
                return;
            }
            double crossheair_width = precisionPointerGrid.ActualWidth - precisionCrosshair.ActualWidth;
            double thickness_width = ((precisionSlider.Value * crossheair_width) / 100);

            m_crosshairThicknes_Step1.Left = thickness_width;
            m_crosshairThicknes_Step2.Left = thickness_width * -1;

            m_animCrosshair_Step1.To = m_crosshairThicknes_Step1;
            m_animCrosshair_Step1.From = precisionCrosshair.Margin;

            m_animCrosshair_Step2.From = m_crosshairThicknes_Step1;
            m_animCrosshair_Step2.To = m_crosshairThicknes_Step2;

            m_animCrosshair_Step3.From = m_crosshairThicknes_Step2;
            m_animCrosshair_Step3.To = m_crosshairThicknes_Step3;

            m_animSBCrosshair.Begin(this);
        }

        /// <summary>
        /// Loads the built-in presets 750, 1500, 2500 and 4000 for both axes. Only with resetMouse
        /// and an open device does it reset and commit the mouse, pausing 100 ms after each step
        /// before reading the values back so the page shows what the device now holds.
        /// </summary>
        private void SetDefaults(bool resetMouse) {
            // this will reset the DPI buttons to default values, 
            // and reset the mouse if specified.

            // setup default parameters, from dpi_mode1 to dpi_mode4
            m_dpi1.X_Value = 750;
            m_dpi1.Y_Value = 750;

            m_dpi2.X_Value = 1500;
            m_dpi2.Y_Value = 1500;

            m_dpi3.X_Value = 2500;
            m_dpi3.Y_Value = 2500;

            m_dpi4.X_Value = 4000;
            m_dpi4.Y_Value = 4000;

            if (resetMouse == true && m_deviceDPI != null) {
                m_deviceDPI.Reset();
                Thread.Sleep(100);
                m_deviceDPI.Commit();
                Thread.Sleep(100);
                ReadAndSetDpiFromMouse();
            }
        }
        /// <summary>
        /// Reads each mode from the device, clamps it to the slider range and stores it in its
        /// preset; a mode that returns null keeps its old values. It then syncs the precision
        /// slider, re-animates the current preset and marks the page as matching the device: Apply
        /// is off and Reset is on. Last, it checks the button for the device's active mode, with
        /// any unknown mode falling back to button 1; that check can raise Checked, which runs
        /// SetPageDPIMode.
        /// </summary>
        private void ReadAndSetDpiFromMouse() {
            DpiPair dpiPairInfo = null;

            // set DPI 1
            dpiPairInfo = ReadDpiFromMouse(DPI_Mode.Mode1);
            if (dpiPairInfo != null) {
                dpiPairInfo = CheckAndSetValues(dpiPairInfo);
                m_dpi1.X_Value = dpiPairInfo.X;
                m_dpi1.Y_Value = dpiPairInfo.Y;
            }

            // set DPI 2
            dpiPairInfo = ReadDpiFromMouse(DPI_Mode.Mode2);
            if (dpiPairInfo != null) {
                dpiPairInfo = CheckAndSetValues(dpiPairInfo);
                m_dpi2.X_Value = dpiPairInfo.X;
                m_dpi2.Y_Value = dpiPairInfo.Y;
            }

            // set DPI 3
            dpiPairInfo = ReadDpiFromMouse(DPI_Mode.Mode3);
            if (dpiPairInfo != null) {
                dpiPairInfo = CheckAndSetValues(dpiPairInfo);
                m_dpi3.X_Value = dpiPairInfo.X;
                m_dpi3.Y_Value = dpiPairInfo.Y;
            }

            // set DPI 4
            dpiPairInfo = ReadDpiFromMouse(DPI_Mode.Mode4);
            if (dpiPairInfo != null) {
                dpiPairInfo = CheckAndSetValues(dpiPairInfo);
                m_dpi4.X_Value = dpiPairInfo.X;
                m_dpi4.Y_Value = dpiPairInfo.Y;
            }

            // Precision is read as a pair, but only X drives the slider.
            dpiPairInfo = ReadPrecisionSlider();
            if (dpiPairInfo != null) {
                precisionSlider.Value = dpiPairInfo.X;
            }

            if (m_currentDPISetting != null) {
                AnimateToNewValues(m_currentDPISetting.X_Value, m_currentDPISetting.Y_Value);

                resetToDefaults.IsEnabled = true;
                applyButton.IsEnabled = false;
            }

            if (m_deviceDPI != null) {
                DPI_Mode CurrentDPIMode = (DPI_Mode)m_deviceDPI.GetCurrentDpiMode();
                // set the current dpi radio button
                switch (CurrentDPIMode) {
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
        /// Clamps both axes into the slider's Minimum to Maximum range, editing the given pair in
        /// place and returning it. For example, with a Minimum of 200, a reported X of 100 becomes
        /// 200.
        /// </summary>
        private DpiPair CheckAndSetValues(DpiPair dpiValues) {
            // checks to see if the dpi range is outside what the slider supports

            if (dpiValues.X < (int)mainSlider.Minimum) {
                dpiValues.X = (int)mainSlider.Minimum;
            }
            if (dpiValues.X > (int)mainSlider.Maximum) {
                dpiValues.X = (int)mainSlider.Maximum;
            }
            if (dpiValues.Y < (int)mainSlider.Minimum) {
                dpiValues.Y = (int)mainSlider.Minimum;
            }
            if (dpiValues.Y > (int)mainSlider.Maximum) {
                dpiValues.Y = (int)mainSlider.Maximum;
            }

            return dpiValues;
        }
        /// <summary>
        /// SetDefaults may re-enable Reset through ReadAndSetDpiFromMouse; both buttons are
        /// disabled afterwards, so the page ends in the "no pending changes" state.
        /// </summary>
        private void ResetToDefaults_Click(object sender, RoutedEventArgs e) {
            SetDefaults(true);
            resetToDefaults.IsEnabled = false;
            applyButton.IsEnabled = false;
        }

        /// <summary>
        /// Writes all four presets, not only the current one, and commits; Reset becomes available
        /// again afterwards.
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e) {
            SetDpiToMouse();

            applyButton.IsEnabled = false;
            resetToDefaults.IsEnabled = true;
        }
        #endregion
        #region DPI SETTINGS
        /// <summary>
        /// The alias that OpenMouseAsDPIDevice compares against; only a device reporting this alias
        /// is opened.
        /// </summary>
        private Guid RAT5AliasGuid = new Guid("9089e681-30ab-4a7f-901b-20e9634ce580");
        #endregion
        /// <summary>
        /// A setter-only interface member that forwards to the control's own IsEnabled, so code
        /// holding the page through the interface can only enable or disable it.
        /// </summary>
        bool Zalvazo.Interfaces.IWPFSettingsPage.IsEnabled {
            set {
                this.IsEnabled = value;
            }
        }
    }
}
