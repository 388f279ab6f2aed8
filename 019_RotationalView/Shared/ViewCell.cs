using System;
using System.Drawing;
using System.Windows.Forms;
using AldeRia;
using BraveRia;
using BraveRia.Schema.SD;
using Zalvazo.CustomArgs;
using Zalvazo.Interfaces;
using SaiInplaceEdit;
using Pr0fileEditorForms;

namespace Zalvazo.ViewData
{
	/// <summary>
	/// The data behind a control's hot spots: it follows the profile and the selected shift
	/// state, and a click in the cell opens the editor that fits the control's command. What the
	/// editor returns is written into the profile and broadcast as a data change.
	/// </summary>
	public class ViewCell
	{
		const uint PressBand = 1;	// The band that holds a button's command, as the views read it
		internal const int MinSensitivity = 1;	// The range of the sensitivity sliders
		internal const int MaxSensitivity = 30;

		private uint m_hid;
		private Control m_parent;
		private IProfileEvents m_profileEvents;
		private CommandList m_commandList;
		private ControlList m_controlList;
		private Shift m_shift;

		private ControlProgrammable m_editControl;
		private Point m_at;

		public ViewCell(uint hid)
		{
			m_hid = hid;
		}

		/// <summary>
		/// The control the in-place editors are placed on.
		/// </summary>
		public Control parent { get { return m_parent; } set { m_parent = value; } }

		public void InitEvents(IProfileEvents events)
		{
			m_profileEvents = events;
			m_profileEvents.NewProfileData.Register(Event_NewProfileData);
			m_profileEvents.ShiftStateSelectionChange.Register(Event_ShiftStateSelectionChange);
		}

		/// <summary>
		/// Starts on the first shift of the controller, as the view does.
		/// </summary>
		public void InitData(Profile profile, Controller controller)
		{
			m_commandList = profile.FindChildRecursive(CommandList.StaticTag) as CommandList;
			m_controlList = controller.FindChildRecursive(ControlList.StaticTag) as ControlList;
			ShiftList shiftList = controller.FindChildRecursive(ShiftList.StaticTag) as ShiftList;
			m_shift = (shiftList != null && shiftList.NChildren > 0) ? shiftList.GetChild(0) as Shift : null;
		}

		private void Event_NewProfileData(NewProfileDataArgs args) { InitData(args.Profile, args.Controller); }

		private void Event_ShiftStateSelectionChange(ShiftStateSelectionChangeArgs args) { m_shift = args.ShiftState; }

		/// <summary>
		/// Opens the menu of the control in the current shift at the click. A button, key or hat
		/// offers new key presses, a new macro and a new cycle or timed command, and when programmed
		/// its own command to edit and Unprogrammed; an axis offers its bands, its response curve and
		/// its sensitivity. Each entry opens the editor that fits.
		/// </summary>
		public void MouseClickInCell(MouseEventArgs e)
		{
			if(m_shift == null || m_commandList == null || m_parent == null) { return; }
			m_editControl = m_shift.FindControl(m_hid) as ControlProgrammable;
			if(m_editControl == null) { return; }
			m_at = e.Location;
			Command current = m_editControl.Programmed ? SDDataManipulation.FindCommand(m_commandList, m_editControl.Command(PressBand)) : null;

			ContextMenuStrip menu = new ContextMenuStrip();
			if(m_editControl is ControlAxis) {
				menu.Items.Add(Localize.EditBands, null, delegate { EditBands(); });
				menu.Items.Add(AldeRiaRes.Resource.Manager.GetString("title_envelope"), null, delegate { EditEnvelope(); });
				menu.Items.Add(Localize.Sensitivity, null, delegate { m_parent.BeginInvoke(new MethodInvoker(EditSensitivity)); });	// the slider captures the mouse once the menu has let it go
			} else {
				menu.Items.Add(Localize.CommandNewKeyPresses, null, delegate { Edit(null); });
				menu.Items.Add(Localize.CommandNewMacro, null, delegate {
					ActionCommandDialog macro = new ActionCommandDialog(TemplateName());
					ShowDialog(macro, delegate { Apply(macro.Command); });
				});
				ToolStripMenuItem advanced = new ToolStripMenuItem(Localize.CommandNewAdvanced);
				advanced.DropDownItems.Add(AldeRiaRes.Resource.Manager.GetString("title_cyclecommand"), null, delegate {
					CycleCommandDialog cycle = new CycleCommandDialog();
					cycle.CommandList = m_commandList;
					ShowDialog(cycle, delegate { Apply(cycle.Command); });
				});
				advanced.DropDownItems.Add(AldeRiaRes.Resource.Manager.GetString("title_temporalcommand"), null, delegate { EditTemporal(CommandTemporal.CreateNode(null)); });
				menu.Items.Add(advanced);
				if(current != null) {
					menu.Items.Add(new ToolStripSeparator());
					menu.Items.Add(current.Name, null, delegate { Edit(current); });
					menu.Items.Add(Localize.Unprogrammed, null, delegate { Unprogram(); });
				}
			}
			menu.Show(m_parent, e.Location);
		}

