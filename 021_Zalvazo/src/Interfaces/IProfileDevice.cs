using System;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Zalvazo.Devices;
using BraveRia.Schema.SD;

namespace Zalvazo.Interfaces
{
    /// <summary>
    /// Represents the interface for a custom profile programming device.
    /// </summary>
    [CLSCompliant(false)]
    public interface IProfileDevice
    {
        /// <summary>
        /// Gets the profile views for this device.
        /// </summary>
        System.Collections.ObjectModel.ReadOnlyCollection<IProfileView> Views();

        /// <summary>
        /// Gets the profile views for the device, for the given skin.
        /// </summary>
        System.Collections.ObjectModel.ReadOnlyCollection<IProfileView> Views(string skinId);

        /// <summary>
        /// Gets the application view for this device.
        /// </summary>
        IApplicationView ApplicationView(string skinId);
    }
}
