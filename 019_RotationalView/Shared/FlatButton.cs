using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zalvazo.CustomButton
{
	/// <summary>
	/// Casing applied to the text of a GfxLabel.
	/// </summary>
	public enum TextCasing { NONE, UPPER, LOWER }

	/// <summary>
	/// Owner-drawn button of the views: one image per state (default, over, pressed, disabled),
	/// an optional icon and an optional text, on a transparent background. Its size follows the
	/// default image.
	/// </summary>
	public class FlatButton : Control
	{
		public enum TextCasing { NONE, UPPER, LOWER }

		private Bitmap m_imageDefault;
		private Icon m_icon;
		private bool m_over;
		private bool m_pressed;
		private ToolTip m_toolTip;

		public Bitmap imageOver;
		public Bitmap imagePressed;
		public Bitmap imageDisabled;
		public Font textFont;
		public TextCasing buttonTextCasing = TextCasing.NONE;
		public Color fontColor = Color.White;
		public FontStyle fontStyle = FontStyle.Regular;

		public FlatButton()
		{
			SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
			BackColor = Color.Transparent;
		}

		public Bitmap imageDefault {
			get { return m_imageDefault; }
			set {
				m_imageDefault = value;
				if(value != null) { Size = value.Size; }
			}
		}

		public Icon icon {
			get { return m_icon; }
			set {
				m_icon = value;
				if(value != null && m_imageDefault == null) { Size = value.Size; }
			}
		}

		public string textOnButton {
			get { return Text; }
			set { Text = value; Invalidate(); }
		}

		public void ToolTipText(string text)
		{
			if(m_toolTip == null) { m_toolTip = new ToolTip(); }
			m_toolTip.SetToolTip(this, text);
		}

		/// <summary>
		/// The shift buttons show their selection with the pressed image.
		/// </summary>
		protected virtual bool ShowPressed { get { return m_pressed; } }

		public static string ApplyCasing(string text, int casing)
		{
			if(text == null) { return string.Empty; }
			if(casing == (int)TextCasing.UPPER) { return text.ToUpper(); }
			if(casing == (int)TextCasing.LOWER) { return text.ToLower(); }
			return text;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Bitmap img = m_imageDefault;
			if(!Enabled && imageDisabled != null) { img = imageDisabled; }
			else if(Enabled && ShowPressed && imagePressed != null) { img = imagePressed; }
			else if(Enabled && m_over && imageOver != null) { img = imageOver; }
			if(img != null) { e.Graphics.DrawImage(img, 0, 0, img.Width, img.Height); }

			Rectangle r = new Rectangle(Padding.Left, Padding.Top, Width - Padding.Horizontal, Height - Padding.Vertical);
			if(m_icon != null) {
				e.Graphics.DrawIcon(m_icon, new Rectangle(r.X + (r.Width - m_icon.Width) / 2, r.Y + (r.Height - m_icon.Height) / 2, m_icon.Width, m_icon.Height));
			}
			if(!string.IsNullOrEmpty(Text)) {
				Font f = textFont ?? Font;
				using(Font drawFont = new Font(f, fontStyle)) {
					TextRenderer.DrawText(e.Graphics, ApplyCasing(Text, (int)buttonTextCasing), drawFont, r, Enabled ? fontColor : SystemColors.GrayText,
						TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
				}
			}
		}

		protected override void OnMouseEnter(EventArgs e) { m_over = true; Invalidate(); base.OnMouseEnter(e); }
		protected override void OnMouseLeave(EventArgs e) { m_over = false; m_pressed = false; Invalidate(); base.OnMouseLeave(e); }
		protected override void OnMouseDown(MouseEventArgs e) { m_pressed = true; Invalidate(); base.OnMouseDown(e); }
		protected override void OnMouseUp(MouseEventArgs e) { m_pressed = false; Invalidate(); base.OnMouseUp(e); }
		protected override void OnEnabledChanged(EventArgs e) { Invalidate(); base.OnEnabledChanged(e); }
	}

	/// <summary>
	/// Rotates the view to a page; a negative page is a step button.
	/// </summary>
	public class FlatButtonView : FlatButton
	{
		public int page;
	}

	/// <summary>
	/// A button that carries a string, such as the id of the view it switches to.
	/// </summary>
	public class FlatButtonWithString : FlatButton
	{
		public string Value;
	}

	/// <summary>
	/// Selects a shift state; the selected one is drawn pressed.
	/// </summary>
	public class FlatButtonShift : FlatButton
	{
		private bool m_selected;
		public BraveRia.Schema.SD.Shift shiftState;

		public bool selected {
			get { return m_selected; }
			set { m_selected = value; Invalidate(); }
		}

		protected override bool ShowPressed { get { return m_selected || base.ShowPressed; } }
	}
}
