using System;

namespace BraveRia.Schema.SD
{
    /// <summary>
    /// Root of a profile: its command list and its controller list
    /// </summary>
    public class Profile : Base
    {
        public const string StaticTag = "Profile";

        private string m_name;
        private uint m_version;

        public Profile(Base parent) : base(parent)
        {
        }

        public static Profile CreateNode(Base parent)
        {
            return new Profile(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }

        /// <summary>
        /// Name of the profile
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Version of the schema the profile was written with
        /// </summary>
        public uint Version
        {
            get { return m_version; }
            set { m_version = value; }
        }

        protected override void Persist(IPersistAttributes stream, IMsgSink msgSink)
        {
            stream.Persist(this, "Name", ref m_name, null);
            stream.PersistDecimal(this, "Version", ref m_version, 0);
        }

        /// <summary>
        /// Link each band under root to the command its Guid names, looked up in the nearest
        /// command list above the band
        /// </summary>
        public static void SetCommandReferences(Base root)
        {
            if (null == root)
            {
                return;
            }
            new EnumNodes().Enum(root, delegate(Base node)
            {
                Band band = node as Band;
                if (null != band)
                {
                    band.CommandNode = null;
                    for (Base b = band.Parent; null != b && null == band.CommandNode; b = b.Parent)
                    {
                        CommandList commands = b.FindChild(CommandList.StaticTag) as CommandList;
                        if (null != commands)
                        {
                            band.CommandNode = commands.GetCommand(band.Command);
                        }
                    }
                }
                return EnumNodesState.Continue;
            });
        }
    }

    /// <summary>
    /// The controllers of a profile
    /// </summary>
    public class ControllerList : Base
    {
        public const string StaticTag = "ControllerList";

        public ControllerList(Base parent) : base(parent)
        {
        }

        public static ControllerList CreateNode(Base parent)
        {
            return new ControllerList(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }
    }

    /// <summary>
    /// A controller: its controls, its shift states and its members
    /// </summary>
    public class Controller : Base
    {
        public const string StaticTag = "Controller";

        private Guid m_guid;
        private string m_name;

        public Controller(Base parent) : base(parent)
        {
        }

        public static Controller CreateNode(Base parent)
        {
            return new Controller(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }

        /// <summary>
        /// Identity of the controller model
        /// </summary>
        public Guid Guid
        {
            get { return m_guid; }
            set { m_guid = value; }
        }

        /// <summary>
        /// Name of the controller model
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        protected override void Persist(IPersistAttributes stream, IMsgSink msgSink)
        {
            stream.Persist(this, "Guid", ref m_guid, Guid.Empty);
            stream.Persist(this, "Name", ref m_name, null);
        }

        /// <summary>
        /// The name, by which controllers are shown and sorted
        /// </summary>
        public override string ToString()
        {
            return m_name ?? Tag;
        }
    }

    /// <summary>
    /// A general member of a controller, known by its Guid
    /// </summary>
    public class Member : Base
    {
        public const string StaticTag = "Member";

        private Guid m_guid;

        public Member(Base parent) : base(parent)
        {
        }

        public static Member CreateNode(Base parent)
        {
            return new Member(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }

        public Guid Guid
        {
            get { return m_guid; }
            set { m_guid = value; }
        }

        protected override void Persist(IPersistAttributes stream, IMsgSink msgSink)
        {
            stream.Persist(this, "Guid", ref m_guid, Guid.Empty);
        }
    }
}
