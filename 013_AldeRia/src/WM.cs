namespace AldeRia
{
    /// <summary>
    /// Window message numbers.
    /// </summary>
    internal enum WM
    {
        ERASEBKGND = 0x0014,
    }
}
