/*
 * Edits the X and Y DPI values of four mouse modes with one two-thumb slider and four radio
 * buttons, and reports the user's choices to the hosting code through events. Each radio button's
 * Content is one of four DPISettingValues objects, and m_currentDPISetting points at the one whose
 * mode is shown, so dragging the left or right thumb writes straight into that mode's X or Y
 * value. Switching modes, loading values through SetDpiValues or restoring defaults moves the
 * thumbs with short storyboards, and flags stop those animated changes from being taken as user
 * edits. Values are only sent out when Apply raises ValueChanged for all four modes followed by
 * SendCommitToDevice. OnApplyTemplate must run before mode switching or animation takes effect.
 */
using System;
using Zalvazo.WPF_ControlLib;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Zalvazo.Devices;
using Pr0fileEditorForms;

namespace CyborgMouse_V5
{
    /// <summary>
    /// Common dpi slider functionality, between the mouse and keyboard
    /// </summary>
    public partial class DpiSliders : UserControl
    {
       

        /// <summary>
        /// Selects which DPI range the slider covers; none matches no case in the Dpi setter, so
        /// assigning it only records the value and leaves the slider settings as they were.
        /// </summary>
        public enum SliderDpi
        {
            none,
            dpi6400,
            dpi5600,
            dpi4000
        }

        /// <summary>
        /// Write-only. Assigning a new range swaps the slider style, sets the per-mode defaults,
        /// limits and step sizes, and puts all three thumb values at the new minimum; the stored
        /// mode values are not touched until SetDefaults or SetDpiValues runs.
        /// </summary>
        public SliderDpi Dpi
        {
            set
            {
                // Assigning the range already held returns at once, so the thumbs are not reset to
                // the minimum.
                if (value == m_sliderDpi)
                    return;

                m_sliderDpi = value;

                switch (m_sliderDpi)
                {
                    case SliderDpi.dpi6400:
                        mainSlider.Style = (Style)this.FindResource("Cyborg_6400DPI_DoubleSlider");
                        m_mode1defaultDpi = 800;
                        m_mode2defaultDpi = 1600;
                        m_mode3defaultDpi = 3200;
                        m_mode4defaultDpi = 6400;
                        mainSlider.Maximum = 6400;
                        mainSlider.Minimum = 25;
                        mainSlider.LargeChange = 100;
                        mainSlider.SmallChange = 25;
                        mainSlider.LeftValue = 25;
                        mainSlider.MiddleValue = 25;
                        mainSlider.RightValue = 25;
                        break;

                    case SliderDpi.dpi5600:
                        mainSlider.Style = (Style)this.FindResource("Cyborg_5600DPI_DoubleSlider");
                        m_mode1defaultDpi = 800;
                        m_mode2defaultDpi = 1600;
                        m_mode3defaultDpi = 3200;
                        m_mode4defaultDpi = 5600;
                        mainSlider.Maximum = 5600;
                        mainSlider.Minimum = 100;
                        mainSlider.LargeChange = 100;
                        mainSlider.SmallChange = 25;
                        mainSlider.LeftValue = 100;
                        mainSlider.MiddleValue = 100;
                        mainSlider.RightValue = 100;
                        break;

                    case SliderDpi.dpi4000:
                        mainSlider.Style = (Style)this.FindResource("Cyborg_4000DPI_DoubleSlider");
                        m_mode1defaultDpi = 750;
                        m_mode2defaultDpi = 1500;
                        m_mode3defaultDpi = 2500;
                        m_mode4defaultDpi = 4000;
                        mainSlider.Maximum = 4000;
                        mainSlider.Minimum = 125;
                        mainSlider.LargeChange = 500;
                        mainSlider.SmallChange = 125;
                        mainSlider.LeftValue = 125;
                        mainSlider.MiddleValue = 125;
                        mainSlider.RightValue = 125;
                        break;
                }
            }
        }

        /// <summary>
        /// True once OnApplyTemplate has built the animations and radio button templates;
        /// SetPageMode does nothing before that.
        /// </summary>
        public bool IsTemplateApplied { get { return m_templatesApplied; } }

