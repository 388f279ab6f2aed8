/*
 * Shows a fixed-size tips dialog whose text is an RTF resource named by the localized
 * StartupPageTips string, with a checkbox that sets whether the page appears at startup. The
 * choice is stored as an integer 1 or 0 named DisplayStartupPage under
 * Software\Zalvazo\ProfileEditor. ShowStartupPage reads and writes that value, the constructor
 * seeds the checkbox from it, and OK_Click saves the checkbox before closing.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.ComponentModel;
using Zalvazo.Helpers;
using Microsoft.Win32;

namespace Zalvazo.ProfileEditor_Control
{
    public class StartupPage : System.Windows.Forms.Form
    {
        private bool showStartupPage;

        public bool ShowStartupPage
        {
            get
            {
                RegistryKey RegPlayerKey;
                // Starts at 1, so when the key cannot be opened the page is shown; any stored
                // value other than 1 reads as false.
                int showPage = 1;
                RegPlayerKey = Registry.OpenKey("Software\\Zalvazo\\ProfileEditor", false);

                if (RegPlayerKey != null)
                {
                    Registry.GetInt(RegPlayerKey, "DisplayStartupPage", ref showPage);
                    RegPlayerKey.Close();
                }

                showStartupPage = showPage == 1 ? true : false;

                return showStartupPage;
            }
            set
            {
                RegistryKey key;
                key = Registry.OpenKey("Software\\Zalvazo\\ProfileEditor", true);

                if (key != null)
                {
                    // The field and the stored value change only if the key opened for writing;
                    // otherwise the assignment is dropped.
                    showStartupPage = value;
                    key.SetValue("DisplayStartupPage", showStartupPage ? 1 : 0);
                    key.Flush();
                    key.Close();
                }
            }
        }


        private CheckBox displayWindow;
        private Button buttonOk;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private ViewOnlyRichTextBox startupInfo;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public StartupPage()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Each localized string replaces the designer text only when it is non-null. label1
            // falls back to the form's caption, which still holds the designer value because Text
            // is assigned after it.
            buttonOk.Text = Pr0fileEditorForms.Localize.OK != null ? Pr0fileEditorForms.Localize.OK : buttonOk.Text;
            displayWindow.Text = Pr0fileEditorForms.Localize.StartupPageCheckBox != null ? Pr0fileEditorForms.Localize.StartupPageCheckBox : displayWindow.Text;
            label1.Text = Pr0fileEditorForms.Localize.StartupPageTitle != null ? Pr0fileEditorForms.Localize.StartupPageTitle : Text;
            Text = Pr0fileEditorForms.Localize.StartupPageTitle != null ? Pr0fileEditorForms.Localize.StartupPageTitle : Text;

            string strTipFile = Pr0fileEditorForms.Localize.StartupPageTips;
            // Used only to locate the assembly holding the Localize type, from which the tip
            // resource stream is opened.
            Type t = (new Pr0fileEditorForms.Localize()).GetType();

            if (!string.IsNullOrEmpty(strTipFile))
            {
                System.IO.Stream fs = GeneralHelpers.OpenAssemblyStream(strTipFile, System.Reflection.Assembly.GetAssembly(t));
                if (fs != null)
                {
                    // Colors and cursor are set only when the stream opened; with no tips the box
                    // keeps its designer look and stays empty.
                    startupInfo.LoadFile(fs, RichTextBoxStreamType.RichText);

                    startupInfo.BackColor = System.Drawing.Color.White;
                    startupInfo.ForeColor = System.Drawing.Color.Black;
                    startupInfo.Cursor = Cursors.Default;
                }

            }

            // Replaces the designer's Checked = true with the stored setting.
            displayWindow.Checked = ShowStartupPage;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Form.Load"></see> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"></see> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // When the form has a parent control, it is placed at that parent's location.
            if (Parent != null)
                Location = Parent.Location;
        }

        /// <summary>
        /// Is hit when the OK button is hit.
        /// </summary>
        private void OK_Click(object sender, System.EventArgs e)
        {
            RegistryKey key;
            key = Registry.OpenKey("Software\\Zalvazo\\ProfileEditor", true);

            if (key != null)
            {

                // Writes the checkbox state directly and leaves showStartupPage untouched; the
                // dialog closes even if the key could not be opened.
                key.SetValue("DisplayStartupPage", displayWindow.Checked ? 1 : 0);
                key.Flush();
                key.Close();
            }

            Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on the disposing path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: the checkbox and OK button are anchored to the bottom edge, and only
        /// buttonOk's Click is wired, to OK_Click.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StartupPage));
            this.displayWindow = new System.Windows.Forms.CheckBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.startupInfo = new Zalvazo.ProfileEditor_Control.ViewOnlyRichTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // displayWindow
            // 
            this.displayWindow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.displayWindow.AutoSize = true;
            this.displayWindow.Checked = true;
            this.displayWindow.CheckState = System.Windows.Forms.CheckState.Checked;
            this.displayWindow.Cursor = System.Windows.Forms.Cursors.Default;
            this.displayWindow.Location = new System.Drawing.Point(12, 366);
            this.displayWindow.Name = "displayWindow";
            this.displayWindow.Size = new System.Drawing.Size(100, 17);
            this.displayWindow.TabIndex = 1;
            this.displayWindow.Text = "Show at startup";
            this.displayWindow.UseVisualStyleBackColor = true;
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.Location = new System.Drawing.Point(488, 362);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 0;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.OK_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.startupInfo);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Cursor = System.Windows.Forms.Cursors.Default;
            this.panel1.ForeColor = System.Drawing.Color.Black;
            this.panel1.Location = new System.Drawing.Point(-1, -1);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(573, 355);
            this.panel1.TabIndex = 2;
            // 
            // startupInfo
            // 
            this.startupInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.startupInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.startupInfo.Cursor = System.Windows.Forms.Cursors.Default;
            this.startupInfo.Location = new System.Drawing.Point(7, 35);
            this.startupInfo.Name = "startupInfo";
            this.startupInfo.Size = new System.Drawing.Size(553, 305);
            this.startupInfo.TabIndex = 3;
            this.startupInfo.Text = "";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.White;
            this.label1.Cursor = System.Windows.Forms.Cursors.Default;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(3, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(154, 24);
            this.label1.TabIndex = 4;
            this.label1.Text = "Did you know...";
            // 
            // StartupPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(567, 391);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.displayWindow);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StartupPage";
            this.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.RightToLeftLayout = true;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Did you know?";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
