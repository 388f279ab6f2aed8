using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using Zalvazo.ProfileEvents;
using Zalvazo.DeviceSeeds;
using Zalvazo.CustomArgs;
using Zalvazo.Exceptions;
using Zalvazo.MessageBox;
using Zalvazo.Interfaces;
using SaiDoc;
using SaiInplaceEdit;
using BraveRia;
using BraveRia.Schema.SD;
using SaiPaint;
using Zalvazo.Devices;
using System.Drawing.Printing;

namespace Zalvazo.ProfileEditor_Control
{
	/// <summary>
	/// The main form
	/// </summary>
	public partial class MainForm : UserControl
	{
        #region var Members
        # region Constants
        // Window messages which will not be relayed to bound buttons
        private const int WM_NCPAINT = 0x85;                // Window needs painting
        private const int WM_SETTEXT = 0xC;                 // Change window's name
        private const int WM_ACTIVATE = 0x6;                // Activation state changed
        private const int WM_ACTIVATEAPP = 0x1C;            // This task's activation state changed
        private const int WM_NCACTIVATE = 0x86;             // Non-client area needs changing to indicate active state
        private const int WM_NCHITTEST = 0x84;              // Non-client area was hit
        private const int WM_PAINT = 0xF;                   // Window was painted
        private const int WM_ERASEBKGND = 0x14;             // Window's background needs erasing
        #endregion

        // The document
        private ProfileDoc docProfile;

        // profile events reference
        private ProfileEventsClass m_profileEvents;

        // Shift state Manager reference
        private ShiftStateManager ManagerShiftState = null;

        // View Manager reference
        private ViewManager ManagerView = null;

        // Stuff associated with our HIDData
        private uint iLastSelected;

        /// <summary>
        /// The document being edited
        /// </summary>
        public ProfileDoc ProfileDocument
        {
            get { return docProfile; }
        }

        // The Profile SD Data
        private Profile profileSDData
        {
            get { return docProfile.CurrentProfile; }
        }

        // The controller SD Data
        private Controller controllerSDData
        {
            get { return docProfile.CurrentController; }
        }

        // Menu stuff
        private ToolStripContainer m_toolStripContainer;
        private System.Windows.Forms.ToolStrip m_toolStrip;
        private System.Windows.Forms.ToolStripButton m_toolStripButtonNew;
        private System.Windows.Forms.ToolStripButton m_toolStripButtonOpen;
        private System.Windows.Forms.ToolStripComboBox m_toolStripCombo;
        private System.Windows.Forms.ToolStripLabel m_toolStrip_ProfileName;
        private System.Windows.Forms.ToolStripButton m_toolStripButtonPrint;
        private System.Windows.Forms.ToolStripSplitButton m_toolStripButtonSave;
        private System.Windows.Forms.ToolStripMenuItem m_toolStripMenuItemSave;
        private System.Windows.Forms.ToolStripMenuItem m_toolStripMenuItemSaveAs;
        private System.Windows.Forms.ToolStripSplitButton Views;
        private System.Windows.Forms.ToolStripButton toolStripTestButton;
        private System.Windows.Forms.ToolStripButton m_toolStripButtonPr0file;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
        private System.Windows.Forms.ToolStripMenuItem printToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem;

        // The Toolstrip container
        private ToolStripContainer ToolStripContainer
        {
            get { return m_toolStripContainer; }
        }

        // The Toolstrip
        private ToolStrip ToolStrip
        {
            get { return m_toolStrip; }
        }

        // The Seed combo
        private ToolStripComboBox ComboBoxSeeds
        {
            get { return m_toolStripCombo; }
        }

        // A flag that gets set when closing
        private bool m_closing = false;

        // Are the views visible
        public bool ViewsVisible
        {
            get
            {
                // Before OnLoad creates ManagerView, the views report as hidden, and setting them
                // has no effect.
                if (ManagerView != null)
                    return ManagerView.ViewsVisible;

                return false;
            }
            set
            {
                if (ManagerView != null)
                    ManagerView.ViewsVisible = value;
            }
        }

        // Is the profile button enabled
        public bool EnableProfile
        {
            get { return m_toolStripButtonPr0file.Enabled; }
            set { m_toolStripButtonPr0file.Enabled = value; }
        }

