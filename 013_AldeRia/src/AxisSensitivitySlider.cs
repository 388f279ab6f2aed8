/*
 * Provides an in-place horizontal slider that edits a sensitivity node's integer value between a
 * minimum and maximum. The control is created over a cell with the mouse already captured, moves
 * its handle as the mouse is dragged, and commits the value when capture is lost. When it finishes
 * it removes itself from its parent and raises InplaceFinished. The static Draw and ClickEdited
 * methods do the same geometry for a host that paints the slider itself, without creating the
 * control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BraveRia.Schema.SD;
using AldeRia.Utils;

namespace AldeRia
{
    public class AxisSensitivitySlider
        : UserControl
    {
        public AxisSensitivitySlider()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Captures the mouse at once, so a press that opened the editor can be dragged directly.
        /// Releasing the mouse then commits through OnMouseCaptureChanged.
        /// </summary>
        public AxisSensitivitySlider(
            Control parent,
            Rectangle rectangle,
            int minVal,
            int maxVal,
            SensitivityNode sensitivityNode,
            Brush Background)
        {
            this.Location = rectangle.Location;
            this.Size = rectangle.Size;
            m_minVal = minVal;
            m_maxVal = maxVal;
            // The handle position is stored as an offset from minVal, so it runs from 0 to maxVal
            // - minVal.
            m_x = (int)sensitivityNode.Sensitivity - minVal;
            m_sensitivityNode = sensitivityNode;
            BackgroundBrush = Background;
            parent.Controls.Add(this);
            this.Capture = true;
        }

        private Brush BackgroundBrush;

        private EventHandler<InplaceEditFinishedEventArgs> m_inplaceFinished;
        /// <summary>
        /// Add and remove hold a lock on the control, so changes to the handler list happen one at
        /// a time.
        /// </summary>
        public event EventHandler<InplaceEditFinishedEventArgs> InplaceFinished
        {
            add
            {
                lock (this)
                {
                    m_inplaceFinished = (EventHandler<InplaceEditFinishedEventArgs>)System.Delegate.Combine(m_inplaceFinished,
                                                                                            value);
                }
            }
            remove
            {
                lock (this)
                {
                    m_inplaceFinished = (EventHandler<InplaceEditFinishedEventArgs>)System.Delegate.Remove(m_inplaceFinished,
                                                                                           value);
                }
            }
        }

        SensitivityNode m_sensitivityNode;
        public SensitivityNode SensitivityNode
        {
            get
            {
                return m_sensitivityNode;
            }
            set
            {
                m_sensitivityNode = value;
            }
        }

        /// <summary>
        /// Defaults of 1 and 30 apply only when the parameterless constructor is used.
        /// </summary>
        int m_minVal = 1;
        public int MinVal
        {
            get
            {
                return m_minVal;
            }
            set
            {
                m_minVal = value;
            }
        }

        int m_maxVal = 30;
        public int MaxVal
        {
            get
            {
                return m_maxVal;
            }
            set
            {
                m_maxVal = value;
            }
        }

        int m_x;
        /// <summary>
        /// This is the offset from MinVal, not the sensitivity value itself.
        /// </summary>
        public int X
        {
            get
            {
                return m_x;
            }
            set
            {
                m_x = value;
            }
        }

        /// <summary>
        /// x is an absolute value, and minVal is subtracted from it here. Each unit step gets
        /// scalefactor pixels. For example, a width of 290 with a range of 1 to 30 gives range 29
        /// and scalefactor 10. The line is then drawn 289 pixels wide, and x = 6 puts a 10-pixel
        /// handle at pixel 50. A range below 1 throws before anything is painted.
        /// </summary>
        public static void Draw(
            Graphics graphics,
            Rectangle rectangle,
            int minVal,
            int maxVal,
            int x,
            bool hot,
            System.Drawing.Brush Background)
        {
            int range = maxVal - minVal;
            x -= minVal;
            if (range < 1)
            {
                throw new System.ArgumentOutOfRangeException("range");
            }
            double scalefactor = ((double)(rectangle.Width)) / ((double)(range));
            graphics.FillRectangle(Background,
                rectangle);
            rectangle.Width = ((int)(range * scalefactor)) - 1;
            PaintLine(graphics, rectangle, hot);
            PaintHandle(graphics, HandleRectangle(rectangle, x, scalefactor), hot);
        }

        /// <summary>
        /// The handle is one step wide and inset 2 pixels from the top and bottom. The hit test
        /// uses this same rectangle, so clicks match what is drawn.
        /// </summary>
        private static Rectangle HandleRectangle(
            Rectangle rectangle,
            int x,
            double scalefactor)
        {
            rectangle.X += (int)(x * scalefactor);
            rectangle.Width = (int)(scalefactor);
            rectangle.Inflate(0, -2);
            return rectangle;
        }

        /// <summary>
        /// A click on the handle changes nothing and returns false. A click elsewhere in the strip
        /// jumps the value to the clicked step. For example, with left 0, scalefactor 10 and minVal
        /// 1, xPos 55 gives 5.5 + 1 = 6.5, which is truncated to 6.
        /// </summary>
        public static bool ClickEdited(
            Rectangle rectangle,
            int minVal,
            int maxVal,
            SensitivityNode sensitivityNode,
            int xPos,
            int yPos)
        {
            int range = maxVal - minVal;
            double scalefactor = ((double)(rectangle.Width)) / ((double)(range));
            int handleWidth = (int)(scalefactor);
            if (!HitTestHandle(rectangle, scalefactor, handleWidth, range, (int)sensitivityNode.Sensitivity - minVal, xPos, yPos))
            {
                if (HitTestHandleStrip(rectangle, xPos, yPos))
                {
                    sensitivityNode.Sensitivity = (uint)((xPos - rectangle.Left) / scalefactor + minVal);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// m_minVal is added back because Draw subtracts it again. The handle is always drawn in
        /// the hot style.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Draw(e.Graphics, this.ClientRectangle, m_minVal, m_maxVal, m_x + m_minVal, true,
                BackgroundBrush);
        }

        /// <summary>
        /// Pressing the handle starts a drag. Pressing elsewhere moves the handle straight to the
        /// clicked step. Update repaints synchronously, so the jump shows before any further mouse
        /// messages are handled.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            int range = m_maxVal - m_minVal;
            Rectangle rectangle = this.ClientRectangle;
            double scalefactor = ((double)(rectangle.Width)) / ((double)(range));
            int handleWidth = (int)(scalefactor);
            if (HitTestHandle(this.ClientRectangle, scalefactor, handleWidth, range, (int)m_x, e.X, e.Y))
            {
                this.Capture = true;
            }
            else
            {
                int x = (int)((e.X - this.ClientRectangle.Left) / scalefactor);
                m_x = x;
            }
            this.Invalidate();
            this.Update();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            TrackMouse(e.X);
        }

        /// <summary>
        /// The final position is tracked before capture is released, because releasing capture
        /// commits m_x.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            TrackMouse(e.X);
            this.Capture = false;
        }

        protected override void OnResize(System.EventArgs e)
        {
            this.Invalidate();
        }

        /// <summary>
        /// Every loss of capture commits the edit, whether it comes from mouse-up or from
        /// elsewhere.
        /// </summary>
        protected override void OnMouseCaptureChanged(System.EventArgs e)
        {
            if (!this.Capture)
            {
                Ok();
            }
        }

        /// <summary>
        /// Background erasing is skipped because Draw fills the whole client area with the
        /// background brush itself.
        /// </summary>
        protected override void WndProc(
            ref Message m)
        {
            switch (m.Msg)
            {
                case (int)WM.ERASEBKGND:
                    return;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// The hot style draws a highlight-coloured border around a window-coloured face. Otherwise
        /// the border uses the window text colour and the face uses the control colour. In both
        /// cases the border is 1 pixel wide.
        /// </summary>
        private static void PaintHandle(
            Graphics graphics,
            Rectangle rectangle,
            bool hot)
        {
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

        /// <summary>
        /// The track is a 1-pixel line at the vertical middle of the rectangle after a 4-pixel
        /// inset. The hot style adds a highlight-coloured line directly below it.
        /// </summary>
        private static void PaintLine(
            Graphics graphics,
            Rectangle rectangle,
            bool hot)
        {
            Rectangle lineRect = rectangle;
            lineRect.Inflate(0, -4);
            lineRect.Y += lineRect.Height / 2;
            lineRect.Height = 1;
            graphics.FillRectangle(SystemBrushes.WindowText, lineRect);
            if (hot)
            {
                lineRect.Offset(0, 1);
                graphics.FillRectangle(SystemBrushes.Highlight, lineRect);
                lineRect.Offset(0, -1);
            }
        }

        /// <summary>
        /// The strip uses the same 2-pixel vertical inset as the handle.
        /// </summary>
        private static bool HitTestHandleStrip(
            Rectangle rectangle,
            int xPos,
            int yPos)
        {
            rectangle.Inflate(0, -2);
            return rectangle.Contains(xPos, yPos);
        }

        private static bool HitTestHandle(
            Rectangle rectangle,
            double scaleFactor,
            int handleWidth,
            int range,
            int x,
            int xPos,
            int yPos)
        {
            return HandleRectangle(rectangle, x, scaleFactor).Contains(xPos, yPos);
        }

        /// <summary>
        /// The mouse is clamped so that the whole handle stays inside the control. For example,
        /// with width 290 and handle width 10, mouseX 300 becomes 280, which is step 28. When the
        /// step changes, the old and new handle areas, widened slightly, are invalidated and
        /// painted at once. The rest of the control is not repainted.
        /// </summary>
        private void TrackMouse(int mouseX)
        {
            mouseX -= this.ClientRectangle.Left;
            int range = m_maxVal - m_minVal;
            double scalefactor =
                ((double)(this.ClientRectangle.Width)) / ((double)(range));
            int handleWidth = (int)(scalefactor);
            if (mouseX < 0)
            {
                mouseX = 0;
            }
            else if (mouseX > (this.ClientRectangle.Width - handleWidth))
            {
                mouseX = this.ClientRectangle.Width - handleWidth;
            }
            int x = (int)(mouseX / scalefactor);
            if (x != m_x)
            {
                Rectangle rectangle =
                    new Rectangle((int)(m_x * scalefactor), 0, handleWidth, this.ClientRectangle.Height);
                rectangle.Inflate(1, 0);
                this.Invalidate(rectangle);
                m_x = x;
                rectangle.X = (int)(m_x * scalefactor);
                rectangle.Inflate(1, 0);
                this.Invalidate(rectangle);
                this.Update();
            }
        }

        /// <summary>
        /// Writes the value back as m_x + m_minVal and clears the node, so a second call cannot
        /// write it again. The handler list is cleared after the call, so InplaceFinished is raised
        /// at most once with true.
        /// </summary>
        private void Ok()
        {
            if (m_sensitivityNode != null)
            {
                m_sensitivityNode.Sensitivity = (uint)(m_x + m_minVal);
                m_sensitivityNode = null;
            }
            if (this.Parent != null)
            {
                this.Parent.Controls.Remove(this);
            }
            if (m_inplaceFinished != null)
            {
                m_inplaceFinished(this,
                  new InplaceEditFinishedEventArgs(true));
                m_inplaceFinished = null;
            }
        }

        /// <summary>
        /// Leaves the node's value untouched. It detaches from the parent and reports false to the
        /// InplaceFinished handlers, clearing them the same way Ok does.
        /// </summary>
        private void Cancel()
        {
            m_sensitivityNode = null;
            if (this.Parent != null)
            {
                this.Parent.Controls.Remove(this);
            }
            if (m_inplaceFinished != null)
            {
                m_inplaceFinished(this,
                  new InplaceEditFinishedEventArgs(false));
                m_inplaceFinished = null;
            }
        }

        /// <summary>
        /// components is the container created in InitializeComponent, which both constructors
        /// call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        private IContainer components;
    }
}
