using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using Zalvazo.ProfileEvents;
using Zalvazo.CustomArgs;
using Zalvazo.Interfaces;

namespace CyborgRAT_5Button
{
    /// <summary>
    /// Interaction logic for the dpi setting user control.
    /// </summary>
    public partial class DPISettingValues : UserControl
    {

        #region Constructors
        /// <summary>
        /// This is used by blend
        /// </summary>
        public DPISettingValues()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The DPI setting takes a DPI_Mode to set up localization strings.
        /// </summary>
        /// <param name="mode">The Dpi_Mode that this instance of dpisettingvalues is</param>
        public DPISettingValues(DPI_Mode mode)
        {

            // Required to initialize variables
            InitializeComponent();

            // Set Member variables
            Mode = mode;

        }
        /// <summary>
        /// The destructor properly unregisters our event handlers to the Events system.
        /// </summary>
        ~DPISettingValues()
        {
            // The event system may not exist, for example when the control was never templated in
            // the editor.
            if (EventsInstance.Events != null)
                EventsInstance.Events.LanguageChanged.Unregister(Event_LanguageChanged);
        }

        /// <summary>
        /// When the template is applied, we apply the localization strings in our content and
        /// register for language changes.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Fill in the appropriate localized strings
            ApplyLocalizationStrings();

            if (EventsInstance.Events != null)
            {
                EventsInstance.Events.LanguageChanged.Unregister(Event_LanguageChanged);
                EventsInstance.Events.LanguageChanged.Register(Event_LanguageChanged);
            }

            Loaded -= DPISettingValues_Loaded;
            Loaded += DPISettingValues_Loaded;
            Unloaded -= DPISettingValues_Unloaded;
            Unloaded += DPISettingValues_Unloaded;
        }

        /// <summary>
        /// Registers for language changes again when the control is shown.
        /// </summary>
        private void DPISettingValues_Loaded(object sender, RoutedEventArgs e)
        {
            ApplyLocalizationStrings();
            if (EventsInstance.Events != null)
            {
                EventsInstance.Events.LanguageChanged.Unregister(Event_LanguageChanged);
                EventsInstance.Events.LanguageChanged.Register(Event_LanguageChanged);
            }
        }

        /// <summary>
        /// Unregisters from language changes when the control is removed.
        /// </summary>
        private void DPISettingValues_Unloaded(object sender, RoutedEventArgs e)
        {
            if (EventsInstance.Events != null)
                EventsInstance.Events.LanguageChanged.Unregister(Event_LanguageChanged);
        }

        #endregion //Constructors

        public double Dpi_Value
        {
            get
            {
                // This rounds to the nearest step. With a raw value of 1290: floor 1200, ceiling
                // 1400; 90 is less than 110, so 1200.
                double floor = Math.Floor(m_dpiValue / DPISettingValues.Step) * DPISettingValues.Step;
                double ceiling = Math.Ceiling(m_dpiValue / DPISettingValues.Step) * DPISettingValues.Step;
                double lerp = floor;
                // The comparison is strict, so ties round down: 1300 gives 1200.
                if (m_dpiValue - floor > ceiling - m_dpiValue)
                    lerp = ceiling;

                // Rounded results of 2600 and 3000 are reported one step lower, as 2400 and 2800.
                if (lerp == 2600)
                    lerp = 2400;
                if (lerp == 3000)
                    lerp = 2800;

                return lerp;
            }
            set
            {
                // The raw value is kept; both the getter and the label show only the rounded
                // value.
                m_dpiValue = value;

                Dpi_Label.Content = (Dpi_Value).ToString("0");
            }
        }
        public DPI_Mode Mode
        {
            get { return m_mode; }
            set
            {
                m_mode = value;
                // The title follows the mode at once, without waiting for a template or language
                // change.
                ApplyLocalizationStrings();
            }
        }

        /// <summary>
        /// Does what it says on the tin 
        /// </summary>
        private void ApplyLocalizationStrings()
        {
            // Falls back to the literal "Mode" when no localized string is available.
            string ModeString = (Pr0fileEditorForms.Localize.Mode != null) ? Pr0fileEditorForms.Localize.Mode : "Mode";


            switch (m_mode)
            {
                case DPI_Mode.Mode1:
                    Title.Content = ModeString + " 1";
                    break;
                case DPI_Mode.Mode2:
                    Title.Content = ModeString + " 2";
                    break;
                case DPI_Mode.Mode3:
                    Title.Content = ModeString + " 3";
                    break;
                case DPI_Mode.Mode4:
                    Title.Content = ModeString + " 4";
                    break;
                // Any mode outside 1 to 4 gets an empty title.
                default:
                    Title.Content = string.Empty;
                    break;

            }
        }

        /// <summary>
        /// The language change event handler to trigger right away when the language is changed.
        /// </summary>
        /// <param name="args"></param>
        private void Event_LanguageChanged(NoArgs args)
        {
            ApplyLocalizationStrings();
        }

        public const double Min = 400; //400 DPI
        public const double Max = 3200;   //3200 DPI
        public const double Step = 200; // 200 DPI per step
        private double m_dpiValue;
        private DPI_Mode m_mode;

    }
}
