using System;
using System.Text;
using System.Globalization;

namespace BraveRia
{
    /// <summary>
    /// Interface for classes that manage persistence of attributes for TORVAVO trees
    /// </summary>
    public interface IPersistAttributes
    {
        /// <summary>
        /// true if reading
        /// </summary>
        bool IsReading { get; }

        /// <summary>
        /// true if writing
        /// </summary>
        bool IsWriting { get; }

        /// <summary>
        /// true if skipping default values
        /// </summary>
        bool SkipDefaults { get; }

        /// <summary>
        /// true if writing default values
        /// </summary>
        bool WriteDefaults { get; }

        /// <summary>
        /// Message sink
        /// </summary>
        IMsgSink MsgSink
        {
            set;
            get;
        }

        /// <summary>
        /// Node currently being modified
        /// </summary>
        Base CurNode
        {
            get;
        }

        /// <summary>
        /// Set the attributes for the current node
        /// </summary>
        /// <param name="curNode">current node to be modified</param>
        /// <param name="attributes">attribute map</param>
        void Persist(Base curNode, ref IAttributesMap attributes);

        /// <summary>
        /// Persist a named boolean
        /// </summary>
        /// <param name="curNode">Current node to modify</param>
        /// <param name="name">name of attribute</param>
        /// <param name="value">output value if reading, input if writing</param>
        /// <param name="defaultValue">default value of the attribute</param>
        void Persist(Base curNode, string name, ref bool value, bool defaultValue);

        /// <summary>
        /// Persist a named 32 bit unsigned integer
        /// </summary>
        /// <param name="curNode">Current node to modify</param>
        /// <param name="name">name of attribute</param>
        /// <param name="value">output value if reading, input if writing</param>
        /// <param name="defaultValue">default value of the attribute</param>
        void Persist(Base curNode, string name, ref uint value, uint defaultValue);

        /// <summary>
        /// Persist a uint transported in decimal
        /// </summary>
        /// <remarks>
        /// Givent that decimal is a terrible format for UINT32,
        /// this should have no currency when it is wholesale redesigned.
        /// </remarks>
        /// <param name="curNode">Current node to modify</param>
        /// <param name="name">name of attribute</param>
        /// <param name="value">output value if reading, input if writing</param>
        /// <param name="defaultValue">default value of the attribute</param>
        void PersistDecimal(Base curNode, string name, ref uint value, uint defaultValue);

        /// <summary>
        /// Persist a named 32 bit integer
        /// </summary>
        /// <param name="curNode">Current node to modify</param>
        /// <param name="name">name of attribute</param>
        /// <param name="value">output value if reading, input if writing</param>
        /// <param name="defaultValue">default value of the attribute</param>
        void Persist(Base curNode, string name, ref int value, int defaultValue);

        /// <summary>
        /// Persist a named string
        /// </summary>
        /// <param name="curNode">Current node to modify</param>
        /// <param name="name">name of attribute</param>
        /// <param name="value">output value if reading, input if writing</param>
        /// <param name="defaultValue">default value of the attribute</param>
        void Persist(Base curNode, string name, ref string value, string defaultValue);

        /// <summary>
        /// Persist a string containing binary (or mixed) content
        /// </summary>
        /// <param name="curNode">Current node to modify</param>
        /// <param name="name">name of attribute</param>
        /// <param name="value">output value if reading, input if writing</param>
        void PersistBlob(Base curNode, string name, ref string value);

        /// <summary>
        /// Persist a named GUID
        /// </summary>
        /// <param name="curNode">Current node to modify</param>
        /// <param name="name">name of attribute</param>
        /// <param name="value">output value if reading, input if writing</param>
        /// <param name="defaultValue">default value of the attribute</param>
        void Persist(Base curNode, string name, ref Guid value, Guid defaultValue);

