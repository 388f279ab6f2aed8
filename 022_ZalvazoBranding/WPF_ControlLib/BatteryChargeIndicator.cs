using System;
using System.Windows;
using System.Windows.Controls;

namespace Zalvazo.WPF_ControlLib
{
	/// <summary>
	/// Shows the charge of a wireless device's battery in percent: Value runs from 0 (empty) to
	/// Maximum (100, full). The brand disables it while no device answers.
	/// </summary>
	public class BatteryChargeIndicator : ProgressBar
	{
		static BatteryChargeIndicator()
		{
			// The brands place the gauge without a size, so it brings its own.
			WidthProperty.OverrideMetadata(typeof(BatteryChargeIndicator), new FrameworkPropertyMetadata(40.0));
			HeightProperty.OverrideMetadata(typeof(BatteryChargeIndicator), new FrameworkPropertyMetadata(16.0));
		}
	}
}
