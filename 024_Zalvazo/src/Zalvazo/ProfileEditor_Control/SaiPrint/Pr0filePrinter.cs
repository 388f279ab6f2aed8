using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using BraveRia;
using BraveRia.Schema.SD;

namespace SaiPrint
{
	/// <summary>
	/// Prints a profile's controller, or shows it in a print preview, laid out by the Artist.
	/// </summary>
	public class Pr0filePrinter
	{
		private Pr0fileArtist	m_artist = new Pr0fileArtist();

		public Pr0fileArtist Artist
		{
			get { return m_artist; }
		}

		/// <summary>
		/// Takes the profile and the controller to print. False when the profile has no such
		/// controller.
		/// </summary>
		public bool SetProfileData(Base root, Guid controllerGuid)
		{
			Profile profile = root as Profile;
			if (profile == null)
				return false;

			ControllerList controllers = profile.FindChild(ControllerList.StaticTag) as ControllerList;
			if (controllers == null)
				return false;

			foreach (Base b in controllers)
			{
				Controller controller = b as Controller;
				if (controller != null && controller.Guid == controllerGuid)
				{
					m_artist.SetProfileData(profile, controller);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Asks for the printer, then prints.
		/// </summary>
		public void Print(Control parent)
		{
			using (PrintDocument document = CreateDocument())
			using (PrintDialog dialog = new PrintDialog())
			{
				dialog.Document = document;
				dialog.UseEXDialog = true;
				if (dialog.ShowDialog(parent) == DialogResult.OK)
					document.Print();
			}
		}

		public void PrintPreview(Control parent)
		{
			using (PrintDocument document = CreateDocument())
			using (PrintPreviewDialog dialog = new PrintPreviewDialog())
			{
				dialog.Document = document;
				dialog.ShowDialog(parent);
			}
		}

		private PrintDocument CreateDocument()
		{
			PrintDocument document = new PrintDocument();

			document.DocumentName = m_artist.DocumentName;
			document.BeginPrint += new PrintEventHandler(m_artist.BeginPrint);
			document.PrintPage += new PrintPageEventHandler(m_artist.PrintPage);
			return document;
		}
	}
}
