using System.Collections.Generic;
using System.IO;
using BraveRia;
using BraveRia.Schema.SD;
using TorvavoFile;
using Xunit;
using Zalvazo.ViewData;
using Guid = System.Guid;

namespace Tests.BraveRia
{
    public class SchemaTests
    {
        const string Fire = "11111111-1111-1111-1111-111111111111";
        const string Later = "22222222-2222-2222-2222-222222222222";
        const string Round = "33333333-3333-3333-3333-333333333333";

        /// <summary>
        /// Shift One falls back to itself and Two to One; Two's button has no role, so it reads as
        /// unprogrammed and takes One's. The X axis bands point to Fire and Round.
        /// </summary>
        const string Text = "[Profile Name=Test Version=3\r\n"
            + "[CommandList\r\n"
            + " [CommandAction Name=Fire Guid=" + Fire + "\r\n"
            + "  [ActionBlock PlaybackType=Macro\r\n"
            + "   [Action Time=10 Usage=0x0000002C Page=0x00000007 Value=0x00000001]\r\n"
            + "   [StringAction Value=<5 hello]]]\r\n"
            + " [CommandTemporal Name=Later Guid=" + Later + " [Temporal Command=" + Fire + " Time=500]]\r\n"
            + " [CommandCycle Name=Round Guid=" + Round + " [Cycle Command=" + Fire + "]]]\r\n"
            + "[ControllerList\r\n"
            + " [Controller Name=Pad Guid=44444444-4444-4444-4444-444444444444\r\n"
            + "  [ControlList\r\n"
            + "   [ControlButton Hid=0x00090001 Name=A Latchable=true]\r\n"
            + "   [ControlButton Hid=0x00090002 Name=B]\r\n"
            + "   [ControlAxis Hid=0x00010030 Name=X RoleType=Band\r\n"
            + "    [Bands [Band Value=50 Command=" + Fire + "] [Band Value=100 Command=" + Round + "]]\r\n"
            + "    [Envelope LCurveType=Cubic LCurve=100] [Sensitivity Sensitivity=20]]\r\n"
            + "   [ControlHat Hid=0x00010039 Name=Hat]\r\n"
            + "   [ControlAxis Hid=0x00010031 RoleType=MouseX [MouseX Sensitivity=5]]\r\n"
            + "   [ControlAxis Hid=0x00010032 RoleType=MouseY [MouseY]]]\r\n"
            + "  [ShiftList\r\n"
            + "   [Shift Name=One Guid=aaaaaaaa-0000-0000-0000-000000000000 Fallback=aaaaaaaa-0000-0000-0000-000000000000\r\n"
            + "    [AssignmentList [ControlButton Hid=0x00090001 RoleType=Button [Bands [Band Value=1 Command=" + Later + "]]]]]\r\n"
            + "   [Shift Name=Two Guid=bbbbbbbb-0000-0000-0000-000000000000 Fallback=aaaaaaaa-0000-0000-0000-000000000000\r\n"
            + "    [ButtonCombo [ButtonHid Value=0x00090002]]\r\n"
            + "    [AssignmentList [ControlButton Hid=0x00090001]]]]]]]";

        static Pr0file Open(string text)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            Pr0file file = new Pr0file();
            Assert.True(file.Open(path));
            return file;
        }

        [Fact]
        public void ProfileOpensAsTypedNodes()
        {
            Base root = Open(Text).Root;
            CommandList commands = (CommandList)root.FindChild(CommandList.StaticTag);
            CommandAction fire = (CommandAction)commands.GetCommand(new Guid(Fire));
            ActionBlock block = (ActionBlock)fire.FindChild(ActionBlock.StaticTag);
            // PlaybackType=Macro in the file reads as Synchronous.
            Assert.Equal(ActionBlock.EnumPlaybackType.Synchronous, block.PlaybackType);
            Assert.Equal(0x2Cu, ((Action)block.GetChild(0)).Usage);
            Assert.Equal("hello", ((StringAction)block.GetChild(1)).Value);
            Assert.Equal(500u, ((Temporal)commands.GetCommand(new Guid(Later)).GetChild(0)).Time);
            // Time=-1 wraps to uint.MaxValue.
            Assert.Equal(uint.MaxValue, ((Temporal)Open("[Profile [CommandList [CommandTemporal [Temporal Time=-1]]]]").Root.FindChildRecursive(Temporal.StaticTag)).Time);
            Assert.Equal(new Guid(Fire), ((Cycle)commands.GetCommand(new Guid(Round)).GetChild(0)).Command);

            ControlList controls = (ControlList)root.FindChildRecursive(ControlList.StaticTag);
            Assert.True(((ControlButton)controls.GetChild(0)).Latchable);
            ControlAxis axis = (ControlAxis)ControlProgrammable.FindProgrammableControl(0x00010030, controls);
            Assert.Equal(PersistRole.EnumRoleType.Band, axis.RoleType);
            Assert.Equal(2, axis.FindChild(Bands.StaticTag).NChildren);
            Assert.Equal(Envelope.EnumCurveType.Cubic, ((Envelope)axis.FindChild(Envelope.StaticTag)).LCurveType);
            Assert.Equal(20u, ((SensitivityNode)axis.FindChild(SensitivityNode.StaticTag)).Sensitivity);
            Assert.IsType<ControlHat>(ControlProgrammable.FindProgrammableControl(0x00010039, controls));
            // The file's MouseX reads as mouseaxisx; children 4 and 5 are the two mouse axes,
            // after A, B, X and Hat.
            Assert.Equal(PersistRole.EnumRoleType.mouseaxisx, ((ControlAxis)controls.GetChild(4)).RoleType);
            Assert.Equal(5u, ((MouseX)controls.GetChild(4).FindChild(MouseX.StaticTag)).Sensitivity);
            Assert.IsType<MouseY>(controls.GetChild(5).FindChild(MouseY.StaticTag));
            Assert.Equal(2, root.FindChildRecursive(ShiftList.StaticTag).NChildren);
        }

