using System;
using System.Collections.Generic;

namespace BraveRia.Schema.SD
{
    /// <summary>
    /// A node identified by a HID usage (page in the high word, usage in the low word)
    /// </summary>
    public abstract class BaseHid : Base
    {
        private uint m_hid;

        protected BaseHid(Base parent) : base(parent)
        {
        }

        public uint Hid
        {
            get { return m_hid; }
            set { m_hid = value; }
        }

        protected override void Persist(IPersistAttributes stream, IMsgSink msgSink)
        {
            stream.Persist(this, "Hid", ref m_hid, 0);
        }
    }

    /// <summary>
    /// A control of a controller. The control list holds the templates; each shift holds a copy
    /// of each control, which the editor links to its template and indexes.
    /// </summary>
    public abstract class NodeControl : BaseHid
    {
        private string m_name;
        private int m_index;
        private NodeControl m_template;

        protected NodeControl(Base parent) : base(parent)
        {
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Position of the control in the editor's arrays (not saved)
        /// </summary>
        public int Index
        {
            get { return m_index; }
            set { m_index = value; }
        }

        /// <summary>
        /// The control of the control list this one is a copy of (not saved)
        /// </summary>
        public NodeControl Template
        {
            get { return m_template; }
            set { m_template = value; }
        }

        protected override void Persist(IPersistAttributes stream, IMsgSink msgSink)
        {
            base.Persist(stream, msgSink);
            stream.Persist(this, "Name", ref m_name, null);
        }

        /// <summary>
        /// Find a control below parent, searching into the controls that hold controls
        /// </summary>
        /// <returns>the first control with this Hid, or null</returns>
        internal static NodeControl Find(Base parent, uint hid)
        {
            foreach (Base child in parent)
            {
                NodeControl control = child as NodeControl;
                if (null != control)
                {
                    NodeControl found = (control.Hid == hid) ? control : Find(control, hid);
                    if (null != found)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// The role of a programmable control and the commands of its bands
    /// </summary>
    public class PersistRole
    {
        /// <summary>
        /// What a control does. A Virtual control is not programmed and takes the programming of
        /// its fallback; a programmed button is physical.
        /// </summary>
        public enum EnumRoleType
        {
            Virtual,
            Button,
            Axis,
            Band,
            MouseX,
            MouseY,
            VIRTUAL = Virtual,
            PHYSICAL = Button,
            axis = Axis,
            mouseaxisx = MouseX,
            mouseaxisy = MouseY
        }

        private ControlProgrammable m_control;

        public PersistRole(ControlProgrammable control)
        {
            m_control = control;
        }

        /// <summary>
        /// The command of a band of the control
        /// </summary>
        /// <param name="band">Value of the band: 1 for a button's press, the direction of a hat</param>
        /// <returns>the command's Guid, or Guid.Empty if the control has no such band</returns>
        public Guid Command(uint band)
        {
            Bands bands = m_control.FindChild(Bands.StaticTag) as Bands;
            if (null != bands)
            {
                foreach (Base child in bands)
                {
                    Band b = child as Band;
                    if (null != b && b.Value == band)
                    {
                        return b.Command;
                    }
                }
            }
            return Guid.Empty;
        }
    }

    /// <summary>
    /// A control that can be given commands
    /// </summary>
    public abstract class ControlProgrammable : NodeControl
    {
        private PersistRole.EnumRoleType m_roleType;
        private ControlProgrammable m_roleFallbackEndPoint;

        protected ControlProgrammable(Base parent) : base(parent)
        {
        }

        public PersistRole.EnumRoleType RoleType
        {
            get { return m_roleType; }
            set { m_roleType = value; }
        }

        /// <summary>
        /// True if the control has a role of its own
        /// </summary>
        public bool Programmed
        {
            get { return PersistRole.EnumRoleType.Virtual != m_roleType; }
        }

        /// <summary>
        /// The programmed control, along the chain of fallback shifts, whose programming an
        /// unprogrammed control takes; null if none (set by SDDataManipulation.UpdateFallbacks)
        /// </summary>
        public ControlProgrammable RoleFallbackEndPoint
        {
            get { return m_roleFallbackEndPoint; }
            set { m_roleFallbackEndPoint = value; }
        }

        /// <summary>
        /// The control's own programming
        /// </summary>
        public PersistRole RoleProgramming
        {
            get { return new PersistRole(this); }
        }

        /// <summary>
        /// The command a band runs: the control's own, or its fallback's if it is not programmed
        /// </summary>
        public Guid Command(uint band)
        {
            ControlProgrammable control = (Programmed || null == m_roleFallbackEndPoint) ? this : m_roleFallbackEndPoint;
            return control.RoleProgramming.Command(band);
        }

        protected override void Persist(IPersistAttributes stream, IMsgSink msgSink)
        {
            base.Persist(stream, msgSink);
            EnumPairs<PersistRole.EnumRoleType>.Persist(stream, this, "RoleType", ref m_roleType, PersistRole.EnumRoleType.Virtual);
        }

        /// <summary>
        /// Find a programmable control in a control list
        /// </summary>
        /// <returns>the control with this Hid, or null</returns>
        public static ControlProgrammable FindProgrammableControl(uint hid, ControlList list)
        {
            return (null == list) ? null : Find(list, hid) as ControlProgrammable;
        }
    }

    /// <summary>
    /// A button; a latchable button stays down until pressed again
    /// </summary>
    public class ControlButton : ControlProgrammable
    {
        public const string StaticTag = "ControlButton";

        private bool m_latchable;
        private bool m_latched;

        public ControlButton(Base parent) : base(parent)
        {
        }

        public static ControlButton CreateNode(Base parent)
        {
            return new ControlButton(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }

        public bool Latchable
        {
            get { return m_latchable; }
            set { m_latchable = value; }
        }

        public bool Latched
        {
            get { return m_latched; }
            set { m_latched = value; }
        }

        protected override void Persist(IPersistAttributes stream, IMsgSink msgSink)
        {
            base.Persist(stream, msgSink);
            stream.Persist(this, "Latchable", ref m_latchable, false);
            stream.Persist(this, "Latched", ref m_latched, false);
        }
    }

    /// <summary>
    /// An axis; its bands split its range into commands
    /// </summary>
    public class ControlAxis : ControlProgrammable
    {
        public const string StaticTag = "ControlAxis";

        /// <summary>
        /// Which end of the axis is drawn at the bottom
        /// </summary>
        public enum EnumAxisOrientation
        {
            MinimumOnBottom,
            MaximumOnBottom
        }

        public ControlAxis(Base parent) : base(parent)
        {
        }

        public static ControlAxis CreateNode(Base parent)
        {
            return new ControlAxis(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }
    }

    /// <summary>
    /// A hat; its nine bands are its centre and eight directions
    /// </summary>
    public class ControlHat : ControlProgrammable
    {
        public const string StaticTag = "ControlHat";

        public ControlHat(Base parent) : base(parent)
        {
        }

        public static ControlHat CreateNode(Base parent)
        {
            return new ControlHat(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }
    }

    /// <summary>
    /// A slider made of buttons (its children)
    /// </summary>
    public class ControlSlider : NodeControl
    {
        public const string StaticTag = "ControlSlider";

        public ControlSlider(Base parent) : base(parent)
        {
        }

        public static ControlSlider CreateNode(Base parent)
        {
            return new ControlSlider(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }
    }

    /// <summary>
    /// The controls of a controller, the templates of the shifts' controls
    /// </summary>
    public class ControlList : Base
    {
        public const string StaticTag = "ControlList";

        private List<NodeControl> m_controls = new List<NodeControl>();

        public ControlList(Base parent) : base(parent)
        {
        }

        public static ControlList CreateNode(Base parent)
        {
            return new ControlList(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }

        /// <summary>
        /// The controls in index order, filled by the editor (not saved)
        /// </summary>
        public List<NodeControl> Controls
        {
            get { return m_controls; }
        }

        protected override void ClearCopiedState()
        {
            m_controls = new List<NodeControl>();
        }
    }

    /// <summary>
    /// The bands of a control, in ascending Value
    /// </summary>
    public class Bands : Base
    {
        public const string StaticTag = "Bands";

        public Bands(Base parent) : base(parent)
        {
        }

        public static Bands CreateNode(Base parent)
        {
            return new Bands(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }
    }

    /// <summary>
    /// A band: the upper bound in percent of a range of an axis, or the number of a button's
    /// or hat's band, and the command it runs
    /// </summary>
    public class Band : Base
    {
        public const string StaticTag = "Band";

        private uint m_value;
        private Guid m_command;
        private Command m_commandNode;

        public Band(Base parent) : base(parent)
        {
        }

        public static Band CreateNode(Base parent)
        {
            return new Band(parent);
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

        public Guid Command
        {
            get { return m_command; }
            set { m_command = value; }
        }

        /// <summary>
        /// The command Command names, linked by Profile.SetCommandReferences (not saved)
        /// </summary>
        public Command CommandNode
        {
            get { return m_commandNode; }
            set { m_commandNode = value; }
        }

        protected override void Persist(IPersistAttributes stream, IMsgSink msgSink)
        {
            stream.PersistDecimal(this, "Value", ref m_value, 0);
            stream.Persist(this, "Command", ref m_command, Guid.Empty);
        }
    }

    /// <summary>
    /// The response curve of an axis, all values 0 to 65535: the output (Ran) at the low end,
    /// centre and high end, the input points where the low and high saturation (Sat) and the
    /// dead zone (Dead) begin, and the shape of the low and high curves
    /// </summary>
    public class Envelope : Base
    {
        public const string StaticTag = "Envelope";

        /// <summary>
        /// Shape of a part of the curve
        /// </summary>
        public enum EnumCurveType
        {
            None,
            Quadratic,
            Cubic
        }

        private uint m_lRan = 0;
        private uint m_cRan = 32767;
        private uint m_hRan = 65535;
        private uint m_lSat = 0;
        private uint m_lDead = 32767;
        private uint m_hDead = 32767;
        private uint m_hSat = 65535;
        private uint m_lCurve;
        private uint m_hCurve;
        private EnumCurveType m_lCurveType;
        private EnumCurveType m_hCurveType;
        private bool m_invert;

        public Envelope(Base parent) : base(parent)
        {
        }

        public static Envelope CreateNode(Base parent)
        {
            return new Envelope(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }

        public uint LRan
        {
            get { return m_lRan; }
            set { m_lRan = value; }
        }

        public uint CRan
        {
            get { return m_cRan; }
            set { m_cRan = value; }
        }

        public uint HRan
        {
            get { return m_hRan; }
            set { m_hRan = value; }
        }

        public uint LSat
        {
            get { return m_lSat; }
            set { m_lSat = value; }
        }

        public uint LDead
        {
            get { return m_lDead; }
            set { m_lDead = value; }
        }

        public uint HDead
        {
            get { return m_hDead; }
            set { m_hDead = value; }
        }

        public uint HSat
        {
            get { return m_hSat; }
            set { m_hSat = value; }
        }

        public uint LCurve
        {
            get { return m_lCurve; }
            set { m_lCurve = value; }
        }

        public uint HCurve
        {
            get { return m_hCurve; }
            set { m_hCurve = value; }
        }

        public EnumCurveType LCurveType
        {
            get { return m_lCurveType; }
            set { m_lCurveType = value; }
        }

        public EnumCurveType HCurveType
        {
            get { return m_hCurveType; }
            set { m_hCurveType = value; }
        }

        public bool Invert
        {
            get { return m_invert; }
            set { m_invert = value; }
        }

        protected override void Persist(IPersistAttributes stream, IMsgSink msgSink)
        {
            stream.PersistDecimal(this, "LRan", ref m_lRan, 0);
            stream.PersistDecimal(this, "CRan", ref m_cRan, 32767);
            stream.PersistDecimal(this, "HRan", ref m_hRan, 65535);
            stream.PersistDecimal(this, "LSat", ref m_lSat, 0);
            stream.PersistDecimal(this, "LDead", ref m_lDead, 32767);
            stream.PersistDecimal(this, "HDead", ref m_hDead, 32767);
            stream.PersistDecimal(this, "HSat", ref m_hSat, 65535);
            stream.PersistDecimal(this, "LCurve", ref m_lCurve, 0);
            stream.PersistDecimal(this, "HCurve", ref m_hCurve, 0);
            EnumPairs<EnumCurveType>.Persist(stream, this, "LCurveType", ref m_lCurveType, EnumCurveType.None);
            EnumPairs<EnumCurveType>.Persist(stream, this, "HCurveType", ref m_hCurveType, EnumCurveType.None);
            stream.Persist(this, "Invert", ref m_invert, false);
        }
    }

    /// <summary>
    /// The sensitivity of an axis
    /// </summary>
    public class SensitivityNode : Base
    {
        public const string StaticTag = "Sensitivity";

        private uint m_sensitivity = 10;

        public SensitivityNode(Base parent) : base(parent)
        {
        }

        public static SensitivityNode CreateNode(Base parent)
        {
            return new SensitivityNode(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }

        public uint Sensitivity
        {
            get { return m_sensitivity; }
            set { m_sensitivity = value; }
        }

        protected override void Persist(IPersistAttributes stream, IMsgSink msgSink)
        {
            stream.PersistDecimal(this, "Sensitivity", ref m_sensitivity, 10);
        }
    }

    /// <summary>
    /// The sensitivity of a directional control
    /// </summary>
    public class Directional : SensitivityNode
    {
        public new const string StaticTag = "Directional";

        public Directional(Base parent) : base(parent)
        {
        }

        public new static Directional CreateNode(Base parent)
        {
            return new Directional(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }
    }

    /// <summary>
    /// The sensitivity of an axis that moves the mouse pointer across
    /// </summary>
    public class MouseX : SensitivityNode
    {
        public new const string StaticTag = "MouseX";

        public MouseX(Base parent) : base(parent)
        {
        }

        public new static MouseX CreateNode(Base parent)
        {
            return new MouseX(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }
    }

    /// <summary>
    /// The sensitivity of an axis that moves the mouse pointer up and down
    /// </summary>
    public class MouseY : SensitivityNode
    {
        public new const string StaticTag = "MouseY";

        public MouseY(Base parent) : base(parent)
        {
        }

        public new static MouseY CreateNode(Base parent)
        {
            return new MouseY(parent);
        }

        public override string Tag
        {
            get { return StaticTag; }
        }
    }
}
