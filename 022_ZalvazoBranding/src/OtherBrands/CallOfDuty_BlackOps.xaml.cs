/*
 * Implements the brand's main application view and pushes values given by the host into named XAML
 * elements: version strings, the seed list, the settings page and the product name control. Button
 * and link clicks are turned into the public events, each with its argument type, so the host
 * decides what the window and support actions do. Localized text is applied in OnApplyTemplate and
 * again on each LanguageChanged broadcast, which the constructor subscribes to. Uninitialize drops
 * that subscription, the product-list handler and the settings page. Choosing a seed in the
 * product list writes it to Seeds.Instance.CurSeed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Media.Animation;
using System.Globalization;

using Zalvazo.Interfaces;
using Zalvazo.CustomArgs;
using BraveRia.Schema.SD;
using Zalvazo.DeviceSeeds;
using Pr0fileEditorForms;
using Zalvazo.Localization;
using Zalvazo.Helpers;
using System.Windows.Data;

using Zalvazo.ProfileEvents;

namespace Zalvazo.Branding.OtherBrands
{
	public partial class CallOfDuty_BlackOps : UserControl, IBrand, IApplicationView
	{
		private string m_driverString;
		private string m_softwareString;
		/// <summary>
		/// Used as the binding source of home_ProductList by populateProductList.
		/// </summary>
		private List<Seed> m_seedList;
		/// <summary>
		/// Only stored; no code in this control reads it.
		/// </summary>
		private List<CultureInfo> m_languageList;
		private IWPFSettingsPage m_settingsPage;
		/// <summary>
		/// Remembers the control last added to productSelection so that the setter can remove it
		/// before adding a replacement.
		/// </summary>
		private UserControl m_name;
		#region Event Handlers (3)

	   public CallOfDuty_BlackOps()
		{
			InitializeComponent();
			// Unlike FlagGrid there is no null check here, so the shared Events object must exist
			// before this control is constructed.
			ProfileEventsRegister();
		}
	   public void Initialize(Controller Controller, Profile Profile)
		{}

		public void Uninitialize()
		{
			if (m_settingsPage != null)
			{
				m_settingsPage.Uninitialize();
				// Assigning through the property, not the field, also clears Settings.Content and
				// collapses the Settings tab.
				this.SettingsPage = null;
			}
			ProfileEventsUnregister();
			// Pairs with the subscription made in OnApplyTemplate.
			home_ProductList.SelectionChanged -= home_ProductList_SelectionChanged;
		}
		#endregion Event Handlers

		#region ProfileEvent Management
		private void ProfileEventsRegister()
		{
			Zalvazo.ProfileEvents.EventsInstance.Events.LanguageChanged.Register(this.Handler_LanguageChanged);
		}

		private void ProfileEventsUnregister()
		{
			Zalvazo.ProfileEvents.EventsInstance.Events.LanguageChanged.Unregister(Handler_LanguageChanged);
		}

		private void Handler_LanguageChanged(NoArgs args)
		{
			ApplyLocalizationStrings();
		}
		#endregion ProfileEvent Management

		#region Event Handlers
		public event EventHandler		Close_Clicked;
		public event EventHandler		Maximize_Clicked;
		public event EventHandler		Minimize_Clicked;
		public event EventHandler		ShowTips_Clicked;
		public event DownloadProfilesEventHandler DownloadProfiles_Clicked;
		public event DownloadSoftwareEventHandler DownloadSoftware_Clicked;
		public event ViewManualEventHandler	ViewManual_Clicked;
		public event ContactUsEventHandler ContactUs_Clicked;
		public event EventHandler ProgrammingVisible_Changed;

		/// <summary>
		/// Each assignment writes the same text to both the home and the support label.
		/// </summary>
		public string DriverVersionString
		{
			get
			{
				return m_driverString;
			}
			set
			{
				m_driverString = value;
				home_DriverVersion.Content = m_driverString;
				support_DriverVersion.Content = m_driverString;
			}
		}

		public string SoftwareVersionString
		{
			get
			{
				return m_softwareString;
			}
			set
			{
				m_softwareString = value;
				home_SoftwareVersion.Content = m_softwareString;
				support_SoftwareVersion.Content = m_softwareString;
			}
		}

		public List<Seed> SeedList
		{
			get
			{
				return m_seedList;
			}
			set
			{
				m_seedList = value;
				// Each assignment rebinds the combo box, so replacing the list object refreshes
				// the items shown.
				populateProductList();
			}
		}

		public WindowsFormsHost ProfileEditor
		{
			get
			{
				return ProfileEditorHost;
			}
		}

		public List<CultureInfo> LanguageList
		{
			get
			{
				return m_languageList;
			}
			set
			{
				m_languageList = value;
			}
		}

		public Image ProductImage1
		{
			get
			{
				return home_ProductImage;
			}
			set
			{
				home_ProductImage = value;
			}
		}

		public Image ProductImage2
		{
			get
			{
				return support_ProductImage;
			}
			set
			{
				support_ProductImage = value;
			}
		}

		public Label ProductTitle
		{
			get
			{
				return home_ProductTitle;
			}
			set
			{
				home_ProductTitle = value;
			}
		}

		public IWPFSettingsPage SettingsPage
		{
			get
			{
				return m_settingsPage;
			}
			set
			{
				m_settingsPage = value;
				Settings.Content = m_settingsPage;

				// The Settings tab is visible only while a page is assigned.
				if (m_settingsPage != null)
					Settings.Visibility = Visibility.Visible;
				else
					Settings.Visibility = Visibility.Collapsed;

			}
		}

		public UserControl ProductName
		{
			set
			{
				// Removing before adding keeps at most one product name control in
				// productSelection; assigning the same instance again removes it and adds it back.
				if (m_name != null)
					productSelection.Children.Remove(m_name);

				if (value != null)
					productSelection.Children.Add(value);

				m_name = value;
			}
			get
			{
				return m_name;
			}
		}

		private void ApplyLocalizationStrings()
		{
			// Each header keeps its current text when Localize gives null, so a missing
			// translation leaves the XAML text in place.
			Product.Header = GetLocaleString((string)Product.Header, Localize.Product);
			Settings.Header = GetLocaleString((string)Settings.Header, Localize.Settings);
			Programming.Header = GetLocaleString((string)Programming.Header, Localize.Programming);
			Support.Header = GetLocaleString((string)Support.Header, Localize.Support);

			// Link texts are uppercased and their tooltips keep their case.
			support_StartupPage_Run.Text = GetLocaleString(support_StartupPage_Run.Text, Localize.Support_Tips_Link, true);
			support_StartupPage.ToolTip = GetLocaleString((string)support_StartupPage.ToolTip, Localize.Support_Tips_Link_Tip);

			support_DownloadLink_Run.Text = GetLocaleString(support_DownloadLink_Run.Text, Localize.Support_Download_Link, true);
			support_DownloadLink.ToolTip = GetLocaleString((string)support_DownloadLink.ToolTip, Localize.Support_Download_Link_Tip);

			support_ProfileLink_Run.Text = GetLocaleString(support_ProfileLink_Run.Text, Localize.Support_Profile_Link, true);
			support_ProfileLink.ToolTip = GetLocaleString((string)support_ProfileLink.ToolTip, Localize.Support_Profile_Link_Tip);

			support_ManualLink_Run.Text = GetLocaleString(support_ManualLink_Run.Text, Localize.Support_Manual_Link, true);
			support_ManualLink.ToolTip = GetLocaleString((string)support_ManualLink.ToolTip, Localize.Support_Manual_Link_Tip);

			support_ContactLink_Run.Text = GetLocaleString(support_ContactLink_Run.Text, Localize.Support_Contact_Link, true);

			support_LanguageSelect.Content = GetLocaleString((string)support_LanguageSelect.Content, Localize.SelectLanguage);
			// When Localize gives no intro name, an empty string is passed on to LoadRTFFromDLL.
			GeneralHelpers.LoadRTFFromDLL(home_TextBox, GetLocaleString(string.Empty, Localize.CyborgRATIntro), (new Localize()).GetType());
		}
		private string GetLocaleString(string defaultString, string newString)
		{
			return GetLocaleString(defaultString, newString, false);
		}

		/// <summary>
		/// Example: default "Support", new "Hilfe", uppercase true gives "HILFE"; with new null,
		/// "Support" is kept and then uppercased to "SUPPORT".
		/// </summary>
		private string GetLocaleString(string defaultString, string newString, bool uppercase)
		{
			string res = defaultString;
			if (newString != null)
			{
				res = newString;
			}
			if (uppercase)
				res = res.ToUpper();
			return res;
		}
		#endregion Properties

		override public void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			ApplyLocalizationStrings();

			// The selection handler is attached here rather than in the constructor, and
			// Uninitialize removes it.
			home_ProductList.SelectionChanged += home_ProductList_SelectionChanged;
			// Hidden, unlike Collapsed, keeps the list's layout space when the seed list is turned
			// off.
			home_ProductList.Visibility = Seeds.Instance.ShowSeedList ? Visibility.Visible : Visibility.Hidden;
			// One column per supported language; with five languages the flag grid gets five
			// columns.
			this.LocalizationFlags.Columns = Zalvazo.Localization.Language.SupportedLanguages().Count;
		}

		#region Event Clicks

		private void TabItem_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Selects the tab on mouse-up over the tab item itself.
			navigationTab.SelectedItem = sender;
		}

		private void programmingTab_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
		}

		private void minButton_Click(object sender, RoutedEventArgs e)
		{
			if (Minimize_Clicked != null)
				Minimize_Clicked(sender, new EventArgs());
		}
		private void maxButton_Click(object sender, RoutedEventArgs e)
		{
			if (Maximize_Clicked != null)
				Maximize_Clicked(sender, new EventArgs());
		}
		private void closeButton_Click(object sender, RoutedEventArgs e)
		{
			if (Close_Clicked != null)
				Close_Clicked(sender, new EventArgs());
		}

		private void populateProductList()
		{
			// Direct Items must be empty before ItemsSource is bound, or WPF throws; an earlier
			// binding is removed first.
			BindingOperations.ClearBinding(home_ProductList, ComboBox.ItemsSourceProperty);
			home_ProductList.Items.Clear();
			Binding b = new Binding();
			b.Source = m_seedList;
			home_ProductList.SetBinding(ComboBox.ItemsSourceProperty, b);
			// Preselects the current seed; if CurSeed is not in the bound list, nothing is
			// selected.
			home_ProductList.SelectedItem = Seeds.Instance.CurSeed;
		}

		private void home_ProductList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			Seed seed = home_ProductList.SelectedItem as Seed;
			// SelectedItem is null while the list is cleared or rebound, and CurSeed then keeps
			// its previous value.
			if (seed == null)
				return;
			Seeds.Instance.CurSeed = seed;
		}

		private void ProfileEditorHost_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Raised on both show and hide, so listeners must check visibility themselves.
			if (ProgrammingVisible_Changed != null)
				ProgrammingVisible_Changed(sender, new EventArgs());
		}

		private void ContactUs_Button_Click(object sender, RoutedEventArgs e)
		{
			if (ContactUs_Clicked != null)
			{
				ContactUs_Clicked(sender,  new  ContactUsArgs());
			}
		}

		private void Manual_Button_Click(object sender, RoutedEventArgs e)
		{
			if (ViewManual_Clicked != null)
			{
				// The localized manual name is appended to both the URL and the folder path, so
				// each language resolves to its own file.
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
				DownloadSoftware_Clicked(sender, new DownloadSoftwareArgs());
			}
		}

		private void Tips_Button_Click(object sender, RoutedEventArgs e)
		{
			if (ShowTips_Clicked != null)
				ShowTips_Clicked(sender, new EventArgs());
		}
		#endregion Event Clicks


	}
}
