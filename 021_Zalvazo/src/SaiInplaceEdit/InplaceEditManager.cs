using System;
using System.Windows.Forms;

namespace SaiInplaceEdit
{
    /// <summary>
    /// The one in-place editor open over a view, if any. Opening another closes the open one with
    /// OK; Close removes the editor and tells its opener whether the edit was OK'd.
    /// </summary>
    public sealed class InplaceEditManager
    {
        private static readonly InplaceEditManager s_instance = new InplaceEditManager();
        private Control m_editor;
        private Action<Control, bool> m_closed;

        private InplaceEditManager()
        {
        }

        public static InplaceEditManager Instance { get { return s_instance; } }

        public bool Active { get { return m_editor != null; } }

        /// <summary>
        /// Shows editor over parent at the editor's bounds and gives it the focus; closed, when
        /// given, is called on Close with the editor and the OK flag.
        /// </summary>
        public void Open(Control parent, Control editor, Action<Control, bool> closed = null)
        {
            Close(true);
            m_editor = editor;
            m_closed = closed;
            parent.Controls.Add(editor);
            editor.BringToFront();
            editor.Focus();
        }

        public void Close(bool ok)
        {
            if (m_editor == null) return;

            Control editor = m_editor;
            Action<Control, bool> closed = m_closed;
            m_editor = null;
            m_closed = null;
            if (closed != null) closed(editor, ok);
            if (editor.Parent != null) editor.Parent.Controls.Remove(editor);
            editor.Dispose();
        }
    }
}
