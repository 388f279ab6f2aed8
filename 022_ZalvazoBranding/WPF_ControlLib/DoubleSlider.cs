using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Zalvazo.WPF_ControlLib
{
	/// <summary>
	/// Two sliders over one range, one above the other: the upper thumb sets LeftValue (the X DPI
	/// of the mice), the lower RightValue (the Y DPI). Values are kept between Minimum and Maximum.
	/// BnataLeftEdge and BnataRightEdge are the pixel positions, in each track, where Minimum and
	/// Maximum lie; a right edge of 0 means the track's own width.
	/// </summary>
	[TemplatePart(Name = "PART_LeftThumb", Type = typeof(Thumb))]
	[TemplatePart(Name = "PART_RightThumb", Type = typeof(Thumb))]
	public class DoubleSlider : Control
	{
		#region Fields

		private Thumb m_leftThumb;
		private Thumb m_rightThumb;

		public static readonly DependencyProperty MinimumProperty = RegisterRange("Minimum", 0.0);
		public static readonly DependencyProperty MaximumProperty = RegisterRange("Maximum", 100.0);
		public static readonly DependencyProperty BnataLeftEdgeProperty = RegisterRange("BnataLeftEdge", 0.0);
		public static readonly DependencyProperty BnataRightEdgeProperty = RegisterRange("BnataRightEdge", 0.0);
		public static readonly DependencyProperty SmallChangeProperty = DependencyProperty.Register("SmallChange", typeof(double), typeof(DoubleSlider), new FrameworkPropertyMetadata(1.0));
		public static readonly DependencyProperty LargeChangeProperty = DependencyProperty.Register("LargeChange", typeof(double), typeof(DoubleSlider), new FrameworkPropertyMetadata(10.0));
		public static readonly DependencyProperty LeftValueProperty = RegisterValue("LeftValue", OnLeftValuePropertyChanged);
		public static readonly DependencyProperty MiddleValueProperty = RegisterValue("MiddleValue", null);
		public static readonly DependencyProperty RightValueProperty = RegisterValue("RightValue", OnRightValuePropertyChanged);

		public static readonly RoutedEvent LeftValueChangedEvent = EventManager.RegisterRoutedEvent("LeftValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DoubleSlider));
		public static readonly RoutedEvent RightValueChangedEvent = EventManager.RegisterRoutedEvent("RightValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DoubleSlider));

		#endregion Fields

		#region Constructors

		static DoubleSlider()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DoubleSlider), new FrameworkPropertyMetadata(typeof(DoubleSlider)));
		}

		public DoubleSlider()
		{
			SizeChanged += delegate { UpdateThumbs(); };
		}

		#endregion Constructors

		#region Properties

		public double Minimum { get { return (double)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
		public double Maximum { get { return (double)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
		public double SmallChange { get { return (double)GetValue(SmallChangeProperty); } set { SetValue(SmallChangeProperty, value); } }
		public double LargeChange { get { return (double)GetValue(LargeChangeProperty); } set { SetValue(LargeChangeProperty, value); } }
		public double LeftValue { get { return (double)GetValue(LeftValueProperty); } set { SetValue(LeftValueProperty, value); } }
		public double MiddleValue { get { return (double)GetValue(MiddleValueProperty); } set { SetValue(MiddleValueProperty, value); } }
		public double RightValue { get { return (double)GetValue(RightValueProperty); } set { SetValue(RightValueProperty, value); } }
		public double BnataLeftEdge { get { return (double)GetValue(BnataLeftEdgeProperty); } set { SetValue(BnataLeftEdgeProperty, value); } }
		public double BnataRightEdge { get { return (double)GetValue(BnataRightEdgeProperty); } set { SetValue(BnataRightEdgeProperty, value); } }

		public event RoutedEventHandler LeftValueChanged
		{
			add { AddHandler(LeftValueChangedEvent, value); }
			remove { RemoveHandler(LeftValueChangedEvent, value); }
		}

		public event RoutedEventHandler RightValueChanged
		{
			add { AddHandler(RightValueChangedEvent, value); }
			remove { RemoveHandler(RightValueChangedEvent, value); }
		}

		#endregion Properties

		#region Methods

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			if (m_leftThumb != null)
				m_leftThumb.DragDelta -= LeftThumb_DragDelta;
			if (m_rightThumb != null)
				m_rightThumb.DragDelta -= RightThumb_DragDelta;

			m_leftThumb = GetTemplateChild("PART_LeftThumb") as Thumb;
			m_rightThumb = GetTemplateChild("PART_RightThumb") as Thumb;

			if (m_leftThumb != null)
				m_leftThumb.DragDelta += LeftThumb_DragDelta;
			if (m_rightThumb != null)
				m_rightThumb.DragDelta += RightThumb_DragDelta;
			UpdateThumbs();
		}

		protected virtual void OnLeftValueChanged(double oldValue, double newValue)
		{
			UpdateThumbs();
			RaiseEvent(new RoutedEventArgs(LeftValueChangedEvent, this));
		}

		protected virtual void OnRightValueChanged(double oldValue, double newValue)
		{
			UpdateThumbs();
			RaiseEvent(new RoutedEventArgs(RightValueChangedEvent, this));
		}

		private static DependencyProperty RegisterRange(string name, double defaultValue)
		{
			return DependencyProperty.Register(name, typeof(double), typeof(DoubleSlider),
				new FrameworkPropertyMetadata(defaultValue, OnRangePropertyChanged));
		}

		private static DependencyProperty RegisterValue(string name, PropertyChangedCallback changed)
		{
			return DependencyProperty.Register(name, typeof(double), typeof(DoubleSlider),
				new FrameworkPropertyMetadata(0.0, changed, CoerceIntoRange));
		}

		private static object CoerceIntoRange(DependencyObject d, object value)
		{
			DoubleSlider slider = (DoubleSlider)d;
			return Math.Max(slider.Minimum, Math.Min(slider.Maximum, (double)value));
		}

		private static void OnRangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// A new range pulls the values into it, which raises their change events.
			DoubleSlider slider = (DoubleSlider)d;
			slider.CoerceValue(LeftValueProperty);
			slider.CoerceValue(MiddleValueProperty);
			slider.CoerceValue(RightValueProperty);
			slider.UpdateThumbs();
		}

		private static void OnLeftValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((DoubleSlider)d).OnLeftValueChanged((double)e.OldValue, (double)e.NewValue);
		}

		private static void OnRightValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((DoubleSlider)d).OnRightValueChanged((double)e.OldValue, (double)e.NewValue);
		}

		private void LeftThumb_DragDelta(object sender, DragDeltaEventArgs e)
		{
			LeftValue += e.HorizontalChange * ValuePerPixel(m_leftThumb);
		}

		private void RightThumb_DragDelta(object sender, DragDeltaEventArgs e)
		{
			RightValue += e.HorizontalChange * ValuePerPixel(m_rightThumb);
		}

		/// <summary>
		/// The pixel width of the range in the thumb's track (its parent panel).
		/// </summary>
		private double TrackLength(Thumb thumb)
		{
			FrameworkElement track = thumb.Parent as FrameworkElement;
			double right = BnataRightEdge > 0 ? BnataRightEdge : (track != null ? track.ActualWidth : ActualWidth);
			return right - BnataLeftEdge;
		}

		private double ValuePerPixel(Thumb thumb)
		{
			double length = TrackLength(thumb);
			return length > 0 ? (Maximum - Minimum) / length : 0;
		}

		private void UpdateThumbs()
		{
			PlaceThumb(m_leftThumb, LeftValue);
			PlaceThumb(m_rightThumb, RightValue);
		}

		private void PlaceThumb(Thumb thumb, double value)
		{
			if (thumb == null)
				return;
			double range = Maximum - Minimum;
			double fraction = range > 0 ? (value - Minimum) / range : 0;
			// The thumb, left-aligned in its track, is centred on its value.
			double halfWidth = double.IsNaN(thumb.Width) ? thumb.ActualWidth / 2 : thumb.Width / 2;
			thumb.Margin = new Thickness(BnataLeftEdge + fraction * TrackLength(thumb) - halfWidth, 0, 0, 0);
		}

		#endregion Methods
	}
}