		private string TemplateName()
		{
			ControlProgrammable template = ControlProgrammable.FindProgrammableControl(m_hid, m_controlList);
			return (template != null) ? template.Name : string.Empty;
		}

		/// <summary>
		/// A command of a button, key or hat: a timed one in its dialog, a cycle, a key or macro
		/// command, or new key presses (null) in place.
		/// </summary>
		private void Edit(Command current)
		{
			if(current is CommandTemporal) {
				EditTemporal((CommandTemporal)current);
				return;
			}

			Control editor;
			if(current is CommandCycle) {
				CycleCommandEditor cycle = new CycleCommandEditor();
				cycle.CommandList = m_commandList;
				cycle.ShowButtons = true;
				cycle.NameHeight = 20;
				cycle.Command = (CommandCycle)current;
				cycle.InplaceFinished += Editor_InplaceFinished;
				editor = cycle;
			} else {
				CommandAction command = current as CommandAction;
				if(command == null) {
					command = CommandAction.CreateNode(null);
					command.Name = TemplateName();
				}
				ActionCommandEditor action = new ActionCommandEditor();
				action.ShowName = true;
				action.Command = command;
				action.InplaceFinished += Editor_InplaceFinished;
				editor = action;
			}
			Open(editor);
		}

		private void EditTemporal(CommandTemporal command)
		{
			TemporalCommandDialog dialog = new TemporalCommandDialog();
			dialog.CommandList = m_commandList;
			dialog.Command = command;
			ShowDialog(dialog, delegate { Apply(dialog.Command); });
		}

		private void EditBands()
		{
			BandedEditor banded = new BandedEditor();
			banded.AssignmentControl = m_editControl;
			banded.TemplateControl = ControlProgrammable.FindProgrammableControl(m_hid, m_controlList);
			banded.Commandlist = m_commandList;
			banded.CellHeight = 70;	// the header row above the bands holds the toolbar, 25 high and 39 down in the designer, lower once scaled to the font
			Bands bands = m_editControl.FindChild(Bands.StaticTag) as Bands;
			banded.Bands = (bands == null) ? null : bands.CloneNoSave(null) as Bands;
			banded.InplaceFinished += Editor_InplaceFinished;
			Open(banded);
		}

		/// <summary>
		/// The axis's response curve on a copy of its envelope, a new one when it has none.
		/// </summary>
		private void EditEnvelope()
		{
			Envelope envelope = m_editControl.FindChild(Envelope.StaticTag) as Envelope;
			EnvelopeDialog dialog = new EnvelopeDialog();
			dialog.Envelope = (envelope == null) ? Envelope.CreateNode(null) : envelope.Clone(null) as Envelope;
			ShowDialog(dialog, delegate { Replace(dialog.Envelope, Envelope.StaticTag); });
		}

		/// <summary>
		/// The slider that fits the sensitivity node the axis holds: a mouse's X and Y together, a
		/// directional one, or the axis's own, made when it has none.
		/// </summary>
		private void EditSensitivity()
		{
			SensitivityNode node = null;
			foreach(Base b in m_editControl) {
				if(b is SensitivityNode) { node = (SensitivityNode)b; }
			}
			if(node == null) { node = SensitivityNode.CreateNode(null); }
			SensitivityNode[] nodes = { node };
			EventHandler<AldeRia.Utils.InplaceEditFinishedEventArgs> finished = delegate(object sender, AldeRia.Utils.InplaceEditFinishedEventArgs e) { Slider_Finished(e.Oked, nodes); };
			// 290 pixels: ten to each step of the range; the mouse's slider has three rows of handles.
			Control slider;
			if(node is MouseX || node is MouseY) {
				MousePointer mouse = new MousePointer(m_shift);
				nodes = new SensitivityNode[] { mouse.X, mouse.Y };
				MouseSlider mouseSlider = new MouseSlider(m_parent, Place(new Size(290, 32)), mouse, 0, SystemBrushes.Window);
				mouseSlider.InplaceFinished += finished;
				slider = mouseSlider;
			} else if(node is Directional) {
				DirectionalSensitivitySlider directional = new DirectionalSensitivitySlider(m_parent, Place(new Size(290, 20)), MinSensitivity, MaxSensitivity, (Directional)node, SystemBrushes.Window);
				directional.InplaceFinished += finished;
				slider = directional;
			} else {
				AxisSensitivitySlider axis = new AxisSensitivitySlider(m_parent, Place(new Size(290, 20)), MinSensitivity, MaxSensitivity, node, SystemBrushes.Window);
				axis.InplaceFinished += finished;
				slider = axis;
			}
			slider.BringToFront();
		}

