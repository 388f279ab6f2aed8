namespace BraveRia
{
    /// <summary>
    /// Generic class to hold unknown XML elements
    /// </summary>
    public class Record : Base
    {
        private string m_tag;

        /// <summary>
        /// Starts empty so a record built without attributes still persists an empty map rather
        /// than null.
        /// </summary>
        private IAttributesMap m_attributes = new AttributesMap();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">parent of this record</param>
        public Record(Base parent) : base(parent)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">Parent of the record</param>
        /// <param name="tag">tag</param>
        public Record(Base parent, string tag) : this(parent, tag, null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">Parent of the record</param>
        /// <param name="tag">tag</param>
        /// <param name="attributes">attributes to preserve</param>
        public Record(Base parent, string tag, IAttributesMap attributes) : base(parent)
        {
            RecordDetails(tag, attributes);
        }

        /// <summary>
        /// Constructor from ParamParams
        /// </summary>
        /// <param name="pp"></param>
        public Record(ParseParams pp) : this(pp.Parent, pp.Tag, pp.XmlAttributes)
        {
        }

        /// <summary>
        /// Record details
        /// </summary>
        /// <param name="tag">tag of record</param>
        /// <param name="attributes">attributes</param>
        public void RecordDetails(string tag, IAttributesMap attributes)
        {
            m_tag = tag;
            if (null != attributes)
            {
                // Copied so that later changes to the parser's map do not alter what the record
                // saves.
                m_attributes = new AttributesMap(attributes);
            }
        }

        /// <summary>
        /// Get the tag of this record
        /// </summary>
        public override string Tag
        {
            get
            {
                return m_tag;
            }
        }

        /// <summary>
        /// Always save an unknown tag
        /// </summary>
        public override bool Save
        {
            get
            {
                return true;
            }
            set
            {
                // Whatever is assigned, the base flag is forced to true, because an unknown
                // element is always kept and saved.
                base.Save = true;
            }
        }

        /// <summary>
        /// Get the attributes
        /// </summary>
        public IAttributesMap Attributes
        {
            get
            {
                return m_attributes;
            }
        }

        /// <summary>
        /// Persist this record
        /// </summary>
        /// <param name="stream">stream</param>
        protected override void Persist(IPersistAttributes stream, IMsgSink msgSink)
        {
            // Hands over the whole map by reference: reading replaces it with a copy of everything
            // read, and writing emits it unchanged, so elements of unknown types round-trip as
            // they are.
            stream.Persist(this, ref m_attributes);
        }
    }
}