        // Is the test profile button enabled
        public bool EnableTest
        {
            get { return toolStripTestButton.Enabled; }
            set { toolStripTestButton.Enabled = value; }
        }

        private Guid m_showingAlias = Guid.Empty;
        private Guid m_showingBalias = Guid.Empty;
        private TorontoDevice m_showingDevice = null;
        private HidDeviceReader m_showingDeviceReader = null;
        private OddControls QuirkyControls = new OddControls();

		#endregion

		#region Members

		/// <summary>
        /// Are we allowing input to be recorded
        /// </summary>
        private bool allowInput;

        #endregion
        #region Construction

        public MainForm()
        {
			Application.EnableVisualStyles();
        }

        #endregion
        #region Public member functions

        /// <summary>
        /// Called when we are constructing
        /// </summary>
        public void Initalise()
        {
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
			InitializeComponent();
			SuspendLayout();
			Font = System.Drawing.SystemFonts.DefaultFont;
			AccessibleDescription = null;
			AccessibleName = null;
			resources.ApplyResources(this, "$this");
			BackgroundImage = null;
			Font = null;
			Name = "MainForm";
			// The resources are reapplied after InitializeComponent, and Font is then reset to
			// null so that the control takes its font from its parent.
			ResumeLayout(false);

			// Document
			docProfile = new ProfileDoc();

			// Hide the views button
			ToolStrip.Items[4].Visible = false;

			// Override the renderer
			ToolStrip.Renderer = new ProfileToolStripRenderer();
        }

        /// <summary>
        /// Called to initalise our events object
        /// </summary>
        /// <param name="events">The profile events object</param>
        public void InitEvents(ProfileEventsClass events)
        {
            // The event subscriber
            m_profileEvents = events;
        }

        /// <summary>
        /// Called to setup our event subscriptions
        /// </summary>
        private void SetEvents()
        {
            // Register for occasional changes
            m_profileEvents.ControlDataChange.Register(new Handler<ControlDataChangeArgs>(Handler_ControlDataChange));
            m_profileEvents.NewProfileData.Register(new Handler<NewProfileDataArgs>(Handler_NewProfileData));
            m_profileEvents.LanguageChanged.Register(new Handler<NoArgs>(Handler_LanguageChanged));
            m_profileEvents.ProfileButtonActivatedChanged.Register(new Handler<ProfileButtonActivatedChanged>(Handler_ProfileButtonActivatedChanged));
            m_profileEvents.DeviceChanged.Register(new Handler<DeviceChangedArgs>(Handler_DeviceChanged));
            
	        // Register for all command events
	        m_profileEvents.Command_ActivateProfileFirstHandler(new Handler<NoArgs>(Event_ActivateProfile));
            m_profileEvents.Command_NewProfileFirstHandler(new Handler<NoArgs>(Event_NewProfile));
            m_profileEvents.Command_OpenProfileFirstHandler(new Handler<NoArgs>(Event_OpenProfile));
            m_profileEvents.Command_SaveasProfileFirstHandler(new Handler<NoArgs>(Event_SaveasProfile));
            m_profileEvents.Command_SaveProfileFirstHandler(new Handler<NoArgs>(Event_SaveProfile));
            m_profileEvents.Command_TestProfileFirstHandler(new Handler<NoArgs>(Event_TestProfile));

            // Pass the events on to the document
            m_profileEvents.SeedChangedFirstHandler(new Handler<SeedChangedArgs>(docProfile.CurrentSeedChanged));
            m_profileEvents.ControlDataChangeFirstHandler(new Handler<ControlDataChangeArgs>(docProfile.DataChangeHandler));
            m_profileEvents.ShiftStateAddedFirstHandler(new Handler<ShiftStateAddedArgs>(docProfile.ShiftStateAddedHandler));
            m_profileEvents.ShiftStateDeletedFirstHandler(new Handler<ShiftStateDeletedArgs>(docProfile.ShiftStateDeletedHandler));
            m_profileEvents.HidDeviceOpenedFirstHandler(new Handler<HidDeviceOpenedArgs>(HidDeviceOpened_FirstHandler));
        }

