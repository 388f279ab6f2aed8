namespace AldeRia.Schema
{
    /// <summary>
    /// The editing state of an editor. ActionCommandEditor holds one that nothing reads or sets
    /// yet, so it has no values.
    /// </summary>
    internal enum State
    {
    }
}
