using System.Drawing;
using System.Windows.Forms;

namespace AldeRiaRes
{
    /// <summary>
    /// The temporal command dialog: a name above the space (12, 50, 410 x 70) that the editor covers.
    /// </summary>
    public class TemporalCommandResource : ResourceForm
    {
        protected TextBox EditName;

        public TemporalCommandResource()
            : base("title_temporalcommand", new Size(434, 170))
        {
            AddLabel("label_name", 9, 9);
            EditName = Add(new TextBox(), "EditName", new Rectangle(12, 25, 410, 20), AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
        }
    }
}
