using System.Windows.Forms;

namespace Zalvazo.CustomButton
{
	/// <summary>
	/// A panel that paints through a back buffer, so the rotating frames do not flicker.
	/// </summary>
	public class DoubleBufferedPanel : Panel
	{
		public DoubleBufferedPanel()
		{
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
		}
	}
}

// Imported by the views; it holds nothing they call.
namespace ZalvazoNativeMethods
{
}
