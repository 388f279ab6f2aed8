/*
 * Draws recorded input actions as small tiles in a list. Keyboard actions become bevelled key
 * caps, mouse actions become round buttons showing a number or direction icon, and hot keys show
 * their own icon. An optional time label can sit beneath each tile. MeasureAction sizes a tile
 * from a running time the caller passes in, while DrawAction keeps its own running total in
 * m_lasttime. Call RestartDrawing before each pass, then DrawAction in list order, so each label
 * shows the sum of every earlier Time plus the current one.
 */
using System;
using System.Drawing;

using System.Windows.Forms;

using Zalvazo.Helpers;
using AldeRia.Utils;
using BraveRia.Schema.SD;

namespace AldeRia
{
    /// <summary>
    /// Used for drawing action lists.
    /// </summary>
    internal sealed class ActionArtist
    {
        /// <summary>
        /// macromode picks the fill of the inner face in DrawKeyRect and DrawMouseRect: Synchronous
        /// gets the Normal brush and Asynchronous gets the Highlight brush. CapHeight must be set
        /// here because its setter builds both fonts that MeasureAction and the draw methods need.
        /// </summary>
        public ActionArtist(bool macromode, bool simplemode, bool showtime)
        {
            m_focused = true;
            this.PlaybackType = macromode ? ActionBlock.EnumPlaybackType.Synchronous : ActionBlock.EnumPlaybackType.Asynchronous;
            this.SimpleMode = simplemode;
            this.ShowTime = showtime;
            this.CapHeight = 5;
            this.Margin = 2;
            m_keypaint = new PaintBox(Color.LightGray, Color.White, Color.DarkGray, Color.Black);
            m_moupaint = new PaintBox(Color.Red, Color.White, Color.DarkRed, Color.Black);
            m_scrolldown = Properties.Icons.MouseScrollDown;
            m_scrollup = Properties.Icons.MouseScrollUp;
            m_center = Properties.Icons.MouseCenter;
            m_up = Properties.Icons.MouseUp;
            m_upright = Properties.Icons.MouseUpRight;
            m_right = Properties.Icons.MouseRight;
            m_downright = Properties.Icons.MouseDownRight;
            m_down = Properties.Icons.MouseDown;
            m_downleft = Properties.Icons.MouseDownLeft;
            m_left = Properties.Icons.MouseLeft;
            m_upleft = Properties.Icons.MouseUpLeft;
        }

        public PaintBox KeyboardPaintBox
        {
            set { m_keypaint = value; }
            get { return m_keypaint; }
        }

        public PaintBox MousePaintBox
        {
            set { m_moupaint = value; }
            get { return m_moupaint; }
        }

        public Font NameFont
        {
            get { return m_namefont; }
        }

        public Font TimeFont
        {
            get { return m_timefont; }
        }

        /// <summary>
        /// The bevel width in pixels, and also the scale for both fonts. The default of 5 gives a
        /// 10-point name font and an 8.5-point time font.
        /// </summary>
        public int CapHeight
        {
            get { return m_capheight; }
            set
            {
                m_capheight = value;
                // Font construction errors are swallowed. If the first font throws, both old fonts
                // stay. If only the second throws, the new name font is paired with the old time
                // font.
                try
                {
                    m_namefont = new Font(SystemFonts.DefaultFont.FontFamily, CapHeight * 2.0f);
                    m_timefont = new Font(SystemFonts.StatusFont.FontFamily, CapHeight * 1.7f);
                }
                catch (Exception)
                {
                }
            }
        }

        public int Margin
        {
            get { return m_margin; }
            set { m_margin = value; }
        }

        public bool SimpleMode
        {
            get { return m_simplemode; }
            set { m_simplemode = value; }
        }

        public bool ShowTime
        {
            get { return m_showtime; }
            set { m_showtime = value; }
        }

        public ActionBlock.EnumPlaybackType PlaybackType
        {
            get { return m_macromode ? ActionBlock.EnumPlaybackType.Synchronous : ActionBlock.EnumPlaybackType.Asynchronous; }
            set { if (value == ActionBlock.EnumPlaybackType.Synchronous) m_macromode = true; else m_macromode = false; }
        }

