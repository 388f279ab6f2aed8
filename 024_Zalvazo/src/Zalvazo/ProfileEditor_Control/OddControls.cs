using System.Collections.Generic;
using BraveRia;
using BraveRia.Schema.SD;
using Zalvazo.Devices;

namespace Zalvazo.ProfileEditor_Control
{
    /// <summary>
    /// The controls of the current controller whose device input stands for another control, and
    /// the conversion of that input.
    /// </summary>
    internal class OddControls
    {
        private List<IOddControl> m_oddControls = new List<IOddControl>();

        /// <summary>
        /// Rebuilds the list from the controller's control list.
        /// </summary>
        public void SetNewController(Controller controller)
        {
            m_oddControls.Clear();
            if (controller == null)
                return;

            ControlList controlList = controller.FindChildRecursive(ControlList.StaticTag) as ControlList;
            if (controlList == null)
                return;

            foreach (Base node in controlList)
            {
                ControlSlider slider = node as ControlSlider;
                if (slider != null)
                    m_oddControls.Add(new SliderControl(slider));
            }
        }

        public bool IsOddControl(uint id)
        {
            return Find(id) != null;
        }

        public HidControl GetOddControl(HidControlEventArgs args)
        {
            IOddControl odd = Find(args.Id);
            return odd == null ? args.Sender : odd.GetHidControl(args);
        }

        private IOddControl Find(uint id)
        {
            foreach (IOddControl odd in m_oddControls)
                if (odd.Contains(id))
                    return odd;
            return null;
        }

        /// <summary>
        /// A slider whose positions the device reports as buttons: a pressed button becomes the
        /// slider's control, with the button's position as its value.
        /// </summary>
        private class SliderControl : IOddControl
        {
            private ControlSlider m_slider;
            private List<uint> m_buttons = new List<uint>();
            private HidControl m_control;

            public SliderControl(ControlSlider slider)
            {
                m_slider = slider;
                foreach (Base node in slider)
                {
                    ControlButton button = node as ControlButton;
                    if (button != null)
                        m_buttons.Add(button.Hid);
                }
            }

            public bool Contains(uint id)
            {
                return m_buttons.Contains(id);
            }

            public HidControl GetHidControl(HidControlEventArgs args)
            {
                if (m_control == null)
                {
                    HidApiDeclarations.HIDP_VALUE_CAPS caps = new HidApiDeclarations.HIDP_VALUE_CAPS();
                    caps.LogicalMin = 0;
                    caps.LogicalMax = m_buttons.Count - 1;
                    m_control = new HidControl(m_slider.Hid, caps, 0, args.Sender.ParentHidReader);
                }
                // A released button leaves the slider where it is.
                if (args.Value > 0)
                    m_control.Value = m_buttons.IndexOf(args.Id);
                return m_control;
            }
        }
    }
}