        /// <summary>
        /// ModeChanged fires when a radio button becomes checked; ValueChanged fires once per mode
        /// during Apply and is followed by one SendCommitToDevice; SendResetToDevice fires when
        /// Reset is clicked.
        /// </summary>
        public event EventHandler<DpiModeChangedEventArgs> ModeChanged;
        public event EventHandler<DpiValueChangedEventArgs> ValueChanged;
        public event EventHandler<EventArgs> SendCommitToDevice;
        public event EventHandler<EventArgs> SendResetToDevice;

        /// <summary>
        /// These return the same objects the radio buttons hold as Content, not copies.
        /// </summary>
        public DPISettingValues CurrentDpiSetting { get { return m_currentDPISetting; } }
        public DPISettingValues Dpi1 { get { return m_dpi1; } }
        public DPISettingValues Dpi2 { get { return m_dpi2; } }
        public DPISettingValues Dpi3 { get { return m_dpi3; } }
        public DPISettingValues Dpi4 { get { return m_dpi4; } }

        #region Members
        bool m_templatesApplied = false;

        /// <summary>
        /// Per-mode defaults for the active range, copied into both axes by SetDefaults; these
        /// starting numbers equal those the dpi6400 case assigns.
        /// </summary>
        int m_mode1defaultDpi = 800;
        int m_mode2defaultDpi = 1600;
        int m_mode3defaultDpi = 3200;
        int m_mode4defaultDpi = 6400;

        /// <summary>
        /// Range currently applied, compared in the Dpi setter to skip repeat assignments.
        /// </summary>
        SliderDpi m_sliderDpi = SliderDpi.dpi6400;

        /// <summary>
        /// Points at one of m_dpi1 to m_dpi4; slider drags write into this object.
        /// </summary>
        DPISettingValues m_currentDPISetting;

        DoubleAnimation m_animLeftDPI = null;
        Storyboard m_animSBLeftDPI = null;

        DoubleAnimation m_animRightDPI = null;
        Storyboard m_animSBRightDPI = null;

        /// <summary>
        /// Set while a storyboard drives the matching thumb and cleared in its Completed handler;
        /// the value-changed handlers ignore changes while set.
        /// </summary>
        bool m_animRunningLeft = false;
        bool m_animRunningRight = false;

        DPISettingValues m_dpi1 = null;
        DPISettingValues m_dpi2 = null;
        DPISettingValues m_dpi3 = null;
        DPISettingValues m_dpi4 = null;
        #endregion

