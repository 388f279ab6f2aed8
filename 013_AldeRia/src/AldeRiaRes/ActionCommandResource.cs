using System.Drawing;
using System.Windows.Forms;

namespace AldeRiaRes
{
    /// <summary>
    /// The key command dialog: a name, three panels that the press, repeat and release editors
    /// cover, a macro check box under the first two, and mouse recording.
    /// </summary>
    public class ActionCommandResource : ResourceForm
    {
        protected TextBox EditName;
        protected Panel Panel1;
        protected Panel Panel2;
        protected Panel Panel3;
        protected CheckBox CheckPress;
        protected CheckBox CheckRepeat;
        protected CheckBox CheckRecord;

        public ActionCommandResource()
            : base("title_actioncommand", new Size(482, 420))
        {
            // The name, the panels and the first two checks stretch with the width; the record
            // check stays at the bottom left.
            AnchorStyles across = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            AddLabel("label_name", 9, 9);
            EditName = Add(new TextBox(), "EditName", new Rectangle(12, 25, 458, 20), across);
            AddLabel("label_press", 9, 52);
            // Each section is 114 high: label, then a 70-high panel, then its check. That puts the
            // labels at 52, 166 and 280.
            Panel1 = Add(new Panel(), "Panel1", new Rectangle(12, 68, 458, 70), across);
            CheckPress = Add(new CheckBox(), "CheckPress", new Rectangle(12, 140, 458, 20), across);
            AddLabel("label_repeat", 9, 166);
            Panel2 = Add(new Panel(), "Panel2", new Rectangle(12, 182, 458, 70), across);
            CheckRepeat = Add(new CheckBox(), "CheckRepeat", new Rectangle(12, 254, 458, 20), across);
            AddLabel("label_release", 9, 280);
            Panel3 = Add(new Panel(), "Panel3", new Rectangle(12, 296, 458, 70), across);
            // At 290 wide it ends at 302, short of the OK button at 482 - 168 = 314.
            CheckRecord = Add(new CheckBox(), "CheckRecord", new Rectangle(12, 388, 290, 20), AnchorStyles.Bottom | AnchorStyles.Left);
            CheckPress.Text = Resource.Manager.GetString("check_press");
            CheckRepeat.Text = Resource.Manager.GetString("check_repeat");
            CheckRecord.Text = Resource.Manager.GetString("check_record");
        }
    }
}