        private void LoadProfileOnDevice(string linkName)
        {
            if (!docProfile.IsProfileLoaded)
            {
                // The profile path is read from the device only when the document has nothing
                // loaded, so a user's open profile is never replaced.
                string pfPath = TorontoDevice.GetActiveProfile(linkName);

                if (!String.IsNullOrEmpty(pfPath))
                {
                    // The device can return the path padded with NUL characters, so these are
                    // removed before the file is opened.
                    pfPath = pfPath.Trim('\0');
					// Open the profile that is active on the device
					docProfile.Doc.File.Open(pfPath);
					docProfile.OnNewDoc();
				}
            }
        }

        /// <summary>
        /// Utility that sets the showing controller based on the balias
        /// </summary>
        public void ShowController(Guid balias, Guid alias)
        {
            if (ManagerView == null)
                return;
            ManagerView.SeedChanged(balias, false, alias);

            // Enable buttons correctly
            m_showingAlias = alias;
            m_showingBalias = balias;
            EnableProfileButton();
        }

        #endregion
        #region Event Handlers

        /// <summary>
        /// Gets called when we have initally loaded the window
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Setup our controls
            Initalise();

            // Hide the window for the moment, so we can setup the views correctly
            this.Hide();

            // Call the default
            base.OnLoad(e);

            // Set our Events up
            SetEvents();

            // Make sure it's hidden to start with
            m_toolStrip.Visible = false;

            // Seeds (preloads menus)
            Seeds seeds = Seeds.Instance;
            try
            {
                seeds.InitEvents(m_profileEvents);
                seeds.LoadSeeds();
            }
            catch (Exception ex)
            {
                PR("OnLoad: Exception Caught whilst seeds.LoadSeeds: " + ex.Message);
                // If the seeds fail to load, the rest of setup is skipped, so the form stays
                // hidden and device changes are not watched.
                return;
            }

            // Clear it
            ComboBoxSeeds.Items.Clear();

            // Preload the window to cut down on initial loading times
            foreach (Seed aaSeed in seeds)
                ComboBoxSeeds.Items.Add(aaSeed);
            ComboBoxSeeds.Visible = false;

            // Start our watch if required
            seeds.DeviceList.RegisterForChanges(this.Handle);
            // Existing devices are enumerated before the added and removed handlers are attached,
            // so devices already present raise no plug-in events from this call.
            seeds.DeviceList.EnumerateExistingDevices();
            seeds.DeviceList.OnDeviceAdded += new EventHandler<DeviceChangeEventArgs>(DeviceList_OnDeviceAdded);
            seeds.DeviceList.OnDeviceRemoved += new EventHandler<DeviceChangeEventArgs>(DeviceList_OnDeviceRemoved);

            // Register for visible
            EventsInstance.Events.ToolStripVisible.Register(new Handler<ToolStripVisibleArgs>(Event_ChangeToolStripVisible));

            // Initalise document
            docProfile.OnLoadForm(this, e);

            // Activate control input
            ActiveHidControlInput();

            // Initialise a new ViewManager!
            ManagerView = new ViewManager(this, m_toolStripContainer, m_toolStrip);
            // The view manager exists only from this point on, so the members that guard against a
            // null ManagerView do nothing before OnLoad reaches here.
            ManagerView.InitEvents(m_profileEvents);

            // Initlalise with our SD
            ManagerView.InitData(controllerSDData, profileSDData);
            ManagerShiftState = new ShiftStateManager();

            // Use the last seed setting found in the registry (if any).
            seeds.SetInitialSeed();
            try
            {
                // A negative CurIndex means no seed was found. In that case, the form is still
                // shown, followed by the error box, and localisation is skipped.
                if (seeds.CurIndex >= 0)
                    ComboBoxSeeds.SelectedItem = ComboBoxSeeds.Items[seeds.CurIndex];
                if (seeds.CurSeed != null)
                    QuirkyControls.SetNewController(controllerSDData);
                EnableProfileButton();
                UpdateProfileName();
                this.Show();
                if (seeds.CurIndex < 0)
                {
                    RtlAwareMessageBox.Show(this, 
						Pr0fileEditorForms.Localize.NoSeeds_Error, 
						Pr0fileEditorForms.Localize.NoSeeds, 
						MessageBoxButtons.OK, MessageBoxIcon.Error, 
						MessageBoxDefaultButton.Button2, 0);
                    return;
                }
            }
            catch (Exception)
            {
                // Any exception here ends OnLoad quietly, which also skips
                // ApplyLocalizationStrings.
                return;
            }
			
