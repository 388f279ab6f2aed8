using System;
using System.Collections.Generic;
using System.Xml;
using Zalvazo.Exceptions;
using Zalvazo.Helpers;
using Zalvazo.Interfaces;

namespace Zalvazo.ViewData
{
	/// <summary>
	/// The hot spots of one page (frame) of a view: &lt;activeimage pageid="n"&gt; holding one
	/// &lt;section&gt; per control. A page or section that can't be read throws GeneralException.
	/// </summary>
	public class ActiveImage
	{
		public int pageId;
		public List<ActiveSection> activeSection = new List<ActiveSection>();

		public ActiveImage(XmlNode node, IGetStreamData resources, Fonts fonts)
		{
			XmlAttribute page = node.Attributes["pageid"];
			if(page == null || !Int32.TryParse(page.Value, out pageId)) {
				throw new GeneralException("An activeimage has no valid pageid");
			}
			foreach(XmlNode child in node.ChildNodes) {
				if(child.Name.ToLower() == "section") { activeSection.Add(new ActiveSection(child, fonts)); }
			}
		}
	}
}
