using System.Windows.Controls;

namespace CyborgMouse_V5
{
	/// <summary>
	/// Interaction logic for RatName.xaml
	/// </summary>
	public partial class RatName : UserControl
	{

		/// <summary>
		/// InitializeComponent loads the matching XAML; this control has no other behaviour.
		/// </summary>
		public RatName()
		{
			// Required to initialize variables
			this.InitializeComponent();

		}

	}
}