			ApplyLocalizationStrings();
		}

        private string FileName
        {
            get
            {
                if(docProfile.Doc.Title.HasTitle)
                    return System.IO.Path.GetFileNameWithoutExtension(docProfile.Doc.Title.Path);
                else
                {
                    string s = Pr0fileEditorForms.Localize.Untitled;
                    // The fixed text is used if the localised string is null or empty.
                    return string.IsNullOrEmpty(s) ? "Untitled" : s;
                }
            }
        }

        private void UpdateProfileName()
        {
            // A trailing " *" marks unsaved changes, for example "Loaded Profile: Pad *".
            m_toolStrip_ProfileName.Text = Pr0fileEditorForms.Localize.LoadedProfile + ": " + FileName + (docProfile.Doc.Title.IsDirty ? " *" : "");
        }

        /// <summary>
        /// Enables/disables the profile button
        /// </summary>
        private void EnableProfileButton()
        {
            // A broadcast is sent only when the button state differs from the plug-in state of the
            // current seed. The handler for that broadcast sets both the profile button and the
            // test button.
            if( EnableProfile != Seeds.Instance.CurSeedPluggedIn )
                // Broadcast to other windows
                EventsInstance.Events.ProfileButtonActivatedChanged.Broadcast(
                    new ProfileButtonActivatedChanged(Seeds.Instance.CurSeedPluggedIn));
        }

        /// <summary>
        /// Called to request if we should close or not
        /// </summary>
        public bool AskForClose()
        {
            // Close any open edits
            SaiInplaceEdit.InplaceEditManager.Instance.Close(true);

            // If we can close
            bool doClosing = DocFileOps.Close(docProfile);

            // On close, the view status is saved first. Then the device and reader are closed,
            // device notifications are unregistered, and m_closing is set so later plug-ins are
            // ignored.
            if (doClosing)
            {
                // Save our state
                if (ManagerView != null)
                    ManagerView.SaveViewsStatus();
                CloseHidDevice();
                Seeds.Instance.DeviceList.UnregisterForChanges();
                m_closing = true;
            }
            return doClosing;
        }

        void DeviceList_OnDeviceRemoved(object sender, DeviceChangeEventArgs e)
        {
            if (e == null) return;
            EventsInstance.Events.HidDeviceRemoved.Broadcast(e);
        }

        void DeviceList_OnDeviceAdded(object sender, DeviceChangeEventArgs e)
        {
            if (e == null) return;
            // Once closing has begun, plug-in events are dropped so that no device is opened
            // again. Removal events are still passed on.
            if (m_closing) return;
            EventsInstance.Events.HidDevicePluggedIn.Broadcast(e);
        }

