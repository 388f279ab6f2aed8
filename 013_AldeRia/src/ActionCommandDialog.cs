/*
 * Edits one command as three key blocks (press, repeat and release), each in its own embedded
 * ActionCommandEditor laid over a panel of the base form. Setting Command hands the command's
 * blocks to the editors by block type. Reading Command writes them back, makes the three editor
 * blocks the command's only children, and gives the command a Guid if it has none. The press and
 * repeat checkboxes switch their editor's macro mode, while the release block is always kept in
 * macro playback.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using BraveRia;
using BraveRia.Schema.SD;
using BraveRia.Schema.SDL;
using BraveRia.Schema;
using BraveRia.Schema.SP;
using AldeRia.Utils;
using AldeRia.Impl;
using AldeRia.Schema;
using Pr0fileEditorForms;

namespace AldeRia
{
    public class ActionCommandDialog : AldeRiaRes.ActionCommandResource
    {
        /// <summary>
        /// A name passed here survives a later Command assignment, because LoadCommand copies the
        /// command's name only into an empty text box.
        /// </summary>
        public ActionCommandDialog(string commandName)
        {
            ClassSetup();
            EditName.Text = commandName;
        }

        public ActionCommandDialog() { ClassSetup(); }

        /// <summary>
        /// Handlers are wired before InitializeComponent, but the anchors are set after it because
        /// the three editors exist only once InitializeComponent has run.
        /// </summary>
        void ClassSetup()
        {
            ButtonOk.Click += OnDone;
            ButtonCancel.Click += OnDone;
            CheckPress.CheckedChanged += OnPressCheckChanged;
            CheckRepeat.CheckedChanged += OnRepeatCheckChanged;
            CheckRecord.CheckedChanged += OnRecordChanged;
            EditName.TextChanged += OnNameChanged;

            InitializeComponent();

            // Replaces the four-sided anchor from InitializeComponent so the editors stretch only
            // horizontally; OnLayout still resets their bounds to the panels.
            m_press.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            m_repeat.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            m_release.Anchor = AnchorStyles.Left | AnchorStyles.Right;
        }

        CommandAction m_cmd = CommandAction.CreateNode(null);
        /// <summary>
        /// Every read runs SaveCommand first, so reading rebuilds the command's children and name;
        /// every write reloads all three editors.
        /// </summary>
        public CommandAction Command
        {
            get { SaveCommand(); return m_cmd; }
            set
            {
                m_cmd = value;
                LoadCommand();
            }
        }

        bool m_name_focused;

        public bool NameFocus
        {
             get { return m_name_focused; }
             set { m_name_focused = value; }
        }

        /// <summary>
        /// Set only by edits to the name box and cleared by LoadCommand, so edits to the blocks do
        /// not make this flag true.
        /// </summary>
        bool m_dirty;

        public bool Dirty
        {
            get { return m_dirty; }
        }

        void OnDone(object sender, EventArgs e)
        {
            if (sender == ButtonOk)
            {
                DialogResult = DialogResult.OK;
            }
            Close();
        }

        void OnPressCheckChanged(object sender, EventArgs args)
        {
            m_press.MacroMode = CheckPress.Checked;
        }

        void OnRepeatCheckChanged(object sender, EventArgs args)
        {
            m_repeat.MacroMode = CheckRepeat.Checked;
        }

        void OnRecordChanged(object sender, EventArgs args)
        {
            m_press.RecordMouse = CheckRecord.Checked;
            m_repeat.RecordMouse = CheckRecord.Checked;
            m_release.RecordMouse = CheckRecord.Checked;
        }

        void OnNameChanged(object sender, EventArgs e)
        {
            m_dirty = true;
        }

        /// <summary>
        /// Focus is given before the base call, but the text is selected after it, so with
        /// NameFocus set the whole name starts highlighted.
        /// </summary>
        protected override void OnCreateControl()
        {
            if (m_name_focused)
            {
                EditName.Focus();
            }
            else
            {
                m_press.Focus();
            }
            base.OnCreateControl();

            if (m_name_focused)
            {
                EditName.SelectAll();
            }
        }

        void LoadCommand()
        {
            CheckPress.Checked = false;
            CheckRepeat.Checked = false;

            if (!String.IsNullOrEmpty(m_cmd.Name) && String.IsNullOrEmpty(EditName.Text))
                EditName.Text = m_cmd.Name;
            // Cleared after the name copy so that the copy itself does not count as an edit.
            m_dirty = false;

            // When several blocks share a type, the last one wins; a type with no block leaves
            // that editor's block unchanged.
            foreach (Base obj in m_cmd)
            {
                ActionBlock block = obj as ActionBlock;
                if (block == null)
                    continue;
                switch (block.BlockType)
                {
                case ActionBlock.EnumBlockType.KeyPress:
                    CheckPress.Checked = block.PlaybackType == ActionBlock.EnumPlaybackType.Macro;
                    m_press.Block = block;
                    break;
                case ActionBlock.EnumBlockType.KeyRepeat:
                    CheckRepeat.Checked = block.PlaybackType == ActionBlock.EnumPlaybackType.Macro;
                    m_repeat.Block = block;
                    break;
                case ActionBlock.EnumBlockType.KeyRelease:
                    block.PlaybackType = ActionBlock.EnumPlaybackType.Macro;
                    m_release.Block = block;
                    m_release.MacroMode = true;
                    break;
                }
            }
            // Applied again after the loop so that editors with no matching block still follow the
            // reset checkboxes.
            m_press.MacroMode = CheckPress.Checked;
            m_repeat.MacroMode = CheckRepeat.Checked;
            m_release.MacroMode = true;
        }

        void SaveCommand()
        {
            // Children are copied to a list before detaching, so the command is not changed while
            // it is being enumerated. Every old child, including any non-block node, is removed,
            // and only the three editor blocks are attached again.
            List<Base> blocks = new List<Base>();
            foreach (Base obj in m_cmd)
            {
                blocks.Add(obj);
            }

            foreach (Base obj in blocks)
            {
                obj.Parent = null;
            }

            {
                ActionBlock block = m_press.Block;
                block.BlockType = ActionBlock.EnumBlockType.KeyPress;
                block.Parent = m_cmd;

                block = m_repeat.Block;
                block.BlockType = ActionBlock.EnumBlockType.KeyRepeat;
                block.Parent = m_cmd;

                block = m_release.Block;
                block.BlockType = ActionBlock.EnumBlockType.KeyRelease;
                block.PlaybackType = ActionBlock.EnumPlaybackType.Macro;
                block.Parent = m_cmd;
            }
            if (m_cmd.Guid == Guid.Empty)
                m_cmd.Guid = Guid.NewGuid();
            m_cmd.Name = EditName.Text;
            m_cmd.DownSaveFlag(true);
        }

        #region Controls

        ActionCommandEditor m_press;
        ActionCommandEditor m_repeat;
        ActionCommandEditor m_release;

        #region InitializeComponent

        /// <summary>
        /// Builds the three editors with their names and buttons hidden and time shown.
        /// SetChildIndex 0 moves each one in front of the base form's controls, and the tab order
        /// runs name, press, press check, repeat, repeat check, release, record, OK and Cancel.
        /// </summary>
        void InitializeComponent()
        {
            m_press = new ActionCommandEditor();
            m_repeat = new ActionCommandEditor();
            m_release = new ActionCommandEditor();

            SuspendLayout();

            AutoScaleMode = AutoScaleMode.Font;
            m_press.AutoScaleMode = AutoScaleMode.Font;
            m_press.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
            m_press.BorderStyle = BorderStyle.FixedSingle;
            m_press.ShowName = false;
            m_press.Location = new System.Drawing.Point(12, 60);
            m_press.Name = "m_press";
            m_press.NameFocus = false;
            m_press.NameHeight = 20;
            m_press.RecordMouse = false;
            m_press.ShowButtons = false;
            m_press.ShowTime = true;
            m_press.Size = new System.Drawing.Size(458, 70);
            m_press.PerformAutoScale();

            m_repeat.AutoScaleMode = AutoScaleMode.Font;
            m_repeat.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
            m_repeat.BorderStyle = BorderStyle.FixedSingle;
            m_repeat.ShowName = false;
            m_repeat.Location = new System.Drawing.Point(12, 160);
            m_repeat.Name = "m_repeat";
            m_repeat.NameFocus = false;
            m_repeat.NameHeight = 20;
            m_repeat.RecordMouse = false;
            m_repeat.ShowButtons = false;
            m_repeat.ShowTime = true;
            m_repeat.Size = new System.Drawing.Size(458, 70);

            m_release.AutoScaleMode = AutoScaleMode.Font;
            m_release.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
            m_release.BorderStyle = BorderStyle.FixedSingle;
            m_release.ShowName = false;
            m_release.Location = new System.Drawing.Point(12, 260);
            m_release.Name = "m_release";
            m_release.NameFocus = false;
            m_release.NameHeight = 20;
            m_release.RecordMouse = false;
            m_release.ShowButtons = false;
            m_release.ShowTime = true;
            m_release.Size = new System.Drawing.Size(458, 70);

            Controls.Add(m_release);
            Controls.Add(m_repeat);
            Controls.Add(m_press);
            Controls.SetChildIndex(m_press, 0);
            Controls.SetChildIndex(m_repeat, 0);
            Controls.SetChildIndex(m_release, 0);

            EditName.TabIndex = 1;
            m_press.TabIndex = 2;
            CheckPress.TabIndex = 3;
            m_repeat.TabIndex = 4;
            CheckRepeat.TabIndex = 5;
            m_release.TabIndex = 6;
            CheckRecord.TabIndex = 7;
            ButtonOk.TabIndex = 8;
            ButtonCancel.TabIndex = 9;

            StartPosition = FormStartPosition.CenterParent;
            PerformAutoScale();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Layout can run before InitializeComponent has created the editors, so nothing moves
        /// until both they and the panels exist.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (m_press != null && this.Panel1 != null)
            {
                m_press.Location = this.Panel1.Location;
                m_press.Size = this.Panel1.Size;
                m_repeat.Location = this.Panel2.Location;
                m_repeat.Size = this.Panel2.Size;
                m_release.Location = this.Panel3.Location;
                m_release.Size = this.Panel3.Size;
            }
        }
        #endregion

        #endregion
    }
}
