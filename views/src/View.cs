using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using BraveRia.Schema.SD;
using Zalvazo.CustomArgs;
using Zalvazo.Exceptions;
using Zalvazo.Interfaces;
using Zalvazo.ViewData;

namespace ProfileViews
{
	/// <summary>
	/// The view of BmpView.dll, GridPlusView.dll and GridView.dll: one row per control of the
	/// controller, its name and a cell with its command in the selected shift; a click in the cell
	/// programs the control. A device view handed the controller's resources (BmpView) shows the
	/// device's picture that its BmpView.xml names, the rows beside it.
	/// </summary>
	public class View : IxraDex.ViewBase, IDeviceView, IProfileView
	{
		const string ConfigFilename = "BmpView.xml";	// <BmpView image="picture.png" />
		const int RowHeight = 24;

		private IProfileEvents m_profileEvents;
		private Profile m_profile;
		private Controller m_controller;
		private CommandList m_commandList;
		private Shift m_shift;
		private string m_name;
		private Icon m_icon;

		private ComboBox m_shifts = new ComboBox();
		private Panel m_panel = new Panel();
		private PictureBox m_picture = new PictureBox();
		private List<Label> m_cells = new List<Label>();

		public View()
		{
			// The DLL's own name picks its localised name: BmpView, GridPlusView or GridView.
			m_name = Pr0fileEditorForms.Localize.ResourceManager.GetString(GetType().Assembly.GetName().Name);
			Dock = DockStyle.Fill;

			m_shifts.DropDownStyle = ComboBoxStyle.DropDownList;
			m_shifts.Dock = DockStyle.Top;
			m_shifts.SelectionChangeCommitted += new EventHandler(Shifts_SelectionChangeCommitted);
			m_panel.Dock = DockStyle.Fill;
			m_panel.AutoScroll = true;
			m_panel.MouseDown += new MouseEventHandler(Panel_MouseDown);
			m_picture.SizeMode = PictureBoxSizeMode.Zoom;
			m_picture.Bounds = new Rectangle(0, 0, 0, 0);
			m_panel.Controls.Add(m_picture);
			Controls.Add(m_panel);
			// Docking runs in reverse order of adding, so the combo box, added last, takes the top
			// strip first and the panel fills what is left.
			Controls.Add(m_shifts);

			m_profileEvents = Zalvazo.ProfileEvents.EventsInstance.Events;
			m_profileEvents.NewProfileData.Register(Event_NewProfileData);
			m_profileEvents.ShiftStateSelectionChange.Register(Event_ShiftStateSelectionChange);
			m_profileEvents.ControlDataChange.Register(Event_ControlDataChange);
			m_profileEvents.ShiftStateAdded.Register(Event_ShiftStateAdded);
			m_profileEvents.ShiftStateDeleted.Register(Event_ShiftStateDeleted);
		}

		/// <summary>
		/// The events are held by a shared instance, so a view that is not closed keeps receiving
		/// them and stays reachable.
		/// </summary>
		public void Close()
		{
			m_profileEvents.NewProfileData.Unregister(Event_NewProfileData);
			m_profileEvents.ShiftStateSelectionChange.Unregister(Event_ShiftStateSelectionChange);
			m_profileEvents.ControlDataChange.Unregister(Event_ControlDataChange);
			m_profileEvents.ShiftStateAdded.Unregister(Event_ShiftStateAdded);
			m_profileEvents.ShiftStateDeleted.Unregister(Event_ShiftStateDeleted);
		}

		/// <summary>
		/// Shown, the view brings back the editor's toolbar, which RotationalView hides for its own buttons.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if(Visible) { m_profileEvents.ToolStripVisible.Broadcast(new ToolStripVisibleArgs(true)); }
		}

