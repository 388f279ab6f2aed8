using System;
using System.Windows;
using System.Windows.Controls;
using Zalvazo.WPF_ControlLib;

namespace CyborgMouse_V5
{
	/// <summary>
	/// Two-handled slider whose labels show each handle's value rounded down to a multiple of
	/// SmallChange.
	/// </summary>
	public class CyborgSlider : DoubleSlider
	{
		private Label m_leftValueDisplay;
		private Label m_rightValueDisplay;

		public CyborgSlider() : base()
		{
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// The labels exist only after the template is applied, so they are filled here with
			// values set earlier. A missing part gives null; an element of another type throws on
			// the cast.
			m_leftValueDisplay = (Label)Template.FindName("LeftValueDisplay", this);
			m_rightValueDisplay = (Label)Template.FindName("RightValueDisplay", this);

			if (m_leftValueDisplay != null)
			{
				m_leftValueDisplay.Content = steppedLeftValue();
			}

			if (m_rightValueDisplay != null)
			{
				m_rightValueDisplay.Content = steppedRightValue();
			}
		}

		protected override void OnLeftValueChanged(double oldValue, double newValue)
		{
			base.OnLeftValueChanged(oldValue, newValue);

			if (m_leftValueDisplay != null)
			{
				m_leftValueDisplay.Content = steppedLeftValue();
			}
		}

		protected override void OnRightValueChanged(double oldValue, double newValue)
		{
			base.OnRightValueChanged(oldValue, newValue);

			if (m_rightValueDisplay != null)
			{
				m_rightValueDisplay.Content = steppedRightValue();
			}
		}

		public double steppedLeftValue()
		{
			// SmallChange must be positive. Example: 7.3 with SmallChange 2 gives floor(3.65) * 2
			// = 6.
			return Math.Floor(LeftValue / SmallChange) * SmallChange;
		}

		public double steppedRightValue()
		{
			return Math.Floor(RightValue / SmallChange) * SmallChange;
		}

	}
}