        /// <summary>
        /// One instance is shared by every ActionArtist. The alignment is reset to centred on each
        /// read, so a caller who changes it only affects its own use. The NoClip flag set at
        /// creation lets text spill past the layout rectangle.
        /// </summary>
        public static StringFormat StringFormat
        {
            get
            {
                s_fmt.Alignment = StringAlignment.Center;
                s_fmt.LineAlignment = StringAlignment.Center;
                return s_fmt;
            }
        }

        /// <summary>
        /// Call this before a paint pass. It resets the running time that DrawAction adds up, and
        /// stores whether the owning control has focus, which picks the selection colours.
        /// </summary>
        public void RestartDrawing(bool focused)
        {
            m_focused = focused;
            m_lasttime = 0;
        }

        /// <summary>
        /// lasttime is the caller's running total before this action, so the measured label matches
        /// the one DrawAction will draw. An empty rectangle means the action is hidden in simple
        /// mode.
        /// </summary>
        public Rectangle MeasureAction(uint lasttime, BraveRia.Schema.SD.Action action, int clientheight)
        {
            Size szTime = TextRenderer.MeasureText(FormatTime(lasttime + action.Time), TimeFont);
            switch (action.DeviceType)
            {
                case Event.EnumDeviceType.Keyboard:
                    return MeasureAction_Keyboard(action, clientheight, szTime);

                case Event.EnumDeviceType.Mouse:
                    // Simple mode hides page-9 mouse actions with Value 0, the same test
                    // DrawAction_Mouse uses to skip them. The round cap needs a square of side
                    // clientheight minus the label height. For example, with clientheight 50 and a
                    // label 40 wide and 15 high, the width is max(40, 35) = 40.
                    if (this.SimpleMode && action.Value == 0 && action.Page == 9)
                        return new Rectangle();
                    else
                        if (ShowTime) return new Rectangle(0, 0, Math.Max(szTime.Width, clientheight - szTime.Height), clientheight);
                        else return new Rectangle(0, 0, clientheight, clientheight);
                default:
                    if (ShowTime) return new Rectangle(0, 0, Math.Max(szTime.Width, clientheight - szTime.Height), clientheight);
                    else return new Rectangle(0, 0, clientheight, clientheight);
            }
	    }

        public void DrawAction(Graphics g, BraveRia.Schema.SD.Action action, Rectangle rect, bool selected)
        {
            switch (action.DeviceType)
            {
                case Event.EnumDeviceType.Keyboard:
                    DrawAction_Keyboard(g, action, rect, selected);
                    break;

                case Event.EnumDeviceType.Mouse:
                    DrawAction_Mouse(g, action, rect, selected);
                    break;

                case Event.EnumDeviceType.HotKey:
                    DrawAction_HotKey(g, action, rect, selected);
                    break;
            }
            // The time is added for every action, including hidden ones and device types with no
            // drawing case, so later labels stay cumulative.
            m_lasttime += action.Time;
        }

        private Rectangle MeasureAction_Keyboard(BraveRia.Schema.SD.Action action, int clientheight, Size szTime)
        {
            // For a 20-pixel key name with Margin 2 and clientheight 40, the width is max(20 + 12,
            // 40) = 40.
            if (this.SimpleMode && action.Value == 0) return new Rectangle();
            string name = Keyboard.UsageToName(action.Usage);
            Size szname = TextRenderer.MeasureText(name, NameFont);
            // The time width counts only when ShowTime is true. The cap is never narrower than the
            // client height, so it stays at least square.
            if (ShowTime) return new Rectangle(0, 0, Math.Max(szTime.Width, Math.Max(szname.Width + 6 * Margin, clientheight)), clientheight);
            else return new Rectangle(0, 0, Math.Max(szname.Width + 6 * Margin, clientheight), clientheight);
        }

