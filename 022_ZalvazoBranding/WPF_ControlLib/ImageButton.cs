using System;
using System.Windows.Controls;

namespace Zalvazo.WPF_ControlLib
{
	/// <summary>
	/// A tool bar button of the Eclipse keyboard page (browse, delete, add). It looks and acts as a
	/// Button; its pictures are missing art, so it shows whatever content it is given.
	/// </summary>
	public class ImageButton : Button
	{
	}
}