        /// <summary>
        /// Persist an attribute with an enumerated range of valid values
        /// </summary>
        /// <param name="curNode">Current node to modify</param>
        /// <param name="name">name of attribute</param>
        /// <param name="validValues">list of known 32 bit value, string pairs</param>
        /// <param name="value">output value if reading, input if writing</param>
        /// <param name="defaultValue">default value of the attribute</param>
        void Persist(Base curNode,
            string name,
            IValidUInt32StringPairs validValues,
            ref uint value,
            uint defaultValue);


    }

    /// <summary>
    /// Manage persistence of node attributes
    /// </summary>
    public class PersistAttributes : IPersistAttributes
    {
        /// <summary>
        /// Mode
        /// </summary>
        public enum Flag
        {
            /// <summary>
            /// reading (from XML to TORVAVO)
            /// </summary>
            Reading = 0x00000000,

            /// <summary>
            /// writing with default values
            /// </summary>
            WriteDefaults = 0x00000001,

            /// <summary>
            /// writing, skipping default values
            /// </summary>
            SkipDefaults = 0x00000002,

            /// <summary>
            /// writing as saved in a file: the defaults are skipped
            /// </summary>
            Save = SkipDefaults
        };

        /// <summary>
        /// Holds exactly one Flag value, never a combination, so IsReading, SkipDefaults and
        /// WriteDefaults are each a plain equality test and at most one of them is true.
        /// </summary>
        private Flag m_flags;

        private IAttributesMap m_attributes;

        private bool m_throwExceptions;

        private IMsgSink m_msgSink;

        private Base m_curNode;

        /// <summary>
        /// true if in reading / TORVAVO to XML mode
        /// </summary>
        public bool Reading
        {
            get
            {
                return Flag.Reading == m_flags;
            }
            set
            {
                // Setting false always selects SkipDefaults; there is no way through this setter
                // to get WriteDefaults, which only the writing constructor can set.
                m_flags = (value ? Flag.Reading : Flag.SkipDefaults);
            }
        }

        /// <summary>
        /// Constructor for reading (TORVAVO to XML)
        /// </summary>
        /// <param name="attributes">attributes to read from</param>
        /// <param name="throwExceptions">throw exceptions if true</param>
        public PersistAttributes(IAttributesMap attributes, bool throwExceptions)
        {
            if (null == attributes)
            {
                throw new ArgumentNullException("attributes");
            }
            m_throwExceptions = throwExceptions;
            m_attributes = attributes;
            // Reading is the zero value, so this is also what a default Flag means; the supplied
            // map is read directly and never replaced while reading.
            m_flags = Flag.Reading;
        }

        /// <summary>
        /// Constructor for writing (XML to TORVAVO)
        /// </summary>
        /// <param name="flag">defines whether to write all values or skip defaults</param>
        /// <param name="throwExceptions">throw exceptions if true</param>
        public PersistAttributes(Flag flag, bool throwExceptions)
        {
            m_throwExceptions = throwExceptions;
            m_flags = flag;
            // Writing starts from an empty map that the Persist overloads fill in; callers read
            // the result back through Attributes.
            m_attributes = new AttributesMap();
        }

        /// <summary>
        /// Get the attributes
        /// </summary>
        /// <returns>attribute map</returns>
        public IAttributesMap Attributes
        {
            get
            {
                return m_attributes;
            }
        }

        /// <summary>
        /// Test whether reading
        /// </summary>
        public bool IsReading
        {
            get
            {
                return (Flag.Reading == m_flags);
            }
        }

        /// <summary>
        /// Test whether writing
        /// </summary>
        public bool IsWriting
        {
            get
            {
                return (!IsReading);
            }
        }

        /// <summary>
        /// test whether skipping defaults
        /// </summary>
        public bool SkipDefaults
        {
            get
            {
                return (Flag.SkipDefaults == m_flags);
            }
        }

        /// <summary>
        /// Test whether writing defaults
        /// </summary>
        public bool WriteDefaults
        {
            get
            {
                return (Flag.WriteDefaults == m_flags);
            }
        }