        /// <summary>
        /// Initializes new instance of <see cref="DpiSliders"/>. 
        /// </summary>
        public DpiSliders()
        {
            InitializeComponent();

            Dpi = SliderDpi.dpi6400;

            // Each mode gets its own settings object, which also becomes its radio button's
            // Content so SetPageMode and the Checked handler can recover the mode from the button.
            m_dpi1 = new DPISettingValues(DPI_Mode.Mode1);
            m_dpi2 = new DPISettingValues(DPI_Mode.Mode2);
            m_dpi3 = new DPISettingValues(DPI_Mode.Mode3);
            m_dpi4 = new DPISettingValues(DPI_Mode.Mode4);

            // Mode 1 is current until a radio button or SetPageMode changes it.
            m_currentDPISetting = m_dpi1;

            DPIRadioButton1.Content = m_dpi1;
            DPIRadioButton2.Content = m_dpi2;
            DPIRadioButton3.Content = m_dpi3;
            DPIRadioButton4.Content = m_dpi4;

            mainSlider.LeftValueChanged += new System.Windows.RoutedEventHandler(mainSlider_LeftValueChanged);
            mainSlider.RightValueChanged += new System.Windows.RoutedEventHandler(mainSlider_RightValueChanged);
            
            // All four buttons share one handler, which tells them apart by their Content.
            DPIRadioButton1.Checked += new RoutedEventHandler(DPIRadioButton_Checked);
            DPIRadioButton2.Checked += new RoutedEventHandler(DPIRadioButton_Checked);
            DPIRadioButton3.Checked += new RoutedEventHandler(DPIRadioButton_Checked);
            DPIRadioButton4.Checked += new RoutedEventHandler(DPIRadioButton_Checked);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Set up the DPI value animation
            m_animLeftDPI = new DoubleAnimation();
            m_animSBLeftDPI = new Storyboard();

            // Each thumb gets a 150 ms animation in its own storyboard so the two can run
            // independently. FillBehavior.Stop drops the animated value when the storyboard ends,
            // so the Completed handler writes the end value as the slider's own value.
            m_animLeftDPI.Duration = new Duration(TimeSpan.FromMilliseconds(150));
            m_animSBLeftDPI.Children.Add(m_animLeftDPI);
            m_animSBLeftDPI.FillBehavior = FillBehavior.Stop;
            // The target is found by name, so Begin must be given an element in whose name scope
            // mainSlider is registered; AnimateToNewValues passes this control.
            Storyboard.SetTargetName(m_animLeftDPI, mainSlider.Name);

            Storyboard.SetTargetProperty(m_animLeftDPI, new PropertyPath(Zalvazo.WPF_ControlLib.DoubleSlider.LeftValueProperty));

            m_animSBLeftDPI.Completed += new EventHandler(animSBLeftDPI_Completed);

            m_animRightDPI = new DoubleAnimation();
            m_animSBRightDPI = new Storyboard();

            m_animRightDPI.Duration = new Duration(TimeSpan.FromMilliseconds(150));
            m_animSBRightDPI.Children.Add(m_animRightDPI);
            m_animSBRightDPI.FillBehavior = FillBehavior.Stop;
            Storyboard.SetTargetName(m_animRightDPI, mainSlider.Name);

            Storyboard.SetTargetProperty(m_animRightDPI, new PropertyPath(Zalvazo.WPF_ControlLib.DoubleSlider.RightValueProperty));

            m_animSBRightDPI.Completed += new EventHandler(animSBRightDPI_Completed);

            DPIRadioButton1.ApplyTemplate();
            DPIRadioButton2.ApplyTemplate();
            DPIRadioButton3.ApplyTemplate();
            DPIRadioButton4.ApplyTemplate();

            m_templatesApplied = true;

            // With the flag set, SetPageMode(Mode1) now takes effect; checking the first radio
            // button can raise Checked, which re-enters SetPageMode through DPIRadioButton_Checked
            // and raises ModeChanged. SetDefaults then loads every mode's defaults and animates
            // the thumbs to Mode 1's values.
            SetPageMode(DPI_Mode.Mode1);
            SetDefaults();
            ApplyLocalisationStrings();
        }

        /// <summary>
        /// To holds the target set in AnimateToNewValues; writing it replaces the animated value
        /// that FillBehavior.Stop removed, and clearing the flag lets user drags be recorded again.
        /// </summary>
        void animSBLeftDPI_Completed(object sender, EventArgs e)
        {
            // Animation finished, ensure slider is at the end point value

            mainSlider.LeftValue = (double)m_animLeftDPI.To;

            m_animRunningLeft = false;
        }

        /// <summary>
        /// Same as the left handler, for the right thumb and Y.
        /// </summary>
        void animSBRightDPI_Completed(object sender, EventArgs e)
        {
            // Animation finished, ensure slider is at the end point value

            mainSlider.RightValue = (double)m_animRightDPI.To;

            m_animRunningRight = false;
        }

        #region Localization
        /// <summary>
        /// Updates all text to localised strings 
        /// </summary>
        public void ApplyLocalisationStrings()
        {
            // Each GetLocaleString call keeps the control's current text when the localized string
            // is null; the heading is also uppercased.
            label_DPISettings.Content = GetLocaleString((string)label_DPISettings.Content, Localize.DPISettings, true);
            resetToDefaults.Content = GetLocaleString((string)resetToDefaults.Content, Localize.ResetToDefaults);
            applyButton.Content = GetLocaleString((string)applyButton.Content, Localize.Apply);

            // An instance is created only to obtain the Localize type, which the helper receives
            // together with the key for the information text.
            Localize loc = new Localize();
            Type type = loc.GetType();

            Zalvazo.Helpers.GeneralHelpers.LoadRTFFromDLL(InformationDPI_Text, Localize.CyborgRATDoubleSliderDPIAdjustment, type);
        }

