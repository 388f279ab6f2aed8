using System.Windows.Controls;

namespace CyborgMouse_V5
{
	/// <summary>
	/// Interaction logic for RAT9Name.xaml
	/// </summary>
	public partial class RAT9Name : UserControl
	{

		/// <summary>
		/// InitializeComponent loads the matching XAML; this control has no other behaviour.
		/// </summary>
		public RAT9Name()
		{
			// Required to initialize variables
			this.InitializeComponent();

		}

	}
}
