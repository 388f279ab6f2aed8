/*
 * Shows which of four DPI modes is active by making at most one of four indicator elements
 * visible, chosen by the mode passed to SetDpiModeValue's counterpart, SetDpiMode.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyborgMouse_V5
{
    /// <summary>
    /// Interaction logic for DpiDisplay.xaml
    /// </summary>
    public partial class DpiDisplay : UserControl
    {
        

        public DpiDisplay()
        {
            InitializeComponent();
        }

        public void SetDpiMode(DPI_Mode mode)
        {
            // All four indicators are hidden first so the previously lit one goes dark; a mode
            // value other than Mode1 to Mode4 matches no case and leaves all four hidden.
            DPI_LED_1.Visibility = System.Windows.Visibility.Hidden;
            DPI_LED_2.Visibility = System.Windows.Visibility.Hidden;
            DPI_LED_3.Visibility = System.Windows.Visibility.Hidden;
            DPI_LED_4.Visibility = System.Windows.Visibility.Hidden;

            switch (mode)
            {
                case DPI_Mode.Mode1:
                    DPI_LED_1.Visibility = System.Windows.Visibility.Visible;
                    break;

                case DPI_Mode.Mode2:
                    DPI_LED_2.Visibility = System.Windows.Visibility.Visible;
                    break;

                case DPI_Mode.Mode3:
                    DPI_LED_3.Visibility = System.Windows.Visibility.Visible;
                    break;

                case DPI_Mode.Mode4:
                    DPI_LED_4.Visibility = System.Windows.Visibility.Visible;
                    break;
            }
        }
    }
}
