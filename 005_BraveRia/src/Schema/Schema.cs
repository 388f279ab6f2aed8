using System;
using System.Reflection;

namespace BraveRia.Schema
{
    /// <summary>
    /// The schemas of the profile tree
    /// </summary>
    public static class Schemas
    {
        /// <summary>
        /// Register the node types of every schema with Base, so a reader builds typed nodes
        /// </summary>
        public static void Register()
        {
            SD.Nodes.Register();
        }
    }
}

namespace BraveRia.Schema.SP
{
    /// <summary>
    /// Namespace of the SP schema, which has no node types of its own
    /// </summary>
    public static class SPSchema
    {
    }
}

namespace BraveRia.Schema.SDL
{
    /// <summary>
    /// Namespace of the SDL schema, which has no node types of its own
    /// </summary>
    public static class SDLSchema
    {
    }
}

namespace BraveRia.Schema.SD
{
    /// <summary>
    /// The node types of the profile data (SD) schema. A tag is the name of its class, an
    /// attribute the name of its property.
    /// </summary>
    public static class Nodes
    {
        /// <summary>
        /// Register every tag of the schema with Base
        /// </summary>
        public static void Register()
        {
            Base.Register(Profile.StaticTag, Profile.CreateNode);
            Base.Register(ControllerList.StaticTag, ControllerList.CreateNode);
            Base.Register(Controller.StaticTag, Controller.CreateNode);
            Base.Register(Member.StaticTag, Member.CreateNode);
            Base.Register(CommandList.StaticTag, CommandList.CreateNode);
            Base.Register(CommandAction.StaticTag, CommandAction.CreateNode);
            Base.Register(CommandTemporal.StaticTag, CommandTemporal.CreateNode);
            Base.Register(CommandCycle.StaticTag, CommandCycle.CreateNode);
            Base.Register(Cycle.StaticTag, Cycle.CreateNode);
            Base.Register(Temporal.StaticTag, Temporal.CreateNode);
            Base.Register(ActionBlock.StaticTag, ActionBlock.CreateNode);
            Base.Register(Action.StaticTag, Action.CreateNode);
            Base.Register(StringAction.StaticTag, StringAction.CreateNode);
            Base.Register(ControlList.StaticTag, ControlList.CreateNode);
            Base.Register(ControlButton.StaticTag, ControlButton.CreateNode);
            Base.Register(ControlAxis.StaticTag, ControlAxis.CreateNode);
            Base.Register(ControlHat.StaticTag, ControlHat.CreateNode);
            Base.Register(ControlSlider.StaticTag, ControlSlider.CreateNode);
            Base.Register(Bands.StaticTag, Bands.CreateNode);
            Base.Register(Band.StaticTag, Band.CreateNode);
            Base.Register(Envelope.StaticTag, Envelope.CreateNode);
            Base.Register(SensitivityNode.StaticTag, SensitivityNode.CreateNode);
            Base.Register(Directional.StaticTag, Directional.CreateNode);
            Base.Register(MouseX.StaticTag, MouseX.CreateNode);
            Base.Register(MouseY.StaticTag, MouseY.CreateNode);
            Base.Register(ShiftList.StaticTag, ShiftList.CreateNode);
            Base.Register(Shift.StaticTag, Shift.CreateNode);
            Base.Register(SelectionSet.StaticTag, SelectionSet.CreateNode);
            Base.Register(AssignmentList.StaticTag, AssignmentList.CreateNode);
            Base.Register(ButtonCombo.StaticTag, ButtonCombo.CreateNode);
            Base.Register(ButtonHid.StaticTag, ButtonHid.CreateNode);
        }
    }

    /// <summary>
    /// The values of an enum and their names as persisted: the first name declared for a value is
    /// the one written, later names of the same value are aliases for callers
    /// </summary>
    internal sealed class EnumPairs<T> : ValidUInt32StringPairs where T : struct
    {
        private static readonly EnumPairs<T> s_instance = new EnumPairs<T>();

        private EnumPairs()
        {
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                uint key = Convert.ToUInt32(field.GetValue(null));
                if (!IsValid(key))
                {
                    Add(key, field.Name);
                }
            }
        }

        /// <summary>
        /// Persist an enumerated attribute; an unknown name is reported to the stream's sink
        /// </summary>
        public static void Persist(IPersistAttributes stream, Base node, string name, ref T value, T defaultValue)
        {
            uint v = Convert.ToUInt32(value);
            stream.Persist(node, name, s_instance, ref v, Convert.ToUInt32(defaultValue));
            value = (T)Enum.ToObject(typeof(T), v);
        }
    }
}
