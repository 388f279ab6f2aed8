/*
 * Numbers four DPI modes from one, with zero for none.
 */
using Zalvazo.Devices;

namespace CyborgMouse_V5
{
	public enum DPI_Mode
	{
		None = 0,
		Mode1 = 1,
		Mode2 = 2,
		Mode3 = 3,
		Mode4 = 4
	}
}
