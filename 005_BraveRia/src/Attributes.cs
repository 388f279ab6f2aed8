using System.Collections;
using System.Collections.Generic;

namespace BraveRia
{
    /// <summary>
    /// An attribute value as read or to be written
    /// </summary>
    public interface IAttributeString
    {
        /// <summary>
        /// The value
        /// </summary>
        string String
        {
            get;
        }

        /// <summary>
        /// True if written as a counted block
        /// </summary>
        bool IsBlob
        {
            get;
        }

        /// <summary>
        /// Number of characters of the value
        /// </summary>
        int Length
        {
            get;
        }
    }

    /// <summary>
    /// Attributes of an element, in the order they were added
    /// </summary>
    public interface IAttributesMap : IEnumerable<KeyValuePair<string, IAttributeString>>
    {
        /// <summary>
        /// Test whether an attribute is present
        /// </summary>
        bool ContainsKey(string name);

        /// <summary>
        /// Get an attribute
        /// </summary>
        IAttributeString this[string name]
        {
            get;
        }

        /// <summary>
        /// Add or replace an attribute
        /// </summary>
        void AddAttribute(string name, string value, bool isBlob);
    }

    /// <summary>
    /// Ordered attribute map
    /// </summary>
    public class AttributesMap : IAttributesMap
    {
        private class AttributeString : IAttributeString
        {
            private string m_string;
            private bool m_isBlob;

            public AttributeString(string value, bool isBlob)
            {
                m_string = value;
                m_isBlob = isBlob;
            }

            public string String
            {
                get
                {
                    return m_string;
                }
            }

            public bool IsBlob
            {
                get
                {
                    return m_isBlob;
                }
            }

            public int Length
            {
                get
                {
                    return (null == m_string) ? 0 : m_string.Length;
                }
            }
        }

        private List<KeyValuePair<string, IAttributeString>> m_list = new List<KeyValuePair<string, IAttributeString>>();

        /// <summary>
        /// Constructor of an empty map
        /// </summary>
        public AttributesMap()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public AttributesMap(IAttributesMap other)
        {
            m_list.AddRange(other);
        }

        /// <summary>
        /// Remove all attributes
        /// </summary>
        public void Clear()
        {
            m_list.Clear();
        }

        public bool ContainsKey(string name)
        {
            return m_list.Exists(delegate(KeyValuePair<string, IAttributeString> kv) { return kv.Key == name; });
        }

        public IAttributeString this[string name]
        {
            get
            {
                return m_list.Find(delegate(KeyValuePair<string, IAttributeString> kv) { return kv.Key == name; }).Value;
            }
        }

        public void AddAttribute(string name, string value, bool isBlob)
        {
            KeyValuePair<string, IAttributeString> kv = new KeyValuePair<string, IAttributeString>(name, new AttributeString(value, isBlob));
            int index = m_list.FindIndex(delegate(KeyValuePair<string, IAttributeString> old) { return old.Key == name; });
            if (index < 0)
            {
                m_list.Add(kv);
            }
            else
            {
                m_list[index] = kv;
            }
        }

        public IEnumerator<KeyValuePair<string, IAttributeString>> GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Tag, parent and attributes of an element being read
    /// </summary>
    public class ParseParams
    {
        private Base m_parent;
        private string m_tag;
        private IAttributesMap m_xmlAttributes;

        /// <summary>
        /// Constructor
        /// </summary>
        public ParseParams(Base parent, string tag, IAttributesMap xmlAttributes)
        {
            m_parent = parent;
            m_tag = tag;
            m_xmlAttributes = xmlAttributes;
        }

        /// <summary>
        /// Parent of the element
        /// </summary>
        public Base Parent
        {
            get
            {
                return m_parent;
            }
        }

        /// <summary>
        /// Tag of the element
        /// </summary>
        public string Tag
        {
            get
            {
                return m_tag;
            }
        }

        /// <summary>
        /// Attributes of the element
        /// </summary>
        public IAttributesMap XmlAttributes
        {
            get
            {
                return m_xmlAttributes;
            }
        }
    }
}