        private void DrawAction_Keyboard(Graphics g, BraveRia.Schema.SD.Action action, Rectangle rect, bool selected)
        {
            if (this.SimpleMode && action.Value == 0) return;
            DrawHighlightBackground(g, rect, selected, m_focused);

            bool keypressed = false;
            // In simple mode the released actions (Value 0) were skipped above, so every drawn cap
            // appears raised.
            if (!this.SimpleMode) keypressed = (action.Value != 0);

            Rectangle caprect, timerect;
            GetRectangles(rect, out caprect, out timerect);

            DrawKeyRect(g, caprect, KeyboardPaintBox, keypressed);
            // The name is laid out inside the cap less Margin on each side. It is not inset by the
            // bevel width.
            caprect.Inflate(-Margin, -Margin);

            string name = Keyboard.UsageToName(action.Usage);
            g.DrawString(name, NameFont, SystemBrushes.WindowText, caprect, StringFormat);

            if (ShowTime)
            {
                string time = FormatTime(action.Time + m_lasttime);
                if (selected && m_focused)
                    g.DrawString(time, TimeFont, SystemBrushes.HighlightText, timerect, StringFormat);
                else
                    g.DrawString(time, TimeFont, SystemBrushes.WindowText, timerect, StringFormat);
            }
        }

        /// <summary>
        /// outer is the L-shaped top and left bevel, and inner is the bottom and right bevel.
        /// Lighting them highlight-over-shadow looks raised, and the swap when pressed looks
        /// sunken.
        /// </summary>
        private void DrawKeyRect(Graphics g, Rectangle rect, PaintBox paints, bool pressed)
        {
            Point[] outer = new Point[]
            {
                new Point(rect.Left, rect.Top),
                new Point(rect.Right, rect.Top),
                new Point(rect.Right - m_capheight, rect.Top + m_capheight),
                new Point(rect.Left + m_capheight, rect.Top + m_capheight),
                new Point(rect.Left + m_capheight, rect.Bottom - m_capheight),
                new Point(rect.Left, rect.Bottom)
            };
            Point[] inner = new Point[]
            {
                new Point(rect.Left, rect.Bottom),
                new Point(rect.Left + m_capheight, rect.Bottom - m_capheight),
                new Point(rect.Right - m_capheight, rect.Bottom - m_capheight),
                new Point(rect.Right - m_capheight, rect.Top + m_capheight),
                new Point(rect.Right, rect.Top),
                new Point(rect.Right, rect.Bottom)
            };
            if (pressed)
            {
                g.FillPolygon(paints.Shadow.Brush, outer);
                g.FillPolygon(paints.Highlight.Brush, inner);
            }
            else
            {
                g.FillPolygon(paints.Highlight.Brush, outer);
                g.FillPolygon(paints.Shadow.Brush, inner);
            }
            g.DrawRectangle(paints.Shadow.Pen, rect);

            // The face is the rectangle inset by the bevel width. A 40×40 cap with CapHeight 5
            // gets a 30×30 face.
            rect.Inflate(-m_capheight, -m_capheight);
            if (this.PlaybackType == BraveRia.Schema.SD.ActionBlock.EnumPlaybackType.Synchronous)
                g.FillRectangle(paints.Normal.Brush, rect);
            else
                g.FillRectangle(paints.Highlight.Brush, rect);
            g.DrawRectangle(paints.Shadow.Pen, rect);
        }

        private void DrawAction_Mouse(Graphics g, BraveRia.Schema.SD.Action action, Rectangle rect, bool selected)
        {
            if (this.SimpleMode && action.Value == 0 && action.Page == 9) return;
            DrawHighlightBackground(g, rect, selected, m_focused);

            bool drawdown = false;
            // Only page-9 actions can appear pressed, and only outside simple mode. Other pages
            // always draw raised.
            if (!this.SimpleMode && action.Page == 9) drawdown = (action.Value != 0);

            Rectangle caprect, timerect;
            GetRectangles(rect, out caprect, out timerect);

            DrawMouseRect(g, caprect, MousePaintBox, drawdown);
            DrawMouseIconOrName(g, caprect, action);

            if (ShowTime)
            {
                string time = FormatTime(action.Time + m_lasttime);
                if (selected && m_focused)
                    g.DrawString(time, TimeFont, SystemBrushes.HighlightText, timerect, StringFormat);
                else 
                    g.DrawString(time, TimeFont, SystemBrushes.WindowText, timerect, StringFormat);
            }
        }

