/*
 * Hosts a keyboard-programming editor: each on-screen key button holds a list of program items,
 * one key is selected at a time, and a side panel edits, adds, deletes or drag-moves that key's
 * items. Initialize or a new-profile event stores the controller and profile, and the profile
 * setter then binds each assignment in the chosen shift to its key button. Selecting a key
 * broadcasts the key's control index through the shared profile events, and this control's own
 * selection-change handler maps the index back to a button and sets m_selectedButton. The drag
 * state lives in the shared DragingManager singleton, which several mouse handlers here read and
 * reset. The top menu raises window and link events to the host and broadcasts profile commands
 * such as open, save, test and apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using BraveRia.Schema.SD;
using Zalvazo.Interfaces;
using Microsoft.Win32;
using System.IO;
using Zalvazo.CustomArgs;
using Pr0fileEditorForms;
using Zalvazo.Branding;
using Zalvazo.DeviceSeeds;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using Zalvazo.WPF_ControlLib;
using System.Globalization;

namespace Eclipse_Litetouch_Keyboard
{
    /// <summary>
    /// Interaction logic for LitetouchKeyboard.xaml
    /// </summary>
    public partial class LitetouchKeyboard : UserControl, IApplicationView
    {
        #region Members

        /// <summary>
        /// Raised only when the host has subscribed, with this control as sender; download and
        /// contact events carry the URL to open.
        /// </summary>
        public event EventHandler Close_Clicked;
        public event EventHandler Maximize_Clicked;
        public event EventHandler Minimize_Clicked;
        public event EventHandler ShowTips_Clicked;
        public event DownloadProfilesEventHandler DownloadProfiles_Clicked;
        public event DownloadSoftwareEventHandler DownloadSoftware_Clicked;
        public event ViewManualEventHandler ViewManual_Clicked;
        public event ContactUsEventHandler ContactUs_Clicked;
        public event EventHandler ProgrammingVisible_Changed;

        /// <summary>
        /// Shared profile event hub taken from the singleton in ProfileEventsRegister; null when
        /// that singleton has none, in which case every command button and registration becomes a
        /// no-op.
        /// </summary>
        private IProfileEvents m_profileEvents;

        /// <summary>
        /// Controller tree that ProfileUpdated searches for the shift list; it must be assigned
        /// before m_profile, because the profile setter runs ProfileUpdated at once.
        /// </summary>
        private BraveRia.Schema.SD.Controller m_controller;
        /// <summary>
        /// Control list used to translate between a button's HidId and the index broadcast in
        /// selection-change events.
        /// </summary>
        private ControlList m_controlList;
        private Profile _profile;
        private CommandList m_commandList;
        /// <summary>
        /// Assigning a profile also refreshes the command list and rebinds every key button, so the
        /// value must be a non-null profile and m_controller must already be set.
        /// </summary>
        private Profile m_profile
        {
            get
            {
                return _profile;
            }
            set
            {
                _profile = value;
                // Looked up before ProfileUpdated runs, because ProfileUpdated passes
                // m_commandList into each button's InitButton.
                m_commandList = _profile.FindChildRecursive( CommandList.StaticTag ) as CommandList;
                ProfileUpdated();
            }
        }

        private string m_driverString = null;
        private string m_softwareString = null;

        private List<Seed> m_seedList;
        private List<System.Globalization.CultureInfo> m_languageList;

        /// <summary>
        /// Gets or sets the DriverVersionString
        /// </summary>
        public string DriverVersionString
        {
            get { return m_driverString; }
            set
            {
                // The label is updated on every assignment, so the host only needs to set the
                // string.
                m_driverString = value;
                VersionDriver.Content = m_driverString;

            }
        }

        /// <summary>
        /// Gets or sets the SoftwareVersionString
        /// </summary>
        public string SoftwareVersionString
        {
            get { return m_softwareString; }
            set
            {
                m_softwareString = value;
                VersionSoftware.Content = m_softwareString;
            }
        }

        /// <summary>
        /// Gets or sets the SeedList
        /// </summary>
        public List<Seed> SeedList
        {
            get { return m_seedList; }
            set
            {
                // Rebuilds the product combobox from the new list each time the list is replaced;
                // changes made inside the same list object do not trigger this setter.
                m_seedList = value;
                PopulateProductList();
            }
        }

        /// <summary>
        /// Gets the ProfileEditor
        /// </summary>
        public System.Windows.Forms.Integration.WindowsFormsHost ProfileEditor
        {
            // This view exposes no Windows Forms host; the getter returns null.
            get { return null; }
        }

        /// <summary>
        /// Gets or sets the LanguageList
        /// </summary>
        public List<System.Globalization.CultureInfo> LanguageList
        {
            get { return m_languageList; }
            set { m_languageList = value; }
        }

        #region Buttons
        EclipseKeyboardButton _selectedButton = null;
        /// <summary>
        /// Selecting a button moves the programming panel and the drop target to it, switches the
        /// visible key panel to the one that owns it, and resets the edit buttons; assigning null
        /// disables the panel inputs instead.
        /// </summary>
        private EclipseKeyboardButton m_selectedButton
        {
            get { return _selectedButton; }
            set
            {
                EclipseKeyboardButton newButton = value;
                if (null != newButton)
                {
                    // Re-selecting the current button returns early, so its panel, drop handler
                    // and fill are not rebuilt and the handler is not subscribed twice.
                    if (newButton == _selectedButton)
                        return;

                    // deselect the previous selected button
                    if (null != _selectedButton)
                    {
                        // Detaching the old button from the panel and from the Drop event means
                        // only the newly selected button receives items dropped on the
                        // SelectedButton shape.
                        _selectedButton.DisplayPanel = null;
                        SelectedButton.Drop -= _selectedButton.UserControl_Drop;
                    }

                    // ParentPanelType is assigned in ProfileUpdated; calling Mode_Button_Selected
                    // with the mode button shows the grid that contains the new button, so a
                    // selection coming from elsewhere makes the key visible.
                    switch ( newButton.ParentPanelType )
                    {
                        case EclipsePanelType.ECLIPSE:
                            Mode_Button_Selected( eclipse_Button, new EventArgs() );
                            break;
                        case EclipsePanelType.MEDIA:
                            Mode_Button_Selected( Media_Button, new EventArgs() );
                            break;
                    }

                    // select the new button
                    SelectedButton.Drop += new DragEventHandler(newButton.UserControl_Drop);

                    // show the new buttons programming
                    newButton.DisplayPanel = ProgrammingWrapPanel;
                    // The preview shape takes the selected key's foreground brush.
                    SelectedButton.Fill = newButton.Foreground;

                    // Browse, application selection and text input are enabled, while Add and
                    // Update stay off until text is entered or a programming item is chosen.
                    BrowseButton.IsEnabled = true;
                    ApplicationSelection.IsEnabled = true;
                    InputTextBox.IsEnabled = true;
                    UpdateButton.IsEnabled = false;
                    AddButton.IsEnabled = false;
                }
                else
                {
                    // With no selected button the panel inputs are disabled, which keeps the
                    // Browse and combobox handlers from adding items to a null button.
                    BrowseButton.IsEnabled = false;
                    ApplicationSelection.IsEnabled = false;
                    InputTextBox.IsEnabled = false;
                    UpdateButton.IsEnabled = false;
                    AddButton.IsEnabled = false;
                }
                // Stored before SetSelectedProgramming, which returns early unless its argument
                // equals m_selectedButton; swapping these lines would leave the programming
                // display from the previous key.
                _selectedButton = newButton; 
                
                //Now set the current programming index
                SetSelectedProgramming(newButton);
            }
        }
        
        ProgramItem _selectedProgramming = null;
        /// <summary>
        /// The text box and image are refreshed from m_selectedButton.SelectedProgramItem, not from
        /// the assigned value, so reassigning the current value refreshes the display after an
        /// edit.
        /// </summary>
        private ProgramItem m_selectedProgramming
        { //This is the programming selector.
            get { return _selectedProgramming; }
            set
            {
                // With no selected button nothing changes, including the stored item.
                if (null == m_selectedButton)
                    return; // We cannot do anything if this is null.

                // A button with no selected item clears the text box and preview image.
                if (null == m_selectedButton.SelectedProgramItem)
                {
                    InputTextBox.Text = string.Empty;
                    SelectedProgramming.Source = null;
                }
                else
                {
                    InputTextBox.Text = m_selectedButton.SelectedProgramItem.Programming;
                    SelectedProgramming.Source = m_selectedButton.SelectedProgramItem.ProgramImage.Source;
                }

                // Update is turned off after every refresh because the text now matches the item;
                // TextChanged turns it back on once the user edits.
                _selectedProgramming = value;
                UpdateButton.IsEnabled = false;
                // Add is enabled as soon as the refreshed text is non-empty, for example when an
                // existing item's programming is shown and can be added again as a new item.
                AddButton.IsEnabled = ((null != m_selectedButton) && (!String.IsNullOrEmpty(InputTextBox.Text)));
            }
        }
        #endregion Buttons

        /// <summary>
        /// Duration of the drag-cursor rotation that Instance_DragingChanged starts.
        /// </summary>
        TimeSpan _AnimationLength = TimeSpan.FromMilliseconds(150);

        #endregion Members

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the LitetouchKeyboard class.
        /// </summary>
        public LitetouchKeyboard()
        {
            InitializeComponent();
            // Registered here and released only by Uninitialize, so the host must call
            // Uninitialize before discarding the control or the shared hub keeps calling it.
            ProfileEventsRegister();
            if (null != ShowTips_Clicked) ShowTips_Clicked.ToString();
            if (null != DownloadProfiles_Clicked) DownloadProfiles_Clicked.ToString();
            if (null != ViewManual_Clicked) ViewManual_Clicked.ToString();
            if (null != ProgrammingVisible_Changed) ProgrammingVisible_Changed.ToString();

            // DragingManager is a shared singleton; this subscription shows or hides the cursor
            // image whenever a drag starts or ends anywhere.
            DragingManager.Instance.DragingChanged += new EventHandler(Instance_DragingChanged);

            // The flag grid is laid out in five columns; UpdateFlag shows the chosen language, and
            // FlagsUpdated picks the current culture once the flag list is rebuilt.
            LocalizationFlags.Columns = 5;
            LocalizationFlags.SelectedLanguageChanged += new EventHandler(UpdateFlag);
            LocalizationFlags.FlagListUpdated += new EventHandler(FlagsUpdated);
        }

        /// <summary>
        /// Sets the control list and controller before the profile, since the profile setter
        /// triggers ProfileUpdated, which reads m_controller.
        /// </summary>
        public void Initialize(BraveRia.Schema.SD.Controller Controller, Profile Profile)
        {
            // Kept so that Eclipse_Button_Selected and Handler_ControlSelectionChange can map
            // between HidId and control index.
            m_controlList = Controller.FindChildRecursive(ControlList.StaticTag) as ControlList;
            m_controller = Controller;
            m_profile = Profile;
        }

        /// <summary>
        /// Each localized string is applied only when it is non-null; otherwise the control keeps
        /// its current text or tooltip, so a missing translation leaves the XAML default in place.
        /// </summary>
        private void ApplyLocalizationStrings()
        {
            // Button captions are lower-cased with the current culture, so a localized "New" shows
            // as "new".
            ButtonNew.Content = Pr0fileEditorForms.Localize.New != null ? Pr0fileEditorForms.Localize.New.ToLower() : ButtonNew.Content;
            ButtonOpen.Content = Pr0fileEditorForms.Localize.Open != null ? Pr0fileEditorForms.Localize.Open.ToLower()
                : ButtonOpen.Content;
            ButtonSave.Content = Pr0fileEditorForms.Localize.Save != null ? Pr0fileEditorForms.Localize.Save.ToLower()
                : ButtonSave.Content;
            ButtonSaveAs.Content = Pr0fileEditorForms.Localize.SaveAs != null ? Pr0fileEditorForms.Localize.SaveAs.ToLower()
                : ButtonSaveAs.Content;
            ButtonTest.Content = Pr0fileEditorForms.Localize.Test != null ? Pr0fileEditorForms.Localize.Test.ToLower()
                : ButtonTest.Content;
            ButtonApply.Content = Pr0fileEditorForms.Localize.Apply != null ? Pr0fileEditorForms.Localize.Apply.ToLower()
                : ButtonApply.Content;
            DownloadLink_Run.Text = Pr0fileEditorForms.Localize.Support_Download_Link != null ? Pr0fileEditorForms.Localize.Support_Download_Link
                : DownloadLink_Run.Text;
            DownloadLink_Run.ToolTip = Pr0fileEditorForms.Localize.Support_Download_Link_Tip != null ? Pr0fileEditorForms.Localize.Support_Download_Link_Tip
                : DownloadLink_Run.ToolTip;
            ContactLink_Run.Text = Pr0fileEditorForms.Localize.Support_Contact_Link != null ? Pr0fileEditorForms.Localize.Support_Contact_Link
                : ContactLink_Run.Text;
            ContactLink_Run.ToolTip = Pr0fileEditorForms.Localize.Support_Contact_Link_Tip != null ? Pr0fileEditorForms.Localize.Support_Contact_Link_Tip
                : ContactLink_Run.ToolTip;
            ApplicationSelectionLabel.Content = Pr0fileEditorForms.Localize.Application != null ? Pr0fileEditorForms.Localize.Application.ToLower()
                : ApplicationSelectionLabel.Content;
            BrowseButton.ToolTip = Pr0fileEditorForms.Localize.eclipse_BrowseTip != null ? Pr0fileEditorForms.Localize.eclipse_BrowseTip
                : BrowseButton.ToolTip;
            DeleteButton.ToolTip = Pr0fileEditorForms.Localize.eclipse_DeleteTip != null ? Pr0fileEditorForms.Localize.eclipse_DeleteTip
                : DeleteButton.ToolTip;
            AddButton.ToolTip = Pr0fileEditorForms.Localize.eclipse_AddTip != null ? Pr0fileEditorForms.Localize.eclipse_AddTip
                : AddButton.ToolTip;
            UpdateButton.ToolTip = Pr0fileEditorForms.Localize.eclipse_UpdateTip != null ? Pr0fileEditorForms.Localize.eclipse_UpdateTip
                : UpdateButton.ToolTip;
            // The programming key gets no tooltip whichever language is active.
            Eclipse_Prog.ToolTip = string.Empty;
            Eclipse_Travel.ToolTip = Pr0fileEditorForms.Localize.Travel != null ? Pr0fileEditorForms.Localize.Travel
                : Eclipse_Travel.ToolTip; ;
            Eclipse_FunAndGames.ToolTip = Pr0fileEditorForms.Localize.FunAndGames != null ? Pr0fileEditorForms.Localize.FunAndGames
                : Eclipse_FunAndGames.ToolTip; ;
            Eclipse_MusicVideo.ToolTip = Pr0fileEditorForms.Localize.MusicAndVideo != null ? Pr0fileEditorForms.Localize.MusicAndVideo
                : Eclipse_MusicVideo.ToolTip; ;
            Eclipse_Finance.ToolTip = Pr0fileEditorForms.Localize.Finance != null ? Pr0fileEditorForms.Localize.Finance
                : Eclipse_Finance.ToolTip; ;
            Eclipse_SocialNetworking.ToolTip = Pr0fileEditorForms.Localize.SocialNetworking != null ? Pr0fileEditorForms.Localize.SocialNetworking
                : Eclipse_SocialNetworking.ToolTip; ;
            Eclipse_HealthAndWellbeing.ToolTip = Pr0fileEditorForms.Localize.HealthAndWellbeing != null ? Pr0fileEditorForms.Localize.HealthAndWellbeing
                : Eclipse_HealthAndWellbeing.ToolTip; ;
            Eclipse_News.ToolTip = Pr0fileEditorForms.Localize.News != null ? Pr0fileEditorForms.Localize.News
                : Eclipse_News.ToolTip; ;
            Eclipse_Communication.ToolTip = Pr0fileEditorForms.Localize.Communication != null ? Pr0fileEditorForms.Localize.Communication
                : Eclipse_Communication.ToolTip; ;
            Eclipse_Entertainment.ToolTip = Pr0fileEditorForms.Localize.Entertainment != null ? Pr0fileEditorForms.Localize.Entertainment
                : Eclipse_Entertainment.ToolTip; ;
            Eclipse_Work.ToolTip = Pr0fileEditorForms.Localize.Work != null ? Pr0fileEditorForms.Localize.Work
                : Eclipse_Work.ToolTip; ;
            Eclipse_Sport.ToolTip = Pr0fileEditorForms.Localize.Sport != null ? Pr0fileEditorForms.Localize.Sport
                : Eclipse_Sport.ToolTip; ;
            Eclipse_Shopping.ToolTip = Pr0fileEditorForms.Localize.Shopping != null ? Pr0fileEditorForms.Localize.Shopping
                : Eclipse_Shopping.ToolTip;
            Media_MyDocuments.ToolTip = Pr0fileEditorForms.Localize.MyDocuments != null ? Pr0fileEditorForms.Localize.MyDocuments
                : Media_MyDocuments.ToolTip;
            Media_MyPictures.ToolTip = Pr0fileEditorForms.Localize.MyPictures != null ? Pr0fileEditorForms.Localize.MyPictures
                : Media_MyPictures.ToolTip;
            Media_MyVideos.ToolTip = Pr0fileEditorForms.Localize.MyVideos != null ? Pr0fileEditorForms.Localize.MyVideos
                : Media_MyVideos.ToolTip;
            Media_MyMusic.ToolTip = Pr0fileEditorForms.Localize.MyMusic != null ? Pr0fileEditorForms.Localize.MyMusic
                : Media_MyMusic.ToolTip;
            Media_Internet.ToolTip = Pr0fileEditorForms.Localize.Internet != null ? Pr0fileEditorForms.Localize.Internet
                : Media_Internet.ToolTip;
        }

        /// <summary>
        /// Counterpart to the registration done in the constructor; safe to call when no event hub
        /// was found, because ProfileEventsUnregister returns early.
        /// </summary>
        public void Uninitialize()
        {
            ProfileEventsUnregister();
        }

        /// <summary>
        /// All UI wiring happens here rather than in the constructor, after localization has been
        /// applied to the named elements.
        /// </summary>
        public override void OnApplyTemplate() 
        {
            base.OnApplyTemplate();

            ApplyLocalizationStrings();

            // register the  button selected event handler
            Eclipse_Button1.Selected += new EventHandler(Eclipse_Button_Selected);
            // Every key button shares one selection handler, which turns a click into a
            // control-selection broadcast.
            Eclipse_Button2.Selected += new EventHandler(Eclipse_Button_Selected);
            Eclipse_Button3.Selected += new EventHandler(Eclipse_Button_Selected);
            Eclipse_Button4.Selected += new EventHandler(Eclipse_Button_Selected);
            Eclipse_Button5.Selected += new EventHandler(Eclipse_Button_Selected);
            Eclipse_Communication.Selected += new EventHandler(Eclipse_Button_Selected);
            Eclipse_Entertainment.Selected += new EventHandler(Eclipse_Button_Selected);
            Eclipse_Finance.Selected += new EventHandler(Eclipse_Button_Selected);
            Eclipse_FunAndGames.Selected += new EventHandler(Eclipse_Button_Selected);
            Eclipse_HealthAndWellbeing.Selected += new EventHandler(Eclipse_Button_Selected);
            Eclipse_MusicVideo.Selected += new EventHandler(Eclipse_Button_Selected);
            Eclipse_News.Selected += new EventHandler(Eclipse_Button_Selected);
            Eclipse_Prog.Selected += new EventHandler(Eclipse_Button_Selected);
            Eclipse_Shopping.Selected += new EventHandler(Eclipse_Button_Selected);
            Eclipse_SocialNetworking.Selected += new EventHandler(Eclipse_Button_Selected);
            Eclipse_Sport.Selected += new EventHandler(Eclipse_Button_Selected);
            Eclipse_Travel.Selected += new EventHandler(Eclipse_Button_Selected);
            Eclipse_Work.Selected += new EventHandler(Eclipse_Button_Selected);
            Media_Internet.Selected += new EventHandler(Eclipse_Button_Selected);
            Media_MyDocuments.Selected += new EventHandler(Eclipse_Button_Selected);
            Media_MyMusic.Selected += new EventHandler(Eclipse_Button_Selected);
            Media_MyVideos.Selected += new EventHandler(Eclipse_Button_Selected);
            Media_MyPictures.Selected += new EventHandler(Eclipse_Button_Selected);

            // register the programming selected event handler
            Eclipse_Button1.ProgrammingSelected += new EventHandler(Programming_Selected);
            // Every key reports item selection to Programming_Selected, which only acts for the
            // currently selected key.
            Eclipse_Button2.ProgrammingSelected += new EventHandler(Programming_Selected);
            Eclipse_Button3.ProgrammingSelected += new EventHandler(Programming_Selected);
            Eclipse_Button4.ProgrammingSelected += new EventHandler(Programming_Selected);
            Eclipse_Button5.ProgrammingSelected += new EventHandler(Programming_Selected);
            Eclipse_Communication.ProgrammingSelected += new EventHandler(Programming_Selected);
            Eclipse_Entertainment.ProgrammingSelected += new EventHandler(Programming_Selected);
            Eclipse_Finance.ProgrammingSelected += new EventHandler(Programming_Selected);
            Eclipse_FunAndGames.ProgrammingSelected += new EventHandler(Programming_Selected);
            Eclipse_HealthAndWellbeing.ProgrammingSelected += new EventHandler(Programming_Selected);
            Eclipse_MusicVideo.ProgrammingSelected += new EventHandler(Programming_Selected);
            Eclipse_News.ProgrammingSelected += new EventHandler(Programming_Selected);
            Eclipse_Prog.ProgrammingSelected += new EventHandler(Programming_Selected);
            Eclipse_Shopping.ProgrammingSelected += new EventHandler(Programming_Selected);
            Eclipse_SocialNetworking.ProgrammingSelected += new EventHandler(Programming_Selected);
            Eclipse_Sport.ProgrammingSelected += new EventHandler(Programming_Selected);
            Eclipse_Travel.ProgrammingSelected += new EventHandler(Programming_Selected);
            Eclipse_Work.ProgrammingSelected += new EventHandler(Programming_Selected);
            Media_Internet.ProgrammingSelected += new EventHandler(Programming_Selected);
            Media_MyDocuments.ProgrammingSelected += new EventHandler(Programming_Selected);
            Media_MyMusic.ProgrammingSelected += new EventHandler(Programming_Selected);
            Media_MyVideos.ProgrammingSelected += new EventHandler(Programming_Selected);
            Media_MyPictures.ProgrammingSelected += new EventHandler(Programming_Selected);

            // register the mode button clicked button
            eclipse_Button.Click += new RoutedEventHandler(Mode_Button_Click);
            // Click and MouseEnter both switch panels; MouseEnter does so only when the left
            // button is held.
            Media_Button.Click += new RoutedEventHandler(Mode_Button_Click);

            // disable the button programming panel buttons
            BrowseButton.IsEnabled = false;
            // The panel stays disabled until a key is selected through the m_selectedButton
            // setter.
            ApplicationSelection.IsEnabled = false;
            InputTextBox.IsEnabled = false;
            // set this to true so that we can always delete the programming item
            DeleteButton.IsEnabled = true;
            // Update and Add start disabled; TextChanged and the m_selectedProgramming setter
            // enable them.
            UpdateButton.IsEnabled = false;
            AddButton.IsEnabled = false;

            // register mode button mouse enter
            eclipse_Button.MouseEnter += new MouseEventHandler(Mode_Button_MouseEnter);
            Media_Button.MouseEnter += new MouseEventHandler(Mode_Button_MouseEnter);


            #region combobox
            // populate the application selection combobox with the program files
            PopulateApplicationSelection();

            // select the first button
            Eclipse_Button_Selected(Eclipse_Button1, new EventArgs());
            #endregion combobox

            // Pressing on the preview image starts a drag of the selected programming item.
            SelectedProgramming.MouseDown += new MouseButtonEventHandler(SelectedProgramming_MouseDown);

            // Test and Apply follow the plug state that the seed singleton holds at this moment;
            // later changes arrive through Handler_DeviceChanged.
            ShowDevicePluggedIn( Seeds.Instance.CurSeedPluggedIn );
        }

        /// <summary>
        /// Ignores senders that are not Flag instances; otherwise it copies the flag's language
        /// into the current-flag display and enables it.
        /// </summary>
        void UpdateFlag(object sender, EventArgs args)
        {
            Flag flag = sender as Flag;
            if (null == flag )
                return;

            // The current-flag control receives the same language information object as the chosen
            // flag.
            LocalizationCurrentFlag.LanguageInformation = flag.LanguageInformation;
            LocalizationCurrentFlag.IsEnabled = true;
        }

        /// <summary>
        /// Test and Apply need a plugged-in device, so both are enabled or disabled together.
        /// </summary>
        void ShowDevicePluggedIn( bool pluggedIn )
        {
            if (pluggedIn)
            {
                ButtonTest.IsEnabled = true;
                ButtonApply.IsEnabled = true;
            }
            else
            {
                ButtonTest.IsEnabled = false;
                ButtonApply.IsEnabled = false;
            }
        }

        /// <summary>
        /// Only the first flag marked as the current culture is applied; non-flag children are
        /// skipped, and if none matches, the current flag stays as it was.
        /// </summary>
        void FlagsUpdated(object sender, EventArgs args)
        {
            foreach (var child in LocalizationFlags.Children)
            {
                Flag flag = child as Flag;
                if (null == flag)
                    continue;

                if (flag.LanguageInformation.IsCurrentCulure)
                {
                    UpdateFlag(flag, new EventArgs());
                    break;
                }
            }
        }

        #endregion Constructors

        #region Event handlers

        private void Mode_Button_MouseEnter(object sender, MouseEventArgs e)
        {
            // Moving onto a mode button with the left mouse button held switches panels without a
            // click.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
                Mode_Button_Selected(sender, new EventArgs() );
        }

        /// <summary>
        /// Any sender other than Media_Button counts as the keyboard mode; the active mode's button
        /// is disabled so only the other one can be clicked.
        /// </summary>
        private void Mode_Button_Click(object sender, RoutedEventArgs e)
        {
            bool eclipse = false;
            bool media = false;

            // Example: clicking Media_Button gives media true and eclipse false, so eclipse_Button
            // becomes enabled, Media_Button disabled, and only Media_ButtonGrid is visible.
            if (sender == Media_Button ) media = true ; else eclipse = true;

            eclipse_Button.IsEnabled = !eclipse;
            Media_Button.IsEnabled = !media;
            eclipse_ButtonGrid.Visibility = eclipse ? Visibility.Visible : Visibility.Collapsed;
            Media_ButtonGrid.Visibility = media ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Called when the user starts to drag a programming item.
        /// </summary>
        void SelectedProgramming_MouseDown( object sender, MouseButtonEventArgs e )
        {
            // A drag starts only when a programming item is selected; marking the event handled
            // stops parents from treating the press as a normal click.
            if ( null != m_selectedProgramming )
            {
                m_selectedProgramming.StartDraggingMe();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Takes the same steps as Mode_Button_Click, but with plain EventArgs, so the
        /// m_selectedButton setter and MouseEnter can switch panels.
        /// </summary>
        private void Mode_Button_Selected(object sender, EventArgs e)
        {
            bool eclipse = false;
            bool media = false;

            if (sender == Media_Button) media = true; else eclipse = true;

            eclipse_Button.IsEnabled = !eclipse;
            Media_Button.IsEnabled = !media;
            eclipse_ButtonGrid.Visibility = eclipse ? Visibility.Visible : Visibility.Collapsed;
            Media_ButtonGrid.Visibility = media ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Populates the application selection combobox with the start menu shortcuts.
        /// </summary>
        private void PopulateApplicationSelection()
        {
            // When the start-menu programs folder is unknown, the combobox stays empty.
            string appData = Zalvazo.Folders.StartMenuPrograms;
            if (string.IsNullOrEmpty(appData))
                return;

            // Searches every subfolder for shortcut files; the new object is not kept, only its
            // construction is used.
            new PopulateProgramSelection(ApplicationSelection, appData, "*.lnk", SearchOption.AllDirectories);
        }

        void ProfileEventsRegister()
        {
            // The hub comes from a process-wide singleton, so every view registered on it receives
            // the same broadcasts.
            m_profileEvents = Zalvazo.ProfileEvents.EventsInstance.Events;
            if (null == m_profileEvents)
                return;

            // Four handlers are registered here, and ProfileEventsUnregister removes the same
            // four.
            m_profileEvents.NewProfileData.Register(Handler_NewProfileData);
            m_profileEvents.ControlSelectionChange.Register(Handler_ControlSelectionChange);
            m_profileEvents.LanguageChanged.Register(Handler_LanguageChanged);
            m_profileEvents.DeviceChanged.Register(Handler_DeviceChanged);
        }

        /// <summary>
        /// Returns early when registration found no hub, so calling it without a registered hub
        /// does nothing.
        /// </summary>
        void ProfileEventsUnregister()
        {
            if (null == m_profileEvents)
                return;

            m_profileEvents.NewProfileData.Unregister(Handler_NewProfileData);
            m_profileEvents.ControlSelectionChange.Unregister(Handler_ControlSelectionChange);
            m_profileEvents.LanguageChanged.Unregister(Handler_LanguageChanged);
            m_profileEvents.DeviceChanged.Unregister(Handler_DeviceChanged);
        }


        /// <summary>
        /// Handles the Eclipse and Media eclipse button selected events. 
        /// Selects the control for this button in the profile editor
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The arguments of the event.</param>
        private void Eclipse_Button_Selected(object sender, EventArgs args)
        {
            // find the pg2 control index
            EclipseKeyboardButton button = sender as EclipseKeyboardButton;

            // No selection is broadcast until a control list has been loaded through Initialize or
            // a new-profile event.
            if (null == m_controlList)
                return;
            if (null == m_controlList.Controls)
                return;

            // The button is not set here directly; the broadcast reaches
            // Handler_ControlSelectionChange, which performs the selection, so the editor and this
            // view stay in step.
            if (null == SelectedButton)
                return;

            // Linear search for the first control whose Hid equals the button's HidId; if none
            // matches, nothing is broadcast.
            foreach (NodeControl node in m_controlList.Controls)
                if (node.Hid == button.HidId)
                {
                    // The index broadcast is the control's Index property, which
                    // Handler_ControlSelectionChange later uses to look up the control in the
                    // list.
                    m_profileEvents.ControlSelectionChange.Broadcast(new ControlSelectionChangeArgs(node.Index));
                    break;
                }
        }

        /// <summary>
        /// Handles the programming button selected event.
        /// Sets the selected programming of the sending button.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The arguments of the event.</param>
        private void Programming_Selected(object sender, EventArgs e)
        {
            SetSelectedProgramming(sender as EclipseKeyboardButton);
        }

        /// <summary>
        /// Only the key that is currently selected may change the displayed programming, so item
        /// selections on other keys are ignored.
        /// </summary>
        private void SetSelectedProgramming(EclipseKeyboardButton button)
        {
            // Relies on m_selectedButton having been stored before this call in its setter.
            if (button != m_selectedButton)
                return;

            // This sets the programming indicator for this button.
            m_selectedProgramming = button.SelectedProgramItem;
        }

        #region top menu

        /// <summary>
        /// Populates the product list combobox with the seed devices
        /// </summary>
        private void PopulateProductList()
        {
            // The binding is removed before Items.Clear, because WPF does not allow Items to be
            // modified while ItemsSource is in use.
            BindingOperations.ClearBinding(ProductList, ItemsControl.ItemsSourceProperty);
            ProductList.Items.Clear();

            // Binds to the list object itself, so replacing SeedList requires this method to run
            // again.
            Binding binding = new Binding();
            binding.Source = m_seedList;
            ProductList.SetBinding(ItemsControl.ItemsSourceProperty, binding);

            // Setting SelectedItem can raise ProductList_SelectionChanged; the seed comparison
            // there prevents the current seed from being assigned again.
            ProductList.SelectedItem = Seeds.Instance.CurSeed;
            ProductList.Visibility = Seeds.Instance.ShowSeedList ? Visibility.Visible : Visibility.Collapsed;

        }

        /// <summary>
        /// This gets called when the user selects a new seed item.
        /// Now set the seed item to the seeds instance.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event arguments</param>
        private void ProductList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null or non-Seed selection, such as during the rebinding in PopulateProductList,
            // is ignored.
            Seed seed = ProductList.SelectedItem as Seed;
            if (null == seed)
                return;

            // does the seed changed ?
            if (Seeds.Instance.CurSeed != seed)
            {
                // Change the seed - This will cause callbacks to this class
                // to reinitialize all devices and application content
                Seeds.Instance.CurSeed = seed;
            }
        }

        /// <summary>
        /// Each window button raises its event only when the host has subscribed, with this control
        /// as sender.
        /// </summary>
        private void minButton_Click(object sender, RoutedEventArgs e)
        {
            if (null != Minimize_Clicked) Minimize_Clicked(this, new EventArgs());
        }

        private void maxButton_Click(object sender, RoutedEventArgs e)
        {
            if (null != Maximize_Clicked) Maximize_Clicked(this, new EventArgs());
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            if (null != Close_Clicked) Close_Clicked(this, new EventArgs());
        }

        #endregion top menu

        #region programming buttons panel
        /// <summary>
        /// Lets the user pick an application and adds it to the selected button
        /// </summary>
        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            string sShortcutPath = string.Empty;
            string sName = string.Empty;
            // The dialog requires an existing file and path; DefaultExt and AddExtension append
            // ".exe" to a typed name that has no extension.
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.DefaultExt = ".exe";
            dialog.CheckFileExists = true;
            dialog.CheckPathExists = true;
            dialog.AddExtension = true;
            dialog.Title = "Pick application";
            // ShowDialog returns a nullable bool, so comparing to true treats both cancel (false)
            // and no result (null) as no choice.
            if (true == dialog.ShowDialog())
            {
                sShortcutPath = dialog.FileName;		//get shortcut path
                sName = System.IO.Path.GetFileNameWithoutExtension(sShortcutPath);
                ProgramItem item = new ProgramItem();
                // The item is added only when SetProgramming accepts the path; Browse is enabled
                // only while a key is selected, which gives m_selectedButton a value here.
                if (item.SetProgramming(sShortcutPath))
                    m_selectedButton.AddProgramItem(item);
            }
        }
 
        /// <summary>
        /// Performs delete when the mouse is up. Must check for a draging event first
 	    /// </summary>
	    private void DeleteButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
	    {
            // Using the preview (tunneling) event lets the delete button act on a drop before
            // other mouse-up handlers end the drag.
            if (DragingManager.Instance.Draging)
            {
                ProgramItem data = DragingManager.Instance.Data as ProgramItem;
                if (null != data)
                {
                    // The drag is cleared before deleting, so later mouse-up handlers do not also
                    // try to move the item to another key.
                    DragingManager.Instance.Draging = false;
                    EclipseKeyboardButton button = (EclipseKeyboardButton)data.ParentButton;
                    if (null != button)
                        button.DeleteProgramItem(data);
                }
            }
	    }

        /// <summary>
        /// Ends a drag whose mouse-up happened elsewhere and keeps the drag image next to the
        /// pointer.
        /// </summary>
        private void LayoutRoot_MouseMove(object sender, MouseEventArgs e)
        {
            if (DragingManager.Instance.Draging)
            {
                // If the left button is already released during a drag, the drag is ended here.
                if (e.LeftButton == MouseButtonState.Released)
                    DragingManager.Instance.Draging = false;
            }

            // The image sits 8 pixels right and below the pointer; with the pointer at (100, 50)
            // the margin becomes left 108, top 58.
            Point p = Mouse.GetPosition(this);
            DragImage.Margin = new Thickness(p.X + 8, p.Y + 8, 0, 0);
        }

        /// <summary>
        /// Drops anywhere on the layout root go to the selected key's drop handler.
        /// </summary>
        private void LayoutRoot_Drop(object sender, DragEventArgs e)
        {
            m_selectedButton.UserControl_Drop(sender, e);
        }

        /// <summary>
        /// Releasing a dragged item over the layout moves it to the selected key, unless it already
        /// belongs to that key.
        /// </summary>
        private void LayoutRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (DragingManager.Instance.Draging)
            {
               ProgramItem data = DragingManager.Instance.Data as ProgramItem;
                // Drags that carry something other than a ProgramItem are left running here, since
                // this handler returns before resetting the drag state.
                if (null == data)
                    return;
               // ignore if we are dropped on the same owner
               if (data.ParentButton.Equals(m_selectedButton))
                   return;

               // change the container
               data.ParentButton = m_selectedButton;
               // Reparenting is done by assigning ParentButton; the drag is cleared only after a
               // move, because the same-owner case returned above.
               DragingManager.Instance.Draging = false;
            }
        }
        /// <summary>
        /// Shows the drag cursor while DragingManager holds one, and hides the image when the
        /// cursor is cleared.
        /// </summary>
        void Instance_DragingChanged(object sender, EventArgs e)
        {
            if (null != DragingManager.Instance.DragCursor)
            {
                DragImage.Source = DragingManager.Instance.DragCursor;
                DragImage.Visibility = Visibility.Visible;
                RotateTransform rotateTransform = new RotateTransform(0);
                TranslateTransform translateTransform = new TranslateTransform(0, 0);
                // A new RotateTransform is created for each drag, so every drag starts from an
                // angle of 0.
                DragImage.RenderTransform = rotateTransform;
                // Rotates the image from 0 to 20 degrees over 150 ms; Compose adds the animation
                // to any animation already running on that property.
                DoubleAnimation rotateAnimation = new DoubleAnimation(20, _AnimationLength);
                rotateTransform.BeginAnimation(RotateTransform.AngleProperty, rotateAnimation, HandoffBehavior.Compose);

            }
            else
                DragImage.Visibility = Visibility.Hidden;
        }


        /// <summary>
        /// Any left-button release that reaches this control ends the drag, after the base handling
        /// has run.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            DragingManager.Instance.Draging = false;
        }
        /// <summary>
        /// Leaving the control ends the drag, so the drag image cannot stay active outside the
        /// view.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            DragingManager.Instance.Draging = false;
        }


        /// <summary>
        /// Called when a program has been selected from the program selection box.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event arguments</param>
        private void ProgrammingSelection_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            // Adds the chosen application as a new item on the selected key; with no key or no
            // selected entry, nothing is added.
            if( null == m_selectedButton )
                return;

            ProgramListItem item = ApplicationSelection.SelectedItem as ProgramListItem;
            if( null == item )
                return;

             // The item is added only when SetProgramming accepts the entry's programming.
             ProgramItem programItem = new ProgramItem();
            // set the programming
            if (programItem.SetProgramming(item.ProgrammingContainer.Programming))
            {
                // add item to button
                m_selectedButton.AddProgramItem(programItem);
            }
        }

        /// <summary>
        /// Clears the selected application from the selection box when it gets the drop down event
        /// </summary>
        /// <param name="sender">The sender object></param>
        /// <param name="e">The event arguments</param>
        private void SelectionComboBox_DropDownOpened( object sender, EventArgs e )
        {
            // Resetting the index before the list opens lets the user pick the same application
            // again and still raise SelectionChanged; the reset raises it with no item, which the
            // null check there ignores.
            ApplicationSelection.SelectedIndex = -1;
        }

        /// <summary>
        /// Enables/Disables the Add/Update buttons if we have text in the input box or not.
        /// </summary>
        /// <param name="sender">The sender object></param>
        /// <param name="e">The event arguments</param>
        private void InputTextBox_TextChanged( object sender, TextChangedEventArgs e )
        {
            // Empty text disables both buttons; otherwise Add is enabled, and Update only when an
            // item is selected to update.
            if ( string.IsNullOrEmpty( InputTextBox.Text ) )
            {
                AddButton.IsEnabled = false;
                UpdateButton.IsEnabled = false;
            }
            else
            {
                // With no selected item there is nothing to update, so only Add is offered.
                if ( null == m_selectedProgramming )
                {
                    // enable add button only
                    AddButton.IsEnabled = true;
                    UpdateButton.IsEnabled = false;
                }
                else
                {
                    // enable add and update buttons
                    AddButton.IsEnabled = true;
                    UpdateButton.IsEnabled = true;
                }
            }

        }

        /// <summary>
        /// Performs an Add or Update based on the event key
        /// </summary>
        /// <param name="sender">The sender object></param>
        /// <param name="e">The event arguments</param>
        private void InputTextBox_KeyDown( object sender, KeyEventArgs e )
        {
            // Only Return acts; other keys pass through to normal text editing.
            TextBox box = sender as TextBox;
            if( null == box )
                return;

            // Return performs an update when Update is enabled, that is when text was edited and
            // an item is selected, and an add otherwise.
            if( Key.Return == e.Key )
            {
                /// if the update button is enabled we perform an update
                /// else we perform an add 
                if( UpdateButton.IsEnabled )
                    UpdateSelectedProgramItem( box.Text );
                else
                    AddNewProgramItemToSelectedButton( box.Text );
            }
        }

        /// <summary>
        /// Both buttons pass the current text to the shared helpers that the Return key also uses.
        /// </summary>
        private void UpdateButton_Click( object sender, RoutedEventArgs e )
        {
            UpdateSelectedProgramItem( InputTextBox.Text );
        }

        private void AddButton_Click( object sender, RoutedEventArgs e )
        {
            AddNewProgramItemToSelectedButton( InputTextBox.Text );
        }

        /// <summary>
        /// Deletes the current programming item
        /// </summary>
        /// <param name="sender">The sender object></param>
        /// <param name="e">The event arguments</param>
        private void DeleteButton_Click( object sender, RoutedEventArgs e )
        {
            // Deletes the item shown in the panel from the key that owns it; DeleteButton stays
            // enabled, and the helper returns early when no item is selected.
            DeleteSelectedProgramItem();
        }
        #endregion

        #region main_buttons_panel
        /// <summary>
        /// Binds the key buttons to the profile: it picks a shift from the controller's shift list,
        /// then hands each button assignment of that shift to the on-screen key whose case value
        /// matches its Hid.
        /// </summary>
        void ProfileUpdated()
        {
            // Without a shift list, the buttons keep their current bindings.
            ShiftList shiftList = m_controller.FindChildRecursive( ShiftList.StaticTag ) as ShiftList;
            if (null == shiftList)
            {
                return;
            }
            // After the loop, shift is the first Shift whose selection set has no children; if
            // none matches, it holds the cast of the last list item, which is null when that item
            // is not a Shift.
            Shift shift = null;

            // Find the shift with an empty selection set
            foreach( var tmp in shiftList )
            {
                // Items that are not Shift instances, or that have no selection set, are passed
                // over.
                if (null != (shift = tmp as Shift))
                {
                    SelectionSet sels = shift.FindChildRecursive(SelectionSet.StaticTag) as SelectionSet;
                    if (null != sels)
                    {
                        if (sels.NChildren == 0)
                        {
                            break;
                        }
                    }
                }
            }

            // no assignments...
            if (null == shift)
            {
                return;
            }

            // Without an assignment list under the chosen shift, no button is initialized.
            AssignmentList assignments = shift.FindChildRecursive(AssignmentList.StaticTag) as AssignmentList;
            if (null == assignments)
            {
                return;
            }

            ControlButton button;

            // Only ControlButton assignments are handled; other assignment types are skipped.
            foreach( var tmp in assignments )
            {
                if (null == (button = tmp as ControlButton))
                {
                    continue;
                }
 
                EclipseKeyboardButton currentButton = null;

                // Each case picks one key button and records which panel holds it, so the
                // m_selectedButton setter can later show that panel; Hid values without a case
                // leave currentButton null.
                switch (button.Hid)
                {
                    case 0xFF0000E1:
                        currentButton = Eclipse_Prog;
                        currentButton.ParentPanelType = EclipsePanelType.ECLIPSE;
                        break;
                    case 0xFF0000E2:
                        currentButton = Eclipse_Button1;
                        currentButton.ParentPanelType = EclipsePanelType.ECLIPSE;
                        break;
                    case 0xFF0000E3:
                        currentButton = Eclipse_Button2;
                        currentButton.ParentPanelType = EclipsePanelType.ECLIPSE;
                        break;
                    case 0xFF0000E4:
                        currentButton = Eclipse_Button3;
                        currentButton.ParentPanelType = EclipsePanelType.ECLIPSE;
                        break;
                    case 0xFF0000E5:
                        currentButton = Eclipse_Button4;
                        currentButton.ParentPanelType = EclipsePanelType.ECLIPSE;
                        break;
                    case 0xFF0000E6:
                        currentButton = Eclipse_Button5;
                        currentButton.ParentPanelType = EclipsePanelType.ECLIPSE;
                        break;
                    case 0xFF0000E7:
                        currentButton = Eclipse_Travel;
                        currentButton.ParentPanelType = EclipsePanelType.ECLIPSE;
                        break;
                    case 0xFF0000E8:
                        currentButton = Eclipse_FunAndGames;
                        currentButton.ParentPanelType = EclipsePanelType.ECLIPSE;
                        break;
                    case 0xFF0000E9:
                        currentButton = Eclipse_MusicVideo;
                        currentButton.ParentPanelType = EclipsePanelType.ECLIPSE;
                        break;
                    case 0xFF0000EA:
                        currentButton = Eclipse_Finance;
                        currentButton.ParentPanelType = EclipsePanelType.ECLIPSE;
                        break;
                    case 0xFF0000EB:
                        currentButton = Eclipse_SocialNetworking;
                        currentButton.ParentPanelType = EclipsePanelType.ECLIPSE;
                        break;
                    case 0xFF0000EC:
                        currentButton = Eclipse_HealthAndWellbeing;
                        currentButton.ParentPanelType = EclipsePanelType.ECLIPSE;
                        break;
                    case 0xFF0000ED:
                        currentButton = Eclipse_News;
                        currentButton.ParentPanelType = EclipsePanelType.ECLIPSE;
                        break;
                    case 0xFF0000EE:
                        currentButton = Eclipse_Communication;
                        currentButton.ParentPanelType = EclipsePanelType.ECLIPSE;
                        break;
                    case 0xFF0000EF:
                        currentButton = Eclipse_Entertainment;
                        currentButton.ParentPanelType = EclipsePanelType.ECLIPSE;
                        break;
                    case 0xFF0000F0:
                        currentButton = Eclipse_Work;
                        currentButton.ParentPanelType = EclipsePanelType.ECLIPSE;
                        break;
                    case 0xFF0000F1:
                        currentButton = Eclipse_Sport;
                        currentButton.ParentPanelType = EclipsePanelType.ECLIPSE;
                        break;
                    case 0xFF0000F2:
                        currentButton = Eclipse_Shopping;
                        currentButton.ParentPanelType = EclipsePanelType.ECLIPSE;
                        break;

                    //// Media keyboard
                    case 0xFF0000F3:
                        currentButton = Media_MyDocuments;
                        currentButton.ParentPanelType = EclipsePanelType.MEDIA;
                        break;
                    case 0xFF0000F4:
                        currentButton = Media_MyPictures;
                        currentButton.ParentPanelType = EclipsePanelType.MEDIA;
                        break;
                    case 0xFF0000F5:
                        currentButton = Media_MyVideos;
                        currentButton.ParentPanelType = EclipsePanelType.MEDIA;
                        break;
                    case 0xFF0000F6:
                        currentButton = Media_MyMusic;
                        currentButton.ParentPanelType = EclipsePanelType.MEDIA;
                        break;
                    case 0xFF0000F7:
                        currentButton = Media_Internet;
                        currentButton.ParentPanelType = EclipsePanelType.MEDIA;
                        break;
                }

                if (null != currentButton)
                {
                    // Each matched button receives the event hub, its assignment, the command list
                    // and the shift, so m_commandList must be set before this runs.
                    currentButton.InitButton(m_profileEvents, button, m_commandList, shift );
                }

            }
        }

        /// <summary>
        /// Passes the download URL to the host inside the event arguments; with no subscriber,
        /// nothing happens.
        /// </summary>
        private void DownloadDriversAndSoftware_Click(object sender, RoutedEventArgs e)
        {
            if (null != DownloadSoftware_Clicked) DownloadSoftware_Clicked(sender, new DownloadSoftwareArgs(Zalvazo.Url.eclipse_DownloadSoftware));
        }

        private void ContactUs_Click(object sender, RoutedEventArgs e)
        {
            if (null != ContactUs_Clicked) ContactUs_Clicked(sender, new ContactUsArgs(Zalvazo.Url.eclipse_ContactUs));
        }

        /// <summary>
        /// The profile command buttons only broadcast a request on the shared hub and do nothing
        /// when no hub was found.
        /// </summary>
        private void ButtonOpen_Click(object sender, RoutedEventArgs e)
        {
            if (null == m_profileEvents)
                return;

            m_profileEvents.Command_OpenProfile.Broadcast( new NoArgs() );
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            if (null == m_profileEvents)
                return;

            m_profileEvents.Command_SaveProfile.Broadcast(new NoArgs());
        }

         private void ButtonTest_Click(object sender, RoutedEventArgs e)
        {
            if (null == m_profileEvents)
                return;

            m_profileEvents.Command_TestProfile.Broadcast( new NoArgs() );
        }

        private void ButtonApply_Click(object sender, RoutedEventArgs e)
        {
            if (null == m_profileEvents)
                return;

            m_profileEvents.Command_ActivateProfile.Broadcast( new NoArgs() );
        }

        private void ButtonSaveAs_Click(object sender, RoutedEventArgs e)
        {
            if (null == m_profileEvents)
                return;

            m_profileEvents.Command_SaveasProfile.Broadcast( new NoArgs() );
        }

        private void ButtonNew_Click(object sender, RoutedEventArgs e)
        {
            if (null == m_profileEvents)
                return;

            m_profileEvents.Command_NewProfile.Broadcast( new NoArgs() );
        }
        #endregion main_button_panel

        #region profile_event_handlers
        /// <summary>
        /// Handles the New profile data event.
        /// </summary>
        /// <param name="args">The event parameters</param>
        private void Handler_NewProfileData(NewProfileDataArgs args)
        {
            // The pending asynchronous URL queue is cleared before the new profile is loaded.
            Zalvazo.Internet.Url.ClearAsyncQueue();

            // Controller and control list are set before the profile, because the profile setter
            // runs ProfileUpdated against m_controller.
            m_controller = args.Controller;
            m_controlList = m_controller.FindChildRecursive(ControlList.StaticTag) as ControlList;
            // Assigning the profile refreshes the command list and rebinds every key button.
            m_profile = args.Profile;
        }
        /// <summary>
        /// Handler for Control Selection Changing
        /// </summary>
        /// <param name="args"></param>
        private void Handler_ControlSelectionChange(ControlSelectionChangeArgs args)
        {
            // Selections are ignored until a control list exists.
            if (null == m_controlList)
                return;
            if (null == m_controlList.Controls)
                return;

            // The broadcast index is used directly as a position in Controls.
            NodeControl control = m_controlList.Controls[args.Index];
            if (null != control)
            {
                // PR has an empty body, so these diagnostic strings are built but shown nowhere;
                // the Hid is formatted as lowercase hexadecimal.
                PR("New control selected - " + control.Hid.ToString("x"));
                EclipseKeyboardButton button = FindButtonFromHidId(control.Hid);

                if (null == button)
                    return;

                // Disabled keys are never selected; the selection of the previous key remains.
                if (button.IsEnabled)
                    m_selectedButton = button;
            }
            else
            {
                PR("Not a NodeControl");
                PR("Index: " + args.Index + " Children: " + m_controlList.NChildren);

            }
        }

        private void Handler_DeviceChanged(DeviceChangedArgs args)
        {
            // A null device means no device is present, so Test and Apply are disabled.
            ShowDevicePluggedIn( null != args.Device );
        }

        private void Handler_LanguageChanged(NoArgs args)
        {
            // Reapplies every localized caption and tooltip, and keeps the current text wherever
            // the new language has no string.
            ApplyLocalizationStrings();
        }

        /// <summary>
        /// Test message output; currently does nothing.
        /// </summary>
        /// <param name="message">The message to show.</param>
        private void PR(string message)
        {
        }
        #endregion profile_event_handlers

        #region button_eventhandlers

        /// <summary>
        /// This method adds the supplied programming to the selected button
        /// </summary>
        /// <param name="programming">The programming container to add to the button</param>
        private void AddNewProgramItemToSelectedButton( string programming )
        {
            // Make sure we have an item to add to
            if( null != m_selectedButton )
            {
                // The programming is read from InputTextBox.Text rather than from the parameter;
                // every caller passes that same box's text.
                ProgramItem item = new ProgramItem();
                // A new item is added only when SetProgramming accepts the text; Update is then
                // disabled until the text changes again.
                if( item.SetProgramming( InputTextBox.Text ) )
                {
                    m_selectedButton.AddProgramItem( item );
                    UpdateButton.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// This method updates the selected programming item with the supplied programming
        /// </summary>
        /// <param name="programming">The programming container to update the button with</param>
        private void UpdateSelectedProgramItem( string programming )
        {
            // Make sure the programming item is not null
            if( null == m_selectedProgramming )
                return;

            // When SetProgramming rejects the text, the item, the display and the Update button
            // all stay as they were.
            if( m_selectedProgramming.SetProgramming( programming ) )
            {
                // Update the display image and text box for the programming
                m_selectedProgramming = m_selectedProgramming;

                // Self-assignment above runs the setter again to refresh the text and image; the
                // button then refreshes its programmed indicator.
                if ( null != m_selectedButton )
                    m_selectedButton.UpdateProgrammedIndicator();

                // disable the update button
                UpdateButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Deletes the selected programming item from the selected eclipse keyboard button
        /// </summary>
        private void DeleteSelectedProgramItem()
        {
            // Make sure the programming item is not null
            if ( null == m_selectedProgramming )
                return;

            // The owner is taken from the item itself, not from m_selectedButton, so the delete
            // goes to the key that holds the item; a parent that is not a key button ends the
            // method.
            EclipseKeyboardButton button = m_selectedProgramming.ParentButton as EclipseKeyboardButton;

            if ( null == button )
                return;

            // Remove the selected programming item
            button.DeleteProgramItem( m_selectedProgramming );

        }
 
        #endregion button_eventhandlers

        #region Utility functions
        /// <summary>
        /// Find the eclipse button from the pg2 command hid
        /// </summary>
        /// <param name="hidId">The pg2 hid id</param>
        /// <returns>an eclipse keyboard button</returns>
        private EclipseKeyboardButton FindButtonFromHidId( UInt32 hidId)
        {
            // Returns the first direct child with a matching HidId, searching the keyboard grid
            // before the media grid, and null when neither grid has a match.
            EclipseKeyboardButton swanButton;
            EclipseKeyboardButton retButton = null;

            // Children that are not EclipseKeyboardButton instances are skipped.
            foreach (UIElement ctrl in eclipse_ButtonGrid.Children)
            {
                if (null == (swanButton = ctrl as EclipseKeyboardButton))
                {
                    continue;
                }
                if (hidId == swanButton.HidId)
                {
                    retButton = swanButton;
                    break;
                }
            }
            if (null != retButton)
            {
                return retButton;
            }

            // The media grid is searched only when the keyboard grid had no match.
            foreach (UIElement ctrl in Media_ButtonGrid.Children)
            {
                if (null == (swanButton = ctrl as EclipseKeyboardButton))
                {
                    continue;
                }
                if (hidId == swanButton.HidId)
                {
                    retButton = swanButton;
                    break;
                }
            }
            // Null here means no key has this Hid, and Handler_ControlSelectionChange then leaves
            // the selection unchanged.
            return retButton;
        }

        #endregion Utility functions

        #endregion Eventhandlers
    }
}
