using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zalvazo.CustomButton
{
	/// <summary>
	/// A text label drawn over an optional background slice of the view's graphics.
	/// </summary>
	public class GfxLabel : Control
	{
		public Rectangle textRectangle;
		public Image background;
		public TextCasing buttonTextCasing = TextCasing.NONE;

		public GfxLabel()
		{
			SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
			BackColor = Color.Transparent;
		}

		/// <summary>
		/// A user-painted control does not repaint on a text change by itself.
		/// </summary>
		protected override void OnTextChanged(EventArgs e) { Invalidate(); base.OnTextChanged(e); }

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// The background is drawn at its own size from the top-left corner and is not scaled
			// to the label.
			if(background != null) { e.Graphics.DrawImage(background, 0, 0, background.Width, background.Height); }
			// The text is left aligned and vertically centred over the whole client area, on top
			// of the background.
			TextRenderer.DrawText(e.Graphics, FlatButton.ApplyCasing(Text, (int)buttonTextCasing), Font, ClientRectangle, ForeColor,
				TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
		}
	}
}