        [Fact]
        public void UnprogrammedControlFallsBackAndBandsLinkTheirCommands()
        {
            Base root = Open(Text).Root;
            ShiftList shifts = (ShiftList)root.FindChildRecursive(ShiftList.StaticTag);
            SDDataManipulation.UpdateFallbacks(shifts);
            ControlProgrammable one = (ControlProgrammable)((Shift)shifts.GetChild(0)).FindControl(0x00090001);
            ControlProgrammable two = (ControlProgrammable)((Shift)shifts.GetChild(1)).GetChildControl(0);
            Assert.False(two.Programmed);
            Assert.Same(one, two.RoleFallbackEndPoint);
            // Command(1) reaches Later through One's band with Value 1.
            Assert.Equal(new Guid(Later), two.Command(1));
            // One's fallback is its own shift, which gives no end point.
            Assert.Null(one.RoleFallbackEndPoint);
            // Only Two has a ButtonCombo, so its one button is the whole list.
            Assert.Equal(new List<uint> { 0x00090002 }, SDDataManipulation.GetShiftSelectionButtonList(shifts));

            Profile.SetCommandReferences(root);
            // The first Band found is the X axis' Value=50 band, whose Command is Fire's Guid.
            Band band = (Band)root.FindChildRecursive(Band.StaticTag);
            Assert.Equal("Fire", band.CommandNode.Name);
        }

        [Fact]
        public void ChangedCommandIsSavedAndReadBack()
        {
            Pr0file file = Open(Text);
            Action action = (Action)file.Root.FindChildRecursive(Action.StaticTag);
            action.Usage = 0x04;
            // HotKey is not kept as such: the saved file reads back as Consumer, with the new
            // usage and Time still 10.
            action.DeviceType = Event.EnumDeviceType.HotKey;
            string path = Path.GetTempFileName();
            Assert.True(file.Save(path));

            action = (Action)Open(File.ReadAllText(path)).Root.FindChildRecursive(Action.StaticTag);
            Assert.Equal(0x04u, action.Usage);
            Assert.Equal(Event.EnumDeviceType.Consumer, action.DeviceType);
            Assert.Equal(10u, action.Time);
        }

        [Fact]
        public void CloneOfControllerKeepsItsChildren()
        {
            Base root = Open(Text).Root;
            Controller controller = (Controller)root.FindChildRecursive(Controller.StaticTag);
            ControlList controls = (ControlList)controller.FindChild(ControlList.StaticTag);
            // Adds to the Controls collection only; the clone's collection stays empty, while its
            // child nodes are new copies.
            controls.Controls.Add((NodeControl)controls.GetChild(0));

            // The clone keeps the original's Guid.
            Controller clone = (Controller)controller.Clone(controller.Parent);
            Assert.Equal(controller.Guid, clone.Guid);
            ControlList cloneControls = (ControlList)clone.FindChild(ControlList.StaticTag);
            Assert.Equal(controls.NChildren, cloneControls.NChildren);
            Assert.NotSame(controls.GetChild(2), cloneControls.GetChild(2));
            Assert.Equal(2, cloneControls.GetChild(2).FindChild(Bands.StaticTag).NChildren);
            Assert.Empty(cloneControls.Controls);
        }

        [Fact]
        public void UnknownEnumValueIsReportedAndTheLoadGoesOn()
        {
            Pr0file file = Open("[Profile [ControllerList [Controller [ControlList "
                + "[ControlAxis Hid=0x00010030 RoleType=Sideways] [ControlHat Hid=0x00010039]]]]]");
            // The unknown RoleType Sideways gives one error on that axis, which keeps Virtual, and
            // the hat after it still loads.
            Assert.Single(file.Messages.Errors);
            Assert.IsType<ControlAxis>(file.Messages.Errors[0].Node);
            Assert.Equal(PersistRole.EnumRoleType.Virtual, ((ControlAxis)file.Messages.Errors[0].Node).RoleType);
            Assert.NotNull(file.Root.FindChildRecursive(ControlHat.StaticTag));
        }
    }
}
