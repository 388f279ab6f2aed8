/*
 * Shows a list of recorded input actions (keyboard, mouse and consumer events) as a horizontal
 * strip of measured cells, with a caret that marks the insertion index. Global keyboard and mouse
 * hooks are installed while the control has focus. Each hooked event goes through InsertAction,
 * which inserts at the caret, remeasures every cell with CalculateItemRects and scrolls so the
 * caret stays in view. Mouse clicks either move the caret (through HitTest) or change the
 * selection, and the context-menu commands (cut, copy, paste, delete, delay edits) then act on
 * that selection. An optional external ScrollBar supplies the horizontal offset that is subtracted
 * from stored rectangles, and LoadData/SaveData convert between the item list and an ActionBlock.
 */
namespace AldeRia.Impl
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using AldeRia.Properties;
    using AldeRia.Utils;
    using Zalvazo.Helpers;
    using BraveRia.Schema.SD;
    using System.Collections.Generic;
    using System.Threading;
    using Action = BraveRia.Schema.SD.Action;

    /// <summary>
    /// Item rectangles are stored in unscrolled content coordinates, so painting, hit testing and
    /// invalidation each subtract GetScrollValue() first; a background thread posts caret blinks
    /// back to the UI thread.
    /// </summary>
    class ActionBlockControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Insertion index into m_items, from 0 (before the first item) to m_items.Count (after the
        /// last); GetCaretX turns it into a pixel position.
        /// </summary>
        private int m_caretindex;
        /// <summary>
        /// Pixel width used in several places: the caret's top and bottom inset, the blink strip,
        /// the empty space after the last cell, and the edge zones HitTest treats as gaps between
        /// cells.
        /// </summary>
        private int m_caretwidth = 4;
        private bool m_enableediting = true;
        /// <summary>
        /// True in caret mode, where hooked events are inserted and the caret can be drawn; false
        /// while actions are selected, which suspends recording.
        /// </summary>
        private bool m_inputfocus = true;
        /// <summary>
        /// Per-control renderer; the ShowTime, SimpleMode and MacroMode setters copy their values
        /// into it.
        /// </summary>
        private ActionArtist m_artist;
        private ActionBlock.EnumPlaybackType m_playback;
        private bool m_simplemode;
        private bool m_showtime;
        private bool m_recordmouse;
        /// <summary>
        /// Both hooks are installed in OnGotFocus and removed in OnLostFocus and Dispose; the
        /// handlers are attached once, in the constructor.
        /// </summary>
        private KeyboardHook m_keyboard = new KeyboardHook();
        private MouseHook m_mouse = new MouseHook();
        /// <summary>
        /// Fed from keyboard hook events that are not recorded, so OnMouseDown can read the Control
        /// and Shift state for click selection.
        /// </summary>
        private ModifierKeyState m_keystate = new ModifierKeyState();
        private System.Windows.Forms.ScrollBar m_scrollbar;
        /// <summary>
        /// List order is playback order; each item carries its own Selected flag and its cached
        /// rectangle.
        /// </summary>
        private List<ActionItem> m_items = new List<ActionItem>();
        /// <summary>
        /// Runs CaretThreadProc, which only posts blink requests and does not touch the items
        /// itself.
        /// </summary>
        private System.Threading.Thread m_caretthread;
        private bool m_caretVisible;
        /// <summary>
        /// When false, the next recorded event gets delay 0 and restarts the clock in m_lasttime;
        /// ResetTiming clears it.
        /// </summary>
        private bool m_timing;
        /// <summary>
        /// Set by every editing path and cleared only by LoadData; exposed read-only through Dirty.
        /// </summary>
        private bool m_dirty;
        /// <summary>
        /// When set, LoadData selects everything and the first recorded event clears the list, so
        /// recording replaces a freshly loaded block instead of appending to it; any mouse down
        /// clears it.
        /// </summary>
        private bool m_initialstate;
        private System.DateTime m_lasttime = DateTime.Now;
        private Brush m_background = SystemBrushes.Window;
        /// <summary>
        /// Zero or negative lets cells fill the client height; a positive value caps the cell
        /// height in CalculateItemRects.
        /// </summary>
        private int m_cellHeight;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer m_polltimer;
        private System.Windows.Forms.ContextMenuStrip m_contextmenu;
        /// <summary>
        /// One renderer shared by every DrawData call; each call reconfigures it in place before
        /// drawing.
        /// </summary>
        private static ActionArtist m_staticartist = new ActionArtist(false, true, false);
        
        /// <summary>
        /// The paint styles give flicker-free, full repaints on resize. The hook handlers are
        /// subscribed here, but the hooks themselves are only installed on focus.
        /// </summary>
        public ActionBlockControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);

            // Initialize custom stuff
            m_artist = new ActionArtist(false, m_simplemode, m_showtime);
            // Depends on m_contextmenu, which InitializeComponent creates, so it must come after
            // that call.
            BuildContextMenu();
            m_keyboard.KeyboardHookEvent += new EventHandler<KeyboardHook.KeyboardHookEventArgs>(OnKeyboardHookEvent);
            m_mouse.MouseHookEvent += new EventHandler<MouseHook.MouseHookEventArgs>(OnMouseHookEvent);
        }


        /// <summary>
        /// Format name under which OnMenuCopy stores the List&lt;ActionClipboard&gt; and under
        /// which OnMenuPaste and ShowContextMenu look for it.
        /// </summary>
        public static string ClipboardDataFormat
        {
            get { return @"AldeRia:CommandAction:List<ActionClipboard>"; }
        }

        // Used to draw the macro icon
        public static void DrawData(Graphics graphics, Rectangle rectangle, int cellHeight, ActionBlock block, Brush background, bool simplemode)
        {
            // Fill the whole rectangle with the background
            graphics.FillRectangle(background, rectangle);

            // Loop to paint the items specified the block
            int left = rectangle.Left;
            // The shared artist is reset on each call, so settings from an earlier caller do not
            // carry over.
            m_staticartist.SimpleMode = simplemode;
            m_staticartist.ShowTime = false;
            // Paint boxes can only be matched to a SolidBrush; with any other brush type the boxes
            // from the previous call are kept.
            SolidBrush solidbrush = background as SolidBrush; 
            if (solidbrush != null)
            {
                // A box is rebuilt only when its normal colour differs from the background, so
                // repeated calls with the same background reuse the existing boxes.
                if (m_staticartist.KeyboardPaintBox.Normal.Color != solidbrush.Color)
                {
                    m_staticartist.KeyboardPaintBox = new PaintBox(System.Drawing.Color.LightGray, solidbrush.Color, System.Drawing.Color.Gray, System.Drawing.Color.Black);
                }
                if (m_staticartist.MousePaintBox.Normal.Color != solidbrush.Color)
                {
                    m_staticartist.MousePaintBox = new PaintBox(System.Drawing.Color.Red, solidbrush.Color, System.Drawing.Color.DarkRed, System.Drawing.Color.Black);
                }
            }
            // Every playback type other than Macro is drawn as Normal.
            if (block.PlaybackType == ActionBlock.EnumPlaybackType.Macro)
            {
                m_staticartist.PlaybackType = ActionBlock.EnumPlaybackType.Macro;
            }
            else
            {
                m_staticartist.PlaybackType = ActionBlock.EnumPlaybackType.Normal;
            }
            // Unlike CalculateItemRects, which passes the running total of earlier items' times,
            // this passes each action's own Time to MeasureAction.
            uint time = 0;
            // Events that are not Action nodes are skipped and take no space.
            foreach (Event action in block)
            {
                time = action.Time;
                Action actionnode = action as Action;
                if (actionnode != null)
                {
                    Rectangle r = m_staticartist.MeasureAction(time, actionnode, cellHeight);
                    // Cells are laid out left to right and aligned to the bottom of the target
                    // rectangle, cellHeight tall.
                    r.Offset(left, rectangle.Bottom - cellHeight);
                    left += r.Width;
                    m_staticartist.DrawAction(graphics, actionnode, r, false);
                }
             }
        }

        // Public access
        public ActionBlock Block
        {
            get
            {
                // Each read builds a new block from the current items through SaveData; the setter
                // replaces every item through LoadData, which also clears Dirty.
                ActionBlock block = ActionBlock.CreateNode(null);
                SaveData(block);
                return block;
            }
            set
            {
                LoadData(value);
            }
        }
        public bool Dirty
        {
            get { return m_dirty; }
        }
        /// <summary>
        /// These setters only update the artist; they neither recalculate item rectangles nor
        /// repaint.
        /// </summary>
        public bool ShowTime
        {
            get { return m_showtime; }
            set
            {
                m_showtime = value;
                m_artist.ShowTime = value; 
            }
        }
        public bool SimpleMode
        {
            get { return m_simplemode; }
            set
            {
                m_simplemode = value;
                m_artist.SimpleMode = value; 
            }
        }
        /// <summary>
        /// Write-only. It repaints but does not remeasure cells, so rectangles keep their old
        /// widths until CalculateItemRects runs again.
        /// </summary>
        public bool MacroMode
        {
            set
            {
                if (value)
                {
                    m_playback = ActionBlock.EnumPlaybackType.Macro;
                    m_artist.PlaybackType = ActionBlock.EnumPlaybackType.Macro;
                }
                else
                {
                    m_playback = ActionBlock.EnumPlaybackType.Normal;
                    m_artist.PlaybackType = ActionBlock.EnumPlaybackType.Normal;
                }
                this.Invalidate();
            }
        }
        /// <summary>
        /// Turning mouse recording on clears every selection flag without repainting. In this mode
        /// clicks no longer select, and pointer movement positions the caret.
        /// </summary>
        public bool RecordMouse
        {
            set
            {
                m_recordmouse = value;
                if (m_recordmouse)
                {
                    foreach (ActionItem item in m_items)
                    {
                        item.Selected = false;
                    }
                }
            }
        }
        /// <summary>
        /// The value must be non-null, because the handler is attached to it directly; each
        /// assignment adds another ValueChanged subscription.
        /// </summary>
        public ScrollBar ScrollBar
        {
            set
            {
                m_scrollbar = value;
                m_scrollbar.ValueChanged += new EventHandler(ScrollbarValueChanged);
            }
        }
        public Brush BackgroundBrush
        {
            get { return m_background; }
            set
            {
                m_background = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Takes effect at the next CalculateItemRects, for example on the next insert or resize.
        /// </summary>
        public int CellHeight
        {
            get { return m_cellHeight; }
            set { m_cellHeight = value; }
        }
        /// <summary>
        /// Read by LoadData and the hook handlers through m_initialstate.
        /// </summary>
        internal bool InitialSelection
        {
            set
            {
                m_initialstate = value;
            }
        }

        // Private stuff

        #region overrides
        protected override void OnCreateControl()
        {
            // The caret thread starts once the control is created; its loop ends when the control
            // is no longer Visible or Created.
            CreateCaretThread();
            base.OnCreateControl();
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // We need this override to route Tab, which is windows.forms' page move key
            // and normally isn't passed to OnKeyDown
            return true;
        }

        /// <summary>
        /// Recording happens only while this control has focus, because the hooks exist only
        /// between GotFocus and LostFocus.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            m_keyboard.Hook();
            m_mouse.Hook();
            Invalidate();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Resetting timing here means the first event after refocus is stored with delay 0
            // instead of the time spent unfocused.
            ResetTiming();
            m_keyboard.Unhook();
            m_mouse.Unhook();
            Invalidate();
            base.OnLostFocus(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            // The whole client area is cleared first, since a blink or scroll can invalidate
            // regions that contain no cell.
            graphics.FillRectangle(m_background, ClientRectangle);

            // Paint each item in m_items
            int scroll = GetScrollValue();
            m_artist.RestartDrawing(Focused);
            foreach (ActionItem item in m_items)
            {
                Rectangle r = item.Rectangle;
                r.Offset(-scroll, 0);
                m_artist.DrawAction(graphics, item.Action, r, item.Selected);
            }

            // Paint the caret if it is present. If m_inputfocus is false, the user
            // has selected actions, so we don't show the caret. The Focused condition,
            // informally referred to as "the soap opera test", prevents the caret from
            // appearing confusingly in both active and inactive states.
            if (m_caretVisible && m_inputfocus && Focused)
            {
                // The caret is drawn at the summed widths of the items before m_caretindex,
                // shifted by the scroll offset.
                int x = GetCaretX() - scroll;
                // The line is inset by m_caretwidth at the top and the bottom.
                graphics.DrawLine(SystemPens.WindowText, x, m_caretwidth, x, ClientRectangle.Bottom - m_caretwidth);
            }
        }

        /// <summary>
        /// Left clicks either change the selection (when they land on a cell body) or move the
        /// caret (when they land in a gap); in mouse-record mode clicks are ignored here.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!m_enableediting)
            {
                return;
            }
            // Any click cancels the pending clear of a freshly loaded block, so later recording
            // appends at the caret.
            m_initialstate = false;
            // This is also where right and left clicks are handled
            if (!m_recordmouse)
            {
                // Focus the control so button events are routed properly through OnMouseEvent
                Focus();

                // Select an action or place the caret
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    bool hit = false;
                    int scroll = GetScrollValue();
                    // HitTest returns the gap index when hit is false and the cell index when hit
                    // is true.
                    int index = HitTest(e.Location, out hit);

                    if (hit)
                    {
                        // Invalidate to erase the last caret
                        m_inputfocus = false;
                        // A 3-pixel strip around the old caret x is repainted so the caret
                        // disappears now that m_inputfocus is false.
                        Rectangle r = new Rectangle(GetCaretX() - 1 - scroll, ClientRectangle.Top, 3, ClientRectangle.Height);
                        Invalidate(r);

                        // Shift + click = force button down state for the clicked action, and all in between
                        // Ctrl + click = toggle action button state
                        // Click = clear previous button states, set button state on clicked action
                        if (m_keystate.Control)
                        {
                            // Toggle atomic complements. This has the added benefit of ensuring that
                            // we don't grab a complement and the center button of the slider and end
                            // up with an unparseable pair of actions
                            m_items[index].Selected = !m_items[index].Selected;
                            // In simple mode the paired press or release is toggled too. For
                            // example, Ctrl-clicking a key release at index 5 whose press is at
                            // index 2 toggles both 5 and 2.
                            if (SimpleMode)
                            {
                                int complement = 0;
                                if (FindComplement(index, out complement))
                                {
                                    m_items[complement].Selected = !m_items[complement].Selected;
                                }
                            }

                            // Invalidate selected actions
                            Rectangle b = m_items[index].Rectangle;
                            b.Offset(-scroll, 0);
                            Invalidate(b);
                        }
                        else if (m_keystate.Shift)
                        {
                            int first;
                            int last;
                            // Shift-click extends from the existing selection bounds to the
                            // clicked index. For example, with 2..3 selected, clicking index 7
                            // selects 2 through 7.
                            bool hasselections = GetSelectedItemBounds(out first, out last);
                            if (hasselections)
                            {
                                first = Math.Min(first, index);
                                last = Math.Max(last, index);
                                for (int i = first; i <= last; i++)
                                {
                                    m_items[i].Selected = true;
                                    Rectangle b = m_items[i].Rectangle;
                                    b.Offset(-scroll, 0);
                                    Invalidate(b);
                                }
                                // Only the complements of the range's end points are added; items
                                // between first and last are already selected by the loop.
                                if (SimpleMode)
                                {
                                    int complement = 0;
                                    if (FindComplement(first, out complement))
                                    {
                                        m_items[complement].Selected = true;
                                    }
                                    if (FindComplement(last, out complement))
                                    {
                                        m_items[complement].Selected = true;
                                    }
                                }
                            }
                            else
                            {
                                // No previous selections, just select this one
                                m_items[index].Selected = true;
                                Rectangle b = m_items[index].Rectangle;
                                b.Offset(-scroll, 0);
                                Invalidate(b); 
                            }
                        }
                        else
                        {
                            // Clear and find each selected Action to redraw
                            foreach (ActionItem item in m_items)
                            {
                                // A plain click clears every selection, repainting only the cells
                                // that were selected.
                                if (item.Selected)
                                {
                                    Rectangle b = item.Rectangle;
                                    b.Offset(-scroll, 0);
                                    Invalidate(b);
                                }
                                item.Selected = false;
                            }
                            // Update and select this item
                            m_items[index].Selected = true;
                            // In simple mode selecting a press or release also selects its
                            // partner, so the pair is cut or deleted together.
                            if (SimpleMode)
                            {
                                int complement = 0;
                                if (FindComplement(index, out complement))
                                {
                                    m_items[complement].Selected = true;
                                }
                            }
                            // Redraw
                            Rectangle r2 = m_items[index].Rectangle;
                            r2.Offset(-scroll, 0);
                            Invalidate(r2);
                        }
                    }
                    else // Missed the actions, update caret position
                    {
                        // Clear and find each selected Action to redraw
                        foreach (ActionItem item in m_items)
                        {
                            if (item.Selected)
                            {
                                Rectangle r = item.Rectangle;
                                r.Offset(-scroll, 0);
                                Invalidate(r);
                            }
                            item.Selected = false;
                        }

                        // Erase old caret
                        Rectangle rectCaret = new Rectangle(GetCaretX() - 1 - scroll, ClientRectangle.Top, 3, ClientRectangle.Height);
                        // The old caret strip is repainted before m_caretindex changes, and the
                        // new strip after, so both positions are redrawn.
                        Invalidate(rectCaret);
                        // Set caret to new position
                        m_caretindex = index;
                        // The new index comes from HitTest: the gap the click fell into, or
                        // m_items.Count past the last cell.
                        m_caretVisible = true;
                        m_inputfocus = true;
                        Focus(); // send keypresses to keydown()
                        // Draw new caret position
                        rectCaret = new Rectangle(GetCaretX() - 1 - scroll, ClientRectangle.Top, 3, ClientRectangle.Height);
                        Invalidate(rectCaret);
                    }
                }
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// The context menu opens on release of the right button, and only when not in mouse-record
        /// mode.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (!m_enableediting)
            {
                return;
            }
            if (!m_recordmouse)
            {
                if (e.Button == MouseButtons.Right)
                {
                    ShowContextMenu(e.Location);
                }
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// In mouse-record mode, entering the control takes focus, which installs the hooks through
        /// OnGotFocus, and enables caret mode so that hooked mouse events are recorded.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            if (m_recordmouse)
            {
                m_caretVisible = true;
                m_inputfocus = true;
                Focus();
            }
        }

        /// <summary>
        /// Leaving clears m_inputfocus, which stops both hook handlers from inserting, and repaints
        /// the caret strip to erase it.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            if (m_recordmouse)
            {
                m_inputfocus = false;
                int scroll = GetScrollValue();
                int x = GetCaretX() - scroll;
                Rectangle r = new Rectangle(x - m_caretwidth / 2, 0, m_caretwidth, ClientRectangle.Height);
                Invalidate(r);
            }
        }

        /// <summary>
        /// In mouse-record mode, moving over a gap moves the caret there, so the pointer chooses
        /// the insertion point; moving over a cell body leaves the caret where it was.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // This is for mouse-over editing
            if (m_recordmouse)
            {
                bool overAction;
                int index = HitTest(e.Location, out overAction);
                if (!overAction)
                {
                    int scroll = GetScrollValue();
                    Rectangle r = new Rectangle(GetCaretX() - 1 - scroll, ClientRectangle.Top, m_caretwidth, ClientRectangle.Height);
                    Invalidate(r);
                    m_caretindex = index;
                    m_caretVisible = true;
                    m_inputfocus = true;
                    Focus();
                    r = new Rectangle(GetCaretX() - 1 - scroll, ClientRectangle.Top, m_caretwidth, ClientRectangle.Height);
                    Invalidate(r);
                }
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Keeps the scroll offset valid after a resize. For example, with content 500 wide, a
        /// control 300 wide and a scroll of 350, 350+300 exceeds 500, so the scroll is set to 200
        /// and the last column sits at the right edge.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // We need to reset scrollbars if the window grows and actions fit
            int width = CalculateItemRects() + m_caretwidth;
            Size size = Size;
            if (size.Width > width)
            {
                SetScrollValue(0);
            }
            if (width > Size.Width)
            {
                if (GetScrollValue() + Size.Width > width)
                {
                    SetScrollValue(width - Size.Width);
                }
            }
        }

        #endregion overrides


        #region context menu handling

        /// <summary>
        /// ShowContextMenu enables items by position, so this order (separators at indexes 3, 7 and
        /// 13) must match the indexes used there.
        /// </summary>
        private void BuildContextMenu()
        {
            // Add items to the predefined context menu box
            ToolStripItemCollection items = m_contextmenu.Items;
            ToolStripItem[] it = new ToolStripItem[]
                {
                    new ToolStripMenuItem(AldeRiaRes.Resource.Manager.GetString("menu_cut"), Icons.Cut.ToBitmap(), new EventHandler(OnMenuCut)),
                    new ToolStripMenuItem(AldeRiaRes.Resource.Manager.GetString("menu_copy"), Icons.Copy.ToBitmap(), new EventHandler(OnMenuCopy)),
                    new ToolStripMenuItem(AldeRiaRes.Resource.Manager.GetString("menu_paste"), Icons.Paste.ToBitmap(), new EventHandler(OnMenuPaste)),
                    new ToolStripSeparator(), // 3
                    new ToolStripMenuItem(AldeRiaRes.Resource.Manager.GetString("menu_delete"), Icons.Delete.ToBitmap(), new EventHandler(OnMenuDelete)),
                    new ToolStripMenuItem(AldeRiaRes.Resource.Manager.GetString("menu_deleteall"), null, new EventHandler(OnMenuDeleteAll)),
                    new ToolStripMenuItem(AldeRiaRes.Resource.Manager.GetString("menu_selectall"), null, new EventHandler(OnMenuSelectAll)),
                    new ToolStripSeparator(),
                    new ToolStripMenuItem(AldeRiaRes.Resource.Manager.GetString("menu_insert_leftwin"), Icons.WinKey.ToBitmap(), new EventHandler(OnMenuInsertLeftWindows)),
                    new ToolStripMenuItem(AldeRiaRes.Resource.Manager.GetString("menu_insert_rightwin"), Icons.WinKey.ToBitmap(), new EventHandler(OnMenuInsertRightWindows)),
                    new ToolStripMenuItem(AldeRiaRes.Resource.Manager.GetString("menu_insert_scrollup"), null, new EventHandler(OnMenuInsertScrollUp)),
                    new ToolStripMenuItem(AldeRiaRes.Resource.Manager.GetString("menu_insert_scrolldown"), null, new EventHandler(OnMenuInsertScrollDown)),
                    new ToolStripMenuItem(AldeRiaRes.Resource.Manager.GetString("menu_insert_hotkey"), null, new EventHandler(OnMenuInsertHotKey)),
                    new ToolStripSeparator(), // 13
                    new ToolStripMenuItem(AldeRiaRes.Resource.Manager.GetString("menu_setdelay"), Icons.DelayDialog.ToBitmap(), new EventHandler(OnMenuSetDelayTime)),
                    new ToolStripMenuItem(AldeRiaRes.Resource.Manager.GetString("menu_quantizetime"), Icons.DelayDialog.ToBitmap(), new EventHandler(OnMenuQuantizeTime))
                };
            items.AddRange(it);
        }

        /// <summary>
        /// Cut, copy, delete and set-delay need a selection. Paste and the insert commands need no
        /// selection, because they insert at the caret. Quantize is always enabled.
        /// </summary>
        private void ShowContextMenu(Point pt)
        {
            // Figure out if things are selected
            bool selected = false;
            foreach (ActionItem item in m_items)
            {
                if (item.Selected)
                {
                    selected = true;
                    break;
                }
            }

            // Figure out if the clipboard has text
            bool texted = Clipboard.ContainsText()
                || Clipboard.ContainsData(ClipboardDataFormat); 

            // Enable or disable menu items based on state of clipboard and selections
            // REMEMBER: need to update numbers if new items are added!
            m_contextmenu.Items[0].Enabled = selected; // cut
            m_contextmenu.Items[1].Enabled = selected; // copy
            // Paste is enabled only when nothing is selected and the clipboard holds either plain
            // text or the custom format.
            m_contextmenu.Items[2].Enabled = (selected ? false : texted); // paste
            m_contextmenu.Items[4].Enabled = selected; // delete
            m_contextmenu.Items[5].Enabled = m_items.Count > 0; // delete all
            m_contextmenu.Items[6].Enabled = m_items.Count > 0; // select all
            m_contextmenu.Items[8].Enabled = !selected; // insert lwin
            m_contextmenu.Items[9].Enabled = !selected; // insert rwin
            m_contextmenu.Items[10].Enabled = !selected; // insert scrollup
            m_contextmenu.Items[11].Enabled = !selected; // insert scrolldown
            m_contextmenu.Items[12].Enabled = !selected; // insert hotkey
            m_contextmenu.Items[14].Enabled = selected; // setdelay
            m_contextmenu.Items[15].Enabled = true; // quantize delay

            // Show menu at position pt
            m_contextmenu.Show(this, pt, ToolStripDropDownDirection.Default);
        }

        /// <summary>
        /// Copy has to run before delete, because delete removes exactly the selected items that
        /// copy reads.
        /// </summary>
        private void OnMenuCut(object o, EventArgs args)
        {
            OnMenuCopy(o, args);
            OnMenuDelete(o, args);
        }


        /// <summary>
        /// Builds two clipboard forms: every selected action in the custom format, and, for text
        /// editors, the names of normal keys from presses (Value 1) only, so each key appears once
        /// per press.
        /// </summary>
        private void OnMenuCopy(object o, EventArgs args)
        {
            // Get pressed keys as plain text for pasting into text editors

            string plain = "";

            // Copy in ActionClipboard format for pasting into AldeRia
            List<ActionClipboard> clip = new List<ActionClipboard>();
            foreach (ActionItem ai in m_items)
            {
                if (ai.Selected)
                {
                    clip.Add(new ActionClipboard(ai.Action));

                    // Append data as string if the action is a keypress
                    if (ai.Action.DeviceType == Event.EnumDeviceType.Keyboard
                        && ai.Action.Value == 1
                        && Keyboard.IsNormalKey(ai.Action.Usage))
                    {
                        plain += Keyboard.UsageToName(ai.Action.Usage);
                    }
                }
            }

            // Add the action clipboard list to the clipboard
            DataObject data = new DataObject();
            if (!string.IsNullOrEmpty(plain))
            {
                data.SetText(plain, TextDataFormat.UnicodeText);
            }
            data.SetData(ClipboardDataFormat, clip);
            // Passing true asks Windows Forms to keep the data on the clipboard after the
            // application exits.
            Clipboard.SetDataObject(data, true);
        }

        /// <summary>
        /// The custom format takes priority over text. Its actions are inserted in order at the
        /// caret, which advances after each one, so the original sequence and times are kept.
        /// </summary>
        private void OnMenuPaste(object o, EventArgs args)
        {
            m_dirty = true;
            if (Clipboard.GetDataObject().GetDataPresent(ClipboardDataFormat))
            {
                // If the custom format is present but does not cast to the list, neither branch
                // inserts anything and the text fallback is not tried.
                List<ActionClipboard> list = Clipboard.GetDataObject().GetData(ClipboardDataFormat) as List<ActionClipboard>;
                if (list != null)
                {
                    foreach (ActionClipboard item in list)
                    {
                        InsertAction(item.Device, item.Usage, item.Page, item.Value, item.Time);
                    }
                    Invalidate();
                    return;
                }
            }
            else if (Clipboard.GetDataObject().GetDataPresent(DataFormats.Text))
            {
                string plaintext = (Clipboard.GetDataObject().GetData(DataFormats.Text)).ToString();
                // Each character becomes a press then a release with delay 0; characters that map
                // to usage 0 are skipped.
                for (int i = 0; i < plaintext.Length; i++)
                {
                    uint usage = Keyboard.CharToUsage(plaintext[i]);
                    if (usage != 0)
                    {
                        InsertAction(Event.EnumDeviceType.Keyboard, usage, 7, 1); // page 7 = keyboard
                        InsertAction(Event.EnumDeviceType.Keyboard, usage, 7, 0);
                    }
                }
                Invalidate();
            }
        }

        /// <summary>
        /// Keeps only unselected items. The caret is then clamped to the new count; for example,
        /// with 5 items and the caret at 5, deleting 2 moves the caret to 3.
        /// </summary>
        private void OnMenuDelete(object o, EventArgs args)
        {
            m_dirty = true;
            // Remove items that aren't selected, resize, and redraw
            List<ActionItem> newitem = new List<ActionItem>();
            foreach (ActionItem item in m_items)
            {
                if (!item.Selected)
                {
                    newitem.Add(item);
                }
            }
            m_items = newitem;
            if (m_caretindex > m_items.Count)
            {
                m_caretindex = m_items.Count;
            }
            // Timing restarts so the next recorded event does not measure across the edit.
            ResetTiming();
            CalculateItemRects();
            EnsureCaretScrolled();
            Invalidate();
        }

        /// <summary>
        /// Clears every action, puts the caret at the start and scrolls to 0.
        /// </summary>
        private void OnMenuDeleteAll(object o, EventArgs args)
        {
            m_dirty = true;
            // Clear all actions
            m_items = new List<ActionItem>();
            m_caretindex = 0;
            ResetTiming();
            CalculateItemRects();
            SetScrollValue(0);
            Invalidate();
        }

        /// <summary>
        /// Unlike the public SelectAll, this also hides the caret by leaving caret mode, which
        /// pauses recording until a gap is clicked.
        /// </summary>
        private void OnMenuSelectAll(object o, EventArgs args)
        {
            // Select everything and remove the caret
            foreach (ActionItem item in m_items)
            {
                item.Selected = true;
            }
            m_inputfocus = false;
            Invalidate();
        }

        /// <summary>
        /// Inserts a press followed by a release at the caret.
        /// </summary>
        private void OnMenuInsertLeftWindows(object o, EventArgs args)
        {
            InsertAction(Event.EnumDeviceType.Keyboard, 227, 7, 1); // left Windows key
            InsertAction(Event.EnumDeviceType.Keyboard, 227, 7, 0);
            Invalidate();
        }

        private void OnMenuInsertRightWindows(object o, EventArgs args)
        {
            InsertAction(Event.EnumDeviceType.Keyboard, 231, 7, 1); // right Windows key
            InsertAction(Event.EnumDeviceType.Keyboard, 231, 7, 0);
            Invalidate();
        }

        /// <summary>
        /// Inserts a single action, not a press/release pair; scroll up and scroll down differ only
        /// in the value passed.
        /// </summary>
        private void OnMenuInsertScrollUp(object o, EventArgs args)
        {
            InsertAction(Event.EnumDeviceType.Mouse, 0x38, 0x01, 1);
            Invalidate();
        }

        private void OnMenuInsertScrollDown(object o, EventArgs args)
        {
            InsertAction(Event.EnumDeviceType.Mouse, 0x38, 0x01, 255);
            Invalidate();
        }

        /// <summary>
        /// Inserts one Consumer action only; IsDown returns 0 for Consumer, so it has no
        /// complement.
        /// </summary>
        private void OnMenuInsertHotKey(object o, EventArgs args)
        {
            HotKeyDialog dlg = new HotKeyDialog();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                InsertAction(Event.EnumDeviceType.Consumer, dlg.Usage, 0x0C, 1);
                Invalidate();
            }
        }

        /// <summary>
        /// The dialog is prefilled with the time of the first selected action, and the result is
        /// applied to every selected action.
        /// </summary>
        private void OnMenuSetDelayTime(object o, EventArgs args)
        {
            SetDelayDialog dlg = new SetDelayDialog();
            foreach (ActionItem ai in m_items)
            {
                if (ai.Selected)
                {
                    dlg.Value = ai.Action.Time;
                    break;
                }
            }

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                m_dirty = true;
                // Set times of all selected actions
                foreach (ActionItem ai in m_items)
                {
                    if (ai.Selected)
                    {
                        // In simple mode only actions with a nonzero Value are changed, so release
                        // actions keep their times.
                        if ((m_simplemode && ai.Action.Value != 0) || (!m_simplemode))
                        {
                            ai.Action.Time = dlg.Value;
                        }
                    }
                }
                // Invalidate the delay regions of the control
                Rectangle r = this.ClientRectangle;
                // Only the bottom quarter of the client area is repainted; with a height of 64
                // that is y 48 to 64.
                Rectangle delays = new Rectangle(r.Left, ClientRectangle.Top + 3 * (ClientRectangle.Height) / 4, ClientRectangle.Width, ClientRectangle.Height / 4);
                Invalidate(delays);
            }            
        }


        /// <summary>
        /// Applies the dialog value to every action, selected or not, then sets the first action's
        /// time to 0.
        /// </summary>
        private void OnMenuQuantizeTime(object o, EventArgs args)
        {
            QuantizeTimeDialog dlg = new QuantizeTimeDialog();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                m_dirty = true;
                foreach (ActionItem ai in m_items)
                {
                    ai.Action.Time = dlg.Value;
                }
                if (m_items.Count > 0)
                {
                    m_items[0].Action.Time = 0;
                }
                // Invalidate the delay regions of the control
                Rectangle r = this.ClientRectangle;
                Rectangle delays = new Rectangle(r.Left, ClientRectangle.Top + 3 * (ClientRectangle.Height) / 4, ClientRectangle.Width, ClientRectangle.Height / 4);
                Invalidate(delays);
            } 
        }

        #endregion context menu handling


        #region insertion and sizing
        void InsertAction(Event.EnumDeviceType device, uint usage, uint page, uint value)
        {
            // Manually inserted actions get delay 0.
            InsertAction(device, usage, page, value, 0);
        }

        /// <summary>
        /// Inserts at the caret and advances it, so successive calls keep their call order. The
        /// returned rectangle is in content coordinates, measured after the cells were
        /// recalculated.
        /// </summary>
        Rectangle InsertAction(Event.EnumDeviceType device, uint usage, uint page, uint value, uint time)
        {
            m_dirty = true;
            // Insert an Action at the current caret position
            ActionItem item = new ActionItem(device, usage, page, value, time);
            m_items.Insert(m_caretindex, item);
            m_caretindex++;
            CalculateItemRects(); // cheaper than a resize for now
            EnsureCaretScrolled();
            return item.Rectangle;
        }

        /// <summary>
        /// If the caret position fits within the client width, the scroll is reset to 0; otherwise
        /// it scrolls left when the caret is before the view, or right so the caret lands near the
        /// right edge. For example, width 300, caret 520 and scroll 0 give 520-300+4 = 224.
        /// </summary>
        void EnsureCaretScrolled()
        {
            int x = GetCaretX();
            if (x < ClientRectangle.Width) // 100% visible already
            {
                SetScrollValue(0);
                return;
            }
            if (x < GetScrollValue()) // scrolled offscreen
            {
                SetScrollValue(Math.Max(0, x - m_caretwidth - 2));
            }
            else if (x > GetScrollValue() + ClientRectangle.Width)
            {
                SetScrollValue(x - ClientRectangle.Width + m_caretwidth);
            }
        }

        /// <summary>
        /// Remeasures every cell and returns the content width plus the caret margin, which also
        /// becomes the scrollbar Maximum. Cell height is the client height, capped by CellHeight
        /// when that is positive, and cells are aligned to the bottom.
        /// </summary>
        int CalculateItemRects()
        {
            // Loop over each item and size it, calculating the control width
            // We extend the control .caretwidth beyond the last Action to provide
            // a home for the caret when it is positioned at the end of the list
            int cellheight = ClientRectangle.Height;
            if (CellHeight > 0)
            {
                if (cellheight > CellHeight)
                {
                   cellheight = CellHeight;
                }
            }
            int left = 0;
            uint time = 0;
            foreach (ActionItem item in m_items)
            {
                // The time passed is the sum of the Time values of all earlier items, taken before
                // this item's own time is added.
                Rectangle r = m_artist.MeasureAction(time, item.Action, cellheight);
                time += item.Action.Time;
                r.Offset(left, ClientRectangle.Height - cellheight);
                item.Rectangle = r;
                left += r.Width;
            }
            if (m_scrollbar != null)
            {
                // A page of scrolling equals the scrollbar's own width, and each arrow step
                // scrolls one pixel.
                m_scrollbar.LargeChange = m_scrollbar.Size.Width;
                m_scrollbar.SmallChange = 1;
                m_scrollbar.Maximum = left + m_caretwidth;
            }
            return left + m_caretwidth;
        }

        /// <summary>
        /// The outer m_caretwidth pixels of each cell count as gaps. For example, with width 4 and
        /// a cell at x 100..140, x=102 returns the cell's index, x=138 returns index+1, and x=120
        /// is a hit; a point past every cell returns m_items.Count.
        /// </summary>
        int HitTest(Point pt, out bool hitaction)
        {
            // Returns the caret index for the point; hitaction tells whether the point lies on an action's body
            hitaction = false;
            int index = 0;
            int scroll = GetScrollValue();
            foreach (ActionItem item in m_items)
            {
                Rectangle r = item.Rectangle;
                r.Offset(-scroll, 0);
                if (r.Contains(pt))
                {
                    Rectangle left = new Rectangle(r.Left, r.Top, m_caretwidth, r.Height);
                    Rectangle right = new Rectangle(r.Right - m_caretwidth, r.Top, m_caretwidth, r.Height);
                    if (left.Contains(pt))
                    {
                        hitaction = false;
                        return index;
                    }
                    else if (right.Contains(pt))
                    {
                        hitaction = false;
                        return index + 1;
                    }
                    hitaction = true;
                    return index;
                }
                index++;
            }
            return index;
        }

        /// <summary>
        /// Returns the lowest and highest selected indexes, ignoring gaps in between; both are 0
        /// and the result is false when nothing is selected.
        /// </summary>
        bool GetSelectedItemBounds(out int first, out int last)
        {
            first = 0;
            last = 0;
            bool found = false;
            int index = 0;
            foreach (ActionItem item in m_items)
            {
                if (item.Selected)
                {
                    if (!found)
                    {
                        found = true;
                        first = index;
                    }
                    last = index;
                }
                index++;
            }
            return found;
        }

        /// <summary>
        /// Returns 0 unless ShowTime is on. Otherwise it returns the milliseconds since the
        /// previous recorded event, truncated to uint: events at 0 ms and 250 ms give 0 and 250.
        /// </summary>
        uint GetNextTime()
        {
            if (ShowTime)
            {
                if (m_timing)
                {
                    DateTime now = DateTime.Now;
                    TimeSpan span = now - m_lasttime;
                    m_lasttime = now;
                    return (uint)span.TotalMilliseconds;
                }
                else
                {
                    m_lasttime = DateTime.Now;
                    m_timing = true;
                    return 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// The next GetNextTime call returns 0 and restarts the clock.
        /// </summary>
        void ResetTiming()
        {
            m_timing = false;
        }
        #endregion insertion and sizing

        bool FindComplement(int from, out int complement)
        {
            // Find matching complement (up/down) of the action at from
            // Returns true/false if a complement is found. False is returned if the action passed is normal (non up/down)
            complement = 0;
            // An item matches when its device type, usage and page are equal to those of the item
            // at from, and its Value is the opposite state; the nearest such item in the search
            // direction wins.
            switch (IsDown(m_items[from].Action))
            {
                case 0:
                    return false;
                case 1: // search left for down
                    // The search starts at from itself, but the Value test excludes it. For
                    // example, with a press of A at 1 and its release at 4, from=4 returns 1.
                    for (int i = from; i >= 0; i--)
                    {
                        if (m_items[i].Action.DeviceType == m_items[from].Action.DeviceType
                            && m_items[i].Action.Usage == m_items[from].Action.Usage
                            && m_items[i].Action.Page == m_items[from].Action.Page
                            && m_items[i].Action.Value == 1)
                        {
                            complement = i;
                            return true;
                        }
                    }
                    break;
                case 2: // search right for up
                    for (int i = from; i < m_items.Count; i++)
                    {
                        if (m_items[i].Action.DeviceType == m_items[from].Action.DeviceType
                            && m_items[i].Action.Usage == m_items[from].Action.Usage
                            && m_items[i].Action.Page == m_items[from].Action.Page
                            && m_items[i].Action.Value == 0)
                        {
                            complement = i;
                            return true;
                        }
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Keyboard and other device types fall through to the Value test, and any nonzero value
        /// counts as a press.
        /// </summary>
        public static int IsDown(Action action)
        {
            // Returns 0 for actions without up/down pairs, 1 for a release, 2 for a press
            switch (action.DeviceType)
            {
                case Event.EnumDeviceType.Consumer:
                    return 0;
                case Event.EnumDeviceType.Mouse:
                    if (action.Page != 9) // only mouse buttons (page 9) come in pairs
                    {
                        return 0;
                    }
                    break;
            }
            if (action.Value == 0)
            {
                return 1;
            }
            return 2;
        }
        
        /// <summary>
        /// Records only while focused, in caret mode and with mouse recording on. The first event
        /// after a load with initial selection clears the block before it is recorded.
        /// </summary>
        void OnMouseHookEvent(object sender, MouseHook.MouseHookEventArgs args)
        {
            if (Focused && m_inputfocus && m_recordmouse)
            {
                if (m_initialstate)
                {
                    m_initialstate = false;
                    OnMenuDeleteAll(this, new EventArgs());
                }
                Rectangle r = InsertAction(Event.EnumDeviceType.Mouse, args.Usage, args.Page, args.Value, GetNextTime());
                r.Offset(-GetScrollValue(), 0);
                // The repaint runs from the new cell to a full client width, because every later
                // cell has shifted right.
                r.Width = this.ClientRectangle.Width;
                Invalidate(r);
            }
        }

        /// <summary>
        /// Keyboard events are recorded whenever the control is focused in caret mode; only events
        /// that are not recorded update the modifier state used for Ctrl and Shift clicks.
        /// </summary>
        void OnKeyboardHookEvent(object sender, KeyboardHook.KeyboardHookEventArgs args)
        {
            if (Focused && m_inputfocus)
            {
                if (m_initialstate)
                {
                    m_initialstate = false;
                    OnMenuDeleteAll(this, new EventArgs());
                }
                // The new cell is repainted from its left edge across a full client width, since
                // every later cell has shifted right.
                Rectangle r = InsertAction(Event.EnumDeviceType.Keyboard, args.Usage, args.Page, args.Value, GetNextTime());
                r.Offset(-GetScrollValue(), 0);
                r.Width = this.ClientRectangle.Width;
                Invalidate(r);
            }
            else
            {
                // Monitor the modifer keystate to pass to mouse click events
                m_keystate.UpdateState(args.Usage, args.Value);
            }
        }

        #region caret handling
        void CreateCaretThread()
        {
            // Started from OnCreateControl; CaretThreadProc ends the thread itself.
            m_caretthread = new Thread(new ThreadStart(CaretThreadProc));
            m_caretthread.Start();
        }
        
        /// <summary>
        /// Blinks every 350 ms on a background thread; the blink itself is posted to the UI
        /// thread so the items are only read there.
        /// </summary>
        void CaretThreadProc()
        {
            // The loop runs only while caret mode is on for blinking; the 350 ms sleep still runs
            // while it is off.
            while (Visible && Created) // Create/Destroy effectively control start and end of thread
            {
                if (m_inputfocus)
                {
                    try
                    {
                        // BeginInvoke throws InvalidOperationException once the window handle is
                        // gone, which ends the loop.
                        BeginInvoke(new MethodInvoker(BlinkCaret));
                    }
                    catch (InvalidOperationException)
                    {
                        break;
                    }
                }
                Thread.Sleep(350);
            }
        }

        private void BlinkCaret()
        {
            // OnPaint draws the caret only when this flag, m_inputfocus and Focused are all true.
            m_caretVisible = !m_caretVisible;
            int scroll = GetScrollValue();
            int x = GetCaretX() - scroll;
            // Repaints an m_caretwidth-wide strip centred on the caret.
            Rectangle r = new Rectangle(x - m_caretwidth / 2, 0, m_caretwidth, ClientRectangle.Height);
            Invalidate(r);
        }

        /// <summary>
        /// Sums the widths of the items before m_caretindex, in content coordinates; an index at or
        /// beyond the count gives the total width.
        /// </summary>
        int GetCaretX()
        {
            int x = 0;
            int index = 0;
            foreach (ActionItem item in m_items)
            {
                if (index == m_caretindex)
                {
                    return x;
                }
                x += item.Rectangle.Width;
                index++;
            }
            return x;
        }
        #endregion caret handling


        #region public internal handlers
        // Users calling these won't be signed/sealed so make them public, not protected
        public void ScrollbarValueChanged(object o, EventArgs args)
        {
            // Every cell shifts when the scroll value changes, so the whole client area is
            // repainted.
            Invalidate(ClientRectangle);
        }
        #endregion public internal handlers


        #region scrollbar access
        /// <summary>
        /// Without a scrollbar the control behaves as if it were never scrolled.
        /// </summary>
        int GetScrollValue()
        {
            if (m_scrollbar == null)
            {
                return 0;
            }
            else
            {
                return m_scrollbar.Value;
            }
        }

        /// <summary>
        /// Without a scrollbar this does nothing; ScrollBar.Value throws
        /// ArgumentOutOfRangeException for values outside Minimum..Maximum.
        /// </summary>
        void SetScrollValue(int val)
        {
            if (m_scrollbar != null)
            {
                m_scrollbar.Value = val;
            }
        }
        #endregion scrollbar access


        #region load/save data
        /// <summary>
        /// Replaces the items with new ActionItems built from the block's Action nodes and drops
        /// any other events. The caret goes to the end, Dirty is cleared, and everything is
        /// selected when initial selection is set.
        /// </summary>
        public void LoadData(ActionBlock block)
        {
            // Clear the items, load each action
            m_items.Clear();
            m_playback = block.PlaybackType;
            m_artist.PlaybackType = m_playback;
            foreach (Event action in block)
            {
                Action actionnode = action as Action;
                if (actionnode != null)
                {
                    m_items.Add(new ActionItem(actionnode.DeviceType, actionnode.Usage, actionnode.Page, actionnode.Value, actionnode.Time));
                }
            }
            m_caretindex = m_items.Count;
            m_dirty = false;
            if (m_initialstate)
            {
                SelectAll();
            }
            CalculateItemRects();
            Invalidate();
        }

        /// <summary>
        /// Appends one action per item to the given block without clearing it first; the Block
        /// getter passes a newly created block.
        /// </summary>
        public void SaveData(ActionBlock block)
        {
            // Save each action
            block.PlaybackType = m_playback;
            foreach (ActionItem item in m_items)
            {
                item.CreateAction(block);
            }
        }

        /// <summary>
        /// Unlike the select-all menu command, this keeps caret mode unchanged.
        /// </summary>
        public void SelectAll()
        {
            foreach (ActionItem item in m_items)
            {
                item.Selected = true;
            }
            Invalidate();
        }

        #endregion load/save data

        #region designer, disposal
        /// <summary>
        /// Both hooks are removed on every call, whether or not disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Destroy hook first so we don't leave a dangling hooking proc
            m_keyboard.Unhook();
            m_mouse.Unhook();
            // Destroy built controls
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The timer and context menu are created with components as their container, so Dispose
        /// releases them through components.Dispose().
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_polltimer = new System.Windows.Forms.Timer(this.components);
            this.m_contextmenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.SuspendLayout();
            // 
            // m_polltimer
            // 
            this.m_polltimer.Interval = 1;
            // 
            // m_contextmenu
            // 
            this.m_contextmenu.Name = "m_contextmenu";
            this.m_contextmenu.Size = new System.Drawing.Size(153, 26);
            // 
            // ActionBlockControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ActionBlockControl";
            this.Size = new System.Drawing.Size(237, 64);
            this.ResumeLayout(false);

        }
        #endregion designer, disposal
    }
}
