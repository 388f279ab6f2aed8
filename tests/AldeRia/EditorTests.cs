using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AldeRia;
using BraveRia;
using BraveRia.Schema.SD;
using Xunit;
using Action = BraveRia.Schema.SD.Action;

namespace Tests.AldeRia
{
    /// <summary>
    /// The command editors and dialogs, shown under Xvfb; key and mouse input goes through the
    /// native stand-in (stubs/native/user32_input.c) to the low-level hooks.
    /// </summary>
    public class EditorTests
    {
        [DllImport("libwinstub.so")]
        static extern void keybd_event(byte vk, byte scan, uint flags, UIntPtr extra);

        [DllImport("libwinstub.so")]
        static extern void mouse_event(uint flags, int dx, int dy, int data, UIntPtr extra);

        static Control Find(Control parent, string name)
        {
            return parent.Controls.Find(name, true)[0];
        }

        static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static void Call(object o, string name, params object[] args)
        {
            o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        /// <summary>
        /// Clicks a context menu entry; when the click opens the dialog named, fill acts on it.
        /// </summary>
        static void Menu(Control strip, int index, string dialog = null, System.Action<Form> fill = null)
        {
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form.GetType().Name == dialog && form.Visible)
                    {
                        timer.Stop();
                        fill(form);
                        ((Button)Find(form, "ButtonOk")).PerformClick();
                        return;
                    }
                }
            };
            if (dialog != null)
                timer.Start();
            ((ContextMenuStrip)Field(strip, "m_contextmenu")).Items[index].PerformClick();
            timer.Dispose();
        }

        /// <summary>
        /// The caret threads run while their control is visible; they are let end before the form
        /// is disposed.
        /// </summary>
        static void Hide(Form form)
        {
            form.Hide();
            System.Threading.Thread.Sleep(400);
        }

        static CommandList Commands(params string[] names)
        {
            CommandList list = CommandList.CreateNode(null);
            foreach (string name in names)
            {
                CommandAction command = CommandAction.CreateNode(list);
                command.Name = name;
                command.Guid = Guid.NewGuid();
            }
            return list;
        }

        static void Expect(Base action, Event.EnumDeviceType device, uint usage, uint page, uint value, uint time)
        {
            Action a = (Action)action;
            Assert.Equal(new object[] { device, usage, page, value, time }, new object[] { a.DeviceType, a.Usage, a.Page, a.Value, a.Time });
        }

        [Fact]
        public void ActionCommandDialogRecordsKeysClickHotKeyAndTimes()
        {
            using (ActionCommandDialog dialog = new ActionCommandDialog("Fire"))
            {
                dialog.Show();
                Control block = Find(Find(dialog, "m_press"), "m_block");
                block.Focus();
                Application.DoEvents();
                keybd_event(0x41, 0x1E, 0, UIntPtr.Zero);      // A down
                keybd_event(0x41, 0x1E, 0, UIntPtr.Zero);      // held: no second press
                keybd_event(0x41, 0x1E, 2, UIntPtr.Zero);      // A up
                ((CheckBox)Find(dialog, "CheckRecord")).Checked = true;
                mouse_event(0x02, 0, 0, 0, UIntPtr.Zero);      // left button down
                mouse_event(0x04, 0, 0, 0, UIntPtr.Zero);      // left button up
                Menu(block, 12, "HotKeyDialog", form =>
                {
                    ListView list = (ListView)Find(form, "ListView");
                    foreach (ListViewItem item in list.Items)
                        item.Selected = (uint)item.Tag == 0xCD;
                });
                Menu(block, 15, "QuantizeTimeDialog", form => ((NumericUpDown)Find(form, "UpDownValue")).Value = 0.25M);
                ((CheckBox)Find(dialog, "CheckRecord")).Checked = false;
                Call(block, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, block.Height / 2, 0));
                Clipboard.Clear();
                Call(block, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, 10, block.Height / 2, 0));     // the menu, the clipboard empty
                Menu(block, 14, "SetDelayDialog", form => ((NumericUpDown)Find(form, "UpDownValue")).Value = 1.5M);
                Menu(block, 1);     // copy: the key as text beside the actions
                Assert.Equal("A", Clipboard.GetText());
                dialog.Refresh();

                CommandAction command = dialog.Command;
                Assert.Equal("Fire", command.Name);
                Assert.NotEqual(Guid.Empty, command.Guid);
                ActionBlock press = (ActionBlock)command.GetChild(0);
                Assert.Equal(ActionBlock.EnumBlockType.KeyPress, press.BlockType);
                Assert.Equal(5, press.NChildren);
                Expect(press.GetChild(0), Event.EnumDeviceType.Keyboard, 4, 7, 1, 1500);
                Expect(press.GetChild(1), Event.EnumDeviceType.Keyboard, 4, 7, 0, 250);
                Expect(press.GetChild(2), Event.EnumDeviceType.Mouse, 1, 9, 1, 250);
                Expect(press.GetChild(3), Event.EnumDeviceType.Mouse, 1, 9, 0, 250);
                Expect(press.GetChild(4), Event.EnumDeviceType.Consumer, 0xCD, 0x0C, 1, 250);
                Assert.Equal(3, command.NChildren);
                Hide(dialog);
            }
        }

        [Fact]
        public void InPlaceEditorKeepsASimpleCommand()
        {
            using (Form form = new Form())
            {
                ActionCommandEditor editor = new ActionCommandEditor();
                form.Controls.Add(editor);
                form.Show();
                editor.Command = CommandAction.CreateNode(null);
                Control block = Find(editor, "m_block");
                block.Focus();
                Application.DoEvents();
                keybd_event(0x11, 0x1D, 0, UIntPtr.Zero);      // Ctrl down
                keybd_event(0x43, 0x2E, 0, UIntPtr.Zero);      // C down
                keybd_event(0x43, 0x2E, 2, UIntPtr.Zero);
                keybd_event(0x11, 0x1D, 2, UIntPtr.Zero);
                CommandAction command = editor.Command;
                Assert.True(global::Zalvazo.ProfileControl.CommandOperations.IsSimpleCommand(command));
                ActionBlock press = (ActionBlock)command.GetChild(0);
                ActionBlock release = (ActionBlock)command.GetChild(1);
                Assert.Equal(ActionBlock.EnumBlockType.KeyRelease, release.BlockType);
                Expect(press.GetChild(0), Event.EnumDeviceType.Keyboard, 224, 7, 1, 0);
                Expect(press.GetChild(1), Event.EnumDeviceType.Keyboard, 6, 7, 1, 0);
                Expect(release.GetChild(0), Event.EnumDeviceType.Keyboard, 6, 7, 0, 0);
                Expect(release.GetChild(1), Event.EnumDeviceType.Keyboard, 224, 7, 0, 0);
                // A command without a KeyPress block opens empty, not with the last command's keys.
                editor.Command = CommandAction.CreateNode(null);
                Assert.Equal(0, editor.Command.GetChild(0).NChildren);
                using (Bitmap bitmap = new Bitmap(200, 40))
                using (Graphics graphics = Graphics.FromImage(bitmap))
                    ActionCommandEditor.DrawData(graphics, new Rectangle(0, 0, 200, 40), 40, command, null);
                Hide(form);
            }
        }

        [Fact]
        public void KeyNamesComeFromTheScanCode()
        {
            Assert.Equal("A", global::AldeRia.Utils.Keyboard.UsageToName(4));
            Assert.Equal("Up", global::AldeRia.Utils.Keyboard.UsageToName(82));      // extended 0x48
            Assert.Equal("Num 8", global::AldeRia.Utils.Keyboard.UsageToName(96));   // plain 0x48
            Assert.Equal("Usage:200", global::AldeRia.Utils.Keyboard.UsageToName(200));
        }

        [Fact]
        public void CycleAndTemporalDialogsBuildTheirListsFromTheCommands()
        {
            CommandList commands = Commands("Jump", "Duck");
            Clipboard.Clear();
            using (CycleCommandDialog cycle = new CycleCommandDialog())
            {
                cycle.CommandList = commands;
                cycle.Show();
                Control strip = Find(cycle, "m_cycles").Controls["m_cycles"];
                Call(strip, "ShowContextMenu", Point.Empty);
                Menu(strip, 11);    // Duck
                Menu(strip, 8);     // do nothing
                Menu(strip, 10);    // Jump
                CommandCycle command = cycle.Command;
                Assert.Equal(3, command.NChildren);
                Assert.Equal(((Command)commands.GetChild(1)).Guid, ((Cycle)command.GetChild(0)).Command);
                Assert.Equal(Guid.Empty, ((Cycle)command.GetChild(1)).Command);
                Assert.Equal(((Command)commands.GetChild(0)).Guid, ((Cycle)command.GetChild(2)).Command);
                Hide(cycle);
            }
            using (TemporalCommandDialog temporal = new TemporalCommandDialog())
            {
                temporal.CommandList = commands;
                temporal.Show();
                Control strip = Find(temporal, "m_temporal").Controls["m_temporal"];
                Call(strip, "ShowContextMenu", Point.Empty);
                Menu(strip, 12);    // Jump
                Menu(strip, 10);    // do nothing
                Call(strip, "ShowContextMenu", Point.Empty);
                Menu(strip, 6);     // select all
                Call(strip, "ShowContextMenu", Point.Empty);
                Menu(strip, 8, "SetDelayDialog", form => ((NumericUpDown)Find(form, "UpDownValue")).Value = 0.5M);
                temporal.Refresh();
                CommandTemporal command = temporal.Command;
                Assert.Equal(2, command.NChildren);
                Assert.Equal(((Command)commands.GetChild(0)).Guid, ((Temporal)command.GetChild(0)).Command);
                Assert.Equal(Guid.Empty, ((Temporal)command.GetChild(1)).Command);
                Assert.Equal(500u, ((Temporal)command.GetChild(1)).Time);
                Hide(temporal);
            }
        }

        [Fact]
        public void BandedEditorSplitsTheAxisAndSpacesTheBandsEvenly()
        {
            using (Form form = new Form())
            {
                BandedEditor editor = new BandedEditor();
                editor.Bounds = new Rectangle(0, 0, 200, 240);
                form.Controls.Add(editor);
                editor.Bands = Bands.CreateNode(null);
                form.Show();
                editor.AxisPercent = 30;
                editor.SplitAtAxisValue();
                editor.AxisPercent = 80;
                editor.SplitAtAxisValue();
                Assert.Equal(new uint[] { 30, 80, 100 }, BandValues(editor.Bands));
                foreach (ToolStrip strip in Find(editor, "toolStripContainer1").Controls.Find("toolStrip1", true))
                    strip.Items["Even"].PerformClick();
                form.Refresh();
                Assert.Equal(new uint[] { 33, 67, 100 }, BandValues(editor.Bands));

                // Minimum on the bottom: bands from y 40 up to 240, two pixels a percent. A click
                // splits at the pointer; a press on a band's bottom edge drags its low boundary.
                editor.CellHeight = 40;
                Call(editor, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 100, 60, 0));
                Assert.Equal(new uint[] { 33, 67, 90, 100 }, BandValues(editor.Bands));
                Call(editor, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 100, 104, 0));
                Call(editor, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 1, 100, 140, 0));
                Call(editor, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 100, 140, 0));
                Assert.Equal(new uint[] { 33, 50, 90, 100 }, BandValues(editor.Bands));

                // The bands are painted beside the tick columns, not over them.
                CommandList commands = CommandList.CreateNode(null);
                CommandAction command = CommandAction.CreateNode(commands);
                command.Guid = Guid.NewGuid();
                command.Name = "Fire";
                foreach (Band band in editor.Bands)
                    band.Command = command.Guid;
                using (Bitmap bitmap = new Bitmap(200, 240))
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    BandedEditor.DrawData(graphics, new Rectangle(0, 0, 200, 240), 40, null, SystemColors.Control, commands, ControlAxis.CreateNode(null), null,
                        editor.Bands, ControlAxis.EnumAxisOrientation.MinimumOnBottom, null, SystemColors.Window, true, true, 4, false, false);
                    Assert.Equal(SystemColors.Control.ToArgb(), bitmap.GetPixel(1, 50).ToArgb());
                    Assert.Equal(SystemColors.Control.ToArgb(), bitmap.GetPixel(198, 50).ToArgb());
                }
            }
        }

        static uint[] BandValues(Bands bands)
        {
            uint[] values = new uint[bands.NChildren];
            for (int i = 0; i < values.Length; i++)
                values[i] = ((Band)bands.GetChild(i)).Value;
            return values;
        }

        [Fact]
        public void EnvelopeDialogChangesTheCurve()
        {
            using (EnvelopeDialog dialog = new EnvelopeDialog())
            {
                Envelope envelope = Envelope.CreateNode(null);
                dialog.Envelope = envelope;
                dialog.Show();
                Control editor = Find(dialog, "m_envelope");
                RadioButton[] lower = (RadioButton[])Field(editor, "m_lowertypes");
                lower[2].PerformClick();
                ((TrackBar)Field(editor, "m_lower")).Value = 10000;
                ((CheckBox)Field(editor, "m_invert")).Checked = true;
                dialog.Refresh();
                Assert.Same(envelope, dialog.Envelope);
                Assert.Equal(Envelope.EnumCurveType.Cubic, envelope.LCurveType);
                Assert.Equal(Envelope.EnumCurveType.None, envelope.HCurveType);
                Assert.Equal(10000u, envelope.LCurve);
                Assert.True(envelope.Invert);
            }
        }

        [Fact]
        public void SlidersSetTheSensitivity()
        {
            // 1..30 over 290 pixels: 10 pixels a step, a click at x 125 gives 13.
            Rectangle rectangle = new Rectangle(0, 0, 290, 20);
            Directional directional = Directional.CreateNode(null);
            directional.Sensitivity = 5;
            Assert.True(DirectionalSensitivitySlider.ClickEdited(rectangle, 1, 30, directional, 125, 10));
            Assert.Equal(13u, directional.Sensitivity);
            Assert.False(DirectionalSensitivitySlider.ClickEdited(rectangle, 1, 30, directional, 125, 10));
            SensitivityNode axis = SensitivityNode.CreateNode(null);
            Assert.True(AxisSensitivitySlider.ClickEdited(rectangle, 1, 30, axis, 45, 10));
            Assert.Equal(5u, axis.Sensitivity);
        }
    }
}
