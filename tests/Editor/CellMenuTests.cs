using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AldeRia;
using BraveRia;
using BraveRia.Schema.SD;
using Pr0fileEditorForms;
using Tests.Views;
using Xunit;
using Zalvazo.DeviceSeeds;

namespace Tests.Editor
{
    /// <summary>
    /// A control's cell, in the view the editor shows for a plugged stick (BmpView) and a plugged
    /// mouse (GridView under Mono), programs the control through the cell's menu; the profile is
    /// saved and opened again.
    /// </summary>
    public class CellMenuTests : IClassFixture<EditorFixture>, IDisposable
    {
        /// <summary>
        /// The balias of each plugged device; New picks the seed with that Guid and the editor's
        /// current controller must carry it.
        /// </summary>
        static readonly Guid Stick = new Guid("9e513d71-8b0c-40f7-9ddf-e7e308a65cd0");
        static readonly Guid Mouse = new Guid("9a8d7d69-c59d-41c9-9633-41ac8430f8ac");
        const uint XAxis = 0x00010030, YAxis = 0x00010031;

        readonly EditorFixture m_fx;
        readonly EditorHost m_host;
        readonly int m_plugged;

        /// <summary>
        /// The stick and the mouse are plugged in, and the editor has seen them come.
        /// </summary>
        public CellMenuTests(EditorFixture fx)
        {
            m_fx = fx;
            m_host = fx.Host;
            // Counted before plugging, as the fixture's editor may already list devices; both
            // waits compare against this number.
            m_plugged = m_host.Get(delegate { return Seeds.Instance.DeviceList.Devices.Count; });
            fx.Plug("Stick.dev", Stick, "b2a6c52e-4e2b-41b7-b7a8-1af348a21993");
            fx.Plug("Mouse.dev", Mouse, "fa5bd368-039f-4360-882d-6aae5d56557e");
            Assert.True(m_host.WaitFor(delegate { return Seeds.Instance.DeviceList.Devices.Count == m_plugged + 2; }));
        }

        /// <summary>
        /// Unplugged while the editor listens, as the next editor expects to find the devices.
        /// </summary>
        public void Dispose()
        {
            // The fixture's seed is made current again before the devices go.
            m_host.Get(delegate { Seeds.Instance.CurSeed = m_fx.Seed; return 0; });
            File.Delete(Path.Combine(m_fx.Dir, "Stick.dev"));
            File.Delete(Path.Combine(m_fx.Dir, "Mouse.dev"));
            // Waits for the count to fall back, so the next test starts from the same number.
            Assert.True(m_host.WaitFor(delegate { return Seeds.Instance.DeviceList.Devices.Count == m_plugged; }));
        }

        [Fact]
        public void ButtonsGetAMacroACycleAndATimedCommandAndOneIsUnprogrammed()
        {
            New(Stick);
            // Each Dialog answer fills its dialog and presses the accept button.
            Choose(0x00090001, new[] { Localize.CommandNewMacro }, Dialog(delegate(Form d)
            {
                d.Controls.Find("EditName", true)[0].Text = "Fire";
                ((CheckBox)d.Controls.Find("CheckPress", true)[0]).Checked = true;
            }));
            Choose(0x00090002, new[] { Localize.CommandNewAdvanced, AldeRiaRes.Resource.Manager.GetString("title_cyclecommand") }, Dialog(delegate(Form d)
            {
                d.Controls.Find("EditName", true)[0].Text = "Cycle";
                Strip(d.Controls.Find("m_cycles", true)[0].Controls["m_cycles"], 10);     // Fire
            }));
            Choose(0x00090002, new[] { "Cycle" });     // its own command, in place: the name above the strip, OK beside it
            m_host.Do(delegate
            {
                CycleCommandEditor editor = InplaceEditor<CycleCommandEditor>();
                Assert.True(editor.Controls["m_name"].Bottom <= editor.Controls["m_cycles"].Top);
                Assert.True(editor.Controls["m_ok"].Visible);
                ((Button)editor.Controls["m_ok"]).PerformClick();
            });
            Choose(0x00090003, new[] { Localize.CommandNewAdvanced, AldeRiaRes.Resource.Manager.GetString("title_temporalcommand") }, Dialog(delegate(Form d)
            {
                d.Controls.Find("EditName", true)[0].Text = "Timed";
                Strip(d.Controls.Find("m_temporal", true)[0].Controls["m_temporal"], 12);     // Fire
            }));
            Choose(0x00090004, new[] { Localize.CommandNewKeyPresses });
            // Key presses are edited in place, with no dialog, so the text goes straight into the
            // editor's first text box.
            m_host.Do(delegate { InplaceEditor<ActionCommandEditor>().Controls.OfType<TextBox>().First().Text = "Keys"; });
            // Closing the in-place editor with OK keeps the Keys command.
            ClickOutside();
            // Unprogramming the control leaves the Keys command in the profile's list, as the last
            // assertion checks.
            Choose(0x00090004, new[] { Localize.Unprogrammed });

            // Only what survives a save and a reopen is checked.
            Shift shift = SaveAndOpen();
            CommandList commands = (CommandList)m_host.Editor.ProfileDocument.CurrentProfile.FindChildRecursive(CommandList.StaticTag);
            CommandAction fire = (CommandAction)Command(shift, 0x00090001, commands);
            Assert.Equal("Fire", fire.Name);
            Assert.Equal(ActionBlock.EnumPlaybackType.Macro, ((ActionBlock)fire.GetChild(0)).PlaybackType);
            CommandCycle cycle = (CommandCycle)Command(shift, 0x00090002, commands);
            // Cycle and Temporal both refer to Fire by its Guid.
            Assert.Equal(fire.Guid, ((Cycle)cycle.GetChild(0)).Command);
            CommandTemporal timed = (CommandTemporal)Command(shift, 0x00090003, commands);
            Assert.Equal(fire.Guid, ((Temporal)timed.GetChild(0)).Command);
            Assert.False(((ControlProgrammable)shift.FindControl(0x00090004)).Programmed);
            Assert.Contains(commands.OfType<Command>(), c => c.Name == "Keys");
        }

