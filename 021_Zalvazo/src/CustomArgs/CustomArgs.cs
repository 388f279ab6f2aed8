using System;
using BraveRia.Schema.SD;
using Zalvazo.DeviceSeeds;
using Zalvazo.Devices;

namespace Zalvazo.CustomArgs
{
    /// <summary>
    /// Arguments of the profile events (IProfileEvents) and of the application view's web events.
    /// </summary>
    public class NoArgs : EventArgs
    {
    }

    public class DeviceChangedArgs : EventArgs
    {
        private Device m_device;
        /// <summary>The device now shown; null when none is plugged in.</summary>
        public DeviceChangedArgs(Device device) { m_device = device; }
        public Device Device { get { return m_device; } }
    }

    [CLSCompliant(false)]
    public class SeedChangedArgs : EventArgs
    {
        private Seed m_seed;
        public SeedChangedArgs(Seed seed) { m_seed = seed; }
        public Seed Seed { get { return m_seed; } }
    }

    [CLSCompliant(false)]
    public class NewProfileDataArgs : EventArgs
    {
        private Profile m_profile;
        private Controller m_controller;
        /// <summary>
        /// Both values are kept exactly as given.
        /// </summary>
        public NewProfileDataArgs(Profile profile, Controller controller) { m_profile = profile; m_controller = controller; }
        public Profile Profile { get { return m_profile; } }
        public Controller Controller { get { return m_controller; } }
    }

    public class ControlDataChangeArgs : EventArgs
    {
        private object m_data;
        /// <summary>The changed node: a command list, shift, control button or controller.</summary>
        public ControlDataChangeArgs(object data) { m_data = data; }
        public object Data { get { return m_data; } }
    }

    public class ControlSelectionChangeArgs : EventArgs
    {
        private int m_index;
        public ControlSelectionChangeArgs(int index) { m_index = index; }
        public int Index { get { return m_index; } }
    }

    [CLSCompliant(false)]
    public class ShiftStateSelectionChangeArgs : EventArgs
    {
        private Shift m_shiftState;
        /// <summary>No shift state selected.</summary>
        public ShiftStateSelectionChangeArgs() { }
        /// <summary>
        /// Without a shift state, ShiftState stays null.
        /// </summary>
        public ShiftStateSelectionChangeArgs(Shift shiftState) { m_shiftState = shiftState; }
        public Shift ShiftState { get { return m_shiftState; } }
    }

    /// <summary>
    /// Carries nothing; the event itself is the news.
    /// </summary>
    public class ShiftStateAddedArgs : EventArgs
    {
    }

    public class ShiftStateDeletedArgs : EventArgs
    {
    }

    public class ShiftStateDataChangeArgs : EventArgs
    {
    }

    /// <summary>
    /// Carries nothing; the event itself is the news.
    /// </summary>
    public class BrandingChanged : EventArgs
    {
    }

    public class ToolStripVisibleArgs : EventArgs
    {
        private bool m_visible;
        public ToolStripVisibleArgs(bool visible) { m_visible = visible; }
        public bool Visible { get { return m_visible; } }
    }

    public class ProfileButtonActivatedChanged : EventArgs
    {
        private bool m_activated;
        public ProfileButtonActivatedChanged(bool activated) { m_activated = activated; }
        public bool Activated { get { return m_activated; } }
    }

    public class ViewButtonActivatedChanged : EventArgs
    {
        private bool m_activated;
        public ViewButtonActivatedChanged(bool activated) { m_activated = activated; }
        public bool Activated { get { return m_activated; } }
    }

    public class SetViewByIdArgs : EventArgs
    {
        private string m_id;
        public SetViewByIdArgs(string id) { m_id = id; }
        public string Id { get { return m_id; } }
    }

    [CLSCompliant(false)]
    public class HidDeviceOpenedArgs : EventArgs
    {
        /// <summary>
        /// Holds the reader that was opened. The closed args carry only its link name, which
        /// receivers match against this reader.
        /// </summary>
        private HidDeviceReader m_hidDevice;
        public HidDeviceOpenedArgs(HidDeviceReader hidDevice) { m_hidDevice = hidDevice; }
        public HidDeviceReader HidDevice { get { return m_hidDevice; } }
    }

    public class HidDeviceClosedArgs : EventArgs
    {
        private string m_linkName;
        public HidDeviceClosedArgs(string linkName) { m_linkName = linkName; }
        public string LinkName { get { return m_linkName; } }
    }

    /// <summary>
    /// The web events carry the page to open; a null url lets the receiver use its own default.
    /// </summary>
    public class ContactUsArgs : EventArgs
    {
        private string m_url;
        /// <summary>
        /// Leaves url null, so the receiver uses its own page.
        /// </summary>
        public ContactUsArgs() { }
        public ContactUsArgs(string url) { m_url = url; }
        public string url { get { return m_url; } }
    }

    public class DownloadProfilesArgs : EventArgs
    {
        private string m_url;
        public DownloadProfilesArgs() { }
        /// <summary>
        /// No constructor sets m_url, so this is always null and the receiver's default page is
        /// used.
        /// </summary>
        public string url { get { return m_url; } }
    }

    public class DownloadSoftwareArgs : EventArgs
    {
        private string m_url;
        public DownloadSoftwareArgs() { }
        public DownloadSoftwareArgs(string url) { m_url = url; }
        public string url { get { return m_url; } }
    }

    public class ViewManualArgs : EventArgs
    {
        private string m_url;
        private string m_htmlFile;
        /// <summary>The manual's web page and the local copy to fall back on.</summary>
        public ViewManualArgs(string url, string htmlFile) { m_url = url; m_htmlFile = htmlFile; }
        /// <summary>
        /// The property names are lower case, and callers use them as spelled.
        /// </summary>
        public string url { get { return m_url; } }
        public string htmlFile { get { return m_htmlFile; } }
    }
}
