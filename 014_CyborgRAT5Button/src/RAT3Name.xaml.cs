/*
 * Defines the code-behind of a user control, an instance of which Controller.ApplicationView
 * assigns as the brand's ProductName.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using Devices = Zalvazo.Devices;

namespace CyborgRAT_5Button
{
    /// <summary>
    /// Interaction logic for RAT3Name.xaml
    /// </summary>
    public partial class RAT3Name : UserControl
    {
        public RAT3Name()
        {
            // Builds the control's content from its paired XAML markup.
            this.InitializeComponent();
        }
    }
}
