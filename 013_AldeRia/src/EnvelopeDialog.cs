/*
 * Hosts an EnvelopeEditor in a modal dialog with OK and Cancel buttons taken from the base form.
 * OK closes with DialogResult.OK, while Cancel just closes. The Envelope property passes its value
 * straight to and from the editor, so the dialog keeps no copy of its own.
 */
using System;
using System.Windows.Forms;

namespace AldeRia
{
	public class EnvelopeDialog : AldeRiaRes.EnvelopeResource
	{
		//*************************************************************
		//*************************************************************
		//			Declarations
		//*************************************************************
		//*************************************************************
		private	EnvelopeEditor		m_envelope;

		//*************************************************************
		//*************************************************************
		//			Constructors
		//*************************************************************
		//*************************************************************
		public EnvelopeDialog()
		{
			InitializeComponent();

			// Both buttons share one handler, which tells them apart by sender.
			ButtonOk.Click				+= new EventHandler(OnDone);
			ButtonCancel.Click			+= new EventHandler(OnDone);
		}

		//*************************************************************
		//*************************************************************
		//			Properties
		//*************************************************************
		//*************************************************************
		public BraveRia.Schema.SD.Envelope Envelope
		{
			get {
				// Returns whatever the editor holds at the time of reading, with no extra step in
				// the dialog.
				return m_envelope.Envelope;
			}
			set {
				m_envelope.Envelope			= value;
			}
		}

		//*************************************************************
		//*************************************************************
		//			Event Handling
		//*************************************************************
		//*************************************************************
		//
		private void OnDone(object sender, EventArgs args)
		{
			// Comparing sender with ButtonOk is the only thing that distinguishes the two buttons.
			if(sender == ButtonOk)
			{
				DialogResult			= DialogResult.OK;
			}
			Close();
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_envelope = new AldeRia.EnvelopeEditor();
			this.SuspendLayout();
			// 
			// m_envelope
			// 
			this.m_envelope.Location = new System.Drawing.Point(12, 12);
			this.m_envelope.Name = "m_envelope";
			this.m_envelope.ShowButtons = false;
			this.m_envelope.ShowEditors = true;
			this.m_envelope.Size = new System.Drawing.Size(316, 365);
			this.m_envelope.TabIndex = 2;
			// 
			// EnvelopeDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(340, 418);
			this.Controls.Add(this.m_envelope);
			this.Name = "EnvelopeDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Controls.SetChildIndex(this.m_envelope, 0);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
