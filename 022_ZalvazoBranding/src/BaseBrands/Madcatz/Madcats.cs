using System;
using Zalvazo.Branding.OtherBrands;

namespace Zalvazo.Branding.BaseBrands.Madcatz
{
	/// <summary>
	/// The Madcats brand view of the pads and of the default controller (003, 004, 012, 015).
	/// Its tabs, links, events and IBrand members are those of CallOfDuty_BlackOps; the brand's
	/// own art is missing.
	/// </summary>
	public class Madcats : CallOfDuty_BlackOps
	{
	}
}
