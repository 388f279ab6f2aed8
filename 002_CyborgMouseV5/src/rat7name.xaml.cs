using System.Windows.Controls;

namespace CyborgMouse_V5
{
	/// <summary>
	/// Interaction logic for RAT7Name.xaml
	/// </summary>
	public partial class RAT7Name : UserControl
	{

		/// <summary>
		/// InitializeComponent loads the matching XAML; this control has no other behaviour.
		/// </summary>
		public RAT7Name()
		{
			// Required to initialize variables
			this.InitializeComponent();

		}

	}
}
