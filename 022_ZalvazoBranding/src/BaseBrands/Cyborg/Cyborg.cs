using System;
using Zalvazo.Branding.OtherBrands;

namespace Zalvazo.Branding.BaseBrands.Cyborg
{
	/// <summary>
	/// The Cyborg brand view of the pads, sticks and keyboards (003, 007, 010, 011, 015).
	/// Its tabs, links, events and IBrand members are those of CallOfDuty_BlackOps; the brand's
	/// own art is missing.
	/// </summary>
	public class Cyborg : CallOfDuty_BlackOps
	{
	}
}
