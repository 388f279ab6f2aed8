using System;

namespace AldeRia
{
    /// <summary>
    /// A serializable clipboard format for one recorded action.
    /// </summary>
    [Serializable]
    sealed internal class ActionClipboard
    {
        BraveRia.Schema.SD.Event.EnumDeviceType m_device;
        uint m_usage;
        uint m_page;
        uint m_value;
        uint m_time;

        /// <summary>
        /// Creates a clipboard item holding the fields of the given action.
        /// </summary>
        public ActionClipboard(BraveRia.Schema.SD.Action action)
        {
            m_device = action.DeviceType;
            m_usage = action.Usage;
            m_page = action.Page;
            m_value = action.Value;
            m_time = action.Time;
        }

        public BraveRia.Schema.SD.Event.EnumDeviceType Device { get { return m_device; } }
        public uint Usage { get { return m_usage; } }
        public uint Page { get { return m_page; } }
        public uint Value { get { return m_value; } }
        public uint Time { get { return m_time; } }
    }
}
