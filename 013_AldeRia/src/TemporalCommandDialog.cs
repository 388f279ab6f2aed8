/*
 * Edits a CommandTemporal through a name box above an embedded TemporalCommandEditor that holds
 * the rest of the command. Setting Command loads both controls, and every read of Command saves
 * first, taking the editor's command and giving it the typed name. CommandList and DoNothingName
 * pass through to the editor, so the editor must already exist, which the constructor ensures.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using BraveRia;
using BraveRia.Schema.SD;

namespace AldeRia
{
	public class TemporalCommandDialog : AldeRiaRes.TemporalCommandResource
	{
		bool m_dirty = false;
		CommandTemporal m_cmd = CommandTemporal.CreateNode(null);
		TemporalCommandEditor m_temporal;

		public TemporalCommandDialog()
		{
			ButtonOk.Click += new EventHandler(OnDone);
			ButtonCancel.Click += new EventHandler(OnDone);
			EditName.TextChanged += new EventHandler(OnNameChanged);

			// required for designer support 
			InitializeComponent();
		}
		public CommandTemporal Command
		{
			get
			{
				SaveCommand();
				return m_cmd;
			}
			set
			{
				m_cmd = value;
				LoadCommand();
			}
		}
		public CommandList CommandList
		{
			get
			{
				return m_temporal.CommandList;
			}
			set
			{
				m_temporal.CommandList = value;
			}
		}
		public string DoNothingName
		{
			get
			{
				return m_temporal.DoNothingName;
			}
			set
			{
				m_temporal.DoNothingName = value;
			}
		}
		public bool NameFocus
		{
			get
			{
				return EditName.Focused;
			}
			set
			{
				if (value)
				{
					EditName.Focus();
				}
				else
				{
					m_temporal.Focus();
				}
			}
		}
		public bool Dirty
		{
			get
			{
				return m_dirty;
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
		private void OnNameChanged(object sender, EventArgs e)
		{
			m_dirty = true;
		}
		private void LoadCommand()
		{
			EditName.Text = m_cmd.Name;
			// Cleared after the name is assigned, because that assignment can raise TextChanged
			// and set the flag; Dirty tracks name edits only.
			m_dirty = false;
			m_temporal.Command = m_cmd;
		}
		private void SaveCommand()
		{
			m_cmd = m_temporal.Command;
			m_cmd.Name = EditName.Text;
			m_cmd.DownSaveFlag(true);
		}
		private void InitializeComponent()
		{
			this.m_temporal = new TemporalCommandEditor();
			this.SuspendLayout();
			// 
			// m_temporal
			// 
			this.m_temporal.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.m_temporal.BorderStyle = BorderStyle.FixedSingle;
			this.m_temporal.ShowName = false;
			this.m_temporal.Location = new System.Drawing.Point(12, 50);
			this.m_temporal.Name = "m_temporal";
			this.m_temporal.NameFocus = false;
			this.m_temporal.NameHeight = 20;
			this.m_temporal.ShowButtons = false;
			this.m_temporal.Size = new System.Drawing.Size(410, 70);
			//
			// TemporalCommandDialog
			//
			this.Controls.Add(this.m_temporal);
			this.Name = "TemporalCommandDialog";
			this.Controls.SetChildIndex(this.m_temporal, 0);
			//
			// TemporalCommandDialog
			//
			this.EditName.TabIndex = 1;
			this.m_temporal.TabIndex = 2;
			this.ButtonOk.TabIndex = 3;
			this.ButtonCancel.TabIndex = 4;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
