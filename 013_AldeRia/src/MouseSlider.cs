/*
 * Edits three sensitivity values of an IMousePointer through a horizontal strip with a top, a
 * middle and a bottom handle. The static Draw paints the strip straight from the pointer on a
 * host's surface, and the static ClickEdited hit-tests a click there, writing the clicked value
 * into the pointer when no handle was hit. The instance constructor adds a temporary copy of the
 * strip to the parent, copies the pointer values as offsets from XMin and captures the mouse, so
 * mouse moves drag the handle named by the hit code. When capture is lost, the offsets are written
 * back, the control removes itself and InplaceFinished is raised. Hit codes are 0 for none, 1 for
 * top, 2 for middle and 3 for bottom.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using BraveRia.Schema.SD;
using AldeRia.Utils;

namespace AldeRia
{
    /// <summary>
    /// A simple slider for axis control.
    /// </summary>
    public class MouseSlider : UserControl
    {
        /// <summary>
        /// Brush filled behind the handles on every paint, supplied by the creating code; the
        /// parameterless constructor leaves it unset.
        /// </summary>
        System.Drawing.Brush BackgroundBrush;                   // used for painting faster

        /// <summary>
        /// Range ends in sensitivity units; the handle fields below are stored as offsets from
        /// m_minVal, so an offset of 0 draws at the left edge.
        /// </summary>
        private int m_minVal = 1;
        private int m_maxVal = 30;

        /// <summary>
        /// Handle offsets from m_minVal; Ok adds m_minVal back when writing them to the pointer.
        /// </summary>
        private int m_topX = 0;
        private int m_midX = 0;
        private int m_botX = 0;
        /// <summary>
        /// Handle being dragged: 0 none, 1 top, 2 middle, 3 bottom; TrackMouse ignores moves while
        /// it is 0.
        /// </summary>
        private int m_whatHit = 0;
        /// <summary>
        /// Pointer that Ok commits to; it is set to null after the commit, so a later capture loss
        /// writes nothing.
        /// </summary>
        private IMousePointer m_mouse = null;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Creates a slider from the given control and its attributes.
        /// </summary>
        /// <param name="parent">We must say who draws us.</param>
        /// <param name="rectangle">Where do we draw it.</param>
        /// <param name="mouse">Mouse settings, we obtain them from here.</param>
        /// <param name="whatHit">Indicates mouse button.</param>
        /// <param name="Background">Background color of slider area.</param>
        public MouseSlider(Control parent, Rectangle rectangle,
            IMousePointer mouse, int whatHit, Brush Background)
        {
            InitializeComponent();

            // initialize our values
            Visible = false;
            // The control stays hidden while it is added and positioned, and is shown only after
            // all values are copied.
            parent.Controls.Add(this);
            Location = rectangle.Location;
            Size = rectangle.Size;
            m_minVal = (int)mouse.XMin;
            m_maxVal = (int)mouse.XMax;
            // Absolute values become offsets from XMin, and YSensitivity is offset by XMin too, so
            // all three handles share one scale; XMin 1 and XSensitivity 10 give m_topX 9.
            m_topX = (int)(mouse.XSensitivity - mouse.XMin);
            m_midX = mouse.MiddleHandlePosition - (int)mouse.XMin;
            m_botX = (int)(mouse.YSensitivity - mouse.XMin);
            m_mouse = mouse;
            m_whatHit = whatHit;
            // Code 2 means the middle strip was hit, so top and bottom snap to the middle and all
            // three move together in TrackMouse.
            if (2 == whatHit)
            {
                // clicked on strip, must cancel it out
                m_topX = m_botX = m_midX;
            }
            BackgroundBrush = Background;
            Visible = true;
            // Capturing here sends the following moves and the button release to this control
            // before it gets a mouse down of its own, so the drag goes on and the release triggers
            // the commit.
            Capture = true;     // capture on here
        }

        /// <summary>
        /// Built without a pointer: range 1 to 30, no handle chosen and m_mouse null, so Ok commits
        /// nothing.
        /// </summary>
        public MouseSlider()
        {
            InitializeComponent();
            m_minVal = 1;
            m_maxVal = 30;
        }

        /// <summary>
        /// An inplace control editing has finished.
        /// </summary>
        public event EventHandler<InplaceEditFinishedEventArgs> InplaceFinished;

        /// <summary>
        /// The mouse structure we're using.
        /// </summary>
        public IMousePointer Mouse
        {
            get { return m_mouse; }
            set { m_mouse = value; }
        }

        /// <summary>
        /// Minimum sensitivity value.
        /// </summary>
        public int MinVal
        {
            get { return m_minVal; }
            set { m_minVal = value; }
        }

        /// <summary>
        /// Maximum sensitivity value.
        /// </summary>
        public int MaxVal
        {
            get { return m_maxVal; }
            set { m_maxVal = value; }
        }

        /// <summary>
        /// Horizontal bar speed across.
        /// </summary>
        public int TopX
        {
            get { return m_topX; }
            set { m_topX = value; }
        }

        /// <summary>
        /// Curve speed.
        /// </summary>
        public int MidX
        {
            get { return m_midX; }
            set { m_midX = value; }
        }

        /// <summary>
        /// Vertical bar speed across.
        /// </summary>
        public int BotX
        {
            get { return m_botX; }
            set { m_botX = value; }
        }

        /// <summary>
        /// Paints a mouse sensitivity control on the screen.
        /// </summary>
        /// <param name="graphics">The device context to paint.</param>
        /// <param name="rectangle">The client area of the current systems button.</param>
        /// <param name="mouse">The mouse sensitivity system button.</param>
        /// <param name="hot">True when the pointer is on the button.</param>
        /// <param name="Background">Background color of slider area.</param>
        public static void Draw(Graphics graphics, Rectangle rectangle, IMousePointer mouse,
                                bool hot, Brush Background)
        {
            int minVal = (int)mouse.XMin;
            int maxVal = (int)mouse.XMax;
            int topX = (int)mouse.XSensitivity;
            int midX = mouse.MiddleHandlePosition;
            int botX = (int)mouse.YSensitivity;

            // Absolute values are turned into offsets from XMin to match the instance fields, so
            // both paths share the private Draw.
            topX -= minVal;
            midX -= minVal;
            botX -= minVal;

            Draw(graphics, rectangle, minVal, maxVal, topX,
                        midX, botX, hot, Background);
        }

        /// <summary>
        /// Determines if a given position needs to have its values readjusted.
        /// </summary>
        /// <param name="rectangle">Client area of our control.</param>
        /// <param name="mouse">Mouse device we're editing.</param>
        /// <param name="x">X position (screen) where we clicked.</param>
        /// <param name="y">Y position (screen) where we clicked.</param>
        /// <returns>Zero if we haven't hit our control area.</returns>
        public static int ClickEdited(Rectangle rectangle, IMousePointer mouse, int x, int y)
        {
            int minVal = (int)mouse.XMin;
            int maxVal = (int)mouse.XMax;
            int range = maxVal - minVal;

            // Pixels per sensitivity unit, with one handle one unit wide in whole pixels: for a
            // width of 290, XMin 1 and XMax 30, the range is 29 and the factor 10.
            double scaleFactor = rectangle.Width / (double)range;
            int handleWidth = (int)scaleFactor;

            int topX = (int)mouse.XSensitivity - minVal;
            int midX = mouse.MiddleHandlePosition - minVal;
            int botX = (int)mouse.YSensitivity - minVal;

            int whatHit = HitTestHandle(rectangle, scaleFactor, handleWidth, range,
                topX, midX, botX, x, y);

            // No handle was hit, so the row under y decides which values take the clicked
            // position.
            if (whatHit == 0)
            {
                whatHit = HitTestHandleStrips(rectangle, topX, midX, botX, x, y);
                // Clicked x converted back to a value: with factor 10 and XMin 1, x 155 pixels
                // from the left gives 15 + 1 = 16.
                mouse.MiddleHandlePosition = (int)((x - rectangle.Left) / scaleFactor) + minVal;
                if (1 == whatHit)
                {
                    mouse.XSensitivity = (uint)mouse.MiddleHandlePosition;
                }
                else if (3 == whatHit)
                {
                    mouse.YSensitivity = (uint)mouse.MiddleHandlePosition;
                }
                else
                {
                    // Middle row, or no row at all: both sensitivities take the new value.
                    mouse.XSensitivity = (uint)mouse.MiddleHandlePosition;
                    mouse.YSensitivity = (uint)mouse.MiddleHandlePosition;
                }
            }

            // Returns the handle or row code; the pointer is changed only when no handle was hit.
            return whatHit;
        }

        /// <summary>
        /// Redirects messages.
        /// </summary>
        /// <param name="e">Event arguments (Drawing).</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // The On overrides forward to private handlers, so the control's behaviour lives in
            // the Events region.
            MouseSlider_Paint(this, e);
        }

        /// <summary>
        /// Redirects messages.
        /// </summary>
        /// <param name="e">Event arguments (Mouse down).</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            MouseSlider_MouseDown(this, e);
        }

        /// <summary>
        /// Redirects messages.
        /// </summary>
        /// <param name="e">Event arguments (Mouse move).</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            MouseSlider_MouseMove(this, e);
        }

        /// <summary>
        /// Redirects messages.
        /// </summary>
        /// <param name="e">Event arguments (Mouse up).</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            MouseSlider_MouseUp(this, e);
        }

        /// <summary>
        /// Redirects messages.
        /// </summary>
        /// <param name="e">Event arguments (Resize).</param>
        protected override void OnResize(EventArgs e)
        {
            MouseSlider_Resize(this, e);
        }

        /// <summary>
        /// Redirects messages.
        /// </summary>
        /// <param name="e">Event arguments (Capture change).</param>
        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            MouseSlider_MouseCaptureChanged(this, e);
        }

        #region Events
        private void MouseSlider_Paint(object sender, PaintEventArgs e)
        {
            // Always painted hot, from the instance fields, which can differ from the pointer
            // until Ok commits them.
            Draw(e.Graphics, ClientRectangle, m_minVal, m_maxVal, m_topX, m_midX, m_botX, true,
                                BackgroundBrush);
        }

        private void MouseSlider_Resize(object sender, EventArgs e)
        {
            // The whole control is repainted because handle positions and widths scale with the
            // width.
            Invalidate();
        }

        private void MouseSlider_MouseDown(object sender, MouseEventArgs e)
        {
            int range = m_maxVal - m_minVal;

            double scaleFactor = ClientRectangle.Width / (double)range;
            int handleWidth = (int)scaleFactor;
            int newVal;

            m_whatHit = HitTestHandle(ClientRectangle, scaleFactor, handleWidth, range,
                m_topX, m_midX, m_botX, e.X, e.Y);
            // A handle hit starts a drag, and the handles are first aligned to the one grabbed, so
            // TrackMouse, which follows the middle position, keeps them together.
            if (0 != m_whatHit)
            {
                Capture = true;
                if (1 == m_whatHit)
                {
                    m_midX = m_topX;
                }
                else if (2 == m_whatHit)
                {
                    m_topX = m_botX = m_midX;
                }
                else
                {
                    m_midX = m_botX;
                }
            }
            else
            {
                // On a miss the values jump to the clicked column without starting a drag, and
                // m_whatHit stays 0. The row is picked from y: above HandleHeight is the top,
                // above Bottom minus HandleHeight the middle, otherwise the bottom.
                newVal = (int)((e.X - ClientRectangle.Left) / scaleFactor);
                if (e.Y < HandleHeight)
                {
                    m_topX = m_midX = newVal;
                }
                else if (e.Y < ClientRectangle.Bottom - HandleHeight)
                {
                    m_topX = m_botX = m_midX = newVal;
                }
                else
                {
                    m_botX = m_midX = newVal;
                }
            }
            // Update after Invalidate paints at once rather than at the next idle paint.
            Invalidate();
            Update();
        }

        private void MouseSlider_MouseMove(object sender, MouseEventArgs e)
        {
            TrackMouse(e.X);
        }

        private void MouseSlider_MouseUp(object sender, MouseEventArgs e)
        {
            // The final position is applied before capture is released, because releasing it
            // commits the values.
            TrackMouse(e.X);
            Capture = false;
        }

        // when we lose the capture state, we commit the changes...
        private void MouseSlider_MouseCaptureChanged(object sender, EventArgs e)
        {
            // Commits on any loss of capture, whether caused by MouseUp or by something else
            // taking the mouse.
            if (!Capture)
            {
                // Clearing the hit code first stops later moves from changing values.
                m_whatHit = 0;
                Ok();
            }
        }
        #endregion

        /// <summary>
        /// Windows message asking a window to erase its background.
        /// </summary>
        private const int WM_ERASEBKGND = 0x0014;

        // trap this message to avoid a background refresh and flickering
        protected override void WndProc(ref Message m)
        {
            // Dropping the erase avoids a blank flash before OnPaint, which fills the whole
            // background itself.
            if (m.Msg != WM_ERASEBKGND)
            {
                base.WndProc(ref m);
            }
        }

        // wee properties for handle dimensions
        private static int HandleHeight
        {
            // Height in pixels of the top and bottom handles and of the rows they sit in.
            get { return 10; }
        }

        private static int Gap
        {
            // Pixel gap between the middle handle and the top and bottom rows.
            get { return 1; }
        }

        // draws the system button
        private static void Draw(Graphics graphics, Rectangle rectangle, int minVal, int maxVal,
                                    int topX, int midX, int botX, bool hot, Brush Background)
        {
            int range = maxVal - minVal;
            // With a range below 1 there is no usable scale, so nothing is painted.
            if (range < 1)
            {
                return;
            }
            double scaleFactor = rectangle.Width / (double)range;
            int handleWidth = (int)scaleFactor;
            graphics.FillRectangle(Background, rectangle);
            // Width is cut to whole units and then one pixel less, and height one pixel less, so
            // the lines and handles end inside the area passed in.
            rectangle.Width = (int)(range * scaleFactor) - 1;
            rectangle.Height -= 1;

            PaintLines(graphics, rectangle, hot);

            int handleHeight = HandleHeight;
            int gap = 1;

            Rectangle rect = rectangle;
            rect.Width = handleWidth;
            rect.X = rectangle.X + (int)(topX * scaleFactor);
            rect.Height = handleHeight;
            PaintHandle(graphics, rect, hot);

            rect.X = rectangle.X + (int)(midX * scaleFactor);
            // The middle handle fills the height between the rows with a one-pixel gap on each
            // side: for a height of 60 trimmed to 59, it starts at y 11 and is 37 pixels tall, and
            // the bottom row starts at 49.
            rect.Y += handleHeight + gap;
            rect.Height = rectangle.Height - 2 * (handleHeight + gap);
            PaintHandle(graphics, rect, hot);

            rect.X = rectangle.X + (int)(botX * scaleFactor);
            // The bottom handle is aligned to the trimmed bottom edge.
            rect.Y = rectangle.Bottom - handleHeight;
            rect.Height = handleHeight;
            PaintHandle(graphics, rect, hot);
        }

        // pains the handle of our sensitivy button
        private static void PaintHandle(Graphics graphics, Rectangle rectangle, bool hot)
        {
            // The outer fill and a fill inset by one pixel leave a one-pixel border; a hot handle
            // uses the highlight colours.
            if (hot)
            {
                graphics.FillRectangle(SystemBrushes.Highlight, rectangle);
                rectangle.Inflate(-1, -1);
                graphics.FillRectangle(SystemBrushes.Window, rectangle);
            }
            else
            {
                graphics.FillRectangle(SystemBrushes.WindowText, rectangle);
                rectangle.Inflate(-1, -1);
                graphics.FillRectangle(SystemBrushes.Control, rectangle);
            }
        }

        // paints the background lines of our control (top and bottom)
        private static void PaintLines(Graphics graphics, Rectangle rectangle, bool hot)
        {
            Rectangle rect = rectangle;
            // Lines sit 4 pixels in from the top and bottom, and a hot strip adds a highlight line
            // just below each; for y 0 and height 59 the lines fall at y 4 and 54.
            rect.Inflate(0, -4);
            int saveBottom = rect.Bottom - 1;
            rect.Height = 1;
            graphics.FillRectangle(SystemBrushes.WindowText, rect);
            if (hot)
            {
                rect.Offset(0, 1);
                graphics.FillRectangle(SystemBrushes.Highlight, rect);
                rect.Offset(0, -1);
            }
            rect.Y = saveBottom;
            graphics.FillRectangle(SystemBrushes.WindowText, rect);
            if (hot)
            {
                rect.Offset(0, 1);
                graphics.FillRectangle(SystemBrushes.Highlight, rect);
                rect.Offset(0, -1);
            }
        }

        // performs a message hit test and returns knob ID
        private static int HitTestHandle(Rectangle rectangle, double scaleFactor, int handleWidth, int range,
            int topX, int midX, int botX, int x, int y)
        {
            int handleHeight = HandleHeight;
            int gap = Gap;

            // Same geometry as Draw but on the untrimmed rectangle, tested from the top handle
            // down, so the first match wins.
            Rectangle rect = rectangle;
            rect.Width = handleWidth;
            rect.X = rectangle.X + (int)(topX * scaleFactor);
            rect.Height = handleHeight;
            if (rect.Contains(x, y))
            {
                return 1;
            }

            rect.X = rectangle.X + (int)(midX * scaleFactor);
            rect.Y += handleHeight + gap;
            rect.Height = rectangle.Height - 2 * (handleHeight + gap);
            if (rect.Contains(x, y))
            {
                return 2;
            }

            rect.X = rectangle.X + (int)(botX * scaleFactor);
            rect.Y = rectangle.Bottom - handleHeight;
            rect.Height = handleHeight;
            if (rect.Contains(x, y))
            {
                return 3;
            }

            // 0 means the point lies on none of the three handles.
            return 0;
        }

        private static int HitTestHandleStrips(Rectangle rectangle, int topX, int midX, int botX, int x, int y)
        {
            int handleHeight = HandleHeight;
            int gap = Gap;

            // Rows span the full width wherever the handles sit, so any x inside a row selects
            // that row.
            Rectangle rect = rectangle;
            rect.Height = handleHeight;
            if (rect.Contains(x, y))
            {
                return 1;
            }
            rect.Y += handleHeight + gap;
            rect.Height = rectangle.Height - 2 * (handleHeight + gap);
            if (rect.Contains(x, y))
            {
                return 2;
            }
            rect.Y = rectangle.Bottom - handleHeight;
            rect.Height = handleHeight;
            if (rect.Contains(x, y))
            {
                return 3;
            }

            return 0;
        }

        // affects parameter value
        private void TrackMouse(int mouseX)
        {
            // Only a drag begun by a handle hit, or by the hit code passed to the constructor,
            // moves anything.
            if (0 != m_whatHit)
            {
                mouseX -= ClientRectangle.Left;
                int range = m_maxVal - m_minVal;
                double scaleFactor = ClientRectangle.Width / (double)range;
                int handleWidth = (int)scaleFactor;
                // Clamped so the handle stays fully inside: for a width of 290 and a 10-pixel
                // handle, x runs from 0 to 280, which is offsets 0 to 28.
                if (mouseX < 0)
                {
                    mouseX = 0;
                }
                else if (mouseX > ClientRectangle.Width - handleWidth)
                {
                    mouseX = ClientRectangle.Width - handleWidth;
                }
                int newX = (int)(mouseX / scaleFactor);
                // Repaints only when the value changes, invalidating the old and new middle
                // columns at full height.
                if (newX != m_midX)
                {
                    Rectangle rectangle = new Rectangle(
                        (int)(m_midX * scaleFactor),
                        0,
                        handleWidth,
                        ClientRectangle.Height);
                    Invalidate(rectangle);
                    // Mirrors MouseDown: the grabbed handle moves with the middle, and code 2
                    // moves all three.
                    if (1 == m_whatHit)
                    {
                        m_topX = m_midX = newX;
                    }
                    else if (2 == m_whatHit)
                    {
                        m_topX = m_midX = m_botX = newX;
                    }
                    else
                    {
                        m_midX = m_botX = newX;
                    }
                    rectangle.X = (int)(m_midX * scaleFactor);
                    Invalidate(rectangle);
                    Update();
                }
            }
        }

        /// <summary>
        /// Applies the sensitivity.
        /// </summary>
        private void Ok()
        {
            if (null != m_mouse)
            {
                // Offsets go back to absolute values by adding m_minVal.
                m_mouse.XSensitivity = (uint)(m_topX + m_minVal);
                // Goes through the Mouse property, so it must run before m_mouse is cleared.
                Mouse.MiddleHandlePosition = m_midX + m_minVal;
                m_mouse.YSensitivity = (uint)(m_botX + m_minVal);
                m_mouse = null;
            }
            // The control removes itself from its parent once editing ends.
            if (Parent != null)
            {
                Parent.Controls.Remove(this);
            }

            // The event is raised with true and then detached, so handlers run at most once.
            if (InplaceFinished != null)
            {
                InplaceFinished(this, new InplaceEditFinishedEventArgs(true));
                InplaceFinished = null;
            }
        }

        /// <summary>
        /// Cancels the new button value.
        /// </summary>
        private void Cancel()
        {
            if (null != m_mouse)
            {
                m_mouse = null;
            }
            if (Parent != null)
            {
                Parent.Controls.Remove(this);
            }
            if (InplaceFinished != null)
            {
                InplaceFinished(this, new InplaceEditFinishedEventArgs(false));
                InplaceFinished = null;
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Disposes the designer container before the base control releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion
    }
}
