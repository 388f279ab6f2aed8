/*
 * Shows a directional node's sensitivity as a horizontal slider. Its integer value runs from a
 * minimum to a maximum across the width, and its single handle moves in steps of width / range
 * pixels. The static Draw and ClickEdited let an owner paint and click-edit the value inside any
 * rectangle without a control. The second constructor instead creates an in-place editor that adds
 * itself to a parent and captures the mouse at once. While captured, mouse moves drag the handle.
 * Releasing the button drops the capture, and losing capture commits the value to the node,
 * removes the control and raises InplaceFinished. m_x is stored as an offset from the minimum.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using AldeRia.Utils;

namespace AldeRia
{
	public class DirectionalSensitivitySlider : UserControl
	{
		//*************************************************************
		//*************************************************************
		//			Declarations
		//*************************************************************
		//*************************************************************

		private const int								WM_ERASEBKGND			= 0x0014;

		private System.ComponentModel.IContainer		components;

		/// <summary>
		/// Set only by the second constructor and passed to Draw for the background fill.
		/// </summary>
		private Brush									BackgroundBrush;

		private BraveRia.Schema.SD.Directional			m_directionalNode;
		private int										m_minVal				= 1;
		private int										m_maxVal				= 100;
		/// <summary>
		/// Offset of the handle from m_minVal, e.g. 39 for a value of 40 when the minimum is 1. The
		/// value written back is m_x + m_minVal.
		/// </summary>
		private int										m_x;

		//*************************************************************
		//*************************************************************
		//			Constructors
		//*************************************************************
		//*************************************************************
		public DirectionalSensitivitySlider()
		{
			InitializeComponent();
		}
		public DirectionalSensitivitySlider(Control parent, Rectangle rectangle, int minVal, int maxVal, BraveRia.Schema.SD.Directional directional, Brush Background)
		{
			this.Location					= rectangle.Location;
			this.Size						= rectangle.Size;
			m_minVal						= minVal;
			m_maxVal						= maxVal;
			// Converts the uint sensitivity to an offset: Sensitivity 40 with minVal 1 gives m_x =
			// 39.
			m_x								= (int)directional.Sensitivity - minVal;
			m_directionalNode				= directional;
			BackgroundBrush					= Background;
			parent.Controls.Add(this);
			// Takes the mouse immediately, so moves drag the handle from creation without a press,
			// and the later loss of capture is what commits the edit.
			Capture							= true;
		}

		//*************************************************************
		//*************************************************************
		//			Events
		//*************************************************************
		//*************************************************************
		public event EventHandler<Utils.InplaceEditFinishedEventArgs>	InplaceFinished;

		//*************************************************************
		//*************************************************************
		//			Properties
		//*************************************************************
		//*************************************************************
		public BraveRia.Schema.SD.Directional DirectionalNode
		{
			get {
				return m_directionalNode;
			}
			set {
				m_directionalNode			= value;
			}
		}

		public int MinVal
		{
			get {
				return m_minVal;
			}
			set {
				m_minVal					= value;
			}
		}
		public int MaxVal
		{
			get {
				return m_maxVal;
			}
			set {
				m_maxVal					= value;
			}
		}
		/// <summary>
		/// X is the offset from MinVal, not the value itself.
		/// </summary>
		public int X
		{
			get {
				return m_x;
			}
			set {
				m_x							= value;
			}
		}

		//*************************************************************
		//*************************************************************
		//			Static Methods
		//*************************************************************
		//*************************************************************
		public static void Draw(Graphics graphics, Rectangle rectangle, int minVal, int maxVal, int x, bool hot, Brush Background)
		{
			int			range;
			double		scalefactor;

			range						= maxVal - minVal;
			// x becomes an offset here, so callers pass the actual value; for this reason OnPaint
			// adds m_minVal back to m_x.
			x							-= minVal;

			// A range below 1 would give a zero or negative divisor for the scale factor, so it is
			// rejected before anything is drawn.
			if (range < 1)
			{
				throw new ArgumentOutOfRangeException("range");
			}
			// Worked example: width 200, min 0 and max 100 give scalefactor 2.0. The background
			// fills all 200 pixels, the width is then cut to 199 for the line, and a value of 50
			// puts a 2-pixel handle at X + 100.
			scalefactor					= (double)rectangle.Width / (double)range;

			// The background covers the full rectangle before its width is trimmed, so the trim
			// affects only the guide line.
			graphics.FillRectangle(Background, rectangle);

			//
			// Subtract a pixel to allow the last value to appear
			// all the way over at the very end of the client rect
			//
			rectangle.Width				= (int)(range * scalefactor) - 1;

			//
			// Paint the sensitivity guide line.
			//
			PaintLine(graphics, rectangle, hot);

			//
			// Paint the sensitivity position handle
			//
			PaintHandle(graphics, HandleRectangle(rectangle, x, scalefactor), hot);
		}
		private static Rectangle HandleRectangle(Rectangle rectangle, int x, double scalefactor)
		{
			// Width is overwritten with one step, so the handle ignores the trim done in Draw. A
			// scale factor below 1 makes the handle zero pixels wide.
			rectangle.X					+= (int)(x * scalefactor);
			rectangle.Width				= (int)scalefactor;
			rectangle.Inflate(0, -2);
			return rectangle;
		}

		public static bool ClickEdited(Rectangle rectangle, int minVal, int maxVal, BraveRia.Schema.SD.Directional directionalNode, int xPos, int yPos)
		{
			int			range;
			double		scalefactor;
			int			handlewidth;

			range						= maxVal - minVal;
			scalefactor					= (double)rectangle.Width / (double)range;
			handlewidth					= (int)scalefactor;

			// Changes the value only for a press inside the strip that is not on the current
			// handle; a press on the handle returns false and leaves the node as it was.
			if (!HitTestHandle(rectangle, scalefactor, handlewidth, range, (int)directionalNode.Sensitivity - minVal, xPos, yPos) &&
				HitTestHandleStrip(rectangle, xPos, yPos))
			{
				// Position to value: left 10, width 200, min 0, max 100 and a press at x 110 give
				// (110 - 10) / 2.0 + 0 = 50, truncated by the uint cast.
				directionalNode.Sensitivity	= (uint)((xPos - rectangle.Left) / scalefactor + minVal);
				return true;
			}
			return false;
		}

		//*************************************************************
		//*************************************************************
		//			Accessors & Base
		//*************************************************************
		//*************************************************************
		protected override void OnPaint(PaintEventArgs e)
		{
			// m_x is turned back into a value because Draw subtracts the minimum again; this path
			// always draws the hot look.
			Draw(e.Graphics, ClientRectangle, m_minVal, m_maxVal, m_x + m_minVal, true, BackgroundBrush);
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			int			range;
			double		scalefactor;
			int			handlewidth;
			int			location;

			range						= m_maxVal - m_minVal;
			scalefactor					= (double)ClientRectangle.Width / (double)range;
			handlewidth					= (int)scalefactor;

			// A press on the handle takes capture for dragging. Any other press jumps the handle
			// to the clicked step without clamping.
			if (HitTestHandle(ClientRectangle, scalefactor, handlewidth, range, m_x, e.X, e.Y))
			{
				Capture					= true;
			}
			else
			{
				location				= (int)((e.X - ClientRectangle.Left) / scalefactor);
				m_x						= location;
			}

			Invalidate();
			// Update paints right away instead of waiting for the queued paint message.
			Update();
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Runs on every move the control receives, without checking buttons, so the handle
			// follows the mouse for as long as capture lasts.
			TrackMouse(e.X);
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// The final position is tracked before capture is released, because the release
			// triggers the commit in OnMouseCaptureChanged.
			TrackMouse(e.X);
			Capture					= false;
		}
		protected override void OnResize(EventArgs e)
		{
			Invalidate();
		}

		protected override void OnMouseCaptureChanged(EventArgs e)
		{
			if (!this.Capture)
			{
				// Commits whenever capture is lost, whether by this control's release or by
				// another window taking the mouse.
				Ok();
			}
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_ERASEBKGND)
			{
				// The erase step is skipped because Draw fills the whole client rectangle itself.
				return;
			}
			base.WndProc(ref m);
		}
		//*************************************************************
		//*************************************************************
		//			Private Methods
		//*************************************************************
		//*************************************************************
		private static void PaintHandle(Graphics graphics, Rectangle rectangle, bool hot)
		{
			// A hot handle gets a highlight frame around a window-coloured centre; otherwise a
			// text-coloured frame surrounds a control-coloured centre, inset by one pixel.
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

		private static void PaintLine(Graphics graphics, Rectangle rectangle, bool hot)
		{
			Rectangle		line			= rectangle;
			// A 20-pixel-high rectangle at Y 0 becomes Y 4 with height 12, then a one-pixel line
			// at Y 10 in the middle of that band.
			line.Inflate(0, -4);
			line.Y							+= line.Height / 2;
			line.Height						= 1;
			graphics.FillRectangle(SystemBrushes.WindowText, line);

			if (hot)
			{
				// The hot look adds a highlight line one pixel below the dark one.
				line.Offset(0, 1);
				graphics.FillRectangle(SystemBrushes.Highlight, line);
				line.Offset(0, -1);
			}
		}

		private static bool HitTestHandleStrip(Rectangle rectangle, int xPos, int yPos)
		{
			// Presses within 2 pixels of the top or bottom edge miss, matching the handle's
			// vertical inset.
			rectangle.Inflate(0, -2);
			return rectangle.Contains(xPos, yPos);
		}

		private static bool HitTestHandle(Rectangle rectangle, double scaleFactor, int handleWidth, int range, int x, int xPos, int yPos)
		{
			return HandleRectangle(rectangle, x, scaleFactor).Contains(xPos, yPos);
		}

		private void TrackMouse(int mouseX)
		{
			int				range;
			double			scalefactor;
			int				handlewidth;
			int				location;

			mouseX						-= ClientRectangle.Left;

			range						= m_maxVal - m_minVal;
			scalefactor					= (double)ClientRectangle.Width / (double)range;
			handlewidth					= (int)scalefactor;

			// Clamp example: width 200, range 100 and handlewidth 2 turn a mouse at 250 into 198,
			// and so into location 99; a negative position becomes 0.
			if (mouseX < 0)
			{
				mouseX					= 0;
			}
			else if (mouseX > ClientRectangle.Width - handlewidth)
			{
				mouseX					= ClientRectangle.Width - handlewidth;
			}

			location					= (int)(mouseX / scalefactor);
			if (location != m_x)
			{
				Rectangle		invalidatebounds;

				// Only the old and new handle strips, each widened on both sides, are invalidated,
				// rather than the whole control.
				invalidatebounds		= new Rectangle((int)(m_x * scalefactor), 0, handlewidth, ClientRectangle.Height);
				invalidatebounds.Inflate(1, 0);
				Invalidate(invalidatebounds);

				m_x						= location;

				invalidatebounds.X		= (int)(m_x * scalefactor);
				invalidatebounds.Inflate(1, 0);
				Invalidate(invalidatebounds);
				Update();
			}
		}
		private void Ok()
		{
			if (m_directionalNode != null)
			{
				m_directionalNode.Sensitivity	= (uint)(m_x + m_minVal);
				// Cleared after writing, so a repeated call does not write again. InplaceFinished
				// is likewise cleared after firing, so listeners hear the result once.
				m_directionalNode				= null;
			}
			if (Parent != null)
			{
				Parent.Controls.Remove(this);
			}
			if (InplaceFinished != null)
			{
				InplaceFinished(this, new InplaceEditFinishedEventArgs(true));
				InplaceFinished			= null;
			}
		}

		private void Cancel()
		{
			 // Drops the node without writing m_x, then removes the control and reports false.
			 m_directionalNode				= null;
			if (Parent != null)
			{
				Parent.Controls.Remove(this);
			}
			if (InplaceFinished != null)
			{
				InplaceFinished(this, new InplaceEditFinishedEventArgs(false));
				InplaceFinished			= null;
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components			= new System.ComponentModel.Container();
			this.AutoScaleMode		= System.Windows.Forms.AutoScaleMode.Font;
		}
		#endregion
	}
}
