using System;
using System.Windows;
using System.Windows.Controls;

using Zalvazo.WPF_ControlLib;
using System.Windows.Media.Effects;

namespace CyborgMouse_V5
{
    /// <summary>
    /// This slider class displays its stepped left and right values in the
    /// LeftValueDisplay and RightValueDisplay labels of its template
    /// </summary>
    public class CyborgSlider : DoubleSlider
    {
        private Label        m_leftValueDisplay      = null;
        private Label        m_rightValueDisplay     = null;

        public CyborgSlider()
		{
		}//Constructor

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // FindName returns null when the template lacks the part, and the display is then
            // skipped. A part of another type makes the cast throw.
            m_leftValueDisplay  = (Label)Template.FindName("LeftValueDisplay", this);

            m_rightValueDisplay  = (Label)Template.FindName("RightValueDisplay", this);

            if (m_leftValueDisplay != null)
                m_leftValueDisplay.Content = steppedLeftValue();

            if (m_rightValueDisplay != null)
                m_rightValueDisplay.Content = steppedRightValue();
        }//OnApplyTemplate

        protected override void OnLeftValueChanged(Double oldValue, Double newValue)
        {
            base.OnLeftValueChanged(oldValue, newValue);

            // The label is null until the template is applied, which then shows a value set
            // earlier.
            if (m_leftValueDisplay != null)
                m_leftValueDisplay.Content = steppedLeftValue();
        }//OnValueChanged

        protected override void OnRightValueChanged(Double oldValue, Double newValue)
        {
            base.OnRightValueChanged(oldValue, newValue);

            if (m_rightValueDisplay != null)
                m_rightValueDisplay.Content = steppedRightValue();
        }//OnValueChanged

        /// <summary>
        /// Math.Floor rounds toward negative infinity. With SmallChange 0.5, 7.3 gives floor(14.6)
        /// = 14, so 7.0, and -1.2 gives floor(-2.4) = -3, so -1.5. A SmallChange of 0 yields
        /// Infinity or NaN.
        /// </summary>
        public Double steppedLeftValue()
        {
            Double result;            
            //Round down the number to the nearest interval
            result = (Math.Floor(LeftValue / SmallChange)) * SmallChange;

            return result;
        }//Left

        /// <summary>
        /// Same rounding as steppedLeftValue, applied to RightValue.
        /// </summary>
        public Double steppedRightValue()
        {
            Double result;
            //Round down the number to the nearest interval
            result = (Math.Floor(RightValue / SmallChange)) * SmallChange;

            return result;
        }//Right

    }//CyborgSlider
}//CyborgMouse_V5
