namespace Zalvazo.ProfileEditor_Control
{
    partial class MainForm
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.m_toolStripContainer = new System.Windows.Forms.ToolStripContainer();
			this.m_toolStrip = new System.Windows.Forms.ToolStrip();
			this.m_toolStripButtonNew = new System.Windows.Forms.ToolStripButton();
			this.m_toolStripButtonOpen = new System.Windows.Forms.ToolStripButton();
			this.m_toolStripButtonSave = new System.Windows.Forms.ToolStripSplitButton();
			this.m_toolStripMenuItemSave = new System.Windows.Forms.ToolStripMenuItem();
			this.m_toolStripMenuItemSaveAs = new System.Windows.Forms.ToolStripMenuItem();
			this.m_toolStripCombo = new System.Windows.Forms.ToolStripComboBox();
			this.Views = new System.Windows.Forms.ToolStripSplitButton();
			this.m_toolStripButtonPr0file = new System.Windows.Forms.ToolStripButton();
			this.toolStripTestButton = new System.Windows.Forms.ToolStripButton();
			this.m_toolStripButtonPrint = new System.Windows.Forms.ToolStripButton();
			this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
			this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_toolStrip_ProfileName = new System.Windows.Forms.ToolStripLabel();
			this.m_toolStripContainer.TopToolStripPanel.SuspendLayout();
			this.m_toolStripContainer.SuspendLayout();
			this.m_toolStrip.SuspendLayout();
			this.SuspendLayout();
			//
			// m_toolStripContainer
			//
			this.m_toolStripContainer.BottomToolStripPanelVisible = false;
			resources.ApplyResources(this.m_toolStripContainer.ContentPanel, "m_toolStripContainer.ContentPanel");
			resources.ApplyResources(this.m_toolStripContainer, "m_toolStripContainer");
			this.m_toolStripContainer.LeftToolStripPanelVisible = false;
			this.m_toolStripContainer.Name = "m_toolStripContainer";
			this.m_toolStripContainer.RightToolStripPanelVisible = false;
			//
			// m_toolStripContainer.TopToolStripPanel
			//
			this.m_toolStripContainer.TopToolStripPanel.BackColor = System.Drawing.SystemColors.Control;
			this.m_toolStripContainer.TopToolStripPanel.Controls.Add(this.m_toolStrip);

