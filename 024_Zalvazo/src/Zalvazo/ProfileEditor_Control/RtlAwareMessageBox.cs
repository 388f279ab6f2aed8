using System.Windows.Forms;
using System.Globalization;

namespace Zalvazo.ProfileEditor_Control
{
    /// <summary>
    /// this class is responsible for handling RTL messagebox
    /// </summary>
    internal static class RtlAwareMessageBox
    {
        /// <summary>
        /// Displays a RTL message box in front of the specified object and with the specified text, caption, buttons, icon, and default button.
        /// </summary>
        /// <param name="owner">An implementation of System.Windows.Forms.IWin32Window that represents the top-level window that will own the modal dialog box.</param>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="caption">The text to display in the title bar of the message box.</param>
        /// <param name="buttons">One of the System.Windows.Forms.MessageBoxButtons values that specifies which buttons to display in the message box.</param>
        /// <param name="icon">One of the System.Windows.Forms.MessageBoxIcon values that specifies which icon to display in the message box.</param>
        /// <param name="defaultButton">One of the System.Windows.Forms.MessageBoxDefaultButton values that specifies the default button for the message box.</param>
        /// <returns>
        /// One of the System.Windows.Forms.DialogResult values.
        /// </returns>
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            // Options start empty, so a left-to-right owner gets a plain message box.
            MessageBoxOptions rtlOptions = 0;
            if (IsRightToLeft(owner))
            {
                // Both flags are needed. RightAlign moves the text to the right, and RtlReading
                // sets the right-to-left reading order.
                rtlOptions |= MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
            }
            return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton, rtlOptions);
        }

        /// <summary>
        /// Determines whether [is right to left] [the specified owner].
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <returns>
        /// true if yes else false
        /// </returns>
        private static bool IsRightToLeft(IWin32Window owner)
        {
            // A Control owner decides by its own RightToLeft. Only RightToLeft.Yes counts here, so
            // Inherit reads as left-to-right.
            Control ctlOwner = owner as Control;
            if (ctlOwner != null)
            {
                return (ctlOwner.RightToLeft == RightToLeft.Yes);
            }
            else
            {
                // With a null owner or a non-Control window, the current UI culture decides the
                // layout.
                return CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft;
            }
        }

        /// <summary>
        /// Messages the box OK.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="caption">The caption.</param>
        /// <returns></returns>
        public static DialogResult MessageBoxOK(string text, string caption)
        {
            // With no owner, the UI culture alone decides the direction. The icon is Question even
            // though only OK is offered.
            return RtlAwareMessageBox.Show(null, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Shows the message.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="buttons">The buttons.</param>
        /// <returns></returns>
        public static DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons)
        {
            return RtlAwareMessageBox.Show(null, text, caption, buttons, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

        }
    }
}
