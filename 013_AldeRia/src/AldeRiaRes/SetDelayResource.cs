using System.Drawing;
using System.Windows.Forms;

namespace AldeRiaRes
{
    /// <summary>
    /// One delay in seconds, to the millisecond.
    /// </summary>
    public class SetDelayResource : ResourceForm
    {
        protected NumericUpDown UpDownValue;

        public SetDelayResource()
            : base("title_setdelay", new Size(284, 112))
        {
            AddLabel("label_delay", 9, 21);
            UpDownValue = Add(new NumericUpDown(), "UpDownValue", new Rectangle(140, 19, 132, 20), AnchorStyles.Top | AnchorStyles.Left);
            // Three decimal places give whole milliseconds.
            UpDownValue.DecimalPlaces = 3;
            UpDownValue.Increment = 0.1M;
            // The value in milliseconds must fit a uint: 4294967295 / 1000 = 4294967 seconds.
            UpDownValue.Maximum = uint.MaxValue / 1000;
        }
    }
}
