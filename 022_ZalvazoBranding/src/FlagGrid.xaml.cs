/*
 * Builds a grid of Flag buttons, one per supported language, inside LayoutRoot when the template
 * is applied. Clicking a flag sets that culture and broadcasts LanguageChanged through the shared
 * profile events. The grid's own handler for that broadcast refreshes every flag and raises
 * SelectedLanguageChanged for the flag whose language is now current. The handler is registered in
 * the constructor and unregistered in the finalizer.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Globalization;
using Zalvazo.Localization;
using System.Windows.Controls.Primitives;

using Zalvazo.CustomArgs;

namespace Zalvazo.Branding
{
	public partial class FlagGrid : UserControl
	{
		#region Fields (3)

		/// <summary>
		/// Filled only in OnApplyTemplate, so SupportedLanguages returns null until the template
		/// has been applied.
		/// </summary>
		private ReadOnlyCollection<LanguageInfo>	m_languages;
		// Events
		public event EventHandler	SelectedLanguageChanged;
		/// <summary>
		/// Raised once for each flag as it is added, so listeners see the grid grow one flag at a
		/// time; three languages give three calls.
		/// </summary>
		public event EventHandler	FlagListUpdated;
		#endregion Fields

		#region Constructors (2)

		public FlagGrid()
		{
 // Required to initialize variables
			InitializeComponent();
			// Registration is skipped without notice when the shared Events object does not exist
			// yet, and such a grid never hears language changes.
			ProfileEventsRegister();
		}

		~FlagGrid()
		{
			ProfileEventsUnregister();
		}
		#endregion Constructors

		#region Methods (8)

		// Private Methods (8) 

		private void ChangeLocale(object sender, EventArgs args)
		{
			Flag flag = sender as Flag;
			// Only Flag senders carry a culture; clicks from anything else are ignored.
			if (flag == null)
				return;

			CultureInfo culture = flag.LanguageInformation;
			if (culture == null)
				return;

			Zalvazo.Localization.Language.SetCulture(culture);
			// The broadcast reaches every registered handler, including Handler_LanguageChanged
			// here, which refreshes all flags.
			Zalvazo.ProfileEvents.EventsInstance.Events.LanguageChanged.Broadcast(new NoArgs());
		}

		private void Handler_LanguageChanged(NoArgs args)
		{
			foreach (UIElement element in this.Children)
			{
				Flag flag = element as Flag;
				if (flag != null)
				{
					flag.Update();
					// The flag itself is the sender, not the grid, so listeners can read its
					// LanguageInformation.
					if(flag.LanguageInformation.IsCurrentCulure && this.SelectedLanguageChanged != null)
						this.SelectedLanguageChanged(flag, new EventArgs());
				}
			}
		}

		private void ProfileEventsRegister()
		{
			if (Zalvazo.ProfileEvents.EventsInstance.Events == null)
				return;

			Zalvazo.ProfileEvents.EventsInstance.Events.LanguageChanged.Register(Handler_LanguageChanged);
		}

		private void ProfileEventsUnregister()
		{
			if (Zalvazo.ProfileEvents.EventsInstance.Events == null)
				return;

			Zalvazo.ProfileEvents.EventsInstance.Events.LanguageChanged.Unregister(Handler_LanguageChanged);
		}
		#endregion Methods
		#region Properties (5)

		// Public Properties (5) 

		public UIElementCollection Children
		{
			// Returns LayoutRoot's own collection, so this is the same set of children that
			// OnApplyTemplate fills.
			get { return LayoutRoot.Children; }
		}

		public int Columns
		{
			get { return LayoutRoot.Columns; }
			set { LayoutRoot.Columns = value; }
		}

		public int Rows
		{
			get { return LayoutRoot.Rows; }
			set { LayoutRoot.Rows = value; }
		}

		public ReadOnlyCollection<LanguageInfo> SupportedLanguages
		{
			get
			{
				return m_languages;
			}
		}
		#endregion Properties

		override public void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			m_languages = Zalvazo.Localization.Language.SupportedLanguages();
			Flag newFlag;
			foreach (LanguageInfo info in m_languages)
			{
				// Children are not cleared first, so each call appends one more flag per language.
				newFlag = new Flag();
				newFlag.LanguageInformation = info;

				LayoutRoot.Children.Add(newFlag);
				newFlag.Click += ChangeLocale;
				if (this.FlagListUpdated != null)
					this.FlagListUpdated(this, new EventArgs());
			}

		}
	}
}
