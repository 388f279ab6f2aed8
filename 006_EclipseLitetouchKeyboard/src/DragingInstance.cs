/*
 * Keeps one drag state, created lazily under a lock by DragingManager.Instance and shared by all
 * buttons, for moving a ProgramItem between keyboard buttons. Turning Draging on takes the item in
 * Data off its ParentButton, and turning it off adds it to whatever ParentButton holds at that
 * moment.
 */
using System.Windows.Media;

namespace Eclipse_Litetouch_Keyboard {
	public class DragingManager {
		static DragingInstance m_instance;

		public static DragingInstance Instance {
			get {
				lock ( padlock ) {
					if ( m_instance == null ) {
						m_instance = new DragingInstance();
					}
					return m_instance;
				}
			}
		}

		private static readonly object padlock = new object();
	}

	public class DragingInstance {
		private bool m_draging = false;
		private object m_object = null;
		private string m_title = string.Empty;
		private string m_type = string.Empty;
		private ImageSource m_cursor = null;

		public event System.EventHandler DragingChanged;

		public bool Draging {
			get { return m_draging; }
			set {
				// Setting the same value again does nothing, so each transition removes or adds
				// the item at most once and raises DragingChanged only once.
				if ( m_draging == value ) return;
				m_draging = value;

				// Data must hold the item before Draging turns true, or nothing is removed; a drop
				// target reassigns ParentButton before setting false, so the add lands on the new
				// button.
				ProgramItem item = m_object as ProgramItem;
				EclipseKeyboardButton ob = item != null ? item.ParentButton as EclipseKeyboardButton : null;
				if ( ob != null && item != null ) {
					if ( m_draging )
						ob.DeleteProgramItem( item );
					else
						ob.AddProgramItem( item );
				}

				if ( DragingChanged != null )
					DragingChanged( this, new System.EventArgs() );
			}
		}

		public object Data {
			get { return m_object; }
			set { m_object = value; }
		}

		public string Title {
			get { return m_title; }
			set { m_title = value; }
		}

		public string Type {
			get { return m_type; }
			set { m_type = value; }
		}

		public ImageSource DragCursor {
			get {
				ImageSource image = null;
				// While no drag is running this returns null, whatever cursor was stored.
				if ( m_draging )
					image = m_cursor;

				return image;
			}
			set { m_cursor = value; }
		}
	}
}
