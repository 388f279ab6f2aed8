using System;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using Zalvazo.Interfaces;

namespace Zalvazo.Helpers
{
	/// <summary>
	/// The font families a view layout names: those of the font files it ships (fontfile tags,
	/// read from the device resources), else the installed ones.
	/// </summary>
	public class Fonts
	{
		private PrivateFontCollection m_fonts = new PrivateFontCollection();

		public void XmlReadFonts(XmlDocument xmlDoc, IGetStreamData resources)
		{
			foreach(XmlNode node in xmlDoc.GetElementsByTagName("fontfile")) {
				Stream stream = resources.OpenStream(node.InnerText);
				if(stream == null) { continue; }
				byte[] data = new byte[stream.Length];
				stream.Read(data, 0, data.Length);
				// The collection reads the font from this memory for as long as it lives, so it
				// is never freed.
				IntPtr memory = Marshal.AllocCoTaskMem(data.Length);
				Marshal.Copy(data, 0, memory, data.Length);
				m_fonts.AddMemoryFont(memory, data.Length);
			}
		}

		public FontFamily GetFamily(string name)
		{
			foreach(FontFamily family in m_fonts.Families) {
				if(string.Equals(family.Name, name, StringComparison.OrdinalIgnoreCase)) { return family; }
			}
			try {
				return new FontFamily(name);
			} catch(ArgumentException) {
				return FontFamily.GenericSansSerif;
			}
		}
	}
}
