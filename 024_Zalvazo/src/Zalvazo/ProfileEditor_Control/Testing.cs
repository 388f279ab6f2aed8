/*
 * Shows an input test log: keys pressed in the TestRTB box, and mouse button messages from a
 * low-level mouse hook, are appended as words. Presses are black, key auto-repeats blue and
 * releases light gray. The Testing form installs the hook when it becomes the active window and
 * removes it on deactivation and on close. It keeps moving focus back to the log box so key
 * messages reach it. TestRTB keeps a snapshot of its own RTF and rebuilds from it on each append.
 * ViewOnlyRichTextBox, the base of both text boxes, drops cursor and hit-test messages.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Zalvazo.Helpers;
using Zalvazo.WindowsHook;

namespace Zalvazo.ProfileEditor_Control
{
    public partial class Testing : Form
    {
        /// <summary>
        /// Create blank testing window and set window specifics.
        /// </summary>
        public Testing()
        {
            InitializeComponent();
            // Tying Install and Uninstall to Activated and Deactivate means mouse clicks are only
            // logged while this form is the active window.
            Activated += Testing_Activated;
            Deactivate += Testing_Deactivate;

            // Each localized string falls back to the designer text when the lookup returns null,
            // so a missing translation leaves the default caption rather than a blank one.
            this.Text = Pr0fileEditorForms.Localize.TestTitle ?? this.Text;
            lTestMode.Text = Pr0fileEditorForms.Localize.TestHighlight ?? lTestMode.Text;
            bClose.Text = Pr0fileEditorForms.Localize.OK ?? bClose.Text;
            Clear.Text = Pr0fileEditorForms.Localize.Clear ?? Clear.Text;

            // sTestRtf names an RTF resource; when it is null or empty, RTBInfo keeps its designer
            // text and the form keeps its designer size.
            string sTestRtf = Pr0fileEditorForms.Localize.TestRTF;

            if (!string.IsNullOrEmpty(sTestRtf))
            {
                // The stream is opened from the assembly that defines the Localize type, so the
                // RTF must be embedded there; a null stream skips both loading and resizing.
                Stream sInfoRtf = GeneralHelpers.OpenAssemblyStream(sTestRtf, Assembly.GetAssembly(new Pr0fileEditorForms.Localize().GetType()));
                if (sInfoRtf != null)
                {
                    RTBInfo.LoadFile(sInfoRtf, RichTextBoxStreamType.RichText);
                    // The form grows by however much the loaded text's preferred size exceeds
                    // RTBInfo's client area; a preferred height of 120 against a client height of
                    // 84 adds 36 pixels to the form height.
                    int NewHeight = this.Height + (RTBInfo.PreferredSize.Height - RTBInfo.ClientSize.Height);
                    int NewWidth = this.Width + (RTBInfo.PreferredSize.Width - RTBInfo.ClientSize.Width);
                    // dif is the width the window frame adds beyond the client area, read before
                    // any resize.
                    int dif = this.Width - ClientSize.Width;
                    // Keeps the window at least as wide as the heading label needs, so its text is
                    // not clipped.
                    if (lTestMode.PreferredWidth > NewWidth) NewWidth = lTestMode.PreferredWidth;
                    this.Height = NewHeight;
                    // The frame width is added twice on top of the computed width; NewWidth 420
                    // with an 8-pixel frame gives a form width of 436.
                    this.Width = NewWidth + (dif * 2);
                }
            }
            // One hook object is created here and reused by every Install and Uninstall call;
            // WH_MOUSE_LL sees mouse messages system-wide, so clicks outside this window are
            // logged too while it is active.
            mouseHook = new Hook(HookType.WH_MOUSE_LL, HookScope.GLOBAL_INC_SYSTEM);
            mouseHook.HookInvoked += new EventHandler<HookEventArgs>(mouseHook_HookInvoked);
        }

        private void Testing_Activated(object sender, EventArgs e)
        {
            // Focus moves to the log box on each activation, so the first key pressed after
            // switching back is captured.
            mouseHook.Install();
            FocusTextBox(sender, e);
            Debug.Print("Active");
        }

        private void Testing_Deactivate(object sender, EventArgs e)
        {
            mouseHook.Uninstall();
            Debug.Print("UnActive");
        }

        /// <summary>
        /// Hooks mouse events and adds appropriate UI text.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void mouseHook_HookInvoked(object sender, HookEventArgs e)
        {
            // wParam carries the mouse message number; only down and up messages for the left,
            // right and middle buttons produce text, and moves, wheel turns and any other message
            // give no output.
            if (e == null) return;
            switch (e.wParam.ToUInt32())
            {
                case HookEvents.WM_LBUTTONDOWN:
                    tbTest.AddString(Pr0fileEditorForms.Localize.MouseLeftButtonDown + " ", Color.Black);
                    break;
                case HookEvents.WM_LBUTTONUP:
                    tbTest.AddString(Pr0fileEditorForms.Localize.MouseLeftButtonUp + " ", Color.LightGray);
                    break;
                case HookEvents.WM_RBUTTONDOWN:
                    tbTest.AddString(Pr0fileEditorForms.Localize.MouseRightButtonDown + " ", Color.Black);
                    break;
                case HookEvents.WM_RBUTTONUP:
                    tbTest.AddString(Pr0fileEditorForms.Localize.MouseRightButtonUp + " ", Color.LightGray);
                    break;
                case HookEvents.WM_MBUTTONDOWN:
                    tbTest.AddString(Pr0fileEditorForms.Localize.MouseMiddleButtonDown + " ", Color.Black);
                    break;
                case HookEvents.WM_MBUTTONUP:
                    tbTest.AddString(Pr0fileEditorForms.Localize.MouseMiddleButtonUp + " ", Color.LightGray);
                    break;
            }
        }


        /// <summary>
        /// The EventHandler signature lets the designer attach this directly to the buttons'
        /// MouseLeave; giving focus back to tbTest keeps keyboard input going to its ProcessCmdKey
        /// rather than to a button.
        /// </summary>
        private void FocusTextBox(object sender, System.EventArgs e)
        {
            tbTest.Focus();
        }

        private void bClose_Click(object sender, EventArgs e)
        {
            // The hook is removed before Close, so no more mouse messages are written to a form
            // that is closing.
            mouseHook.Uninstall();
            Close();
        }

        private void Clear_Click(object sender, EventArgs e)
        {
            // Clearing empties tbTest. Its OnTextChanged then sees blank text and takes a new
            // snapshot from the empty box, so later AddString calls start from the cleared content
            // and do not bring back the old log.
            FocusTextBox(sender, e);
            tbTest.Clear();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            // Moving the pointer over the form pulls focus back to the log box.
            FocusTextBox(this, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null) )
            {
                components.Dispose();
            }
            // The hook is disposed whether disposing is true or false, unlike the designer
            // components above it.
            mouseHook.Dispose();
            base.Dispose(disposing);
        }
    }

    class ViewOnlyRichTextBox : RichTextBox
    {
        const int WM_SETFOCUS = 0x0007;
        const int WM_KILLFOCUS = 0x0008;
        const int WM_SETCURSOR = 0x0020;
        const int WM_NCHITTEST = 0x0084;

        /// <summary>
        /// WM_SETCURSOR and WM_NCHITTEST return without calling the base procedure, so the box
        /// never sets its own cursor or answers hit tests; every other message goes through
        /// normally.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_SETCURSOR:
                    break;
                case WM_NCHITTEST:
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }
    }

    class TestRTB : ViewOnlyRichTextBox
    {
        const int WM_KEYDOWN = 0x0100;
        const int WM_KEYUP = 0x0101;
        const int WM_SYSKEYDOWN = 0x0104;
        const int WM_SYSKEYUP = 0x0105;
        const int WM_MOUSEWHEEL = 0x020A;
        const int WM_MBUTTONUP = 0x0208;
        const int WM_MBUTTONDOWN = 0x0207;
        const int MK_LBUTTON = 0x0001;
        const int MK_RBUTTON = 0x0002;
        const int MK_MBUTTON = 0x0010;

        /// <summary>
        /// Last RTF produced by AddString or captured by OnTextChanged; every append restores the
        /// box to this before adding text.
        /// </summary>
        string textForRtb;

        /// <summary>
        /// Creates the test textbox.
        /// </summary>
        public TestRTB() : base()
        {
            // Constant vertical scroll bar so it doesn't flicker when textbox expands.
            ScrollBars = RichTextBoxScrollBars.ForcedVertical;
            // The first snapshot is the empty box's RTF, so the first AddString starts from a
            // blank document.
            textForRtb = Rtf;
        }

        /// <summary>
        /// Intercepts key presses over the textbox.
        /// </summary>
        /// <param name="e">Arguments.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // KeyCode has the modifier bits removed, so Ctrl+A logs as "A"; each entry ends with a
            // space that separates it from the next.
            AddString(KeyToPrintableString(e.KeyCode) + " ", Color.Black);
        }

        private void KeyRepeat(KeyEventArgs e)
        {
            // Auto-repeat entries are blue, so a held key can be told apart from new presses.
            AddString(KeyToPrintableString(e.KeyCode) + " ", Color.Blue);
        }

        /// <summary>
        /// Intercepts key releases over the textbox.
        /// </summary>
        /// <param name="e">Arguments.</param>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            AddString(KeyToPrintableString(e.KeyCode) + " ", Color.LightGray);
        }


        /// <summary>
        /// Adds given text to end of contents of textbox colour chosen.
        /// </summary>
        /// <param name="text">String to add.</param>
        /// <param name="colour">Colour of string.</param>
        public void AddString(String text, Color colour)
        {
            // Restoring the snapshot first discards anything that reached the box by another
            // route; the RTF after AppendText, including this entry, becomes the new snapshot.
            Rtf = textForRtb;
            SelectionColor = colour;
            AppendText(text);
            textForRtb = Rtf;
        }

        /// <summary>
        /// Used to check rtf does not go beyond string length (length check at least).
        /// </summary>
        /// <param name="e">Arguments.</param>
        protected override void OnTextChanged(EventArgs e)
        {
            // Probably not necessary.
            base.OnTextChanged(e);
            // If text is blank then copy to RTF so 'canned' title shows
            if (string.IsNullOrEmpty(Text) || string.IsNullOrEmpty(textForRtb)) textForRtb = Rtf;
            // If RTF is less than 'canned' title, then reset
            if (Rtf.Length < textForRtb.Length) Rtf = textForRtb;
        }

        /// <summary>
        /// Used to intercept buttons etc pressed in window.
        /// </summary>
        /// <param name="m">Arguments.</param>
        /// <param name="keyData">Keys pressed.</param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message m, Keys keyData)
        {
            // Double check we have a key press event
            switch (m.Msg)
            {
                // Key down
                case WM_KEYDOWN:
                // Bit 30 of lParam holds the previous key state and is set when the key was
                // already down; holding A therefore logs one black A, then blue A entries.
                case WM_SYSKEYDOWN:
                    // Previous key state bit set means this is an auto-repeat.
                    if ((((int)m.LParam & 0x40000000) > 0))
                    {
                        KeyRepeat(new KeyEventArgs(keyData));
                    }
                    else
                    {
                        OnKeyDown(new KeyEventArgs(keyData));
                    }
                    break;
                // Key up
                case WM_KEYUP:
                case WM_SYSKEYUP:
                    OnKeyUp(new KeyEventArgs(keyData));
                    break;
            }
            // Returning true for every message marks it as handled, so keys such as Tab, arrows
            // and Enter do not act on the box or the form, and the key is not logged a second time
            // by normal dispatch.
            return true;    // ! Very important - suppress other stuff ('canned' string on second row) !
        }

        /// <summary>
        /// Intercept messages under window handle.
        /// Used for wheel roller messages.
        /// </summary>
        /// <param name="m">Message.</param>
        protected override void WndProc(ref Message m)
        {
            // The base procedure runs first; wheel messages are logged only after the box has
            // handled them.
            base.WndProc(ref m);
            switch (m.Msg)
            {
                case WM_MOUSEWHEEL:
                    // The high word of WParam is the signed wheel delta, and the signed shift
                    // keeps its sign: 0x00780000 gives 120 and 0xFF880000 gives -120. Every value
                    // reaches the default branch, where a positive delta logs wheel up and zero or
                    // a negative delta logs wheel down.
                    int button = unchecked((int)m.WParam.ToInt64()) >> 16;
                    switch (button)
                    {
                        case (MK_LBUTTON):
                        case (MK_RBUTTON):
                        case (MK_MBUTTON):
                        default:
                            if (button > 0) AddString(Pr0fileEditorForms.Localize.MouseWheelUp + " ", Color.Black);
                            else AddString(Pr0fileEditorForms.Localize.MouseWheelDown + " ", Color.Black);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Converts key presses/buttons into printable text.
        /// </summary>
        /// <param name="key">Key (Keys) to convert to printable string.</param>
        /// <returns></returns>
        public static string KeyToPrintableString(Keys key)
        {
            // Starts from the enum name, so keys without a case below print under that name:
            // Keys.F5 gives "F5", while Keys.D7 becomes "7".
            string sKey = key.ToString();
            switch (key)
            {
                case Keys.D0: sKey = "0";
                    break;
                case Keys.D1: sKey = "1";
                    break;
                case Keys.D2: sKey = "2";
                    break;
                case Keys.D3: sKey = "3";
                    break;
                case Keys.D4: sKey = "4";
                    break;
                case Keys.D5: sKey = "5";
                    break;
                case Keys.D6: sKey = "6";
                    break;
                case Keys.D7: sKey = "7";
                    break;
                case Keys.D8: sKey = "8";
                    break;
                case Keys.D9: sKey = "9";
                    break;
                case Keys.OemPipe: sKey = @"\";
                    break;
                case Keys.OemCloseBrackets: sKey = " ]";
                    break;
                case Keys.Oemcomma: sKey = ",";
                    break;
                case Keys.OemMinus: sKey = "-";
                    break;
                case Keys.OemOpenBrackets: sKey = "[ ";
                    break;
                case Keys.Oemplus: sKey = "+";
                    break;
                case Keys.OemQuestion: sKey = "/";
                    break;
                case Keys.OemQuotes: sKey = "#";
                    break;
                case Keys.OemSemicolon: sKey = ";";
                    break;
                case Keys.Oem8: sKey = "`";
                    break;
                // Numeric keypad operators use localized names, and an empty string when the
                // resource is missing.
                case Keys.Divide: sKey = Pr0fileEditorForms.Localize.NumDivide ?? "";
                    break;
                case Keys.Multiply: sKey = Pr0fileEditorForms.Localize.NumMult ?? "";
                    break;
                case Keys.Subtract: sKey = Pr0fileEditorForms.Localize.NumSub ?? "";
                    break;
                case Keys.Add: sKey = Pr0fileEditorForms.Localize.NumPlus ?? "";
                    break;
                case Keys.OemPeriod: sKey = ".";
                    break;
                case Keys.Oemtilde: sKey = "'";
                    break;
            }
            return sKey;
        }
    }
}
