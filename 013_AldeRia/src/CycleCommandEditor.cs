/*
 * Edits one cycle command in a composite control. A name text box sits on top, and an inner
 * CycleCommandControl holds the cycle entries and shares this control's horizontal scroll bar.
 * Optional OK and Cancel buttons sit on the right. Assigning Command copies the node's name into
 * the text box and its data into the inner control. Reading Command writes both back into the same
 * node and sets its save flag, so edits reach the node only when Command is read. The buttons only
 * raise InplaceFinished with true or false. ResizeChildControls recomputes the layout whenever the
 * size or a name-area setting changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using AldeRia.Utils;

namespace AldeRia
{
	public class CycleCommandEditor : UserControl
	{
		//*************************************************************
		//*************************************************************
		//			Declarations
		//*************************************************************
		//*************************************************************

		private System.ComponentModel.IContainer		components;

		/// <summary>
		/// Set only by name edits; Dirty ORs it with the inner control's own flag.
		/// </summary>
		private bool									m_dirty;
		BraveRia.Schema.SD.CommandCycle					m_cmd = BraveRia.Schema.SD.CommandCycle.CreateNode(null);
		private Padding									m_name_padding = new Padding();
		private TextBox									m_name;
		private HScrollBar								m_scroll;
		private int										m_name_height;
		private Button									m_cancel;
		private Button									m_ok;
		private AldeRia.Impl.CycleCommandControl					m_cycles;
		private bool									m_name_visible		= true;
		/// <summary>
		/// Read only by ResizeChildControls, so a new ShowButtons value takes effect at the next
		/// layout pass rather than at once.
		/// </summary>
		private bool									m_btns_visible;

		//*************************************************************
		//*************************************************************
		//			Constructors
		//*************************************************************
		//*************************************************************
		public CycleCommandEditor()
		{
			// Must run first: it creates every child control that the following lines configure.
			InitializeComponent();
			// The inner control is handed this editor's scroll bar, which ResizeChildControls
			// keeps along the bottom edge.
			m_cycles.ScrollBar				= m_scroll;
 			m_ok.Image						= AldeRia.Properties.Icons.Ok.ToBitmap();
			m_cancel.Image					= AldeRia.Properties.Icons.Cancel.ToBitmap();
			m_name.TextChanged				+= new EventHandler(OnNameChanged);
			m_ok.Click						+= new EventHandler(OnOkClicked);
			m_cancel.Click					+= new EventHandler(OnCancelClicked);
		}
		/// <summary>
		/// Static so that a command can be painted into any rectangle without an editor instance.
		/// It checks and casts the arguments, then hands the drawing to
		/// CycleCommandControl.DrawData.
		/// </summary>
		public static void DrawData(Graphics graphics, Rectangle rectangle, BraveRia.Base command, BraveRia.Base commands, Brush background, string donothing)
		{
			if (graphics == null) {
				throw new ArgumentNullException("graphics");
			}
			if (command == null) {
				throw new ArgumentNullException("command");
			}
			if (commands == null) {
				throw new ArgumentNullException("commands");
			}
			if (background == null) {
				background				= SystemBrushes.Window;
			}

			BraveRia.Schema.SD.CommandCycle	cycleCommand	= command as BraveRia.Schema.SD.CommandCycle;
			BraveRia.Schema.SD.CommandList	cycleList		= commands as BraveRia.Schema.SD.CommandList;

			// A non-null argument of the wrong node type is rejected separately from a null one,
			// with an ArgumentException naming the parameter.
			if (cycleCommand == null) {
				throw new ArgumentException(null, "command");
			}
			if (cycleList == null) {
				throw new ArgumentException(null, "commands");
			}

			// A null or empty placeholder falls back to a default label, so the drawing code
			// always has text for that entry.
			if (string.IsNullOrEmpty(donothing)) {
				donothing				= "< Do Nothing >";
			}

			Impl.CycleCommandControl.DrawData(graphics, rectangle, cycleCommand, cycleList, background, donothing);
		}

		//*************************************************************
		//*************************************************************
		//			Properties
		//*************************************************************
		//*************************************************************
		public BraveRia.Schema.SD.CommandCycle Command
		{
			get {
				// Reading has side effects: each read writes the current inner data and name into
				// m_cmd and sets its save flag.
				SaveCommand();
				return m_cmd;
			}
			set {
				// The node is kept by reference, so SaveCommand later writes into the very object
				// the caller passed in.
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
				m_cycles.CommandList		= value;
			}
		}
		public string DoNothingName
		{
			get {
				return m_cycles.DoNothingName;
			}
			set {
				m_cycles.DoNothingName		= value;
			}
		}

		public bool Dirty
		{
			get {
				return m_dirty || m_cycles.Dirty;
			}
		}

		public bool ShowName {
			get {
				return m_name_visible;
			}
			set {
				m_name_visible				= value;
				ResizeChildControls();
			}
		}
		public int NameHeight
		{
			get {
				return m_name_height;
			}
			set {
				m_name_height				= value;
				ResizeChildControls();
			}
		}
		public bool NameFocus
		{
			get {
				return m_name.Focused;
			}
			set {
				if (value) {
					m_name.Focus();
				} else {
					m_cycles.Focus();
				}
			}
		}
		public Padding NamePadding
		{
			get {
				return m_name_padding;
			}
			set {
				m_name_padding				= value;
				ResizeChildControls();
			}
		}

		public bool ShowButtons
		{
			get {
				return m_btns_visible;
			}
			set {
				m_btns_visible				= value;
			}
		}

		public Brush BackgroundBrush
		{
			get {
				return m_cycles.BackgroundBrush;
			}
			set {
				m_cycles.BackgroundBrush	= value;
			}
		}

		//*************************************************************
		//*************************************************************
		//			Events
		//*************************************************************
		//*************************************************************
		public event EventHandler<Utils.InplaceEditFinishedEventArgs>	InplaceFinished;

		//*************************************************************
		//*************************************************************
		//			Event & Message Handling
		//*************************************************************
		//*************************************************************
		private void OnOkClicked(object sender, EventArgs e)
		{
			EventHandler<Utils.InplaceEditFinishedEventArgs> handler;

			// The delegate is copied to a local before the null test, so a handler removed between
			// the test and the call cannot cause a null invocation.
			if ((handler = InplaceFinished) != null) {
				// Neither button touches m_cmd; listeners learn only which button was pressed,
				// true for OK and false for Cancel.
				handler.Invoke(this, new InplaceEditFinishedEventArgs(true));
			}
		}

		private void OnCancelClicked(object sender, EventArgs e)
		{
			EventHandler<Utils.InplaceEditFinishedEventArgs> handler;

			if ((handler = InplaceFinished) != null) {
				handler.Invoke(this, new InplaceEditFinishedEventArgs(false));
			}
		}

		private void OnNameChanged(object sender, EventArgs e)
		{
			m_dirty						= true;
		}

		//*************************************************************
		//*************************************************************
		//			Override Methods
		//*************************************************************
		//*************************************************************
		protected override void OnSizeChanged(EventArgs e)
		{
			// Layout runs before base.OnSizeChanged raises SizeChanged, so handlers of that event
			// see the children already placed.
			ResizeChildControls();
			base.OnSizeChanged(e);
		}

		//*************************************************************
		//*************************************************************
		//			Private Methods
		//*************************************************************
		//*************************************************************
		private void ResizeChildControls()
		{
			int				nameheight;
			int				btnlength;
			int				btnwidth;

			m_name.Visible					= m_name_visible;
			m_ok.Visible					= m_btns_visible;
			m_cancel.Visible				= m_btns_visible;

			// Worked example at 474 x 105 with NameHeight 20, name and buttons shown and a
			// 17-pixel scroll bar. nameheight is 20, btnlength is (105 - 20) / 2 = 42 and btnwidth
			// is 474 - 42 = 432. The inner control gets 432 x 68 at (0, 20), OK sits at (432, 20)
			// and Cancel at (432, 62), each 42 pixels square. The scroll bar spans 474 at y 88.
			nameheight						= m_name_visible ? m_name_height : 0;
			// Each button is a square with half the height below the name area, and the width the
			// buttons need is taken from the inner control.
			btnlength						= (Size.Height - nameheight) / 2;
			btnwidth						= Size.Width;

			if (m_btns_visible)
			{
				btnwidth					-= btnlength;
			}

			// The name box is placed even when hidden. Padding shrinks it inside the NameHeight
			// band; for example Top 2 and Bottom 2 with height 20 give a 16-pixel box.
			m_name.Location					= new Point(m_name_padding.Left, m_name_padding.Top);
			m_name.Size						= new Size(Size.Width - m_name_padding.Horizontal,
															m_name_height - m_name_padding.Vertical);

			m_cycles.Location				= new Point(0, nameheight);
			m_cycles.Size					= new Size(btnwidth, Size.Height - nameheight - m_scroll.Size.Height);

			m_ok.Location					= new Point(btnwidth, nameheight);
			m_ok.Size						= new Size(btnlength, btnlength);
			m_cancel.Location				= new Point(btnwidth, nameheight + btnlength);
			m_cancel.Size					= new Size(btnlength, btnlength);

			m_scroll.Location				= new Point(0, Size.Height - m_scroll.Size.Height);
			m_scroll.Size					= new Size(Size.Width, m_scroll.Size.Height);
		}
		private void LoadCommand()
		{
			m_name.Text				= m_cmd.Name;
			// Cleared after the Text assignment, which raises TextChanged and would otherwise mark
			// the just-loaded name as edited.
			m_dirty					= false;
			m_cycles.LoadData(m_cmd);
		}
		private void SaveCommand()
		{
			// Inner data is written into the node first, then the text box name is set on that
			// same node.
			m_cycles.SaveData(m_cmd);
			m_cmd.Name				= m_name.Text;
			m_cmd.DownSaveFlag(true);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.m_name = new System.Windows.Forms.TextBox();
            this.m_scroll = new System.Windows.Forms.HScrollBar();
            this.m_cancel = new System.Windows.Forms.Button();
            this.m_ok = new System.Windows.Forms.Button();
            this.m_cycles = new AldeRia.Impl.CycleCommandControl();
            this.SuspendLayout();
            // 
            // m_name
            // 
            this.m_name.Location = new System.Drawing.Point(0, 2);
            this.m_name.Name = "m_name";
            this.m_name.Size = new System.Drawing.Size(471, 20);
            this.m_name.TabIndex = 0;
            // 
            // m_scroll
            // 
            this.m_scroll.Location = new System.Drawing.Point(0, 88);
            this.m_scroll.Name = "m_scroll";
            this.m_scroll.Size = new System.Drawing.Size(471, 17);
            this.m_scroll.TabIndex = 4;
            // 
            // m_cancel
            // 
            this.m_cancel.Location = new System.Drawing.Point(396, 43);
            this.m_cancel.Name = "m_cancel";
            this.m_cancel.Size = new System.Drawing.Size(75, 23);
            this.m_cancel.TabIndex = 3;
            this.m_cancel.UseVisualStyleBackColor = true;
            // 
            // m_ok
            // 
            this.m_ok.Location = new System.Drawing.Point(396, 21);
            this.m_ok.Name = "m_ok";
            this.m_ok.Size = new System.Drawing.Size(75, 23);
            this.m_ok.TabIndex = 2;
            this.m_ok.UseVisualStyleBackColor = true;
            // 
            // m_cycles
            // 
            this.m_cycles.Location = new System.Drawing.Point(0, 21);
            this.m_cycles.Name = "m_cycles";
            this.m_cycles.Size = new System.Drawing.Size(400, 67);
            this.m_cycles.TabIndex = 1;
            // 
            // CycleCommandEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_cycles);
            this.Controls.Add(this.m_name);
            this.Controls.Add(this.m_scroll);
            this.Controls.Add(this.m_cancel);
            this.Controls.Add(this.m_ok);
            this.Name = "CycleCommandEditor";
            this.Size = new System.Drawing.Size(474, 105);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
