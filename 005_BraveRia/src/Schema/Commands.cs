using System;

namespace BraveRia.Schema.SD
{
    /// <summary>
    /// A list of commands, found by their Guid
    /// </summary>
    public class CommandList : Base
    {
        public const string StaticTag = "CommandList";

        public CommandList(Base parent) : base(parent)
        {
        }

        public static CommandList CreateNode(Base parent)
        {
            return new CommandList(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }

        /// <summary>
        /// Find a command of this list
        /// </summary>
        /// <returns>the command with this Guid, or null</returns>
        public Command GetCommand(Guid guid)
        {
            foreach (Base child in this)
            {
                Command command = child as Command;
                if (null != command && command.Guid == guid)
                {
                    return command;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A named command that controls refer to by its Guid
    /// </summary>
    public abstract class Command : Base
    {
        private string m_name;
        private Guid m_guid;

        protected Command(Base parent) : base(parent)
        {
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public Guid Guid
        {
            get { return m_guid; }
            set { m_guid = value; }
        }

        protected override void Persist(IPersistAttributes stream, IMsgSink msgSink)
        {
            stream.Persist(this, "Name", ref m_name, null);
            stream.Persist(this, "Guid", ref m_guid, Guid.Empty);
        }
    }

    /// <summary>
    /// A command that plays its action blocks
    /// </summary>
    public class CommandAction : Command
    {
        public const string StaticTag = "CommandAction";

        public CommandAction(Base parent) : base(parent)
        {
        }

        public static CommandAction CreateNode(Base parent)
        {
            return new CommandAction(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }
    }

    /// <summary>
    /// A command that runs other commands one after another in time (its Temporal children)
    /// </summary>
    public class CommandTemporal : Command
    {
        public const string StaticTag = "CommandTemporal";

        public CommandTemporal(Base parent) : base(parent)
        {
        }

        public static CommandTemporal CreateNode(Base parent)
        {
            return new CommandTemporal(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }
    }

    /// <summary>
    /// A command that runs the next of its Cycle children at each press
    /// </summary>
    public class CommandCycle : Command
    {
        public const string StaticTag = "CommandCycle";

        public CommandCycle(Base parent) : base(parent)
        {
        }

        public static CommandCycle CreateNode(Base parent)
        {
            return new CommandCycle(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }
    }

    /// <summary>
    /// A step of a cycle command: the Guid of the command it runs
    /// </summary>
    public class Cycle : Base
    {
        public const string StaticTag = "Cycle";

        private Guid m_command;

        public Cycle(Base parent) : base(parent)
        {
        }

        public static Cycle CreateNode(Base parent)
        {
            return new Cycle(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }

        public Guid Command
        {
            get { return m_command; }
            set { m_command = value; }
        }

        protected override void Persist(IPersistAttributes stream, IMsgSink msgSink)
        {
            stream.Persist(this, "Command", ref m_command, Guid.Empty);
        }
    }

    /// <summary>
    /// A step of a temporal command: the command it runs and the time it runs for
    /// </summary>
    public class Temporal : Base
    {
        public const string StaticTag = "Temporal";

        private Guid m_command;
        private uint m_time;

        public Temporal(Base parent) : base(parent)
        {
        }

        public static Temporal CreateNode(Base parent)
        {
            return new Temporal(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }

        public Guid Command
        {
            get { return m_command; }
            set { m_command = value; }
        }

        public uint Time
        {
            get { return m_time; }
            set { m_time = value; }
        }

        protected override void Persist(IPersistAttributes stream, IMsgSink msgSink)
        {
            stream.Persist(this, "Command", ref m_command, Guid.Empty);
            stream.PersistDecimal(this, "Time", ref m_time, 0);
        }
    }

    /// <summary>
    /// The events an action command plays on a key press, repeat or release
    /// </summary>
    public class ActionBlock : Base
    {
        public const string StaticTag = "ActionBlock";

        /// <summary>
        /// When the block is played
        /// </summary>
        public enum EnumBlockType
        {
            KeyPress,
            KeyRepeat,
            KeyRelease
        }

        /// <summary>
        /// How the events are played: all at once, or as a timed macro
        /// </summary>
        public enum EnumPlaybackType
        {
            Normal,
            Macro,
            Asynchronous = Normal,
            SIMULTANEOUS = Normal,
            Synchronous = Macro
        }

        private EnumBlockType m_blockType;
        private EnumPlaybackType m_playbackType;

        public ActionBlock(Base parent) : base(parent)
        {
        }

        public static ActionBlock CreateNode(Base parent)
        {
            return new ActionBlock(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }

        public EnumBlockType BlockType
        {
            get { return m_blockType; }
            set { m_blockType = value; }
        }

        public EnumPlaybackType PlaybackType
        {
            get { return m_playbackType; }
            set { m_playbackType = value; }
        }

        protected override void Persist(IPersistAttributes stream, IMsgSink msgSink)
        {
            EnumPairs<EnumBlockType>.Persist(stream, this, "BlockType", ref m_blockType, EnumBlockType.KeyPress);
            EnumPairs<EnumPlaybackType>.Persist(stream, this, "PlaybackType", ref m_playbackType, EnumPlaybackType.Normal);
        }
    }

    /// <summary>
    /// An event of an action block, with its delay
    /// </summary>
    public abstract class Event : Base
    {
        /// <summary>
        /// The device an action is sent from; a hot key is a consumer control
        /// </summary>
        public enum EnumDeviceType
        {
            Keyboard,
            Mouse,
            Consumer,
            HotKey = Consumer
        }

        private uint m_time;

        protected Event(Base parent) : base(parent)
        {
        }

        /// <summary>
        /// Delay before the event, in milliseconds
        /// </summary>
        public uint Time
        {
            get { return m_time; }
            set { m_time = value; }
        }

        protected override void Persist(IPersistAttributes stream, IMsgSink msgSink)
        {
            stream.PersistDecimal(this, "Time", ref m_time, 0);
        }
    }

    /// <summary>
    /// A HID usage sent with a value: a key, a mouse button or a consumer control
    /// </summary>
    public class Action : Event
    {
        public const string StaticTag = "Action";

        private EnumDeviceType m_deviceType;
        private uint m_usage;
        private uint m_page;
        private uint m_value;

        public Action(Base parent) : base(parent)
        {
        }

        public static Action CreateNode(Base parent)
        {
            return new Action(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }

        public EnumDeviceType DeviceType
        {
            get { return m_deviceType; }
            set { m_deviceType = value; }
        }

        public uint Usage
        {
            get { return m_usage; }
            set { m_usage = value; }
        }

        public uint Page
        {
            get { return m_page; }
            set { m_page = value; }
        }

        public uint Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        protected override void Persist(IPersistAttributes stream, IMsgSink msgSink)
        {
            base.Persist(stream, msgSink);
            EnumPairs<EnumDeviceType>.Persist(stream, this, "DeviceType", ref m_deviceType, EnumDeviceType.Keyboard);
            stream.Persist(this, "Usage", ref m_usage, 0);
            stream.Persist(this, "Page", ref m_page, 0);
            stream.Persist(this, "Value", ref m_value, 0);
        }
    }

    /// <summary>
    /// A text sent to a target
    /// </summary>
    public class StringAction : Event
    {
        public const string StaticTag = "StringAction";

        /// <summary>
        /// Where the text goes
        /// </summary>
        public enum TargetType
        {
            PC
        }

        private string m_value;
        private TargetType m_target;

        public StringAction(Base parent) : base(parent)
        {
        }

        public static StringAction CreateNode(Base parent)
        {
            return new StringAction(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }

        public string Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public TargetType Target
        {
            get { return m_target; }
            set { m_target = value; }
        }

        protected override void Persist(IPersistAttributes stream, IMsgSink msgSink)
        {
            base.Persist(stream, msgSink);
            stream.PersistBlob(this, "Value", ref m_value);
            EnumPairs<TargetType>.Persist(stream, this, "Target", ref m_target, TargetType.PC);
        }
    }
}
