using System;
using System.Drawing;
using System.Windows.Forms;
using AldeRia;
using BraveRia;
using BraveRia.Schema.SD;
using Zalvazo.CustomArgs;
using Zalvazo.Interfaces;
using SaiInplaceEdit;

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

		private uint m_hid;
		private Control m_parent;
		private IProfileEvents m_profileEvents;
		private CommandList m_commandList;
		private ControlList m_controlList;
		private Shift m_shift;

		private ControlProgrammable m_editControl;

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
		/// Opens the editor for the control in the current shift: an axis's bands, a cycle and a
		/// key or macro command (or a new one) in place, a temporal command in its dialog.
		/// </summary>
		public void MouseClickInCell(MouseEventArgs e)
		{
			if(m_shift == null || m_commandList == null || m_parent == null) { return; }
			m_editControl = m_shift.FindControl(m_hid) as ControlProgrammable;
			if(m_editControl == null) { return; }
			ControlProgrammable template = ControlProgrammable.FindProgrammableControl(m_hid, m_controlList);
			bool axis = m_editControl.RoleType == PersistRole.EnumRoleType.Axis;
			Command current = m_editControl.Programmed ? SDDataManipulation.FindCommand(m_commandList, m_editControl.Command(PressBand)) : null;

			if(!axis && current is CommandTemporal) {
				TemporalCommandDialog dialog = new TemporalCommandDialog();
				dialog.CommandList = m_commandList;
				dialog.Command = (CommandTemporal)current;
				if(dialog.ShowDialog(m_parent) == DialogResult.OK) { Apply(dialog.Command); }
				dialog.Dispose();
				return;
			}

			Control editor;
			if(axis) {
				BandedEditor banded = new BandedEditor();
				banded.AssignmentControl = m_editControl;
				banded.TemplateControl = template;
				banded.Commandlist = m_commandList;
				banded.CellHeight = 65;	// the header row above the bands holds the toolbar, which its designer puts 39 down
				Bands bands = m_editControl.FindChild(Bands.StaticTag) as Bands;
				banded.Bands = (bands == null) ? null : bands.CloneNoSave(null) as Bands;
				banded.InplaceFinished += Editor_InplaceFinished;
				editor = banded;
			} else if(current is CommandCycle) {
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
					command.Name = (template != null) ? template.Name : string.Empty;
				}
				ActionCommandEditor action = new ActionCommandEditor();
				action.ShowName = true;
				action.Command = command;
				action.InplaceFinished += Editor_InplaceFinished;
				editor = action;
			}

			Size size = new Size(Math.Min(320, m_parent.ClientSize.Width), 110);
			editor.Bounds = new Rectangle(Math.Max(0, Math.Min(e.X, m_parent.ClientSize.Width - size.Width)), Math.Max(0, Math.Min(e.Y, m_parent.ClientSize.Height - size.Height)), size.Width, size.Height);
			InplaceEditManager.Instance.Open(m_parent, editor, Editor_Closed);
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
				Bands old = m_editControl.FindChild(Bands.StaticTag) as Bands;
				if(old != null) { old.Parent = null; }
				Bands bands = banded.Bands;
				bands.Parent = m_editControl;
				bands.UpSaveFlag(true);
				Broadcast();
				return;
			}
			ActionCommandEditor action = editor as ActionCommandEditor;
			if(action != null) { Apply(action.Command); }
			CycleCommandEditor cycle = editor as CycleCommandEditor;
			if(cycle != null) { Apply(cycle.Command); }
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
