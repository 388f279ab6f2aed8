using System;
using System.Collections.Generic;

namespace BraveRia.Schema.SD
{
    /// <summary>
    /// The shift states of a controller
    /// </summary>
    public class ShiftList : Base
    {
        public const string StaticTag = "ShiftList";

        public ShiftList(Base parent) : base(parent)
        {
        }

        public static ShiftList CreateNode(Base parent)
        {
            return new ShiftList(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }
    }

    /// <summary>
    /// Holds nodes the editor needs but never saves, such as the default shift
    /// </summary>
    public class NotSavedNode : Base
    {
        public const string StaticTag = "NotSavedNode";

        public NotSavedNode(Base parent) : base(parent)
        {
        }

        public override string Tag
        {
            get { return StaticTag; }
        }

        /// <summary>
        /// Never saved, whatever is assigned
        /// </summary>
        public override bool Save
        {
            get { return false; }
            set { }
        }
    }

    /// <summary>
    /// A shift state: the programming of the controls while its button combination is held. A
    /// control it leaves unprogrammed takes the programming of its fallback shift.
    /// </summary>
    public class Shift : Base
    {
        public const string StaticTag = "Shift";

        private string m_name;
        private Guid m_guid;
        private Guid m_fallback;
        private List<NodeControl> m_controls = new List<NodeControl>();

        public Shift(Base parent) : base(parent)
        {
        }

        public static Shift CreateNode(Base parent)
        {
            return new Shift(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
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

        /// <summary>
        /// Guid of the shift whose programming this one falls back to; its own Guid for none
        /// </summary>
        public Guid Fallback
        {
            get { return m_fallback; }
            set { m_fallback = value; }
        }

        /// <summary>
        /// The shift's controls in index order, filled by the editor (not saved)
        /// </summary>
        public List<NodeControl> Controls
        {
            get { return m_controls; }
        }

        /// <summary>
        /// Get a control of the assignment list by its position
        /// </summary>
        /// <returns>the control, or null</returns>
        public NodeControl GetChildControl(int index)
        {
            Base list = FindChild(AssignmentList.StaticTag);
            return (null != list && index < list.NChildren) ? list.GetChild(index) as NodeControl : null;
        }

        /// <summary>
        /// Find a control of the assignment list by its Hid
        /// </summary>
        /// <returns>the control, or null</returns>
        public NodeControl FindControl(uint hid)
        {
            Base list = FindChild(AssignmentList.StaticTag);
            return (null == list) ? null : NodeControl.Find(list, hid);
        }

        protected override void Persist(IPersistAttributes stream, IMsgSink msgSink)
        {
            stream.Persist(this, "Name", ref m_name, null);
            stream.Persist(this, "Guid", ref m_guid, Guid.Empty);
            stream.Persist(this, "Fallback", ref m_fallback, Guid.Empty);
        }

        protected override void ClearCopiedState()
        {
            m_controls = new List<NodeControl>();
        }

        /// <summary>
        /// The name, as shown in lists
        /// </summary>
        public override string ToString()
        {
            return m_name ?? Tag;
        }
    }

    /// <summary>
    /// The controls selected in a shift
    /// </summary>
    public class SelectionSet : Base
    {
        public const string StaticTag = "SelectionSet";

        public SelectionSet(Base parent) : base(parent)
        {
        }

        public static SelectionSet CreateNode(Base parent)
        {
            return new SelectionSet(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }
    }

    /// <summary>
    /// A shift's copies of the controls, in the order of the control list, with their programming
    /// </summary>
    public class AssignmentList : Base
    {
        public const string StaticTag = "AssignmentList";

        public AssignmentList(Base parent) : base(parent)
        {
        }

        public static AssignmentList CreateNode(Base parent)
        {
            return new AssignmentList(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }
    }

    /// <summary>
    /// The buttons that select a shift while held (its ButtonHid children)
    /// </summary>
    public class ButtonCombo : Base
    {
        public const string StaticTag = "ButtonCombo";

        public ButtonCombo(Base parent) : base(parent)
        {
        }

        public static ButtonCombo CreateNode(Base parent)
        {
            return new ButtonCombo(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }
    }

    /// <summary>
    /// A button of a combination, by its Hid
    /// </summary>
    public class ButtonHid : Base
    {
        public const string StaticTag = "ButtonHid";

        private uint m_value;

        public ButtonHid(Base parent) : base(parent)
        {
        }

        public static ButtonHid CreateNode(Base parent)
        {
            return new ButtonHid(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }

        public uint Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        protected override void Persist(IPersistAttributes stream, IMsgSink msgSink)
        {
            stream.Persist(this, "Value", ref m_value, 0);
        }
    }
}
