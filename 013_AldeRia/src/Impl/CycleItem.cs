using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.XPath;
using AldeRia;
using BraveRia.Schema.SD;

namespace AldeRia.Impl
{
    /// <summary>
    /// Associates display information with a Cycle.
    /// </summary>
    class CycleItem
    {
        Cycle m_cycle;
        string m_name;
        Rectangle m_rect;
        bool m_selected;

        /// <summary>
        /// Creates a new item holding a cycle.
        /// </summary>
        /// <param name="command">The command guid for the cycle.</param>
        /// <param name="commands">The list of all commands to
        /// create a name label.</param>
        /// <param name="donothing">What to show as a name
        /// if we cannot locate it.</param>
        public CycleItem(Guid command, CommandList commands, string donothing)
        {
            // Made with no parent, so this node only holds the command. The name is looked up once
            // here and is not refreshed if the command list changes.
            m_cycle = Cycle.CreateNode(null);
            m_cycle.Command = command;
            m_name = CommandArtist.GetCommandName(command, commands, donothing);
        }

        /// <summary>
        /// Creates a cycle and adds it to the cycle command.
        /// </summary>
        /// <param name="cmd">The CommandCycle to attach the cycle to.</param>
        public void CreateCycle(CommandCycle cmd)
        {
            // Each call makes a separate node through cmd and copies the command into it. The held
            // node stays detached and can be used again.
            Cycle newondo = Cycle.CreateNode(cmd);
            newondo.Command = m_cycle.Command;
        }

        /// <summary>
        /// The display area of the item.
        /// </summary>
        public Rectangle Rectangle
        {
            get { return m_rect; }
            set { m_rect = value; }
        }

        /// <summary>
        /// The selection state of the cycle.
        /// </summary>
        public bool Selected
        {
            get { return m_selected; }
            set { m_selected = value; }
        }

        /// <summary>
        /// The held object.
        /// </summary>
        public Cycle Cycle
        {
            get { return m_cycle; }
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
