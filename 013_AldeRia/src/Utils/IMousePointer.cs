namespace AldeRia.Utils
{
    /// <summary>
    /// The mouse speed settings that MouseSlider edits: the X and Y sensitivities within
    /// XMin..XMax and the position of the middle handle between them.
    /// </summary>
    public interface IMousePointer
    {
        uint XMin { get; }
        uint XMax { get; }
        uint XSensitivity { get; set; }
        uint YSensitivity { get; set; }
        int MiddleHandlePosition { get; set; }
    }
}