        [Fact]
        public void AnAxisGetsBandsACurveAndASensitivity()
        {
            New(Stick);
            Choose(XAxis, new[] { Localize.EditBands });
            m_host.Do(delegate
            {
                BandedEditor banded = InplaceEditor<BandedEditor>();
                Assert.True(banded.Controls["toolStripContainer1"].Bottom <= banded.CellHeight);     // the toolbar above the bands
                GridViewsTests.Raise(banded, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 100, 85, 0));     // in the band: split there
                ((ToolStrip)banded.Controls.Find("toolStrip1", true)[0]).Items["OkButton"].PerformClick();
            });
            // The third lower-curve radio button is clicked; it reads back below as Cubic in
            // LCurveType.
            Choose(XAxis, new[] { AldeRiaRes.Resource.Manager.GetString("title_envelope") }, Dialog(delegate(Form d)
            {
                Control editor = d.Controls.Find("m_envelope", true)[0];
                using (Form other = new AldeRiaRes.SetDelayResource())     // scaled once, as every dialog
                    foreach (string name in new[] { "ButtonOk", "ButtonCancel" })
                    {
                        Assert.Equal(other.Controls[name].Size, d.Controls[name].Size);
                        Assert.True(d.ClientRectangle.Contains(d.Controls[name].Bounds));
                    }
                Assert.All(editor.Controls.OfType<Panel>(), row => Assert.True(editor.ClientRectangle.Contains(row.Bounds)));
                ((RadioButton[])editor.GetType().GetField("m_lowertypes", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor))[2].PerformClick();
            }));
            Choose(XAxis, new[] { Localize.Sensitivity });
            Slide<AxisSensitivitySlider>(10);

            ControlProgrammable x = (ControlProgrammable)SaveAndOpen().FindControl(XAxis);
            // The one split in the band leaves two bands.
            Assert.Equal(2, x.FindChild(Bands.StaticTag).NChildren);
            Assert.Equal(Envelope.EnumCurveType.Cubic, ((Envelope)x.FindChild(Envelope.StaticTag)).LCurveType);
            // 13 is the value Slide sets by clicking 125 pixels in.
            Assert.Equal(13u, ((SensitivityNode)x.FindChild(SensitivityNode.StaticTag)).Sensitivity);
        }

        [Fact]
        public void AMousesXAndYSensitivityMoveTogether()
        {
            New(Mouse);
            Choose(XAxis, new[] { Localize.Sensitivity });
            Slide<MouseSlider>(16);     // the middle strip: X and Y

            Shift shift = SaveAndOpen();
            // One slide on the middle strip sets both MouseX and MouseY to 13.
            Assert.Equal(13u, ((MouseX)shift.FindControl(XAxis).FindChild(MouseX.StaticTag)).Sensitivity);
            Assert.Equal(13u, ((MouseY)shift.FindControl(YAxis).FindChild(MouseY.StaticTag)).Sensitivity);
        }

        /// <summary>
        /// A new document for a plugged device, its seed chosen as the window chooses it.
        /// </summary>
        void New(Guid balias)
        {
            m_host.Get(delegate
            {
                // If several seeds carry the Guid, the last one stays current.
                foreach (Seed seed in Seeds.Instance)
                    if (seed.Guid == balias)
                        Seeds.Instance.CurSeed = seed;
                // Marked clean, since New is clicked with no dialog answers and Do throws on any
                // dialog it was not given.
                m_host.Editor.ProfileDocument.Doc.Title.IsDirty = false;
                return 0;
            });
            m_host.Click("m_toolStripButtonNew");
            Assert.Equal(balias, m_host.Editor.ProfileDocument.CurrentController.Guid);
        }