			//
			// m_toolStrip
			//
			resources.ApplyResources(this.m_toolStrip, "m_toolStrip");
			this.m_toolStrip.BackColor = System.Drawing.SystemColors.Control;
			this.m_toolStrip.GripMargin = new System.Windows.Forms.Padding(0);
			this.m_toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.m_toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_toolStripButtonNew,
            this.m_toolStripButtonOpen,
            this.m_toolStripButtonSave,
            this.m_toolStripCombo,
            this.Views,
            this.m_toolStripButtonPr0file,
            this.toolStripTestButton,
            this.m_toolStripButtonPrint,
            this.toolStripDropDownButton1,
            this.m_toolStrip_ProfileName});
			this.m_toolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.m_toolStrip.Name = "m_toolStrip";
			this.m_toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.m_toolStrip.Stretch = true;

			//
			// m_toolStripButtonNew
			//
			this.m_toolStripButtonNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.m_toolStripButtonNew, "m_toolStripButtonNew");
			this.m_toolStripButtonNew.Name = "m_toolStripButtonNew";
			this.m_toolStripButtonNew.Click += new System.EventHandler(this.Handler_OnFileNew);
			//
			// m_toolStripButtonOpen
			//
			this.m_toolStripButtonOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.m_toolStripButtonOpen, "m_toolStripButtonOpen");
			this.m_toolStripButtonOpen.Name = "m_toolStripButtonOpen";
			this.m_toolStripButtonOpen.Click += new System.EventHandler(this.Handler_OnFileOpen);
			//
			// m_toolStripButtonSave
			//
			resources.ApplyResources(this.m_toolStripButtonSave, "m_toolStripButtonSave");
			this.m_toolStripButtonSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.m_toolStripButtonSave.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_toolStripMenuItemSave,
            this.m_toolStripMenuItemSaveAs});
			this.m_toolStripButtonSave.Name = "m_toolStripButtonSave";
			this.m_toolStripButtonSave.ButtonClick += new System.EventHandler(this.Handler_OnFileSave);
			//
			// m_toolStripMenuItemSave
			//
			this.m_toolStripMenuItemSave.Name = "m_toolStripMenuItemSave";
			resources.ApplyResources(this.m_toolStripMenuItemSave, "m_toolStripMenuItemSave");
			this.m_toolStripMenuItemSave.Click += new System.EventHandler(this.Handler_OnFileSave);
			//
			// m_toolStripMenuItemSaveAs
			//
			this.m_toolStripMenuItemSaveAs.Name = "m_toolStripMenuItemSaveAs";
			resources.ApplyResources(this.m_toolStripMenuItemSaveAs, "m_toolStripMenuItemSaveAs");
			this.m_toolStripMenuItemSaveAs.Click += new System.EventHandler(this.Handler_OnFileSaveAs);
			//
			// m_toolStripCombo
			//
			this.m_toolStripCombo.BackColor = System.Drawing.SystemColors.Window;
			this.m_toolStripCombo.DropDownHeight = 500;
			this.m_toolStripCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.m_toolStripCombo, "m_toolStripCombo");
			this.m_toolStripCombo.Name = "m_toolStripCombo";
			this.m_toolStripCombo.SelectedIndexChanged += new System.EventHandler(this.Handler_OnSeedComboSelectedIndexChanged);
			//
			// Views
			//
			this.Views.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			resources.ApplyResources(this.Views, "Views");
			this.Views.Name = "Views";
			this.Views.Click += new System.EventHandler(this.Handler_ViewsButton);
			//
			// m_toolStripButtonPr0file
			//
			this.m_toolStripButtonPr0file.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.m_toolStripButtonPr0file, "m_toolStripButtonPr0file");
			this.m_toolStripButtonPr0file.Name = "m_toolStripButtonPr0file";
			this.m_toolStripButtonPr0file.Click += new System.EventHandler(this.Handler_OnPr0file);
			//
			// toolStripTestButton
			//
			this.toolStripTestButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripTestButton, "toolStripTestButton");
			this.toolStripTestButton.Name = "toolStripTestButton";
			this.toolStripTestButton.Click += new System.EventHandler(this.Handler_OnTestProfile);
			//
			// m_toolStripButtonPrint
			//
			this.m_toolStripButtonPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.m_toolStripButtonPrint, "m_toolStripButtonPrint");
			this.m_toolStripButtonPrint.Name = "m_toolStripButtonPrint";
			this.m_toolStripButtonPrint.Click += new System.EventHandler(this.Handler_OnPrint);
			//
			// toolStripDropDownButton1
			//
			this.toolStripDropDownButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.printToolStripMenuItem,
            this.openToolStripMenuItem,
            this.newToolStripMenuItem});
			resources.ApplyResources(this.toolStripDropDownButton1, "toolStripDropDownButton1");
			this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
			//
			// printToolStripMenuItem
			//
			this.printToolStripMenuItem.Name = "printToolStripMenuItem";
			resources.ApplyResources(this.printToolStripMenuItem, "printToolStripMenuItem");
			this.printToolStripMenuItem.Click += new System.EventHandler(this.Handler_OnPrint);
			//
			// openToolStripMenuItem
			//
			this.openToolStripMenuItem.Name = "openToolStripMenuItem";
			resources.ApplyResources(this.openToolStripMenuItem, "openToolStripMenuItem");
			this.openToolStripMenuItem.Click += new System.EventHandler(this.Handler_OnFileOpen);
			//
			// newToolStripMenuItem
			//
			this.newToolStripMenuItem.Name = "newToolStripMenuItem";
			resources.ApplyResources(this.newToolStripMenuItem, "newToolStripMenuItem");
			this.newToolStripMenuItem.Click += new System.EventHandler(this.Handler_OnFileNew);
			//
			// m_toolStrip_ProfileName
			//
			this.m_toolStrip_ProfileName.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.m_toolStrip_ProfileName.BackColor = System.Drawing.Color.Transparent;
			this.m_toolStrip_ProfileName.ForeColor = System.Drawing.Color.Black;
			this.m_toolStrip_ProfileName.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
			this.m_toolStrip_ProfileName.Name = "toolStrip_ProfileName";
			resources.ApplyResources(this.m_toolStrip_ProfileName, "toolStrip_ProfileName");

			//
			// MainForm
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_toolStripContainer);
			this.DoubleBuffered = true;
			this.MinimumSize = new System.Drawing.Size(100, 100);
			this.Name = "MainForm";
			this.m_toolStripContainer.TopToolStripPanel.ResumeLayout(false);
			this.m_toolStripContainer.TopToolStripPanel.PerformLayout();
			this.m_toolStripContainer.ResumeLayout(false);
			this.m_toolStripContainer.PerformLayout();
			this.m_toolStrip.ResumeLayout(false);
			this.m_toolStrip.PerformLayout();
			this.ResumeLayout(false);

        }
		
		private void ApplyLocalizationStrings()
		{
			this.m_toolStripButtonNew.Text		= Pr0fileEditorForms.Localize.ToolStrip_New				!= null ? Pr0fileEditorForms.Localize.ToolStrip_New		: this.m_toolStripButtonNew.Text;
			this.m_toolStripButtonOpen.Text		= Pr0fileEditorForms.Localize.ToolStrip_Open			!= null ? Pr0fileEditorForms.Localize.ToolStrip_Open	: this.m_toolStripButtonOpen.Text;
			this.m_toolStripButtonPr0file.Text	= Pr0fileEditorForms.Localize.Pr0file					!= null ? Pr0fileEditorForms.Localize.Pr0file			: this.m_toolStripButtonPr0file.Text;
			this.m_toolStripButtonPrint.Text	= Pr0fileEditorForms.Localize.ToolStrip_Print			!= null ? Pr0fileEditorForms.Localize.ToolStrip_Print	: this.m_toolStripButtonPrint.Text;
			this.m_toolStripButtonSave.Text		= Pr0fileEditorForms.Localize.ToolStrip_Save			!= null ? Pr0fileEditorForms.Localize.ToolStrip_Save	: this.m_toolStripButtonSave.Text;
			this.m_toolStripMenuItemSave.Text	= Pr0fileEditorForms.Localize.ToolStrip_Save			!= null ? Pr0fileEditorForms.Localize.ToolStrip_Save	: this.m_toolStripMenuItemSave.Text;
			this.m_toolStripMenuItemSaveAs.Text	= Pr0fileEditorForms.Localize.ToolStrip_SaveAs			!= null ? Pr0fileEditorForms.Localize.ToolStrip_SaveAs	: this.m_toolStripMenuItemSaveAs.Text;
			this.toolStripTestButton.Text		= Pr0fileEditorForms.Localize.ToolStrip_TestProfile		!= null ? Pr0fileEditorForms.Localize.ToolStrip_TestProfile	: this.toolStripTestButton.Text;
			this.Views.Text						= Pr0fileEditorForms.Localize.ToolStrip_Views			!= null ? Pr0fileEditorForms.Localize.ToolStrip_Views	: this.Views.Text;

			UpdateProfileName();
		}

        #endregion
    }
}
