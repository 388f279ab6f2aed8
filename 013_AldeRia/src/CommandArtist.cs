using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BraveRia.Schema.SD;

namespace AldeRia
{
    /// <summary>
    /// Handles visualization of action names and custom durations.
    /// </summary>
    sealed internal class CommandArtist
    {
        /// <summary>
        /// Fonts are made only by the FontSize setter, which the constructor calls, so the measure
        /// and draw methods always use the last fonts built.
        /// </summary>
        private Font m_namefont;
        private Font m_timefont;
        private int m_fontsize;
        private int m_margin;
        private bool m_focus;

        /// <summary>
        /// Creates a new visualizer.
        /// </summary>
        public CommandArtist()
        {
            FontSize = 10;
            Margin = 4;
        }

        /// <summary>
        /// Gets the name of the given action from the list of commands.
        /// </summary>
        /// <param name="command">The GUID that identifies a command..</param>
        /// <param name="commands">List of all possible virtual actions.</param>
        /// <param name="donothing">Default string used for non existent actors.</param>
        /// <returns>The action name or, if the GUID is incorrect, the string denoted
        /// by the donothing parameter.</returns>
        public static string GetCommandName(Guid command, CommandList commands, string donothing)
        {
            // Linear scan: entries that are not CommandAction are skipped and the first matching
            // Guid wins. An empty list or no match yields donothing.
            foreach (BraveRia.Base commandbase in commands)
            {
                CommandAction action = commandbase as CommandAction;
                if (action == null)
                    continue;
                if (action.Guid == command)
                    return action.Name;
            }
            return donothing;
        }

        /// <summary>
        /// Sets the font size.
        /// </summary>
        public int FontSize
        {
            set
            {
                m_fontsize = value;
                try
                {
                    m_namefont = new Font(SystemFonts.DefaultFont.FontFamily, m_fontsize);
                    // Sizes are in points, the Font default unit. A size of 10 gives 10-point
                    // names and 9-point times.
                    m_timefont = new Font(SystemFonts.DefaultFont.FontFamily, m_fontsize * 0.9f);
                }
                catch (Exception)
                {
                    // this often occurs if the GDI doesn't have enough
                    // buffer space formatting an enumeration. We need
                    // to resolve this by reducing the logfont size.
                }
            }
        }

        /// <summary>
        /// Gets the font for time values.
        /// </summary>
        public Font TimeFont
        {
            get { return m_timefont; }
        }

        /// <summary>
        /// Gets the font for the name display.
        /// </summary>
        public Font NameFont
        {
            get { return m_namefont; }
        }

        /// <summary>
        /// Gets or sets the size (in pixels) to be left around the visual items.
        /// </summary>
        public int Margin
        {
            get { return m_margin; }
            set { m_margin = value; }
        }

        /// <summary>
        /// A convenience format.
        /// </summary>
        public static StringFormat StringFormat
        {
            get
            {
                // Every caller gets the same shared instance, so both alignments are set again on
                // each read to undo any change a caller made.
                s_fmt.Alignment = StringAlignment.Center;
                s_fmt.LineAlignment = StringAlignment.Center;
                return s_fmt;
            }
        }

        static StringFormat s_fmt = new StringFormat(StringFormatFlags.NoClip);

        /// <summary>
        /// Tells whether our control is focused or not.
        /// </summary>
        public void RestartDrawing(bool focused)
        {
            // DrawItem reads this to pick the selection colour, so set it before drawing the items
            // of a repaint.
            m_focus = focused;
        }

        /// <summary>
        /// Calculates the measurements off a test item.
        /// </summary>
        /// <param name="name">The text to be displayed in the item.</param>
        /// <param name="height">The height of the item.</param>
        /// <returns>A rectangle with a size large enough to hold the item.</returns>
        public Rectangle MeasureItem(string name, int height)
        {
            Size nameSize = TextRenderer.MeasureText(name, NameFont);
            // Four margins: DrawItem insets the frame by Margin on each side, and the text needs
            // the same room inside it. Text 60 px wide with Margin 4 gives 76.
            return new Rectangle(0,0,nameSize.Width + Margin * 4, height);
        }

        /// <summary>
        /// Calculates the measurements on the time display.
        /// </summary>
        /// <param name="time">Time in milliseconds.</param>
        /// <param name="height">The height of the display area.</param>
        /// <returns>A rectangle with a size large enough to hold the display.</returns>
        public Rectangle MeasureTime(uint time, int height)
        {
            Size timeSize = TextRenderer.MeasureText(FormatTime(time), TimeFont);
            // Only two margins, because DrawTime draws no frame. Text 40 px wide with Margin 4
            // gives 48.
            return new Rectangle(0, 0, timeSize.Width + Margin * 2, height);
        }

        /// <summary>
        /// Draws a DX command item.
        /// </summary>
        /// <param name="graphics">Surface to be drawn upon.</param>
        /// <param name="name">Name of the command to be drawn in the middle.</param>
        /// <param name="rectangle">Area of the command to be painted.</param>
        /// <param name="selected">Is this command item selected?</param>
        public void DrawItem(Graphics graphics, string name, Rectangle rectangle, bool selected)
        {
            // A selected item shows the highlight colour only while the control has focus, and
            // ButtonFace otherwise. The name text is always WindowText.
            if (selected)
            {
                if (m_focus)
                {
                    graphics.FillRectangle(SystemBrushes.Highlight, rectangle);
                }
                else
                {
                    graphics.FillRectangle(SystemBrushes.ButtonFace, rectangle);
                }
            }
            // Rectangle is a struct, so shrinking it here leaves the caller's value unchanged.
            rectangle.Inflate(-Margin, -Margin);
            graphics.DrawRectangle(SystemPens.WindowFrame, rectangle);
            graphics.DrawString(name, NameFont,
                SystemBrushes.WindowText,
                rectangle, StringFormat);
        }

        /// <summary>
        /// Draws the time display.
        /// </summary>
        /// <param name="graphics">Surface to be drawn upon.</param>
        /// <param name="time">Time in milliseconds.</param>
        /// <param name="rectangle">Area to be painted.</param>
        /// <param name="selected">Is this item selected?</param>
        public void DrawTime(Graphics graphics, uint time, Rectangle rectangle, bool selected)
        {
            // Unlike DrawItem, this ignores focus: a selected time is always highlighted.
            if (selected)
            {
                graphics.FillRectangle(SystemBrushes.Highlight, rectangle);
                graphics.DrawString(FormatTime(time), TimeFont,
                    SystemBrushes.HighlightText,
                    rectangle, StringFormat);
            }
            else
            {
                graphics.DrawString(FormatTime(time), TimeFont,
                    SystemBrushes.WindowText,
                    rectangle, StringFormat);
            }
        }

        // Returns the time formatted a seconds with three decimal places.
        private static string FormatTime(uint time)
        {
            // Milliseconds to seconds in the user's culture. 1500 gives "1.500", or "1,500" where
            // a comma is the decimal separator.
            return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                "{0:0.000}", time / (double)1000);
        }
    }
}
