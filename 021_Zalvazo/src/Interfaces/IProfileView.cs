using System;
using BraveRia.Schema.SD;

namespace Zalvazo.Interfaces
{
    /// <summary>
    /// Represents the interface for a profile programming view.
    /// </summary>
    [CLSCompliant(false)]
    public interface IProfileView
    {
        /// <summary>
        /// Initializes the profile data.
        /// </summary>
        void InitData(Profile profile, Controller controller);

        /// <summary>
        /// Gets/sets the name of the view.
        /// </summary>
        string ViewName { get; set; }
        /// <summary>
        /// Icon, size and colour use System.Drawing types, the same types Windows Forms controls
        /// use.
        /// </summary>
        System.Drawing.Icon ViewIcon { get; set; }
        System.Drawing.Size Size { get; set; }
        System.Drawing.Color BackColor { get; set; }
        /// <summary>
        /// Redraws the view.
        /// </summary>
        void Invalidate();
        void Close();
        bool Visible { get; set; }
        /// <summary>
        /// Gets the view ID string.
        /// </summary>
        string Id { get; }
    }
}
