/*
 * Edits an ordered list of commands as a horizontal strip of labeled items with a blinking
 * insertion caret; LoadData fills it from a CommandCycle and SaveData writes it back.
 * CalculateItemRects lays the items out left to right from x = 0 and sets the external scrollbar's
 * range, and painting, hit testing and caret placement all subtract the scrollbar value from those
 * layout rectangles. Left clicks either select items, with Control toggling and Shift extending,
 * or move the caret into a gap between items. The right-click menu cuts, copies and pastes through
 * the clipboard under a custom format, deletes items, and inserts a "do nothing" entry or any
 * CommandAction from the CommandList at the caret. A thread started when the control is created
 * posts caret blinks to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Threading;

using BraveRia;
using BraveRia.Schema.SD;

namespace AldeRia.Impl {
	class CycleCommandControl : UserControl {
		/// <summary>
		/// Pixel width of the caret; also the width of the edge zones that HitTest treats as gaps,
		/// and the padding added past the last item in the scroll maximum.
		/// </summary>
		int m_caretwidth = 4;

		/// <summary>
		/// Ranges from 0 to m_items.Count: n puts the caret before item n, and Count puts it after
		/// the last item.
		/// </summary>
		int m_caretindex = 0;
		CommandList m_commands = CommandList.CreateNode (null);
		List<CycleItem> m_items = new List<CycleItem> ();

		/// <summary>
		/// True while the caret is the active insertion point; it is cleared when an item is
		/// clicked or everything is selected, and the caret is drawn and blinked only while it is
		/// true.
		/// </summary>
		bool m_inputfocus = true;
		/// <summary>
		/// Tracks Control and Shift from OnKeyDown and OnKeyUp so that OnMouseDown can choose the
		/// selection mode.
		/// </summary>
		ModifierKeyState m_keystate = new ModifierKeyState ();
		Brush m_background = SystemBrushes.Window;
		String m_donothing = "< Do Nothing >";

		CommandArtist m_artist;
		ScrollBar m_scrollbar;
		Thread m_caretthread;

		/// <summary>
		/// Flipped by BlinkCaret on every tick; OnPaint draws the caret only in the visible phase.
		/// </summary>
		bool m_caretVisible = false;

		/// <summary>
		/// Shared by the static DrawData, which draws without an instance.
		/// </summary>
		static CommandArtist m_staticartist = new CommandArtist ();

		/// <summary>
		/// Set by paste, delete and insert, and cleared by LoadData.
		/// </summary>
		bool m_dirty = false;

		System.ComponentModel.IContainer components;

		public CycleCommandControl ()
		{
			InitializeComponent ();

			SetStyle (ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);

			m_artist = new CommandArtist ();

			// Must run after InitializeComponent, which creates m_contextmenu.
			BuildContextMenu ();
		}

		public static string ClipboardDataFormat {
			get {
				// Key shared by copy, paste and the paste-enable check in ShowContextMenu.
				return "AldeRia:CommandCycle:List<CycleClipboard>";
			}
		}

		/// <summary>
		/// Draws a cycle in one row starting at rectangle.Left, with each item measured at the
		/// rectangle's height and placed right after the previous one, without scrolling or
		/// selection.
		/// </summary>
		public static void DrawData (Graphics graphics, Rectangle rectangle, CommandCycle command, CommandList commands, Brush background, String donothing)
		{
			graphics.FillRectangle (background, rectangle);
			int curx = rectangle.Left;

			String name;
			Rectangle rect;
			foreach (Cycle cycle in command) {
				name = CommandArtist.GetCommandName (cycle.Command, commands, donothing);

				rect = m_staticartist.MeasureItem (name, rectangle.Height);
				rect.Offset (curx, rectangle.Top);

				// Advances the pen; items 40 and 60 wide land at Left and Left + 40.
				curx += rect.Width;

				m_staticartist.DrawItem (graphics, name, rect, false);
			}
		}

		public void LoadData (CommandCycle cmd)
		{
			m_items.Clear ();

			foreach (Cycle cycle in cmd) {
				m_items.Add (new CycleItem (cycle.Command, m_commands, m_donothing));
			}

			// Parks the caret after the last item, so that new insertions append.
			m_caretindex = m_items.Count;

			m_dirty = false;

			CalculateItemRects ();

			Invalidate ();
		}

		public void SaveData (CommandCycle command)
		{
			// delete all existing cycle entries
			List<Base> cycletemp = new List<Base> ();
			// The children are copied into a list first, so the loop over command does not run
			// while they are being detached.
			foreach (Base b in command) {
				cycletemp.Add (b);
			}

			foreach (Base b in cycletemp) {
				b.Parent = null;
			}

			// add our cycle entries
			foreach (CycleItem ci in m_items) {
				// Each item builds its cycle under command in strip order.
				ci.CreateCycle (command);
			}
		}


		public CommandList CommandList {
			set {
				m_commands = value;
			}
			get {
				return m_commands;
			}
		}

		public String DoNothingName {
			set {
				m_donothing = value;
				Invalidate ();
			}
			get {
				return m_donothing;
			}
		}

		public bool Dirty {
			get {
				return m_dirty;
			}
		}

		public ScrollBar ScrollBar {
			set {
				m_scrollbar = value;
				// Each change in the scroll value repaints the whole client area with the new
				// horizontal offset.
				m_scrollbar.ValueChanged += new EventHandler (ScrollbarValueChanged);
			}
		}

		public Brush BackgroundBrush {
			set {
				m_background = value;
				Invalidate ();
			}
			get {
				return m_background;
			}
		}

		protected override void OnCreateControl ()
		{
			// The caret thread loops only while the control is Visible and Created, so it is
			// started here.
			CreateCaretThread ();

			base.OnCreateControl ();
		}

		protected override void OnGotFocus (EventArgs e)
		{
			// Focus changes the item drawing state and whether the caret shows, so everything is
			// repainted.
			Invalidate ();

			base.OnGotFocus (e);
		}

		protected override void OnLostFocus (EventArgs e)
		{
			Invalidate ();

			base.OnLostFocus (e);
		}

		protected override void OnPaint (PaintEventArgs e)
		{
			Graphics graphics = e.Graphics;

			graphics.FillRectangle (m_background, ClientRectangle);

			// Layout rectangles start at x = 0, so the scroll value shifts them left into view.
			int scrollvalue = GetScrollValue ();

			m_artist.RestartDrawing (Focused);
			Rectangle rect;
			foreach (CycleItem item in m_items) {
				rect = item.Rectangle;
				rect.Offset (-scrollvalue, 0);

				m_artist.DrawItem (graphics, item.Name, rect, item.Selected);
			}

			if (m_caretVisible && m_inputfocus && Focused) {
				int caretx = GetCaretX () - scrollvalue;

				// The caret is inset vertically by the caret width; a height of 30 gives a line
				// from y 4 to y 26.
				graphics.DrawLine (SystemPens.WindowText, caretx, m_caretwidth, caretx, ClientRectangle.Bottom - m_caretwidth);
			}
		}

		protected override void OnKeyDown (KeyEventArgs e)
		{
			m_keystate.OnKeyDown (e);
		}

		protected override void OnKeyUp (KeyEventArgs e)
		{
			m_keystate.OnKeyUp (e);
		}

		protected override void OnMouseDown (MouseEventArgs e)
		{
			// Focus makes later key events update m_keystate and lets OnPaint's Focused check
			// pass.
			Focus ();

			if (e.Button == MouseButtons.Left) {
				bool hititem = false;

				int offset = GetScrollValue ();

				// Returns an item index when hititem is true, otherwise a caret slot from 0 to
				// Count.
				int itemindex = HitTest (e.Location, out hititem);

				if (hititem) {
					// Clicking an item stops caret blinking, and the 3-pixel strip around the
					// caret is repainted to erase it.
					m_inputfocus = false;

					// undraw the caret
					Rectangle caretrect = new Rectangle (GetCaretX () - 1 - offset, ClientRectangle.Top, 3, ClientRectangle.Height);
					Invalidate (caretrect);

					if (m_keystate.Control) {
						// toggle the item boundary
						m_items[itemindex].Selected = !m_items[itemindex].Selected;

						Rectangle rect = m_items[itemindex].Rectangle;
						rect.Offset (-offset, 0);

						Invalidate (rect);
					} else if (m_keystate.Shift) {
						int first, last;
						// Shift extends the selected span to the clicked item and fills everything
						// between: with 2..3 selected, clicking 6 selects 2..6 and clicking 0
						// selects 0..3.
						bool sel = GetSelectedItemBounds (out first, out last);

						if (sel) {
							first = Math.Min (first, itemindex);
							last = Math.Max (last, itemindex);

							for (int i = first; i <= last; i++) {
								m_items[i].Selected = true;

								Rectangle rect = m_items[i].Rectangle;
								rect.Offset (-offset, 0);

								Invalidate (rect);
							}
						} else {
							// With nothing selected yet, Shift selects only the clicked item.
							m_items[itemindex].Selected = true;

							Rectangle rect = m_items[itemindex].Rectangle;
							rect.Offset (-offset, 0);

							Invalidate (rect);
						}
					} else {
						// A plain click clears the selection, repainting only the items that were
						// selected, then selects the clicked item.
						foreach (CycleItem item in m_items) {
							if (item.Selected) {
								Rectangle rect = item.Rectangle;
								rect.Offset (-offset, 0);

								Invalidate (rect);
							}

							item.Selected = false;
						}

						m_items[itemindex].Selected = true;

						Rectangle rect1 = m_items[itemindex].Rectangle;
						rect1.Offset (-offset, 0);
						Invalidate (rect1);
					}
				} else {
					// click on in-between-item area

					foreach (CycleItem item in m_items) {
						if (item.Selected) {
							Rectangle rect = item.Rectangle;
							rect.Offset (-offset, 0);

							Invalidate (rect);
						}

						item.Selected = false;
					}

					// undraw the caret
					Rectangle caretrect = new Rectangle (GetCaretX () - 1 - offset, ClientRectangle.Top, 3, ClientRectangle.Height);
					Invalidate (caretrect);

					// The old and new caret strips are both invalidated, so the caret moves
					// without a full repaint.
					m_caretindex = itemindex;
					m_inputfocus = true;

					Focus ();

					caretrect = new Rectangle (GetCaretX () - 1 - offset, ClientRectangle.Top, 3, ClientRectangle.Height);
					Invalidate (caretrect);
				}
			}

			base.OnMouseDown (e);
		}

		protected override void OnMouseUp (MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right) {
				// The menu opens on release of the right button, at the pointer.
				ShowContextMenu (e.Location);
			}

			base.OnMouseUp (e);
		}

		protected override void OnSizeChanged (EventArgs e)
		{
			base.OnSizeChanged (e);

			// force a recalc of all item Rectangles when the
			// x dimension changes, else the scrollbar range is wrong

			int width = CalculateItemRects () + m_caretwidth;

			// When the control is wider than the content plus caret padding, scrolling is reset to
			// 0 so that the content is not left shifted.
			if (Size.Width > width) {
				// reset the scrollbar value to 0 to ensure proper looks
				SetScrollValue (0);
			}
		}

		ContextMenuStrip m_contextmenu;

		void BuildContextMenu ()
		{
			ToolStripItemCollection items = m_contextmenu.Items;

			// ShowContextMenu addresses these entries by index 0 to 9 and treats every entry from
			// index 10 on as a rebuilt command entry, so their order and count must stay in step
			// with it.
			ToolStripItem[] temp = new ToolStripItem[] {
                new ToolStripMenuItem (AldeRiaRes.Resource.Manager.GetString("menu_cut"), Properties.Icons.Cut.ToBitmap(), new EventHandler (OnMenuCut)),
                new ToolStripMenuItem (AldeRiaRes.Resource.Manager.GetString("menu_copy"), Properties.Icons.Copy.ToBitmap(), new EventHandler (OnMenuCopy)),
                new ToolStripMenuItem (AldeRiaRes.Resource.Manager.GetString("menu_paste"), Properties.Icons.Paste.ToBitmap(), new EventHandler (OnMenuPaste)),
                new ToolStripSeparator (),
                new ToolStripMenuItem (AldeRiaRes.Resource.Manager.GetString("menu_delete"), Properties.Icons.Delete.ToBitmap(), new EventHandler (OnMenuDelete)),
                new ToolStripMenuItem (AldeRiaRes.Resource.Manager.GetString("menu_deleteall"), null, new EventHandler (OnMenuDeleteAll)),
                new ToolStripMenuItem (AldeRiaRes.Resource.Manager.GetString("menu_selectall"), null, new EventHandler (OnMenuSelectAll)),
                new ToolStripSeparator (),
                new ToolStripMenuItem (m_donothing, Properties.Icons.NoCommand.ToBitmap(), new EventHandler (OnMenuNoCommand)),
                new ToolStripSeparator (), 
            };

			items.AddRange (temp);
		}

		void ShowContextMenu (Point pt)
		{
			bool itemselected = false;

			foreach (CycleItem item in m_items) {
				if (item.Selected) {
					itemselected = true;
					break;
				}
			}

			bool data = Clipboard.ContainsData (CycleCommandControl.ClipboardDataFormat);

			m_contextmenu.Items[0].Enabled = itemselected;      // cut
			m_contextmenu.Items[1].Enabled = itemselected;      // copy

			// Paste inserts at the caret, so it is offered only with nothing selected and
			// clipboard data in the format present.
			m_contextmenu.Items[2].Enabled = itemselected ? false : data;    // paste
			m_contextmenu.Items[4].Enabled = itemselected;      // delete

			m_contextmenu.Items[5].Enabled = m_items.Count > 0; // delete all
			m_contextmenu.Items[6].Enabled = m_items.Count > 0; // select all

			// The insertion entries are disabled while items are selected, as with paste.
			m_contextmenu.Items[8].Enabled = !itemselected;     // no command
			m_contextmenu.Items[8].Text = m_donothing;          // set donothing name

			// Removes the command entries added by the previous opening before rebuilding them.
			while (m_contextmenu.Items.Count > 10) {
				m_contextmenu.Items.RemoveAt (10);
			}

			if (m_commands != null) {
				foreach (Base b in m_commands) {
					// Only CommandAction entries are offered; the Guid stored in Tag is read back
					// in OnMenuCommand.
					Command c = b as CommandAction;

					if (c != null) {
						ToolStripMenuItem item = new ToolStripMenuItem ();

						item.Text = c.Name;
						item.Tag = c.Guid;
						item.Click += new EventHandler (OnMenuCommand);

						item.Enabled = !itemselected;

						m_contextmenu.Items.Add (item);
					}
				}
			}

			m_contextmenu.Show (this, pt);
		}

		void OnMenuCut (object o, EventArgs args)
		{
			// Cut copies the selected items, then deletes them.
			OnMenuCopy (o, args);
			OnMenuDelete (o, args);
		}

		void OnMenuCopy (object o, EventArgs args)
		{
			List<CycleClipboard> clipboard = new List<CycleClipboard> ();

			// copy it
			foreach (CycleItem item in m_items) {
				if (item.Selected) {
					// Only each command's Guid travels on the clipboard, wrapped in
					// CycleClipboard.
					clipboard.Add (new CycleClipboard (item.Cycle.Command));
				}
			}

			Clipboard.SetData (CycleCommandControl.ClipboardDataFormat, clipboard);
		}

		void OnMenuPaste (object o, EventArgs args)
		{
			m_dirty = true;

			if (Clipboard.GetDataObject ().GetDataPresent (CycleCommandControl.ClipboardDataFormat)) {
				List<CycleClipboard> clipboard = Clipboard.GetDataObject ().GetData (CycleCommandControl.ClipboardDataFormat) as List<CycleClipboard>;

				if (clipboard != null) {
					foreach (CycleClipboard c in clipboard) {
						// Each InsertCycle advances the caret, so the pasted entries keep their
						// order.
						InsertCycle (c.Command);
					}

					Invalidate ();
				}
			}
		}

		void OnMenuDelete (object o, EventArgs args)
		{
			m_dirty = true;

			// Builds a list of the unselected items instead of removing the selected ones in
			// place.
			List<CycleItem> items = new List<CycleItem> ();

			foreach (CycleItem item in m_items) {
				if (!item.Selected) {
					items.Add (item);
				}
			}

			m_items = items;

			// Clamps the caret to the shorter list: with 5 items and the caret at 5, deleting 2
			// moves it to 3.
			if (m_caretindex > m_items.Count) {
				m_caretindex = m_items.Count;
			}

			CalculateItemRects ();

			EnsureCaretScrolled ();

			Invalidate ();
		}

		void OnMenuDeleteAll (object o, EventArgs args)
		{
			m_dirty = true;

			m_items = new List<CycleItem> ();
			m_caretindex = 0;

			CalculateItemRects ();
			SetScrollValue (0);

			Invalidate ();
		}

		void OnMenuSelectAll (object o, EventArgs args)
		{
			foreach (CycleItem item in m_items) {
				item.Selected = true;
			}

			m_inputfocus = false;

			Invalidate ();
		}

		void OnMenuNoCommand (object o, EventArgs args)
		{
			// Guid.Empty is inserted as the "do nothing" entry.
			InsertCycle (Guid.Empty);

			Invalidate ();
		}

		void OnMenuCommand (object o, EventArgs args)
		{
			ToolStripMenuItem item = o as ToolStripMenuItem;

			if (item != null) {
				Guid guid = (Guid)item.Tag;

				InsertCycle (guid);

				Invalidate ();
			}
		}

		/// <summary>
		/// Inserts at the caret, moves the caret past the new item, lays the items out again and
		/// scrolls; the returned rectangle is in unscrolled layout coordinates.
		/// </summary>
		Rectangle InsertCycle (Guid command)
		{
			m_dirty = true;

			CycleItem item = new CycleItem (command, m_commands, m_donothing);

			m_items.Insert (m_caretindex, item);
			m_caretindex++;

			CalculateItemRects ();

			EnsureCaretScrolled ();

			return item.Rectangle;
		}

		/// <summary>
		/// A caret within the first client width needs no scrolling; otherwise the view is moved so
		/// the caret shows. With a width of 200 and the caret at 350, the scroll becomes 350 - 200
		/// + 4 = 154, which puts the caret at x 196.
		/// </summary>
		void EnsureCaretScrolled ()
		{
			int caretx = GetCaretX ();

			if (caretx < ClientRectangle.Width) {
				SetScrollValue (0);
			} else if (caretx < GetScrollValue ()) {
				SetScrollValue (Math.Max (0, caretx - m_caretwidth));
			} else if (caretx > GetScrollValue () + ClientRectangle.Width) {
				SetScrollValue (caretx - ClientRectangle.Width + m_caretwidth);
			}
		}

		/// <summary>
		/// Returns the total item width; the scroll maximum adds the caret width so the caret after
		/// the last item can be reached, and a page equals the scrollbar's own width.
		/// </summary>
		int CalculateItemRects ()
		{
			int curx = 0;
			Rectangle rectangle;

			foreach (CycleItem item in m_items) {
				rectangle = m_artist.MeasureItem (item.Name, ClientRectangle.Height);
				rectangle.Offset (curx, 0);

				item.Rectangle = rectangle;

				curx += rectangle.Width;
			}

			if (m_scrollbar != null) {
				m_scrollbar.LargeChange = m_scrollbar.Size.Width;
				m_scrollbar.SmallChange = 1;
				m_scrollbar.Maximum = curx + m_caretwidth;
			}

			return curx;
		}

		/// <summary>
		/// An item's outer m_caretwidth pixels count as gaps: for an item at x 40..99 with a width
		/// of 4, x 41 returns its index, x 98 returns index + 1 and x 70 hits the item. A point
		/// past every item returns Count.
		/// </summary>
		int HitTest (Point pt, out bool hititem)
		{
			hititem = false;

			int index = 0;

			int offset = GetScrollValue ();

			foreach (CycleItem item in m_items) {
				Rectangle rectangle = item.Rectangle;
				rectangle.Offset (-offset, 0);

				if (rectangle.Contains (pt)) {
					// if the point is in the left or
					// right certain number of pixels
					// of the item, then return the
					// index either of the left or right
					// of the item
					Rectangle left = new Rectangle (rectangle.Left, rectangle.Top, m_caretwidth, rectangle.Height);
					Rectangle right = new Rectangle (rectangle.Right - m_caretwidth, rectangle.Top, m_caretwidth, rectangle.Height);

					if (left.Contains (pt)) {
						hititem = false;
						return index;
					} else if (right.Contains (pt)) {
						hititem = false;
						return index + 1;
					} else {
						// we're in the range of an item
						hititem = true;
						return index;
					}
				}

				index++;
			}

			return index;
		}

		/// <summary>
		/// Gives the inclusive indexes of the first and last selected items, ignoring unselected
		/// items between them; both stay 0 when nothing is selected.
		/// </summary>
		bool GetSelectedItemBounds (out int first, out int last)
		{
			first = 0;
			last = 0;

			bool found = false;

			int i = 0;

			foreach (CycleItem item in m_items) {
				if (item.Selected) {
					if (!found) {
						found = true;

						first = i;
					}

					last = i;
				}

				i++;
			}

			return found;
		}

		void CreateCaretThread ()
		{
			m_caretthread = new Thread (new ThreadStart (CaretThreadProc));

			m_caretthread.Start ();
		}

		/// <summary>
		/// Runs on its own thread, toggling the caret every 350 ms while the caret is active; the
		/// blink itself is posted to the UI thread, which owns the items and the control.
		/// </summary>
		void CaretThreadProc ()
		{
			// The loop also ends when BeginInvoke throws InvalidOperationException, once posting
			// to the control's UI thread is no longer possible.
			while (Visible && Created) {
				if (m_inputfocus) {
					try {
						BeginInvoke (new MethodInvoker (BlinkCaret));
					} catch (InvalidOperationException) {
						break;
					}
				}

				// The thread keeps sleeping while the caret is inactive, so blinking resumes when
				// m_inputfocus turns true again.
				Thread.Sleep (350);
			}
		}

		void BlinkCaret ()
		{
			m_caretVisible = !m_caretVisible;

			int offset = GetScrollValue ();
			int caretx = GetCaretX () - offset;

			// Invalidates a strip one caret width wide centered on the caret's scrolled x.
			Rectangle caretrect = new Rectangle (caretx - m_caretwidth / 2, 0, m_caretwidth, ClientRectangle.Height);
			Invalidate (caretrect);
		}

		/// <summary>
		/// Sums the widths of the items before the caret: with widths 40, 60 and 50, a caret at 2
		/// gives 100, and a caret at Count gives the total width.
		/// </summary>
		int GetCaretX ()
		{
			int width = 0;
			int index = 0;

			foreach (CycleItem item in m_items) {
				if (index == m_caretindex) {
					return width;
				}

				width += item.Rectangle.Width;
				index++;
			}

			return width;
		}

		public void ScrollbarValueChanged (object o, EventArgs args)
		{
			Invalidate (ClientRectangle);
		}

		int GetScrollValue ()
		{
			// Without a scrollbar, layout coordinates are used unchanged.
			if (m_scrollbar == null) {
				return 0;
			}

			return m_scrollbar.Value;
		}

		void SetScrollValue (int val)
		{
			if (m_scrollbar != null) {
				m_scrollbar.Value = val;
			}
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing && (components != null)) {
				// The container owns the context menu created in InitializeComponent.
				components.Dispose ();
			}
			base.Dispose (disposing);
		}

		private void InitializeComponent ()
		{
			this.components = new System.ComponentModel.Container();
			// The menu is registered with components, so disposing the control disposes it.
			this.m_contextmenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.SuspendLayout();
			// 
			// m_contextmenu
			// 
			this.m_contextmenu.Name = "m_contextmenu";
			this.m_contextmenu.Size = new System.Drawing.Size(153, 26);
			// 
			// CycleCommandControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "CycleCommandControl";
			this.ResumeLayout(false);

		}
	}
}
