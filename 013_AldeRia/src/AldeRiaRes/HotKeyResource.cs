using System.Drawing;
using System.Windows.Forms;

namespace AldeRiaRes
{
    /// <summary>
    /// The hot key picker: a list of large icons, grouped by the dialog.
    /// </summary>
    public class HotKeyResource : ResourceForm
    {
        protected ListView ListView;

        public HotKeyResource()
            : base("title_hotkey", new Size(484, 396))
        {
            ListView = Add(new ListView(), "ListView", new Rectangle(12, 12, 460, 337),
                AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            ListView.MultiSelect = false;
            ListView.HideSelection = false;
        }
    }
}