		#region IDeviceView Members
		/// <summary>
		/// Reads the layout and the picture it names from the controller's resources.
		/// </summary>
		public void Initialize(IGetStreamData resources)
		{
			Stream layout = resources.OpenStream(ConfigFilename);
			if(layout == null) { throw new ViewFailedException("No " + ConfigFilename + " in the controller's resources"); }
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			try {
				xmlDoc.Load(layout);
			} catch(XmlException e) {
				throw new ViewFailedException("The " + ConfigFilename + " of this device has errors. " + e.Message);
			}
			string image = xmlDoc.DocumentElement.GetAttribute("image");
			Stream picture = resources.OpenStream(image);
			if(picture == null) { throw new ViewFailedException("The picture " + image + " is not in the controller's resources"); }
			m_picture.Image = new Bitmap(picture);
			m_picture.Bounds = new Rectangle(0, 0, 240, 240);
		}

		/// <summary>
		/// One row and one cell per control of the controller; the first shift is shown.
		/// </summary>
		public void InitData(Profile profile, Controller controller)
		{
			// InitData can run again, so the old labels are removed before new ones are built.
			foreach(Label cell in m_cells) { m_panel.Controls.Remove(cell); }
			m_cells.Clear();
			// This sets the profile, controller and shift, and fills the shift list, before any
			// row exists. Its ShowCommands finds no cells yet, so the call at the end fills them.
			Event_NewProfileData(new NewProfileDataArgs(profile, controller));

			ControlList controlList = controller.FindChildRecursive(ControlList.StaticTag) as ControlList;
			// Without Initialize the picture keeps its empty bounds and the rows start at x = 8.
			// With the 240-pixel picture they start at x = 248.
			int x = m_picture.Right + 8;
			int y = 8;
			foreach(NodeControl c in controlList.Controls) {
				// The unchecked cast keeps the bit pattern of a negative Hid. The cell's Tag must
				// hold a boxed uint, because ShowCommands unboxes it as exactly uint.
				uint hid = unchecked((uint)c.Hid);
				ViewCell cellData = new ViewCell(hid);
				cellData.InitEvents(m_profileEvents);
				cellData.InitData(profile, controller);
				cellData.parent = m_panel;

				Label name = new Label();
				name.Text = c.Name;
				name.BackColor = SystemColors.Window;
				name.Bounds = new Rectangle(x, y, 120, RowHeight - 4);
				Label cell = new Label();
				cell.Tag = hid;
				cell.BorderStyle = BorderStyle.FixedSingle;
				cell.BackColor = SystemColors.Window;
				// The cell starts at x + 124, which is the 120-pixel name plus a 4-pixel gap.
				cell.Bounds = new Rectangle(x + 124, y, 180, RowHeight - 4);
				cell.MouseDown += delegate(object sender, MouseEventArgs e) { Cell_MouseDown(cell, cellData, e); };
				m_panel.Controls.Add(name);
				m_panel.Controls.Add(cell);
				m_cells.Add(name);
				m_cells.Add(cell);
				// Rows are RowHeight apart and the labels are 4 pixels shorter. The third row sits
				// at y = 8 + 2 * 24 = 56.
				y += RowHeight;
			}
			ShowCommands();
		}

		void IDeviceView.SetId(string id) { base.SetId(id); }
		#endregion

		#region IProfileView Members
		public string ViewName { get { return m_name; } set { m_name = value; } }