        /// <summary>
        /// Get/set the message sink
        /// </summary>
        public IMsgSink MsgSink
        {
            set
            {
                m_msgSink = value;
            }
            get
            {
                return m_msgSink;
            }
        }

        /// <summary>
        /// Get the current node
        /// </summary>
        public Base CurNode
        {
            get
            {
                return m_curNode;
            }
        }

        /// <summary>
        /// Set the attributes for the current node
        /// </summary>
        /// <param name="curNode">current node to be modified</param>
        /// <param name="attributes">attribute map</param>
        public void Persist(Base curNode, ref IAttributesMap attributes)
        {
            m_curNode = curNode;
            if (IsReading)
            {
                // Reading hands the node a copy, so changes the node makes to its map never reach
                // the map being read, and the reverse.
                attributes = new AttributesMap(this.m_attributes);
            }
            else
            {
                // Writing replaces the whole accumulated map with a copy of the node's map,
                // dropping anything added to it by earlier calls on this instance.
                m_attributes = new AttributesMap(attributes);
            }
        }

        /// <summary>
        /// Persist a named boolean
        /// </summary>
        /// <param name="curNode">Current node to modify</param>
        /// <param name="name">name of attribute</param>
        /// <param name="value">output value if reading, input if writing</param>
        /// <param name="defaultValue">default value of the attribute</param>
        public void Persist(Base curNode, string name, ref bool value, bool defaultValue)
        {
            m_curNode = curNode;
            if (IsReading)
            {
                if (m_attributes.ContainsKey(name))
                {
                    string v = m_attributes[name].String;
                    // Only the exact lower-case text "true" gives true; "True", "1" or any other
                    // text gives false rather than an error.
                    value = (v == "true");
                }
            }
            else
            {
                // A value equal to its default is left out unless WriteDefaults is set, so on
                // reading the attribute is absent and the caller's value stays as it was; callers
                // must therefore set the default before reading.
                if ((value != defaultValue) || WriteDefaults)
                {
                    m_attributes.AddAttribute(name, (value ? "true" : "false"), false);
                }
            }
        }

        /// <summary>
        /// Persist a named 32 bit unsigned integer
        /// </summary>
        /// <param name="curNode">Current node to modify</param>
        /// <param name="name">name of attribute</param>
        /// <param name="value">output value if reading, input if writing</param>
        /// <param name="defaultValue">default value of the attribute</param>
        public void Persist(Base curNode, string name, ref uint value, uint defaultValue)
        {
            m_curNode = curNode;
            if (IsReading)
            {
                if (m_attributes.ContainsKey(name))
                {
                    string s = m_attributes[name].String;
                    // Always parsed as hexadecimal, matching the "0x" form written below; Convert
                    // accepts the optional "0x" prefix. Text that is not hex or exceeds 32 bits
                    // throws FormatException or OverflowException whatever m_throwExceptions says.
                    value = System.Convert.ToUInt32(s, 16);
                }
            }
            else
            {
                if ((value != defaultValue) || WriteDefaults)
                {
                    // Written as "0x" plus eight upper-case hex digits, for example 255 becomes
                    // "0x000000FF".
                    m_attributes.AddAttribute(name, "0x" + value.ToString("X8", NumberFormatInfo.InvariantInfo), false);
                }
            }
        }

