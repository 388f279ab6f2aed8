using System;

namespace Zalvazo.Interfaces
{
    /// <summary>
    /// Interface to data provided to the device view after it is created.
    /// </summary>
    public interface IGetStreamData
    {
        /// <summary>
        /// Opens a stream to the file with the given name.
        /// </summary>
        System.IO.Stream OpenStream(string fileName);
    }

    /// <summary>
    /// Interface for User Control displayed in the main Profile Editor form.
    /// </summary>
    [CLSCompliant(false)]
    public interface IDeviceView : IProfileView
    {
        /// <summary>
        /// Initializes the device view.
        /// </summary>
        void Initialize(IGetStreamData resources);

        /// <summary>
        /// Sets the view ID.
        /// </summary>
        void SetId(string id);
    }
}
