using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using SaiPaint;

namespace Zalvazo.ProfileEditor_Control
{
    /// <summary>
    /// Custom rendering of the Profile ToolStrip.
    /// </summary>
    internal class ProfileToolStripRenderer : ToolStripSystemRenderer, IDisposable
    {
        /// <summary>
        /// The background brush.
        /// </summary>
        private Brush backgroundBrush;

        /// <summary>
        /// The disposed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Performs application-defined tasks associated with freeing, 
        /// releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // The disposed flag makes any later call a no-op, so calling Dispose more than once
            // does nothing extra.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose of the object.
        /// </summary>
        /// <param name="disposing">
        /// The disposing.
        /// </param>
        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (disposed == false)
            {
                // If disposing equals true, dispose all managed 
                // and unmanaged resources.
                if (disposing)
                {
                    // Dispose managed resources.
                }

                // Call the appropriate methods to clean up 
                // unmanaged resources here.
                // If disposing is false, 
                // only the following code is executed.
                if (backgroundBrush != null && backgroundBrush != SystemBrushes.Window)
                    backgroundBrush.Dispose();

                // Note disposing has been done.
                disposed = true;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.ToolStripRenderer.RenderToolStripBackground"></see> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.ToolStripRenderEventArgs"></see> that contains the event data.</param>
        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            // The base renderer paints first, and the fills below then draw over the affected
            // area.
            base.OnRenderToolStripBackground(e);

            // Make sure the brush is available
            if (backgroundBrush == null)
            {
                // When no brush has been assigned, the solid Window system brush is used.
                backgroundBrush = SystemBrushes.Window;
            }

            // If the toolstrip is connected to a dropdown or a panel then just fill
            // the specified with the background brush
            if (e.ConnectedArea != Rectangle.Empty)
            {
                // A strip joined to a dropdown or panel gets a flat fill, so it blends with the
                // area it connects to.
                e.Graphics.FillRectangle(backgroundBrush, e.AffectedBounds);
            }
            // Else use a linear gradient brush for the background of the toolstrip
            else
            {
                Brush orgBrush = null;
                orgBrush = backgroundBrush;
                // The gradient spans the whole client rectangle rather than AffectedBounds, so a
                // partial repaint still lines up with the rest of the strip. It is swapped into
                // the field only for this fill.
                backgroundBrush = new LinearGradientBrush(e.ToolStrip.ClientRectangle,
                    UIColors.ToolStripLight, UIColors.ToolStripDark, 270, true);
                e.Graphics.FillRectangle(backgroundBrush, e.AffectedBounds);
                backgroundBrush.Dispose();
                // Restoring the saved brush keeps the field holding the solid brush for the
                // connected-area branch and for Dispose.
                backgroundBrush = orgBrush;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.ToolStripRenderer.RenderToolStripBorder"></see> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.ToolStripRenderEventArgs"></see> that contains the event data.</param>
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            // Draws a dark border around the toolstrip if its connected to 
            // a panel or dropdown
            if (e.ConnectedArea != Rectangle.Empty)
                e.Graphics.DrawRectangle(SystemPens.ControlDarkDark,
                    e.AffectedBounds.X,
                    e.AffectedBounds.Y,
                    e.AffectedBounds.Width - 1,
                    e.AffectedBounds.Height - 1);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.ToolStripRenderer.RenderItemText"></see> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.ToolStripItemTextRenderEventArgs"></see> that contains the event data.</param>
        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            // Changes the text format to not hide any prefixes.
            if ((e.TextFormat & TextFormatFlags.HidePrefix) > 0)
                e.TextFormat ^= TextFormatFlags.HidePrefix;

            // HidePrefix is cleared before the base call, so mnemonic underlines always show. The
            // XOR above only runs when the flag is set, because XOR would otherwise turn the flag
            // on.
            base.OnRenderItemText(e);
        }
    }
}