        /// <summary>
        /// Persist a uint transported in decimal
        /// </summary>
        /// <remarks>
        /// Givent that decimal is a terrible format for UINT32,
        /// this should have no currency when it is wholesale redesigned.
        /// </remarks>
        /// <param name="curNode">Current node to modify</param>
        /// <param name="name">name of attribute</param>
        /// <param name="value">output value if reading, input if writing</param>
        /// <param name="defaultValue">default value of the attribute</param>
        public void PersistDecimal(Base curNode, string name, ref uint value, uint defaultValue)
        {
            m_curNode = curNode;
            if (IsReading)
            {
                if (m_attributes.ContainsKey(name))
                {
                    string s = m_attributes[name].String;
                    if (s.Length == 0)
                    {
                        // An empty attribute is taken as the default rather than failing to parse.
                        value = defaultValue;
                    }
                    else if ((s.Length > 1) && (s[0] == '-'))
                    {
                        int i = System.Convert.ToInt32(s, 10);
                        // A negative decimal is stored as its two's-complement bit pattern, for
                        // example "-1" becomes 0xFFFFFFFF. This form is accepted on reading but
                        // never produced by the writer, which always writes the unsigned decimal.
                        value = unchecked((uint)i);
                    }
                    else if ((s.Length > 2) && (s[0] == '0') && ((s[1] == 'x') || (s[1] == 'X')))
                    {
                        // A "0x" or "0X" prefix switches to hexadecimal, so "0x10" reads as 16
                        // while "10" reads as 10.
                        value = System.Convert.ToUInt32(s, 16);
                    }
                    else
                    {
                        value = System.Convert.ToUInt32(s, 10);
                    }
                }
            }
            else
            {
                if ((value != defaultValue) || WriteDefaults)
                {
                    // "D" with the invariant culture gives plain digits with no group separators,
                    // so the text never depends on the machine's culture.
                    m_attributes.AddAttribute(name, value.ToString("D", NumberFormatInfo.InvariantInfo), false);
                }
            }
        }

        /// <summary>
        /// Persist a named 32 bit integer
        /// </summary>
        /// <param name="curNode">Current node to modify</param>
        /// <param name="name">name of attribute</param>
        /// <param name="value">output value if reading, input if writing</param>
        /// <param name="defaultValue">default value of the attribute</param>
        public void Persist(Base curNode, string name, ref int value, int defaultValue)
        {
            m_curNode = curNode;
            if (IsReading)
            {
                if (m_attributes.ContainsKey(name))
                {
                    string s = m_attributes[name].String;
                    if (s.Length == 0)
                    {
                        // As with PersistDecimal, an empty attribute is taken as the default; text
                        // that does not parse throws no matter what m_throwExceptions says.
                        value = defaultValue;
                    }
                    else if ((s.Length > 1) && (s[0] == '-'))
                    {
                        int i = System.Convert.ToInt32(s, 10);
                        value = i;
                    }
                    else
                    {
                        value = System.Convert.ToInt32(s, 10);
                    }
                }
            }
            else
            {
                if ((value != defaultValue) || WriteDefaults)
                {
                    m_attributes.AddAttribute(name, value.ToString("D", NumberFormatInfo.InvariantInfo), false);
                }
            }
        }

        /// <summary>
        /// Persist a named string
        /// </summary>
        /// <param name="curNode">Current node to modify</param>
        /// <param name="name">name of attribute</param>
        /// <param name="value">output value if reading, input if writing</param>
        /// <param name="defaultValue">default value of the attribute</param>
        public void Persist(Base curNode, string name, ref string value, string defaultValue)
        {
            m_curNode = curNode;
            if (IsReading)
            {
                if (m_attributes.ContainsKey(name))
                {
                    value = m_attributes[name].String;
                }
            }
            else
            {
                // A null value is never written, whatever the default or the mode.
                if (null != value)
                {
                    // A null default means there is no default to skip, so any non-null value is
                    // written.
                    if (null == defaultValue || value != defaultValue || WriteDefaults)
                    {
                        m_attributes.AddAttribute(name, value, false);
                    }
                }
            }
        }

        /// <summary>
        /// Persist a string containing binary (or mixed) content
        /// </summary>
        /// <param name="curNode">Current node to modify</param>
        /// <param name="name">name of attribute</param>
        /// <param name="value">output value if reading, input if writing</param>
        public void PersistBlob(Base curNode, string name, ref string value)
        {
            m_curNode = curNode;
            if (IsReading)
            {
                if (m_attributes.ContainsKey(name))
                {
                    value = m_attributes[name].String;
                }
                else
                {
                    // Unlike the other readers, a missing blob attribute clears the value to null
                    // instead of leaving the caller's value alone.
                    value = null;
                }
            }
            else
            {
                // Null and empty blobs are both left out, so both read back as null. The true flag
                // marks the attribute as binary content for the map.
                if (!string.IsNullOrEmpty(value))
                {
                    m_attributes.AddAttribute(name, value, true);
                }
            }
        }

