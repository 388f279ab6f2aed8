using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using SaiPaint;

namespace AldeRia {
	/// <summary>
	/// Paints tool strips with a vertical gradient, but uses the flat control color and a dark
	/// outline when the strip sits in a band.
	/// </summary>
	class BandedEditorToolStripRenderer : ToolStripSystemRenderer {
		static StringFormat style;

		Brush backgroundBrush;

		static BandedEditorToolStripRenderer ()
		{
			style = new StringFormat ();
			style.Alignment = StringAlignment.Center;
			style.LineAlignment = StringAlignment.Center;
		}

		protected override void OnRenderToolStripBackground (ToolStripRenderEventArgs e)
		{
			base.OnRenderToolStripBackground (e);

			// Created on the first paint, sized to the strip's client rectangle at that moment;
			// the 270-degree angle runs the gradient vertically.
			if (backgroundBrush == null)
				backgroundBrush = new LinearGradientBrush (e.ToolStrip.ClientRectangle, UIColors.ToolStripLight, UIColors.ToolStripDark, 270, true);

			if (e.ConnectedArea != Rectangle.Empty) {
				// if the toolstrip is in a band, don't fill the background
				// because we want it to be the color of the band, not gradientify
				// it, so we'll temporarily swap the background brush to be the
				// color of the parent of the toolstrip (the form, in AldeRia's
				// case)
				Brush bbs = null;

				bbs = backgroundBrush;
				backgroundBrush = SystemBrushes.Control;

				e.Graphics.FillRectangle (backgroundBrush, e.AffectedBounds);

				// Restore the gradient brush so a strip outside a band still gets the gradient.
				backgroundBrush = bbs;
			} else {
				e.Graphics.FillRectangle (backgroundBrush, e.AffectedBounds);
			}
		}

		protected override void OnRenderToolStripBorder (ToolStripRenderEventArgs e)
		{
			if (e.ConnectedArea != Rectangle.Empty) {
				// draw a shadow around the toolstrip band
				e.Graphics.DrawRectangle (SystemPens.ControlDarkDark, e.AffectedBounds.X, e.AffectedBounds.Y, e.AffectedBounds.Width - 1, e.AffectedBounds.Height - 1);
			}

		}
	}
}