		private void Slider_Finished(bool ok, SensitivityNode[] nodes)
		{
			if(!ok) { return; }
			foreach(SensitivityNode node in nodes) {
				if(node.Parent == null) { node.Parent = m_editControl; }
				node.UpSaveFlag(true);
			}
			Broadcast();
		}

		/// <summary>
		/// Takes the command off the control: it is no longer programmed in this shift.
		/// </summary>
		private void Unprogram()
		{
			m_editControl.RoleType = PersistRole.EnumRoleType.Virtual;
			m_editControl.UpSaveFlag(true);
			Broadcast();
		}

		/// <summary>
		/// A modal dialog over the view; OK takes its result into the profile.
		/// </summary>
		private void ShowDialog(Form dialog, MethodInvoker ok)
		{
			if(dialog.ShowDialog(m_parent) == DialogResult.OK) { ok(); }
			dialog.Dispose();
		}

		/// <summary>
		/// An in-place editor at the click, kept inside the parent.
		/// </summary>
		private void Open(Control editor)
		{
			editor.Bounds = Place(new Size(320, 110));
			InplaceEditManager.Instance.Open(m_parent, editor, Editor_Closed);
		}

		private Rectangle Place(Size size)
		{
			size.Width = Math.Min(size.Width, m_parent.ClientSize.Width);
			return new Rectangle(Math.Max(0, Math.Min(m_at.X, m_parent.ClientSize.Width - size.Width)), Math.Max(0, Math.Min(m_at.Y, m_parent.ClientSize.Height - size.Height)), size.Width, size.Height);
		}

		private void Editor_InplaceFinished(object sender, AldeRia.Utils.InplaceEditFinishedEventArgs e)
		{
			InplaceEditManager.Instance.Close(e.Oked);
		}

		/// <summary>
		/// Called by the edit manager when the editor closes, with OK or Cancel.
		/// </summary>
		private void Editor_Closed(Control editor, bool ok)
		{
			if(!ok) { return; }
			BandedEditor banded = editor as BandedEditor;
			if(banded != null) {
				Replace(banded.Bands, Bands.StaticTag);
				return;
			}
			ActionCommandEditor action = editor as ActionCommandEditor;
			if(action != null) { Apply(action.Command); }
			CycleCommandEditor cycle = editor as CycleCommandEditor;
			if(cycle != null) { Apply(cycle.Command); }
		}

		/// <summary>
		/// Puts a node in place of the control's child with its tag, marks it for saving and
		/// broadcasts the change.
		/// </summary>
		private void Replace(Base node, string tag)
		{
			Base old = m_editControl.FindChild(tag);
			if(old != null) { old.Parent = null; }
			node.Parent = m_editControl;
			node.UpSaveFlag(true);
			Broadcast();
		}

		/// <summary>
		/// Puts the command into the profile's command list and on the control's press band, marks
		/// both for saving and broadcasts the change.
		/// </summary>
		private void Apply(Command command)
		{
			if(command.Guid == Guid.Empty) { command.Guid = Guid.NewGuid(); }
			if(command.Parent != m_commandList) { command.Parent = m_commandList; }
			command.UpSaveFlag(true);

			Bands bands = m_editControl.FindChild(Bands.StaticTag) as Bands;
			if(bands == null) { bands = Bands.CreateNode(m_editControl); }
			Band press = null;
			foreach(Base b in bands) {
				Band band = b as Band;
				if(band != null && band.Value == PressBand) { press = band; }
			}
			if(press == null) {
				press = Band.CreateNode(bands);
				press.Value = PressBand;
			}
			press.Command = command.Guid;
			press.UpSaveFlag(true);
			if(!m_editControl.Programmed) { m_editControl.RoleType = PersistRole.EnumRoleType.Button; }
			Broadcast();
		}

		private void Broadcast()
		{
			if(m_profileEvents != null) {
				m_profileEvents.ControlDataChange.Broadcast(new ControlDataChangeArgs(m_editControl));
				m_profileEvents.ControlDataChange.Broadcast(new ControlDataChangeArgs(m_commandList));
			}
		}
	}
}
