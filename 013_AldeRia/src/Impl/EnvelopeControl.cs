/*
 * Draws and edits an input response envelope shaped as a ten-point curve. The curve is flat at the
 * LRan height from the left edge to LSat, passes through a straight line or Bézier to the CRan
 * height between LDead and HDead, then through another transition to HRan from HSat to the right
 * edge. Envelope values run 0 to 65535 and are scaled to the graph's pixel size, measured from the
 * bottom or, when Invert is set, from the top. Mouse down hit-tests four square handles and
 * records as bit masks which values the drag moves. Mouse move turns the pointer into a 0–65535
 * value clamped between its neighbours so the values stay in order, and mouse up ends the drag.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BraveRia.Schema.SD;

namespace AldeRia.Impl
{
    internal class EnvelopeControl : UserControl
    {
        /// <summary>
        /// Starts as a default node with no parent until the Envelope setter replaces it.
        /// </summary>
        private BraveRia.Schema.SD.Envelope m_envelope = Envelope.CreateNode(null);

        private bool m_dirty;
        /// <summary>
        /// Fill for the graph area; m_brush is the handle colour, Highlight while the mouse is over
        /// the control and ControlDark otherwise.
        /// </summary>
        private Brush m_background = SystemBrushes.Window;
        private Brush m_brush = SystemBrushes.Highlight;

        /// <summary>
        /// Handle side length in pixels, and also the margin GraphRectangle leaves on every side,
        /// so handles drawn just outside the graph stay within the control.
        /// </summary>
        private int m_trackersize = 8;
        /// <summary>
        /// Bit masks of the values being dragged, both zero when no drag is active: horizontal bits
        /// 1, 2, 4 and 8 select LSat, LDead, HDead and HSat, vertical bits 1, 2 and 4 select LRan,
        /// CRan and HRan.
        /// </summary>
        private int m_horzdrag;
        private int m_vertdrag;

        /// <summary>
        /// Shared by all instances because the static drawing methods use it.
        /// </summary>
        private static Pen m_pen = SystemPens.WindowText;

        private IContainer components;

        public EnvelopeControl()
        {
            InitializeComponent();

            // User painting with double buffering avoids flicker, and ResizeRedraw repaints the
            // whole envelope whenever the control's size changes.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        // This method is used to draw the envelope to an external graphics object. The method does not
        // request that the control recalculate the graph points, and instead requires that the calling
        // code determine the size and placement of the graph within the graphics object.
        public static void DrawData(Graphics graphics, Rectangle rectangle, Envelope envelope, Brush background)
        {
            if (graphics == null)
                throw new ArgumentNullException("graphics");

            if (envelope == null)
                throw new ArgumentNullException("envelope");

            // A null background falls back to the window brush rather than failing.
            if (background == null)
                background = SystemBrushes.Window;

            // Unlike OnPaint, this draws no border and no handles, and the graph fills the whole
            // given rectangle.
            graphics.FillRectangle(background, rectangle);
            DrawGridLines(graphics, rectangle);
            DrawLegend(graphics, rectangle);

            Point[] points = GeneratePoints(rectangle, envelope);
            DrawEnvelope(graphics, envelope, points);
        }

        public static void UpdateStaticColors()
        {
        }

        public void UpdateColors()
        {
        }

        public Envelope Envelope
        {
            get
            {
                // Every read marks the envelope for saving before handing it out, whether or not
                // it was changed.
                m_envelope.Save = true;
                return m_envelope;
            }

            set
            {
                // Replacing the envelope does not set Dirty.
                m_envelope = value;
                Invalidate();
            }
        }

        public bool Dirty
        {
            // Set by the curve, value and invert setters, by handle drags and by ResetEnvelope,
            // and never cleared within this control.
            get { return m_dirty; }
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

        internal Envelope.EnumCurveType LowerCurve
        {
            get { return m_envelope.LCurveType; }
            set
            {
                m_dirty = true;
                m_envelope.LCurveType = value;
                Invalidate();
            }
        }

        internal Envelope.EnumCurveType UpperCurve
        {
            get { return m_envelope.HCurveType; }
            set
            {
                m_dirty = true;
                m_envelope.HCurveType = value;
                Invalidate();
            }
        }

        internal uint LowerValue
        {
            get { return m_envelope.LCurve; }
            set
            {
                m_dirty = true;
                m_envelope.LCurve = value;
                Invalidate();
            }
        }

        internal uint UpperValue
        {
            get { return m_envelope.HCurve; }
            set
            {
                m_dirty = true;
                m_envelope.HCurve = value;
                Invalidate();
            }
        }

        internal void ResetEnvelope()
        {
            m_dirty = true;
            // The old node is detached from its parent and a new default node is created with that
            // same parent; any reference taken earlier from the Envelope getter still points at
            // the detached node.
            BraveRia.Base parent = m_envelope.Parent;
            m_envelope.Parent = null;
            m_envelope = Envelope.CreateNode(parent);
            Invalidate();
        }

        internal bool Inverted
        {
            get { return m_envelope.Invert; }
            set
            {
                m_dirty = true;
                m_envelope.Invert = value;
                Invalidate();
            }
        }

        private Rectangle GraphRectangle
        {
            get
            {
                // Example: a 200×100 client area gives a graph rectangle at (8, 8) of size 184×84.
                Rectangle rectangle = this.ClientRectangle;
                rectangle.Inflate(-m_trackersize, -m_trackersize);
                return rectangle;
            }
        }

        private static StringFormat PhysicalStringFormat
        {
            get
            {
                // A new StringFormat is built on every access; right- and top-aligned for the
                // label at the bottom right of the graph.
                StringFormat format = new StringFormat(StringFormatFlags.NoClip);
                format.Alignment = StringAlignment.Far;
                format.LineAlignment = StringAlignment.Near;
                return format;
            }
        }

        private static StringFormat ReportStringFormat
        {
            get
            {
                // Vertical text for the label at the graph's top left.
                StringFormat format = new StringFormat(StringFormatFlags.DirectionVertical | StringFormatFlags.NoClip);
                format.Alignment = StringAlignment.Near;
                format.LineAlignment = StringAlignment.Far;
                return format;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Grid, labels and border go first, then the handles, and the envelope line is drawn
            // last so it stays on top.
            e.Graphics.FillRectangle(m_background, GraphRectangle);
            DrawGridLines(e.Graphics, GraphRectangle);
            DrawLegend(e.Graphics, GraphRectangle);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, GraphRectangle);

            Point[] points = GeneratePoints(GraphRectangle, m_envelope);
            DrawTrackers(e.Graphics, points);
            DrawEnvelope(e.Graphics, m_envelope, points);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // A drag is active from OnMouseDown until OnMouseUp; otherwise moves only update the
            // cursor.
            if (m_vertdrag != 0 || m_horzdrag != 0)
            {
                m_dirty = true;
                if (m_vertdrag != 0)
                {
                    int val;
                    if (m_envelope.Invert)
                    {
                        // The pointer is scaled over the full client height, not the inset graph
                        // rectangle. Example: client height 100, Y = 25 and not inverted gives
                        // 65535 − 1638375 / 100 = 65535 − 16383 = 49152.
                        val = (e.Location.Y * 65535) / this.ClientRectangle.Height;
                    }
                    else
                    {
                        val = 65535 - (e.Location.Y * 65535) / this.ClientRectangle.Height;
                    }

                    // Each value is clamped between its neighbours, keeping LRan ≤ CRan ≤ HRan, so
                    // dragging one handle past another stops at it instead of crossing.
                    if ((m_vertdrag & 1) == 1)
                    {
                        m_envelope.LRan = DoChange(val, 0, m_envelope.CRan);
                    }
                    if ((m_vertdrag & 2) == 2)
                    {
                        m_envelope.CRan = DoChange(val, m_envelope.LRan, m_envelope.HRan);
                    }
                    if ((m_vertdrag & 4) == 4)
                    {
                        m_envelope.HRan = DoChange(val, m_envelope.CRan, 65535);
                    }
                    Invalidate();
                }

                if (m_horzdrag != 0)
                {
                    // Same scaling over the full client width; the horizontal values stay ordered
                    // LSat ≤ LDead ≤ HDead ≤ HSat.
                    int val = (e.Location.X * 65535) / this.ClientRectangle.Width;
                    if ((m_horzdrag & 1) == 1)
                    {
                        m_envelope.LSat = DoChange(val, 0, m_envelope.LDead);
                    }
                    if ((m_horzdrag & 2) == 2)
                    {
                        m_envelope.LDead = DoChange(val, m_envelope.LSat, m_envelope.HDead);
                    }
                    if ((m_horzdrag & 4) == 4)
                    {
                        m_envelope.HDead = DoChange(val, m_envelope.LDead, m_envelope.HSat);
                    }
                    if ((m_horzdrag & 8) == 8)
                    {
                        m_envelope.HSat = DoChange(val, m_envelope.HDead, 65535);
                    }
                    Invalidate();
                }
            }
            else
            {
                int vert = 0, horz = 0;
                if (DoHitTest(e.Location, out vert, out horz))
                {
                    // The cursor shows which axes the handle under the pointer can move.
                    if (vert != 0 && horz != 0)
                    {
                        this.Cursor = Cursors.SizeAll;
                    }
                    else if (vert != 0 && horz == 0)
                    {
                        this.Cursor = Cursors.SizeNS;
                    }
                    else if (vert == 0 && horz != 0)
                    {
                        this.Cursor = Cursors.SizeWE;
                    }
                }
                else
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The hit test writes the drag masks directly; a miss leaves both at zero, so no
                // drag starts.
                if (DoHitTest(e.Location, out m_vertdrag, out m_horzdrag))
                {
                    // These are exact comparisons: Control alone limits the drag to horizontal,
                    // Shift alone limits it to vertical, and Control with Shift restricts neither.
                    if (ModifierKeys == Keys.Control)
                    {
                        m_vertdrag = 0;
                    }
                    else if (ModifierKeys == Keys.Shift)
                    {
                        m_horzdrag = 0;
                    }
                    // Capturing the mouse keeps move and up events coming when the pointer leaves
                    // the control mid-drag.
                    this.Capture = true;
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Releasing the left button always clears the drag masks and capture, whether or
                // not a drag was active.
                m_vertdrag = 0;
                m_horzdrag = 0;
                this.Capture = false;
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            m_brush = SystemBrushes.Highlight;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            m_brush = SystemBrushes.ControlDark;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnCreateControl()
        {
            if (this.ClientRectangle.Contains(Control.MousePosition))
            {
                m_brush = SystemBrushes.Highlight;
            }
            else
            {
                m_brush = SystemBrushes.ControlDark;
            }
            Invalidate();
            base.OnCreateControl();
        }

        /// <summary>
        /// Points 0, 1, 4, 5, 8 and 9 lie on the curve, while 2–3 and 6–7 are Bézier control points
        /// for the lower and upper transitions. The control points stay at (0, 0) when that curve
        /// type is None, and DrawEnvelope then ignores them. Example: rectangle (8, 8, 184, 84)
        /// with LSat = 32768 and LRan = 0, not inverted, puts point 1 at (100, 92).
        /// </summary>
        private static Point[] GeneratePoints(Rectangle rect, Envelope env)
        {
            Point[] points = new Point[]
            {
                new Point(rect.Left,                                    Inverter(env.Invert, rect, Data2Draw(env.LRan, rect.Height))),
                new Point(Data2Draw(env.LSat, rect.Width)+rect.Left,    Inverter(env.Invert, rect, Data2Draw(env.LRan, rect.Height))),
                new Point(0,                                            0),
                new Point(0,                                            0),
                new Point(Data2Draw(env.LDead, rect.Width)+rect.Left,   Inverter(env.Invert, rect, Data2Draw(env.CRan, rect.Height))),
                new Point(Data2Draw(env.HDead, rect.Width)+rect.Left,   Inverter(env.Invert, rect, Data2Draw(env.CRan, rect.Height))),
                new Point(0,                                            0),
                new Point(0,                                            0),
                new Point(Data2Draw(env.HSat, rect.Width)+rect.Left,    Inverter(env.Invert, rect, Data2Draw(env.HRan, rect.Height))),
                new Point(rect.Right,                                   Inverter(env.Invert, rect, Data2Draw(env.HRan, rect.Height)))
            };

            // Any curve type other than Quadratic or Cubic leaves the control points at (0, 0).
            switch (env.LCurveType)
            {
                case Envelope.EnumCurveType.Quadratic:
                    points[2] = GetQuadraticPoint1(env.LCurve, points[1], points[4]);
                    points[3] = GetQuadraticPoint2(env.LCurve, points[1], points[4]);
                    break;

                case Envelope.EnumCurveType.Cubic:
                    points[2] = GetCubicPoint1(env.LCurve, points[1], points[4]);
                    points[3] = GetCubicPoint2(env.LCurve, points[1], points[4]);
                    break;
            }

            switch (env.HCurveType)
            {
                case Envelope.EnumCurveType.Quadratic:
                    points[6] = GetQuadraticPoint1(env.HCurve, points[5], points[8]);
                    points[7] = GetQuadraticPoint2(env.HCurve, points[5], points[8]);
                    break;

                case Envelope.EnumCurveType.Cubic:
                    points[6] = GetCubicPoint1(env.HCurve, points[5], points[8]);
                    points[7] = GetCubicPoint2(env.HCurve, points[5], points[8]);
                    break;
            }

            return points;
        }

        private static int Data2Draw(uint val, int range)
        {
            // Example: 65535 over 84 pixels gives 84, and 32768 over 184 pixels gives 92.0014,
            // rounded to 92.
            int temp = (int)val;
            return (int)Math.Round(temp * range / 65535f);
        }

        private static int Inverter(bool invert, Rectangle rect, int value)
        {
            // Inverted graphs measure from the top edge, others from the bottom; with top 8 and
            // bottom 92, a value of 84 gives 92 when inverted and 8 otherwise.
            if (invert)
            {
                return rect.Top + value;
            }

            return rect.Bottom - value;
        }

        private static Point GetQuadraticPoint1(uint value, Point p1, Point p2)
        {
            // The two quadratic control points move in opposite directions across the box spanned
            // by p1 and p2. At value 0 this one sits at (p2.X, p1.Y) and at 65535 at (p1.X, p2.Y).
            // Near 32767 both meet close to the midpoint, giving almost a straight line.
            float percent1 = value / 65535f;
            float percent2 = 1.0f - percent1;

            return new Point((int)(p1.X * percent1 + p2.X * percent2), (int)(p1.Y * percent2 + p2.Y * percent1));
        }

        private static Point GetQuadraticPoint2(uint value, Point p1, Point p2)
        {
            // Mirror of GetQuadraticPoint1: at value 0 it sits at (p1.X, p2.Y) and at 65535 at
            // (p2.X, p1.Y).
            float percent1 = value / 65535f;
            float percent2 = 1.0f - percent1;

            return new Point((int)(p1.X * percent2 + p2.X * percent1), (int)(p1.Y * percent1 + p2.Y * percent2));
        }

        private static Point GetCubicPoint1(uint value, Point p1, Point p2)
        {
            const uint half = 32767;
            const float dhalf = 32767f;

            // Below 32767 this point runs up the line x = p1.X from (p1.X, p2.Y) to p1; from 32767
            // on it runs along y = p1.Y from p1 to about p2.X. Together with GetCubicPoint2, both
            // points sit at corner (p1.X, p2.Y) at 0 and on the end points near 32767, giving a
            // straight line. At 65535 both reach corner (p2.X, p1.Y).
            if (value < half)
            {
                float percent1 = value / dhalf;
                float percent2 = 1.0f - percent1;

                return new Point(p1.X, (int)(p1.Y * percent1 + p2.Y * percent2));
            }
            else
            {
                float percent1 = (value - half) / dhalf;
                float percent2 = 1.0f - percent1;

                return new Point((int)(p1.X * percent2 + p2.X * percent1), p1.Y);
            }
        }

        private static Point GetCubicPoint2(uint value, Point p1, Point p2)
        {
            const uint half = 32767;
            const float dhalf = 32767f;

            // Below 32767 it runs along y = p2.Y from (p1.X, p2.Y) to p2; from 32767 on it runs
            // along x = p2.X from p2 to about (p2.X, p1.Y).
            if (value < half)
            {
                float percent1 = value / dhalf;
                float percent2 = 1.0f - percent1;

                return new Point((int)(p1.X * percent2 + p2.X * percent1), p2.Y);
            }
            else
            {
                float percent1 = (value - half) / dhalf;
                float percent2 = 1.0f - percent1;

                return new Point(p2.X, (int)(p1.Y * percent1 + p2.Y * percent2));
            }
        }

        private bool DoHitTest(Point pt, out int vert, out int horz)
        {
            horz = 0;
            vert = 0;

            // Rebuilds the points from the current envelope so the handles tested match the ones
            // OnPaint drew.
            Point[] points = GeneratePoints(GraphRectangle, m_envelope);

            // These must match DrawTrackers. In pixels, handle 1 sits left of and below point 1,
            // handle 2 left of and above point 4, handle 3 right of and below point 5, and handle
            // 4 right of and above point 8.
            Rectangle rect1 = new Rectangle(points[1].X - m_trackersize, points[1].Y, m_trackersize, m_trackersize);
            Rectangle rect2 = new Rectangle(points[4].X - m_trackersize, points[4].Y - m_trackersize, m_trackersize, m_trackersize);
            Rectangle rect3 = new Rectangle(points[5].X, points[5].Y, m_trackersize, m_trackersize);
            Rectangle rect4 = new Rectangle(points[8].X, points[8].Y - m_trackersize, m_trackersize, m_trackersize);

            // Handles are tested in order, so where two overlap the earlier one wins. Handle 1
            // moves LSat and LRan, handle 2 LDead and CRan, handle 3 HDead and CRan, and handle 4
            // HSat and HRan.
            if (rect1.Contains(pt))
            {
                horz = 1;
                vert = 1;
            }
            else if (rect2.Contains(pt))
            {
                horz = 2;
                vert = 2;
            }
            else if (rect3.Contains(pt))
            {
                horz = 4;
                vert = 2;
            }
            else if (rect4.Contains(pt))
            {
                horz = 8;
                vert = 4;
            }

            return (horz != 0 || vert != 0);
        }

        private static uint DoChange(int change, uint min, uint max)
        {
            // Negative positions, from dragging above or left of the control, count as 0.
            if (change < 0)
            {
                change = 0;
            }

            uint val = (uint)change;

            // Example: change −5 with min 100 gives 100, and change 70000 with max 65535 gives
            // 65535.
            if (val < min)
            {
                val = min;
            }
            else if (val > max)
            {
                val = max;
            }

            return val;
        }

        private static void DrawGridLines(Graphics graphics, Rectangle rectangle)
        {
            float width = rectangle.Width / 10f;
            float height = rectangle.Height / 10f;

            // Draws nine inner lines each way at tenths of the rectangle, leaving the edges
            // undrawn. Example: width 184 puts the first vertical line at 8 + 18.4, rounded to 26.
            for (int i = 1; i < 10; ++i)
            {
                graphics.DrawLine(SystemPens.ControlLight, new Point((int)Math.Round(rectangle.Left + width * i), rectangle.Top), new Point((int)Math.Round(rectangle.Left + width * i), rectangle.Bottom));
                graphics.DrawLine(SystemPens.ControlLight, new Point(rectangle.Left, (int)Math.Round(rectangle.Top + height * i)), new Point(rectangle.Right, (int)Math.Round(rectangle.Top + height * i)));
            }
        }

        private static void DrawLegend(Graphics graphics, Rectangle rectangle)
        {
            // The env_physical label is right-aligned in a box twice its measured width at the
            // bottom right, and the env_report label runs vertically from the top left.
            string physical = AldeRiaRes.Resource.Manager.GetString("env_physical");
            Size rphysical = TextRenderer.MeasureText(physical, SystemFonts.DefaultFont);
            Rectangle rpphysical = new Rectangle(rectangle.Right - 2 * rphysical.Width, rectangle.Bottom - rphysical.Height - 1, 2 * rphysical.Width, rphysical.Height);
            graphics.DrawString(physical, SystemFonts.DefaultFont, SystemBrushes.ControlDark, rpphysical, PhysicalStringFormat);

            string report = AldeRiaRes.Resource.Manager.GetString("env_report");
            Size rreport = TextRenderer.MeasureText(report, SystemFonts.DefaultFont);
            Rectangle rpreport = new Rectangle(rectangle.Left, rectangle.Top, rreport.Height, 2 * rreport.Width);
            graphics.DrawString(report, SystemFonts.DefaultFont, SystemBrushes.ControlDark, rpreport, ReportStringFormat);
        }

        private void DrawTrackers(Graphics graphics, Point[] points)
        {
            // Same rectangles as DoHitTest; change both together.
            Rectangle rect1 = new Rectangle(points[1].X - m_trackersize, points[1].Y, m_trackersize, m_trackersize);
            Rectangle rect2 = new Rectangle(points[4].X - m_trackersize, points[4].Y - m_trackersize, m_trackersize, m_trackersize);
            Rectangle rect3 = new Rectangle(points[5].X, points[5].Y, m_trackersize, m_trackersize);
            Rectangle rect4 = new Rectangle(points[8].X, points[8].Y - m_trackersize, m_trackersize, m_trackersize);

            graphics.FillRectangle(m_brush, rect1);
            graphics.FillRectangle(m_brush, rect2);
            graphics.FillRectangle(m_brush, rect3);
            graphics.FillRectangle(m_brush, rect4);
        }

        private static void DrawEnvelope(Graphics graphics, Envelope envelope, Point[] points)
        {
            graphics.DrawLine(m_pen, points[0], points[1]);
            // A None curve draws the transition as a straight line and skips control points 2 and
            // 3.
            if (envelope.LCurveType == Envelope.EnumCurveType.None)
            {
                graphics.DrawLine(m_pen, points[1], points[4]);
            }
            else
            {
                graphics.DrawBezier(m_pen, points[1], points[2], points[3], points[4]);
            }
            graphics.DrawLine(m_pen, points[4], points[5]);

            if (envelope.HCurveType == Envelope.EnumCurveType.None)
            {
                graphics.DrawLine(m_pen, points[5], points[8]);
            }
            else
            {
                graphics.DrawBezier(m_pen, points[5], points[6], points[7], points[8]);
            }
            graphics.DrawLine(m_pen, points[8], points[9]);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

    }
}
