using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Zalvazo.WPF_ControlLib
{
	/// <summary>
	/// A WrapPanel whose children slide to their new places when the layout changes, e.g. when a
	/// child before them is removed. A child shown for the first time appears in place.
	/// </summary>
	public class AnimatedWrapPanel : WrapPanel
	{
		private static readonly Duration s_slideDuration = new Duration(TimeSpan.FromMilliseconds(250));
		private Dictionary<UIElement, Point> m_positions = new Dictionary<UIElement, Point>();

		protected override Size ArrangeOverride(Size finalSize)
		{
			Size result = base.ArrangeOverride(finalSize);

			Dictionary<UIElement, Point> positions = new Dictionary<UIElement, Point>();
			foreach (UIElement child in InternalChildren)
			{
				Point newPosition = (Point)VisualTreeHelper.GetOffset(child);
				Point oldPosition;
				if (m_positions.TryGetValue(child, out oldPosition) && oldPosition != newPosition)
					SlideFrom(child, oldPosition - newPosition);
				positions[child] = newPosition;
			}
			// Only the children still in the panel are remembered.
			m_positions = positions;
			return result;
		}

		private void SlideFrom(UIElement child, Vector offset)
		{
			TranslateTransform transform = child.RenderTransform as TranslateTransform;
			if (transform == null)
			{
				transform = new TranslateTransform();
				child.RenderTransform = transform;
			}
			// A child still sliding starts from where it is shown now.
			transform.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(offset.X + transform.X, 0, s_slideDuration));
			transform.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(offset.Y + transform.Y, 0, s_slideDuration));
		}
	}
}