        private void DrawMouseRect(Graphics g, Rectangle rect, PaintBox paints, bool pressed)
        {
            // The circle needs a square. This takes side rect.Height and centres it horizontally
            // on the original rectangle.
            if (rect.Height != rect.Width)
            {
                int centerx = (rect.Left + rect.Right) / 2;
                int radius = rect.Height / 2;
                rect = new Rectangle(centerx - radius, rect.Top, rect.Height, rect.Height);
            }
            // GDI+ measures angles clockwise with y pointing down. A 180° sweep from 135° covers
            // the upper-left half, and one from -45° covers the lower-right half, matching the
            // light and shadow sides of the key cap.
            if (pressed)
            {
                g.FillPie(paints.Shadow.Brush, rect, 135, 180);
                g.FillPie(paints.Highlight.Brush, rect, -45, 180);
            }
            else
            {
                g.FillPie(paints.Highlight.Brush, rect, 135, 180);
                g.FillPie(paints.Shadow.Brush, rect, -45, 180);
            }
            g.DrawEllipse(paints.Shadow.Pen, rect);

            rect.Inflate(-CapHeight, -CapHeight);
            if (this.PlaybackType == BraveRia.Schema.SD.ActionBlock.EnumPlaybackType.Synchronous)
                g.FillEllipse(paints.Normal.Brush, rect);
            else
                g.FillEllipse(paints.Highlight.Brush, rect);
            g.DrawEllipse(paints.Shadow.Pen, rect);
        }

