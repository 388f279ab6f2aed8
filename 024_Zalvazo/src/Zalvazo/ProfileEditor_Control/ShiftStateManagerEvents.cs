using Zalvazo.Interfaces;
using Zalvazo.CustomArgs;
using Zalvazo.Devices;
using Zalvazo.ProfileEvents;

namespace Zalvazo.ProfileEditor_Control
{
    internal partial class ShiftStateManager
    {
        /// <summary>
        /// Registers the handlers with the events hub, and broadcasts shift state changes through
        /// it.
        /// </summary>
        private void InitEvents()
        {
            IProfileEvents events = EventsInstance.Events;

            // All handlers register on the shared EventsInstance hub, and nothing here unregisters
            // them.
            events.HidDeviceOpened.Register(new Handler<HidDeviceOpenedArgs>(HidDeviceOpened));
            events.HidDeviceClosed.Register(new Handler<HidDeviceClosedArgs>(HidDeviceClosed));
            events.ShiftStateSelectionChange.Register(new Handler<ShiftStateSelectionChangeArgs>(ShiftStateSelectionChange));
            events.NewProfileData.Register(new Handler<NewProfileDataArgs>(NewProfileData));
            events.ControlValueChanged.Register(new Handler<HidControlEventArgs>(CheckShiftStateSelected));
            events.ControlDataChange.Register(new Handler<ControlDataChangeArgs>(ControlDataChange));
            events.ShiftStateAdded.Register(new Handler<ShiftStateAddedArgs>(ShiftStateAdded));
            events.ShiftStateDeleted.Register(new Handler<ShiftStateDeletedArgs>(ShiftStateDeleted));

            // Changes raised through ShiftStateChanged go out on the same
            // ShiftStateSelectionChange event this class registered a handler for above.
            ShiftStateChanged = events.ShiftStateSelectionChange.Broadcast;
        }
    }
}
