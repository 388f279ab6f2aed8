/*
 * Implements a Windows Forms control that divides a 0–100 percent range into stacked bands and
 * lets the user edit them with the mouse. Each Band stores only its upper bound in Value, and the
 * list is kept sorted by CompareBand, so a band spans from the previous band's Value (0 for the
 * first) up to its own. Painting goes through the static DrawData, which hands off to DrawBands;
 * DrawBands lays out one rectangle per band with GetBandRect and labels it with its range and
 * command. The mouse handlers rebuild the same rectangles to decide between dragging a boundary
 * and splitting a band. A header strip of CellHeight pixels at the top holds the toolbar, whose
 * buttons respace or reset the bands or report OK or Cancel through InplaceFinished.
 */
using System;
using Zalvazo.DeviceSeeds;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using AldeRia.Utils;
using BraveRia.Schema.SD;
using SaiPaint;

namespace AldeRia
  {
  public class BandedEditor : UserControl
    {
    public BandedEditor()
      {
      InitializeComponent();
      // Double-buffered user painting with redraw on resize, since OnPaint redraws every band each
      // time and band heights are proportional to the client height.
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      SetStyle(ControlStyles.UserPaint, true);
      SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
      SetStyle(ControlStyles.ResizeRedraw, true);

      ApplyLocalizationStrings();

      // Starts the control with a single band covering 0–100, so every percentage falls into some
      // band before a caller assigns Bands.
      ClearAllBands();
      }

    private void ApplyLocalizationStrings()
      {
      // Each localized string falls back to the designer text when it is null.
      Even.Text = Pr0fileEditorForms.Localize.SpaceEvenly ?? Even.Text;
      Clear.Text = Pr0fileEditorForms.Localize.Clear ?? Clear.Text;
      OkButton.Text = Pr0fileEditorForms.Localize.OK ?? OkButton.Text;
      CancelButton.Text = Pr0fileEditorForms.Localize.Cancel ?? CancelButton.Text;

      Even.ToolTipText = Pr0fileEditorForms.Localize.SpaceEvenly ?? Even.ToolTipText;
      Clear.ToolTipText = Pr0fileEditorForms.Localize.Clear ?? Clear.ToolTipText;
      OkButton.ToolTipText = Pr0fileEditorForms.Localize.OK ?? OkButton.ToolTipText;
      CancelButton.ToolTipText = Pr0fileEditorForms.Localize.Cancel ?? CancelButton.ToolTipText;
      }

    /// <summary>
    /// Maps a y coordinate in rectangle to the band under it. The percentage is flipped for
    /// MinimumOnBottom, and the first band in list order whose Value exceeds it is returned.
    /// Example: with rectangle top 0 and height 200, y 150 gives 75, which MinimumOnBottom flips to
    /// 25, so with bands 40 and 100 the 40 band is chosen. Returns null when bands is null or no
    /// Value lies above the percentage.
    /// </summary>
    public static Band BandFromY(Rectangle rectangle, Bands bands, int y, ControlAxis.EnumAxisOrientation orientation)
      {
      Band val = null;
      if (bands != null)
        {
        UInt32 percent = GetPercentage(rectangle, y);

        if (orientation == ControlAxis.EnumAxisOrientation.MinimumOnBottom)
          {
          percent = (UInt32)(100 - percent);
          }

        foreach (Band band in bands)
          {
          if (percent < band.Value)
            {
            val = band;
            break;
            }
          }
        }

      return val;
      }

    /// <summary>
    /// Rebuilds the band rectangles in order until it reaches the band whose Value equals value,
    /// and returns that rectangle. Returns Rectangle.Empty when no band has exactly that Value.
    /// </summary>
    private static Rectangle BandRectangle(Rectangle rectangle, Bands bands, uint value, ControlAxis.EnumAxisOrientation orientation)
      {
      Rectangle found = Rectangle.Empty;
      UInt32 low = 0;
      foreach (Band band in bands)
        {
        Rectangle rc = GetBandRect(low, band.Value, rectangle, orientation);
        if (band.Value == value)
          {
          found = rc;
          break;
          }
        low = band.Value;
        }
      return found;
      }

    /// <summary>
    /// Convenience overload that passes -1 as the highlight. No band range contains -1, so nothing
    /// is highlighted.
    /// </summary>
    public static void DrawData(Graphics graphics, Rectangle rectangle, int cellheight, Brush headerBackgroundBrush, Color headerBackgroundColor, CommandList commandList, NodeControl templateControl, ControlProgrammable assignmentControl,
      Bands bands, ControlAxis.EnumAxisOrientation orientation, Brush bandsBackgroundBrush, Color bandsBackgroundColor,
      bool leftticks, bool rightticks, int tickWidth, bool hot, bool fallback)
      {
      DrawData(graphics, rectangle, cellheight, headerBackgroundBrush, headerBackgroundColor, commandList, templateControl, assignmentControl, bands, orientation, bandsBackgroundBrush, bandsBackgroundColor, leftticks, rightticks, tickWidth, hot, fallback, -1);
      }

    /// <summary>
    /// Shared painter used by OnPaint and callable without an instance. It drops the top cellheight
    /// pixels (the header and toolbar strip), then either fills a plain area when bands is null or
    /// delegates to DrawBands. Null brushes fall back to the system Control and Window brushes;
    /// graphics and templateControl must not be null.
    /// </summary>
    public static void DrawData(Graphics graphics, Rectangle rectangle, int cellheight, Brush headerBackgroundBrush, Color headerBackgroundColor, CommandList commandList, NodeControl templateControl, ControlProgrammable assignmentControl,
      Bands bands, ControlAxis.EnumAxisOrientation orientation, Brush bandsBackgroundBrush, Color bandsBackgroundColor,
      bool leftticks, bool rightticks, int tickWidth, bool hot, bool fallback, int HighlightPercentage)
      {
      if (graphics == null) { throw new ArgumentNullException("graphics"); }
      if (templateControl == null) { throw new ArgumentNullException("templateControl"); }
      if (headerBackgroundBrush == null) { headerBackgroundBrush = SystemBrushes.Control; }
      if (bandsBackgroundBrush == null) { bandsBackgroundBrush = SystemBrushes.Window; }

      // set tool bar area as clear
      rectangle.Y += cellheight;
      rectangle.Height -= cellheight;

      // Without bands, the tick columns are drawn and cut off the sides, and the rest is filled
      // with a single frame line along its top.
      if (bands == null)
        {
        if (tickWidth > 0)
          {
          // Left ticks shift X as well as narrowing the area; right ticks only narrow it, since
          // they take the right edge.
          if (leftticks) { DrawTicks(graphics, rectangle.Left, rectangle.Top, tickWidth, rectangle.Height); rectangle.X += tickWidth; rectangle.Width -= tickWidth; }
          if (rightticks) { DrawTicks(graphics, rectangle.Right - tickWidth, rectangle.Top, tickWidth, rectangle.Height); rectangle.Width -= tickWidth; }
          }
        graphics.FillRectangle(bandsBackgroundBrush, rectangle);
        graphics.DrawLine(SystemPens.WindowFrame, rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Top);
        return;
        }

      DrawBands(graphics, rectangle, commandList, templateControl, bands, headerBackgroundBrush, headerBackgroundColor, bandsBackgroundBrush, bandsBackgroundColor, leftticks, rightticks, tickWidth, orientation, hot, fallback, HighlightPercentage);
      }

    /// <summary>
    /// Repaints only when the value changes; OnPaint draws the axis line at this percentage of the
    /// band area.
    /// </summary>
    public UInt32 AxisPercent
      {
      get { return m_axispercent; }
      set
        {
        if (m_axispercent != value)
          {
          m_axispercent = value;
          Invalidate();
          }
        }
      }

    /// <summary>
    /// The same position expressed on a 0–65535 scale. Example: AxisPercent 50 reads as
    /// 50*65535/100 = 32767.5, which Math.Round's default to-even rounding makes 32768. Setting
    /// 32768 gives 3276800/65535 ≈ 50.0008, which is stored as 50.
    /// </summary>
    public UInt32 AxisValue
      {
      get { return (UInt32)Math.Round((float)(m_axispercent * 65535u) / 100.0f); }

      set
        {
        // Clamped first so that value * 100u stays within UInt32 and the result within 0–100.
        if (value > 65535u)
          value = 65535u;
        UInt32 percent = (UInt32)Math.Round((float)(value * 100u) / 65535.0f);
        AxisPercent = percent;
        }
      }

    public ControlAxis.EnumAxisOrientation Orientation
      {
      get { return m_orientation; }
      set
        {
        m_orientation = value;
        Invalidate();
        }
      }

    public NodeControl TemplateControl
      {
      get { return m_templateControl; }
      set { m_templateControl = value; }
      }

    public ControlProgrammable AssignmentControl
      {
      get { return m_assignmentControl; }
      set { m_assignmentControl = value; }
      }

    public Bands Bands
      {
      get
        {
        m_bands.DownSaveFlag(true);
        return m_bands;
        }

      set
        {
        // A null assignment is replaced by a new empty collection, and an empty collection
        // receives the default single 0–100 band, so the editor never holds zero bands. Otherwise
        // the children are sorted by Value, because painting and hit testing walk them in
        // ascending order.
        if (value == null)
          {
          m_bands = new Bands(null);
          }
        else
          {
          m_bands = value;
          }
        if (m_bands.NChildren == 0)
          {
          // set default value (full range) if there is no band specified
          this.ClearAllBands();
          }
        else
          {
          m_bands.SortChildren(CompareBand);
          }

        Invalidate();
        }
      }

    /// <summary>
    /// Splits the band that contains the current axis percentage at that percentage.
    /// </summary>
    public void SplitAtAxisValue()
      {
      SplitAtValue(m_axispercent);
      }

    /// <summary>
    /// Removes every band and adds one band with Value 100, which spans the whole 0–100 range.
    /// </summary>
    public void ClearAllBands()
      {
      // Children are gathered into a list first and only detached afterwards, so the foreach over
      // m_bands completes before any Parent is changed.
      List<BraveRia.Base> oldbands = new List<BraveRia.Base>();
      foreach (BraveRia.Base band in m_bands)
        {
        oldbands.Add(band);
        }
      foreach (BraveRia.Base node in oldbands)
        {
        node.Parent = null;
        }

      Band band0 = Band.CreateNode(m_bands);
      band0.Value = 100;
      Invalidate();
      }

    /// <summary>
    /// Rewrites each Value as the rounded running sum of 100/count, so bands keep their order and
    /// the last one ends at about 100. Example: three bands get 33, 67 and 100 (33.3, 66.7 and
    /// 100.0 rounded). Each band's Command is left as it was.
    /// </summary>
    public void SpaceBandsEvenly()
      {
      Int32 count = m_bands.NChildren;
      if (count > 0)
        {
        double bands = (((float)100) / ((float)count));
        double sum = 0;

        foreach (Band band in m_bands)
          {
          sum += bands;
          band.Value = (UInt32)Math.Round(sum);
          }
        Invalidate();
        }
      }

    /// <summary>
    /// Height in pixels of the strip along each band edge that the mouse handlers treat as a drag
    /// handle.
    /// </summary>
    public Int32 HotTrackArea
      {
      get { return m_hottrack; }
      set { m_hottrack = value; }
      }

    public Boolean LeftTicks
      {
      get { return m_leftticks; }
      set
        {
        m_leftticks = value;
        Invalidate();
        }
      }

    public Boolean RightTicks
      {
      get { return m_rightticks; }
      set
        {
        m_rightticks = value;
        Invalidate();
        }
      }

    public Int32 TickWidth
      {
      get { return m_tickwidth; }
      set
        {
        m_tickwidth = value;
        Invalidate();
        }
      }

    public Pen AxisPen
      {
      get { return m_axispen; }
      set
        {
        m_axispen = value;
        Invalidate();
        }
      }

    public Boolean DrawAxis
      {
      get { return m_drawaxis; }
      set
        {
        m_drawaxis = value;
        Invalidate();
        }
      }

    public Brush HeaderBackgroundBrush
      {
      get { return m_headerBackground; }
      set { m_headerBackground = value; }
      }

    public Color HeaderBackgroundColor
      {
      get { return m_headerbackgroundColor; }
      set { m_headerbackgroundColor = value; }
      }

    public Brush BandsBackgroundBrush
      {
      get { return m_bandsBackground; }
      set { m_bandsBackground = value; Invalidate(); }
      }

    public Color BandsBackgroundColor
      {
      get { return m_bandsBackgroundColor; }
      set { m_bandsBackgroundColor = value; }
      }

    /// <summary>
    /// Height of the header strip that holds the toolbar. Drawing, the axis line, the Cursor
    /// override and the toolbar position all measure the band area from below it.
    /// </summary>
    public Int32 CellHeight
      {
      get { return m_cellHeight; }
      set { m_cellHeight = value; }
      }

    public CommandList Commandlist
      {
      get { return m_commandlist; }
      set { m_commandlist = value; }
      }

    /// <summary>
    /// Hooks Toolbar_Layout and swaps in the custom toolbar renderer. It then forces a layout pass
    /// tagged "Bounds" so the toolbar is placed under the current CellHeight right away.
    /// </summary>
    protected override void OnLoad(EventArgs e)
      {
      base.OnLoad(e);

      Layout += this.Toolbar_Layout;

      toolStrip1.Renderer = new BandedEditorToolStripRenderer();
      toolStripContainer1.Size = new Size(209, 25);
      this.PerformLayout(this, "Bounds");
      }

    /// <summary>
    /// Inside the header strip the arrow cursor is reported regardless of what the mouse handlers
    /// set, so the toolbar never shows a resize or split cursor. Below the strip the stored cursor
    /// is returned.
    /// </summary>
    public override Cursor Cursor
      {
      get
        {
        Point location = PointToClient(Cursor.Position);
        if (location.Y >= this.CellHeight)
          {
          return base.Cursor;
          }
        return Cursors.Arrow;
        }

      set
        {
        base.Cursor = value;
        }
      }

    /// <summary>
    /// Reacts only to layout passes for this control's Bounds. It pins each ToolStripContainer
    /// child to the header strip, with its bottom edge at CellHeight - 1 and its width equal to the
    /// client width.
    /// </summary>
    private void Toolbar_Layout(object sender, LayoutEventArgs e)
      {
      if ((e.AffectedControl != null) && (e.AffectedProperty != null))
        {
        if ((e.AffectedProperty.ToString() == "Bounds") && object.ReferenceEquals(this, sender))
          {
          foreach (Control control in Controls)
            {
            ToolStripContainer serTools = control as ToolStripContainer;
            if (serTools != null)
              {
              control.Location = new Point(0, this.CellHeight - control.Height - 1);
              control.Width = ClientRectangle.Width;
              }
            }
          }
        }
      }

    /// <summary>
    /// Paints in the hot state with no fallback and no highlight, then optionally overlays the axis
    /// line.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
      {
      DrawData(e.Graphics, ClientRectangle, this.CellHeight, this.HeaderBackgroundBrush, this.HeaderBackgroundColor, Commandlist, TemplateControl, AssignmentControl, m_bands, Orientation, this.BandsBackgroundBrush, this.BandsBackgroundColor, this.LeftTicks, this.RightTicks, this.TickWidth, true, false);

      if (m_drawaxis)
        {
        int ticks = 0;
        if (LeftTicks) { ticks = TickWidth; }
        int rightticks = 0;
        if (RightTicks) { rightticks = TickWidth; }

        Rectangle g = ClientRectangle;
        g.Y += CellHeight;
        g.Height -= CellHeight;
        if (m_orientation == ControlAxis.EnumAxisOrientation.MinimumOnBottom)
          {
          int y = g.Bottom - (int)((((long)g.Height) * ((Int64)m_axispercent)) / 100);
          e.Graphics.DrawLine(m_axispen, g.Left + ticks, y, g.Right - rightticks, y);
          }
        else
          {
          int y = g.Top + (int)((((long)g.Height) * ((Int64)m_axispercent)) / 100);
          e.Graphics.DrawLine(m_axispen, g.Left + ticks, y, g.Right - rightticks, y);
          }
        }
      }

    /// <summary>
    /// While dragging, it moves the dragged band's upper bound to the pointer's percentage, clamped
    /// to the range StartDragging left between its neighbours. Otherwise it only sets the cursor to
    /// preview what a left press would do at that spot.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
      {
      if (m_dragging)
        {
        if (m_dragband != null)
          {
          UInt32 percent = GetPercentage(e.Y);
          if (percent < m_mindrag) { percent = m_mindrag; }
          if (percent > m_maxdrag) { percent = m_maxdrag; }
          m_dragband.Value = percent;
          Invalidate();
          }
        }
      else
        {
        // Walks the bands with a running low bound so that each band rectangle matches the one
        // painted.
        UInt32 low = 0;
        foreach (Band val in m_bands)
          {
          Rectangle bandrect = GetBandRect(low, val.Value, BandsRectangle(ClientRectangle), Orientation);

          if (bandrect.Contains(e.Location))
            {
            Rectangle uppertest = new Rectangle(bandrect.Left, bandrect.Top, bandrect.Width, m_hottrack);
            Rectangle lowertest = new Rectangle(bandrect.Left, bandrect.Bottom - m_hottrack, bandrect.Width, m_hottrack);
            // With the minimum on the bottom, boundary low is the band's bottom edge.
            if (Orientation == ControlAxis.EnumAxisOrientation.MinimumOnBottom) { Rectangle swap = uppertest; uppertest = lowertest; lowertest = swap; }

            // Within m_hottrack pixels of a band's top edge (bottom edge with the minimum on the
            // bottom), the code treats that edge as boundary low, and the first band (low 0) has
            // no draggable boundary there. Near the other edge the boundary is Value, and the band
            // ending at 100 has none. Anywhere else in the band a press splits it.
            if (uppertest.Contains(e.Location))
              {
              //lower band top, which is same as the higher band bottom, which is same as the axis threshold
              if (low == 0) { break; }
              Cursor = Cursors.SizeNS;
              break;
              }
            else if (lowertest.Contains(e.Location))
              {
              //lower band top, which is same as the higher band bottom, which is same as the axis threshold
              if (val.Value == 100) { break; }
              Cursor = Cursors.SizeNS;
              break;
              }
            else
              {
              Cursor = Cursors.HSplit;
              break;
              }
            }
          low = val.Value;
          }
        }
      }

    /// <summary>
    /// A left press runs the same hit test as hover. Near a boundary it starts a drag of that
    /// boundary's value; anywhere else inside a band it splits the band at the pointer's
    /// percentage. The outer limits 0 and 100 are never dragged.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
      {
      if (e.Button == MouseButtons.Left)
        {
        UInt32 low = 0;
        foreach (Band val in m_bands)
          {
          Rectangle bandrect = GetBandRect(low, val.Value, BandsRectangle(ClientRectangle), Orientation);

          if (bandrect.Contains(e.Location))
            {
            Rectangle uppertest = new Rectangle(bandrect.Left, bandrect.Top, bandrect.Width, m_hottrack);
            Rectangle lowertest = new Rectangle(bandrect.Left, bandrect.Bottom - m_hottrack, bandrect.Width, m_hottrack);
            // With the minimum on the bottom, boundary low is the band's bottom edge.
            if (Orientation == ControlAxis.EnumAxisOrientation.MinimumOnBottom) { Rectangle swap = uppertest; uppertest = lowertest; lowertest = swap; }

            if (uppertest.Contains(e.Location))
              {
              //lower band top, which is same as the higher band bottom, which is same as the axis threshold
              if (low == 0) { break; }
              // A band's lower boundary is the previous band's Value, so dragging it means
              // dragging that previous band.
              StartDragging(low);
              break;
              }
            else if (lowertest.Contains(e.Location))
              {
              //lower band top, which is same as the higher band bottom, which is same as the axis threshold
              if (val.Value == 100) { break; }
              StartDragging(val.Value);
              break;
              }
            else
              {
              UInt32 percent = GetPercentage(e.Y);
              SplitAtValue(percent);
              break;
              }
            }
          low = val.Value;
          }
        }
      }

    /// <summary>
    /// Ends a drag. The band Value was already written on each move, so nothing more is committed
    /// here.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e)
      {
      if (m_dragging)
        {
        m_dragging = false;
        m_dragband = null;
        }
      }

    /// <summary>
    /// Finds the first band whose Value is above percent, lowers it to percent, adds a new band
    /// carrying the old upper bound, and re-sorts. Example: with the single band 100, a press at 40
    /// leaves bands 40 and 100, and the existing band object keeps its Command for the lower part.
    /// A percent of 100 or more finds no band and changes nothing.
    /// </summary>
    private void SplitAtValue(UInt32 percent)
      {
      foreach (Band band in m_bands)
        {
        if (band.Value > percent)
          {
          UInt32 low = band.Value;
          band.Value = percent;

          // The new band is created with m_bands as its parent. Re-sorting places it right after
          // the shortened band.
          Band nband = new Band(m_bands);
          nband.Value = low;
          m_bands.SortChildren(CompareBand);

          Invalidate();
          break;
          }
        }
      }

    /// <summary>
    /// Fills a tick column and draws nine lines at each tenth of its height. Example: a height of
    /// 100 puts lines at 10 through 90 pixels below the top.
    /// </summary>
    private static void DrawTicks(Graphics g, int left, int top, int width, int height)
      {
      Rectangle rc = new Rectangle(left, top, width, height);
      g.FillRectangle(SystemBrushes.Control, rc);
      double spacing = ((float)rc.Height) / 10.0f;
      for (int i = 1; i < 10; ++i)
        {
        int y = rc.Top + (int)(i * spacing);
        g.DrawLine(SystemPens.WindowFrame, rc.Left, y, rc.Right, y);
        }
      }

    /// <summary>
    /// Converts a low–high percentage span into pixels within rect, measuring from the bottom when
    /// MinimumOnBottom and from the top otherwise. Both the offset and the height round up.
    /// Example: rect height 200, low 40, high 100 gives a 120-pixel band. With MinimumOnBottom its
    /// top is at rect.Top; otherwise its top is 80 pixels below rect.Top.
    /// </summary>
    private static Rectangle GetBandRect(UInt32 low, UInt32 high, Rectangle rect, ControlAxis.EnumAxisOrientation orientation)
      {
      if (orientation == ControlAxis.EnumAxisOrientation.MinimumOnBottom)
        {
        int top = rect.Bottom - (int)Math.Ceiling((((double)rect.Height) * ((double)high)) / 100);
        int height = (int)Math.Ceiling((((double)rect.Height) * ((double)(high - low))) / 100);
        return new Rectangle(rect.Left, top, rect.Width, height);
        }
      else
        {
        int top = rect.Top + (int)Math.Ceiling((((double)rect.Height) * ((double)low)) / 100);
        int height = (int)Math.Ceiling((((double)rect.Height) * ((double)(high - low))) / 100);
        return new Rectangle(rect.Left, top, rect.Width, height);
        }
      }

    /// <summary>
    /// Builds the label text "low% - high%" using the current culture. With MaximumOnBottom both
    /// ends are shown as 100 minus the stored value, so a stored span of 0–40 reads "100% - 60%".
    /// </summary>
    private static string FormatBandString(UInt32 low, UInt32 high, ControlAxis.EnumAxisOrientation orientation)
      {
      if (orientation == ControlAxis.EnumAxisOrientation.MaximumOnBottom)
        {
        low = (100 - low);
        high = (100 - high);
        }
      return low.ToString(CultureInfo.CurrentCulture) + "% - " + high.ToString(CultureInfo.CurrentCulture) + "%";
      }

    /// <summary>
    /// Sets up a drag of the band whose Value equals bandval. Its limits are one above the previous
    /// band's Value and one below the next band's (1 and 99 at the ends). Example: with bands 30,
    /// 60 and 100 and bandval 60, the limits are 31 and 99. If no band matches exactly, m_dragging
    /// is not set and nothing moves.
    /// </summary>
    private void StartDragging(UInt32 bandval)
      {
      m_mindrag = 1;
      m_maxdrag = 99;
      m_dragband = null;

      foreach (Band band in m_bands)
        {
        if (band.Value < bandval)
          {
          m_mindrag = band.Value + 1;
          }
        else if (band.Value > bandval)
          {
          m_maxdrag = (band.Value - 1);
          break;
          }
        else
          {
          m_dragging = true;
          m_dragband = band;
          }
        }
      }

    /// <summary>
    /// Integer percentage of y within rectangle, truncated and clamped to 0–100. Example: top 20,
    /// height 200 and y 120 give (100*100)/200 = 50.
    /// </summary>
    private static UInt32 GetPercentage(Rectangle rectangle, int y)
      {
      y -= rectangle.Top;
      if (y < 0) { return 0; }
      if (y > rectangle.Height) { return 100; }
      return (UInt32)((y * 100) / rectangle.Height);
      }

    /// <summary>
    /// As the static overload, measured against the band area below the header cell, and from its
    /// bottom edge when the minimum is on the bottom, so mouse hit tests line up with painting.
    /// </summary>
    private UInt32 GetPercentage(Int32 y)
      {
      Rectangle rectangle = this.BandsRectangle(ClientRectangle);
      // Mirrors y inside the band area. Example: with top 20 and bottom 220, y 70 becomes 170,
      // which is 150 below the top, giving 75 percent.
      if (Orientation == ControlAxis.EnumAxisOrientation.MinimumOnBottom) { y = rectangle.Top + rectangle.Bottom - y; }
      y -= rectangle.Top;
      if (y < 0) { return 0; }
      if (y > rectangle.Height) { return 100; }
      return (UInt32)((y * 100) / rectangle.Height);
      }

    /// <summary>
    /// Draws with the given background colour so the text cell matches the band fill.
    /// </summary>
    private static void DrawBandName(Graphics graphics, String val, Rectangle rc, Color backgroundColor)
      {
      TextRenderer.DrawText(graphics, val, SystemFonts.DefaultFont, rc, SystemColors.WindowText, backgroundColor, TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform);
      }

    /// <summary>
    /// Clips to the band, draws an action command's data in the data row below the label row, and
    /// resets the clip afterwards. When not hot, blend brushes are overlaid on that row. A
    /// CommandAction gets the fallback-dependent blend and then the lighter blend as well; other
    /// command types get only the lighter blend. A null command draws nothing.
    /// </summary>
    private static void DrawBandData(Graphics graphics, Rectangle rectangle, Command command, Boolean hot, Boolean fallback)
      {
      if (command == null) { return; }

      graphics.SetClip(rectangle);

      CommandAction action = command as CommandAction;

      Rectangle assignmentRectangle = AssignmentDataRectangle(rectangle);

      if (action != null)
        {
        ActionCommandEditor.DrawData(graphics, assignmentRectangle, assignmentRectangle.Height, action, SystemBrushes.Window);
        if (!hot)
          {
          graphics.FillRectangle(fallback ? UIColors.WindowBlendBrush : UIColors.WindowBlendBrushLess, assignmentRectangle);
          }
        }

      if (!hot)
        {
        graphics.FillRectangle(UIColors.WindowBlendBrushLess, assignmentRectangle);
        }

      graphics.ResetClip();
      }

    /// <summary>
    /// Orders bands ascending by Value for SortChildren, with equal Values comparing as 0. Anything
    /// other than a Band makes the as-cast yield null, which throws ArgumentNullException.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1"),
#pragma warning disable 1591
    SuppressMessageAttribute("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Scope = "member", Target = "AldeRia.BandedEditor.#CompareBand(BraveRia.Base,BraveRia.Base)")]
    public int CompareBand(BraveRia.Base first, BraveRia.Base second)
      {
      Band b1 = first as Band;
      Band b2 = second as Band;

      if (b1 == null) { throw new ArgumentNullException("first"); }
      if (b2 == null) { throw new ArgumentNullException("second"); }

      if (b1.Value < b2.Value) { return -1; }
      if (b1.Value > b2.Value) { return 1; }
      return 0;
      }

    /// <summary>
    /// Fills the header strip and writes the template control's name. For Band, MouseX and MouseY
    /// assignments it appends " = " and a localized role label; Button and Axis roles add nothing.
    /// </summary>
    private static void DrawHeader(Graphics graphics, Rectangle rectangle, int cellheight, Brush headerBackgroundBrush, Color headerBackgroundColor, NodeControl templateControl, ControlProgrammable assignmentControl)
      {
      rectangle.Height = cellheight;
      graphics.FillRectangle(headerBackgroundBrush, rectangle);

      rectangle = AssignmentDescriptionRectangle(rectangle);

      string val = templateControl.Name;

      if (assignmentControl != null)
        {
        switch (assignmentControl.RoleType)
          {
          case PersistRole.EnumRoleType.Button:
            break;
          case PersistRole.EnumRoleType.Axis:
            break;
          case PersistRole.EnumRoleType.Band:
            {
            val = val + " = " + Pr0fileEditorForms.Localize.Bands;
            break;
            }
          case PersistRole.EnumRoleType.MouseX:
            {
            val = val + " = " + Pr0fileEditorForms.Localize.MouseX;
            break;
            }
          case PersistRole.EnumRoleType.MouseY:
            {
            val = val + " = " + Pr0fileEditorForms.Localize.MouseY;
            break;
            }
          }
        }
      TextRenderer.DrawText(graphics, val, SystemFonts.DefaultFont, rectangle, SystemColors.WindowText, headerBackgroundColor, TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform);
      }

    /// <summary>
    /// The line segments above the tick columns are drawn with the header brush, so the frame line
    /// spans only the band area between them.
    /// </summary>
    private static void DrawLineBelowHeader(Graphics graphics, Rectangle rectangle, Brush headerBackground, bool leftticks, bool rightticks, int tickWidth)
      {
      if (leftticks || rightticks)
        {
        using (Pen pen = new Pen(headerBackground))
          {
          if (rightticks)
            {
            graphics.DrawLine(pen, rectangle.Right - tickWidth, rectangle.Top, rectangle.Right, rectangle.Top);
            rectangle.Width -= tickWidth;
            }
          if (leftticks)
            {
            graphics.DrawLine(pen, rectangle.Left, rectangle.Top, rectangle.Left + tickWidth, rectangle.Top);
            rectangle.X += tickWidth;
            rectangle.Width -= tickWidth;
            }
          }
        }
      graphics.DrawLine(SystemPens.WindowFrame, rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Top);
      }

    /// <summary>
    /// Processes the bands in order. For each one it fills the rectangle from GetBandRect, draws
    /// its boundary line, and labels it with the control name, range and command name. It then
    /// draws the command's data and highlights the band if HighlightPercentage falls in its range.
    /// Frame lines finally close the top and bottom of the whole area.
    /// </summary>
    private static void DrawBands(Graphics graphics, Rectangle rectangle, CommandList commandList, NodeControl templateControl, Bands role, Brush headerBackgroundBrush, Color headerBackgroundColor, Brush bandsBackgroundBrush, Color bandsBackgroundColor, Boolean leftticks, Boolean rightticks, Int32 tickwidth, BraveRia.Schema.SD.ControlAxis.EnumAxisOrientation orientation, bool hot, bool fallback, int HighlightPercentage)
      {
      if (leftticks)
        {
        DrawTicks(graphics, rectangle.Left, rectangle.Top, tickwidth, rectangle.Height);
        }
      if (rightticks)
        {
        DrawTicks(graphics, rectangle.Right - tickwidth, rectangle.Top, tickwidth, rectangle.Height);
        }
      int width = rectangle.Width;
      int left = rectangle.Left;
      if (leftticks) { width -= tickwidth; left += tickwidth; }
      if (rightticks) { width -= tickwidth; }

      // low carries the previous band's Value, so each band spans from its predecessor's bound to
      // its own.
      uint low = 0;
      foreach (Band band in role)
        {
        CommandList cl = commandList;
        Rectangle rc = GetBandRect(low, band.Value, new Rectangle(left, rectangle.Top, width, rectangle.Height), orientation);

        graphics.FillRectangle(bandsBackgroundBrush, rc);
        if (orientation == ControlAxis.EnumAxisOrientation.MinimumOnBottom)
          {
          // draw bottom border of the band range
          graphics.DrawLine(SystemPens.WindowFrame, rc.Left, rc.Bottom, rc.Right, rc.Bottom);
          }
        else
          {
          // draw top border of the band range
          graphics.DrawLine(SystemPens.WindowFrame, rc.Left, rc.Top, rc.Right, rc.Top);
          }

        String text;

        // always display band name and range
        if (templateControl != null)
          {
          text = templateControl.Name + " " + FormatBandString(low, band.Value, orientation);
          }
        else
          {
          text = FormatBandString(low, band.Value, orientation);
          }

        // attempt to get command associated with band
        String cmd = CommandName(cl, band.Command);

        // if command not found within command list associated with current control,
        // perform lookup from device command list instead
        if (cmd == null)
          {
          // cl switches to the current seed's list too, so DrawBandData looks the command up in
          // the same list that supplied the name.
          cl = Seeds.Instance.CurSeed.CommandList;
          cmd = CommandName(Seeds.Instance.CurSeed.CommandList, band.Command);
          }

        // if found, display command name for band data
        if (cmd != null)
          {
          text = text + " = " + cmd;
          }

        DrawBandName(graphics, text, AssignmentDescriptionRectangle(rc), bandsBackgroundColor);

        // draw data below the band name
        if (cl != null)
          {
          DrawBandData(graphics, rc, cl.GetCommand(band.Command), hot, fallback);
          }

        // Adjust low pointer to the first unit value of the band
        if (low > 0) { ++low; }

        // Ranges are inclusive. After the increment, a band with bounds 40 and 100 highlights 41
        // through 100, while the first band keeps 0 through its own Value. An int compared with a
        // uint is widened to long, so -1 matches no band.
        if (HighlightPercentage >= low && HighlightPercentage <= band.Value)
          {
          graphics.FillRectangle(UIColors.BandHighlight, rc);
          }

        low = band.Value;
        }

      // paint top & bottom border of the bands box
      graphics.DrawLine(SystemPens.WindowFrame, rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Top);
      graphics.DrawLine(SystemPens.WindowFrame, rectangle.Left, rectangle.Bottom, rectangle.Right, rectangle.Bottom);
      }

    /// <summary>
    /// Returns null when the list is null, the id is Guid.Empty, or no command has that id.
    /// DrawBands relies on that null to try the seed list next.
    /// </summary>
    private static String CommandName(CommandList commandlist, Guid guid)
      {
      String val = null;
      if ((commandlist != null) && (guid != Guid.Empty))
        {
        Command command = commandlist.GetCommand(guid);
        if (command != null)
          {
          val = command.Name;
          }
        }
      return val;
      }

    /// <summary>
    /// The label row starts 2 pixels below the top and is one text line plus 7 pixels tall.
    /// Example: a 13-pixel font gives a 20-pixel row starting at Y + 2.
    /// </summary>
    private static Rectangle AssignmentDescriptionRectangle(Rectangle rectangle)
      {
      int separation = 2;
      int textHeight = SystemFonts.DefaultFont.Height;
      int rowHeight = textHeight + 7;

      rectangle.Y += separation;
      rectangle.Height = rowHeight;

      return rectangle;
      }

    /// <summary>
    /// The data row sits under the label row. For a 13-pixel font it starts 2 + 20 + 2 = 24 pixels
    /// down and is 39 pixels (three text lines) tall.
    /// </summary>
    private static Rectangle AssignmentDataRectangle(Rectangle rectangle)
      {
      int separation = 2;
      int textHeight = SystemFonts.DefaultFont.Height;
      int rowHeight = textHeight + 7;
      int dataHeight = textHeight * 3;

      rectangle.Y += separation + rowHeight + separation;
      rectangle.Height = dataHeight;

      return rectangle;
      }

    /// <summary>
    /// Starts at the same offset as the data row; its height works out to cellHeight plus one row
    /// height.
    /// </summary>
    private static Rectangle EditButtonsRectangle(Rectangle rectangle, int cellHeight)
      {
      int separation = 2;
      int textHeight = SystemFonts.DefaultFont.Height;
      int rowHeight = textHeight + 7;

      rectangle.Y += separation + rowHeight + separation;
      rectangle.Height = cellHeight - separation + rowHeight + separation;

      return rectangle;
      }

    /// <summary>
    /// The client area minus the header strip. The mouse handlers use it so their band rectangles
    /// line up with DrawData, which removes the same strip.
    /// </summary>
    private Rectangle BandsRectangle(Rectangle rectangle)
      {
      rectangle.Y += CellHeight;
      rectangle.Height -= CellHeight;

      return rectangle;
      }

    /// <summary>
    /// Raised with true by the OK button and with false by the Cancel button; nothing is raised
    /// when no handler is attached.
    /// </summary>
    public event System.EventHandler<InplaceEditFinishedEventArgs> InplaceFinished;

    private void OkButton_Click(object sender, EventArgs e)
      {
      if (InplaceFinished != null)
        {
        InplaceFinished(this, new InplaceEditFinishedEventArgs(true));
        }
      }

    private void CancelButton_Click(object sender, EventArgs e)
      {
      if (InplaceFinished != null)
        {
        InplaceFinished(this, new InplaceEditFinishedEventArgs(false));
        }
      }

    private void Split_Click(object sender, EventArgs e)
      {
      SplitAtAxisValue();
      }

    private void Even_Click(object sender, EventArgs e)
      {
      SpaceBandsEvenly();
      }

    private void Clear_Click(object sender, EventArgs e)
      {
      ClearAllBands();
      }

    protected override void Dispose(bool disposing)
      {
      if (disposing && (components != null))
        {
        components.Dispose();
        }
      base.Dispose(disposing);
      }

    /// <summary>
    /// Designer layout: a ToolStripContainer that shows only its top panel. That panel holds a
    /// toolbar with the image buttons Even and Clear on the left and the text buttons Cancel and OK
    /// aligned right.
    /// </summary>
    private void InitializeComponent()
      {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(BandedEditor));
      this.toolStripContainer1 = new ToolStripContainer();
      this.toolStrip1 = new ToolStrip();
      this.Even = new ToolStripButton();
      this.Clear = new ToolStripButton();
      this.CancelButton = new ToolStripButton();
      this.OkButton = new ToolStripButton();
      this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
      this.toolStripContainer1.SuspendLayout();
      this.toolStrip1.SuspendLayout();
      this.SuspendLayout();
      //
      // toolStripContainer1
      //
      this.toolStripContainer1.BottomToolStripPanelVisible = false;
      this.toolStripContainer1.ContentPanel.Size = new Size(209, 0);
      this.toolStripContainer1.ContentPanel.Visible = false;
      this.toolStripContainer1.LeftToolStripPanelVisible = false;
      this.toolStripContainer1.Location = new Point(0, 39);
      this.toolStripContainer1.Margin = new Padding(0);
      this.toolStripContainer1.Name = "toolStripContainer1";
      this.toolStripContainer1.RightToolStripPanelVisible = false;
      this.toolStripContainer1.Size = new Size(209, 25);
      this.toolStripContainer1.TabIndex = 0;
      this.toolStripContainer1.Text = "toolStripContainer1";
      this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
      //
      // toolStrip1
      //
      this.toolStrip1.Dock = DockStyle.None;
      this.toolStrip1.GripMargin = new Padding(0);
      this.toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
      this.toolStrip1.Items.AddRange(new ToolStripItem[] {
        this.Even,
        this.Clear,
        this.CancelButton,
        this.OkButton});
      this.toolStrip1.Location = new Point(0, 0);
      this.toolStrip1.Name = "toolStrip1";
      this.toolStrip1.Padding = new Padding(0, 1, 1, 0);
      this.toolStrip1.RenderMode = ToolStripRenderMode.System;
      this.toolStrip1.Size = new Size(209, 25);
      this.toolStrip1.Stretch = true;
      this.toolStrip1.TabIndex = 0;
      //
      // Even
      //
      this.Even.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.Even.Image = (Image)resources.GetObject("Even.Image");
      this.Even.ImageTransparentColor = Color.Magenta;
      this.Even.Name = "Even";
      this.Even.Size = new Size(23, 21);
      this.Even.Text = "Even";
      this.Even.ToolTipText = "Space Evenly";
      this.Even.Click += new EventHandler(this.Even_Click);
      //
      // Clear
      //
      this.Clear.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.Clear.Image = (Image)resources.GetObject("Clear.Image");
      this.Clear.ImageTransparentColor = Color.Magenta;
      this.Clear.Name = "Clear";
      this.Clear.Size = new Size(23, 21);
      this.Clear.Text = "Clear";
      this.Clear.ToolTipText = "Clear Bands";
      this.Clear.Click += new EventHandler(this.Clear_Click);
      //
      // CancelButton
      //
      this.CancelButton.Alignment = ToolStripItemAlignment.Right;
      this.CancelButton.AutoToolTip = false;
      this.CancelButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
      this.CancelButton.ImageTransparentColor = Color.Magenta;
      this.CancelButton.Name = "CancelButton";
      this.CancelButton.Size = new Size(47, 21);
      this.CancelButton.Text = "Cancel";
      this.CancelButton.Click += new EventHandler(this.CancelButton_Click);
      //
      // OkButton
      //
      this.OkButton.Alignment = ToolStripItemAlignment.Right;
      this.OkButton.AutoToolTip = false;
      this.OkButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
      this.OkButton.ImageTransparentColor = Color.Magenta;
      this.OkButton.Name = "OkButton";
      this.OkButton.Size = new Size(26, 21);
      this.OkButton.Text = "Ok";
      this.OkButton.Click += new EventHandler(this.OkButton_Click);
      //
      // BandedEditor
      //
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.toolStripContainer1);
      this.Name = "BandedEditor";
      this.Size = new Size(209, 150);
      this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
      this.toolStripContainer1.TopToolStripPanel.PerformLayout();
      this.toolStripContainer1.ResumeLayout(false);
      this.toolStripContainer1.PerformLayout();
      this.toolStrip1.ResumeLayout(false);
      this.toolStrip1.PerformLayout();
      this.ResumeLayout(false);
      }

    /// <summary>
    /// Pixels from a band edge that count as that edge's drag handle.
    /// </summary>
    Int32 m_hottrack = 4;
    Int32 m_tickwidth = 4;
    Boolean m_leftticks = true;
    Boolean m_rightticks = true;

    Pen m_axispen = new Pen(Color.Red, 3.0f);
    Brush m_headerBackground = SystemBrushes.Control;
    Color m_headerbackgroundColor = SystemColors.Control;
    Brush m_bandsBackground = SystemBrushes.Window;
    Color m_bandsBackgroundColor = SystemColors.Window;
    /// <summary>
    /// Header strip height: one text line plus 7 pixels, the same as the label row.
    /// </summary>
    Int32 m_cellHeight = SystemFonts.DefaultFont.Height + 7;
    Boolean m_drawaxis;
    /// <summary>
    /// Drag state. m_dragband is the band whose Value follows the pointer, kept between the
    /// m_mindrag and m_maxdrag limits set by StartDragging.
    /// </summary>
    Boolean m_dragging;
    Band m_dragband;
    UInt32 m_mindrag;
    UInt32 m_maxdrag = 100;
    /// <summary>
    /// Axis position in percent; the default of 50 puts the line in the middle of the band area.
    /// </summary>
    UInt32 m_axispercent = 50;
    /// <summary>
    /// Starts empty; the constructor's ClearAllBands adds the full-range band.
    /// </summary>
    Bands m_bands = Bands.CreateNode(null);
    ControlAxis.EnumAxisOrientation m_orientation;
    NodeControl m_templateControl;
    ControlProgrammable m_assignmentControl;
    CommandList m_commandlist;
    
    /// <summary/>
    private System.ComponentModel.IContainer components = null;
    /// <summary/>
    private ToolStripContainer toolStripContainer1;
    /// <summary/>
    private ToolStrip toolStrip1;
    /// <summary/>
    private ToolStripButton Even;
    /// <summary/>
    private ToolStripButton Clear;
    /// <summary/>
    private ToolStripButton OkButton;
    /// <summary/>
    private ToolStripButton CancelButton;
    #pragma warning restore 1591
    }
  }
