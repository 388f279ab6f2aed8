using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BraveRia
{
    /// <summary>
    /// Interface for accessing an enumerated XML type value
    /// </summary>
    public interface IValidUInt32StringPairs
    {
        /// <summary>
        /// Test whether the value is a valid key
        /// </summary>
        /// <returns>true if known value, false if unknown value</returns>
        /// <param name="value">value to look up</param>
        bool IsValid(uint value);

        /// <summary>
        /// Test whether the value is a valid string
        /// </summary>
        /// <param name="value">string value to test</param>
        bool IsValid(string value);

        /// <summary>
        /// Look up a 32 bit value by its string
        /// </summary>
        /// <returns>Unsigned 32 bit int corresponding to the value</returns>
        /// <param name="value">value to look up</param>
        uint UInt32(string value);

        /// <summary>
        /// Look up a string by its 32 bit integer value
        /// </summary>
        /// <returns>String corresponding to the value</returns>
        /// <param name="value">value to look up</param>
        string String(uint value);

        /// <summary>
        /// Get the array of known strings
        /// </summary>
        /// <returns>array of strings</returns>
        ReadOnlyCollection<string> ValidValues { get; }

        /// <summary>
        /// Get an enumerator for the key/value pairs
        /// </summary>
        /// <returns>enumerator</returns>
        IEnumerator<KeyValuePair<uint, string>> GetEnumerator();
    }

    /// <summary>
    /// Class to contain a mapping of 32 bit value and string
    /// </summary>
    public abstract class ValidUInt32StringPairs : IValidUInt32StringPairs
    {
        private Dictionary<uint, string> m_map = new Dictionary<uint, string>();

        /// <summary>
        /// Add a key and string to the map
        /// </summary>
        /// <param name="key">32 bit key(s) corresponding to the string</param>
        /// <param name="value">value string to add</param>
        public void Add(uint key, string value)
        {
            // Dictionary.Add throws on a duplicate key; duplicate strings are accepted, in which
            // case UInt32 returns whichever matching key the enumeration reaches first.
            m_map.Add(key, value);
        }

        /// <summary>
        /// Clear the list
        /// </summary>
        public void Clear()
        {
            m_map.Clear();
        }

        /// <summary>
        /// Test whether the value is a valid key
        /// </summary>
        /// <returns>true if known value, false if unknown value</returns>
        /// <param name="value">value to look up</param>
        public bool IsValid(uint value)
        {
            return (m_map.ContainsKey(value));
        }


        /// <summary>
        /// Test whether the value is a valid string
        /// </summary>
        /// <param name="value">string value to test</param>
        public bool IsValid(string value)
        {
            // Linear scan over all values; with UInt32 below, a string lookup costs two passes.
            return (m_map.ContainsValue(value));
        }

        /// <summary>
        /// Look up a 32 bit value by its string
        /// </summary>
        /// <returns>Unsigned 32 bit int corresponding to the value</returns>
        /// <param name="value">value to look up</param>
        public uint UInt32(string value)
        {
            if (IsValid(value))
            {
                foreach (KeyValuePair<uint, string> pair in m_map)
                {
                    if (pair.Value == value)
                    {
                        return pair.Key;
                    }
                }
            }
            throw new System.ArgumentException("value not known", "value");
        }

        /// <summary>
        /// Look up a string by its 32 bit integer value
        /// </summary>
        /// <returns>String corresponding to the value</returns>
        /// <param name="value">value to look up</param>
        public string String(uint value)
        {
            if (IsValid(value))
            {
                return m_map[value];
            }
            throw new System.ArgumentException("value not known", "value");
        }

        /// <summary>
        /// Get the array of known strings
        /// </summary>
        /// <returns>array of strings</returns>
        public ReadOnlyCollection<string> ValidValues
        {
            get
            {
                if (0 == m_map.Count)
                {
                    // Null, not an empty collection, when nothing has been added; callers
                    // enumerating it must check.
                    return null;
                }
                List<string> list = new List<string>();
                foreach (KeyValuePair<uint, string> pair in m_map)
                {
                    // Order follows the Dictionary's enumeration, which is not guaranteed to be
                    // insertion order.
                    list.Add(pair.Value);
                }
                return new ReadOnlyCollection<string>(list);
            }
        }

        /// <summary>
        /// Get an enumerator for the key/value pairs
        /// </summary>
        /// <returns>enumerator</returns>
        public System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<uint, string>> GetEnumerator()
        {
            // Enumerates the live dictionary, so adding or clearing during enumeration makes the
            // enumerator throw.
            return m_map.GetEnumerator();
        }
    }

}
