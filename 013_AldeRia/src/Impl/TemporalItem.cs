using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.XPath;
using AldeRia;
using BraveRia.Schema.SD;

namespace AldeRia.Impl
{
    /// <summary>
    /// Associates display information and time with a Temporal.
    /// </summary>
    class TemporalItem
    {
        Temporal m_temporal;
        bool m_selected;
        Rectangle m_itemrect;
        Rectangle m_timerect;
        string m_name;

        /// <summary>
        /// Creates a new item holding a temporal.
        /// </summary>
        /// <param name="command">The command guid for the temporal.</param>
        /// <param name="time">The time for the temporal.</param>
        /// <param name="commands">The list of all commands to
        /// create a name label.</param>
        /// <param name="donothing">What to show as a name
        /// if we cannot locate it.</param>
        public TemporalItem(Guid command, uint time, CommandList commands, string donothing)
        {
            // Made with no parent, so this node only holds the command and time until
            // CreateTemporal copies them. The name is looked up once and is not refreshed later.
            m_temporal = Temporal.CreateNode(null);
            m_temporal.Command = command;
            m_temporal.Time = time;
            m_name = CommandArtist.GetCommandName(command, commands, donothing);
        }

        /// <summary>
        /// Creates a temporal and adds it to the temporal command.
        /// </summary>
        /// <param name="cmd">The CommandTemporal to attach the temporal to.</param>
        public void CreateTemporal(CommandTemporal cmd)
        {
            // Each call makes a separate node through cmd and copies both the command and the
            // time. The held node stays detached.
            Temporal newondo = Temporal.CreateNode(cmd);
            newondo.Command = m_temporal.Command;
            newondo.Time = m_temporal.Time;
        }

        /// <summary>
        /// The combined area of the item and its time display.
        /// </summary>
        public Rectangle Rectangle
        {
            // The item and its time display sit side by side. The width is their sum, while
            // position and height come from the item rectangle alone. An item 76 px wide plus a
            // time 48 px wide gives 124.
            get { return new Rectangle(
                m_itemrect.Left,
                m_itemrect.Top,
                m_itemrect.Width + m_timerect.Width,
                m_itemrect.Height); }
        }

        /// <summary>
        /// The item rectangle.
        /// </summary>
        public Rectangle ItemRectangle
        {
            get { return m_itemrect; }
            set { m_itemrect = value; }
        }

        /// <summary>
        /// The time display rectangle.
        /// </summary>
        public Rectangle TimeRectangle
        {
            get { return m_timerect; }
            set { m_timerect = value; }
        }

        /// <summary>
        /// The selection state of the temporal.
        /// </summary>
        public bool Selected
        {
            get { return m_selected; }
            set { m_selected = value; }
        }

        /// <summary>
        /// The held object.
        /// </summary>
        public Temporal Temporal
        {
            get { return m_temporal; }
        }

        /// <summary>
        /// The name of the command.
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }
    }
}
