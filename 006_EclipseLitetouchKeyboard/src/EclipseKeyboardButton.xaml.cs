/*
 * A keyboard button control that keeps up to 24 ProgramItems, shows them in an optional display
 * panel, and stores each one as a StringAction under the ActionBlock of the CommandAction bound to
 * its ControlButton. InitButton supplies the profile objects and reloads saved items; drops, adds
 * and deletes then keep the list, the panel and the profile tree in step and broadcast the
 * changes. While ParentPanelType is NOT_SET, drops, adds and deletes do nothing.
 */
namespace Eclipse_Litetouch_Keyboard {
using global::Eclipse_Litetouch_Keyboard;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zalvazo.CustomArgs;
using Zalvazo.Interfaces;
using BraveRia;
using BraveRia.Schema.SD;

	public partial class EclipseKeyboardButton : UserControl {
		public event System.EventHandler Selected;
		public event System.EventHandler ProgrammingSelected;

		/// <summary>
		/// Once 24 items are held, AddProgramItem ignores further items, including items loaded
		/// from the profile.
		/// </summary>
		const int MaxProgrammingItems = 24;
		private List<ProgramItem> m_programming;
		private ProgramItem __selectedProgramItem;
		private Panel m_displayPanel = null;
		private IProfileEvents m_profileEvents = null;
		private EclipsePanelType m_type = EclipsePanelType.NOT_SET;

		protected ControlButton m_controlButton = null;
		protected CommandList m_commandList = null;
		protected CommandAction m_command = null;
		protected Shift m_shift = null;

		public uint HidId {
			get {
				if ( m_controlButton != null )
					return m_controlButton.Hid;
				return 0;
			}
		}

		public EclipsePanelType ParentPanelType {
			get { return m_type; }
			set { m_type = value; }
		}

		public ProgramItem SelectedProgramItem {
			get { return __selectedProgramItem; }
			// Null is always accepted; an item not in m_programming is ignored and no indicator is
			// updated. Setting null while items exist makes UpdateProgrammedIndicator select
			// m_programming[0].
			set {
				if ( value == null ) __selectedProgramItem = value;
				else
				if ( m_programming.Contains(value) )
					__selectedProgramItem = value;
				else
					return;
				UpdateProgrammedIndicator();
				UpdateSelectedItemIndicator();
			}
		}

		public Panel DisplayPanel {
			// Write-only: the panel's children are replaced by the current items in list order,
			// and each item's RenderTransform is cleared.
			set {
				m_displayPanel = value;
				if ( m_displayPanel != null ) {
					m_displayPanel.Children.Clear();
					foreach ( ProgramItem i in m_programming ) {
						i.RenderTransform = null;
						m_displayPanel.Children.Add( i );
					}
				}
			}
		}

		public EclipseKeyboardButton() {
			// Required to initialize variables
			InitializeComponent();

			m_programming = new List<ProgramItem>();
		}

		public void InitButton( IProfileEvents events, ControlButton button, CommandList commandList, Shift shift ) {
			m_programming.Clear();
			SelectedProgramItem = null;

			UpdateProgrammedIndicator();
			if ( m_displayPanel != null )
				m_displayPanel.Children.Clear();

			m_profileEvents = events;
			m_controlButton = button;
			m_commandList = commandList;
			m_shift = shift;

			// Band 1's command Guid is looked up in m_commandList, then in the current seed. A
			// seed command whose parent is not m_commandList is replaced by a copy under
			// m_commandList with a new Guid.
			Guid assignedGuid = Helpers.AssignedGuid( m_controlButton, 1 );
			if ( assignedGuid != System.Guid.Empty ) {
				m_command = Helpers.FindCommand( assignedGuid, m_commandList ) as CommandAction;
				if ( m_command != null && m_command.Parent != m_commandList && Helpers.IsSeedCommand( assignedGuid ) ) {
					m_command = Helpers.CopySeedCommand( m_command, m_commandList );
				}
			}
			// ParentPanelType must be set before this call, because AddProgramItem returns at once
			// while it is NOT_SET.
			LoadProgrammingItems();
		}

		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
			ProgrammedIndicator.MouseDown += new MouseButtonEventHandler( ProgrammedIndicator_MouseDown );
		}