        private void SendControlValueChanged(object sender, HidControlEventArgs args)
        {
            try
            {
                HidControlEventArgs realArgs = args;
                if (allowInput == false)
                    return;

                if (args == null)
                    return;

                if (m_showingDeviceReader == null)
                    return;

                // Only input from the device currently shown is passed on. Link names are compared
                // without regard to case, and a control with no parent reader is dropped.
                if ((args.Sender.ParentHidReader == null) || (string.Compare(args.Sender.ParentHidReader.LinkName, m_showingDeviceReader.LinkName, true) != 0))
                    return;

                // do conversion if required
                if (QuirkyControls.IsOddControl(realArgs.Id))
                {
                    HidControl oddControl = QuirkyControls.GetOddControl(realArgs);
                    realArgs = new HidControlEventArgs(oddControl.Hid, oddControl.Value, oddControl);
                }

                PR("Hid Device - 0x" + realArgs.Id.ToString("x") + " = 0x" + realArgs.Value.ToString("x"));

                // If it is the pressed button, attempt to set the selection to the new control

                bool bDidChanged = false;
                uint parentId = realArgs.Id;
                // A local copy is taken so that all later checks and lookups use the same reader,
                // even if OpenHidDevice replaces the field during the call.
                HidDeviceReader m_showingDeviceReaderCopy = m_showingDeviceReader;

                HidControl sendingControl = sender as HidControl;

                if (sendingControl == null)
                    return;

                if (m_showingDeviceReaderCopy == null)
                    return;

                if (m_showingDeviceReaderCopy.ControlButtons == null)
                    return;

                if (m_showingDeviceReaderCopy.ControlValues == null)
                    return;
                if (m_showingDeviceReaderCopy.ControlButtons.ContainsKey(parentId) == true)
                    bDidChanged = sendingControl.Value > 0;

                // An axis reports a change only when it is away from its centre, taken as (Max +
                // 1) / 2. For example, an 8-bit axis with Max = 255 rests at 128, so 128 counts as
                // no movement and any other value counts as movement. If an id is both a button
                // and a value, this check wins because it runs last.
                if (m_showingDeviceReaderCopy.ControlValues.ContainsKey(parentId) == true)
                    bDidChanged = (sendingControl.Value != ((sendingControl.Max + 1) / 2));

                // Latch this value, so it steady protects for certaint mouse events 
                if (iLastSelected == parentId)
                    bDidChanged = false;
                else
                    iLastSelected = parentId;

                // Repeated reports from the control that was selected last never reselect it, so a
                // held button or a trembling axis does not keep firing selection broadcasts. Only
                // a change to a different control id moves the selection.
                if (bDidChanged == true)
                {
                    ControlList controlList = controllerSDData.FindChildRecursive(ControlList.StaticTag) as ControlList;
                    if (controlList == null)
                        return;

                    foreach (NodeControl n in controlList.Controls)
                    {
                        if (n == null)
                        {
                            continue;
                        }
                        // The match is made on the id in the incoming args, which is the id before
                        // any odd-control conversion.
                        if (n.Hid == args.Id)
                        {

                            // Shift buttons never move the selection. The loop stops at the first
                            // non-shift control whose id matches.
                            if (ManagerShiftState.IsShiftButton(n.Hid) == false)
                            {
                                // pass choice to other displays
                                EventsInstance.Events.ControlSelectionChange.Broadcast(new ControlSelectionChangeArgs(n.Index));
                                break;
                            }
                        }

                    }
                }
                // pass value to other displays
                EventsInstance.Events.ControlValueChanged.Broadcast(realArgs);
            }
            catch (ObjectDisposedException)
            {
                PR("SendControlValuechanged referenced a disposed object. Cannot pass on the message");
            }
            catch (ArgumentOutOfRangeException ex)
            {
                PR("Argument Exception: " + ex.Message);
            }
        }

        private void OpenHidDevice(string LinkName)
        {
            // Any open device and reader are closed first, so that at most one device is in
            // control panel mode and one read thread is feeding SendControlValueChanged.
            CloseHidDevice();
            try
            {
                m_showingDevice = new TorontoDevice(LinkName);
            }
            catch (DeviceException ex)
            {
                PR("OpenHidDevice: " + ex.Message);
                return;
            }
            // The reader is created only after the device opened without a DeviceException. On
            // failure, the method returns before any reader starts or any open broadcast is sent.
            m_showingDeviceReader = new HidDeviceReader(LinkName, new EventHandler<HidControlEventArgs>(SendControlValueChanged));

            PR("Ailias: " + m_showingDevice.Alias);
            PR("Bailias: " + m_showingDevice.Balias);
            PR("Seed: " + Seeds.Instance.CurSeed.Guid);

            // Debug: print the seed independent folder and the matching seed specific folder
            PR("Seed folder: " + Folders.LocalSeed);
            PR("Seed folder: " + Folders.CommonSeed);

            if (m_showingDevice.StartCplMode() == false)
                PR("Failed to enter control panel mode");

            // The read thread starts only after control panel mode is requested. The opened
            // broadcast follows, and its first handler pushes the latched button states to the new
            // reader.
            m_showingDeviceReader.StartReadThread(); // make sure readThread kicks off

            // pass event along that the device has been opened
            EventsInstance.Events.HidDeviceOpened.Broadcast(new HidDeviceOpenedArgs(m_showingDeviceReader));
        }

