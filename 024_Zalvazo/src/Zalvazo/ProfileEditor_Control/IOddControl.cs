/*
 * Contract for controls that resolve HID event arguments to a HidControl and answer whether they
 * hold a given uint id.
 */
using Zalvazo.Devices;

namespace Zalvazo.ProfileEditor_Control
{
    internal interface IOddControl
    {
        HidControl GetHidControl(HidControlEventArgs args);
        bool Contains(uint id);
    }
}
