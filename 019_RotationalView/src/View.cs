/*
 * Shows a device as a ring of pre-rendered frames that a timer turns one frame per tick toward a
 * chosen page. The user can also drag with the middle or right mouse button, and on release the
 * ring snaps to the nearest page. Initialize reads an XML config stream through IGetStreamData and
 * builds the background, the frames, the buttons, the labels, the shift-state selectors and the
 * clickable active sections of each frame. InitData then loads profile and controller data and
 * binds a ViewCell to every active section whose hid matches a control. Incoming profile events
 * are registered in the constructor and removed in Close, and user actions go out as broadcasts on
 * the same event object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using System.Diagnostics;
using ZalvazoNativeMethods;

using Zalvazo.DeviceSeeds;
using Zalvazo.ViewData;
using Zalvazo.Helpers;
using Zalvazo.Interfaces;
using Zalvazo.CustomArgs;
using Zalvazo.CustomButton;
using Zalvazo.Exceptions;
using System.Diagnostics.CodeAnalysis;

namespace RotationalView
{
	public class View : IxraDex.ViewBase, IDeviceView, IProfileView
	{
		/// <summary>
		/// Flat button that starts an external program with optional arguments on click; both
		/// values come from a settings node of the config.
		/// </summary>
		class AppLaunch : FlatButton
		{
			private string m_app;
			private string m_args;

			public string application { get { return m_app; } set { m_app = value; } }
			public string arguments { get { return m_args; } set { m_args = value; } }

            public AppLaunch()
                : base()
            {

            }

	        /// <summary>
	        /// Returns false and starts nothing when no application is set. Otherwise it runs the
	        /// file directly rather than through the shell, then waits for it to exit, so a click
	        /// does not return until the program ends.
	        /// </summary>
	        public bool LaunchApp()
	        {
		        if (string.IsNullOrEmpty(m_app)) { return false; }
	            Seeds Seed = Seeds.Instance;
	            if (Seed.PluggedInSeed == null) { }	// No device needed to run apps, so we could at least alt-tab over here, swich to a window and do stuff.

		        Process P = new Process();
		        P.EnableRaisingEvents = false;
		        P.StartInfo.FileName = m_app;
		        P.StartInfo.Arguments = m_args;
		        // With shell execution off, FileName must be an executable rather than a document
		        // opened through a file association.
		        P.StartInfo.UseShellExecute = false;
		        P.StartInfo.CreateNoWindow = false;
		        P.Start();
		        P.WaitForExit();
		        return true;
	        }

	        /// <summary>
	        /// Base click handling runs before the launch, so the button's own click behaviour
	        /// completes before the wait starts.
	        /// </summary>
	        protected override void OnMouseClick(MouseEventArgs e)
	        {
		        base.OnMouseClick(e);
		        LaunchApp();
	        }
        }

		/// <summary>
		/// Also the delay between a section becoming active under the mouse and its cell data
		/// appearing.
		/// </summary>
		const int HoverTimeout = 200;		// In milliseconds
		/// <summary>
		/// Resource name requested from IGetStreamData in Initialize; a null stream for it becomes
		/// a ViewFailedException.
		/// </summary>
		const string ConfigFilename = "RotationalView.xml";

		private string m_Name = Pr0fileEditorForms.Localize.RotationalView;

		/// <summary>
		/// Matches HoverTimer_Elapsed so the hover timer, which has no synchronizing object, can
		/// re-enter it on the UI thread through Invoke.
		/// </summary>
		private delegate void HoverTimer_Callback(object sender, System.Timers.ElapsedEventArgs e);

		BraveRia.Schema.SD.Profile m_profile;
        BraveRia.Schema.SD.Shift sShiftState;
        /// <summary>
        /// Setting this marks as selected the shift button whose shift has the same Guid, and
        /// deselects the others. It also selects the same shift object in the overflow combo box,
        /// matching by reference there. The setter has no equality check, so assigning the current
        /// value again re-syncs all selectors.
        /// </summary>
        BraveRia.Schema.SD.Shift m_shiftstate {
			get { return sShiftState; }
				set {
					sShiftState = value;
					if(m_shiftButtons != null) {
						foreach(FlatButtonShift fb in m_shiftButtons) {
							// A null selection deselects every button.
							if(sShiftState == null) { fb.selected = false; continue; }
							// Buttons that carry no shift keep whatever selected state they had.
							if(fb.shiftState == null) { continue; }
							if(fb.shiftState.Guid == sShiftState.Guid) {
								fb.selected = true;
							} else { fb.selected = false; }
						}
                    }

                    if (m_shiftButtonOverflow != null) {
                        foreach(object o in m_shiftButtonOverflow.Items) {
                            BraveRia.Schema.SD.Shift s = o as BraveRia.Schema.SD.Shift;
                            // If the shift is not in the combo box, its SelectedItem is left
                            // unchanged.
                            if (s != null && s == sShiftState) {
                                m_shiftButtonOverflow.SelectedItem = s;
                                break;
                            }
                        }
                    }
				}
		}
        BraveRia.Schema.SD.Controller m_controller;
        BraveRia.Schema.SD.ControlList m_controlList;
        BraveRia.Schema.SD.ShiftList sShiftList;
        /// <summary>
        /// Setting the list clears the selection first, because InitShiftState only picks a shift
        /// when none is selected. Then the buttons are rebuilt, the first shift of the controller's
        /// list is selected, and active sections used as shift selectors are disabled.
        /// </summary>
        BraveRia.Schema.SD.ShiftList m_shiftList {
			get { return sShiftList; }
				set {
					sShiftList = value;
					m_shiftstate = null;
					UpdateShiftstateButtons(sShiftList);
					InitShiftState();
					SetActivePageSectionState();
				}
		}

        BraveRia.Schema.SD.CommandList m_commandList;
        Icon iNewIcon;

		private IProfileEvents m_profileEvents;
		/// <summary>
		/// Empty until a profile has been loaded, so labels show no text before InitData.
		/// </summary>
		private string m_profileName {
            get
            {
                if (m_profile == null)
                {
                    return string.Empty;
                }
                return m_profile.Name;
            }
        }

        /// <summary>
        /// One launcher per settings node; they are created in XmlReadSettingsButtons.
        /// </summary>
        AppLaunch[] m_settingsButtons;

		/// <summary>
		/// A button with a page of zero or more rotates to that frame; a negative page only
		/// reverses the turning direction.
		/// </summary>
		FlatButtonView[] m_viewButtons;
		/// <summary>
		/// Each button carries the viewid string that is broadcast when it is clicked.
		/// </summary>
		FlatButtonWithString[] m_changeViewButtons;
		/// <summary>
		/// Filled in config order; shifts beyond the number of buttons appear only in the overflow
		/// combo box.
		/// </summary>
		List<FlatButtonShift> m_shiftButtons;

		ComboBox m_shiftButtonOverflow;
		Bitmap m_backgroundImage;
		/// <summary>
		/// Indexed by each image's sequence attribute; m_rotation and m_rotationToPage index this
		/// array.
		/// </summary>
		Bitmap[] m_rotationImage;
		/// <summary>
		/// Either +1 or -1, added to m_rotation on every rotation timer tick.
		/// </summary>
		int m_rotationDirection = 1;
		double m_rotationInterval = 20;	// In milliseconds
		/// <summary>
		/// Current frame index, kept within 0 to Length-1 by Rotate.
		/// </summary>
		int m_rotation;
		/// <summary>
		/// Frame at which the rotation timer stops.
		/// </summary>
		int m_rotationToPage;
		/// <summary>
		/// Top-left point in BmpPanel where every frame is drawn.
		/// </summary>
		Point m_imgPoint;

		private bool m_dragging = false;
		private bool m_allowFreeRotate = true;
		/// <summary>
		/// Horizontal drag in pixels not yet turned into frame steps; it can be negative.
		/// </summary>
		private Int32 mouseMoveDiff = 0;
		private Int32 mouseLastX = 0;
		/// <summary>
		/// Pixels of horizontal drag per frame step.
		/// </summary>
		private int mouseDistToRotation = 10;

		/// <summary>
		/// Set by each paint; it is null while rotating or dragging, which also turns off hover
		/// handling in View_MouseMove.
		/// </summary>
		private ActiveImage m_currentActiveImage = null;
		/// <summary>
		/// Section that was active when the hover timer last started, and the target of left clicks
		/// and drops.
		/// </summary>
		private ActiveSection m_currentActiveSection = null;

		private GfxLabel m_profileTextSection;
		private GfxLabel m_profileText;
		private GfxLabel m_activateText;
		private GfxLabel m_loadedProfileText;

		HoverTimer_Callback HoverTimer_Invoke;

		System.Timers.Timer m_timer;
		System.Timers.Timer m_hoverTimer;

		private FlatButton m_saveButton;
		private FlatButton m_openButton;
		private FlatButton m_testButton;
		private FlatButton m_newButton;
		private FlatButton m_saveasButton;
		private FlatButton m_activateButton;
		private FlatButton m_viewsButton;

        /// <summary>
        /// Keyed by each active image's pageId, which is compared with m_rotation, the frame index.
        /// </summary>
        Dictionary<int, ActiveImage> m_activeImage;

		Fonts m_fonts;

		/// <summary>
		/// Events are registered here so the view follows the profile from creation onward; Close
		/// must run to unregister them.
		/// </summary>
		public View()
			: base()
		{
			InitializeComponent();
			m_fonts = new Fonts();
			InitEvents();

			this.DoubleBuffered = true;

			PR(ViewName + " created");

			// Created before any config is read because the shift-state setters and
			// XmlReadShiftstateConfig use them unconditionally.
			m_shiftButtons = new List<FlatButtonShift>();
			m_shiftButtonOverflow = new ComboBox();
			m_shiftButtonOverflow.SelectionChangeCommitted += new EventHandler(ShiftButtonOverflow_SelectionChangeCommitted);

			// The same handlers are also attached to BmpPanel in InitializeComponent, so mouse
			// input over both the view and the panel arrives here.
			this.MouseMove += new MouseEventHandler(View_MouseMove);
			this.MouseDown += new MouseEventHandler(View_MouseDown);
			this.MouseUp += new MouseEventHandler(View_MouseUp);

			m_timer = new System.Timers.Timer();
			m_timer.Interval = m_rotationInterval;
			// Rotation ticks arrive through this control on the UI thread; the hover timer below
			// gets no synchronizing object and marshals itself in HoverTimer_Elapsed.
			m_timer.SynchronizingObject = this;
			m_timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);

			m_hoverTimer = new System.Timers.Timer();
			m_hoverTimer.Interval = HoverTimeout;
			m_hoverTimer.Elapsed += new System.Timers.ElapsedEventHandler(HoverTimer_Elapsed);
			HoverTimer_Invoke = new HoverTimer_Callback(this.HoverTimer_Elapsed);

			BmpPanel.BackColor = Color.Transparent;
			this.BackColor = Color.Transparent;
		}
		/// <summary>
		/// Keeps the panel's background the same as the view's whenever the view's colour changes.
		/// </summary>
		protected override void OnBackColorChanged(EventArgs e) { base.OnBackColorChanged(e); BmpPanel.BackColor = this.BackColor; }

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void HoverTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			if(InvokeRequired && !Disposing) {
				try {
					Object[] args = {sender, e};
					this.Invoke(HoverTimer_Invoke, args);
				} catch(ArgumentException ex) {
					PR("Argument Exception: " + ex.Message);
				} catch(InvalidOperationException ex) {
					PR("Invalid Operation: " + ex.Message);
				}
				return;
			}

			m_hoverTimer.Stop();
			if(m_currentActiveSection != null && m_currentActiveSection.drawState == ActiveSection.State.active) {
				PR("Hover over active section 0x" + m_currentActiveSection.hid.ToString("x"));
				m_currentActiveSection.cellDataVisible = true;
				BmpPanel.Invalidate(m_currentActiveSection.hitRectange);
			}
		}

		#region ROTATE BUTTON BROADCAST
		/// <summary>
		/// Clicking the button for the current page does nothing. For a page button, the shorter
		/// way round is chosen. For example, with 36 frames, going from frame 2 to frame 30 gives
		/// an add distance of 28 and a subtract distance of 8, so the direction is -1. On a tie,
		/// such as 8 frames going from 0 to 4, the direction is -1 when the current frame is lower
		/// and +1 otherwise.
		/// </summary>
		private void Rotation_Button_Click(object sender, EventArgs e)
		{
			FlatButtonView b = sender as FlatButtonView;
			if(b == null) { return; }
			if(b.page == m_rotation) { return; }

			if (b.page < 0) // Rotate by increment button
			{
				// The target is left unchanged, so the ring keeps turning in the new direction
				// until it reaches the old target. If it is already resting there, it makes one
				// full turn before stopping.
				m_rotationDirection = m_rotationDirection * -1;
			}
			else
			{
				m_rotationToPage = b.page;

				int addDistance = rotationDistanceAdd(m_rotation, m_rotationToPage);
				int subDistance = rotationDistanceSubtract(m_rotation, m_rotationToPage);

				if (addDistance < subDistance) { m_rotationDirection = 1; }
				else if (addDistance > subDistance) { m_rotationDirection = -1; }
				else if (m_rotation < m_rotationToPage) { m_rotationDirection = -1; }
				else { m_rotationDirection = 1; }
			}


			// The timer runs until m_rotation equals m_rotationToPage.
			m_timer.Start();
		}

		/// <summary>
		/// Asks for a switch to another view, identified by the viewid string of the clicked
		/// button.
		/// </summary>
		private void ViewChange_Button_Click(object sender, EventArgs e)
		{
			FlatButtonWithString b = sender as FlatButtonWithString;
			if (b == null) { return; }
			if (m_profileEvents == null) { return; }

			m_profileEvents.SetViewById.Broadcast(new SetViewByIdArgs(b.Value));
		}
		#endregion ROTATE BUTTON BROADCAST

		/// <summary>
		/// Frames stepped by counting upward and wrapping past the last frame. For example, with 36
		/// frames, going from 30 to 2 gives 2 + (36 - 30) = 8. Equal start and target give the full
		/// Length, which is one lap.
		/// </summary>
		private int rotationDistanceAdd(int rotation, int toPage)
		{
			int progressSpan = 0;
			if (rotation < toPage) { progressSpan = toPage - rotation; }
			else { progressSpan = toPage + (m_rotationImage.Length - rotation); }
			return progressSpan;
		}

		/// <summary>
		/// Frames stepped by counting downward and wrapping below zero. For example, with 36
		/// frames, going from 2 to 30 gives 2 + (36 - 30) = 8. Equal start and target give 0.
		/// </summary>
		private int rotationDistanceSubtract(int rotation, int toPage)
		{
			int progressSpan = 0;
			if (rotation < toPage) { progressSpan = rotation + (m_rotationImage.Length - toPage); }
			else { progressSpan = rotation - toPage; }
			return progressSpan;
		}

		/// <summary>
		/// Runs on the UI thread, because System.Timers.Timer raises Elapsed through the view set
		/// as its synchronizing object. It moves one frame per tick and stops once
		/// the target page is reached.
		/// </summary>
		private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// The stop check comes after the step, so each tick advances at least one frame before
			// the target is compared.
			Rotate(m_rotationDirection, 1);
			if (m_rotation == m_rotationToPage)
			{
				m_timer.Stop();
			}
			// The whole panel repaints because every pixel of the frame changes.
			BmpPanel.Invalidate();
		}

		/// <summary>
		/// Wraps after each single step, so any count works. With 36 frames, stepping +1 from 35
		/// gives 0, and stepping -1 from 0 gives 35. It requires a loaded, non-empty frame array.
		/// </summary>
		private void Rotate(int direction, int ammount)
		{
			for (int c = 0; c < ammount; c++)
			{
				m_rotation = m_rotation + direction;

				if (m_rotation >= m_rotationImage.Length)
				{
					m_rotation = 0;
				}

				if (m_rotation < 0)
				{
					m_rotation = m_rotationImage.Length - 1;
				}
			}
		}

		/// <summary>
		/// Must run before InitData, which uses the active images and labels built here. The known
		/// failure types hide the view, call Close to unregister events, and rethrow as
		/// ViewFailedException with a reason prefix. Any other exception, including a
		/// ViewFailedException thrown by the config readers, only calls Close and is rethrown with
		/// its message kept.
		/// </summary>
		public void Initialize(IGetStreamData resources)
		{
			Text = ViewName;
			try {
				Stream streamData = resources.OpenStream(View.ConfigFilename);
				if (streamData == null) { throw new ViewConfigFileNotFoundException("Unable to get config stream from the controller dll"); }

				// The panel is not anchored, so it keeps the size of the background image set
				// during config processing while the view fills its parent.
				BmpPanel.Anchor = AnchorStyles.None;
				Dock = DockStyle.Fill;
				
				PR("Opening: " + ConfigFilename);
				XmlProcessConfig(streamData, resources);
				PR("Processed: " + ConfigFilename);

                // The panel draws the background itself; BmpPanel_Paint draws the current frame on
                // top of it.
                BmpPanel.BackgroundImage = m_backgroundImage;

                // The panel joins the view only after the config readers have added all of its
                // child controls.
                Controls.Add(BmpPanel);
            }
			catch(ViewConfigFileNotFoundException e) {
				PR(e.Message);
				Hide();
				this.Close();
				string error = "The config file for this device was not found. " + e.Message;
				throw new ViewFailedException(error);
			}
			catch (NullReferenceException e) {
				PR(e.Message);
				Hide();
				this.Close();
				string error = "The config file for this device has errors. " + e.Message;
				throw new ViewFailedException(error);
			}
			catch(System.IO.FileNotFoundException e) {
				PR(e.Message);
				Hide();
				this.Close();
				string error = "No config file found for this device. " + e.Message;
				throw new ViewFailedException(error);
			}
			catch(ArgumentNullException e) {
				PR(e.Message);
				Hide();
				this.Close();
				string error = "The config file for this device has errors. " + e.Message;
				throw new ViewFailedException(error);
			}
			catch(Exception e) {
				this.Close();
				throw new ViewFailedException(e.Message);
			}
		}
		/// <summary>
		/// Takes the shared event object; every Register here has a matching Unregister in Close,
		/// so a handler added here must also be removed there.
		/// </summary>
		private void InitEvents()
		{
			m_profileEvents = Zalvazo.ProfileEvents.EventsInstance.Events;
			m_profileEvents.NewProfileData.Register(Event_NewProfileData);
			m_profileEvents.ShiftStateSelectionChange.Register(Event_ShiftstateSelectionChange);
			m_profileEvents.ControlDataChange.Register(Event_ControlDataChanged);
			m_profileEvents.ShiftStateDeleted.Register(Event_ShiftStateDeleted);
			m_profileEvents.ShiftStateAdded.Register(Event_ShiftStateAdded);
			m_profileEvents.EditorLostFocus.Register(Event_EditorLostFocus);
			m_profileEvents.ProfileButtonActivatedChanged.Register(Event_ProfileButtonActivatedChanged);
			m_profileEvents.Command_SaveasProfile.Register(Event_SaveAsProfile);
			m_profileEvents.Command_SaveProfile.Register(Event_SaveProfile);
			m_profileEvents.Command_ActivateProfile.Register(Event_ActivateProfile);
			m_profileEvents.ViewButtonActivatedChanged.Register(Event_ViewButtonState);
		}

		/// <summary>
		/// Undoes InitEvents.
		/// </summary>
		public void Close()
		{
			// Unregisters the same handlers in the same order as InitEvents.
			m_profileEvents.NewProfileData.Unregister(Event_NewProfileData);
			m_profileEvents.ShiftStateSelectionChange.Unregister(Event_ShiftstateSelectionChange);
			m_profileEvents.ControlDataChange.Unregister(Event_ControlDataChanged);
			m_profileEvents.ShiftStateDeleted.Unregister(Event_ShiftStateDeleted);
			m_profileEvents.ShiftStateAdded.Unregister(Event_ShiftStateAdded);
			m_profileEvents.EditorLostFocus.Unregister(Event_EditorLostFocus);
			m_profileEvents.ProfileButtonActivatedChanged.Unregister(Event_ProfileButtonActivatedChanged);
			m_profileEvents.Command_SaveasProfile.Unregister(Event_SaveAsProfile);
			m_profileEvents.Command_SaveProfile.Unregister(Event_SaveProfile);
			m_profileEvents.Command_ActivateProfile.Unregister(Event_ActivateProfile);
			m_profileEvents.ViewButtonActivatedChanged.Unregister(Event_ViewButtonState);

			// Stopping rotation ensures that no further ticks repaint the closed view.
			if (m_timer != null) { m_timer.Stop(); }
			PR(ViewName + ": Closed");
		}

		#region IDeviceView Members
		public void InitData(BraveRia.Schema.SD.Profile profile, BraveRia.Schema.SD.Controller controller)
		{
			// Runs the same path as a NewProfileData event first, so m_profile, m_controller and
			// m_controlList are set before any cells are built.
			NewProfileDataArgs newProfileArgs = new NewProfileDataArgs(profile, controller);
			Event_NewProfileData(newProfileArgs);

			ViewCell cell;
			// Creates one ViewCell per control and attaches it to every active section, on every
			// frame, whose hid matches. A control that appears on several frames shares a single
			// cell. The unchecked casts compare raw bits, so a negative Hid matches the same uint
			// value.
			foreach(BraveRia.Schema.SD.NodeControl c in m_controlList.Controls) {
				cell = new ViewCell(unchecked((uint)c.Hid));
				cell.InitEvents(m_profileEvents);
				cell.InitData(m_profile, m_controller);

				foreach(KeyValuePair<int, ActiveImage> ai in m_activeImage) {
					foreach(ActiveSection asec in ai.Value.activeSection) {
						if(asec.hid == unchecked((uint)c.Hid)) {
							asec.SetCellData(cell);
							// Every cell is parented to the panel, whichever frame its section
							// belongs to.
							cell.parent = BmpPanel;
						}
					}
				}
			}
		}
		#endregion

		#region IProfileView Members
		public string ViewName { get { return m_Name; }
			set {
				PR("<" + m_Name + "> now known as <" + value + ">");
				m_Name = value;
			}
		}

		/// <summary>
		/// Returns the assigned icon if there is one; otherwise each get builds a new Icon from the
		/// resource embedded in this assembly.
		/// </summary>
		public Icon ViewIcon {
			get {
				if(iNewIcon != null) { return iNewIcon; }
				Assembly assembly = Assembly.GetExecutingAssembly();
				return new Icon(assembly.GetManifestResourceStream("RotationalView.rotational.ico"));
			}
			set {iNewIcon = value;}
		}
		#endregion
		#region ViewHelpData

		/// <summary>
		/// These explicit interface members forward to the base control.
		/// </summary>
		void IDeviceView.SetId(string id) { base.SetId(id); }
		void IProfileView.Invalidate() { base.Invalidate(); }
		Size IProfileView.Size { get { return base.Size; } set { base.Size = value; } }
		bool IProfileView.Visible { get { return base.Visible; } set { base.Visible = value; } }
		string IProfileView.Id { get { return base.Id; } }
		#endregion

		/// <summary>
		/// Acts only when no shift is selected. It then selects the first child of the controller's
		/// shift list, unless that child's type is named NotSavedNode. With no list, an empty list
		/// or such a node, the selection stays null and GetCommandName returns empty labels.
		/// </summary>
		private void InitShiftState()
		{
			if (m_shiftstate == null)
			{
				BraveRia.Schema.SD.ShiftList shiftList = m_controller.FindChildRecursive(BraveRia.Schema.SD.ShiftList.StaticTag) as BraveRia.Schema.SD.ShiftList;

				if (shiftList != null)
				{
					BraveRia.Base shiftNode = null;

					if (shiftList.NChildren > 0)
					{
						shiftNode = shiftList.GetChild(0);
					}

					if (shiftNode != null)
					{
						Type nodeType = shiftNode.GetType();
						if (nodeType.Name != "NotSavedNode")
						{
							m_shiftstate = shiftNode as BraveRia.Schema.SD.Shift;
						}
					}
				}
			}
		}

		#region Event Handlers
		/// <summary>
		/// The activate and test buttons follow the profile's activated state; either button may be
		/// missing from the config, hence the null checks.
		/// </summary>
		private void Event_ProfileButtonActivatedChanged(ProfileButtonActivatedChanged args)
		{
			if(m_activateButton != null) { m_activateButton.Enabled = args.Activated; }
			if(m_testButton != null) { m_testButton.Enabled = args.Activated; }
		}
		/// <summary>
		/// After save-as, save or activate, the profile label is refreshed because the profile name
		/// may have changed. The label always exists once Initialize has run.
		/// </summary>
		private void Event_SaveAsProfile(NoArgs args)
		{
			m_profileTextSection.Text = m_profileName;
			m_profileTextSection.Invalidate();
		}
		private void Event_SaveProfile(NoArgs args)
		{
			m_profileTextSection.Text = m_profileName;
			m_profileTextSection.Invalidate();
		}
		private void Event_ActivateProfile(NoArgs args)
		{
			m_profileTextSection.Text = m_profileName;
			m_profileTextSection.Invalidate();
		}

		/// <summary>
		/// The views button follows the activated state from the event, and only when the config
		/// created it.
		/// </summary>
		private void Event_ViewButtonState(ViewButtonActivatedChanged args)
		{
			if (m_viewsButton != null) { m_viewsButton.Enabled = args.Activated; }
		}

		#endregion Event Handlers

		#region Torvavo Helpers
		/// <summary>
		/// Gets the hids of controls that act as shift selectors in the controller's shift list. It
		/// disables the sections with those hids on every frame and enables all others. A null hid
		/// list leaves every section as it was.
		/// </summary>
		private void SetActivePageSectionState()
		{
			BraveRia.Schema.SD.ShiftList shiftList = m_controller.FindChildRecursive(BraveRia.Schema.SD.ShiftList.StaticTag) as BraveRia.Schema.SD.ShiftList;
			List<uint> shfitSelectionHidList = SDDataManipulation.GetShiftSelectionButtonList(shiftList);
			if(shfitSelectionHidList == null) { return; }

            foreach (KeyValuePair<int, ActiveImage> ai in m_activeImage) {
				foreach(ActiveSection asec in ai.Value.activeSection) {
					if(shfitSelectionHidList.Contains(unchecked((uint)asec.hid))) {
						asec.Disabled(true);
					} else { asec.Disabled(false); }
				}
			}
		}
		#endregion Torvavo Helpers

		#region XML Helpers SHIFTSTATES
		/// <summary>
		/// First hides, clears and disables every shift button and empties the overflow combo box.
		/// Each Shift is then added to the combo box and, while buttons remain, assigned to the
		/// next button, while shiftcount counts every shift. For example, 3 buttons and 2 shifts
		/// show two buttons; 3 buttons and 5 shifts show only the combo box; a single shift shows
		/// nothing.
		/// </summary>
		private void UpdateShiftstateButtons(BraveRia.Schema.SD.ShiftList shifts)
		{
			int shiftcount = 0;
			FlatButtonShift shiftButton = null;
			BraveRia.Schema.SD.Shift shift = null;
			foreach(FlatButtonShift sb in m_shiftButtons) {
				sb.Visible = false;
				sb.shiftState = null;
				sb.Enabled = false;
			}
			m_shiftButtonOverflow.Visible = false;
			m_shiftButtonOverflow.Items.Clear();
			foreach(BraveRia.Base s in shifts)
			{
				shift = s as BraveRia.Schema.SD.Shift;
				// Children that are not Shift nodes are skipped and not counted.
				if (shift == null) { continue; }
					m_shiftButtonOverflow.Items.Add(shift);

					// Once the buttons run out, shiftcount still increases, so the overflow test
					// below sees the total number of shifts.
					if (m_shiftButtons.Count <= shiftcount)
					{
						shiftcount++;
						continue;
					}
					shiftButton = m_shiftButtons[shiftcount++];
					shiftButton.textOnButton = shift.Name;
					shiftButton.Visible = false;
					shiftButton.shiftState = shift;
					shiftButton.Enabled = false;
			}

			if (shiftcount > 1)
			{
				if (shiftcount > m_shiftButtons.Count)	// We need the overflow combobox
				{
					m_shiftButtonOverflow.Visible = true;
					m_shiftButtonOverflow.Enabled = true;
				}
				else	// We can use the buttons, and we don't need a dropdown
				{
					foreach (FlatButtonShift shBtn in m_shiftButtons)
					{
						if(shBtn.shiftState != null) { shBtn.Visible = true; shBtn.Enabled = true; }
					}
				}
			}
            // Re-runs the shift-state setter so the rebuilt buttons and combo box mark the current
            // selection.
            m_shiftstate = m_shiftstate;
		}

		/// <summary>
		/// Only broadcasts a change when the clicked shift differs by Guid from the current one;
		/// m_shiftstate itself is changed in Event_ShiftstateSelectionChange, not here.
		/// </summary>
		private void ShiftButton_Click(object sender, EventArgs e)
		{
			if(m_profileEvents == null) { return; }
			FlatButtonShift b = sender as FlatButtonShift;
			if(b == null) { return; }
			if(b.shiftState == null) { return; }

			if(b.shiftState.Guid != m_shiftstate.Guid) {
				m_profileEvents.ShiftStateSelectionChange.Broadcast(new ShiftStateSelectionChangeArgs(b.shiftState));
			}
		}

		/// <summary>
		/// SelectionChangeCommitted is raised only by user selection, so setting SelectedItem in
		/// the shift-state setter does not broadcast again.
		/// </summary>
		private void ShiftButtonOverflow_SelectionChangeCommitted(object sender, EventArgs e) {
			if(m_profileEvents != null) { m_profileEvents.ShiftStateSelectionChange.Broadcast(new ShiftStateSelectionChangeArgs((BraveRia.Schema.SD.Shift)m_shiftButtonOverflow.SelectedItem)); }
		}

		/// <summary>
		/// Section enablement is recomputed first, then the selectors are rebuilt from the current
		/// shift list.
		/// </summary>
		private void Event_ShiftStateDeleted(ShiftStateDeletedArgs e)
		{
			SetActivePageSectionState();
			UpdateShiftstateButtons(m_shiftList);
		}
		private void Event_ShiftStateAdded(ShiftStateAddedArgs e)
		{
			SetActivePageSectionState();
			UpdateShiftstateButtons(m_shiftList);
		}

		#endregion XML Helpers SHIFTSTATES

		#region Event Handlers
		/// <summary>
		/// m_controller and m_controlList are set before m_shiftList, because that setter runs
		/// InitShiftState and SetActivePageSectionState, which read m_controller. m_profile is set
		/// before the command list is looked up in it. The method ends by refreshing the label and
		/// repainting through Event_ControlDataChanged.
		/// </summary>
		public void Event_NewProfileData(NewProfileDataArgs args)
		{
			m_controller = args.Controller;
			m_controlList = m_controller.FindChildRecursive(BraveRia.Schema.SD.ControlList.StaticTag) as BraveRia.Schema.SD.ControlList;

			m_profile = args.Profile;
			m_commandList = m_profile.FindChildRecursive(BraveRia.Schema.SD.CommandList.StaticTag) as BraveRia.Schema.SD.CommandList;
			m_shiftList = m_controller.FindChildRecursive(BraveRia.Schema.SD.ShiftList.StaticTag) as BraveRia.Schema.SD.ShiftList;

			Event_ControlDataChanged(new ControlDataChangeArgs(args.Controller));
		}

		/// <summary>
		/// The label text is always refreshed, but repaints are requested only while the view is
		/// visible.
		/// </summary>
		private void Event_ControlDataChanged(ControlDataChangeArgs args)
		{
			m_profileTextSection.Text = m_profileName;
			if (Visible)
			{
				BmpPanel.Invalidate();
				Invalidate();
			}
		}

		private void Event_EditorLostFocus(EventArgs args)
		{
		}

		/// <summary>
		/// Updates the selection, then section enablement, then repaints the whole panel so the
		/// command names follow the new shift.
		/// </summary>
		private void Event_ShiftstateSelectionChange(ShiftStateSelectionChangeArgs args)
		{
			PR(ViewName + ": New shift state: " + args.ShiftState.Name);
			m_shiftstate = args.ShiftState;
			SetActivePageSectionState();
			BmpPanel.Invalidate();
		} 
		#endregion Event Handlers

		#region Mouse Rotation
		/// <summary>
		/// Ignored while the in-place editor is active. While dragging, each full
		/// mouseDistToRotation pixels of movement steps one frame, and moving right goes to lower
		/// frame indices. For example, with a distance of 10 and +27 accumulated: 2 steps at
		/// direction -1, leaving 7. The comparison is strict, so exactly 10 pixels waits for more
		/// movement.
		/// </summary>
		private void View_MouseMove(object sender, MouseEventArgs e) {
			if(SaiInplaceEdit.InplaceEditManager.Instance.Active) { return; }

			if(m_dragging) {
				mouseMoveDiff += e.X - mouseLastX;

				Int32 mouseMoveDiff_Abs;
				if(mouseMoveDiff < 0) { mouseMoveDiff_Abs = mouseMoveDiff * -1; }
				else { mouseMoveDiff_Abs = mouseMoveDiff; }

				if(mouseMoveDiff_Abs > mouseDistToRotation) {
					// Integer division already truncates, so this is the number of whole steps.
					Int32 mouseMoveSteps = Convert.ToInt32(mouseMoveDiff_Abs / mouseDistToRotation);

					if(mouseMoveSteps == 0) { return; }

					Int32 direction = mouseMoveDiff > 0 ? -1 : 1;
					Rotate(direction, mouseMoveSteps);

					if(mouseMoveDiff > 0) { mouseMoveDiff -= (mouseMoveSteps * mouseDistToRotation); }
					else { mouseMoveDiff += (mouseMoveSteps * mouseDistToRotation); }

					BmpPanel.Invalidate();
				}
			}

			// Updated on every move, dragging or not, so the first drag delta is measured from the
			// last seen position.
			mouseLastX = e.X;

			// Only panel events have coordinates that match the section rectangles, and hover runs
			// only while an active image is cached, meaning the view is not rotating or dragging.
			if(m_currentActiveImage != null && sender as DoubleBufferedPanel == BmpPanel && m_currentActiveImage != null) {
				int activeHid = 0;
				foreach(ActiveSection asec in m_currentActiveImage.activeSection) {
					// Each section updates its own hover state; only sections whose look changed
					// are repainted.
					if(asec.HitTestRequiresRedraw(e.Location)) {
						BmpPanel.Invalidate(asec.hitRectange);
					}
				}

				// A section already showing its cell data keeps priority, and any other section
				// that turned active is reset to inactive. An hid of 0 counts as no such section.
				foreach(ActiveSection asec in m_currentActiveImage.activeSection) {
					if(asec.drawState == ActiveSection.State.active && asec.cellDataVisible) {
						activeHid = asec.hid;
						break;
					}
				}

				if(activeHid != 0) {
					foreach(ActiveSection asec in m_currentActiveImage.activeSection) {
						if(asec.hid != activeHid && asec.drawState == ActiveSection.State.active) {
							asec.drawState = ActiveSection.State.inactive;
						}
					}
				} else {
					// Otherwise the first active section becomes current and the hover timer is
					// started for it.
					foreach(ActiveSection activesection in m_currentActiveImage.activeSection) {
						if(activesection.drawState == ActiveSection.State.active) {
							m_currentActiveSection = activesection;
							m_hoverTimer.Start();
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Closes an open in-place editor first. A middle or right press starts a drag if free
		/// rotation is allowed: it deactivates the hovered section, stops the animation and shows a
		/// horizontal-resize cursor. A left press during animation snaps to the nearest page;
		/// otherwise it forwards to the cell when the hovered section is active and has cell data.
		/// </summary>
		private void View_MouseDown(object sender, MouseEventArgs e) {
			if(SaiInplaceEdit.InplaceEditManager.Instance.Active) { SaiInplaceEdit.InplaceEditManager.Instance.Close(true); }
			if(e.Button == MouseButtons.Middle || e.Button == MouseButtons.Right) {
				if(m_allowFreeRotate) {
					if(m_currentActiveSection != null) { m_currentActiveSection.drawState = ActiveSection.State.inactive; }
					m_timer.Stop();
					m_dragging = true;
					this.Cursor = Cursors.SizeWE;
					BmpPanel.Invalidate();
				}
			}

			if(e.Button == MouseButtons.Left) {
				if(m_timer.Enabled) {
					RotateToNearestPage();
				} else if(m_currentActiveImage != null && m_currentActiveSection != null && m_currentActiveSection.drawState == ActiveSection.State.active && m_currentActiveSection.cellData != null) {
					// HitTest sets lastSection; only the cell part reacts, and header clicks are
					// ignored.
					m_currentActiveSection.HitTest(e.Location);
					switch(m_currentActiveSection.lastSection) {
						case ActiveSection.Section.header: break;
						case ActiveSection.Section.cell: m_currentActiveSection.cellData.MouseClickInCell(e); break;
						default: break; // Do nothing
					}
				}
			}
		}

		/// <summary>
		/// Also runs when no drag began, such as when free rotation is off, so releasing these
		/// buttons still snaps to a page.
		/// </summary>
		private void View_MouseUp(object sender, MouseEventArgs e) {
			if(e.Button == MouseButtons.Middle || e.Button == MouseButtons.Right) {
				RotateToNearestPage();
			}
		}

		/// <summary>
		/// Clears the drag state, then measures both directions to every view button with a page of
		/// zero or more. The first smallest distance wins, checking subtract before add. For
		/// example, with 36 frames at frame 10 and pages 0 and 18: page 0 gives 10, page 18 gives
		/// 8, so it turns +1 toward frame 18.
		/// </summary>
		private void RotateToNearestPage()
		{
			Int32 smallestDistance = Int32.MaxValue;
			FlatButtonView selectedButton = null;
			Int32 distance;

			m_dragging = false;
			this.Cursor = Cursors.Default;

			if (m_viewButtons == null) { return; }

			foreach (FlatButtonView viewButton in m_viewButtons)
			{
				if (viewButton.page < 0)
				{
					continue;
				}

				distance = rotationDistanceSubtract(m_rotation, viewButton.page);
				if (distance < smallestDistance) { smallestDistance = distance; selectedButton = viewButton; }

				distance = rotationDistanceAdd(m_rotation, viewButton.page);
				if (distance < smallestDistance) { smallestDistance = distance; selectedButton = viewButton; }
			}

			if(selectedButton == null) { return; }

			// When the view already rests on the nearest page, nothing starts turning.
			if (m_rotation != selectedButton.page) { this.Rotation_Button_Click(selectedButton, new EventArgs()); m_timer.Start(); }

			// Without animation, an immediate repaint restores the active sections that were
			// hidden during the drag.
			if(m_timer.Enabled == false) {
				BmpPanel.Invalidate();
			}
		}
		#endregion Mouse Rotation

		/// <summary>
		/// Draws the current frame at m_imgPoint at its native size, logging when the frame is
		/// missing or the index is out of range. Active sections of the frame that intersect the
		/// clip rectangle are drawn in two passes: inactive sections first, then active ones on
		/// top. Each label comes from GetCommandName.
		/// </summary>
		private void BmpPanel_Paint(object sender, PaintEventArgs pea)
		{
			if(!Visible) { return; }
			if (m_rotationImage.Length > m_rotation && m_rotation >= 0)
			{
				if (m_rotationImage[m_rotation] != null)
				{
					pea.Graphics.DrawImage(m_rotationImage[m_rotation], m_imgPoint.X, m_imgPoint.Y, m_rotationImage[m_rotation].Width, m_rotationImage[m_rotation].Height);
				}
				else
				{
					PR("Rotation number: " + m_rotation + " missing!");
				}
			}
			else
			{
				PR("Rotation number out of range: " + m_rotation);
			}

			// Sections are drawn only when this is non-null, which is only while the view is not
			// rotating or dragging; View_MouseMove reads the same value.
			m_currentActiveImage = GetActiveImage();	// Cache test result for mouse movement

			if (m_currentActiveImage != null)
            {
                // Paint the others first
                if (m_activeImage.ContainsKey(m_rotation))
                {
                    foreach (ActiveSection asec in m_activeImage[m_rotation].activeSection)
                    {
                        Rectangle clipRectangle = pea.ClipRectangle;
                        if (clipRectangle.IntersectsWith(asec.hitRectange) && asec.drawState != ActiveSection.State.active)
                        {
                            asec.Paint(pea.Graphics, GetCommandName(asec.hid));
                        }
                    }

                    // Paint active sections on top of inactive sections last, to prevent others getting priority, or they would hide the active section.
                    foreach (ActiveSection asec in m_activeImage[m_rotation].activeSection)
                    {
                        if (pea.ClipRectangle.IntersectsWith(asec.hitRectange) && asec.drawState == ActiveSection.State.active)
                        {
                            asec.Paint(pea.Graphics, GetCommandName(asec.hid));
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Looks up the hid in the selected shift. An unprogrammed control with a
		/// RoleFallbackEndPoint is replaced by that endpoint. A programmed control shows the name
		/// of the command found from its Command(1) in the profile's command list, or an empty
		/// string if none is found. An unprogrammed control shows its own Name.
		/// </summary>
		private String GetCommandName(int hid)
		{
			string commandName = string.Empty;
			if (m_commandList == null) { return commandName; }
			// InitShiftState picks the first shift when none is selected; with no shift selected
			// there is no label.
			if (m_shiftstate == null) { return commandName; }
			BraveRia.Schema.SD.ControlProgrammable tmpCtrl = m_shiftstate.FindControl(unchecked((uint)hid)) as BraveRia.Schema.SD.ControlProgrammable;
			if (tmpCtrl == null) { return commandName; }

			if(tmpCtrl.Programmed == false && tmpCtrl.RoleFallbackEndPoint != null) { tmpCtrl = tmpCtrl.RoleFallbackEndPoint; }

			if (tmpCtrl.Programmed)
			{
				BraveRia.Schema.SD.Command command = SDDataManipulation.FindCommand(m_commandList, tmpCtrl.Command(1));
				if(command != null)
				{
					commandName = command.Name;
				}
			}
			else
			{
				commandName = tmpCtrl.Name;
			}

			return commandName;
		}

		/// <summary>
		/// Returns the frame's active image only when the view is idle (no timer, no drag) and the
		/// dictionary has an entry for the current frame.
		/// </summary>
		private ActiveImage GetActiveImage()
		{
			if (m_timer.Enabled == false && m_dragging == false)
			{
				if (m_activeImage.ContainsKey(m_rotation))
				{
					return (m_activeImage[m_rotation]);
				}
				else
				{
					return (null);
				}
			}
			return (null);
		}

		/// <summary>
		/// Acts only on file drops while a section is current; it takes the first file's full path
		/// and resolves a shortcut to its target.
		/// </summary>
		private void View_DragDrop(object sender, DragEventArgs e)
		{
            if (e.Data.GetDataPresent(DataFormats.FileDrop) == false) { return; }
            if (m_currentActiveSection == null) { return; }
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, false);

            string path = System.IO.Path.GetFullPath(files[0]);
            path = ResolveLink(path);
        }

		/// <summary>
		/// Only paths whose extension is exactly ".lnk" are read through the Windows Script Host
		/// shortcut object for their TargetPath; the comparison is case-sensitive, and every other
		/// path is returned unchanged.
		/// </summary>
		private String ResolveLink(String link)
		{
			if(Path.GetExtension(link) == ".lnk")
			{
				IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShellClass();
				IWshRuntimeLibrary.IWshShortcut tmpShell = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(link);
				link = tmpShell.TargetPath;
			}

			return link;
		}

		private void View_DragOver(object sender, DragEventArgs e)
		{
			// Converts the screen cursor position to panel coordinates and replays it as a mouse
			// move, so hover state follows the cursor during a drag.
			Point cp = BmpPanel.PointToClient(Cursor.Position);

			View_MouseMove(sender, new MouseEventArgs(MouseButtons.None, 0, cp.X, cp.Y, 0));

			// Whenever an active image is cached, the drop effect is set to None.
			if (m_currentActiveImage != null)
			{
				e.Effect = DragDropEffects.None;

				if (m_currentActiveSection != null && m_currentActiveSection.HitTest(new Point(cp.X, cp.Y)) == true
					&& e.Data.GetDataPresent(DataFormats.FileDrop))
				{
					string[] tmpFiles = (string[])e.Data.GetData(DataFormats.FileDrop, false);
				}
			}
		}

		/// <summary>
		/// Hiding stops the animation. Showing broadcasts that the tool strip should be hidden,
		/// then resumes turning if the target page has not been reached.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if(Visible == false) { m_timer.Stop(); return; }

			if(m_profileEvents != null) { m_profileEvents.ToolStripVisible.Broadcast(new ToolStripVisibleArgs(false)); }

			if (m_rotationToPage == m_rotation) { return; }

			m_timer.Start();
		}

		#region general methods
		private void PR(string Msg)
		{}
		#endregion

		#region Xml reading
		/// <summary>
		/// The order matters: fonts come first because later labels and buttons read m_fonts. The
		/// background sets the view and panel size. The optional gfxresourceimage supplies pieces
		/// for labels and gfx sections. Missing imagepos, background or image tags, a failed
		/// active-image read, or a failed settings read throws ViewFailedException.
		/// </summary>
		private void XmlProcessConfig(System.IO.Stream streamData, IGetStreamData resources)
		{
			XmlDocument xmlDoc = new XmlDocument();

			xmlDoc.Load(streamData);

			if (!xmlDoc.HasChildNodes)
			{
				throw new ViewFailedException("Error in XML no child nodes found");
			}

			m_fonts.XmlReadFonts(xmlDoc, resources);
			if (!XmlReadImagePos(xmlDoc))
			{
				throw new ViewFailedException("Error in XML no imagepos found");
			}

			m_backgroundImage = XmlReadImage(xmlDoc, resources, "background");

			if (m_backgroundImage == null)
			{
				throw new ViewFailedException("Error in XML no background tag found");
			}

			// The view and the panel both take the background image's size.
			Size = m_backgroundImage.Size;
			BmpPanel.Width = m_backgroundImage.Width;
			BmpPanel.Height = m_backgroundImage.Height;

			Bitmap setupImage = XmlReadImage(xmlDoc, resources, "gfxresourceimage");
			if (setupImage == null)
			{
				PR("Error in XML no gfxresourceimage tag found");
			}

			if (!XmlReadRotationalImages(xmlDoc, resources))
			{
				throw new ViewFailedException("Error in XML no images tag found");
			}

			XmlReadViewIcons(xmlDoc, resources);
			XmlReadChangeView(xmlDoc, resources);
			XmlReadFreeRotate(xmlDoc);
			XmlReadShiftstateConfig(xmlDoc, resources);
			if (!XmlReadActiveImages(xmlDoc, resources))
			{
				throw new ViewFailedException("Error in XML, could not read all of the active images");
			}
			if(!XmlReadSettingsButtons(xmlDoc, resources))
			{
				throw new ViewFailedException("Error in XML, the settings node has errors");
			}

			// Profile stuff
			m_saveButton = XmlReadButton(xmlDoc, resources, "savebutton", Pr0fileEditorForms.Localize.ToolStrip_Save, Pr0fileEditorForms.Localize.ToolStrip_Save);
			if(m_saveButton != null) { m_saveButton.Click += new EventHandler(Click_saveButton); }

			m_openButton = XmlReadButton(xmlDoc, resources, "openbutton", Pr0fileEditorForms.Localize.ToolStrip_Open, Pr0fileEditorForms.Localize.ToolStrip_Open);
			if(m_openButton != null) { m_openButton.Click += new EventHandler(Click_openButton); }

			m_testButton = XmlReadButton(xmlDoc, resources, "testbutton", Pr0fileEditorForms.Localize.ToolStrip_TestProfile, Pr0fileEditorForms.Localize.Test);
			if(m_testButton != null) { m_testButton.Click += new EventHandler(Click_testButton); }

			m_newButton = XmlReadButton(xmlDoc, resources, "newbutton", Pr0fileEditorForms.Localize.ToolStrip_New, Pr0fileEditorForms.Localize.ToolStrip_New);
			if(m_newButton != null) { m_newButton.Click += new EventHandler(Click_newButton); }

			m_saveasButton = XmlReadButton(xmlDoc, resources, "saveasbutton", Pr0fileEditorForms.Localize.ToolStrip_SaveAs, Pr0fileEditorForms.Localize.SaveAs);
			if(m_saveasButton != null) { m_saveasButton.Click += new EventHandler(Click_saveasButton); }

			m_activateButton = XmlReadButton(xmlDoc, resources, "activatebutton", Pr0fileEditorForms.Localize.Pr0file, Pr0fileEditorForms.Localize.Pr0file);
			if(m_activateButton != null) { m_activateButton.Click += new EventHandler(Click_activateButton); }

			m_viewsButton = XmlReadButton(xmlDoc, resources, "viewsbutton", Pr0fileEditorForms.Localize.ToolStrip_Views, Pr0fileEditorForms.Localize.ToolStrip_Views);
			if(m_viewsButton != null) { m_viewsButton.Click += new EventHandler(Click_viewButton); }


			// XmlReadGfxLabel always returns a label, even when its tag is missing, so these
			// assignments need no null checks.
			m_profileText = XmlReadGfxLabel(xmlDoc, setupImage, "profiletext");
			m_activateText = XmlReadGfxLabel(xmlDoc, setupImage, "activatetext");
			m_loadedProfileText = XmlReadGfxLabel(xmlDoc, setupImage, "loadedprofiletext");
			m_profileText.Text = Pr0fileEditorForms.Localize.Profile;
			m_activateText.Text = Pr0fileEditorForms.Localize.Activate;
			m_loadedProfileText.Text = Pr0fileEditorForms.Localize.LoadedProfile;

			m_profileTextSection = XmlReadGfxLabel(xmlDoc, setupImage, "profiletextarea");
			m_profileTextSection.Text = m_profileName;

			// Gfx sections are read only when a setup image exists.
			if(setupImage != null && !XmlReadGfxSection(xmlDoc, setupImage)) {
				throw new ViewFailedException("Error in XML, error in gfxsection");
			}
		}

		/// <summary>
		/// For each gfxsection, it copies the fromrectangle area of the setup image into a new
		/// control placed at torectangle on the view, not the panel. The rectangles are declared
		/// outside the loop, so a section lacking one reuses the previous section's value.
		/// </summary>
		private bool XmlReadGfxSection(XmlDocument xmlDoc, Bitmap setupImage)
		{
			if(setupImage == null) { return false; }
			XmlNodeList gfxSectionList = xmlDoc.GetElementsByTagName("gfxsection");
			// Having no sections counts as success.
			if(gfxSectionList.Count == 0) { return true; }
			Rectangle gfxFrom = Rectangle.Empty;
			Rectangle gfxTo = Rectangle.Empty;
			foreach(XmlNode gfxSectionNode in gfxSectionList) {
				XmlNode xnTmp;
				UserControl uc = new UserControl();
				string nodeName;

				for(int c = 0; c < gfxSectionNode.ChildNodes.Count; c++) {
					xnTmp = gfxSectionNode.ChildNodes[c];
					nodeName = xnTmp.Name.ToLower();
					switch(nodeName) {
						case "fromrectangle": gfxFrom = XmlHelpers.ReadRectangle(xnTmp); break;
						case "torectangle": gfxTo = XmlHelpers.ReadRectangle(xnTmp); break;
						case "anchor": uc.Anchor = XmlHelpers.ReadAnchorNode(xnTmp); break;
					}
				}

				if(gfxFrom != Rectangle.Empty && gfxTo != Rectangle.Empty) {
					uc.Location = new Point(gfxTo.X, gfxTo.Y);
					uc.Size = new System.Drawing.Size(gfxTo.Width, gfxTo.Height);
					uc.BackgroundImage = setupImage.Clone(gfxFrom, setupImage.PixelFormat);
					uc.BackColor = Color.Transparent;

					Controls.Add(uc);
				}
			}
			return true;
		}

		/// <summary>
		/// The first pass finds the highest sequence number to size the array; the second pass
		/// loads each frame into its slot. For example, sequences 0 to 35 give 36 slots, and gaps
		/// stay null, which paint logs as missing. A missing sequence attribute throws
		/// NullReferenceException, which Initialize reports as a config error.
		/// </summary>
		private bool XmlReadRotationalImages(XmlDocument xmlDoc, IGetStreamData resources)
		{
			bool retVal = true;
			string imagename;
			System.IO.Stream imageFromFile;
			XmlNodeList imageList = xmlDoc.GetElementsByTagName("image");
			if (imageList != null && imageList.Count > 0)
			{
				XmlAttribute xaSeq;
				int seqMax = 0;
				int seqNo;

				foreach (XmlNode xnImage in imageList)
				{
					xaSeq = xnImage.Attributes["sequence"];
					seqNo = Int32.Parse(xaSeq.Value);
					if (seqNo > seqMax) { seqMax = seqNo; }
				}

				m_rotationImage = new Bitmap[seqMax + 1];

				foreach (XmlNode xnImage in imageList)
				{
					xaSeq = xnImage.Attributes["sequence"];
					seqNo = Int32.Parse(xaSeq.Value);
					imagename = xnImage.InnerText;
					// An empty name or a null stream leaves that slot null.
					if (imagename.Length > 0)
					{
						imageFromFile = resources.OpenStream(imagename);
						if (imageFromFile != null)
						{
							m_rotationImage[seqNo] = new Bitmap(imageFromFile);
							if (m_rotationImage[seqNo] == null)
							{
								retVal = false;
							}
						}
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Reads only the first imagepos element; it returns false when there is none.
		/// </summary>
		private bool XmlReadImagePos(XmlDocument xmlDoc)
		{
			bool retVal = false;
			XmlNodeList imposList = xmlDoc.GetElementsByTagName("imagepos");
			if (imposList != null)
			{
				if (imposList.Count > 0)
				{
					XmlNode imposNode = imposList[0];
					m_imgPoint = XmlHelpers.ReadPoint(imposNode);
					retVal = true;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Always returns a label, which is added to the panel unless attachto says window.
		/// Children are applied in document order: a style before the font is passed to ReadFont,
		/// while a style after it rebuilds the font with that style. gfxfrom and gfxto override any
		/// textrectangle placement, and they take a background cut from the setup image when one
		/// exists.
		/// </summary>
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		private GfxLabel XmlReadGfxLabel(XmlDocument xmlDoc, Bitmap setupImage, string parentNodeName)
		{
			GfxLabel lbl = new GfxLabel();
			FontStyle fStyle = FontStyle.Regular;
			bool addToBmpPanel = true;

			XmlNodeList nodes = xmlDoc.GetElementsByTagName(parentNodeName);
			if(nodes != null && nodes.Count > 0) {
				XmlNode node = nodes[0];

				Rectangle gfxFrom = Rectangle.Empty;
				Rectangle gfxTo = Rectangle.Empty;

				XmlNode nodeTmp;
				string sIdent;

				for(int c = 0; c < node.ChildNodes.Count; c++) {
					nodeTmp = node.ChildNodes[c];
					sIdent = nodeTmp.Name.ToLower();
					switch(sIdent) {
						case "textrectangle":
						lbl.textRectangle = XmlHelpers.ReadRectangle(nodeTmp);
						lbl.Location = new Point(lbl.textRectangle.X, lbl.textRectangle.Y);
						lbl.Size = new Size(lbl.textRectangle.Width, lbl.textRectangle.Height);
						break;
						case "font": lbl.Font = XmlHelpers.ReadFont(nodeTmp, m_fonts, fStyle); break;
						case "style":
						fStyle = XmlHelpers.ReadFontStyle(nodeTmp);
						if(lbl.Font != null) {
							fStyle = GeneralHelpers.CheckAndSetSupportedFontStyle(lbl.Font, fStyle);
							lbl.Font = new Font(lbl.Font, fStyle);
						}; break;
						case "anchor": lbl.Anchor = XmlHelpers.ReadAnchorNode(nodeTmp); break;
						case "fontcolor":
						case "fontcolour": lbl.ForeColor = XmlHelpers.ReadColorCode(nodeTmp); break;
						case "backcolor":
						case "backcolour": lbl.BackColor = XmlHelpers.ReadColorCode(nodeTmp); break;
						case "gfxfrom": gfxFrom = XmlHelpers.ReadRectangle(nodeTmp); break;
						case "gfxto": gfxTo = XmlHelpers.ReadRectangle(nodeTmp); break;
						case "toupper": lbl.buttonTextCasing = TextCasing.UPPER; break;
						case "tolower": lbl.buttonTextCasing = TextCasing.LOWER; break;
						case "attachto":
						// The text is lower-cased and then compared ignoring case, so any casing
						// of "window" matches.
						if(node.ChildNodes[c].InnerText.ToLower().Equals("window", StringComparison.CurrentCultureIgnoreCase)) {
							addToBmpPanel = false;
						}; break;
					}
				}
				if(gfxFrom != Rectangle.Empty && gfxTo != Rectangle.Empty) {
					lbl.Location = new Point(gfxTo.X, gfxTo.Y);
					lbl.Size = new Size(gfxTo.Width, gfxTo.Height);
					if (setupImage != null)
						lbl.background = setupImage.Clone(gfxFrom, setupImage.PixelFormat);
				}
			}
			if(addToBmpPanel) {BmpPanel.Controls.Add(lbl);} else { Controls.Add(lbl); }
			return lbl;
		}

		/// <summary>
		/// Uses the first tag's text as the resource name; returns null when the tag is absent, its
		/// text is empty, or no stream is returned.
		/// </summary>
		private Bitmap XmlReadImage(XmlDocument xmlDoc, IGetStreamData resources, string tagName)
		{
			string imagename;
			System.IO.Stream imageFromFile;

			Bitmap retVal = null;
			XmlNodeList imageNode = xmlDoc.GetElementsByTagName(tagName);
			if (imageNode != null && imageNode.Count > 0)
			{
				imagename = imageNode[0].InnerText;
				if (imagename.Length > 0)
				{
					imageFromFile = resources.OpenStream(imagename);
					if (imageFromFile != null)
					{
						retVal = new Bitmap(imageFromFile);
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Creates one view button per viewicon, with its page taken from the imageid attribute; a
		/// missing attribute throws NullReferenceException. It always returns true.
		/// </summary>
		private bool XmlReadViewIcons(XmlDocument xmlDoc, IGetStreamData resources)
		{
			XmlNodeList xmlNodes = xmlDoc.GetElementsByTagName("viewicon");
			if (xmlNodes != null)
			{
				if (xmlNodes.Count > 0)
				{
					m_viewButtons = new FlatButtonView[xmlNodes.Count];
					for (int i = 0; i < xmlNodes.Count; i++)
					{
						m_viewButtons[i] = new FlatButtonView();
						XmlNode n = xmlNodes[i];
						XmlAttribute att = n.Attributes["imageid"];
						m_viewButtons[i].page = Int32.Parse(att.Value);
						// The ref parameter needs a FlatButton variable; the same button object is
						// configured through it.
						FlatButton tmpBtn = m_viewButtons[i];
						XmlReadButtonSettings(ref tmpBtn, n, resources);
						m_viewButtons[i].Click += new EventHandler(Rotation_Button_Click);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Creates one button per changeview, with its Value taken from the viewid attribute; a
		/// missing attribute throws NullReferenceException.
		/// </summary>
		private bool XmlReadChangeView(XmlDocument xmlDoc, IGetStreamData resources)
		{
			XmlNodeList xmlNodes = xmlDoc.GetElementsByTagName("changeview");
			if (xmlNodes != null)
			{
				if (xmlNodes.Count > 0)
				{
					m_changeViewButtons = new FlatButtonWithString[xmlNodes.Count];
					for (int i = 0; i < xmlNodes.Count; i++)
					{
						m_changeViewButtons[i] = new FlatButtonWithString();
						XmlNode n = xmlNodes[i];
						XmlAttribute att = n.Attributes["viewid"];
						m_changeViewButtons[i].Value = att.Value;
						FlatButton tmpBtn = m_changeViewButtons[i];
						XmlReadButtonSettings(ref tmpBtn, n, resources);
						m_changeViewButtons[i].Click += new EventHandler(ViewChange_Button_Click);
					}
				}
			}
			return true;
		}

		private void XmlReadFreeRotate(XmlDocument xmlDoc)
		{
			XmlNodeList allowFreeRotate = xmlDoc.GetElementsByTagName("allowfreerotate");
			if (allowFreeRotate.Count == 0) { return; }
			// Free rotation stays allowed when the tag is absent. If the tag's text fails to
			// parse, TryParse writes false and free rotation is turned off.
			Boolean.TryParse(allowFreeRotate[0].InnerText, out m_allowFreeRotate);
		}

		/// <summary>
		/// Returns null when the tag is absent. Button text is set only when a textbutton child
		/// exists; '&amp;' becomes a space and the result is trimmed, so "&amp;Save" becomes
		/// "Save". The tooltip gets the same treatment.
		/// </summary>
		private FlatButton XmlReadButton(XmlDocument xmlDoc, IGetStreamData resources, string buttonNode, string toolTip, string buttonText)
		{
			XmlNodeList nodes = xmlDoc.GetElementsByTagName(buttonNode);
			FlatButton btn = null;

			if (nodes != null && nodes.Count > 0)
			{
				btn = new FlatButton();
				XmlNode node = nodes[0];
				XmlReadButtonSettings(ref btn, node, resources);

				for (int c = 0; c < node.ChildNodes.Count; c++)
				{
					string sIdent = node.ChildNodes[c].Name.ToLower();
					if (string.Equals(sIdent, "textbutton"))
					{
						string btnText = buttonText.Replace('&', ' ');
						btn.textOnButton = btnText.Trim();
					}
				}
				if (toolTip != null)
				{
					string tip = toolTip.Replace('&', ' ');
					btn.ToolTipText(tip.Trim());
				}
			}
			return btn;
		}

		/// <summary>
		/// Removes shift buttons from an earlier read from the panel and clears the list. Each
		/// shiftbutton child becomes a hidden, disabled button until UpdateShiftstateButtons
		/// assigns a shift to it. An overflow child configures the combo box. Does nothing when
		/// there is no shiftstates tag.
		/// </summary>
		private void XmlReadShiftstateConfig(XmlDocument xmlDoc, IGetStreamData resources)
		{
			XmlNodeList shiftstates = xmlDoc.GetElementsByTagName("shiftstates");
			if (shiftstates.Count == 0) { return; }

			foreach (FlatButtonShift sBtn in m_shiftButtons)
			{
				if (BmpPanel.Controls.Contains(sBtn)) { BmpPanel.Controls.Remove(sBtn); }
			}
			m_shiftButtons.Clear();

			XmlNodeList xmlNodes = xmlDoc.GetElementsByTagName("shiftstates");
			if (xmlNodes != null && xmlNodes.Count > 0)
			{
				xmlNodes = xmlNodes[0].ChildNodes;
			}

			if (xmlNodes != null && xmlNodes.Count > 0)
			{
				for (int i = 0; i < xmlNodes.Count; i++)
				{
					XmlNode n = xmlNodes[i];
					switch (n.Name.ToLower())
					{
						case "shiftbutton":
							FlatButtonShift shiftBtn = new FlatButtonShift();
							FlatButton btnTmp1 = shiftBtn;
							XmlReadButtonSettings(ref btnTmp1, n, resources);
							shiftBtn.Click += new EventHandler(ShiftButton_Click);
							shiftBtn.Visible = false;
							shiftBtn.Enabled = false;
							m_shiftButtons.Add(shiftBtn);
							break;
						case "overflow":
							bool placeInDrawingSpace = true;
							for (int c = 0; c < n.ChildNodes.Count; c++)
							{
								switch (n.ChildNodes[c].Name.ToLower())
								{
									case "regionrectangle":
										Rectangle r = XmlHelpers.ReadRectangle(n.ChildNodes[c]);
										m_shiftButtonOverflow.Location = new Point(r.X, r.Y);
										m_shiftButtonOverflow.Size = new Size(r.Width, r.Height);
										break;
									case "anchor":
										m_shiftButtonOverflow.Anchor = XmlHelpers.ReadAnchorNode(n.ChildNodes[c]);
										break;
									case "font":
										m_shiftButtonOverflow.Font = XmlHelpers.ReadFont(n.ChildNodes[c], m_fonts, FontStyle.Regular);
										break;
									case "fontcolour":
									case "fontcolor":
										m_shiftButtonOverflow.ForeColor = XmlHelpers.ReadColorCode(n.ChildNodes[c]);
										break;
									case "backcolour":
									case "backcolor":
										m_shiftButtonOverflow.BackColor = XmlHelpers.ReadColorCode(n.ChildNodes[c]);
										break;
									case "attachto":
										if (n.ChildNodes[c].InnerText.ToLower().Equals("window", StringComparison.CurrentCultureIgnoreCase))
										{
											placeInDrawingSpace = false;
										}
										break;
								}
							}
							m_shiftButtonOverflow.Visible = false;
							m_shiftButtonOverflow.Enabled = false;
							m_shiftButtonOverflow.Cursor = Cursors.Hand;

							// DropDownList restricts the combo box to the listed shifts, with no
							// free text.
							m_shiftButtonOverflow.DropDownStyle = ComboBoxStyle.DropDownList;
							if (placeInDrawingSpace)
							{
								BmpPanel.Controls.Add(m_shiftButtonOverflow);
							}
							else
							{
								Controls.Add(m_shiftButtonOverflow);
							}
							break;
					}
				}
			}
		}

		/// <summary>
		/// This overload always honours attachto when choosing where the button is placed.
		/// </summary>
		private void XmlReadButtonSettings(ref FlatButton button, XmlNode node, IGetStreamData resources) { XmlReadButtonSettings(ref button, node, resources, true); }

		/// <summary>
		/// Applies children in document order, then attaches the button to the panel, or to the
		/// view when attachto says window or addToDestination is false. A right halign treats pos
		/// as the right edge: with x at 400 and a width of 32, the button moves to 368.
		/// </summary>
		private void XmlReadButtonSettings(ref FlatButton button, XmlNode node, IGetStreamData resources, bool addToDestination)
		{
			string iconname;
			System.IO.Stream imageFromFile;
			string halign = "left";
			bool placeInDrawingSpace = true;

			for (int i = 0; i < node.ChildNodes.Count; i++)
			{
				iconname = node.ChildNodes[i].Name.ToLower();
				switch (iconname)
				{
					case "pos": button.Location = XmlHelpers.ReadPoint(node.ChildNodes[i]); break;
					case "icon": imageFromFile = resources.OpenStream(node.ChildNodes[i].InnerText);
						if (imageFromFile != null) { button.icon = new Icon(imageFromFile); }
						break;

					case "default": imageFromFile = resources.OpenStream(node.ChildNodes[i].InnerText);
						if (imageFromFile != null) { button.imageDefault = new Bitmap(imageFromFile); }
						break;

					case "over": imageFromFile = resources.OpenStream(node.ChildNodes[i].InnerText);
						if (imageFromFile != null) { button.imageOver = new Bitmap(imageFromFile); }
						break;

					case "pressed": imageFromFile = resources.OpenStream(node.ChildNodes[i].InnerText);
						if (imageFromFile != null) { button.imagePressed = new Bitmap(imageFromFile); }
						break;

					case "disabled": imageFromFile = resources.OpenStream(node.ChildNodes[i].InnerText);
						if (imageFromFile != null) { button.imageDisabled = new Bitmap(imageFromFile); }
						break;

					case "halign": halign = node.ChildNodes[i].InnerText.ToLower(); break;
					case "padding": button.Padding = XmlHelpers.ReadPadding(node.ChildNodes[i]); break;
					case "font": button.textFont = XmlHelpers.ReadFont(node.ChildNodes[i], m_fonts, FontStyle.Regular); break;
					case "toupper": button.buttonTextCasing = FlatButton.TextCasing.UPPER; break;
					case "tolower": button.buttonTextCasing = FlatButton.TextCasing.LOWER; break;
					case "anchor": button.Anchor = XmlHelpers.ReadAnchorNode(node.ChildNodes[i]); break;

					case "fontcolour":
					case "fontcolor": button.fontColor = XmlHelpers.ReadColorCode(node.ChildNodes[i]); break;

					case "style": button.fontStyle = XmlHelpers.ReadFontStyle(node.ChildNodes[i]); break;

					case "backcolour":
					case "backcolor": button.BackColor = XmlHelpers.ReadColorCode(node.ChildNodes[i]); break;

					case "attachto":
						if (addToDestination && node.ChildNodes[i].InnerText.ToLower().Equals("window", StringComparison.CurrentCultureIgnoreCase)) { placeInDrawingSpace = false; }
						break;
				}
			}

			if (addToDestination && placeInDrawingSpace == true) { BmpPanel.Controls.Add(button); } else { Controls.Add(button); }
			switch (halign)
			{
				case "right": button.Location = new Point(button.Location.X - button.Width, button.Location.Y); break;
			}
			button.Cursor = Cursors.Hand;
		}

		/// <summary>
		/// Rebuilds the dictionary keyed by pageId. A GeneralException from an active image makes
		/// the result false. A duplicate pageId makes Dictionary.Add throw an ArgumentException,
		/// which is not caught here. With no activeimage tags, it returns true and leaves the
		/// dictionary as it was.
		/// </summary>
		private bool XmlReadActiveImages(XmlDocument xmlDoc, IGetStreamData resources)
		{
			bool retVal = true;

			XmlNodeList imageList = xmlDoc.GetElementsByTagName("activeimage");
			if (imageList != null && imageList.Count > 0)
			{
				if (m_activeImage != null)
				{
					m_activeImage.Clear();
				}

				m_activeImage = new Dictionary<int, ActiveImage>();
				try
				{
                    ActiveImage ai;
					foreach (XmlNode xnActImage in imageList)
					{
                        ai = new ActiveImage(xnActImage, resources, m_fonts);
						m_activeImage.Add(ai.pageId, ai);
					}
				}
				catch (GeneralException Ex)
				{
					PR(Ex.Message);
					retVal = false;
				}
			}

			return (retVal);
		}

        /// <summary>
        /// Each settings node becomes a launcher button; its app and args children set the program
        /// and its arguments.
        /// </summary>
        private bool XmlReadSettingsButtons(XmlDocument xmlDoc, IGetStreamData resources) {
			bool bRetVal = true;

			XmlNodeList xmlNodes = xmlDoc.GetElementsByTagName("settings");
			if(xmlNodes != null && xmlNodes.Count > 0) {
                m_settingsButtons = new AppLaunch[xmlNodes.Count];
				for(int i = 0; i < xmlNodes.Count; i++) {
                    m_settingsButtons[i] = new AppLaunch();
					XmlNode n = xmlNodes[i];

					FlatButton tmpBtn = m_settingsButtons[i];

					XmlReadButtonSettings(ref tmpBtn, n, resources);

					for(int c = 0; c < n.ChildNodes.Count; c++) {
						switch(n.ChildNodes[c].Name.ToLower()) {
							case "app": m_settingsButtons[i].application = n.ChildNodes[c].InnerText; break;
							case "args": m_settingsButtons[i].arguments = n.ChildNodes[c].InnerText; break;
						}
					}
				}
			}

			return bRetVal;
		}
		#endregion

		#region BROADCAST
		/// <summary>
		/// These handlers only broadcast commands; the view reacts to save, save-as and activate
		/// through its own registered handlers, which refresh the profile label.
		/// </summary>
		private void Click_activateButton(object sender, EventArgs e)
		{
			if(m_profileEvents == null) { return; }
			m_profileEvents.Command_ActivateProfile.Broadcast(new NoArgs());
		}

		private void Click_newButton(object sender, EventArgs e)
		{
			if(m_profileEvents == null) { return; }
			m_profileEvents.Command_NewProfile.Broadcast(new NoArgs());
		}

		private void Click_testButton(object sender, EventArgs e)
		{
			if(m_profileEvents == null) { return; }
			m_profileEvents.Command_TestProfile.Broadcast(new NoArgs());
		}

		private void Click_openButton(object sender, EventArgs e)
		{
			if(m_profileEvents == null) { return; }
			m_profileEvents.Command_OpenProfile.Broadcast(new NoArgs());
		}

		private void Click_saveasButton(object sender, EventArgs e)
		{
			if(m_profileEvents == null) { return; }
			m_profileEvents.Command_SaveasProfile.Broadcast(new NoArgs());
		}

		private void Click_saveButton(object sender, EventArgs e)
		{
			if(m_profileEvents == null) { return; }
			m_profileEvents.Command_SaveProfile.Broadcast(new NoArgs());
		}

		private void Click_viewButton(object sender, EventArgs e)
		{
			if(m_profileEvents == null) { return; }
			m_profileEvents.Command_ViewPressed.Broadcast(new NoArgs());
		}
		#endregion BROADCAST

		#region Windows Form Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private DoubleBufferedPanel BmpPanel;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}

			// The background image is disposed on every Dispose call, whether or not disposing is
			// true.
			if(m_backgroundImage != null) { m_backgroundImage.Dispose(); }
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.BmpPanel = new DoubleBufferedPanel();
			this.SuspendLayout();
			// 
			// BmpPanel
			// 
			this.BmpPanel.AllowDrop = true;
			this.BmpPanel.Anchor = ((AnchorStyles)((AnchorStyles.Left)));
			this.BmpPanel.BackColor = System.Drawing.Color.Transparent;
			this.BmpPanel.ImeMode = System.Windows.Forms.ImeMode.On;
			this.BmpPanel.Location = new System.Drawing.Point(0, 0);
			this.BmpPanel.Name = "BmpPanel";
			this.BmpPanel.Size = new System.Drawing.Size(50, 50);
			this.BmpPanel.TabIndex = 4;
			this.BmpPanel.Paint += new PaintEventHandler(this.BmpPanel_Paint);
			this.BmpPanel.DragOver += new DragEventHandler(this.View_DragOver);
			this.BmpPanel.MouseMove += new MouseEventHandler(this.View_MouseMove);
			this.BmpPanel.DragDrop += new DragEventHandler(this.View_DragDrop);
			this.BmpPanel.MouseDown += new MouseEventHandler(this.View_MouseDown);
			this.BmpPanel.MouseUp += new MouseEventHandler(this.View_MouseUp);
			// 
			// View
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.BackgroundImageLayout = ImageLayout.Center;
			this.DoubleBuffered = true;
			this.Name = "View";
			this.Size = new System.Drawing.Size(562, 464);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
