using System;
using System.Windows.Forms;
using TorvavoFile;

namespace SaiDoc
{
	/// <summary>
	/// The title of a document: the file it was last opened from or saved to, and whether it has
	/// changed since.
	/// </summary>
	public interface IDocTitle
	{
		bool HasTitle { get; }
		String Path { get; set; }
		bool IsDirty { get; set; }
	}

	/// <summary>
	/// A document: its file and its title.
	/// </summary>
	public interface IDoc
	{
		IFile File { get; }
		IDocTitle Title { get; }
	}

	/// <summary>
	/// Last minute settings of the file dialogs that DocFileOps shows.
	/// </summary>
	public interface IFileDialogSettings
	{
		void BeforeShowFileOpenDialog(OpenFileDialog ofd);
		void AfterShowFileOpenDialog(OpenFileDialog ofd);
		void BeforeShowFileSaveDialog(SaveFileDialog sfd);
		void AfterShowFileSaveDialog(SaveFileDialog sfd);
	}

	/// <summary>
	/// The client of DocFileOps: the document and the callbacks around each file operation.
	/// </summary>
	public interface IDocFileOpsParams
	{
		IDoc Doc { get; }
		IFileDialogSettings FileDialogSettings { get; }
		bool FileOpenFailed();
		bool FileSaveFailed();
		void OnClosingDoc();
		void OnNewDoc();
		void OnSavingDoc(string path);
		DialogResult PromptWantSaveDirtyDoc();
	}
}