        /// <summary>
        /// Persist a named GUID
        /// </summary>
        /// <param name="curNode">Current node to modify</param>
        /// <param name="name">name of attribute</param>
        /// <param name="value">output value if reading, input if writing</param>
        /// <param name="defaultValue">default value of the attribute</param>
        public void Persist(Base curNode, string name, ref System.Guid value, System.Guid defaultValue)
        {
            m_curNode = curNode;
            if (IsReading)
            {
                if (m_attributes.ContainsKey(name))
                {
                    string s = m_attributes[name].String;
                    try
                    {
                        value = new System.Guid(s);
                    }
                    catch (System.FormatException)
                    {
                        // When exceptions are off, a malformed GUID leaves the value unchanged
                        // and, unlike the list case, nothing is reported to the message sink.
                        if (m_throwExceptions)
                        {
                            throw;
                        }
                    }
                }
            }
            else
            {
                if ((value != defaultValue) || WriteDefaults)
                {
                    // Guid.ToString() gives the hyphenated 32-digit form, which the Guid(string)
                    // constructor above accepts.
                    m_attributes.AddAttribute(name, value.ToString(), false);
                }
            }
        }

        /// <summary>
        /// Persist an attribute with an enumerated range of valid values
        /// </summary>
        /// <param name="curNode">Current node to modify</param>
        /// <param name="name">name of attribute</param>
        /// <param name="validValues">list of known 32 bit value, string pairs</param>
        /// <param name="value">output value if reading, input if writing</param>
        /// <param name="defaultValue">default value of the attribute</param>
        public void Persist(Base curNode,
            string name,
            IValidUInt32StringPairs validValues,
            ref uint value,
            uint defaultValue)
        {
            m_curNode = curNode;
            if (IsReading)
            {
                // Read from XML and translate to TORVAVO value
                if (m_attributes.ContainsKey(name))
                {
                    string s = m_attributes[name].String;
                    // Matching is on the exact string, so case or whitespace differences count as
                    // invalid.
                    if (validValues.IsValid(s))
                    {
                        value = validValues.UInt32(s);
                    }
                    else
                    {
                        // With no sink and exceptions off, an invalid value is dropped silently
                        // and the caller's value stays as it was.
                        if (null != MsgSink)
                        {
                            StringBuilder sb = new StringBuilder("Invalid value: " + name + "=\"" + s + "\" Valid values:");
                            // ValidValues returns null for an empty list, so this loop throws
                            // NullReferenceException if validValues has no entries.
                            foreach (string v in validValues.ValidValues)
                            {
                                sb.Append(" \"" + v + "\"");
                            }
                            MsgSink.AppendError(m_curNode, sb.ToString());
                        }
                        if (m_throwExceptions)
                        {
                            throw new InvalidNodeException();
                        }
                    }
                }
            }
            else
            {
                // Write from TORVAVO and translate to XML value
                if (validValues.IsValid(value))
                {
                    // The validity check comes first, so an unknown value is reported even when it
                    // equals the default.
                    if ((value != defaultValue) || WriteDefaults)
                    {
                        m_attributes.AddAttribute(name, validValues.String(value), false);
                    }
                }
                else
                {
                    if (null != MsgSink)
                    {
                        MsgSink.AppendError(CurNode,
                            "Invalid value for enumerated attribute: " + name + "=\"" + value + "\"");
                    }
                    if (m_throwExceptions)
                    {
                        throw new InvalidNodeException();
                    }
                }
            }
        }
    }
}
