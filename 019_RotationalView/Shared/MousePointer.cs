using AldeRia.Utils;
using BraveRia.Schema.SD;

namespace Zalvazo.ViewData
{
	/// <summary>
	/// The mouse speed that MouseSlider edits, over the MouseX and MouseY nodes of a shift's
	/// axes: the two sensitivities within the sliders' range, the middle handle starting between
	/// them.
	/// </summary>
	public class MousePointer : IMousePointer
	{
		private MouseX m_x;
		private MouseY m_y;
		private int m_middle;

		public MousePointer(Shift shift)
		{
			m_x = shift.FindChildRecursive(MouseX.StaticTag) as MouseX;
			m_y = shift.FindChildRecursive(MouseY.StaticTag) as MouseY;
			m_middle = (int)(m_x.Sensitivity + m_y.Sensitivity) / 2;
		}

		public MouseX X { get { return m_x; } }
		public MouseY Y { get { return m_y; } }

		public uint XMin { get { return ViewCell.MinSensitivity; } }
		public uint XMax { get { return ViewCell.MaxSensitivity; } }
		public uint XSensitivity { get { return m_x.Sensitivity; } set { m_x.Sensitivity = value; } }
		public uint YSensitivity { get { return m_y.Sensitivity; } set { m_y.Sensitivity = value; } }
		public int MiddleHandlePosition { get { return m_middle; } set { m_middle = value; } }
	}
}
