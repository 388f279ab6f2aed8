using System;
using Zalvazo.Interfaces;
using Zalvazo.CustomArgs;
using Zalvazo.Devices;

namespace Zalvazo.ProfileEvents
{
    /// <summary>
    /// Holds the single process-wide IProfileEvents, guarded by a lock.
    /// </summary>
    public class EventsInstance
    {
        /// <summary>
        /// Becomes fixed once it holds a non-null value and can never be replaced afterwards.
        /// </summary>
        private static IProfileEvents m_instance = null;
        private static readonly object padlock = new object();
        public static IProfileEvents Events
        {
            get
            {
                IProfileEvents s;
                // Lock makes sure a reader sees a reference that was fully published by the
                // setter.
                lock (padlock)
                {
                    s = m_instance;
                }
                return s;
            }
            set
            {
                lock (padlock)
                {
                    // First non-null assignment wins; later sets are silently ignored, while
                    // setting null leaves the slot open.
                    if (m_instance == null)
                    {
                        m_instance = value;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Central event hub: each event is a Notifier exposed through its INotify interface, so
    /// subscribers can listen but cannot raise.
    /// </summary>
    public class ProfileEventsClass : IProfileEvents
    {
        /// <summary>
        /// Each event owns its own Notifier instance, so subscribers on one event never see another
        /// event's raises.
        /// </summary>
        private Notifier<NewProfileDataArgs> nNewProfileData = new Notifier<NewProfileDataArgs>();
        public INotify<NewProfileDataArgs> NewProfileData { get { return nNewProfileData; } }

        private Notifier<ShiftStateAddedArgs> nShiftStateAdded = new Notifier<ShiftStateAddedArgs>();
        public INotify<ShiftStateAddedArgs> ShiftStateAdded { get { return nShiftStateAdded; } }
        /// <summary>
        /// The FirstHandler setters replace a single OptionalFirstHandler slot on that notifier; a
        /// second call overwrites the first handler instead of adding to it.
        /// </summary>
        public void ShiftStateAddedFirstHandler(Handler<ShiftStateAddedArgs> handler) { nShiftStateAdded.OptionalFirstHandler = handler; }

        private Notifier<ShiftStateDeletedArgs> nShiftStateDeleted = new Notifier<ShiftStateDeletedArgs>();
        public INotify<ShiftStateDeletedArgs> ShiftStateDeleted { get { return nShiftStateDeleted; } }
        public void ShiftStateDeletedFirstHandler(Handler<ShiftStateDeletedArgs> handler) { nShiftStateDeleted.OptionalFirstHandler = handler; }

        /// <summary>
        /// Events without a FirstHandler method have no way to register a first handler through
        /// this class.
        /// </summary>
        private Notifier<ShiftStateDataChangeArgs> nShiftStateDataChange = new Notifier<ShiftStateDataChangeArgs>();
        public INotify<ShiftStateDataChangeArgs> ShiftStateDataChange { get { return nShiftStateDataChange; } }

        private Notifier<ShiftStateSelectionChangeArgs> nShiftStateSelectionChange = new Notifier<ShiftStateSelectionChangeArgs>();
        public INotify<ShiftStateSelectionChangeArgs> ShiftStateSelectionChange { get { return nShiftStateSelectionChange; } }

        private Notifier<ControlDataChangeArgs> nControlDataChange = new Notifier<ControlDataChangeArgs>();
        public INotify<ControlDataChangeArgs> ControlDataChange { get { return nControlDataChange; } }
        public void ControlDataChangeFirstHandler(Handler<ControlDataChangeArgs> handler) { nControlDataChange.OptionalFirstHandler = handler; }

        private Notifier<ControlSelectionChangeArgs> nControlSelectionChange = new Notifier<ControlSelectionChangeArgs>();
        public INotify<ControlSelectionChangeArgs> ControlSelectionChange { get { return nControlSelectionChange; } }

        /// <summary>
        /// Device-level control value change, typed with the device args instead of the profile
        /// args used by ControlDataChange.
        /// </summary>
        private Notifier<Zalvazo.Devices.HidControlEventArgs> nControlValueChanged = new Notifier<Zalvazo.Devices.HidControlEventArgs>();
        public INotify<Zalvazo.Devices.HidControlEventArgs> ControlValueChanged { get { return nControlValueChanged; } }

        private Notifier<NoArgs> nLanguageChanged = new Notifier<NoArgs>();
        public INotify<NoArgs> LanguageChanged { get { return nLanguageChanged; } }

        private Notifier<HidDeviceOpenedArgs> nHidDeviceOpened = new Notifier<HidDeviceOpenedArgs>();
        public INotify<HidDeviceOpenedArgs> HidDeviceOpened { get { return nHidDeviceOpened; } }
        public void HidDeviceOpenedFirstHandler(Handler<HidDeviceOpenedArgs> handler) { nHidDeviceOpened.OptionalFirstHandler = handler; }

        private Notifier<HidDeviceClosedArgs> nHidDeviceClosed = new Notifier<HidDeviceClosedArgs>();
        public INotify<HidDeviceClosedArgs> HidDeviceClosed { get { return nHidDeviceClosed; } }

        /// <summary>
        /// Plug-in and removal share one args type but are separate notifiers, so a listener must
        /// subscribe to both to follow device presence.
        /// </summary>
        private Notifier<Zalvazo.Devices.DeviceChangeEventArgs> nHidDevicePluggedIn = new Notifier<Zalvazo.Devices.DeviceChangeEventArgs>();
        public INotify<Zalvazo.Devices.DeviceChangeEventArgs> HidDevicePluggedIn { get { return nHidDevicePluggedIn; } }

        private Notifier<Zalvazo.Devices.DeviceChangeEventArgs> nHidDeviceRemoved = new Notifier<Zalvazo.Devices.DeviceChangeEventArgs>();
        public INotify<Zalvazo.Devices.DeviceChangeEventArgs> HidDeviceRemoved { get { return nHidDeviceRemoved; } }

        private Notifier<SeedChangedArgs> nSeedChanged = new Notifier<SeedChangedArgs>();
        public INotify<SeedChangedArgs> SeedChanged { get { return nSeedChanged; } }
        public void SeedChangedFirstHandler(Handler<SeedChangedArgs> handler) { nSeedChanged.OptionalFirstHandler = handler; }

        private Notifier<EventArgs> nEditorGotFocus = new Notifier<EventArgs>();
        public INotify<EventArgs> EditorGotFocus { get { return nEditorGotFocus; } }

        private Notifier<EventArgs> nEditorLostFocus = new Notifier<EventArgs>();
        public INotify<EventArgs> EditorLostFocus { get { return nEditorLostFocus; } }

        private Notifier<ToolStripVisibleArgs> nToolStripVisible = new Notifier<ToolStripVisibleArgs>();
        public INotify<ToolStripVisibleArgs> ToolStripVisible { get { return nToolStripVisible; } }

        /// <summary>
        /// Editor commands carry NoArgs; each one has its own notifier and its own first-handler
        /// slot.
        /// </summary>
        private Notifier<NoArgs> nCommand_SaveProfile = new Notifier<NoArgs>();
        public INotify<NoArgs> Command_SaveProfile { get { return nCommand_SaveProfile; } }
        public void Command_SaveProfileFirstHandler(Handler<NoArgs> handler) { nCommand_SaveProfile.OptionalFirstHandler = handler; }

        private Notifier<NoArgs> nCommand_SaveasProfile = new Notifier<NoArgs>();
        public INotify<NoArgs> Command_SaveasProfile { get { return nCommand_SaveasProfile; } }
        public void Command_SaveasProfileFirstHandler(Handler<NoArgs> handler) { nCommand_SaveasProfile.OptionalFirstHandler = handler; }

        private Notifier<NoArgs> nCommand_OpenProfile = new Notifier<NoArgs>();
        public INotify<NoArgs> Command_OpenProfile { get { return nCommand_OpenProfile; } }
        public void Command_OpenProfileFirstHandler(Handler<NoArgs> handler) { nCommand_OpenProfile.OptionalFirstHandler = handler; }

        private Notifier<NoArgs> nCommand_TestProfile = new Notifier<NoArgs>();
        public INotify<NoArgs> Command_TestProfile { get { return nCommand_TestProfile; } }
        public void Command_TestProfileFirstHandler(Handler<NoArgs> handler) { nCommand_TestProfile.OptionalFirstHandler = handler; }

        private Notifier<NoArgs> nCommand_NewProfile = new Notifier<NoArgs>();
        public INotify<NoArgs> Command_NewProfile { get { return nCommand_NewProfile; } }
        public void Command_NewProfileFirstHandler(Handler<NoArgs> handler) { nCommand_NewProfile.OptionalFirstHandler = handler; }

        private Notifier<NoArgs> nCommand_ActivateProfile = new Notifier<NoArgs>();
        public INotify<NoArgs> Command_ActivateProfile { get { return nCommand_ActivateProfile; } }
        public void Command_ActivateProfileFirstHandler(Handler<NoArgs> handler) { nCommand_ActivateProfile.OptionalFirstHandler = handler; }

        private Notifier<NoArgs> nCommand_PrintProfile = new Notifier<NoArgs>();
        public INotify<NoArgs> Command_PrintProfile { get { return nCommand_PrintProfile; } }
        public void Command_PrintProfileFirstHandler(Handler<NoArgs> handler) { nCommand_PrintProfile.OptionalFirstHandler = handler; }

        /// <summary>
        /// Notifies a change to the profile button's activated state, separate from the command
        /// that runs it.
        /// </summary>
        private Notifier<ProfileButtonActivatedChanged> nProfileButtonActivatedChanged = new Notifier<ProfileButtonActivatedChanged>();
        public INotify<ProfileButtonActivatedChanged> ProfileButtonActivatedChanged { get { return nProfileButtonActivatedChanged; } }

        private Notifier<NoArgs> nCommand_ViewPressed = new Notifier<NoArgs>();
        public INotify<NoArgs> Command_ViewPressed { get { return nCommand_ViewPressed; } }
        public void Command_ViewPressedFirstHandler(Handler<NoArgs> handler) { nCommand_ViewPressed.OptionalFirstHandler = handler; }

        private Notifier<ViewButtonActivatedChanged> nViewButtonActivatedChanged = new Notifier<ViewButtonActivatedChanged>();
        public INotify<ViewButtonActivatedChanged> ViewButtonActivatedChanged { get { return nViewButtonActivatedChanged; } }

        private Notifier<BrandingChanged> nBrandingChanged = new Notifier<BrandingChanged>();
        public INotify<BrandingChanged> BrandingChanged { get { return nBrandingChanged; } }

        /// <summary>
        /// Requests a view switch by its Id; see ViewBase.Id.
        /// </summary>
        private Notifier<SetViewByIdArgs> nSetViewById = new Notifier<SetViewByIdArgs>();
        public INotify<SetViewByIdArgs> SetViewById { get { return nSetViewById; } }
        public void SetViewByIdFirstHandler(Handler<SetViewByIdArgs> handler) { nSetViewById.OptionalFirstHandler = handler; }

        /// <summary>
        /// Has a first-handler slot like the other device events that supply one.
        /// </summary>
        private Notifier<DeviceChangedArgs> nDeviceChanged = new Notifier<DeviceChangedArgs>();
        public INotify<DeviceChangedArgs> DeviceChanged { get { return nDeviceChanged; } }
        public void DeviceChangedFirstHandler(Handler<DeviceChangedArgs> handler) { nDeviceChanged.OptionalFirstHandler = handler; }
    }
}