		public Icon ViewIcon {
			get {
				if(m_icon != null) { return m_icon; }
				// Each get without a set icon builds a new Icon from the embedded resource.
				return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("ProfileViews.view.ico"));
			}
			set { m_icon = value; }
		}

		void IProfileView.Invalidate() { base.Invalidate(); }
		Size IProfileView.Size { get { return base.Size; } set { base.Size = value; } }
		bool IProfileView.Visible { get { return base.Visible; } set { base.Visible = value; } }
		string IProfileView.Id { get { return base.Id; } }
		#endregion

		#region Event Handlers
		private void Event_NewProfileData(NewProfileDataArgs args)
		{
			m_profile = args.Profile;
			m_controller = args.Controller;
			m_commandList = m_profile.FindChildRecursive(CommandList.StaticTag) as CommandList;
			ShiftList shiftList = m_controller.FindChildRecursive(ShiftList.StaticTag) as ShiftList;
			// With no shifts, m_shift stays null and every cell shows empty.
			m_shift = (shiftList != null && shiftList.NChildren > 0) ? shiftList.GetChild(0) as Shift : null;
			FillShifts();
			ShowCommands();
		}

		private void Event_ShiftStateSelectionChange(ShiftStateSelectionChangeArgs args)
		{
			if(args.ShiftState == null) { return; }
			m_shift = args.ShiftState;
			// Setting SelectedItem from code does not raise SelectionChangeCommitted, so this does
			// not broadcast the change again.
			m_shifts.SelectedItem = m_shift;
			ShowCommands();
		}

		private void Event_ControlDataChange(ControlDataChangeArgs args) { ShowCommands(); }

		private void Event_ShiftStateAdded(ShiftStateAddedArgs args) { FillShifts(); ShowCommands(); }

		private void Event_ShiftStateDeleted(ShiftStateDeletedArgs args) { FillShifts(); ShowCommands(); }

		private void Shifts_SelectionChangeCommitted(object sender, EventArgs e)
		{
			Shift shift = m_shifts.SelectedItem as Shift;
			// The broadcast returns through Event_ShiftStateSelectionChange, which is where
			// m_shift changes.
			if(shift != null && shift != m_shift) { m_profileEvents.ShiftStateSelectionChange.Broadcast(new ShiftStateSelectionChangeArgs(shift)); }
		}

		/// <summary>
		/// A click anywhere but in a cell closes an open editor with OK.
		/// </summary>
		private void Panel_MouseDown(object sender, MouseEventArgs e)
		{
			if(SaiInplaceEdit.InplaceEditManager.Instance.Active) { SaiInplaceEdit.InplaceEditManager.Instance.Close(true); }
		}

		private void Cell_MouseDown(Label cell, ViewCell cellData, MouseEventArgs e)
		{
			// Any open editor is closed with OK first, so a click on another cell never leaves two
			// editors open.
			Panel_MouseDown(cell, e);
			if(e.Button != MouseButtons.Left) { return; }
			// The click is moved into panel coordinates, since cellData.parent is m_panel. For
			// example, a click at (5, 3) in a cell at (256, 32) arrives as (261, 35).
			cellData.MouseClickInCell(new MouseEventArgs(e.Button, e.Clicks, cell.Left + e.X, cell.Top + e.Y, e.Delta));
		}
		#endregion Event Handlers

		private void FillShifts()
		{
			m_shifts.Items.Clear();
			ShiftList shiftList = m_controller.FindChildRecursive(ShiftList.StaticTag) as ShiftList;
			if(shiftList == null) { return; }
			foreach(BraveRia.Base s in shiftList) {
				if(s is Shift) { m_shifts.Items.Add(s); }
			}
			m_shifts.SelectedItem = m_shift;
		}

		/// <summary>
		/// Each cell shows the name of its control's command in the selected shift, empty when the
		/// control is not programmed; the shift selection buttons cannot be programmed.
		/// </summary>
		private void ShowCommands()
		{
			// Events can arrive before InitData, while there is no controller yet.
			if(m_controller == null) { return; }
			List<uint> shiftButtons = SDDataManipulation.GetShiftSelectionButtonList(m_controller.FindChildRecursive(ShiftList.StaticTag) as ShiftList);
			foreach(Label cell in m_cells) {
				// Name labels have no Tag, and only command cells carry a hid.
				if(cell.Tag == null) { continue; }
				uint hid = (uint)cell.Tag;
				// With no list of shift selection buttons, every cell stays enabled.
				cell.Enabled = shiftButtons == null || !shiftButtons.Contains(hid);
				cell.Text = GetCommandName(hid);
			}
		}

		private string GetCommandName(uint hid)
		{
			if(m_commandList == null || m_shift == null) { return string.Empty; }
			ControlProgrammable control = m_shift.FindControl(hid) as ControlProgrammable;
			if(control == null) { return string.Empty; }
			// An unprogrammed control shows the command of its role fallback end point, if it has
			// one.
			if(!control.Programmed && control.RoleFallbackEndPoint != null) { control = control.RoleFallbackEndPoint; }
			if(!control.Programmed) { return string.Empty; }
			Command command = SDDataManipulation.FindCommand(m_commandList, control.Command(1));
			return (command == null) ? string.Empty : command.Name;
		}
	}
}
