/*
 * Holds one input action (device type, page, usage, value and time) in a detached schema node,
 * plus a rectangle and a selection flag that this class only stores. CreateAction copies those
 * five fields into a new node created under the given action block, and each call creates a
 * separate node.
 */
using System.Drawing;

namespace AldeRia.Impl
{
    class ActionItem
    {
        private BraveRia.Schema.SD.Action m_action;

        private bool m_selected;
        private Rectangle m_rect;

        public ActionItem(BraveRia.Schema.SD.Event.EnumDeviceType device, uint usage, uint page, uint value, uint time)
        {
            // Created with a null parent, so this node belongs to no action block.
            m_action = BraveRia.Schema.SD.Action.CreateNode(null);
            this.Action.DeviceType = device;
            this.Action.Page = page;
            this.Action.Time = time;
            this.Action.Usage = usage;
            this.Action.Value = value;
        }

        public void CreateAction(BraveRia.Schema.SD.ActionBlock block)
        {
            BraveRia.Schema.SD.Action action = BraveRia.Schema.SD.Action.CreateNode(block);
            action.DeviceType = this.Action.DeviceType;
            action.Page = this.Action.Page;
            action.Time = this.Action.Time;
            action.Usage = this.Action.Usage;
            action.Value = this.Action.Value;
        }

        public Rectangle Rectangle
        {
            get { return m_rect; }
            set { m_rect = value; }
        }

        public bool Selected
        {
            get { return m_selected; }
            set { m_selected = value; }
        }

        public BraveRia.Schema.SD.Action Action
        {
            get { return m_action; }
        }
    }
}
