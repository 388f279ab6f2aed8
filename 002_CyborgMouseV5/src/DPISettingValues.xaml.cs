/*
 * A WPF user control that shows one DPI mode's X and Y values as whole-number labels under a
 * localized title, plus two event-argument types that carry a DPI mode and, for value changes,
 * integer X and Y. The title is rebuilt from the mode and the localized "Mode" word when the mode
 * is set, the template is applied, the control loads, or the shared LanguageChanged event fires.
 * The control subscribes to that event in OnApplyTemplate and Loaded and unsubscribes in Unloaded
 * and the finalizer. Each Register is preceded by an Unregister of the same handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CyborgMouse_V5
{
	public partial class DPISettingValues : UserControl
	{
		private double m_xValue;
		private double m_yValue;
		private DPI_Mode m_mode;


		public double X_Value
		{
			set
			{
				m_xValue=value;
				// The label rounds to a whole number, so 1599.6 shows as "1600", while the field
				// keeps the fraction.
				X_Label.Content=m_xValue.ToString("0");
			}
			get
			{
				return m_xValue;
			}
		}

		public double Y_Value
		{
			set
			{
				m_yValue=value;
				Y_Label.Content=m_yValue.ToString("0");
			}
			get
			{
				return m_yValue;
			}
		}

		public DPI_Mode Mode
		{
			get { return m_mode; }
			set
			{
				m_mode=value;
				ApplyLocalizationStrings();
			}
		}

		private void ApplyLocalizationStrings()
		{
			// Falls back to the plain word when no localized text is set, so Mode3 gives "Mode 3".
			string str = Pr0fileEditorForms.Localize.Mode ?? "Mode";
			switch (m_mode)
			{
				case DPI_Mode.Mode1:
					Title.Content=str + " 1";
					break;
				case DPI_Mode.Mode2:
					Title.Content=str + " 2";
					break;
				case DPI_Mode.Mode3:
					Title.Content=str + " 3";
					break;
				case DPI_Mode.Mode4:
					Title.Content=str + " 4";
					break;
				// Any mode outside the four named ones clears the title.
				default:
					Title.Content=string.Empty;
					break;
			}
		}

		public DPISettingValues()
		{
			InitializeComponent();
		}

		~DPISettingValues()
		{
			if (Zalvazo.ProfileEvents.EventsInstance.Events != null)
			{
				Zalvazo.ProfileEvents.EventsInstance.Events.LanguageChanged.Unregister(Event_LanguageChanged);
			}
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			ApplyLocalizationStrings();
			// When the shared events object is null, no subscription is made, and the title only
			// refreshes on later template, load or Mode calls.
			if (Zalvazo.ProfileEvents.EventsInstance.Events != null)
			{
				Zalvazo.ProfileEvents.EventsInstance.Events.LanguageChanged.Unregister(Event_LanguageChanged);
				Zalvazo.ProfileEvents.EventsInstance.Events.LanguageChanged.Register(Event_LanguageChanged);
			}

			// Removing before adding keeps a single Loaded and Unloaded handler if the template is
			// applied more than once.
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
			if (Zalvazo.ProfileEvents.EventsInstance.Events != null)
			{
				Zalvazo.ProfileEvents.EventsInstance.Events.LanguageChanged.Unregister(Event_LanguageChanged);
				Zalvazo.ProfileEvents.EventsInstance.Events.LanguageChanged.Register(Event_LanguageChanged);
			}
		}

		/// <summary>
		/// Unregisters from language changes when the control is removed.
		/// </summary>
		private void DPISettingValues_Unloaded(object sender, RoutedEventArgs e)
		{
			if (Zalvazo.ProfileEvents.EventsInstance.Events != null)
			{
				Zalvazo.ProfileEvents.EventsInstance.Events.LanguageChanged.Unregister(Event_LanguageChanged);
			}
		}

		public DPISettingValues(DPI_Mode mode)
		{
			this.InitializeComponent();
			// Mode is set after InitializeComponent because its setter writes to the Title label,
			// which must already exist.
			this.Mode=mode;
		}

		private void Event_LanguageChanged(Zalvazo.CustomArgs.NoArgs args)
		{
			ApplyLocalizationStrings();
		}

	}

  public class DpiModeChangedEventArgs : EventArgs
  {
    private DPI_Mode m_mode;

    public DpiModeChangedEventArgs(DPI_Mode mode)
    {
      m_mode = mode;
    }

    public DPI_Mode mode
    {
      get
      {
        return m_mode;
      }
    }

  }
  /// <summary>
  /// Unlike the control, whose values are doubles, this carries X and Y as integers.
  /// </summary>
  public class DpiValueChangedEventArgs : EventArgs
  {
    private int m_x;
    private int m_y;
    private DPI_Mode m_mode;

    public DpiValueChangedEventArgs(int x, int y, DPI_Mode mode)
    {
      m_x = x;
      m_y = y;
      m_mode = mode;
    }

    public int x
    {
      get
      {
        return m_x;
      }
    }

    public int y
    {
      get
      {
        return m_y;
      }
    }

    public DPI_Mode mode
    {
      get
      {
        return m_mode;
      }
    }

  }
}
