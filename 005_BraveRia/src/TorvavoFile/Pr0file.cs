using System.IO;
using System.Windows.Forms;
using BraveRia;

namespace TorvavoFile
{
    /// <summary>
    /// A document held in a .pr0 file
    /// </summary>
    public interface IFile
    {
        Base Root
        {
            get;
            set;
        }

        void Close();

        bool New();

        bool Open(string path);

        void Print(Control control);

        bool Save(string path);
    }

    /// <summary>
    /// A profile document: its node tree, read from and written to .pr0 text
    /// </summary>
    public class Pr0file
    {
        private Base m_root;
        private string m_errorString;
        private MsgList m_messages = new MsgList();

        /// <summary>
        /// Root of the profile tree, or null when no document is open
        /// </summary>
        public Base Root
        {
            get
            {
                return m_root;
            }
            set
            {
                m_root = value;
            }
        }

        /// <summary>
        /// The reader's error from the last failed Open
        /// </summary>
        public string ErrorString
        {
            get
            {
                return m_errorString;
            }
        }

        /// <summary>
        /// Warnings and errors about values of the last Open
        /// </summary>
        public IMsgList Messages
        {
            get
            {
                return m_messages;
            }
        }

        /// <summary>
        /// Start a document with a new profile
        /// </summary>
        public bool New()
        {
            Close();
            BraveRia.Schema.SD.Profile profile = new BraveRia.Schema.SD.Profile(null);
            // New profiles are written with version 3 of the schema.
            profile.Version = 3;
            m_root = profile;
            return true;
        }

        /// <summary>
        /// Read a document; on failure no tree is kept
        /// </summary>
        public bool Open(string path)
        {
            Close();
            ElementHandler handler = new ElementHandler(new NodeSchema(), m_messages);
            Read_Pr0 reader = new Read_Pr0();
            bool ok;
            using (StreamReader sr = new StreamReader(path))
            {
                ok = reader.Read(sr, handler);
            }
            m_errorString = reader.ErrorString;
            m_root = ok ? handler.Root : null;
            return ok;
        }

        /// <summary>
        /// Write the document
        /// </summary>
        public bool Save(string path)
        {
            using (StreamWriter sw = new StreamWriter(path))
            {
                new WritePr0().Write(m_root, sw);
            }
            return true;
        }

        /// <summary>
        /// Print the document's text on the default printer, as many pages as it takes
        /// </summary>
        public void Print(Control control)
        {
            MemoryStream text = new MemoryStream();
            using (StreamWriter sw = new StreamWriter(text))
            {
                new WritePr0().Write(m_root, sw);
            }
            string[] lines = System.Text.Encoding.UTF8.GetString(text.ToArray()).Split('\n');
            int next = 0;
            using (System.Drawing.Font font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9f))
            using (System.Drawing.Printing.PrintDocument document = new System.Drawing.Printing.PrintDocument())
            {
                document.PrintPage += delegate(object sender, System.Drawing.Printing.PrintPageEventArgs e)
                {
                    float y = e.MarginBounds.Top;
                    for (; next < lines.Length && y + font.GetHeight(e.Graphics) <= e.MarginBounds.Bottom; next++)
                    {
                        e.Graphics.DrawString(lines[next].TrimEnd('\r'), font, System.Drawing.Brushes.Black, e.MarginBounds.Left, y);
                        y += font.GetHeight(e.Graphics);
                    }
                    e.HasMorePages = next < lines.Length;
                };
                document.Print();
            }
        }

        /// <summary>
        /// Drop the document
        /// </summary>
        public void Close()
        {
            m_root = null;
            m_errorString = null;
            m_messages.Reset();
        }
    }
}
