using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;

namespace Zalvazo.Helpers
{
	/// <summary>
	/// Reads the values of a view layout. Numbers are comma separated in the node's text:
	/// a point is "x,y", a rectangle "x,y,width,height", a padding "all" or "left,top,right,bottom".
	/// A font is &lt;font size="9"&gt;family&lt;/font&gt;, a colour "#RRGGBB", "#AARRGGBB" or a
	/// colour name, anchors and styles are enum names such as "Top, Right" or "Bold".
	/// </summary>
	public static class XmlHelpers
	{
		private static int[] ReadNumbers(XmlNode node)
		{
			string[] parts = node.InnerText.Split(',');
			int[] values = new int[parts.Length];
			for(int i = 0; i < parts.Length; i++) { values[i] = Int32.Parse(parts[i].Trim(), CultureInfo.InvariantCulture); }
			return values;
		}

		public static Rectangle ReadRectangle(XmlNode node)
		{
			int[] v = ReadNumbers(node);
			return new Rectangle(v[0], v[1], v[2], v[3]);
		}

		public static Point ReadPoint(XmlNode node)
		{
			int[] v = ReadNumbers(node);
			return new Point(v[0], v[1]);
		}

		public static Padding ReadPadding(XmlNode node)
		{
			int[] v = ReadNumbers(node);
			if(v.Length < 4) { return new Padding(v[0]); }
			return new Padding(v[0], v[1], v[2], v[3]);
		}

		public static AnchorStyles ReadAnchorNode(XmlNode node)
		{
			return (AnchorStyles)Enum.Parse(typeof(AnchorStyles), node.InnerText, true);
		}

		public static FontStyle ReadFontStyle(XmlNode node)
		{
			return (FontStyle)Enum.Parse(typeof(FontStyle), node.InnerText, true);
		}

		public static Color ReadColorCode(XmlNode node)
		{
			string text = node.InnerText.Trim();
			if(text.StartsWith("#") && text.Length == 9) {
				return Color.FromArgb(Int32.Parse(text.Substring(1), NumberStyles.HexNumber));
			}
			return ColorTranslator.FromHtml(text);
		}

		public static Font ReadFont(XmlNode node, Fonts fonts, FontStyle style)
		{
			float size = 9;
			XmlAttribute sizeAttribute = node.Attributes["size"];
			if(sizeAttribute != null) { size = Single.Parse(sizeAttribute.Value, CultureInfo.InvariantCulture); }
			Font font = new Font(fonts.GetFamily(node.InnerText.Trim()), size, FontStyle.Regular);
			return new Font(font, GeneralHelpers.CheckAndSetSupportedFontStyle(font, style));
		}
	}
}
