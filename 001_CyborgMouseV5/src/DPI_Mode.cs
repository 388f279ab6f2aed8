/*
 * Declares the DPI mode choices: None plus four numbered modes.
 */
namespace CyborgMouse_V5
{
    using Pr0fileEditorForms;
    using System.Windows;
    using System.Windows.Controls;

    public enum DPI_Mode
    {
        /// <summary>
        /// None is the first member, so it is the enum's zero default.
        /// </summary>
        None,
        Mode1,
        Mode2,
        Mode3,
        Mode4
    }
}
