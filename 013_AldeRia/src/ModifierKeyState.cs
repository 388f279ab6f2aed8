/*
 * Tracks whether Control and Shift are held, keeping left and right keys apart so releasing one
 * side leaves the other counted. UpdateState sets one side from a HID usage, treating any nonzero
 * value as down and ignoring other usages. OnKeyDown and OnKeyUp copy the Windows Forms combined
 * flags into the left-side fields only.
 */
using System.Windows.Forms;

namespace AldeRia
{
    internal sealed class ModifierKeyState
    {
        private bool m_left_ctrl;
        private bool m_left_shift;
        private bool m_right_ctrl;
        private bool m_right_shift;

        public ModifierKeyState()
        {
        }

        public bool Control
        {
            get { return m_left_ctrl || m_right_ctrl; }
        }

        public bool Shift
        {
            get { return m_left_shift || m_right_shift; }
        }

        public void OnKeyDown(KeyEventArgs args)
        {
            m_left_ctrl = args.Control;
            m_left_shift = args.Shift;
        }

        public void OnKeyUp(KeyEventArgs args)
        {
            m_left_ctrl = args.Control;
            m_left_shift = args.Shift;
        }

        public void UpdateState(uint usage, uint value)
        {
            bool down = value > 0;
            switch (usage)
            {
                case (uint)HIDUsage.KBD.LEFTCONTROL:
                    m_left_ctrl = down;
                    break;

                case (uint)HIDUsage.KBD.LEFTSHIFT:
                    m_left_shift = down;
                    break;

                case (uint)HIDUsage.KBD.RIGHTCONTROL:
                    m_right_ctrl = down;
                    break;

                case (uint)HIDUsage.KBD.RIGHTSHIFT:
                    m_right_shift = down;
                    break;
            }
        }
    }
}