		void ProgrammedIndicator_MouseDown( object sender, MouseButtonEventArgs e ) {
			// A left press on the indicator starts dragging the selected item, unless a drag is
			// already running.
			if ( e.LeftButton == MouseButtonState.Pressed ) {
				if ( SelectedProgramItem != null ) {
					if ( !DragingManager.Instance.Draging ) {
						SelectedProgramItem.StartDraggingMe();
						e.Handled = true;
					}
				}
			}
		}

		private void SelectMe() {
			if ( Selected != null )
				Selected( this, new System.EventArgs() );
		}

		private void LoadProgrammingItems() {
			if ( m_command == null )
				return;
			// Only a button flagged Programmed loads items.
			if ( !m_controlButton.Programmed )
				return;
			ActionBlock actBlock = m_command.FindChildRecursive( ActionBlock.StaticTag ) as ActionBlock;
			if ( actBlock == null )
				return;

			foreach ( Base child in actBlock ) {
				StringAction progAction = child as StringAction;
				if ( progAction == null )
					continue;

				ProgramItem item = new ProgramItem();
				item.SetProgramming( progAction.Value );
				// A preset ProfileNode makes AddProgramItem skip creating another StringAction for
				// this item.
				item.ProfileNode = progAction;
				AddProgramItem( item );
			}
		}

		public void UserControl_Drop( object sender, DragEventArgs e ) {
			if ( m_type == EclipsePanelType.NOT_SET )
				return;
			SelectMe();

			List<string> strings = DropHelpers.GetDropStrings( e );

			ProgramItem item = new ProgramItem();
			// A new item is made only after SetProgramming accepts a string, so a rejected string
			// leaves the same item for the next one: of "x" and "y" with only "y" accepted, one
			// item results.
			foreach ( string s in strings ) {
				if ( item.SetProgramming( s ) ) {
					AddProgramItem( item );
					item = new ProgramItem();
				}
			}
			e.Handled = true;
		}

		public bool DeleteProgramItem( ProgramItem item ) {
			bool bResult = false;

			if ( m_type == EclipsePanelType.NOT_SET )
				return false;

			if ( m_programming != null ) {
				if ( m_programming.Contains( item ) ) {
					m_programming.Remove( item );
					if ( __selectedProgramItem == item )
						SelectedProgramItem = null;
					bResult = true;
				}
			}

			if ( m_displayPanel != null ) {
				if ( m_displayPanel.Children.Contains( item ) ) {
					m_displayPanel.Children.Remove( item );
					bResult = true;
				}

				if ( SelectedProgramItem == null ) {
					if ( m_displayPanel.Children.Count > 0 )
						SelectedProgramItem = m_displayPanel.Children[ 0 ] as ProgramItem;
				}
			}

			UpdateProgrammedIndicator();

			// With the node detached and ProfileNode cleared, a later AddProgramItem, such as the
			// one at the end of a drag, builds a new StringAction under that button's command.
			if ( item.ProfileNode != null ) {
				item.ProfileNode.Parent = null;
				item.ProfileNode.Save = false;
				item.ProfileNode = null;
			}

			if ( m_command != null ) {
				ActionBlock actBlock = m_command.FindChildRecursive( ActionBlock.StaticTag ) as ActionBlock;
				if ( actBlock != null ) {
					// Once no actions are left, the block, the command and the button stop being
					// saved, and the button goes back to the VIRTUAL role.
					if ( actBlock.NChildren == 0 ) {
						actBlock.Save = false;
						m_command.Save = false;
						m_controlButton.Save = false;
						m_controlButton.RoleType = PersistRole.EnumRoleType.VIRTUAL;
					}

					if ( m_profileEvents != null )
						m_profileEvents.ControlDataChange.Broadcast( new ControlDataChangeArgs( m_commandList ) );
				}
			}

			return bResult;
		}

