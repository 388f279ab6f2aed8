using System.Windows.Controls;

namespace CyborgMouse_V5
{
	/// <summary>
	/// Interaction logic for StealthMouseName.xaml
	/// </summary>
	public partial class StealthMouseName : UserControl
	{

		/// <summary>
		/// InitializeComponent loads the matching XAML; this control has no other behaviour.
		/// </summary>
		public StealthMouseName()
		{
			// Required to initialize variables
			this.InitializeComponent();

		}
	}
}
