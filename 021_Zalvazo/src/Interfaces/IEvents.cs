/*
 * Defines a generic publish-subscribe contract and the named channels through which profile editor
 * parts exchange notifications. Each channel is an INotify<T>, where subscribers register a
 * Handler<T> and any party broadcasts an argument of type T to them. IProfileEvents groups
 * channels for profile and shift-state data, control changes, HID device lifecycle, focus,
 * branding, view selection and editor commands.
 */
using System;
using System.Windows.Controls;
using Zalvazo.CustomArgs;
using Zalvazo.Devices;

namespace Zalvazo.Interfaces
{
    /// <summary>
    /// The handler receives only the argument, with no sender, so it cannot tell which party
    /// broadcast.
    /// </summary>
    public delegate void Handler<TArgument>(TArgument argument);

    public interface INotify<TArgument>
    {
        /// <summary>
        /// How duplicate or unknown handlers are treated by Register and Unregister is left to each
        /// implementation.
        /// </summary>
        void Register(Handler<TArgument> handler);
        void Unregister(Handler<TArgument> handler);
        void Broadcast(TArgument argument);
    }

    [CLSCompliant(false)]
    public interface IProfileEvents
    {
        INotify<NewProfileDataArgs> NewProfileData { get; }
        INotify<ShiftStateAddedArgs> ShiftStateAdded { get; }
        INotify<ShiftStateDeletedArgs> ShiftStateDeleted { get; }
        INotify<ShiftStateDataChangeArgs> ShiftStateDataChange { get; }
        INotify<ShiftStateSelectionChangeArgs> ShiftStateSelectionChange { get; }
        INotify<ControlDataChangeArgs> ControlDataChange { get; }
        INotify<ControlSelectionChangeArgs> ControlSelectionChange { get; }
        INotify<HidControlEventArgs> ControlValueChanged { get; }
        INotify<NoArgs> LanguageChanged { get; }
        INotify<HidDeviceOpenedArgs> HidDeviceOpened { get; }
        INotify<HidDeviceClosedArgs> HidDeviceClosed { get; }
        INotify<DeviceChangeEventArgs> HidDevicePluggedIn { get; }
        INotify<DeviceChangeEventArgs> HidDeviceRemoved { get; }
        INotify<SeedChangedArgs> SeedChanged { get; }
        INotify<EventArgs> EditorGotFocus { get; }
        INotify<EventArgs> EditorLostFocus { get; }
        INotify<ToolStripVisibleArgs> ToolStripVisible { get; }
        /// <summary>
        /// Command channels carry NoArgs because the channel name alone says what to do.
        /// </summary>
        INotify<NoArgs> Command_SaveProfile { get; }
        INotify<NoArgs> Command_SaveasProfile { get; }
        INotify<NoArgs> Command_OpenProfile { get; }
        INotify<NoArgs> Command_TestProfile { get; }
        INotify<NoArgs> Command_NewProfile { get; }
        INotify<NoArgs> Command_ActivateProfile { get; }
        INotify<NoArgs> Command_ViewPressed { get; }
        INotify<NoArgs> Command_PrintProfile { get; }
        INotify<ProfileButtonActivatedChanged> ProfileButtonActivatedChanged { get; }
        INotify<ViewButtonActivatedChanged> ViewButtonActivatedChanged { get; }
        INotify<BrandingChanged> BrandingChanged { get; }
        INotify<SetViewByIdArgs> SetViewById { get; }
        INotify<DeviceChangedArgs> DeviceChanged{ get;}  

    }
}
