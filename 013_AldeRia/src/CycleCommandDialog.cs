/*
 * Edits one cycle command in a modal dialog. The dialog's own name box stands in for the name
 * field of the embedded CycleCommandEditor, which is hidden with ShowName set to false. Setting
 * Command pushes the node into both the name box and the editor. Reading Command first pulls the
 * editor's copy back, then writes the dialog's name on top and sets the node's save flag.
 * CommandList, DoNothingName and NameFocus go through m_cycles, which exists only after
 * InitializeComponent has run.
 */
using System;
using System.Windows.Forms;

namespace AldeRia
{
	public class CycleCommandDialog : AldeRiaRes.CycleCommandResource
	{
		//*************************************************************
		//*************************************************************
		//			Declarations
		//*************************************************************
		//*************************************************************
		private	bool					m_dirty;
		BraveRia.Schema.SD.CommandCycle	m_cmd = BraveRia.Schema.SD.CommandCycle.CreateNode(null);
		
		private CycleCommandEditor m_cycles;

		//*************************************************************
		//*************************************************************
		//			Constructors
		//*************************************************************
		//*************************************************************
		public CycleCommandDialog()
		{
			// ButtonOk, ButtonCancel and EditName come from the base form, so these handlers can
			// be attached before InitializeComponent creates the editor.
			ButtonOk.Click					+= new EventHandler(OnDone);
			ButtonCancel.Click				+= new EventHandler(OnDone);
			EditName.TextChanged			+= new EventHandler(OnNameChanged);
			InitializeComponent();
		}

		//*************************************************************
		//*************************************************************
		//			Properties
		//*************************************************************
		//*************************************************************
		public BraveRia.Schema.SD.CommandCycle Command
		{
			get {
				SaveCommand();
				return m_cmd;
			}
			set {
				m_cmd	= value;
				LoadCommand();
			}
		}

		public BraveRia.Schema.SD.CommandList CommandList
		{
			get {
				return m_cycles.CommandList;
			}
			set {
				m_cycles.CommandList = value;
			}
		}

		public string DoNothingName
		{
			get {
				return m_cycles.DoNothingName;
			}
			set {
				m_cycles.DoNothingName = value;
			}
		}

		public bool NameFocus {
			get {
				return EditName.Focused;
			}
			set {
				if (value) {
					EditName.Focus();
				} else {
					m_cycles.Focus();
				}
			}
		}

		public bool Dirty
		{
			get {
				return m_dirty;
			}
		}
		//*************************************************************
		//*************************************************************
		//			Event Handling
		//*************************************************************
		//*************************************************************
		//
		private void OnDone(object sender, EventArgs e)
		{
			if(sender == ButtonOk)
			{
				// Only OK sets a result; Cancel closes without touching DialogResult.
				DialogResult			= DialogResult.OK;
			}
			Close();
		}


		private void OnNameChanged(object sender, EventArgs e)
		{
			// Dirty reflects only edits to this dialog's name box; changes made inside the
			// embedded editor do not set it.
			m_dirty					= true;
		}


		//*************************************************************
		//*************************************************************
		//			Private Methods
		//*************************************************************
		//*************************************************************
		//
		private void LoadCommand()
		{
			EditName.Text			= m_cmd.Name;
			// Cleared after EditName.Text is assigned, because that assignment raises TextChanged
			// and OnNameChanged would otherwise leave a freshly loaded command marked dirty.
			m_dirty					= false;
			// The editor's setter keeps this same node by reference, so dialog and editor start
			// from one shared instance.
			m_cycles.Command		= m_cmd;
		}
		private void SaveCommand()
		{
			// The editor's getter writes its fields into the node first. The dialog's name is
			// applied afterwards, so it replaces whatever the hidden editor name box held.
			m_cmd					= m_cycles.Command;
			m_cmd.Name				= EditName.Text;
			m_cmd.DownSaveFlag(true);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_cycles = new AldeRia.CycleCommandEditor();
			this.SuspendLayout();
			// 
			// m_cycles
			// 
			this.m_cycles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.m_cycles.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_cycles.ShowName = false;
			this.m_cycles.Location = new System.Drawing.Point(12, 50);
			this.m_cycles.Name = "m_cycles";
			this.m_cycles.NameFocus = false;
			this.m_cycles.NameHeight = 20;
			this.m_cycles.ShowButtons = false;
			this.m_cycles.Size = new System.Drawing.Size(410, 70);
			this.Controls.Add(this.m_cycles);
			this.Name = "CycleCommandDialog";
			this.Controls.SetChildIndex(this.m_cycles, 0);
			this.EditName.TabIndex = 1;
			this.m_cycles.TabIndex = 2;
			this.ButtonOk.TabIndex = 3;
			this.ButtonCancel.TabIndex = 4;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

	}
}
