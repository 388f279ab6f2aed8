namespace Zalvazo.Devices
{
    /// <summary>
    /// Resolution of a control's value, in bits
    /// </summary>
    public enum Resolution
    {
        Bits1 = 1,
        Bits2 = 2,
        Bits3 = 3,
        Bits4 = 4,
        Bits5 = 5,
        Bits6 = 6,
        Bits7 = 7,
        Bits8 = 8,
        Bits9 = 9,
        Bits10 = 10,
        Bits11 = 11,
        Bits12 = 12,
        Bits13 = 13,
        Bits14 = 14,
        Bits15 = 15,
        Bits16 = 16
    }

    /// <summary>
    /// HID usages of the generic desktop page that need special handling
    /// </summary>
    public enum Usages : ushort
    {
        Hat = 0x39
    }
}
