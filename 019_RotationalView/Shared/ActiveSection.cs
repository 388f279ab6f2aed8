using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using Zalvazo.Exceptions;
using Zalvazo.Helpers;

namespace Zalvazo.ViewData
{
	/// <summary>
	/// One control's hot spot on a page: a header that shows the control's command, and a cell
	/// that pops up under the pointer and programs the control when clicked.
	/// &lt;section hid="0x..."&gt; holds &lt;header&gt; and &lt;cell&gt; rectangles, and may hold
	/// &lt;font&gt;, &lt;fontcolor&gt;, &lt;backcolor&gt; and &lt;activecolor&gt;.
	/// </summary>
	public class ActiveSection
	{
		public enum State { inactive, active }
		public enum Section { none, header, cell }

		public State drawState = State.inactive;
		public int hid;
		public bool cellDataVisible;
		public Rectangle hitRectange;
		public ViewCell cellData;
		public Section lastSection = Section.none;

		private Rectangle m_header;
		private Rectangle m_cell;
		private bool m_disabled;
		private Font m_font = SystemFonts.DefaultFont;
		private Color m_fontColor = Color.White;
		private Color m_backColor = Color.FromArgb(128, 0, 0, 0);
		private Color m_activeColor = Color.FromArgb(192, 0, 64, 128);

		public ActiveSection(XmlNode node, Fonts fonts)
		{
			XmlAttribute hidAttribute = node.Attributes["hid"];
			uint value = 0;
			if(hidAttribute == null || !(hidAttribute.Value.StartsWith("0x")
				? UInt32.TryParse(hidAttribute.Value.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value)
				: UInt32.TryParse(hidAttribute.Value, out value))) {
				throw new GeneralException("A section has no valid hid");
			}
			hid = unchecked((int)value);

			foreach(XmlNode child in node.ChildNodes) {
				switch(child.Name.ToLower()) {
					case "header": m_header = XmlHelpers.ReadRectangle(child); break;
					case "cell": m_cell = XmlHelpers.ReadRectangle(child); break;
					case "font": m_font = XmlHelpers.ReadFont(child, fonts, FontStyle.Regular); break;
					case "fontcolour":
					case "fontcolor": m_fontColor = XmlHelpers.ReadColorCode(child); break;
					case "backcolour":
					case "backcolor": m_backColor = XmlHelpers.ReadColorCode(child); break;
					case "activecolour":
					case "activecolor": m_activeColor = XmlHelpers.ReadColorCode(child); break;
				}
			}
			if(m_header.IsEmpty || m_cell.IsEmpty) {
				throw new GeneralException("Section 0x" + value.ToString("x") + " needs a header and a cell");
			}
			hitRectange = Rectangle.Union(m_header, m_cell);
		}

		public void SetCellData(ViewCell cell) { cellData = cell; }

		/// <summary>
		/// A disabled section (a shift-selection control) never becomes active.
		/// </summary>
		public void Disabled(bool disabled)
		{
			m_disabled = disabled;
			if(disabled) { drawState = State.inactive; cellDataVisible = false; }
		}

		/// <summary>
		/// Records which part the point is on: the cell only while it is shown.
		/// </summary>
		public bool HitTest(Point point)
		{
			lastSection = Section.none;
			if(cellDataVisible && m_cell.Contains(point)) { lastSection = Section.cell; }
			else if(m_header.Contains(point)) { lastSection = Section.header; }
			return lastSection != Section.none;
		}

		/// <summary>
		/// Makes the section active while the point is over it; true when that changed, so the
		/// section must be drawn again. Leaving it hides the cell.
		/// </summary>
		public bool HitTestRequiresRedraw(Point point)
		{
			State state = (!m_disabled && hitRectange.Contains(point)) ? State.active : State.inactive;
			if(state == drawState) { return false; }
			drawState = state;
			if(state == State.inactive) { cellDataVisible = false; }
			return true;
		}

		public void Paint(Graphics graphics, string text)
		{
			Color back = m_disabled ? Color.FromArgb(96, Color.Gray) : (drawState == State.active ? m_activeColor : m_backColor);
			DrawBox(graphics, m_header, back, text);
			if(cellDataVisible && drawState == State.active) {
				DrawBox(graphics, m_cell, m_activeColor, text);
				graphics.DrawRectangle(Pens.White, m_cell.X, m_cell.Y, m_cell.Width - 1, m_cell.Height - 1);
			}
		}

		private void DrawBox(Graphics graphics, Rectangle rectangle, Color back, string text)
		{
			using(SolidBrush brush = new SolidBrush(back)) { graphics.FillRectangle(brush, rectangle); }
			TextRenderer.DrawText(graphics, text, m_font, rectangle, m_disabled ? Color.Silver : m_fontColor,
				TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
		}
	}
}