        Shift SaveAndOpen()
        {
            // A new file name for every save, in the fixture's folder.
            string path = Path.Combine(m_fx.Dir, Guid.NewGuid().ToString("N") + ".pr0");
            // Answer treats a string with '/' as a file path, so the path must contain one.
            m_host.Click("m_toolStripButtonSave", path);
            // New in between, so Open has to load the saved file.
            m_host.Click("m_toolStripButtonNew");
            m_host.Click("m_toolStripButtonOpen", path);
            return (Shift)m_host.Editor.ProfileDocument.CurrentController.FindChildRecursive(Shift.StaticTag);
        }

        static Command Command(Shift shift, uint hid, CommandList commands)
        {
            return commands.GetCommand(((ControlProgrammable)shift.FindControl(hid)).Command(1));
        }

        Control Panel
        {
            // Single: the shown view must hold exactly one Panel; the cells are Labels in it and
            // the in-place editors sit beside them.
            get { return ((Control)GridViewsTests.Shown(m_host.Editor)).Controls.OfType<Panel>().Single(); }
        }

        /// <summary>
        /// Clicks the control's cell, then the menu's entries in turn, answering the dialogs.
        /// </summary>
        void Choose(uint hid, string[] entries, params object[] answers)
        {
            m_host.Do(delegate
            {
                // A cell is the Label whose Tag is the control's hid.
                Label cell = Panel.Controls.OfType<Label>().Single(l => l.Tag is uint && (uint)l.Tag == hid);
                GridViewsTests.Raise(cell, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                Entries(entries);
            }, answers);
        }

        /// <summary>
        /// Clicks the entries of the menu on screen in turn, each opening the next one's submenu.
        /// Mono keeps every tool strip in ToolStripManager's list.
        /// </summary>
        internal static void Entries(params string[] entries)
        {
            // Mono's private toolstrips list holds WeakReferences; a collected strip has a null
            // Target and drops out at OfType, and exactly one visible ContextMenuStrip must
            // remain.
            IList strips = (IList)typeof(ToolStripManager).GetField("toolstrips", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            ToolStripItemCollection items = strips.Cast<WeakReference>().Select(w => w.Target).OfType<ContextMenuStrip>().Single(m => m.Visible).Items;
            foreach (string entry in entries)
            {
                ToolStripMenuItem item = items.OfType<ToolStripMenuItem>().Single(i => i.Text == entry);
                Assert.True(item.Visible);
                // Every entry but the last opens its submenu; the last is clicked.
                if (entry != entries.Last())
                {
                    item.ShowDropDown();
                    items = item.DropDownItems;
                }
                else
                    item.PerformClick();
            }
        }

        static Func<Form, bool> Dialog(Action<Form> fill)
        {
            return delegate(Form dialog)
            {
                fill(dialog);
                // Returning true lets Do dequeue this answer after a single call.
                dialog.AcceptButton.PerformClick();
                return true;
            };
        }

        /// <summary>
        /// Right-clicks a command strip and clicks one of its menu's entries.
        /// </summary>
        static void Strip(Control strip, int entry)
        {
            // Items[entry] counts separators too, as every item in the collection does.
            strip.GetType().GetMethod("ShowContextMenu", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(strip, new object[] { System.Drawing.Point.Empty });
            ((ContextMenuStrip)strip.GetType().GetField("m_contextmenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(strip)).Items[entry].PerformClick();
        }

        T InplaceEditor<T>() where T : Control
        {
            return Panel.Controls.OfType<T>().Single();
        }

        /// <summary>
        /// A click in the view outside the cells closes the in-place editor with OK.
        /// </summary>
        void ClickOutside()
        {
            m_host.Do(delegate { GridViewsTests.Raise(Panel, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, Panel.Width - 5, Panel.Height - 5, 0)); });
        }

        /// <summary>
        /// Clicks the slider 125 pixels in (the sensitivity 13 of 1..30 over its 290) once it shows.
        /// </summary>
        void Slide<T>(int y) where T : Control
        {
            // The slider appears some time after the menu entry is clicked.
            Assert.True(m_host.WaitFor(delegate { return Panel.Controls.OfType<T>().Any(); }));
            m_host.Do(delegate
            {
                T slider = InplaceEditor<T>();
                // Down then up at the same point, so the slider takes one value.
                GridViewsTests.Raise(slider, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 125, y, 0));
                GridViewsTests.Raise(slider, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 125, y, 0));
            });
            // The slider closing shows the value was taken.
            Assert.True(m_host.WaitFor(delegate { return !Panel.Controls.OfType<T>().Any(); }));
        }
    }
}
