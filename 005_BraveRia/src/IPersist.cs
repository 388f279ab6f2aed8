namespace BraveRia
{
    /// <summary>
    /// Interface implemented by all tag nodes
    /// </summary>
    public interface IPersist
    {
        /// <summary>
        /// Persist a node
        /// </summary>
        /// <param name="stream">XML stream to persist</param>
        void Persist(Base node, IPersistAttributes stream, IMsgSink msgSink);
    }
}
