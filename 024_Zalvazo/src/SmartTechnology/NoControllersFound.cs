using System;
using System.Drawing;
using System.Windows.Forms;

namespace SmartTechnology
{
    /// <summary>
    /// Told at start-up when no supported controller is plugged in; the program closes after OK.
    /// </summary>
    internal class NoControllersFound : Form
    {
        public NoControllersFound()
        {
            Text = "Smart Technology";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 110);

            Label message = new Label();
            message.Text = "No controller was found. Please plug in your controller and start Smart Technology again.";
            message.SetBounds(12, 12, 336, 50);

            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(273, 74, 75, 24);

            Controls.Add(message);
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }
}