        private void CloseHidDevice()
        {
            if (m_showingDevice != null)
                m_showingDevice.Close();
            if (m_showingDeviceReader != null)
            {
                m_showingDeviceReader.Close();
                // pass event along that the device has been closed
                EventsInstance.Events.HidDeviceClosed.Broadcast(new HidDeviceClosedArgs(m_showingDeviceReader.LinkName));
            }
        }

        /// <summary>
        /// Change the device latched buttons when the HID device is opened
        /// </summary>
        /// <param name="args"></param>
        private void HidDeviceOpened_FirstHandler(HidDeviceOpenedArgs args)
        {
            SetDeviceReaderButtonsLatchedState(args.HidDevice);
        }

        /// <summary>
        /// Sets the device reader buttons latched state.
        /// </summary>
        private void SetDeviceReaderButtonsLatchedState(HidDeviceReader readDevice)
        {
            if (readDevice == null)
                return;

            ControlList controlList = controllerSDData.FindChildRecursive(ControlList.StaticTag) as ControlList;
            if (controlList == null)
                return;
            SetDeviceReaderButtonsLatchedState(readDevice, controlList);
        }

        /// <summary>
        /// Sets the device reader buttons latched state.
        /// </summary>
        private void SetDeviceReaderButtonsLatchedState(HidDeviceReader readDevice, ControlList controlList)
        {
            // Nodes that are not ControlButton, and buttons that are not latchable, are skipped.
            foreach (Base node in controlList)
            {
                ControlButton button = node as ControlButton;
                if (button == null)
                {
                    continue;
                }
                // If button is latched
                if (button.Latchable == false)
                    continue;

                // Only latchable buttons are sent, each with its current latched state, so the
                // reader matches the controller data.
                if (button.Latched == true)
                    readDevice.SetButtonLatchedState(button.Hid, true);
                else
                    readDevice.SetButtonLatchedState(button.Hid, false);
            }
        }

        /// <summary>
        /// Called to deactive input
        /// </summary>
        public void DeactivateHidControlInput()
        {
            PR("Deactivate");
            // Set our state and broadcast a lack of focus
            allowInput = false;
            // Stop snatching control
            if (m_showingDevice != null)
            {
                if (m_showingDevice.StopCplMode() == false)
                    PR("Failed to leave control panel mode");
            }

            // pass event along that the editor has lost focus
            EventsInstance.Events.EditorLostFocus.Broadcast(new EventArgs());
        }

        /// <summary>
        /// Called to activate input
        /// </summary>
        public void ActiveHidControlInput()
        {
            PR("Activate");
            // Set our state and broadcast focus
            allowInput = true;
            // Start snatching control
            if (m_showingDevice != null)
            {
                // Control panel mode is requested again when the editor regains focus, if a device
                // is open.
                if (m_showingDevice.StartCplMode() == false)
                    PR("Failed to enter control panel mode");
            }

            // pass event along that the editor has gained focus
            EventsInstance.Events.EditorGotFocus.Broadcast(new EventArgs());
        }

        /// <summary>
        /// Called to handle a device being changed
        /// </summary>
        private void Handler_DeviceChanged(DeviceChangedArgs args)
        {
            EnableProfileButton();

            // The profile button is refreshed even when no device is given, for example after a
            // removal.
            if (args.Device == null)
                return;

            // The profile active on the device is loaded before the device is opened, and only if
            // no profile is loaded yet.
            LoadProfileOnDevice(args.Device.LinkName);
            OpenHidDevice(args.Device.LinkName);
        }

        /// <summary>
        /// Called to handle some new profile and or control data
        /// </summary>
        private void Handler_NewProfileData(NewProfileDataArgs args)
        {
            SetDeviceReaderButtonsLatchedState(m_showingDeviceReader);
        }

        /// <summary>
        /// Called to handle a data change
        /// </summary>
        private void Handler_ControlDataChange(ControlDataChangeArgs args)
        {
            SetDeviceReaderButtonsLatchedState(m_showingDeviceReader);
            UpdateProfileName();
        }

        /// <summary>
        /// Called to handle the language changed
        /// </summary>
        private void Handler_LanguageChanged(NoArgs args)
        {
			ApplyLocalizationStrings();
        } 