		public void AddProgramItem( ProgramItem item ) {
			if ( m_type == EclipsePanelType.NOT_SET )
				return;

			if ( m_programming.Count >= MaxProgrammingItems )
				return;

			// DragingInstance uses ParentButton to find the button to remove this item from when a
			// drag starts.
			item.ParentButton = this;
			m_programming.Add( item );
			if ( m_displayPanel != null )
				m_displayPanel.Children.Add( item );

			SelectedProgramItem = item;
			UpdateProgrammedIndicator();

			// Only an item without a ProfileNode gets a StringAction. On a button with no command,
			// this first creates a CommandAction with a new Guid, named after the control.
			if ( item.ProfileNode == null ) {
				if ( m_command == null ) {
					m_command = new CommandAction( m_commandList );
					m_command.Guid = System.Guid.NewGuid();
					m_command.Name = this.Name;

					m_profileEvents.ControlDataChange.Broadcast( new ControlDataChangeArgs( m_shift ) );
				}

				if ( m_command != null && m_commandList != null ) {
					ActionBlock actBlock = m_command.FindChildRecursive( ActionBlock.StaticTag ) as ActionBlock;
					if ( actBlock == null )
						actBlock = new ActionBlock( m_command );
					// Each item becomes its own StringAction with Time 200 and target PC, and the
					// block plays them SIMULTANEOUS.
					actBlock.PlaybackType = ActionBlock.EnumPlaybackType.SIMULTANEOUS;

					StringAction progLine = StringAction.CreateNode( actBlock );
					progLine.Value = item.Programming;
					progLine.Time = 200;
					item.ProfileNode = progLine;

					progLine.Target = StringAction.TargetType.PC;

					// The node and all its ancestors are marked for saving, and then the command's
					// Guid is bound to band 1 of the button.
					Helpers.EnsureSave( progLine );
					Helpers.AssignButtonCommand( m_controlButton, m_command.Guid );
					Helpers.EnsureSave( m_controlButton );
				}

				if ( m_profileEvents != null ) {
					m_profileEvents.ControlDataChange.Broadcast( new ControlDataChangeArgs( m_controlButton ) );
					m_profileEvents.ControlDataChange.Broadcast( new ControlDataChangeArgs( m_commandList ) );
				}
			}
		}

		public void UpdateProgrammedIndicator() {
			if ( m_programming == null )
				ProgrammedIndicator.Source = null;
			else if ( m_programming.Count < 1 )
				ProgrammedIndicator.Source = null;
			else {
				// With items but no selection, the first item is selected; the setter calls this
				// method again, and that call shows the item's icon.
				if ( SelectedProgramItem == null )
					SelectedProgramItem = m_programming[ 0 ];
				else
					ProgrammedIndicator.Source = SelectedProgramItem.ProgramIconAsImage.Source;
			}
		}

		public void UpdateSelectedItemIndicator() {
			if ( ProgrammingSelected != null )
				ProgrammingSelected( this, new System.EventArgs() );
		}

		private void Button_Click(object sender, RoutedEventArgs e) {
			SelectMe();
		}

		private void UserControl_DragEnter(object sender, DragEventArgs e) {
			if ( m_type == EclipsePanelType.NOT_SET )
				return;

			// Only file drops show the Copy effect.
			if ( e.Data.GetDataPresent( System.Windows.DataFormats.FileDrop ) ) {
				e.Effects = DragDropEffects.Copy;
			} else e.Effects = DragDropEffects.None;
		}

		private void LayoutRoot_PreviewMouseLeftButtonUp( object sender, System.Windows.Input.MouseButtonEventArgs e ) {
			if ( m_type == EclipsePanelType.NOT_SET )
				return;

			if ( DragingManager.Instance.Draging ) {
				ProgramItem item = DragingManager.Instance.Data as ProgramItem;
				if ( item == null ) return;
				// Releasing over the item's own button returns here with the drag still on.
				if ( item.ParentButton.Equals( this ) ) return;

				item.ParentButton = this;
				DragingManager.Instance.Draging = false;
			}
		}

		internal void RunProgramming() {
			foreach ( ProgramItem item in m_programming ) {
				item.Run();
			}
		}
	}
}
