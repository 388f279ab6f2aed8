namespace AldeRia
{
    /// <summary>
    /// HID usage numbers.
    /// </summary>
    internal static class HIDUsage
    {
        /// <summary>
        /// Keyboard page (7) usages of the modifier keys.
        /// </summary>
        internal enum KBD : uint
        {
            LEFTCONTROL = 224,
            LEFTSHIFT = 225,
            RIGHTCONTROL = 228,
            RIGHTSHIFT = 229,
        }
    }
}
