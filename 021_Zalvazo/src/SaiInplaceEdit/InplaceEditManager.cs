using System.Windows.Forms;

namespace SaiInplaceEdit
{
    /// <summary>
    /// The one in-place editor open over a view, if any; Close removes it.
    /// </summary>
    public sealed class InplaceEditManager
    {
        private static readonly InplaceEditManager s_instance = new InplaceEditManager();
        private Control m_editor;

        private InplaceEditManager()
        {
        }

        public static InplaceEditManager Instance { get { return s_instance; } }

        public bool Active { get { return m_editor != null; } }

        public void Close(bool ok)
        {
            if (m_editor == null) return;

            Control editor = m_editor;
            m_editor = null;
            editor.Dispose();
        }
    }
}
