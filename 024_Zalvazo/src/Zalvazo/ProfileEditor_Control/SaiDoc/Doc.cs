using System;
using System.Windows.Forms;
using BraveRia;
using TorvavoFile;

namespace SaiDoc
{
	/// <summary>
	/// A document over a file. Opening, saving and starting a new file through File keep the
	/// title: the path it was read from or written to, and a clean state.
	/// </summary>
	public class Doc : IDoc, IDocTitle
	{
		private TitledFile	m_file;
		private String		m_path;
		private bool		m_dirty;

		public Doc(IFile file)
		{
			m_file = new TitledFile(this, file);
		}

		public IFile File
		{
			get { return m_file; }
		}

		public IDocTitle Title
		{
			get { return this; }
		}

		public bool HasTitle
		{
			get { return !String.IsNullOrEmpty(m_path); }
		}

		public String Path
		{
			get { return m_path; }
			set { m_path = value; }
		}

		public bool IsDirty
		{
			get { return m_dirty; }
			set { m_dirty = value; }
		}

		public void Dirty()
		{
			m_dirty = true;
		}

		/// <summary>
		/// The document's file, passing each call on and setting the title from its result.
		/// </summary>
		private class TitledFile : IFile
		{
			private Doc		m_doc;
			private IFile	m_inner;

			public TitledFile(Doc doc, IFile inner)
			{
				m_doc = doc;
				m_inner = inner;
			}

			public Base Root
			{
				get { return m_inner.Root; }
				set { m_inner.Root = value; }
			}

			public void Close()
			{
				m_inner.Close();
				SetTitle(null);
			}

			public bool New()
			{
				bool ok = m_inner.New();
				SetTitle(null);
				return ok;
			}

			public bool Open(string path)
			{
				bool ok = m_inner.Open(path);
				SetTitle(ok ? path : null);
				return ok;
			}

			public void Print(Control control)
			{
				m_inner.Print(control);
			}

			public bool Save(string path)
			{
				bool ok = m_inner.Save(path);
				if (ok)
					SetTitle(path);
				return ok;
			}

			private void SetTitle(String path)
			{
				m_doc.m_path = path;
				m_doc.m_dirty = false;
			}
		}
	}
}
