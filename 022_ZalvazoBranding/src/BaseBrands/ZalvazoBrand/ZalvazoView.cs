using System;
using Zalvazo.Branding.OtherBrands;

namespace Zalvazo.Branding.BaseBrands.ZalvazoBrand
{
	/// <summary>
	/// The Zalvazo brand view of the rudder pedals (016).
	/// Its tabs, links, events and IBrand members are those of CallOfDuty_BlackOps; the brand's
	/// own art is missing.
	/// </summary>
	public class ZalvazoView : CallOfDuty_BlackOps
	{
	}
}
