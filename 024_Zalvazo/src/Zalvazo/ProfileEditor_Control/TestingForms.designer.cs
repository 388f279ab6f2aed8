namespace Zalvazo.ProfileEditor_Control
{
    partial class Testing
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Mouse hook to catch mouse events.
        /// </summary>
        private Zalvazo.WindowsHook.Hook mouseHook;

        /// <summary>
        /// Output textbox and buttons etc.
        /// </summary>
        private TestRTB tbTest;
        private System.Windows.Forms.Button bClose;
        private System.Windows.Forms.Label lTestMode;
        private ViewOnlyRichTextBox RTBInfo;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Testing));
            this.bClose = new System.Windows.Forms.Button();
            this.lTestMode = new System.Windows.Forms.Label();
            this.Clear = new System.Windows.Forms.Button();
            this.RTBInfo = new Zalvazo.ProfileEditor_Control.ViewOnlyRichTextBox();
            this.tbTest = new Zalvazo.ProfileEditor_Control.TestRTB();
            this.SuspendLayout();
            // 
            // bClose
            // 
            this.bClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bClose.Location = new System.Drawing.Point(317, 323);
            this.bClose.Name = "bClose";
            this.bClose.Size = new System.Drawing.Size(75, 23);
            this.bClose.TabIndex = 0;
            this.bClose.Text = "OK";
            this.bClose.UseVisualStyleBackColor = true;
            this.bClose.MouseLeave += new System.EventHandler(this.FocusTextBox);
            this.bClose.Click += new System.EventHandler(this.bClose_Click);
            // 
            // lTestMode
            // 
            this.lTestMode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lTestMode.Font = new System.Drawing.Font("Arial", 15.75F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lTestMode.Location = new System.Drawing.Point(2, 9);
            this.lTestMode.Name = "lTestMode";
            this.lTestMode.Size = new System.Drawing.Size(397, 24);
            this.lTestMode.TabIndex = 0;
            this.lTestMode.Text = "Keep this window open whilst testing!";
            this.lTestMode.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Clear
            // 
            this.Clear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Clear.Location = new System.Drawing.Point(236, 323);
            this.Clear.Name = "Clear";
            this.Clear.Size = new System.Drawing.Size(75, 23);
            this.Clear.TabIndex = 2;
            this.Clear.Text = "Clear";
            this.Clear.UseVisualStyleBackColor = true;
            this.Clear.MouseLeave += new System.EventHandler(this.FocusTextBox);
            this.Clear.Click += new System.EventHandler(this.Clear_Click);
            // 
            // RTBInfo
            // 
            this.RTBInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.RTBInfo.BackColor = System.Drawing.SystemColors.Control;
            this.RTBInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.RTBInfo.Cursor = System.Windows.Forms.Cursors.Default;
            this.RTBInfo.Location = new System.Drawing.Point(2, 45);
            this.RTBInfo.Name = "RTBInfo";
            this.RTBInfo.ReadOnly = true;
            this.RTBInfo.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.RTBInfo.Size = new System.Drawing.Size(390, 84);
            this.RTBInfo.TabIndex = 3;
            this.RTBInfo.TabStop = false;
            this.RTBInfo.Text = resources.GetString("RTBInfo.Text");
            // 
            // tbTest
            // 
            this.tbTest.AcceptsTab = true;
            this.tbTest.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbTest.BackColor = System.Drawing.Color.White;
            this.tbTest.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbTest.Cursor = System.Windows.Forms.Cursors.Default;
            this.tbTest.Location = new System.Drawing.Point(2, 135);
            this.tbTest.Name = "tbTest";
            this.tbTest.ReadOnly = true;
            this.tbTest.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.tbTest.ShortcutsEnabled = false;
            this.tbTest.Size = new System.Drawing.Size(390, 178);
            this.tbTest.TabIndex = 0;
            this.tbTest.Text = "";
            // 
            // Testing
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(399, 354);
            this.Controls.Add(this.Clear);
            this.Controls.Add(this.RTBInfo);
            this.Controls.Add(this.lTestMode);
            this.Controls.Add(this.bClose);
            this.Controls.Add(this.tbTest);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(405, 380);
            this.Name = "Testing";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Testing";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button Clear;
    }
}
