/*
 * Implements a WPF settings page for a mouse with four DPI modes, each an X/Y pair, plus a
 * precision value. Four DPISettingValues objects hold the page's copy of the modes. They sit in
 * the radio buttons as Content, and the double slider edits whichever one is selected.
 * ReadAndSetDpiFromMouse pulls values from the device, clamped to the slider range, into those
 * copies, and the Apply button writes all four back and commits. A ReadMouseMode poller reports
 * mode switches made on the mouse itself, and SetPageDPIMode mirrors them in the radio buttons,
 * LEDs and slider.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Runtime.InteropServices;
using Zalvazo.Interfaces;
using Zalvazo.WPF_ControlLib;
using Zalvazo.CustomArgs;
using System.Threading;
using System.Windows.Controls.Primitives;

using Microsoft.Win32;

using System.Resources;
using Zalvazo.DeviceSeeds;
using Zalvazo.ProfileEvents;

using Zalvazo.Devices;


namespace CyborgMouse_V5
{
    /// <summary>
    /// Interaction logic for rat9settings.xaml
    /// </summary>
    public partial class RAT9Settings : UserControl, IWPFSettingsPage
    {
        /// <summary>
        /// The setting for the selected radio button. It is the same object as one of
        /// m_dpi1..m_dpi4, so slider drags written here change that mode's stored values. It stays
        /// null until SetPageDPIMode first runs.
        /// </summary>
        private DPISettingValues m_currentDPISetting = null;
        /// <summary>
        /// Poller created in OpenMouseAsDPIDevice. It is started when the page is loaded and
        /// visible or the editor gains focus, and stopped on unload, focus loss or device removal.
        /// </summary>
        private ReadMouseMode m_readMouseMode = null;

        /// <summary>
        /// Built in OnApplyTemplate. While they are null, AnimateToNewValues sets slider values
        /// directly instead of animating.
        /// </summary>
        private DoubleAnimation m_animLeftDPI = null;
        private Storyboard m_animSBLeftDPI = null;

        private DoubleAnimation m_animRightDPI = null;
        private Storyboard m_animSBRightDPI = null;

        /// <summary>
        /// Margins for the crosshair swing: step 1 moves right by the computed offset, step 2 moves
        /// left by the same amount, and step 3 stays at zero so the crosshair comes back to centre.
        /// </summary>
        private Thickness m_crosshairThicknes_Step1 = new Thickness(0);
        private Thickness m_crosshairThicknes_Step2 = new Thickness(0);
        private Thickness m_crosshairThicknes_Step3 = new Thickness(0);

        /// <summary>
        /// Three chained margin animations played by one storyboard, offset in time so they run one
        /// after another.
        /// </summary>
        private ThicknessAnimation m_animCrosshair_Step1 = null;
        private ThicknessAnimation m_animCrosshair_Step2 = null;
        private ThicknessAnimation m_animCrosshair_Step3 = null;
        private Storyboard m_animSBCrosshair = null;

        /// <summary>
        /// Only a device whose alias equals this value is opened in OpenMouseAsDPIDevice.
        /// </summary>
        private Guid RAT9AliasGuid = new Guid(@"ad4560db-1749-405c-a571-b09790fd7fc4");
        /// <summary>
        /// True while a storyboard is moving that slider thumb. The slider change handlers ignore
        /// changes while it is set, so animation frames are not stored as user edits.
        /// </summary>
        private bool m_animRunningLeft = false;
        private bool m_animRunningRight = false;

        private IProfileEvents m_events = null;

        /// <summary>
        /// Null whenever no matching mouse is open. Most device-facing methods check it and do
        /// nothing in that case.
        /// </summary>
        DpiDevice m_deviceDPI = null;
        /// <summary>
        /// Scratch pair refilled by SetDpiToMouse for each mode before it is passed to the device.
        /// </summary>
        DpiPair m_dpiPair = null;


        /// <summary>
        /// Page-side values for the four modes. SetDefaults fills them with 800, 1600, 3200 and
        /// 5600 on both axes.
        /// </summary>
        DPISettingValues m_dpi1 = null;
        DPISettingValues m_dpi2 = null;
        DPISettingValues m_dpi3 = null;
        DPISettingValues m_dpi4 = null;
        
        /// <summary>
        /// Wires the slider, builds the four mode objects and binds each to a radio button. LED 1
        /// is the only one shown at start.
        /// </summary>
        public RAT9Settings()
        {
            InitializeComponent();

            mainSlider.LeftValueChanged += new RoutedEventHandler(mainSlider_LeftValueChanged);
            mainSlider.RightValueChanged += new RoutedEventHandler(mainSlider_RightValueChanged);

            m_dpi1 = new DPISettingValues(DPI_Mode.Mode1);
            m_dpi2 = new DPISettingValues(DPI_Mode.Mode2);
            m_dpi3 = new DPISettingValues(DPI_Mode.Mode3);
            m_dpi4 = new DPISettingValues(DPI_Mode.Mode4);

            // The handlers recover the mode from the sender's Content, so each button must keep
            // its own DPISettingValues here.
            DPIRadioButton1.Content = m_dpi1;
            DPIRadioButton2.Content = m_dpi2;
            DPIRadioButton3.Content = m_dpi3;
            DPIRadioButton4.Content = m_dpi4;

            // Checked updates only the page. Click, which fires on user clicks and not when code
            // sets IsChecked, also tells the device. Because of this, a selection made by code
            // when reading from the mouse is not sent back to it.
            DPIRadioButton1.Checked += DPIRadioButton_Checked;
            DPIRadioButton2.Checked += DPIRadioButton_Checked;
            DPIRadioButton3.Checked += DPIRadioButton_Checked;
            DPIRadioButton4.Checked += DPIRadioButton_Checked;

            DPIRadioButton1.Click += DPIRadioButton_Click;
            DPIRadioButton2.Click += DPIRadioButton_Click;
            DPIRadioButton3.Click += DPIRadioButton_Click;
            DPIRadioButton4.Click += DPIRadioButton_Click;

            DPI_LED_1.Visibility = Visibility.Visible;
            DPI_LED_2.Visibility = Visibility.Hidden;
            DPI_LED_3.Visibility = Visibility.Hidden;
            DPI_LED_4.Visibility = Visibility.Hidden;

            m_dpiPair = new DpiPair();

            this.Loaded += new RoutedEventHandler(Settings_Loaded);
            this.Unloaded += new RoutedEventHandler(Settings_Unloaded);
        }

        /// <summary>
        /// Polling starts here only if a device and poller already exist and the page is visible.
        /// Otherwise OpenMouseAsDPIDevice or the focus handler starts it later.
        /// </summary>
        void Settings_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_deviceDPI == null)
                return;

            if (m_readMouseMode == null)
                return;

            if (this.Visibility != Visibility.Visible)
                return;
                        
            // Polling starts before the read, so mode changes that happen after this point are
            // also reported.
            m_readMouseMode.Start();
            
            ReadAndSetDpiFromMouse();
        }

        /// <summary>
        /// Stops polling but keeps the poller, so a later Loaded can start it again.
        /// </summary>
        void Settings_Unloaded(object sender, RoutedEventArgs e)
        {
            if (m_readMouseMode != null)
            {
                m_readMouseMode.Stop();
            }
        }

        /// <summary>
        /// The finalizer also stops any poller that still exists.
        /// </summary>
        ~RAT9Settings()
        {
            if (m_readMouseMode != null)
            {
                m_readMouseMode.Stop();
            }
        }

        /// <summary>
        /// Sends the clicked button's mode number to the device as its active DPI mode.
        /// </summary>
        private void DPIRadioButton_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;

            if (rb == null)
                return;

            DPISettingValues value = rb.Content as DPISettingValues;

            if (m_deviceDPI != null)
            {
                m_deviceDPI.SetCurrentDpiMode((int)value.Mode);
            }
        }

        /// <summary>
        /// Runs for both user clicks and code that sets IsChecked. It updates the page to the newly
        /// checked mode.
        /// </summary>
        private void DPIRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;

            if (rb == null)
                return;

            DPISettingValues newValue = rb.Content as DPISettingValues;

            SetPageDPIMode(newValue.Mode);
        }

        /// <summary>
        /// Selects the mode's setting object and checks its button. Checking a button that was
        /// unchecked raises Checked synchronously, which re-enters this method with the same mode.
        /// That inner call finishes first, then the outer call repeats the same LED and animation
        /// steps toward the same target. It then shows only the matching LED and animates the
        /// slider to the mode's stored X/Y.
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

            // All LEDs are hidden first so that exactly one is visible after the switch below.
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

            // The slider shows the stored values of the selected mode. Left is X and right is Y.
            AnimateToNewValues(m_currentDPISetting.X_Value, m_currentDPISetting.Y_Value);
        }

        #region IWPFSettingsPage Members

        /// <summary>
        /// Replaces labels with localized text, uppercasing the two headings, and loads the two RTF
        /// help texts from resources. It is also run again on every LanguageChanged event.
        /// </summary>
        public void ApplyLocalisationStrings()
        {
            label_DPISettings.Content = GetLocaleString((string)label_DPISettings.Content, Pr0fileEditorForms.Localize.DPISettings, true);
            label_PrecisionAim.Content = GetLocaleString((string)label_PrecisionAim.Content, Pr0fileEditorForms.Localize.PresisionAim, true);
            resetToDefaults.Content = GetLocaleString((string)resetToDefaults.Content, Pr0fileEditorForms.Localize.ResetToDefaults);
            applyButton.Content = GetLocaleString((string)applyButton.Content, Pr0fileEditorForms.Localize.Apply);

            // The Localize type is passed to LoadRTFFromDLL together with each RTF resource.
            Type localizeType = new Pr0fileEditorForms.Localize().GetType();
            Zalvazo.Helpers.GeneralHelpers.LoadRTFFromDLL(InformationDPI_Text, Pr0fileEditorForms.Localize.CyborgRATDoubleSliderDPIAdjustment, localizeType);
            Zalvazo.Helpers.GeneralHelpers.LoadRTFFromDLL(InformationPrecisionAim_Text, Pr0fileEditorForms.Localize.CyborgRATPrecisionAim, localizeType);
        }

        private string GetLocaleString(string defaultString, string newString)
        {
            return GetLocaleString(defaultString, newString, false);
        }

        /// <summary>
        /// Returns newString when it is not null, otherwise the control's current text, optionally
        /// uppercased. Example: current "Apply", newString null, uppercase false gives "Apply".
        /// </summary>
        private string GetLocaleString(string defaultString, string newString, bool uppercase)
        {
            string ret = defaultString;
            if (newString != null)
                ret = newString;

            if (uppercase)
                ret = ret.ToUpper();

            return ret;
        }

        /// <summary>
        /// Takes the shared profile events and subscribes to focus, language and device changes. If
        /// no events instance exists, nothing is registered.
        /// </summary>
        public void InitEvents()
        {
            m_events = EventsInstance.Events;

            if (m_events != null)
            {
                m_events.EditorGotFocus.Register(new Handler<EventArgs>(Handler_EditorGotFocus));
                m_events.EditorLostFocus.Register(new Handler<EventArgs>(Handler_EditorLostFocus));
                m_events.LanguageChanged.Register(new Handler<NoArgs>(Handler_LanguageChanged));
                m_events.DeviceChanged.Register(new Handler<DeviceChangedArgs>(Handler_DeviceChanged));
            }
        }

        /// <summary>
        /// Removes the handlers registered by InitEvents.
        /// </summary>
        public void Uninitialize()
        {
            UnregisterEvents();
        }

        /// <summary>
        /// The explicit interface setter forwards to the control's own IsEnabled.
        /// </summary>
        bool IWPFSettingsPage.IsEnabled
        {
            set { this.IsEnabled = value; }
        }

        /// <summary>
        /// Returns early when InitEvents found no events instance, so there is nothing to remove.
        /// </summary>
        private void UnregisterEvents()
        {
            if (m_events == null)
                return;

            m_events.EditorGotFocus.Unregister(new Handler<EventArgs>(Handler_EditorGotFocus));
            m_events.EditorLostFocus.Unregister(new Handler<EventArgs>(Handler_EditorLostFocus));
            m_events.LanguageChanged.Unregister(new Handler<NoArgs>(Handler_LanguageChanged));
            m_events.DeviceChanged.Unregister(new Handler<DeviceChangedArgs>(Handler_DeviceChanged));
        }

        /// <summary>
        /// When the device is removed, the page is disabled and both the device and the poller are
        /// dropped. For a new device, values are read only if it opens as the matching mouse. For
        /// any other device, the current state is left unchanged.
        /// </summary>
        private void Handler_DeviceChanged(DeviceChangedArgs args)
        {
            if (args.Device == null)
            {
                m_deviceDPI = null;

                IsEnabled = false;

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
        /// Values are reread before polling restarts, so the page reflects the device before any
        /// new mode reports arrive.
        /// </summary>
        private void Handler_EditorGotFocus(EventArgs args)
        {
            if (m_deviceDPI != null)
            {
                ReadAndSetDpiFromMouse(); //New values could have been set before while editor was closed
            }

            if (m_readMouseMode != null)
            {
                m_readMouseMode.Start();
            }
        }

        /// <summary>
        /// Values are reread once more before polling stops.
        /// </summary>
        private void Handler_EditorLostFocus(EventArgs args)
        {
            if (m_deviceDPI != null)
            {
                ReadAndSetDpiFromMouse(); //New values could have been set before while editor is closing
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

        /// <summary>
        /// Returns true only for a device with the expected alias. It wraps the device, replaces
        /// any earlier poller, subscribes to mode changes and enables the page. Polling starts
        /// right away only if the page is loaded and visible, using the same condition as
        /// Settings_Loaded.
        /// </summary>
        private bool OpenMouseAsDPIDevice(string LinkName)
        {
            Guid alias = TorontoDevice.GetAlias(LinkName);

            if (alias.CompareTo(RAT9AliasGuid) != 0)
                return false;

            Device newDeviceMouse = new Device(LinkName);

            if (newDeviceMouse == null)
                return false;

            m_deviceDPI = new DpiDevice(newDeviceMouse);

            // The old poller is stopped before being replaced, so two pollers never report for the
            // same page.
            if (m_readMouseMode != null)
            {
                m_readMouseMode.Stop();
                m_readMouseMode = null;
            }

            m_readMouseMode = new ReadMouseMode(m_deviceDPI);
            m_readMouseMode.MouseModeChanged += new EventHandler<MouseModeEventArgs>(MouseModeChanged);

            if (this.IsLoaded && this.Visibility == Visibility.Visible)
            {
                m_readMouseMode.Start();
            }

            IsEnabled = true;

            return true;
        }

        /// <summary>
        /// Maps reported numbers 1 to 4 to Mode1 to Mode4. Any other number becomes None and is
        /// ignored. The raw number is compared with the current mode's integer value, the same
        /// scale that DPIRadioButton_Click sends to the device. Example: the mouse reports 3 while
        /// Mode1 is shown, so SetPageDPIMode(Mode3) runs. A report of 1 in that case does nothing.
        /// </summary>
        private void MouseModeChanged(object sender, MouseModeEventArgs e)
        {
            DPI_Mode newMode = DPI_Mode.None;

            switch (e.Mode)
            {
                case 1:
                    newMode = DPI_Mode.Mode1;
                    break;
                case 2:
                    newMode = DPI_Mode.Mode2;
                    break;
                case 3:
                    newMode = DPI_Mode.Mode3;
                    break;
                case 4:
                    newMode = DPI_Mode.Mode4;
                    break;
            }

            if (e.Mode == (int)m_currentDPISetting.Mode)
                return;


            if (newMode != DPI_Mode.None)
            {
                SetPageDPIMode(newMode);
            }
        }

        /// <summary>
        /// A change counts as a user edit only when no animation is running, the left mouse button
        /// is held and the pointer is over the slider. The stepped value goes into the selected
        /// mode's X, and Apply is enabled. Nothing reaches the mouse until Apply.
        /// </summary>
        void mainSlider_LeftValueChanged(object sender, EventArgs e)
        {
            if (m_animRunningLeft == false && Mouse.LeftButton == MouseButtonState.Pressed && mainSlider.IsMouseOver)
            {
                m_currentDPISetting.X_Value = mainSlider.steppedLeftValue();
                applyButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Mirrors the left-thumb handler for the right thumb, storing the value into the selected
        /// mode's Y.
        /// </summary>
        void mainSlider_RightValueChanged(object sender, EventArgs e)
        {
            if (m_animRunningRight == false && Mouse.LeftButton == MouseButtonState.Pressed && mainSlider.IsMouseOver)
            {
                m_currentDPISetting.Y_Value = mainSlider.steppedRightValue();
                applyButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Writes the slider value, truncated to int, to both precision axes of the device as soon
        /// as it changes. There is no Apply step for this value.
        /// </summary>
        private void PrecisionSlider_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (m_deviceDPI != null)
            {
                m_deviceDPI.PrecisionX = (int)precisionSlider.Value;
                m_deviceDPI.PrecisionY = (int)precisionSlider.Value;
            }
        }

        /// <summary>
        /// Writes all four modes, then calls Commit once after the last one.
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
        /// Truncates the mode's stored doubles to int, for example 1600.0 to 1600, puts them into
        /// the shared pair and hands it to the device for that mode number.
        /// </summary>
        private void SetDpiToMouse(DPI_Mode mode)
        {
            if (m_deviceDPI != null)
            {
                switch (mode)
                {
                    case DPI_Mode.Mode1:
                        {
                            m_dpiPair.X = (int)m_dpi1.X_Value;
                            m_dpiPair.Y = (int)m_dpi1.Y_Value;

                            break;
                        }
                    case DPI_Mode.Mode2:
                        {
                            m_dpiPair.X = (int)m_dpi2.X_Value;
                            m_dpiPair.Y = (int)m_dpi2.Y_Value;

                            break;
                        }
                    case DPI_Mode.Mode3:
                        {
                            m_dpiPair.X = (int)m_dpi3.X_Value;
                            m_dpiPair.Y = (int)m_dpi3.Y_Value;
                            break;
                        }
                    case DPI_Mode.Mode4:
                        {
                            m_dpiPair.X = (int)m_dpi4.X_Value;
                            m_dpiPair.Y = (int)m_dpi4.Y_Value;

                            break;
                        }
                }

                m_deviceDPI.MouseDpi((int)mode, m_dpiPair);
            }
        }

        /// <summary>
        /// Returns null when no device is open. Callers skip that mode in that case.
        /// </summary>
        private DpiPair ReadDpiFromMouse(DPI_Mode mode)
        {
            if (m_deviceDPI == null)
                return null;

            return m_deviceDPI.MouseDpi((int)mode);
        }

        /// <summary>
        /// Precision is returned as a pair. Only its X is used to set the slider.
        /// </summary>
        private DpiPair ReadPrecisionSlider()
        {
            if (m_deviceDPI == null)
                return null;

            return new DpiPair(m_deviceDPI.PrecisionX, m_deviceDPI.PrecisionY);
        }



        #endregion

        /// <summary>
        /// The order of steps matters here. Animations are built first, so later calls animate
        /// instead of jumping. Then defaults are set, a plugged-in device is opened and read, the
        /// crosshair loop starts, and a mode is selected when there is no device. Events are
        /// registered last, after everything they touch exists.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            {
                m_animLeftDPI = new DoubleAnimation();
                m_animSBLeftDPI = new Storyboard();

                // With FillBehavior.Stop the animated value is released when the storyboard ends.
                // The Completed handler therefore writes the final value as the slider's own
                // value, or the thumb would snap back.
                m_animLeftDPI.Duration = new Duration(TimeSpan.FromMilliseconds(150));
                m_animSBLeftDPI.Children.Add(m_animLeftDPI);
                m_animSBLeftDPI.FillBehavior = FillBehavior.Stop;

                // Targets are found by name when Begin(this) runs, so mainSlider must be
                // registered by name in this control.
                Storyboard.SetTargetName(m_animLeftDPI, mainSlider.Name);
                Storyboard.SetTargetProperty(m_animLeftDPI, new PropertyPath(DoubleSlider.LeftValueProperty));

                m_animSBLeftDPI.Completed += new EventHandler(animSBLeftDPI_Completed);
            }


            {
                m_animRightDPI = new DoubleAnimation();
                m_animSBRightDPI = new Storyboard();

                m_animRightDPI.Duration = new Duration(TimeSpan.FromMilliseconds(150));
                m_animSBRightDPI.Children.Add(m_animRightDPI);
                m_animSBRightDPI.FillBehavior = FillBehavior.Stop;

                Storyboard.SetTargetName(m_animRightDPI, mainSlider.Name);
                Storyboard.SetTargetProperty(m_animRightDPI, new PropertyPath(DoubleSlider.RightValueProperty));

                m_animSBRightDPI.Completed += new EventHandler(animSBRightDPI_Completed);
            }

            {
                // One 600 ms cycle runs in three parts. From 0 to 150 ms the crosshair moves from
                // its current margin to +offset, from 150 to 450 ms it moves to -offset, and from
                // 450 to 600 ms it returns to zero.
                m_animCrosshair_Step1 = new ThicknessAnimation();
                m_animCrosshair_Step2 = new ThicknessAnimation();
                m_animCrosshair_Step3 = new ThicknessAnimation();

                m_animSBCrosshair = new Storyboard();

                m_animCrosshair_Step1.Duration = new Duration(TimeSpan.FromMilliseconds(150));
                m_animSBCrosshair.FillBehavior = FillBehavior.Stop;
                Storyboard.SetTargetName(m_animCrosshair_Step1, precisionCrosshair.Name);
                Storyboard.SetTargetProperty(m_animCrosshair_Step1, new PropertyPath(Rectangle.MarginProperty));

                m_animCrosshair_Step2.BeginTime = TimeSpan.FromMilliseconds(150);
                m_animCrosshair_Step2.Duration = new Duration(TimeSpan.FromMilliseconds(300));
                m_animSBCrosshair.FillBehavior = FillBehavior.Stop;
                Storyboard.SetTargetName(m_animCrosshair_Step2, precisionCrosshair.Name);
                Storyboard.SetTargetProperty(m_animCrosshair_Step2, new PropertyPath(Rectangle.MarginProperty));

                m_animCrosshair_Step3.BeginTime = TimeSpan.FromMilliseconds(450);
                m_animCrosshair_Step3.Duration = new Duration(TimeSpan.FromMilliseconds(150));
                m_animSBCrosshair.FillBehavior = FillBehavior.Stop;
                Storyboard.SetTargetName(m_animCrosshair_Step3, precisionCrosshair.Name);
                Storyboard.SetTargetProperty(m_animCrosshair_Step3, new PropertyPath(Rectangle.MarginProperty));

                m_animSBCrosshair.Children.Add(m_animCrosshair_Step1);
                m_animSBCrosshair.Children.Add(m_animCrosshair_Step2);
                m_animSBCrosshair.Children.Add(m_animCrosshair_Step3);

                m_animSBCrosshair.Completed += new EventHandler(animSBCrosshair_Completed);
            }

            // Builds each radio button's template now, before the code below may check one of
            // them.
            DPIRadioButton1.ApplyTemplate();
            DPIRadioButton2.ApplyTemplate();
            DPIRadioButton3.ApplyTemplate();
            DPIRadioButton4.ApplyTemplate();

            // Only the page values are reset here. The device is not touched.
            SetDefaults(false);

            if (Seeds.Instance.PluggedInSeed != null)
            {
                if (OpenMouseAsDPIDevice(Seeds.Instance.PluggedInSeed.LinkName))
                {
                    ReadAndSetDpiFromMouse();
                }
            }

            // Starts the looping crosshair swing. Each completion starts the next cycle.
            RunCrosshairAnimation();

            if (Seeds.Instance.CurSeedPluggedIn)
                IsEnabled = true;

            // Without a device, checking button 1 raises Checked, which sets the current mode and
            // shows 800/800 on the slider.
            if (m_deviceDPI == null)
                DPIRadioButton1.IsChecked = true;

            ApplyLocalisationStrings();

            InitEvents();
                        
        }

        /// <summary>
        /// Stores the animation's end value both on the slider and in the selected mode. It then
        /// clears the flag so user drags count again.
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
        /// Animates each thumb only when its value differs from the target. Example: left at 800
        /// with target 1600 animates over 150 ms and sets the running flag, while an equal value
        /// does nothing. If the storyboards are not built yet, the thumb is set directly. The
        /// callers pass the current setting's values, so the fallback reaches the same target.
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
        /// Recomputes the swing on every cycle, so a precision change shows on the next loop.
        /// Before the animations exist, it just centres the crosshair.
        /// </summary>
        void RunCrosshairAnimation()
        {
            if (m_animCrosshair_Step1 == null)
            {
                precisionCrosshair.Margin = new Thickness(0);
                return;
            }

            // Precision is used as a percentage of the free travel. Example: grid 200 and
            // crosshair 20 give 180, and a precision of 50 gives a swing of 90 to each side.
            double totWidth = precisionPointerGrid.ActualWidth - precisionCrosshair.ActualWidth;
            double newValue = precisionSlider.Value * totWidth / 100;

            m_crosshairThicknes_Step1.Left = newValue;
            m_crosshairThicknes_Step2.Left = newValue * -1;

            m_animCrosshair_Step1.To = m_crosshairThicknes_Step1;
            m_animCrosshair_Step1.From = precisionCrosshair.Margin;

            m_animCrosshair_Step2.From = m_crosshairThicknes_Step1;
            m_animCrosshair_Step2.To = m_crosshairThicknes_Step2;

            m_animCrosshair_Step3.From = m_crosshairThicknes_Step2;
            m_animCrosshair_Step3.To = m_crosshairThicknes_Step3;

            m_animSBCrosshair.Begin(this);
        }

        /// <summary>
        /// Restores the page defaults. When resetMouse is true and a device is open, it resets and
        /// commits the device with 100 ms pauses on the calling thread in between. It then reads
        /// the device back, which overwrites the defaults with what the mouse reports.
        /// </summary>
        void SetDefaults(bool resetMouse)
        {
            m_dpi1.X_Value = 800.0;
            m_dpi1.Y_Value = 800.0;

            m_dpi2.X_Value = 1600.0;
            m_dpi2.Y_Value = 1600.0;

            m_dpi3.X_Value = 3200.0;
            m_dpi3.Y_Value = 3200.0;

            m_dpi4.X_Value = 5600.0;
            m_dpi4.Y_Value = 5600.0;

            if (resetMouse)
            {
                if (m_deviceDPI != null)
                {
                    m_deviceDPI.Reset();
                    Thread.Sleep(100);
                    m_deviceDPI.Commit();
                    Thread.Sleep(100);
                    ReadAndSetDpiFromMouse();
                }
            }
        }

        /// <summary>
        /// Reads each mode from the device, clamps it to the slider range and stores it in that
        /// mode's object. Modes the device returns null for keep their old values. It then shows
        /// the precision, animates the slider for the selected mode and disables Apply, since the
        /// page now matches the device. Finally it checks the button for the device's active mode,
        /// using mode 1 for any unknown value.
        /// </summary>
        void ReadAndSetDpiFromMouse()
        {
            DpiPair dpiValues = null;

            dpiValues = ReadDpiFromMouse(DPI_Mode.Mode1);

            if (dpiValues != null)
            {
                dpiValues = CheckAndSetValues(dpiValues);
                m_dpi1.X_Value = dpiValues.X;
                m_dpi1.Y_Value = dpiValues.Y;
            }

            dpiValues = ReadDpiFromMouse(DPI_Mode.Mode2);
            if (dpiValues != null)
            {
                dpiValues = CheckAndSetValues(dpiValues);
                m_dpi2.X_Value = dpiValues.X;
                m_dpi2.Y_Value = dpiValues.Y;
            }

            dpiValues = ReadDpiFromMouse(DPI_Mode.Mode3);
            if (dpiValues != null)
            {
                dpiValues = CheckAndSetValues(dpiValues);
                m_dpi3.X_Value = dpiValues.X;
                m_dpi3.Y_Value = dpiValues.Y;
            }

            dpiValues = ReadDpiFromMouse(DPI_Mode.Mode4);
            if (dpiValues != null)
            {
                dpiValues = CheckAndSetValues(dpiValues);
                m_dpi4.X_Value = dpiValues.X;
                m_dpi4.Y_Value = dpiValues.Y;
            }

            dpiValues = ReadPrecisionSlider();
            if (dpiValues != null)
            {
                precisionSlider.Value = dpiValues.X;
            }

            if (m_currentDPISetting != null)
            {
                AnimateToNewValues(m_currentDPISetting.X_Value, m_currentDPISetting.Y_Value);
                resetToDefaults.IsEnabled = true;
                applyButton.IsEnabled = false;
            }

            if (m_deviceDPI != null)
            {
                // Checking a different button raises Checked, which moves the LEDs and slider to
                // that mode.
                switch ((DPI_Mode)(m_deviceDPI.GetCurrentDpiMode()))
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

        /// <summary>
        /// Clamps both axes of the given pair to the slider's Minimum and Maximum, truncated to
        /// int, and returns the same pair. Example: if Maximum were 5600.0 and the device reported
        /// 6000, X would become 5600.
        /// </summary>
        private DpiPair CheckAndSetValues(DpiPair dpiValues)
        {
            if (dpiValues.X < (int)mainSlider.Minimum)
                dpiValues.X = (int)mainSlider.Minimum;

            if (dpiValues.X > (int)mainSlider.Maximum)
                dpiValues.X = (int)mainSlider.Maximum;

            if (dpiValues.Y < (int)mainSlider.Minimum)
                dpiValues.Y = (int)mainSlider.Minimum;

            if (dpiValues.Y > (int)mainSlider.Maximum)
                dpiValues.Y = (int)mainSlider.Maximum;

            return dpiValues;
        }

        /// <summary>
        /// Resets page and device to defaults. Both buttons stay disabled until a read or an edit
        /// enables them again.
        /// </summary>
        private void ResetToDefaults_Click(object sender, RoutedEventArgs e)
        {
            SetDefaults(true);
            resetToDefaults.IsEnabled = false;
            applyButton.IsEnabled = false;
        }

        /// <summary>
        /// Sends all four modes to the mouse and commits them. Apply stays disabled until the next
        /// slider edit.
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            SetDpiToMouse();
            applyButton.IsEnabled = false;
            resetToDefaults.IsEnabled = true;
        }

    }
}
