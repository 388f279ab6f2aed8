using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using BraveRia.Schema.SD;
using Zalvazo.CustomArgs;
using Zalvazo.DeviceSeeds;

namespace Zalvazo.Interfaces
{
    /// <summary>
    /// Represents the main application view with its standard header functionality.
    /// </summary>
    [CLSCompliant(false)]
    public interface IApplicationView
    {
        /// <summary>
        /// Raised by the standard header buttons. Download, manual and contact events carry their
        /// own args types.
        /// </summary>
        event EventHandler Close_Clicked;
        event EventHandler Maximize_Clicked;
        event EventHandler Minimize_Clicked;
        event EventHandler ShowTips_Clicked;
        event DownloadProfilesEventHandler DownloadProfiles_Clicked;
        event DownloadSoftwareEventHandler DownloadSoftware_Clicked;
        event ViewManualEventHandler ViewManual_Clicked;
        event ContactUsEventHandler ContactUs_Clicked;
        event EventHandler ProgrammingVisible_Changed;

        /// <summary>
        /// Initializes the view with the given controller and profile.
        /// </summary>
        /// <param name="Controller">Controller to initialize the view with.</param>
        /// <param name="Profile">Profile to initialize the view with.</param>
        void Initialize(Controller Controller, Profile Profile);
        /// <summary>
        /// Releases any resources utilized by the view.
        /// </summary>
        void Uninitialize();
        string DriverVersionString { get; set; }
        string SoftwareVersionString { get; set; }
        /// <summary>
        /// Hosts the Windows Forms profile editor inside the WPF view.
        /// </summary>
        WindowsFormsHost ProfileEditor { get; }
        /// <summary>
        /// The seed and language lists are replaced as whole lists through their setters.
        /// </summary>
        List<Seed> SeedList { get; set; }
        List<CultureInfo> LanguageList { get; set; }

    }
}
