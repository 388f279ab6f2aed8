using System.IO;

namespace BraveRia
{
    // ////////////////////////// WritePr0 //////////////////////////

    /// <summary>
    /// Represents the writing of the PR0 format.
    /// <para>
    /// Each record is written as
    /// <code>
    ///     [<i>(tag)</i> <i>(key=value)</i> ... <i>(key=value)</i>
    /// </code>
    /// followed by its child records, and is closed with '<code>]</code>'.
    /// Every record after the first starts on a new line, indented by two
    /// spaces for each level of nesting.
    /// </para>
    /// <para>
    /// A tag, key or value that contains whitespace, '<code>[</code>',
    /// '<code>]</code>' or '<code>=</code>' is put in single quotes, and
    /// single quotes inside it are written as '<code>\'</code>'.
    /// An empty string is written as '<code>''</code>'.
    /// A blob value is written as '<code>=&lt;</code>', its length, a space
    /// and its content.
    /// </para>
    /// </summary>
    public partial class WritePr0
    {
        #region Member Methods

        /// <summary>
        /// Make PR0 file or a stream flat file.
        /// <para>
        /// We check for characters that might be unpleasent when
        /// parsed in PR0 format.
        /// Characters like <code>[]=\s</code>.
        /// </para>
        /// </summary>
        /// <param name="root">The node to write together with its children.</param>
        /// <param name="sw">The writer to write to.</param>
        public void Write(Base root, StreamWriter sw)
        {
            // A null root or writer writes nothing and leaves the stream untouched; the cast makes
            // the null test a reference test even if Base overloads ==.
            if (null != (object)root && null != sw)
            {
                // Per-call state is reset here so the same instance can write several trees; the
                // first record then gets no leading newline and no indentation.
                this.sw = sw;
                firstLine = true;
                indent = 0;
                WriteRecord (root);
                // Flushed so the caller sees the whole tree, while the writer itself stays open.
                sw.Flush();
                this.sw = null;
            }
        }

        /// <summary>
        /// Same as Write(root, sw) with the arguments swapped.
        /// </summary>
        public void Write(StreamWriter sw, Base root)
        {
            Write(root, sw);
        }

        #endregion
    }
}
