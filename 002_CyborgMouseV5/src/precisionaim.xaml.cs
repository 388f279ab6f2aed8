/*
 * A user control that wraps the precision-aim slider and republishes each slider change as an
 * integer ValueChanged event. It also runs a crosshair animation that loops forever and swings the
 * crosshair sideways in proportion to the slider. OnApplyTemplate builds a 600 ms storyboard of
 * three margin animations and starts it. Each time the storyboard completes it is rebuilt from the
 * current slider value and started again. OnApplyTemplate also applies the localised label text
 * and the info RTF.
 */
using Pr0fileEditorForms;
using Zalvazo.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CyborgMouse_V5
{
    /// <summary>
    /// Interaction logic for PrecisionAim.xaml
    /// </summary>
    public partial class PrecisionAim : UserControl
    {
        #region Events

        /// <summary>
        /// This is raised on each slider change with the value truncated to int. When there are no
        /// subscribers, no event object is created.
        /// </summary>
        public event EventHandler<PrecisionAimEventArgs> ValueChanged;

        #endregion

        #region Properties

        /// <summary>
        /// The getter truncates the slider's double, so 42.7 reads as 42. The setter moves the
        /// slider itself.
        /// </summary>
        public int Value { get { return (int)precisionSlider.Value; } set { precisionSlider.Value = value; } }

        #endregion

        #region PrivateMembers
        
        /// <summary>
        /// Thickness is a struct held in fields, so only Left is rewritten in place each cycle.
        /// Step3 is never changed, so the crosshair always ends at zero margin.
        /// </summary>
        Thickness m_crosshairThicknes_Step1 = new Thickness(0);
        Thickness m_crosshairThicknes_Step2 = new Thickness(0);
        Thickness m_crosshairThicknes_Step3 = new Thickness(0);
        ThicknessAnimation m_animCrosshair_Step1;
            
        ThicknessAnimation m_animCrosshair_Step2;
            
        ThicknessAnimation m_animCrosshair_Step3 ;
            
        /// <summary>
        /// Groups the three steps. FillBehavior.Stop means the margin reverts to its base value
        /// after each run, so animated margins are not held.
        /// </summary>
        Storyboard m_animSBCrosshair ;
        
        #endregion


        #region Constructor

        public PrecisionAim()
            : base()
        {
            // Required to initialize variables
            InitializeComponent();


        }


        #endregion

        #region Overrides

        /// <summary>
        /// The timeline runs from 0 to 150 ms out to +pos, then from 150 to 450 ms across to -pos,
        /// then from 450 to 600 ms back to zero. Step1 has no BeginTime, so it starts at 0.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            m_animCrosshair_Step1 = new ThicknessAnimation();
            m_animCrosshair_Step2 = new ThicknessAnimation();
            m_animCrosshair_Step3 = new ThicknessAnimation();
            m_animSBCrosshair = new Storyboard();


            m_animCrosshair_Step1.Duration = new Duration(TimeSpan.FromMilliseconds(150));

            m_animSBCrosshair.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            // The target is given by element name, and Begin(this) resolves that name inside this
            // control's name scope.
            Storyboard.SetTargetName(m_animCrosshair_Step1, precisionCrosshair.Name);
            Storyboard.SetTargetProperty(m_animCrosshair_Step1,
                new PropertyPath(FrameworkElement.MarginProperty));

            m_animCrosshair_Step2.BeginTime = TimeSpan.FromMilliseconds(150);
            m_animCrosshair_Step2.Duration = new Duration(TimeSpan.FromMilliseconds(300));


            m_animSBCrosshair.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            Storyboard.SetTargetName(m_animCrosshair_Step2, precisionCrosshair.Name);
            Storyboard.SetTargetProperty(m_animCrosshair_Step2,
                new PropertyPath(FrameworkElement.MarginProperty));

            m_animCrosshair_Step3.BeginTime = TimeSpan.FromMilliseconds(450);
            m_animCrosshair_Step3.Duration = new Duration(TimeSpan.FromMilliseconds(150));


            m_animSBCrosshair.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            Storyboard.SetTargetName(m_animCrosshair_Step3, precisionCrosshair.Name);
            Storyboard.SetTargetProperty(m_animCrosshair_Step3,
                new PropertyPath(FrameworkElement.MarginProperty));

            m_animSBCrosshair.Children.Add(m_animCrosshair_Step1);
            m_animSBCrosshair.Children.Add(m_animCrosshair_Step2);
            m_animSBCrosshair.Children.Add(m_animCrosshair_Step3);

            // Restarting on completion keeps the animation looping, and each pass picks up the
            // latest slider value.
            m_animSBCrosshair.Completed += new EventHandler(animSBCrosshair_Completed);

            RunCrosshairAnimation();

            ApplyLocalisationStrings();
        }


        #endregion

        #region Event handlers

        void animSBCrosshair_Completed(object sender, EventArgs e)
        {
            // Only ever need to rerun the cross hair animation.
            RunCrosshairAnimation();
        }


        #endregion

        #region Main Functions

        void RunCrosshairAnimation()
        {
            // Until OnApplyTemplate has built the animations, the crosshair is only reset to zero
            // margin.
            if (m_animCrosshair_Step1 == null)
            {
                precisionCrosshair.Margin = new Thickness(0);
                return;
            }
            // Travel is the free width inside the grid. For example, a grid of 200 with a
            // crosshair of 20 gives a limit of 180, and a slider at 50 gives ±90.
            double limit = precisionPointerGrid.ActualWidth - precisionCrosshair.ActualWidth;
            double listpos = (precisionSlider.Value * limit) / 100;
            m_crosshairThicknes_Step1.Left = listpos;
            m_crosshairThicknes_Step2.Left = listpos * -1;

            m_animCrosshair_Step1.To = m_crosshairThicknes_Step1;
            // The run starts from the current margin, so a restart does not jump.
            m_animCrosshair_Step1.From = precisionCrosshair.Margin;

            m_animCrosshair_Step2.From = m_crosshairThicknes_Step1;
            m_animCrosshair_Step2.To = m_crosshairThicknes_Step2;

            m_animCrosshair_Step3.From = m_crosshairThicknes_Step2;
            m_animCrosshair_Step3.To = m_crosshairThicknes_Step3;

            m_animSBCrosshair.Begin(this);
        }
        #endregion

        #region Handlers

        private void PrecisionSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (ValueChanged == null)
                return;

            ValueChanged(this, new PrecisionAimEventArgs(Value));
        }



        #endregion

        #region Localisation

        public void ApplyLocalisationStrings()
        {
            // Uppercasing applies whether or not a localised string exists. Content must be a
            // string or null, or the cast throws.
            label_PrecisionAim.Content = GetLocaleString((string)label_PrecisionAim.Content, Localize.PresisionAim, true);

            Localize localize = new Localize(); // To find our assembly
            Type type = localize.GetType();
            GeneralHelpers.LoadRTFFromDLL(InformationPrecisionAim_Text, Localize.CyborgRATPrecisionAim, type);
        }

        /// <summary>
        /// Helper to check if a new string was passed to this function.
        /// If it is not null then we want to return the new string.
        /// Otherwise we return the original string.
        /// </summary>
        /// <param name="defaultString"></param>
        /// <param name="newString"></param>
        /// <returns></returns>
        private string GetLocaleString(string defaultString, string newString)
        {
            // This overload keeps the original case.
            return GetLocaleString(defaultString, newString, false);
        }

        private string GetLocaleString(string defaultString, string newString, bool uppercase)
        {
            // For example, a null newString with a default of "Precision aim" and uppercase set
            // yields "PRECISION AIM", using the current culture's rules.
            string sRet = defaultString;
            if (newString != null)
            {
                sRet = newString;
            }
            if (uppercase)
                sRet = sRet.ToUpper();

            return sRet;
        }

        #endregion

    }
}
