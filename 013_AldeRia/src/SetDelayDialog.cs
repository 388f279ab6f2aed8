/*
 * Edits a uint through an up-down control that shows it divided by 1000; OK sets DialogResult.OK,
 * and either button closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace AldeRia
{
	internal class SetDelayDialog : AldeRiaRes.SetDelayResource
	{
		public SetDelayDialog()
		{
			ButtonOk.Click += new EventHandler(OnDone);
			ButtonCancel.Click += new EventHandler(OnDone);
		}
		public uint Value
		{
			get
			{
				return (uint)(UpDownValue.Value * 1000);
			}
			set
			{
				// 2500 is shown as 2.5, and reading it back gives 2500.
				UpDownValue.Value = (Decimal)((double)value / 1000.0);
			}
		}
		private void OnDone(object sender, EventArgs e)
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
			// SetDelayDialog
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(284, 112);
			this.Name = "SetDelayDialog";
			this.TopMost = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
