using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace SaiDoc
{
	/// <summary>
	/// The file commands of a document: New, Open, Save, Save As and Close, with the file dialogs
	/// and the prompt to save changes, through the client's callbacks.
	/// </summary>
	public static class DocFileOps
	{
		/// <summary>
		/// Close the document, then start a new one.
		/// </summary>
		public static void New(IDocFileOpsParams p)
		{
			if (!Close(p))
				return;
			p.Doc.File.New();
			p.OnNewDoc();
		}

		/// <summary>
		/// Ask for a file and open it. A file that fails to open leaves a new document.
		/// </summary>
		public static void Open(IDocFileOpsParams p)
		{
			if (!SaveChanges(p))
				return;

			String path;
			using (OpenFileDialog ofd = new OpenFileDialog())
			{
				p.FileDialogSettings.BeforeShowFileOpenDialog(ofd);
				if (ofd.ShowDialog() != DialogResult.OK)
					return;
				p.FileDialogSettings.AfterShowFileOpenDialog(ofd);
				path = ofd.FileName;
			}

			if (!CloseDoc(p))
				return;

			bool opened;
			try
			{
				opened = p.Doc.File.Open(path);
			}
			catch (Exception e)
			{
				PR("Open: " + e.Message);
				opened = false;
			}

			if (!opened)
			{
				p.FileOpenFailed();
				p.Doc.File.New();
			}
			p.OnNewDoc();
		}

		/// <summary>
		/// Save to the document's file, or ask for one if it has none.
		/// </summary>
		public static bool Save(IDocFileOpsParams p)
		{
			if (!p.Doc.Title.HasTitle)
				return SaveAs(p);
			return SaveTo(p, p.Doc.Title.Path);
		}

		/// <summary>
		/// Ask for a file and save to it.
		/// </summary>
		public static bool SaveAs(IDocFileOpsParams p)
		{
			String path;
			using (SaveFileDialog sfd = new SaveFileDialog())
			{
				p.FileDialogSettings.BeforeShowFileSaveDialog(sfd);
				if (sfd.ShowDialog() != DialogResult.OK)
					return false;
				p.FileDialogSettings.AfterShowFileSaveDialog(sfd);
				path = sfd.FileName;
			}
			return SaveTo(p, path);
		}

		/// <summary>
		/// Close the document, asking first whether to save its changes. False when the user
		/// cancels, the save fails or the client aborts.
		/// </summary>
		public static bool Close(IDocFileOpsParams p)
		{
			return SaveChanges(p) && CloseDoc(p);
		}

		private static bool SaveChanges(IDocFileOpsParams p)
		{
			if (!p.Doc.Title.IsDirty)
				return true;

			switch (p.PromptWantSaveDirtyDoc())
			{
				case DialogResult.Yes:
					return Save(p);
				case DialogResult.No:
					return true;
				default:
					return false;
			}
		}

		private static bool CloseDoc(IDocFileOpsParams p)
		{
			try
			{
				// The client throws to abort the close.
				p.OnClosingDoc();
			}
			catch (Exception e)
			{
				PR("Close aborted: " + e.Message);
				return false;
			}
			p.Doc.File.Close();
			return true;
		}

		private static bool SaveTo(IDocFileOpsParams p, String path)
		{
			bool saved;
			try
			{
				// The client throws to abort the save.
				p.OnSavingDoc(path);
				saved = p.Doc.File.Save(path);
			}
			catch (Exception e)
			{
				PR("Save: " + e.Message);
				saved = false;
			}

			if (!saved)
				p.FileSaveFailed();
			return saved;
		}

		private static void PR(String msg)		{	Debug.Print("DocFileOps: " + msg);	}
	}
}