        private string GetLocaleString(string defaultString, string newString)
        {
            return GetLocaleString(defaultString, newString, false);
        }

        /// <summary>
        /// Example: defaultString "Apply", newString null, uppercase true gives "APPLY"; a non-null
        /// newString replaces the default before uppercasing.
        /// </summary>
        private string GetLocaleString(string defaultString, string newString, bool uppercase)
        {
            string returnString = defaultString;
            if (newString != null)
            {
                returnString = newString;
            }

            if (uppercase)
            {
                returnString = returnString.ToUpper();
            }

            return returnString;
        }
        #endregion

        #region Events
        /// <summary>
        /// Alerts parent class that the user has chosen a new DPI mode
        /// </summary>
        void DPIRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.RadioButton radioButton = sender as System.Windows.Controls.RadioButton;

            if (radioButton == null)
                return;

            // The Content set in the constructor carries the mode, so one handler serves all four
            // buttons.
            DPISettingValues dpiSettings = radioButton.Content as DPISettingValues;

            // SetPageMode checks the same button again, which is already checked and so raises no
            // further Checked event, then animates the thumbs to the mode's stored values.
            SetPageMode(dpiSettings.Mode);

            // SetPageMode has replaced m_currentDPISetting by now, so the event carries the newly
            // selected mode; before the template is applied SetPageMode returns early and the
            // previous mode is reported.
            if (ModeChanged != null)
                ModeChanged(this, new DpiModeChangedEventArgs(m_currentDPISetting.Mode));
        }


