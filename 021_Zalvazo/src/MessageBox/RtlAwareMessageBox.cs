/*
 * Shows Windows Forms message boxes and adds right-aligned, right-to-left reading options when the
 * owner control is set to right-to-left. With no control owner, the current UI culture decides
 * instead. The two shorthands pass no owner, so only the culture decides for them.
 */
using System.Windows.Forms;
using System.Globalization;

namespace Zalvazo.MessageBox
{
    public static class RtlAwareMessageBox
    {
        static public DialogResult Show(IWin32Window owner, string text, string caption, 
                                        MessageBoxButtons buttons, MessageBoxIcon icon,
                                        MessageBoxDefaultButton defaultButton, MessageBoxOptions options)
        {
            if (IsRightToLeft(owner))
            {
                options |= MessageBoxOptions.RightAlign | 
                           MessageBoxOptions.RtlReading;
            }

            return System.Windows.Forms.MessageBox.Show(owner, text, caption, buttons, icon, defaultButton, options);
        }

        /// <summary>
        /// A control owner decides by its own RightToLeft setting alone, and RightToLeft.Inherit
        /// counts as no.
        /// </summary>
        static private bool IsRightToLeft(IWin32Window owner)
        {
            var control = owner as Control;
            if (control != null)
                return control.RightToLeft == RightToLeft.Yes;

            return CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft;
        }


        /// <summary>
        /// OK button, question icon, first button as default and no extra options.
        /// </summary>
        static public DialogResult MessageBoxOK(string text, string caption)
        {
            return RtlAwareMessageBox.Show(null, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, 0);
        }

        static public DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons)
        {
            return RtlAwareMessageBox.Show(null, text, caption, buttons, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, 0);
        }
    }
}
