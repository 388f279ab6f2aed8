/*
 * A dialog that reports its up-down control's decimal as a uint scaled by 1000; OK sets
 * DialogResult.OK, and either button closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace AldeRia
{
	internal class QuantizeTimeDialog : AldeRiaRes.QuantizeTimeResource
	{
		public QuantizeTimeDialog()
		{
			ButtonOk.Click += new EventHandler(OnDone);
			ButtonCancel.Click += new EventHandler(OnDone);
		}
		public uint Value
		{
			get
			{
				// The cast truncates, so 1.2345 gives 1234.
				return (uint)(UpDownValue.Value * 1000);
			}
		}

		private void OnDone(object sender, EventArgs args)
		{
			if (sender == ButtonOk)
			{
				DialogResult = DialogResult.OK;
			}
			Close();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			//
			// QuantizeTimeDialog
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(284, 112);
			this.Name = "QuantizeTimeDialog";
			this.TopMost = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
