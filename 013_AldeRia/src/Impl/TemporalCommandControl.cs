/*
 * Edits a horizontal sequence of timed commands: LoadData copies a CommandTemporal into a list of
 * TemporalItem entries, the user changes them with the mouse and a context menu, and SaveData
 * writes the list back. Each entry is laid out left to right as its command name followed by the
 * running total of delays up to it. CalculateItemRects must run after any change to the list so
 * that painting, hit testing, caret position and the external scroll bar's range agree. A caret
 * index marks where inserts and pastes go, and a background thread blinks the caret by posting to
 * the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using BraveRia;
using BraveRia.Schema.SD;
using AldeRia.Utils;

namespace AldeRia.Impl
{
    internal class TemporalCommandControl : UserControl
    {
        private IContainer components;

        /// <summary>
        /// TemporalItem receives this list when it is created, so items built before the
        /// CommandList property is reassigned were given the earlier list.
        /// </summary>
        private CommandList m_commands = CommandList.CreateNode(null);
        private List<TemporalItem> m_items = new List<TemporalItem>();
        /// <summary>
        /// Insertion position from 0 to m_items.Count: the caret sits before the item with this
        /// index, or after the last item when it equals Count.
        /// </summary>
        private int m_caretindex = 0;
        /// <summary>
        /// Width in pixels used for the caret's hit zones at each item edge, its vertical inset,
        /// its redraw strip and the scroll margin.
        /// </summary>
        private int m_caretwidth = 4;
        /// <summary>
        /// True while the caret is active after a click between items; false after an item is
        /// clicked or Select All, which hides the caret and stops the blink thread from posting.
        /// </summary>
        private bool m_inputfocus = true;
        private CommandArtist m_artist = null;
        private ModifierKeyState m_keystate = new ModifierKeyState();
        private Brush m_background = SystemBrushes.Window;
        /// <summary>
        /// Label shown for entries without a command and on the matching menu entry.
        /// </summary>
        private string m_donothing = "< Do Nothing >";

        private ScrollBar m_scrollbar = null;

        private Thread m_caretthread = null;
        /// <summary>
        /// Toggled by BlinkCaret on each tick; OnPaint draws the caret only when this, m_inputfocus
        /// and Focused are all true.
        /// </summary>
        private bool m_caretVisible = false;

        private ContextMenuStrip m_contextmenu;

        /// <summary>
        /// Set by every editing action and cleared only by LoadData; SaveData leaves it unchanged.
        /// </summary>
        private bool m_dirty = false;

        public TemporalCommandControl()
        {
            // InitializeComponent must run first because it creates m_contextmenu, which
            // BuildContextMenu fills; the styles route all painting through OnPaint into a double
            // buffer and repaint on resize.
            InitializeComponent();
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            m_artist = new CommandArtist();
            BuildContextMenu();
        }

        /// <summary>
        /// Custom clipboard format under which copy stores a List&lt;TemporalClipboard&gt; and
        /// paste looks for it.
        /// </summary>
        public static string ClipboardDataFormat
        {
            get { return "AldeRia:CommandTemporal:List<TemporalClipboard>"; }
        }
        /// <summary>
        /// Shared by all calls to DrawData, so that static method needs no control instance.
        /// </summary>
        private static CommandArtist m_staticartist = new CommandArtist();
        /// <summary>
        /// Draws a read-only strip of a command sequence into any rectangle with the same layout as
        /// the control, but with no scrolling, no selection and every running time drawn, including
        /// the last one. Times accumulate: delays 100, 50 and 0 are labelled 100, 150 and 150.
        /// </summary>
        public static void DrawData(Graphics graphics, Rectangle rectangle, CommandTemporal command, CommandList commands, Brush background, string donothing)
        {
            graphics.FillRectangle(background, rectangle);

            int x = rectangle.Left;
            uint time = 0;
            m_staticartist.RestartDrawing(false);
            foreach (Temporal temporal in command)
            {
                time += temporal.Time;
                string name = CommandArtist.GetCommandName(temporal.Command, commands, donothing);
                Rectangle name_rect = m_staticartist.MeasureItem(name, rectangle.Height);
                Rectangle time_rect = m_staticartist.MeasureTime(time, rectangle.Height);
                name_rect.Offset(x, rectangle.Top);
                time_rect.Offset(x + name_rect.Width, rectangle.Top);
                x += name_rect.Width + time_rect.Width;
                m_staticartist.DrawItem(graphics, name, name_rect, false);
                m_staticartist.DrawTime(graphics, time, time_rect, false);
            }
        }

        /// <summary>
        /// Rebuilds the items from cmd, treating null as an empty sequence, puts the caret after
        /// the last item and clears the dirty flag; layout is recomputed before the repaint request
        /// so rectangles are valid when OnPaint runs.
        /// </summary>
        public void LoadData(CommandTemporal cmd)
        {
            m_items.Clear();
            if (cmd == null)
            {
                cmd = CommandTemporal.CreateNode(null);
            }
            foreach (Temporal temporal in cmd)
            {
                m_items.Add(new TemporalItem(temporal.Command, temporal.Time, m_commands, m_donothing));
            }
            m_caretindex = m_items.Count;
            m_dirty = false;
            CalculateItemRects();
            Invalidate();
        }

        /// <summary>
        /// Replaces the children of cmd with the current items, in order. Existing children are
        /// first gathered into a separate list and detached afterwards, so cmd is not being
        /// enumerated while their Parent changes; each item then adds its own entry through
        /// CreateTemporal.
        /// </summary>
        public void SaveData(CommandTemporal cmd)
        {
            List<Base> list = new List<Base>();
            foreach (Base temporal in cmd)
            {
                list.Add(temporal);
            }
            foreach (Base temporal in list)
            {
                temporal.Parent = null;
            }

            foreach (TemporalItem item in m_items)
            {
                item.CreateTemporal(cmd);
            }
        }

        public CommandList CommandList
        {
            get { return m_commands; }
            set { m_commands = value; }
        }

        public string DoNothingName
        {
            get { return m_donothing; }
            set { m_donothing = value; Invalidate(); }
        }

        public bool Dirty
        {
            get { return m_dirty; }
        }

        /// <summary>
        /// Write-only; the control reads Value as its horizontal offset, sets Value, Maximum and
        /// the change sizes, and repaints whenever the bar moves. Each assignment adds another
        /// ValueChanged handler to the bar it is given.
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
            set { m_background = value; Invalidate(); }
        }

        /// <summary>
        /// The blink thread starts once the control is created; its loop ends when the control is
        /// hidden or its handle is gone.
        /// </summary>
        protected override void OnCreateControl()
        {
            CreateCaretThread();
            base.OnCreateControl();
        }

        /// <summary>
        /// Focus changes repaint because item drawing depends on Focused and the caret is drawn
        /// only while focused.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            Invalidate();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            Invalidate();
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Item rectangles are stored in content coordinates, so each is shifted left by the scroll
        /// value before drawing. The last item's running time is not drawn, which is why hit
        /// testing and caret placement use only its name rectangle.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            graphics.FillRectangle(m_background, ClientRectangle);

            int offset = GetScrollValue();

            uint time = 0;
            m_artist.RestartDrawing(Focused);
            foreach (TemporalItem item in m_items)
            {
                time += item.Temporal.Time;
                Rectangle name_rect = item.ItemRectangle;
                Rectangle time_rect = item.TimeRectangle;
                name_rect.Offset(-offset, 0);
                time_rect.Offset(-offset, 0);
                m_artist.DrawItem(graphics, item.Name, name_rect, item.Selected);
                if (m_items.IndexOf(item) < m_items.Count - 1)
                {
                    m_artist.DrawTime(graphics, time, time_rect, item.Selected);
                }
            }

            // The caret is a vertical line inset m_caretwidth pixels from the top and bottom.
            if (m_caretVisible && m_inputfocus && Focused)
            {
                int x = GetCaretX() - offset;
                graphics.DrawLine(SystemPens.WindowText, x, m_caretwidth, x, ClientRectangle.Bottom - m_caretwidth);
            }
        }

        /// <summary>
        /// Only modifier state is tracked; OnMouseDown reads Control and Shift from it to choose
        /// how a click changes the selection.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            m_keystate.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            m_keystate.OnKeyUp(e);
        }

        /// <summary>
        /// A left click on an item body selects it and turns the caret off without moving the caret
        /// index; a click on an item's edge zone or on empty space clears the selection and moves
        /// the caret there.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            if (e.Button == MouseButtons.Left)
            {
                bool item = false;
                int index;
                int offset = GetScrollValue();
                Rectangle rect;

                index = HitTest(e.Location, out item);

                if (item)
                {
                    // The 3-pixel strip around the old caret is invalidated so the caret
                    // disappears now that m_inputfocus is false.
                    m_inputfocus = false;
                    rect = new Rectangle(GetCaretX() - 1 - offset, ClientRectangle.Top, 3, ClientRectangle.Height);
                    Invalidate(rect);
                    // Control toggles only the clicked item and leaves the rest of the selection
                    // as it is.
                    if (m_keystate.Control)
                    {
                        m_items[index].Selected = !m_items[index].Selected;
                        rect = m_items[index].Rectangle;
                        rect.Offset(-offset, 0);
                        Invalidate(rect);
                    }
                    else if (m_keystate.Shift)
                    {
                        // Shift selects the whole range from the earliest to the latest of the
                        // existing selection and the clicked index. Example: with items 2 and 4
                        // selected, a shift-click on 7 selects 2 through 7; with nothing selected
                        // only the clicked item is selected.
                        int first;
                        int last;
                        bool selected = GetSelectedItemBounds(out first, out last);
                        if (selected)
                        {
                            first = Math.Min(first, index);
                            last = Math.Max(last, index);
                            for (int i = first; i <= last; i++)
                            {
                                m_items[i].Selected = true;
                                rect = m_items[i].Rectangle;
                                rect.Offset(-offset, 0);
                                Invalidate(rect);
                            }
                        }
                        else
                        {
                            m_items[index].Selected = true;
                            rect = m_items[index].Rectangle;
                            rect.Offset(-offset, 0);
                            Invalidate(rect);
                        }
                    }
                    else
                    {
                        // A plain click clears every other selection, repainting only items that
                        // were selected, then selects the clicked item.
                        foreach (TemporalItem item2 in m_items)
                        {
                            if (item2.Selected)
                            {
                                rect = item2.Rectangle;
                                rect.Offset(-offset, 0);
                                Invalidate(rect);
                            }

                            item2.Selected = false;
                        }

                        m_items[index].Selected = true;
                        rect = m_items[index].Rectangle;
                        rect.Offset(-offset, 0);
                        Invalidate(rect);
                    }
                }
                else
                {
                    foreach (TemporalItem item2 in m_items)
                    {
                        if (item2.Selected)
                        {
                            rect = item2.Rectangle;
                            rect.Offset(-offset, 0);
                            Invalidate(rect);
                        }

                        item2.Selected = false;
                    }

                    // The old caret strip is invalidated before m_caretindex changes and the new
                    // one after, so both positions repaint.
                    rect = new Rectangle(GetCaretX() - 1 - offset, ClientRectangle.Top, 3, ClientRectangle.Height);
                    Invalidate(rect);
                    m_caretindex = index;
                    m_inputfocus = true;
                    Focus();
                    rect = new Rectangle(GetCaretX() - 1 - offset, ClientRectangle.Top, 3, ClientRectangle.Height);
                    Invalidate(rect);
                }
            }

            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                ShowContextMenu(e.Location);
            }
            base.OnMouseUp(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // If all items now fit within the control's width, the offset is reset so none stay
            // hidden to the left.
            int totalwidth = CalculateItemRects();
            if (Size.Width > totalwidth)
            {
                SetScrollValue(0);
            }
        }

        /// <summary>
        /// Menu positions are fixed: ShowContextMenu enables entries by index (0 Cut, 1 Copy, 2
        /// Paste, 4 Delete, 5 Delete All, 6 Select All, 8 Set Delay, 10 the do-nothing entry) and
        /// treats everything from index 12 on as command entries, so reordering this array requires
        /// updating those indexes.
        /// </summary>
        private void BuildContextMenu()
        {
            ToolStripItemCollection items = m_contextmenu.Items;

            ToolStripItem[] prologue =
            {
                new ToolStripMenuItem(AldeRiaRes.Resource.Manager.GetString("menu_cut"), Properties.Icons.Cut.ToBitmap(), OnMenuCut),
                new ToolStripMenuItem(AldeRiaRes.Resource.Manager.GetString("menu_copy"), Properties.Icons.Copy.ToBitmap(), OnMenuCopy),
                new ToolStripMenuItem(AldeRiaRes.Resource.Manager.GetString("menu_paste"), Properties.Icons.Paste.ToBitmap(), OnMenuPaste),
                new ToolStripSeparator(),
                new ToolStripMenuItem(AldeRiaRes.Resource.Manager.GetString("menu_delete"), Properties.Icons.Delete.ToBitmap(), OnMenuDelete),
                new ToolStripMenuItem(AldeRiaRes.Resource.Manager.GetString("menu_deleteall"), null, OnMenuDeleteAll),
                new ToolStripMenuItem(AldeRiaRes.Resource.Manager.GetString("menu_selectall"), null, OnMenuSelectAll),
                new ToolStripSeparator(),
                new ToolStripMenuItem(AldeRiaRes.Resource.Manager.GetString("menu_setdelay"),Properties.Icons.DelayDialog.ToBitmap(), OnMenuSetDelay),
                new ToolStripSeparator(),
                new ToolStripMenuItem(m_donothing, Properties.Icons.NoCommand.ToBitmap(), OnMenuNoCommand),
                new ToolStripSeparator(),
            };

            items.AddRange(prologue);
        }

        /// <summary>
        /// Updates the fixed entries for the current state and rebuilds the command entries on each
        /// opening. Paste and every insert entry are enabled only when nothing is selected, since
        /// inserts go to the caret; Cut, Copy, Delete and Set Delay need a selection.
        /// </summary>
        private void ShowContextMenu(Point pt)
        {
            bool selected = false;
            foreach (TemporalItem item in m_items)
            {
                if (item.Selected)
                {
                    selected = true;
                    break;
                }
            }

            bool clipboard = Clipboard.ContainsData(ClipboardDataFormat);

            m_contextmenu.Items[0].Enabled = selected;
            m_contextmenu.Items[1].Enabled = selected;
            m_contextmenu.Items[2].Enabled = (selected ? false : clipboard);
            m_contextmenu.Items[4].Enabled = selected;
            m_contextmenu.Items[5].Enabled = m_items.Count > 0;
            m_contextmenu.Items[6].Enabled = m_items.Count > 0;
            m_contextmenu.Items[8].Enabled = selected;
            m_contextmenu.Items[10].Enabled = !selected;
            m_contextmenu.Items[10].Text = m_donothing;
            // Command entries from the previous opening are removed before the current
            // CommandList's actions are appended.
            while (m_contextmenu.Items.Count > 12)
            {
                m_contextmenu.Items.RemoveAt(12);
            }
            if (m_commands != null)
            {
                foreach (Base commands in m_commands)
                {
                    // Only CommandAction children become menu entries; the Guid stored in Tag is
                    // what OnMenuCommand inserts.
                    CommandAction action = commands as CommandAction;
                    if (action != null)
                    {
                        ToolStripMenuItem item = new ToolStripMenuItem();
                        item.Text = action.Name;
                        item.Tag = action.Guid;
                        item.Click += OnMenuCommand;
                        item.Enabled = !selected;
                        m_contextmenu.Items.Add(item);
                    }
                }
            }

            m_contextmenu.Show(this, pt);
        }

        /// <summary>
        /// Cut is Copy followed by Delete of the same selection.
        /// </summary>
        private void OnMenuCut(object o, EventArgs args)
        {
            OnMenuCopy(o, args);
            OnMenuDelete(o, args);
        }

        /// <summary>
        /// Stores the command and delay of each selected item in list order; with nothing selected
        /// an empty list is stored.
        /// </summary>
        private void OnMenuCopy(object o, EventArgs args)
        {
            List<TemporalClipboard> list = new List<TemporalClipboard>();
            foreach (TemporalItem item in m_items)
            {
                if (item.Selected)
                {
                    list.Add(new TemporalClipboard(item.Temporal.Command, item.Temporal.Time));
                }
            }
            Clipboard.SetData(ClipboardDataFormat, list);
        }

        /// <summary>
        /// Each clipboard entry is inserted at the caret, which advances after each one, so pasted
        /// items keep their copied order. The dirty flag is set even when the clipboard holds no
        /// matching data.
        /// </summary>
        private void OnMenuPaste(object o, EventArgs args)
        {
            m_dirty = true;
            if (Clipboard.GetDataObject().GetDataPresent(ClipboardDataFormat))
            {
                List<TemporalClipboard> list = Clipboard.GetDataObject().GetData(ClipboardDataFormat) as List<TemporalClipboard>;
                if (list != null)
                {
                    foreach (TemporalClipboard temporal in list)
                    {
                        InsertTemporal(temporal.Command, temporal.Time);
                    }
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Keeps only unselected items. The caret index is clamped to the new count and otherwise
        /// left unchanged. Example: 5 items with the caret at 5, deleting 2 leaves the caret at 3.
        /// </summary>
        private void OnMenuDelete(object o, EventArgs args)
        {
            m_dirty = true;
            List<TemporalItem> list = new List<TemporalItem>();
            foreach (TemporalItem item in m_items)
            {
                if (!item.Selected)
                {
                    list.Add(item);
                }
            }
            m_items = list;
            if (m_caretindex > m_items.Count)
            {
                m_caretindex = m_items.Count;
            }
            CalculateItemRects();
            EnsureCaretScrolled();
            Invalidate();
        }

        /// <summary>
        /// Empties the list, puts the caret at 0 and scrolls back to the start.
        /// </summary>
        private void OnMenuDeleteAll(object o, EventArgs args)
        {
            m_dirty = true;
            m_items = new List<TemporalItem>();
            m_caretindex = 0;
            CalculateItemRects();
            SetScrollValue(0);
            Invalidate();
        }

        /// <summary>
        /// Selects every item and hides the caret.
        /// </summary>
        private void OnMenuSelectAll(object o, EventArgs args)
        {
            foreach (TemporalItem item in m_items)
            {
                item.Selected = true;
            }
            m_inputfocus = false;
            Invalidate();
        }

        /// <summary>
        /// Sets the delay of every selected item to the dialog's value; since labels show running
        /// totals, later labels change too, hence the relayout. A cancelled dialog changes nothing.
        /// </summary>
        private void OnMenuSetDelay(object o, EventArgs args)
        {
            SetDelayDialog dialog = new SetDelayDialog();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                foreach (TemporalItem item in m_items)
                {
                    if (item.Selected)
                    {
                        item.Temporal.Time = dialog.Value;
                    }
                }
                m_dirty = true;
                CalculateItemRects();
                Invalidate();
            }
        }

        /// <summary>
        /// Inserts the do-nothing entry at the caret with Guid.Empty as its command and zero delay.
        /// </summary>
        private void OnMenuNoCommand(object o, EventArgs args)
        {
            InsertTemporal(Guid.Empty, 0);
            Invalidate();
        }

        private void OnMenuCommand(object o, EventArgs args)
        {
            ToolStripMenuItem item = o as ToolStripMenuItem;
            if (item != null)
            {
                // The Guid comes from the Tag set in ShowContextMenu; the new item gets zero
                // delay.
                Guid guid = (Guid)item.Tag;
                InsertTemporal(guid, 0);
                Invalidate();
            }
        }

        /// <summary>
        /// Common insert path: the item goes in at the caret, the caret moves past it, layout is
        /// recomputed and the view scrolled so the caret stays visible. Returns the new item's
        /// Rectangle.
        /// </summary>
        private Rectangle InsertTemporal(Guid command, uint time)
        {
            m_dirty = true;
            TemporalItem item = new TemporalItem(command, time, m_commands, m_donothing);
            m_items.Insert(m_caretindex, item);
            m_caretindex++;
            CalculateItemRects();
            EnsureCaretScrolled();
            return item.Rectangle;
        }

        /// <summary>
        /// Any caret x within the first screen width resets the offset to 0; otherwise the offset
        /// moves just enough to show the caret with an m_caretwidth margin. Example: width 200,
        /// caret x 350, offset 0 gives 350 - 200 + 4 = 154.
        /// </summary>
        private void EnsureCaretScrolled()
        {
            int x = GetCaretX();
            if (x < ClientRectangle.Width)
            {
                SetScrollValue(0);
            }
            else if (x < GetScrollValue())
            {
                SetScrollValue(Math.Max(0, x - m_caretwidth));
            }
            else if (x > GetScrollValue() + ClientRectangle.Width)
            {
                SetScrollValue(x - ClientRectangle.Width + m_caretwidth);
            }
        }

        /// <summary>
        /// Lays items out from x = 0 in content coordinates, each name rectangle followed by the
        /// rectangle of its running time, stores both on the item and returns the total width. The
        /// scroll range covers that width plus room for the caret after the last item, with a page
        /// step equal to the bar's own width.
        /// </summary>
        private int CalculateItemRects()
        {
            int x = 0;
            uint time = 0;
            foreach (TemporalItem item in m_items)
            {
                time += item.Temporal.Time;
                Rectangle name_rect = m_artist.MeasureItem(item.Name, ClientRectangle.Height);
                Rectangle time_rect = m_artist.MeasureTime(time, ClientRectangle.Height);
                name_rect.Offset(x, 0);
                time_rect.Offset(x + name_rect.Width, 0);
                item.ItemRectangle = name_rect;
                item.TimeRectangle = time_rect;
                x += name_rect.Width + time_rect.Width;
            }
            if (m_scrollbar != null)
            {
                m_scrollbar.LargeChange = m_scrollbar.Size.Width;
                m_scrollbar.SmallChange = 1;
                m_scrollbar.Maximum = x + m_caretwidth;
            }
            return x;
        }

        /// <summary>
        /// Maps a point to an item or a caret position. A point in an item's left or right
        /// m_caretwidth edge zone returns the caret index before or after it with hititem false;
        /// anywhere else inside returns the item's index with hititem true. The last item is tested
        /// by its name rectangle only, and a point past all items returns Count. Example: an item
        /// spanning 0 to 60 with caret width 4: x 2 gives 0, x 58 gives 1, x 30 hits the item.
        /// </summary>
        private int HitTest(Point pt, out bool hititem)
        {
            hititem = false;
            int index = 0;
            int offset = GetScrollValue();

            foreach (TemporalItem item in m_items)
            {
                Rectangle rect = item.ItemRectangle;
                if (m_items.IndexOf(item) < m_items.Count - 1)
                {
                    rect = item.Rectangle;
                }
                rect.Offset(-offset, 0);
                if (rect.Contains(pt))
                {
                    Rectangle left = new Rectangle(rect.Left, rect.Top, m_caretwidth, rect.Height);
                    Rectangle right = new Rectangle(rect.Right - m_caretwidth, rect.Top, m_caretwidth, rect.Height);
                    if (left.Contains(pt))
                    {
                        hititem = false;
                        return index;
                    }
                    else if (right.Contains(pt))
                    {
                        hititem = false;
                        return index + 1;
                    }
                    else
                    {
                        hititem = true;
                        return index;
                    }
                }
                index++;
            }
            return index;
        }

        /// <summary>
        /// Finds the lowest and highest selected indexes; returns false, with both left at 0, when
        /// nothing is selected.
        /// </summary>
        private bool GetSelectedItemBounds(out int first, out int last)
        {
            first = 0;
            last = 0;
            bool found = false;
            int index = 0;

            foreach (TemporalItem item in m_items)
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

        private void CreateCaretThread()
        {
            m_caretthread = new Thread(CaretThreadProc);
            m_caretthread.Start();
        }

        /// <summary>
        /// Runs on a worker thread: every 350 ms, while the control is visible and created and the
        /// caret is active, it posts BlinkCaret to the UI thread. BeginInvoke throws
        /// InvalidOperationException once the window handle is unavailable, which ends the loop.
        /// </summary>
        private void CaretThreadProc()
        {
            while (Visible && Created)
            {
                if (m_inputfocus)
                {
                    try
                    {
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

        /// <summary>
        /// Runs on the UI thread; toggles the caret flag and repaints only a caret-wide strip
        /// centred on the caret.
        /// </summary>
        private void BlinkCaret()
        {
            m_caretVisible = !m_caretVisible;
            int offset = GetScrollValue();
            int x = GetCaretX() - offset;
            Rectangle rect = new Rectangle(x - (m_caretwidth / 2), 0, m_caretwidth, ClientRectangle.Height);
            Invalidate(rect);
        }

        /// <summary>
        /// Sums the widths of items before m_caretindex; non-last items count with their
        /// running-time area and the last with its name only, matching what OnPaint draws. Example:
        /// widths 60 and 40 with caret index 1 give x = 60; a caret at Count gives the full content
        /// width.
        /// </summary>
        private int GetCaretX()
        {
            int x = 0;
            int index = 0;
            foreach (TemporalItem item in m_items)
            {
                if (index == m_caretindex)
                {
                    return x;
                }
                else
                {
                    if (m_items.IndexOf(item) < m_items.Count - 1)
                    {
                        x += item.Rectangle.Width;
                    }
                    else
                    {
                        x += item.ItemRectangle.Width;
                    }
                }
                index++;
            }
            return x;
        }

        public void ScrollbarValueChanged(object o, EventArgs args)
        {
            // The whole client area repaints because every item shifts when the offset changes.
            Invalidate(ClientRectangle);
        }

        private int GetScrollValue()
        {
            // Without a scroll bar the content is never offset.
            if (m_scrollbar == null)
                return 0;
            return m_scrollbar.Value;
        }

        private void SetScrollValue(int val)
        {
            if (m_scrollbar != null)
            {
                m_scrollbar.Value = val;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The designer container owns the context menu, so disposing it releases the menu too.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_contextmenu = new ContextMenuStrip(this.components);
            this.SuspendLayout();
            // 
            // m_contextmenu
            // 
            this.m_contextmenu.Name = "m_contextmenu";
            this.m_contextmenu.Size = new System.Drawing.Size(153, 26);
            // 
            // TemporalCommandControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "TemporalCommandControl";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
