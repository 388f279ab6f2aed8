/*
 * Drives a WPF settings page for a DPI-switching mouse. Four DPI presets, each with an X and a Y
 * value, are shown through four radio buttons and a two-thumb slider, and a precision slider feeds
 * the device's precision values. A device is opened by OpenMouseAsDPIDevice, either in
 * OnApplyTemplate or on a DeviceChanged event. ReadAndSetDpiFromMouse then pulls every preset and
 * the active mode into the page, and Apply pushes the presets back through SetDpiToMouse and one
 * Commit. A ReadMouseMode reader reports mode switches made on the device; it is started and
 * stopped on load, unload, editor focus and device changes. Slider moves are animated, and flags
 * keep those animated changes from counting as user edits.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Zalvazo.Devices;
using Zalvazo.Interfaces;

namespace CyborgMouse_V5
{
    /// <summary>
    /// This controls displays the settings associated with thecyborgRATv52369 and registers for the callbacks associated with them.
    /// </summary>
    public partial class RAT7Settings : UserControl, Zalvazo.Interfaces.IWPFSettingsPage
    {
        #region Fields

        /// <summary>
        /// OpenMouseAsDPIDevice opens only a device whose alias from TorontoDevice.GetAlias
        /// compares equal to this GUID; any other link name is turned down with no state changed.
        /// </summary>
        private Guid RAT7AliasGuid = new Guid("fa5bd368-039f-4360-882d-6aae5d56557e");

        /// <summary>
        /// The preset shown on the double slider. It is the same object as one of m_dpi1 to m_dpi4,
        /// held as a radio button's Content, so slider edits written into it change that preset
        /// directly. Only SetPageDPIMode sets it, so it stays null until a radio button has been
        /// checked.
        /// </summary>
        private DPISettingValues m_currentDPISetting;
        /// <summary>
        /// Reports mode switches from the device through MouseModeChanged. It exists only while a
        /// matching device is open, and each successful OpenMouseAsDPIDevice replaces it.
        /// </summary>
        private ReadMouseMode m_readMouseMode;

        //////////////////////////
        /// Animation control
        /// |-------
        private System.Windows.Media.Animation.DoubleAnimation m_animLeftDPI;
        /// <summary>
        /// The left and right storyboards each hold one DoubleAnimation on one thumb of mainSlider.
        /// They are built in OnApplyTemplate, so they are null before that, and AnimateToNewValues
        /// checks for that case.
        /// </summary>
        private System.Windows.Media.Animation.Storyboard m_animSBLeftDPI;

        private System.Windows.Media.Animation.DoubleAnimation m_animRightDPI;
        private System.Windows.Media.Animation.Storyboard m_animSBRightDPI;

        /// <summary>
        /// These thicknesses are reused on every sweep. Only Left of steps 1 and 2 is rewritten, so
        /// step 3 always ends at a zero margin.
        /// </summary>
        private System.Windows.Thickness m_crosshairThicknes_Step1 = new System.Windows.Thickness(0);
        private System.Windows.Thickness m_crosshairThicknes_Step2 = new System.Windows.Thickness(0);
        private System.Windows.Thickness m_crosshairThicknes_Step3 = new System.Windows.Thickness(0);
        /// <summary>
        /// The three steps play one after another in m_animSBCrosshair to move the crosshair out,
        /// across and back.
        /// </summary>
        private System.Windows.Media.Animation.ThicknessAnimation m_animCrosshair_Step1;
        private System.Windows.Media.Animation.ThicknessAnimation m_animCrosshair_Step2;
        private System.Windows.Media.Animation.ThicknessAnimation m_animCrosshair_Step3;
        private System.Windows.Media.Animation.Storyboard m_animSBCrosshair;
        /// <summary>
        /// True while a thumb animation runs. The slider ValueChanged handlers check these flags so
        /// that animated value changes do not overwrite the preset or enable Apply.
        /// </summary>
        private bool m_animRunningLeft = false;
        private bool m_animRunningRight = false;

        private Zalvazo.Interfaces.IProfileEvents m_events;

        /// <summary>
        /// Null whenever no matching device is open; the device reads and writes in this page test
        /// it before use.
        /// </summary>
        private DpiDevice m_deviceDPI;
        /// <summary>
        /// One pair shared by every SetDpiToMouse call; its X and Y are overwritten before each
        /// MouseDpi write.
        /// </summary>
        private Zalvazo.Devices.DpiPair m_dpiPair;

        /// <summary>
        /// The four presets. Each radio button's Content points to one of them, so the buttons,
        /// m_currentDPISetting and the device read and write paths all share these objects.
        /// </summary>
        private DPISettingValues m_dpi1;
        private DPISettingValues m_dpi2;
        private DPISettingValues m_dpi3;
        private DPISettingValues m_dpi4;
        #endregion

        #region Constructors       
        /// <summary>
        /// Initialises a new instance of the <see cref="RAT7Settings"/> class.
        /// </summary>
        public RAT7Settings()
        {
            // Required to initialize variables
            InitializeComponent();

            // Thumb changes made by dragging are written into the current preset; the handlers
            // filter out changes made by animation or code.
            this.mainSlider.LeftValueChanged += new RoutedEventHandler(mainSlider_LeftValueChanged);
            this.mainSlider.RightValueChanged += new RoutedEventHandler(mainSlider_RightValueChanged);

            // Each preset becomes one radio button's Content. The Checked and Click handlers read
            // the mode back from that Content, so button N must stay paired with ModeN.
            m_dpi1 = new DPISettingValues(DPI_Mode.Mode1);
            m_dpi2 = new DPISettingValues(DPI_Mode.Mode2);
            m_dpi3 = new DPISettingValues(DPI_Mode.Mode3);
            m_dpi4 = new DPISettingValues(DPI_Mode.Mode4);

            this.DPIRadioButton1.Content = m_dpi1;
            this.DPIRadioButton2.Content = m_dpi2;
            this.DPIRadioButton3.Content = m_dpi3;
            this.DPIRadioButton4.Content = m_dpi4;

            // Checked only updates the page, while Click also switches the device's mode. Setting
            // IsChecked from code raises Checked but not Click, so a mode taken from the device is
            // never sent back to it.
            this.DPIRadioButton1.Checked += new RoutedEventHandler(DPIRadioButton_Checked);
            this.DPIRadioButton2.Checked += new RoutedEventHandler(DPIRadioButton_Checked);
            this.DPIRadioButton3.Checked += new RoutedEventHandler(DPIRadioButton_Checked);
            this.DPIRadioButton4.Checked += new RoutedEventHandler(DPIRadioButton_Checked);

            this.DPIRadioButton1.Click += new RoutedEventHandler(DPIRadioButton_Click);
            this.DPIRadioButton2.Click += new RoutedEventHandler(DPIRadioButton_Click);
            this.DPIRadioButton3.Click += new RoutedEventHandler(DPIRadioButton_Click);
            this.DPIRadioButton4.Click += new RoutedEventHandler(DPIRadioButton_Click);

            // Mode 1's LED starts lit; SetPageDPIMode resets all four LEDs whenever a mode is
            // chosen.
            this.DPI_LED_1.Visibility = System.Windows.Visibility.Visible;
            this.DPI_LED_2.Visibility = System.Windows.Visibility.Hidden;
            this.DPI_LED_3.Visibility = System.Windows.Visibility.Hidden;
            this.DPI_LED_4.Visibility = System.Windows.Visibility.Hidden;

            m_dpiPair = new Zalvazo.Devices.DpiPair();

            // Loaded and Unloaded start and stop the mode reader so that it polls only while the
            // page is in the visual tree.
            this.Loaded += new RoutedEventHandler(Settings_Loaded);
            this.Unloaded += new RoutedEventHandler(Settings_Unloaded);
        }

        void Settings_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts the reader and refreshes the presets only when a device and a reader exist
            // and the page is visible. Otherwise the reader is started later by
            // OpenMouseAsDPIDevice or Handler_EditorGotFocus.
            if (m_deviceDPI == null) return;
            if (m_readMouseMode == null) return;
            if (this.Visibility != System.Windows.Visibility.Visible) return;
            m_readMouseMode.Start();

            ReadAndSetDpiFromMouse();
        }

        void Settings_Unloaded(object sender, RoutedEventArgs e)
        {
            // The reader is stopped but kept, so a later Loaded or EditorGotFocus can start it
            // again.
            if (m_readMouseMode != null)
            {
                m_readMouseMode.Stop();
            }
        }

        ~RAT7Settings()
        {
            // Stops the reader if the page is collected without having been unloaded.
            if (m_readMouseMode != null)
            {
                m_readMouseMode.Stop();
            }
        }

        /// <summary>
        /// Event handler for the DPI RadioButtons being clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DPIRadioButton_Click(object sender, RoutedEventArgs e)
        {
            // Click comes only from a user click, so this is the path that changes the device's
            // active mode; the page's own display is updated by the Checked handler.
            RadioButton rb = sender as RadioButton;
            if (rb == null) return;

            DPISettingValues newMode = rb.Content as DPISettingValues;
            if (m_deviceDPI != null)
            {
                // The mode enum is cast to the int mode index that SetCurrentDpiMode takes.
                m_deviceDPI.SetCurrentDpiMode((int)newMode.Mode);
            }
        }

        /// <summary>
        /// Event handler for the DPI RadioButtons being checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DPIRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Fires for user clicks and for code that sets IsChecked alike, so it only updates the
            // page and never writes to the device.
            RadioButton rb = sender as RadioButton;
            if (rb == null) return;

            DPISettingValues newMode = rb.Content as DPISettingValues;
            SetPageDPIMode(newMode.Mode);
        }

        void SetPageDPIMode(DPI_Mode mode)
        {
            // Selects the preset and radio button for the mode. Setting IsChecked on a button that
            // is already checked raises no new Checked event, which stops the recursion when this
            // runs from DPIRadioButton_Checked. If MouseModeChanged checks a new button, Checked
            // runs this method once more for the same mode before the outer call goes on.
            // DPI_Mode.None or any unlisted value leaves the previous preset current.
            switch (mode)
            {
                case DPI_Mode.Mode1:
                    m_currentDPISetting = this.DPIRadioButton1.Content as DPISettingValues;
                    this.DPIRadioButton1.IsChecked = true;
                    break;
                case DPI_Mode.Mode2:
                    m_currentDPISetting = this.DPIRadioButton2.Content as DPISettingValues;
                    this.DPIRadioButton2.IsChecked = true;
                    break;
                case DPI_Mode.Mode3:
                    m_currentDPISetting = this.DPIRadioButton3.Content as DPISettingValues;
                    this.DPIRadioButton3.IsChecked = true;
                    break;
                case DPI_Mode.Mode4:
                    m_currentDPISetting = this.DPIRadioButton4.Content as DPISettingValues;
                    this.DPIRadioButton4.IsChecked = true;
                    break;
                default:
                    break;
            }

            // All four LEDs are hidden first, so only the LED for the current preset's mode is
            // left visible.
            this.DPI_LED_1.Visibility = System.Windows.Visibility.Hidden;
            this.DPI_LED_2.Visibility = System.Windows.Visibility.Hidden;
            this.DPI_LED_3.Visibility = System.Windows.Visibility.Hidden;
            this.DPI_LED_4.Visibility = System.Windows.Visibility.Hidden;
            switch (m_currentDPISetting.Mode)
            {
                case DPI_Mode.Mode1:
                    this.DPI_LED_1.Visibility = System.Windows.Visibility.Visible;
                    break;
                case DPI_Mode.Mode2:
                    this.DPI_LED_2.Visibility = System.Windows.Visibility.Visible;
                    break;
                case DPI_Mode.Mode3:
                    this.DPI_LED_3.Visibility = System.Windows.Visibility.Visible;
                    break;
                case DPI_Mode.Mode4:
                    this.DPI_LED_4.Visibility = System.Windows.Visibility.Visible;
                    break;
                default:
                    break;
            }

            // The slider moves to the preset's values through an animation; the Completed handlers
            // write the final thumb values.
            this.AnimateToNewValues(m_currentDPISetting.X_Value, m_currentDPISetting.Y_Value);
        }
        /// <summary>
        /// This is called when the settings page has the users selection of language passed down for localisation
        /// The control should use this to ensure the appropriate language is used throuhgout the control.
        /// </summary>
        public void ApplyLocalisationStrings()
        {
            // The two headings are forced to upper case, while the buttons keep the resource's
            // casing. A null resource leaves the control's current content in place.
            this.label_DPISettings.Content = GetLocaleString((string)this.label_DPISettings.Content,
                Pr0fileEditorForms.Localize.DPISettings, true);
            this.label_PrecisionAim.Content = GetLocaleString((string)this.label_PrecisionAim.Content,
                Pr0fileEditorForms.Localize.PresisionAim, true);
            this.resetToDefaults.Content = GetLocaleString((string)this.resetToDefaults.Content,
                Pr0fileEditorForms.Localize.ResetToDefaults);
            this.applyButton.Content = GetLocaleString((string)this.applyButton.Content,
                Pr0fileEditorForms.Localize.Apply);

            // A Localize instance is created only to get its Type, which LoadRTFFromDLL receives
            // along with each information text.
            Type local = new Pr0fileEditorForms.Localize().GetType();
            Zalvazo.Helpers.GeneralHelpers.LoadRTFFromDLL(this.InformationDPI_Text, Pr0fileEditorForms.Localize.CyborgRATDoubleSliderDPIAdjustment, local);
            Zalvazo.Helpers.GeneralHelpers.LoadRTFFromDLL(this.InformationPrecisionAim_Text, Pr0fileEditorForms.Localize.CyborgRATPrecisionAim, local);
        }

        /// <summary>
        /// Return the containing string of the resource passed in, unless it is null, then return the default passed in.
        /// </summary>
        /// <param name="defaultString">The default string when no resource exists.</param>
        /// <param name="newString">The resource string wanted.</param>
        /// <returns>The correct localisation string for the resource</returns>
        private string GetLocaleString(string defaultString, string newString)
        {
            return GetLocaleString(defaultString, newString, false);
        }

        private string GetLocaleString(string defaultString, string newString, bool uppercase)
        {
            // Picks newString when it is not null and otherwise keeps defaultString, then
            // upper-cases the result when asked. For example, default "Apply", a null resource and
            // uppercase true give "APPLY". ToUpper uses the current culture.
            string localeStr = defaultString;

            if (newString != null)
            {
                localeStr = newString;
            }

            if (uppercase)
            {
                localeStr = localeStr.ToUpper();
            }

            return localeStr;
        }

        /// <summary>
        /// Initialise our event handlers
        /// </summary>
        public void InitEvents()
        {
            // Takes the shared profile event hub and registers four handlers, which
            // UnregisterEvents removes again, so the two lists must be kept in step. A null hub
            // registers nothing, and UnregisterEvents then returns at once.
            m_events = Zalvazo.ProfileEvents.EventsInstance.Events;
            if (m_events != null)
            {
                m_events.EditorGotFocus.Register(Handler_EditorGotFocus);
                m_events.EditorLostFocus.Register(Handler_EditorLostFocus);
                m_events.LanguageChanged.Register(Handler_LanguageChanged);
                m_events.DeviceChanged.Register(Handler_DeviceChanged);
            }
        }
        /// <summary>
        /// Clean up before this control is removed.
        /// </summary>
        public void Uninitialize()
        {
            // Unregistering keeps the event hub from calling into this page after it is removed.
            UnregisterEvents();
        }
        private void UnregisterEvents()
        {
            if (m_events == null) return;
            m_events.EditorGotFocus.Unregister(Handler_EditorGotFocus);
            m_events.EditorLostFocus.Unregister(Handler_EditorLostFocus);
            m_events.LanguageChanged.Unregister(Handler_LanguageChanged);
            m_events.DeviceChanged.Unregister(Handler_DeviceChanged);
        }

        private void Handler_DeviceChanged(Zalvazo.CustomArgs.DeviceChangedArgs args)
        {
            // A null device means the device was removed: the page drops it, disables itself, and
            // stops and discards the reader. Otherwise the new device is opened only if its alias
            // matches, and a non-matching device leaves the current device, reader and enabled
            // state as they were.
            if (args.Device == null) //device removed
            {
                m_deviceDPI = null;
                this.IsEnabled = false;
                if (m_readMouseMode != null)
                {
                    m_readMouseMode.Stop();
                    m_readMouseMode = null;
                }
            }
            else
            {
                if (OpenMouseAsDPIDevice(args.Device.LinkName))
                {
                    ReadAndSetDpiFromMouse();
                }
            }
        }

        /// <summary>
        /// Handler for when the user makes an edit
        /// </summary>
        /// <param name="args"></param>
        private void Handler_EditorGotFocus(EventArgs args)
        {
            // Refreshes the presets from the device first so the page shows its stored values,
            // then resumes mode polling.
            if (m_deviceDPI != null)
            {
                ReadAndSetDpiFromMouse();
            }
            if (m_readMouseMode != null)
            {
                m_readMouseMode.Start();
            }
        }

        /// <summary>
        /// Handler for whewn the editor loses focus.
        /// </summary>
        /// <param name="args"></param>
        private void Handler_EditorLostFocus(EventArgs args)
        {
            // Takes one last refresh from the device, then stops polling until focus returns.
            if (m_deviceDPI != null)
            {
                ReadAndSetDpiFromMouse();
            }
            if (m_readMouseMode != null)
            {
                m_readMouseMode.Stop();
            }
        }

        /// <summary>
        /// Handler for when the language has been changed by the user.
        /// </summary>
        /// <param name="args"></param>
        private void Handler_LanguageChanged(Zalvazo.CustomArgs.NoArgs args)
        {
            // Relabels every text from the newly selected language's resources.
            ApplyLocalisationStrings();
        }
        #endregion

        #region Private Methods (1)
        private bool OpenMouseAsDPIDevice(string LinkName)
        {
            // Returns false before any state changes when the alias differs. On a match it wraps
            // the link in a DpiDevice, swaps in a new reader wired to MouseModeChanged and enables
            // the page. Callers follow a true result with ReadAndSetDpiFromMouse.
            if (TorontoDevice.GetAlias(LinkName).CompareTo(RAT7AliasGuid) != 0)
            {
                return false;
            }

            Device dev = new Device(LinkName);
            if (dev == null) return false;
            m_deviceDPI = new DpiDevice(dev);

            if (m_readMouseMode != null)
            {
                // The old reader is stopped before it is dropped, so it does not go on running
                // beside the new one.
                m_readMouseMode.Stop();
                m_readMouseMode = null;
            }

            // start the mouse input reader
            m_readMouseMode = new ReadMouseMode(m_deviceDPI);
            m_readMouseMode.MouseModeChanged += new EventHandler<MouseModeEventArgs>(MouseModeChanged);

            // The reader is started here only if the page is already loaded and visible; otherwise
            // Settings_Loaded or Handler_EditorGotFocus starts it.
            if ((this.IsLoaded) && (this.Visibility == System.Windows.Visibility.Visible))
            {
                m_readMouseMode.Start();
            }

            this.IsEnabled = true;
            return true;
        }

        private void MouseModeChanged(object sender, MouseModeEventArgs e)
        {
            DPI_Mode mode = DPI_Mode.None;
            // Maps the reader's mode numbers 1 to 4 onto DPI_Mode. Any other number stays None and
            // is ignored. For example, a report of 3 becomes Mode3, and if that differs from the
            // current preset's mode cast to int, SetPageDPIMode checks button 3 and animates the
            // slider to that preset.
            switch (e.Mode)
            {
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
            if (e.Mode != (int)m_currentDPISetting.Mode)
            {
                if (mode != DPI_Mode.None)
                {
                    SetPageDPIMode(mode);
                }
            }
        }

        private void mainSlider_LeftValueChanged(object sender, EventArgs e)
        {
            // Counts as a user edit only when no left animation is running, the left button is
            // down and the pointer is over the slider. The stepped value then goes into the
            // current preset's X and Apply is enabled.
            if (!m_animRunningLeft && ((Mouse.LeftButton == MouseButtonState.Pressed) && (mainSlider.IsMouseOver)))
            {
                m_currentDPISetting.X_Value = mainSlider.steppedLeftValue();
                this.applyButton.IsEnabled = true;
            }
        }

        private void mainSlider_RightValueChanged(object sender, EventArgs e)
        {
            // Same filter for the right thumb, which writes the stepped value into the current
            // preset's Y.
            if (!m_animRunningRight && ((Mouse.LeftButton == MouseButtonState.Pressed) && (mainSlider.IsMouseOver)))
            {
                m_currentDPISetting.Y_Value = mainSlider.steppedRightValue();
                this.applyButton.IsEnabled = true;
            }
        }

        private void PrecisionSlider_ValueChanged(object sender, RoutedEventArgs e)
        {
            // Unlike the DPI presets, this writes straight to the device without waiting for
            // Apply. The value is truncated to int and sent to both axes, and ReadPrecisionSlider
            // reads back only X.
            if (m_deviceDPI != null)
            {
                m_deviceDPI.PrecisionX = (int)this.precisionSlider.Value;
                m_deviceDPI.PrecisionY = (int)this.precisionSlider.Value;
            }
        }

        private void SetDpiToMouse()
        {
            // Writes the four presets in mode order, then calls Commit once. With no device open,
            // every write and the Commit are skipped.
            SetDpiToMouse(DPI_Mode.Mode1);
            SetDpiToMouse(DPI_Mode.Mode2);
            SetDpiToMouse(DPI_Mode.Mode3);
            SetDpiToMouse(DPI_Mode.Mode4);

            if (m_deviceDPI != null)
            {
                m_deviceDPI.Commit();
            }
        }

        private void SetDpiToMouse(DPI_Mode mode)
        {
            if (m_deviceDPI != null)
            {
                // Fills the shared pair from the matching preset, truncating the double values to
                // int (1600.0 becomes 1600), and sends it to MouseDpi with the mode cast to int.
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
                    default:
                        break;
                }

                m_deviceDPI.MouseDpi((int)mode, m_dpiPair);
            }
        }

        private DpiPair ReadDpiFromMouse(DPI_Mode mode)
        {
            // Null means no device is open; ReadAndSetDpiFromMouse then leaves that preset
            // unchanged.
            if (m_deviceDPI == null)
            {
                return null;
            }
            return m_deviceDPI.MouseDpi((int)mode);
        }

        private DpiPair ReadPrecisionSlider()
        {
            // Pairs the device's two precision values; only X is used to position the precision
            // slider.
            if (m_deviceDPI == null)
            {
                return null;
            }
            return new DpiPair(m_deviceDPI.PrecisionX, m_deviceDPI.PrecisionY);
        }
        #endregion

        #region Animation (1)

        /// <summary>
        /// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // All set-up that uses the page's named elements runs here: building the storyboards,
            // loading the defaults, opening any plugged-in device, starting the crosshair loop,
            // localising the texts and registering for events.
            base.OnApplyTemplate();

            m_animLeftDPI = new System.Windows.Media.Animation.DoubleAnimation();
            m_animSBLeftDPI = new System.Windows.Media.Animation.Storyboard();
            // Each thumb animation lasts 150 ms and uses FillBehavior.Stop, so the property falls
            // back to its base value when the animation ends. The Completed handlers therefore
            // write the target into LeftValue or RightValue to keep the thumb in place.
            m_animLeftDPI.Duration = new Duration(TimeSpan.FromMilliseconds(150));
            m_animSBLeftDPI.Children.Add(m_animLeftDPI);
            m_animSBLeftDPI.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            // Targets mainSlider by element name; Begin(this) looks that name up within this
            // control.
            System.Windows.Media.Animation.Storyboard.SetTargetName(m_animLeftDPI, mainSlider.Name);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(m_animLeftDPI,
                new PropertyPath(Zalvazo.WPF_ControlLib.DoubleSlider.LeftValueProperty));
            m_animSBLeftDPI.Completed += new EventHandler(animSBLeftDPI_Completed);

            m_animRightDPI = new System.Windows.Media.Animation.DoubleAnimation();
            m_animSBRightDPI = new System.Windows.Media.Animation.Storyboard();
            m_animRightDPI.Duration = new Duration(TimeSpan.FromMilliseconds(150));
            m_animSBRightDPI.Children.Add(m_animRightDPI);
            m_animSBRightDPI.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            System.Windows.Media.Animation.Storyboard.SetTargetName(m_animRightDPI, mainSlider.Name);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(m_animRightDPI,
                new PropertyPath(Zalvazo.WPF_ControlLib.DoubleSlider.RightValueProperty));
            m_animSBRightDPI.Completed += new EventHandler(animSBRightDPI_Completed);

            // The crosshair storyboard chains three Margin steps. From 0 to 150 ms it moves from
            // the current margin to plus left, from 150 to 450 ms it crosses to minus left, and
            // from 450 to 600 ms it returns to a zero margin.
            m_animCrosshair_Step1 = new ThicknessAnimation();
            m_animCrosshair_Step2 = new ThicknessAnimation();
            m_animCrosshair_Step3 = new ThicknessAnimation();
            m_animSBCrosshair = new Storyboard();
            m_animCrosshair_Step1.Duration = new Duration(TimeSpan.FromMilliseconds(150));
            m_animSBCrosshair.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            System.Windows.Media.Animation.Storyboard.SetTargetName(m_animCrosshair_Step1, precisionCrosshair.Name);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(m_animCrosshair_Step1,
                new PropertyPath(FrameworkElement.MarginProperty));
            m_animCrosshair_Step2.BeginTime = new Nullable<TimeSpan>(TimeSpan.FromMilliseconds(150));
            m_animCrosshair_Step2.Duration = new Duration(TimeSpan.FromMilliseconds(300));
            m_animSBCrosshair.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            System.Windows.Media.Animation.Storyboard.SetTargetName(m_animCrosshair_Step2, precisionCrosshair.Name);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(m_animCrosshair_Step2,
                new PropertyPath(FrameworkElement.MarginProperty));
            m_animCrosshair_Step3.BeginTime = new Nullable<TimeSpan>(TimeSpan.FromMilliseconds(150+300));
            m_animCrosshair_Step3.Duration = new Duration(TimeSpan.FromMilliseconds(150));
            m_animSBCrosshair.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            System.Windows.Media.Animation.Storyboard.SetTargetName(m_animCrosshair_Step3, precisionCrosshair.Name);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(m_animCrosshair_Step3,
                new PropertyPath(FrameworkElement.MarginProperty));
            m_animSBCrosshair.Children.Add(m_animCrosshair_Step1);
            m_animSBCrosshair.Children.Add(m_animCrosshair_Step2);
            m_animSBCrosshair.Children.Add(m_animCrosshair_Step3);
            m_animSBCrosshair.Completed += new EventHandler(animSBCrosshair_Completed);

            // The radio buttons' templates are applied now, before their presets are filled and a
            // button is checked below.
            this.DPIRadioButton1.ApplyTemplate();
            this.DPIRadioButton2.ApplyTemplate();
            this.DPIRadioButton3.ApplyTemplate();
            this.DPIRadioButton4.ApplyTemplate();

            // Loads the built-in presets without touching the device; a matching device found next
            // replaces them with its stored values.
            SetDefaults(false);
            // Only the seed flagged as plugged in is tried, and a non-matching alias leaves the
            // page on the defaults.
            if ((Zalvazo.DeviceSeeds.Seeds.Instance.PluggedInSeed != null) &&
                OpenMouseAsDPIDevice(Zalvazo.DeviceSeeds.Seeds.Instance.PluggedInSeed.LinkName))
            {
                ReadAndSetDpiFromMouse();
            }

            // Starts the crosshair loop, which restarts itself from its Completed handler.
            RunCrosshairAnimation();
            if (Zalvazo.DeviceSeeds.Seeds.Instance.CurSeedPluggedIn)
            {
                this.IsEnabled = true;
            }
            // With no device, checking button 1 raises Checked, so Mode1 becomes current and the
            // slider animates to the default 800 by 800. With a device, ReadAndSetDpiFromMouse has
            // already checked the device's active mode.
            if (m_deviceDPI == null)
            {
                DPIRadioButton1.IsChecked = true; //fire off first mode if it's 'stock'
            }
            ApplyLocalisationStrings();
            this.InitEvents();
        }

        private void animSBLeftDPI_Completed(object sender, EventArgs e)
        {
            // The target is written to the slider's base value and to the current preset, and the
            // flag is then cleared so that drags count as user edits again.
            mainSlider.LeftValue = (double)m_animLeftDPI.To;
            m_currentDPISetting.X_Value = (double)m_animLeftDPI.To;
            m_animRunningLeft = false;
        }

        private void animSBRightDPI_Completed(object sender, EventArgs e)
        {
            // Same settling for the right thumb and the preset's Y value.
            mainSlider.RightValue = (double)m_animRightDPI.To;
            m_currentDPISetting.Y_Value = (double)m_animRightDPI.To;
            m_animRunningRight = false;
        }

        private void animSBCrosshair_Completed(object sender, EventArgs e)
        {
            // Each new sweep recomputes its distance from the current precision value and widths,
            // so slider changes show on the next loop.
            RunCrosshairAnimation();
        }

        private void AnimateToNewValues(double newLeftValue, double newRightValue)
        {
            // A thumb animates only when its target differs from its current value, running from
            // that value to the target. Its running flag is set so the ValueChanged handlers
            // ignore the animated steps. Before OnApplyTemplate has built the animations, the
            // thumbs are set straight from the current preset instead.
            m_animRunningLeft = false;
            if (mainSlider.LeftValue != newLeftValue)
            {
                if ((m_animLeftDPI != null) && (m_animSBLeftDPI != null))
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
                if ((m_animRightDPI != null) && (m_animSBRightDPI != null))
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

        private void RunCrosshairAnimation()
        {
            // The crosshair is set straight to a zero margin if the animations are not built yet.
            if (m_animCrosshair_Step1 == null)
            {
                precisionCrosshair.Margin = new Thickness(0);
            }
            else
            {
                // The sweep distance is the precision value taken as a percentage of the free
                // width. For example, a 300-wide grid, a 20-wide crosshair and a precision of 50
                // give a range of 280 and a left of 140, so the crosshair goes to +140, then to
                // -140, then back to 0.
                double range = (precisionPointerGrid.ActualWidth - precisionCrosshair.ActualWidth);
                double crosshairLeft = (precisionSlider.Value * range) / 100;
                m_crosshairThicknes_Step1.Left = crosshairLeft;
                m_crosshairThicknes_Step2.Left = -crosshairLeft;
                m_animCrosshair_Step1.To = m_crosshairThicknes_Step1;
                m_animCrosshair_Step1.From = precisionCrosshair.Margin;
                m_animCrosshair_Step2.From = m_crosshairThicknes_Step1;
                m_animCrosshair_Step2.To = m_crosshairThicknes_Step2;
                m_animCrosshair_Step3.From = m_crosshairThicknes_Step2;
                m_animCrosshair_Step3.To = m_crosshairThicknes_Step3;

                m_animSBCrosshair.Begin(this);
            }
        }
        #endregion

        #region Controller Management
        /// <summary>
        /// Sets the DPIX and DPIY controls to their default values
        /// </summary>
        private void SetDefaults(bool resetMouse)
        {
            // Fixed presets of 800, 1600, 3200 and 5600 on both axes. These change only the page;
            // they reach the device only when Apply writes them.
            m_dpi1.X_Value = 800;
            m_dpi1.Y_Value = 800;
            m_dpi2.X_Value = 1600;
            m_dpi2.Y_Value = 1600;
            m_dpi3.X_Value = 3200;
            m_dpi3.Y_Value = 3200;
            m_dpi4.X_Value = 5600;
            m_dpi4.Y_Value = 5600;

            if (resetMouse)
            {
                // With resetMouse and an open device, the device is reset and committed with 100
                // ms pauses on the calling thread. The presets are then reloaded from the device,
                // which replaces the values just set.
                if (m_deviceDPI != null)
                {
                    m_deviceDPI.Reset();
                    System.Threading.Thread.Sleep(100);
                    m_deviceDPI.Commit();
                    System.Threading.Thread.Sleep(100);
                    ReadAndSetDpiFromMouse();
                }
            }
        }

        private void ReadAndSetDpiFromMouse()
        {
            DpiPair dpis = null;
            // Each mode's pair is clamped into the slider range before it is stored, so the slider
            // never receives an out-of-range thumb value. A null read, meaning no device, leaves
            // that preset as it was.
            dpis = ReadDpiFromMouse(DPI_Mode.Mode1);
            if (dpis != null)
            {
                dpis = CheckAndSetValues(dpis);
                m_dpi1.X_Value = dpis.X;
                m_dpi1.Y_Value = dpis.Y;
            }

            dpis = ReadDpiFromMouse(DPI_Mode.Mode2);
            if (dpis != null)
            {
                dpis = CheckAndSetValues(dpis);
                m_dpi2.X_Value = dpis.X;
                m_dpi2.Y_Value = dpis.Y;
            }

            dpis = ReadDpiFromMouse(DPI_Mode.Mode3);
            if (dpis != null)
            {
                dpis = CheckAndSetValues(dpis);
                m_dpi3.X_Value = dpis.X;
                m_dpi3.Y_Value = dpis.Y;
            }

            dpis = ReadDpiFromMouse(DPI_Mode.Mode4);
            if (dpis != null)
            {
                dpis = CheckAndSetValues(dpis);
                m_dpi4.X_Value = dpis.X;
                m_dpi4.Y_Value = dpis.Y;
            }

            dpis = ReadPrecisionSlider();
            if (dpis != null)
            {
                precisionSlider.Value = dpis.X;
            }

            // The slider animates to the current preset, Reset is enabled, and Apply is disabled
            // because the page now matches the device.
            if (m_currentDPISetting != null)
            {
                this.AnimateToNewValues(m_currentDPISetting.X_Value, m_currentDPISetting.Y_Value);
                resetToDefaults.IsEnabled = true;
                applyButton.IsEnabled = false;
            }

            if (m_deviceDPI != null)
            {
                // Checking the device's active mode raises Checked and moves the page to that
                // preset. An unknown mode falls back to button 1, and a button that is already
                // checked raises no event.
                switch ((DPI_Mode)m_deviceDPI.GetCurrentDpiMode())
                {
                    case DPI_Mode.Mode1:
                        DPIRadioButton1.IsChecked = true;
                        break;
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

        private DpiPair CheckAndSetValues(DpiPair dpiValues)
        {
            // Clamps both axes into the double slider's range, with the bounds truncated to int.
            // The pair passed in is changed in place and also returned. With a range of 200 to
            // 8200, a read of 100 by 9000 becomes 200 by 8200.
            if (dpiValues.X < (int)mainSlider.Minimum) dpiValues.X = (int)mainSlider.Minimum;
            if (dpiValues.X > (int)mainSlider.Maximum) dpiValues.X = (int)mainSlider.Maximum;
            if (dpiValues.Y < (int)mainSlider.Minimum) dpiValues.Y = (int)mainSlider.Minimum;
            if (dpiValues.Y > (int)mainSlider.Maximum) dpiValues.Y = (int)mainSlider.Maximum;
            return dpiValues;
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Handles the Click event of the ResetToDefaults control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ResetToDefaults_Click(object sender, RoutedEventArgs e)
        {
            // Resets both the page and the device. Both buttons are disabled afterwards; these
            // lines run after SetDefaults, so they override the Reset enabling done inside
            // ReadAndSetDpiFromMouse.
            SetDefaults(true);
            resetToDefaults.IsEnabled = false;
            applyButton.IsEnabled = false;
        }

        /// <summary>
        /// Invoked when the control is clicked
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // Pushes all four presets, not just the current one, then disables Apply until the
            // next user slider drag enables it again.
            SetDpiToMouse();
            applyButton.IsEnabled = false;
            resetToDefaults.IsEnabled = true;
        }
        #endregion

        /// <summary>
        /// Set-only explicit implementation of the interface's IsEnabled, which forwards to the
        /// control's own IsEnabled so that a host can enable or disable the page through the
        /// interface.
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