        /// <summary>
        /// Toggle the top of the parent control panel
        /// </summary>
        private void Event_ChangeToolStripVisible(ToolStripVisibleArgs args)
        {
            // Nothing is redrawn when the visibility already matches.
            if (m_toolStrip.Visible == args.Visible)
                return;
            m_toolStrip.Visible = args.Visible;
            // The top panel is shown anew with its bar: Mono leaves it unmapped while the hidden
            // bar left it empty, and its layout alone does not bring it back.
            m_toolStripContainer.TopToolStripPanelVisible = false;
            m_toolStripContainer.TopToolStripPanelVisible = true;
            Invalidate();
        }


        #region Command Events

        /// <summary>
        /// Called to handle the activate profile event
        /// </summary>
        private void Event_ActivateProfile(NoArgs args)
        {
            // Pass call on
            Handler_OnPr0file(this, new EventArgs());
        }

        /// <summary>
        /// Called to handle a new profile being requested
        /// </summary>
        private void Event_NewProfile(NoArgs args)
        {
            // Pass call on
            Handler_OnFileNew(this, new EventArgs());
        }

        /// <summary>
        /// Called to handle an open profile being requested
        /// </summary>
        private void Event_OpenProfile(NoArgs args)
        {
            // Pass call on
            Handler_OnFileOpen(this, new EventArgs());
        }

        /// <summary>
        /// Called to handle a save as profile being requested
        /// </summary>
        private void Event_SaveasProfile(NoArgs args)
        {
            // Pass call on
            Handler_OnFileSaveAs(this, new EventArgs());
        }

        /// <summary>
        /// Called to handle a save profile being requested
        /// </summary>
        private void Event_SaveProfile(NoArgs args)
        {
            // Pass call on
            Handler_OnFileSave(this, new EventArgs());
        }

        /// <summary>
        /// Called to handle the test profile event
        /// </summary>
        private void Event_TestProfile(NoArgs args)
        {
            // Pass call on
            Handler_OnTestProfile(this, new EventArgs());
        }

        /// <summary>
        /// Called to handle the profile button being enabled
        /// </summary> 
        private void Handler_ProfileButtonActivatedChanged(ProfileButtonActivatedChanged args)
        {
            EnableProfile = args.Activated;
            EnableTest = args.Activated;
        }


        /// <summary>
        /// Called to handle a new document request
        /// </summary>
        private void Handler_OnFileNew(object sender, EventArgs e)
        {
            DocFileOps.New(docProfile);
            UpdateProfileName();
        }

        /// <summary>
        /// Called to handle an open document request
        /// </summary> 
        private void Handler_OnFileOpen(object sender, EventArgs e)
        {
            DocFileOps.Open(docProfile);
            UpdateProfileName();
		}

        /// <summary>
        /// Called to handle an save document request
        /// </summary> 
        private void Handler_OnFileSave(object sender, EventArgs e)
        {
            DocFileOps.Save(docProfile);
            UpdateProfileName();
        }

        /// <summary>
        /// Called to handle an save as document request
        /// </summary> 
        private void Handler_OnFileSaveAs(object sender, EventArgs e)
        {
            DocFileOps.SaveAs(docProfile);
            UpdateProfileName();
        }

        /// <summary>
        /// Pr0file callback
        /// </summary>
        private void Handler_OnPr0file(object sender, EventArgs e)
        {
            // If we were able to save
            if (DocFileOps.Save(docProfile))
            {
                // We need to check the title still has a path!
                if (!String.IsNullOrEmpty(docProfile.Doc.Title.Path) && System.IO.File.Exists(docProfile.Doc.Title.Path))
                {
                    // Release the mouse capture before applying the profile
                    this.Capture = false;
                    // The profile goes to the device identified by m_showingAlias, which is set in
                    // ShowController. It is applied only after a save succeeds and the saved file
                    // still exists.
                    Seeds.Instance.Profile(docProfile.Doc.Title.Path, m_showingAlias);
                }
            }

            UpdateProfileName();
        }

        /// <summary>
        /// Called to handle a print document request
        /// </summary> 
        private void Handler_OnPrint(object sender, EventArgs e)
        {
            // Printing is skipped when no printer is installed.
            if (PrinterSettings.InstalledPrinters.Count > 0)
                docProfile.Print(this);
        }

