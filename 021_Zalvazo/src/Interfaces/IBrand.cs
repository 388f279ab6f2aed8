/*
 * Extends the application view with branding elements: two product images, a title, a name control
 * and a settings page.
 */
using System;
using System.Windows.Controls;

namespace Zalvazo.Interfaces
{
    [CLSCompliant(false)]
    public interface IBrand : IApplicationView
    {
        Image ProductImage1 { get; set; }
        Image ProductImage2 { get; set; }
        Label ProductTitle { get; set; }
        IWPFSettingsPage SettingsPage { get; set; }
        UserControl ProductName { get; set; }
    }
}
