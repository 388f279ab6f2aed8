/*
 * A context menu strip coloured from UIColors that is driven from the mouse through simulated
 * keystrokes: the wheel moves the highlight with Up and Down, and a left click sends Enter.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using SaiPaint;

namespace Zalvazo.Menu
{
    public class ColouredMenuStrip : ContextMenuStrip
    {
        private MouseEventArgs last_meaArgs;

        public ColouredMenuStrip() 
            : base()
        {
            BackColor = UIColors.CellBackground.Color;
            ForeColor = Color.Black;
        }

        public ColouredMenuStrip(System.ComponentModel.IContainer container)
            : base(container)
        {
            BackColor = UIColors.CellBackground.Color;
            ForeColor = Color.Black;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            // Taking focus on entry lets wheel events reach this strip.
            Focus();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (e.Delta > 0)
            {
                // One key per event, whatever the size of Delta; zero counts as Down.
                SendKeys.SendWait("{UP}");
            }
            else
            {
                SendKeys.SendWait("{DOWN}");
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && e.Clicks > 0)
            {
                SendKeys.SendWait("{ENTER}");
            }
        }

        /// <summary>
        /// Base mouse-up handling is skipped, so activating items by mouse goes through the Enter
        /// sent from OnMouseClick.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs mea)
        {
        }

        protected override void OnMouseMove(MouseEventArgs mea)
        {
            // Repeated move events at an unchanged location are ignored.
            if ((last_meaArgs != null) && (last_meaArgs.Location == mea.Location))
            {
                return;
            }
            last_meaArgs = mea;

            base.OnMouseMove(mea);
        }


    }

}
