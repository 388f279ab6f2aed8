/*
 * Provides an inline editor for one command: a name box above an ActionBlockControl, with OK,
 * Cancel and mouse-record buttons to its right and a horizontal scroll bar at the bottom. Setting
 * Command shows the name and the first KeyPress block. Reading Command writes the name back, makes
 * the edited block the command's only child, and simplifies the command. OK and Cancel raise
 * InplaceFinished with true or false so the host can end the edit. The internal Block, MacroMode
 * and RecordMouse properties let a host drive the block control without going through Command.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using BraveRia.Schema.SD;
using System.Windows.Forms;
using AldeRia.Impl;
using System.Drawing.Drawing2D;
using AldeRia.Schema;
using BraveRia;
using AldeRia.Properties;
using AldeRia.Utils;

namespace AldeRia
{
	public class ActionCommandEditor : UserControl
	{
        #region Overrides
        public event EventHandler<InplaceEditFinishedEventArgs> InplaceFinished;

        /// <summary>
        /// An empty stored rectangle means none was set, so the control's own bounds are returned
        /// instead.
        /// </summary>
        public Rectangle EditRectangle
        {
            get { return m_editRect == Rectangle.Empty ? new Rectangle(Location, Size) : m_editRect; }
            set { m_editRect = value; }
        }

        /// <summary>
        /// Each read runs SaveCommand and so rebuilds the command's children; each write reloads
        /// the name box and the block editor.
        /// </summary>
        public CommandAction Command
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

        /// <summary>
        /// True when the name was edited since the last load or when the block control reports its
        /// own changes.
        /// </summary>
        public bool Dirty
        {
            get { return m_dirty || m_block.Dirty; }
        }

        public bool ShowName
        {
            get { return m_name_visible; }
            set
            {
                m_name_visible = value;
                ResizeChildControls();
            }
        }

        public int NameHeight
        {
            get { return m_name_height; }
            set
            {
                m_name_height = value;
                ResizeChildControls();
            }
        }

        /// <summary>
        /// Reads the name box's actual focus rather than a stored flag; setting false moves focus
        /// to the block editor.
        /// </summary>
        public bool NameFocus
        {
            get { return m_name.Focused; }
            set
            {
                if (value)
                    m_name.Focus();
                else
                    m_block.Focus();
            }
        }

        public Padding NamePadding
        {
            get { return m_name_padding; }
            set
            {
                m_name_padding = value;
                ResizeChildControls();
            }
        }

        /// <summary>
        /// Unlike the other layout properties, this setter does not lay the control out again, so
        /// button visibility changes only at the next ResizeChildControls call, such as on a resize
        /// or parent change.
        /// </summary>
        public bool ShowButtons
        {
            get { return m_btns_visible; }
            set
            {
                m_btns_visible = value;
            }
        }

        public Brush BackgroundBrush
        {
            get { return m_block.BackgroundBrush; }
            set { m_block.BackgroundBrush = value; }
        }

        /// <summary>
        /// Also passed on to the block control when that exists; a non-zero value moves the block
        /// down in ResizeChildControls, but setting it does not start that layout.
        /// </summary>
        public int CellHeight
        {
            get { return m_cellHeight; }
            set
            {
                m_cellHeight = value;
                if (m_block != null)
                    m_block.CellHeight = value;
            }
        }

        #endregion
        #region Automation

        /// <summary>
        /// Reads and replaces the edited block directly, without the load and save steps of
        /// Command; the three properties below are write-only pass-throughs to the block control.
        /// </summary>
        internal BraveRia.Schema.SD.ActionBlock Block
        {
            get { return m_block.Block; }
            set { m_block.Block = value; }
        }
        internal bool MacroMode
        {
            set { m_block.MacroMode = value; }
        }
        internal bool RecordMouse
        {
            set { m_block.RecordMouse = value; }
        }
        internal bool ShowTime
        {
            set { m_block.ShowTime = value; }
        }

        #endregion

        #region Design members

        bool m_dirty;
        int m_name_height;
        bool m_name_visible;

        int m_cellHeight;

        #endregion

		/// <summary>
		/// The block control starts with the default cell height of zero and uses this control's
		/// scroll bar. NameHeight starts at the text box's designed height.
		/// </summary>
		public ActionCommandEditor()
		{
			InitializeComponent();
            m_block.CellHeight = m_cellHeight;
			m_block.ScrollBar = m_scroll;
            m_block.RecordMouse = false;
            m_ok.Image = Icons.Ok.ToBitmap();
            m_cancel.Image = Icons.Cancel.ToBitmap();
            m_record.Image = Icons.Record.ToBitmap();
			m_name_height = m_name.Height;
            ToolTip tooltip = new ToolTip();
            tooltip.SetToolTip(m_ok, Pr0fileEditorForms.Localize.OK);
            ToolTip tooltip2 = new ToolTip();
            tooltip2.SetToolTip(m_record, Pr0fileEditorForms.Localize.MouseRecord);
            ToolTip tooltip3 = new ToolTip();
            tooltip3.SetToolTip(m_cancel, Pr0fileEditorForms.Localize.Cancel);
		}

        #region Drawing helpers

        /// <summary>
        /// Draws a command without creating controls. A null background becomes the window brush,
        /// and a node that is not a CommandAction is rejected. Only the first KeyPress child is
        /// drawn, along with whether the command is simple; a command with no KeyPress block draws
        /// nothing.
        /// </summary>
        public static void DrawData(Graphics graphics, Rectangle rectangle, int cellHeight, Base command, Brush background)
        {
            if (graphics == null)
                throw new ArgumentNullException("graphics");
            if (command == null)
                throw new ArgumentNullException("command");

            if (background == null)
                background = SystemBrushes.Window;

            CommandAction cmd = command as CommandAction;
            if (cmd == null)
                throw new ArgumentException(null, "command");

            foreach (Base b in command)
            {
                BraveRia.Schema.SD.ActionBlock block = b as BraveRia.Schema.SD.ActionBlock;
                if (block == null)
                    continue;
                if (block.BlockType == BraveRia.Schema.SD.ActionBlock.EnumBlockType.KeyPress)
                {
                    ActionBlockControl.DrawData(graphics, rectangle, cellHeight, block, background, Zalvazo.ProfileControl.CommandOperations.IsSimpleCommand(command as CommandAction));
                    break;
                }
            }
        }
        #endregion

        State m_state;

		CommandAction m_cmd = CommandAction.CreateNode(null);

		Padding m_name_padding = new Padding();

        bool m_btns_visible = true;

		#region Public interface

        public void SetInitialSelection()
        {
            m_block.InitialSelection = true;
        }

        /// <summary>
        /// Adds the scroll bar height, and the name height when shown, to the block's preferred
        /// size; the button column adds no width. For example, a block preferring 400 by 50, with a
        /// 20-pixel name and a 17-pixel bar, gives 400 by 87.
        /// </summary>
        public override System.Drawing.Size GetPreferredSize(Size proposedSize)
        {
            Size sz = m_block.GetPreferredSize(proposedSize);
			if (m_name_visible)
				return new Size(sz.Width, sz.Height + m_name_height + m_scroll.Height);
			return new Size(sz.Width, sz.Height + m_scroll.Height);
		}
		#endregion
        #region Event handlers

        Rectangle m_editRect = Rectangle.Empty;

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            ResizeChildControls();
        }

        /// <summary>
        /// Children are laid out before the base call raises SizeChanged, so subscribers see them
        /// already moved.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            ResizeChildControls();
            base.OnSizeChanged(e);
        }

        void OnOkClicked(object sender, EventArgs e)
        {
            if (InplaceFinished != null)
                InplaceFinished(this, new InplaceEditFinishedEventArgs(true));
        }

        void OnCancelClicked(object sender, EventArgs e)
        {
            if (InplaceFinished != null)
                InplaceFinished(this, new InplaceEditFinishedEventArgs(false));
        }

        void OnRecordChanged(object sender, EventArgs e)
        {
            m_block.RecordMouse = m_record.Checked;
        }

        void OnNameChanged(object sender, EventArgs e)
        {
            m_dirty = true;
        }
        #endregion

        /// <summary>
        /// Worked example with a 471 by 107 control, CellHeight 0, a 20-pixel name and buttons
        /// shown: name_offset is 20 and each button is (107 - 20) / 3 = 29 square, so the block is
        /// 442 wide. The block sits at (0, 20) and is 107 - 20 - 17 = 70 high. The buttons stack at
        /// x 442 and y 20, 49 and 78, and the scroll bar spans 442 at y 90.
        /// </summary>
        void ResizeChildControls()
		{
            m_name.Visible = m_name_visible;
            m_ok.Visible = m_btns_visible;
            m_cancel.Visible = m_btns_visible;
            m_record.Visible = m_btns_visible;

			int name_offset = 0;
            // A non-zero CellHeight starts the block CellHeight above the client bottom, and the
            // name height is added on top of that.
            if (CellHeight != 0)
            	name_offset = ClientRectangle.Bottom - CellHeight;
			if (m_name_visible)
				name_offset += m_name_height;

			int button_height = (this.Size.Height - name_offset) / 3;
			int width = this.Size.Width;
			if (m_btns_visible)
				width -= button_height;

			// The name box keeps its current top and is inset by NamePadding on both axes.
			m_name.Location = new Point(m_name_padding.Left, m_name.Top);
			m_name.Size = new Size(this.Size.Width - m_name_padding.Horizontal, m_name_height - m_name_padding.Vertical);

			m_block.Location = new Point(0, name_offset);
			m_block.Size = new Size(width, this.Size.Height - name_offset - m_scroll.Size.Height);

			m_ok.Location = new Point(width, name_offset);
			m_ok.Size = new Size(button_height, button_height);

			m_cancel.Location = new Point(width, name_offset + button_height);
			m_cancel.Size = new Size(button_height, button_height);

            m_record.Location = new Point(width, name_offset + button_height + button_height);
            m_record.Size = new Size(button_height, button_height);

            m_scroll.Location = new Point(0, this.Size.Height - m_scroll.Size.Height);
            m_scroll.Size = new Size(width, m_scroll.Size.Height);
		}

		/// <summary>
		/// The dirty flag is reset after the name is assigned, since setting the text raises
		/// OnNameChanged.
		/// </summary>
		void LoadCommand()
		{
			m_name.Text = m_cmd.Name;
			m_dirty = false;
            m_block.SimpleMode = true;

            // Only the first KeyPress block is loaded. If there is none, the block editor is left
            // empty.
            m_block.Block = BraveRia.Schema.SD.ActionBlock.CreateNode(null);
            foreach (Base obj in m_cmd)
            {
                BraveRia.Schema.SD.ActionBlock block = obj as BraveRia.Schema.SD.ActionBlock;
                if (block != null)
                {
                    if (block.BlockType == BraveRia.Schema.SD.ActionBlock.EnumBlockType.KeyPress)
                    {
                        m_block.InitialSelection = true;
                        m_block.Block = block;
                        break;
                    }
                }
            }
		}

		/// <summary>
		/// Every existing child is detached, so a command that held repeat or release blocks keeps
		/// only the edited block afterwards.
		/// </summary>
		void SaveCommand()
		{
            List<Base> blocks = new List<Base>();
            foreach (Base obj in m_cmd)
            {
                blocks.Add(obj);
            }

            foreach (Base obj in blocks)
            {
                obj.Parent = null;
            }

			m_cmd.Name = m_name.Text;

            BraveRia.Schema.SD.ActionBlock block = m_block.Block;
            block.Parent = m_cmd;
            Zalvazo.ProfileControl.CommandOperations.SimplifyBlock(m_cmd);
            m_cmd.DownSaveFlag(true);
		}

        #region Disposable

        /// <summary>
        /// Disposes the designer container only when disposing is true; the base call handles the
        /// child controls.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        #endregion

        #region Controls

        #region InitializeComponent

        /// <summary>
        /// These positions and sizes are starting values only, because ResizeChildControls
        /// recomputes them whenever the size or parent changes. The record check box uses button
        /// appearance, so it acts as a toggle button.
        /// </summary>
        void InitializeComponent()
        {
            this.m_block = new Impl.ActionBlockControl();
            this.m_name = new System.Windows.Forms.TextBox();
            this.m_ok = new System.Windows.Forms.Button();
            this.m_cancel = new System.Windows.Forms.Button();
            this.m_record = new System.Windows.Forms.CheckBox();
            this.m_scroll = new System.Windows.Forms.HScrollBar();
            this.SuspendLayout();
            // 
            // m_block
            // 
            this.m_block.Location = new System.Drawing.Point(0, 19);
            this.m_block.Name = "m_block";
            this.m_block.Size = new System.Drawing.Size(400, 67);
            this.m_block.TabIndex = 1;
            // 
            // m_name
            // 
            this.m_name.Location = new System.Drawing.Point(0, 0);
            this.m_name.Name = "m_name";
            this.m_name.Size = new System.Drawing.Size(471, 20);
            this.m_name.TabIndex = 0;
            this.m_name.TextChanged += new System.EventHandler(this.OnNameChanged);
            // 
            // m_ok
            // 
            this.m_ok.Location = new System.Drawing.Point(396, 19);
            this.m_ok.Name = "m_ok";
            this.m_ok.Size = new System.Drawing.Size(75, 23);
            this.m_ok.TabIndex = 2;
            this.m_ok.UseVisualStyleBackColor = true;
            this.m_ok.Click += new System.EventHandler(this.OnOkClicked);
            // 
            // m_cancel
            // 
            this.m_cancel.Location = new System.Drawing.Point(396, 41);
            this.m_cancel.Name = "m_cancel";
            this.m_cancel.Size = new System.Drawing.Size(75, 23);
            this.m_cancel.TabIndex = 3;
            this.m_cancel.UseVisualStyleBackColor = true;
            this.m_cancel.Click += new System.EventHandler(this.OnCancelClicked);
            // 
            // m_record
            // 
            this.m_record.Appearance = System.Windows.Forms.Appearance.Button;
            this.m_record.Location = new System.Drawing.Point(396, 62);
            this.m_record.Name = "m_record";
            this.m_record.Size = new System.Drawing.Size(75, 24);
            this.m_record.TabIndex = 4;
            this.m_record.UseVisualStyleBackColor = true;
            this.m_record.CheckedChanged += new System.EventHandler(this.OnRecordChanged);
            // 
            // m_scroll
            // 
            this.m_scroll.Location = new System.Drawing.Point(0, 86);
            this.m_scroll.Name = "m_scroll";
            this.m_scroll.Size = new System.Drawing.Size(471, 17);
            this.m_scroll.TabIndex = 5;
            // 
            // ActionCommandEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_scroll);
            this.Controls.Add(this.m_record);
            this.Controls.Add(this.m_cancel);
            this.Controls.Add(this.m_ok);
            this.Controls.Add(this.m_name);
            this.Controls.Add(this.m_block);
            this.Name = "ActionCommandEditor";
            this.Size = new System.Drawing.Size(471, 107);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        #endregion

        #region Design data

        private AldeRia.Impl.ActionBlockControl m_block;
		private System.Windows.Forms.TextBox m_name;
		private System.Windows.Forms.Button m_ok;
		private System.Windows.Forms.Button m_cancel;
        private System.Windows.Forms.CheckBox m_record;
        /// <summary>
        /// Shared with m_block as its scroll bar and always laid out along the bottom edge at the
        /// block's width.
        /// </summary>
        private System.Windows.Forms.HScrollBar m_scroll;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion
    }
}
