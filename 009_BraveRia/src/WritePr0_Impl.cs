/*
 * Serialises a tree of Base nodes as PR0 text through the fields sw, firstLine and indent, which
 * the public Write sets before the walk. WriteRecord(Base) writes a node's opening via the string
 * overload and recurses into its children. It then closes the record with ']'. The string overload
 * raises indent, and the node overload lowers it again once the children are written.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BraveRia
{
    public partial class WritePr0
    {

        #region Member Fields

        private StreamWriter sw;
        /// <summary>
        /// True only until the first record is written, so the output never starts with a line
        /// break.
        /// </summary>
        private bool firstLine;
        private int indent;

        #endregion

        #region Member Methods

        /// <summary>
        /// Checks for the nasty characters that need quoting.
        /// <para>
        /// Nasty characters are whitespace, brackets and '='.
        /// </para>
        /// </summary>
        /// <param name="stri">A possibly empty string, expecting a key or value.</param>
        /// <returns>True if stri contains a nasty character.</returns>
        static private bool ContainsDodgyChars(string stri)
        {
            char[] c = stri.ToCharArray();
            for (int i = 0; i < c.Length; ++i)
            {
                if (' ' == c[i] || '\t' == c[i] || '\r' == c[i] || '\n' == c[i] || '[' == c[i]
                    || ']' == c[i] || '=' == c[i])
                {
                    return true;
                }
            }
            return false;
        }

        static private string Prepare(string str)
        {
            // Both null and empty strings are written as ''.
            if (!String.IsNullOrEmpty(str))
            {
                string result = str;
                if (ContainsDodgyChars(result))
                {
                    // For the input x y\ nothing is replaced, and the result ends in a backslash,
                    // so it becomes x y\\ and then 'x y\\'.
                    result = result.Replace("'", "\\'");
                    if (result.LastIndexOf('\\') == (result.Length - 1))
                    {
                        result += '\\';
                    }
                    result = '\'' + result + '\'';
                }
                return result;
            }
            return "''";
        }

        private void WriteRecord(Base node)
        {
            // A node with Save false is skipped together with all of its children.
            if (node.Save)
            {
                WriteRecord (node.Tag, node.GetAttributes(PersistAttributes.Flag.Save, false));
                foreach (Base n in node)
                {   // indent incremented here
                    WriteRecord (n);    // recurse to children.
                }
                // Undoes the increment made when the record was opened, so siblings share the same
                // indentation.
                --indent;
                sw.Write("]");
            }
        }

        private void WriteRecord(string element, IAttributesMap attributes)
        {
            string space = "";
            for (int i=0; i<indent; ++i)
            {
                space += "  ";  // alignment of PR0 format
            }
            // Raised before the children are written; children of a root at 0 get two spaces.
            ++indent;
            if (firstLine)
            {
                firstLine = false;
                sw.Write ('[' + Prepare (element));
            }
            else
            {
                sw.Write ("\r\n" + space + '[' + Prepare (element));
            }
            // An attribute keyed by the tag itself is written first, directly after the tag, as
            // tag=value.
            if (attributes.ContainsKey(element))
            {
                WriteAttribute (attributes[element]);
            }
            foreach (KeyValuePair<string, IAttributeString> kv in attributes)
            {
                if (kv.Key != element)
                {
                    sw.Write (" " + Prepare (kv.Key));  // element's prepared as tag earlier.
                    WriteAttribute (kv.Value);
                }
            }
        }

        private void WriteAttribute(IAttributeString attribute)
        {
            sw.Write ('=');
            if (attribute.IsBlob)
            {
                sw.Write ('<');
                // A blob carries its length, so its content is written raw and never quoted.
                sw.Write(attribute.Length.ToString());
                sw.Write(' ');
                sw.Write(attribute.String);
            }
            else
            {
                sw.Write (Prepare (attribute.String));
            }
        }

        #endregion
    }
}
