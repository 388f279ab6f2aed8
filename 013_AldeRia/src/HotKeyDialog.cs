/*
 * Modal picker that lists the available hotkeys, grouped and with 32×32 icons, and returns the
 * usage value of the one the user chooses. Group and hotkey names are looked up in the resource
 * manager, falling back to the raw name when no string is found. OK, or a double-click, with
 * exactly one item selected sets DialogResult to OK, stores that item's usage and closes. Cancel
 * closes without touching Usage.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace AldeRia
{
    internal class HotKeyDialog : AldeRiaRes.HotKeyResource
    {
        private uint m_usage;

        public HotKeyDialog()
        {
            // One image list serves both the small and large views; images are added under each
            // hotkey's Image key and items refer to them by that key.
            ImageList images = new ImageList();
            images.ImageSize = new Size(32, 32);

            this.ListView.SmallImageList = images;
            this.ListView.LargeImageList = images;

            foreach (String group in Utils.HotKeys.Groups())
            {
                string name = AldeRiaRes.Resource.Manager.GetString(group);
                if (string.IsNullOrEmpty(name))
                {
                    name = group;
                }
                // Groups are added in the order Utils.HotKeys.Groups() yields them, so a hotkey's
                // Group value is an index into this order.
                this.ListView.Groups.Add(new ListViewGroup(name));
            }

            foreach (AldeRia.Utils.HotKey hotkey in AldeRia.Utils.HotKeys.HotKey())
            {
                // Hotkeys whose group index is past the last group, or that have no icon, are left
                // out of the list.
                if (this.ListView.Groups.Count > hotkey.Group && hotkey.Icon != null)
                {
                    images.Images.Add(hotkey.Image, hotkey.Icon);

                    string name = AldeRiaRes.Resource.Manager.GetString(hotkey.Name);
                    if (string.IsNullOrEmpty(name))
                    {
                        name = hotkey.Name;
                    }

                    ListViewItem item = new ListViewItem();
                    // The Tag holds the usage as a uint; OnOk and OnDoubleClick unbox it with a
                    // uint cast.
                    item.Tag = hotkey.Usage;
                    item.Text = name;
                    item.ImageKey = hotkey.Image;
                    item.Group = this.ListView.Groups[hotkey.Group];
                    this.ListView.Items.Add(item);
                }
            }

            this.ListView.DoubleClick += new EventHandler(OnDoubleClick);
            this.ButtonOk.Click += new EventHandler(OnOk);
            this.ButtonCancel.Click += new EventHandler(OnCancel);
        }

        /// <summary>
        /// Stays 0 unless a selection was confirmed.
        /// </summary>
        public uint Usage
        {
            get { return m_usage; }
        }

        private void OnOk(object sender, EventArgs args)
        {
            if (this.ListView.SelectedItems.Count == 1)
            {
                this.DialogResult = DialogResult.OK;
                m_usage = (uint)this.ListView.SelectedItems[0].Tag;
                Close();
            }
        }

        private void OnCancel(object sender, EventArgs args)
        {
            Close();
        }

        private void OnDoubleClick(object sender, EventArgs args)
        {
            if (this.ListView.SelectedItems.Count == 1)
            {
                this.DialogResult = DialogResult.OK;
                m_usage = (uint)this.ListView.SelectedItems[0].Tag;
                Close();
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(484, 396);
            this.Name = "HotKeyDialog";
            this.TopMost = false;
            this.ResumeLayout(false);
        }
    }
}