        /// <summary>
        /// Called when the seed combo has changed
        /// </summary>
        private void Handler_OnSeedComboSelectedIndexChanged(object sender, EventArgs e)
        {
            // The value wasn't actually changed, so we need to check for that.
            if (Seeds.Instance.CurIndex == ComboBoxSeeds.SelectedIndex)
                return;
            // Setting SelectedItem in code raises this event as well. The guard keeps an unchanged
            // index from resetting the controller.
            Seeds.Instance.CurIndex = ComboBoxSeeds.SelectedIndex;

            // Make sure we have initalised new controller
            QuirkyControls.SetNewController(controllerSDData);

            UpdateProfileName();
        }

        /// <summary>
        /// Called when we want to the start up window
        /// </summary>
        private void Handler_displayTipsAtStartToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StartupPage about = new StartupPage();
            about.Show();
        }
        #endregion
        #region View handlers

        private void Handler_ViewsButton(object sender, EventArgs e)
        {
            // If not in dropdown, consider it as a click
            ToolStripSplitButton button = sender as ToolStripSplitButton;
            if (button != null)
            {
                // Only a click on the main part of the split button counts as a press. Opening the
                // drop-down part is ignored.
                if (button.DropDownButtonPressed == false)
                    // Broadcast message
                    EventsInstance.Events.Command_ViewPressed.Broadcast( new NoArgs() );
            }
        }
        #endregion

        #region Testing
        /// <summary>
        /// Test menu is clicked
        /// </summary>
        private void Handler_OnTestProfile(object sender, EventArgs e)
        {
            // Testing saves the current document to a temporary file and loads it on the device.
            // After the test, the device's previous profile is put back. The title path, the
            // profile name and the dirty flag are restored, because OnSavingDoc and the save
            // change them. With no device opened there is nothing to test on.
            if (m_showingDevice == null)
                return;
            string tempPath = Path.GetTempFileName();
            string oldPath = docProfile.Doc.Title.Path;
            string oldName = profileSDData.Name;
            bool wasDirty = docProfile.IsDirty;

            // Set the path to the title
            docProfile.OnSavingDoc(tempPath);

            // Save our new profile
            docProfile.Doc.File.Save(tempPath);

            // Check if file exists
            if (System.IO.File.Exists(tempPath))
            {
                // Get old profile
                string oldProfile = m_showingDevice.Profile;

                // Load our profile on device
                m_showingDevice.Profile = docProfile.Doc.Title.Path;

                // Perform the test
                Testing testWindow = new Testing();
                testWindow.Focus();
                // ShowDialog blocks until the test window closes, so the device keeps the test
                // profile for the whole test. Everything below runs after the test.
                testWindow.ShowDialog(this);

                // Restore profile
                if (string.IsNullOrEmpty(oldProfile))
                    m_showingDevice.ClearProfile();
                else
                    m_showingDevice.Profile = oldProfile;

                // Kill it off
                System.IO.File.Delete(tempPath);

                // Restore the old values
                docProfile.Doc.Title.Path = oldPath;
                profileSDData.Name = oldName;

                // Set the data back to dirty, if it was changed
                if (wasDirty) docProfile.SetDirty();
            }
        }
        #endregion

		#region Refactored
        /// <summary>
        /// Standard override for handling windows messages..
        /// </summary>
        /// <param name="m"></param>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            //Receives and handles messages sent to this window
            switch (m.Msg)
            {
                // System colour change message
                case 0x001A: // WM_SETTINGCHANGE
                    UIColors.instance.UpdateColors();
                    Invalidate(true);
                    break;

                // device notification event messages
                case 0x219: // WM_DEVICECHANGE
                    // Device notifications arrive here because OnLoad registered this window
                    // handle. They are forwarded to the device list, which raises its added and
                    // removed events. The base handler still runs for every message.
                    Seeds.Instance.DeviceList.WndProcHook(m.Msg, m.WParam.ToInt32(), m.LParam);
                    break;
            }
            base.WndProc(ref m);
        }
		#endregion
		#endregion

		/// <summary>
		/// Called when we need to debug
		/// </summary>
		/// <param name="msg">The message to display</param>
		void PR(string msg)
        {
            System.Diagnostics.Debug.Print("MainForm: " + msg);
        }
	}
}
