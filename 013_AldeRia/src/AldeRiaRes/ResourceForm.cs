using System.Drawing;
using System.Windows.Forms;

namespace AldeRiaRes
{
    /// <summary>
    /// A fixed dialog with OK and Cancel at its bottom right, under which the dialogs place their
    /// own controls. The buttons only raise Click; the dialogs set DialogResult and close.
    /// </summary>
    public class ResourceForm : Form
    {
        protected Button ButtonOk;
        protected Button ButtonCancel;

        protected ResourceForm(string title, Size clientSize)
            : this(title, clientSize, true)
        {
        }

        /// <summary>
        /// A dialog whose own InitializeComponent sets AutoScaleDimensions passes scale false, so
        /// the form is scaled once, there: Mono takes the dialog's setting for a new scale.
        /// </summary>
        protected ResourceForm(string title, Size clientSize, bool scale)
        {
            SuspendLayout();
            if (scale)
                AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = clientSize;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            Text = Resource.Manager.GetString(title);

            ButtonOk = AddButton("ButtonOk", Pr0fileEditorForms.Localize.OK, clientSize.Width - 168);
            ButtonCancel = AddButton("ButtonCancel", Pr0fileEditorForms.Localize.Cancel, clientSize.Width - 87);
            AcceptButton = ButtonOk;
            CancelButton = ButtonCancel;
            ResumeLayout(false);
        }

        Button AddButton(string name, string text, int x)
        {
            Button button = new Button();
            button.Name = name;
            button.Text = text;
            button.Bounds = new Rectangle(x, ClientSize.Height - 35, 75, 23);
            button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            Controls.Add(button);
            return button;
        }

        protected Label AddLabel(string key, int x, int y)
        {
            Label label = new Label();
            label.Text = Resource.Manager.GetString(key);
            label.Location = new Point(x, y);
            label.AutoSize = true;
            Controls.Add(label);
            return label;
        }

        protected T Add<T>(T control, string name, Rectangle bounds, AnchorStyles anchor) where T : Control
        {
            control.Name = name;
            control.Bounds = bounds;
            control.Anchor = anchor;
            Controls.Add(control);
            return control;
        }
    }
}