        private void DrawMouseIconOrName(Graphics g, Rectangle caprect, BraveRia.Schema.SD.Action action)
        {
            // On page 9 the Usage is drawn as a plain number. On page 1, Usage 0x38 picks a scroll
            // icon and any other Usage picks a direction icon. Other pages draw only the round
            // cap.
            if (action.Page == 9)
            {
                uint button = action.Usage;
                g.DrawString(button.ToString(System.Globalization.CultureInfo.CurrentCulture), NameFont,
                    SystemBrushes.WindowText, caprect, StringFormat);
            }
            else if (action.Page == 1)
            {
                if (action.Usage == 0x38)
                {
                    // Only Values 1 and 255 have icons. Any other value leaves the cap empty.
                    if (action.Value == 1)
                        DrawIconCentered(g, m_scrollup, caprect);
                    else if (action.Value == 255)
                        DrawIconCentered(g, m_scrolldown, caprect);
                }
                else
                {
                    int direction = GetMouseDirection(action.Value);
                    switch (direction)
                    {
                        case 0:
                            DrawIconCentered(g, m_center, caprect);
                            break;
                        case 1:
                            DrawIconCentered(g, m_up, caprect);
                            break;
                        case 2:
                            DrawIconCentered(g, m_upright, caprect);
                            break;
                        case 3:
                            DrawIconCentered(g, m_right, caprect);
                            break;
                        case 4:
                            DrawIconCentered(g, m_downright, caprect);
                            break;
                        case 5:
                            DrawIconCentered(g, m_down, caprect);
                            break;
                        case 6:
                            DrawIconCentered(g, m_downleft, caprect);
                            break;
                        case 7:
                            DrawIconCentered(g, m_left, caprect);
                            break;
                        case 8:
                            DrawIconCentered(g, m_upleft, caprect);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike keyboard and mouse actions, hot keys have no simple-mode skip. The icon is looked
        /// up by Usage on every draw.
        /// </summary>
        private void DrawAction_HotKey(Graphics g, BraveRia.Schema.SD.Action action, Rectangle rect, bool selected)
        {
            DrawHighlightBackground(g, rect, selected, m_focused);
            Icon icon = HotKeys.GetHotKey(action.Usage).Icon;

            Rectangle caprect, timerect;
            GetRectangles(rect, out caprect, out timerect);

            DrawIconCentered(g, icon, caprect);
            if (ShowTime)
            {
                string time = FormatTime(action.Time + m_lasttime);
                if (selected && m_focused)
                    g.DrawString(time, TimeFont, SystemBrushes.HighlightText, timerect, StringFormat);
                else 
                    g.DrawString(time, TimeFont, SystemBrushes.WindowText, timerect, StringFormat);
            }
        }

        /// <summary>
        /// The value is divided by 1000 and shown with three decimals, so 1234 becomes 1.234, using
        /// the current culture's decimal separator.
        /// </summary>
        private static string FormatTime(uint time)
        {
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0:0.000}", time / 1000.0);
        }

        /// <summary>
        /// This draws the icon in the largest centred square. A 50×30 rectangle gives a 30×30
        /// square shifted right by 10.
        /// </summary>
        private static void DrawIconCentered(Graphics g, Icon icon, Rectangle rect)
        {
            Rectangle icrect;
            if (rect.Width > rect.Height)
            {
                float diffwidth = (rect.Width - rect.Height) / 2;
                icrect = new Rectangle(rect.Left + (int)Math.Round(diffwidth), rect.Top, rect.Height, rect.Height);
            }
            else if (rect.Height > rect.Width)
            {
                float diffwidth = (rect.Height - rect.Width) / 2;
                icrect = new Rectangle(rect.Left, rect.Top + (int)Math.Round(diffwidth), rect.Width, rect.Width);
            }
            else icrect = rect;
            g.DrawIcon(icon, icrect);
        }

        /// <summary>
        /// Bits 0–7 are read as a signed x step and bits 8–15 as a signed y step, where positive y
        /// is downward. Higher bits are ignored. For example, 0x00FF gives x = -1, y = 0, which is
        /// 7 (left), and 0x0101 gives x = 1, y = 1, which is 4 (down-right). The results are 0 for
        /// no movement, then 1–8 clockwise from up.
        /// </summary>
        private static int GetMouseDirection(uint value)
        {
            int x = (sbyte)(((int)value) & 0x00ff);
            int y = (sbyte)((((int)value) & 0xff00) >> 8);

            if (x > 0)
            {
                if (y > 0) return 4;
                if (y < 0) return 2;
                return 3;
            }
            if (x < 0)
            {
                if (y > 0) return 6;
                if (y < 0) return 8;
                return 7;
            }
            if (y > 0) return 5;
            if (y < 0) return 1;
            return 0;
        }

        /// <summary>
        /// The time strip takes the bottom of rect at full width, using the height of
        /// s_fontsizestring in TimeFont. The cap gets the rest, inset by Margin. For a 60×50 rect,
        /// a 14-pixel strip and Margin 2, the cap is 56×32 at (2,2) and the strip is 60×14 at the
        /// bottom. Without ShowTime the strip is empty.
        /// </summary>
        private void GetRectangles(Rectangle rect, out Rectangle cap, out Rectangle time)
        {
            if (ShowTime)
            {
                Size szfont = TextRenderer.MeasureText(s_fontsizestring, TimeFont);
                cap = new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height - szfont.Height);
                time = new Rectangle(rect.Left, rect.Bottom - szfont.Height, rect.Width, szfont.Height);
            }
            else
            {
                cap = new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height);
                time = new Rectangle();
            }
            cap.Inflate(-Margin, -Margin);
        }

        /// <summary>
        /// Unselected tiles get no background, so the control's own background shows through.
        /// </summary>
        private static void DrawHighlightBackground(Graphics g, Rectangle rect, bool selected, bool focused)
        {
            if (selected)
            {
                if (focused) g.FillRectangle(SystemBrushes.Highlight, rect);
                else g.FillRectangle(SystemBrushes.ButtonFace, rect);
            }
        }

        private Font m_namefont;
        private Font m_timefont;
        private PaintBox m_keypaint;
        private PaintBox m_moupaint;
        private Icon m_scrollup;
        private Icon m_scrolldown;
        private Icon m_center;
        private Icon m_up;
        private Icon m_upright;
        private Icon m_right;
        private Icon m_downright;
        private Icon m_down;
        private Icon m_downleft;
        private Icon m_left;
        private Icon m_upleft;

        private int m_capheight;
        private int m_margin;

        private bool m_macromode;
        private bool m_simplemode;
        private bool m_showtime;
        
        private static StringFormat s_fmt = new StringFormat(StringFormatFlags.NoClip);
        /// <summary>
        /// This resource string is only measured, never drawn. It fixes a uniform height for the
        /// time strip.
        /// </summary>
        private static string s_fontsizestring = Properties.Icons.SizeString;

        private bool m_focused;
        /// <summary>
        /// This is the sum of Time over the actions drawn since RestartDrawing. FormatTime treats
        /// it as thousandths.
        /// </summary>
        private uint m_lasttime;
    }

}