        /// <summary>
        /// User has moved the left slider, update programmed dpi values
        /// </summary>
        void mainSlider_LeftValueChanged(object sender, EventArgs e)
        {            
            // A change only counts as a user edit when no animation is moving this thumb, the left
            // mouse button is down and the pointer is over the slider; otherwise it came from code
            // or a storyboard and is not written back. The stepped value goes into the current
            // mode's X.
            if (!m_animRunningLeft && Mouse.LeftButton == MouseButtonState.Pressed && mainSlider.IsMouseOver)
            {
                m_currentDPISetting.X_Value = mainSlider.steppedLeftValue();

                // Any recorded edit enables Apply; nothing is reported until it is clicked.
                applyButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// User has moved the right slider, update programmed dpi values
        /// </summary>
        void mainSlider_RightValueChanged(object sender, EventArgs e)
        {            
            // Same test as the left thumb; the stepped right value goes into the current mode's Y.
            if (!m_animRunningRight && Mouse.LeftButton == MouseButtonState.Pressed && mainSlider.IsMouseOver)
            {
                m_currentDPISetting.Y_Value = mainSlider.steppedRightValue();

                applyButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Reset to defaults has been pressed.
        /// Restore to original values, and alert parent class. 
        /// Enable and disable buttons
        /// </summary>
        void ResetToDefaults_Click(object sender, RoutedEventArgs e)
        {
            // SetDefaults overwrites all four modes, not just the visible one, and animates the
            // thumbs.
            SetDefaults();
            
            if (SendResetToDevice != null)
                SendResetToDevice(this, new EventArgs());

            // Both buttons end disabled; a later drag re-enables Apply.
            resetToDefaults.IsEnabled = false;
            applyButton.IsEnabled = false;
        }

        /// <summary>
        /// Apply has been pressed.
        /// Send dpi values to mouse, and alert parent class. 
        /// Enable and disable buttons
        /// </summary>
        void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            SetDpiToMouse();
            // Reset becomes available only after values have been applied or loaded through
            // SetDpiValues.
            applyButton.IsEnabled = false;
            resetToDefaults.IsEnabled = true;            
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets the current mode sliders back to their defaults.
        /// </summary>
        public void SetDefaults()
        {
            // The defaults come from the last Dpi range assigned; for dpi4000, Mode 3 becomes 2500
            // on both axes.
            m_dpi1.X_Value = m_mode1defaultDpi;
            m_dpi1.Y_Value = m_mode1defaultDpi;
            
            m_dpi2.X_Value = m_mode2defaultDpi;
            m_dpi2.Y_Value = m_mode2defaultDpi;

            m_dpi3.X_Value = m_mode3defaultDpi;
            m_dpi3.Y_Value = m_mode3defaultDpi;

            m_dpi4.X_Value = m_mode4defaultDpi;
            m_dpi4.Y_Value = m_mode4defaultDpi;

            // m_currentDPISetting is one of the four objects just updated, so the thumbs move to
            // its new defaults; before OnApplyTemplate the animations are null and the thumbs are
            // set directly.
            AnimateToNewValues(m_currentDPISetting.X_Value, m_currentDPISetting.Y_Value);
        }

        /// <summary>
        /// updates the program with each mode's values
        /// </summary>
        private void SetDpiToMouse()
        {
            // Modes are reported in order from Mode 1 to Mode 4, and the commit event follows only
            // after all four.
            SetDpiModeValue(m_dpi1);
            SetDpiModeValue(m_dpi2);
            SetDpiModeValue(m_dpi3);
            SetDpiModeValue(m_dpi4);
            
            if (SendCommitToDevice != null)
                SendCommitToDevice(this, new EventArgs());
        }

        /// <summary>
        /// alert program about one of the mode's values
        /// </summary>
        /// <param name="mode"></param>
        private void SetDpiModeValue(DPISettingValues mode)
        {
            // X and Y are converted to int for the event; with no subscriber nothing is reported.
            if (ValueChanged != null)
                ValueChanged(this, new DpiValueChangedEventArgs((int)mode.X_Value, (int)mode.Y_Value, mode.Mode));
        }

        /// <summary>
        /// Alters the gui to display a given mode (One to four)
        /// </summary>
        /// <param name="mode"></param>
        public void SetPageMode(DPI_Mode mode)
        {
            // Before OnApplyTemplate the storyboards do not exist; OnApplyTemplate calls this
            // method itself once the flag is set.
            if (!m_templatesApplied)
                return;

            // Each case reads the settings object back from the button's Content, checks that
            // button and animates to its stored X and Y; a mode outside Mode1 to Mode4 changes
            // nothing.
            switch (mode)
            {
                case DPI_Mode.Mode1:
                    m_currentDPISetting = DPIRadioButton1.Content as DPISettingValues;
                    DPIRadioButton1.IsChecked = true;
                    AnimateToNewValues(m_currentDPISetting.X_Value, m_currentDPISetting.Y_Value);
                    break;

                case DPI_Mode.Mode2:
                    m_currentDPISetting = DPIRadioButton2.Content as DPISettingValues;
                    DPIRadioButton2.IsChecked = true;
                    AnimateToNewValues(m_currentDPISetting.X_Value, m_currentDPISetting.Y_Value);
                    break;

                case DPI_Mode.Mode3:
                    m_currentDPISetting = DPIRadioButton3.Content as DPISettingValues;
                    DPIRadioButton3.IsChecked = true;
                    AnimateToNewValues(m_currentDPISetting.X_Value, m_currentDPISetting.Y_Value);
                    break;

                case DPI_Mode.Mode4:
                    m_currentDPISetting = DPIRadioButton4.Content as DPISettingValues;
                    DPIRadioButton4.IsChecked = true;
                    AnimateToNewValues(m_currentDPISetting.X_Value, m_currentDPISetting.Y_Value);
                    break;
            }
        }

        /// <summary>
        /// Sets the dpi values to use for a given mode
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="dpi"></param>
        public void SetDpiValues(DPI_Mode mode, DpiPair dpi)
        {
            // A null pair is ignored and nothing changes.
            if (dpi == null)
                return;

            // Make sure the dpi values are within currently allowed values for dpi
            // as the hardware may have changed. Not this is an instance dependant thing
            dpi = CheckAndSetValues(dpi);

            // The clamped values are stored even for modes not on screen; a mode outside the four
            // is not stored anywhere.
            switch (mode)
            {
                case DPI_Mode.Mode1:
                    m_dpi1.X_Value = dpi.X;
                    m_dpi1.Y_Value = dpi.Y;
                    break;
                case DPI_Mode.Mode2:
                    m_dpi2.X_Value = dpi.X;
                    m_dpi2.Y_Value = dpi.Y;
                    break;
                case DPI_Mode.Mode3:
                    m_dpi3.X_Value = dpi.X;
                    m_dpi3.Y_Value = dpi.Y;
                    break;
                case DPI_Mode.Mode4:
                    m_dpi4.X_Value = dpi.X;
                    m_dpi4.Y_Value = dpi.Y;
                    break;
            }

            // Update the current mode sliders
            if (m_currentDPISetting != null && m_currentDPISetting.Mode == mode)
            {
                // Only the visible mode moves the thumbs; Reset becomes available and Apply is
                // disabled, while other modes leave the buttons as they are.
                AnimateToNewValues(m_currentDPISetting.X_Value, m_currentDPISetting.Y_Value);
                resetToDefaults.IsEnabled = true;
                applyButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Assures the given dpi value is within the maximum and minimum allowed dpi values
        /// </summary>
        DpiPair CheckAndSetValues(DpiPair dpiValues)
        {
            // Clamps each axis to the slider's current limits. Example with dpi4000 (125 to 4000):
            // X 50 becomes 125, Y 4800 becomes 4000, and values in range pass unchanged.
            if (dpiValues.X < (int) mainSlider.Minimum)
                dpiValues.X = (int)mainSlider.Minimum;

            if (dpiValues.X > (int)mainSlider.Maximum)
                dpiValues.X = (int)mainSlider.Maximum;

            if (dpiValues.Y < (int)mainSlider.Minimum)
                dpiValues.Y = (int)mainSlider.Minimum;

            if (dpiValues.Y > (int)mainSlider.Maximum)
                dpiValues.Y = (int)mainSlider.Maximum;
            
            return dpiValues;
        }
        #endregion

        #region Visually Slide
        /// <summary>
        /// Uses smooth animation to transition between the two slider states
        /// </summary>
        private void AnimateToNewValues(double newLeftValue, double newRightValue)
        {
            // Each thumb is handled separately and only when its value differs, so an unchanged
            // thumb starts no storyboard and its running flag stays false.
            if (mainSlider.LeftValue != newLeftValue)
            {
                if (m_animLeftDPI != null && m_animSBLeftDPI != null)
                {
                    m_animLeftDPI.To = newLeftValue;
                    // From is the thumb's present value, so a new animation starts from where the
                    // thumb currently sits.
                    m_animLeftDPI.From = mainSlider.LeftValue;

                    m_animSBLeftDPI.Begin(this);
                    // The flag is set after Begin and cleared in animSBLeftDPI_Completed; while
                    // set, left-thumb changes are not written to the settings.
                    m_animRunningLeft = true;
                }
                else
                {
                    // as a fail safe in case the animation does not work, just 
                    // directly set the slider
                    mainSlider.LeftValue = m_currentDPISetting.X_Value;
                }
            }

            // Same steps for the right thumb, which carries Y.
            if (mainSlider.RightValue != newRightValue)
            {
                if (m_animRightDPI != null && m_animSBRightDPI != null)
                {
                    m_animRightDPI.To = newRightValue;
                    m_animRightDPI.From = mainSlider.RightValue;

                    m_animSBRightDPI.Begin(this);
                    m_animRunningRight = true;
                }
                else
                {
                    // as a failsafe in case the animation does not work, just 
                    // directly set the slider
                    mainSlider.RightValue = m_currentDPISetting.Y_Value;
                }
            }
        }
        #endregion
    }
}
