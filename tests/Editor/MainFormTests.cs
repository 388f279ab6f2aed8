using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BraveRia;
using BraveRia.Schema.SD;
using Xunit;
using Zalvazo.CustomArgs;
using Zalvazo.DeviceSeeds;
using Zalvazo.Devices;
using Zalvazo.Interfaces;
using Zalvazo.ProfileEditor_Control;
using Zalvazo.ProfileEvents;

namespace Tests.Editor
{
    /// <summary>
    /// One editor, with one device plugged in through the stand-in: a device file whose balias is
    /// a shipped seed's controller.
    /// </summary>
    public sealed class EditorFixture : IDisposable
    {
        /// <summary>
        /// A fresh folder per fixture, so device files and saved profiles from another run never
        /// show up here.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "editor-" + Guid.NewGuid().ToString("N"));
        public readonly string Device;
        public readonly Seed Seed;
        public readonly EditorHost Host;

        /// <summary>
        /// Kept so Dispose can put the variable back as it was.
        /// </summary>
        readonly string m_devices = Environment.GetEnvironmentVariable("ZALVAZO_DEVICES");

        public EditorFixture()
        {
            Directory.CreateDirectory(Dir);
            // Set before the seeds load and the editor starts, so both take Dir as the devices
            // folder.
            Environment.SetEnvironmentVariable("ZALVAZO_DEVICES", Dir);
            Seeds.Instance.LoadSeeds();
            // A seed whose controller has buttons 2 and 3
            foreach (Seed s in Seeds.Instance)
            {
                // The loop runs over every seed, but the null check keeps the first match. If no
                // seed matches, Seed stays null and Plug below throws on Seed.Guid.
                ControlList controls = (ControlList)s.Controller.FindChildRecursive(ControlList.StaticTag);
                if (Seed == null && ControlProgrammable.FindProgrammableControl(0x00090002, controls) is ControlButton
                    && ControlProgrammable.FindProgrammableControl(0x00090003, controls) is ControlButton)
                    Seed = s;
            }
            // The balias is the seed's own guid, which is what Link looks up. The alias picks the
            // skin.
            Device = Plug("Pad.dev", Seed.Guid, "14f77a73-1e44-4cd4-86f3-4aabd1db018a");
            Tests.Controllers.ControllerTests.Install();
            Host = new EditorHost();
        }

        /// <summary>
        /// Plugs in a device of a seed's controller, with the skin an alias names.
        /// </summary>
        public string Plug(string name, Guid balias, string alias)
        {
            string device = Path.Combine(Dir, name);
            // Buttons 2 and 3 start at 0. Set rewrites them to simulate a press or a release.
            File.WriteAllText(device, "vid=06A3\npid=0C80\ninterfaces={6c3e1b52-7d8a-4f0e-9b57-2e4a1d9c0f31} {4d1e55b2-f16f-11cf-88cb-001111000030}\n"
                + "alias=" + alias + "\nbalias=" + balias + "\nprofile=\nbuttons=12\nvalues=30:0:255 31:0:255\n"
                + "button.2=0\nbutton.3=0\nvalue.30=128\nvalue.31=128\n");
            return device;
        }

        public string Link
        {
            // Looked up again on every read.
            get { return Seeds.Instance.FindPluggedInDeviceWithBalias(Seed.Guid).LinkName; }
        }

        /// <summary>
        /// Sets a key of the device file, as a user editing it would.
        /// </summary>
        public void Set(string key, string value)
        {
            // Only keys already in the file are replaced; a missing key is not added. The whole
            // file is rewritten, as an editor saving it would do.
            string[] lines = File.ReadAllLines(Device);
            for (int i = 0; i < lines.Length; i++)
                if (lines[i].StartsWith(key + "="))
                    lines[i] = key + "=" + value;
            File.WriteAllLines(Device, lines);
        }

        public void Dispose()
        {
            // The editor goes first, so it is not left reading a device that is about to vanish.
            Host.Dispose();
            // Unplugged, the device ends the reads of every editor that opened it.
            Directory.Delete(Dir, true);
            // Gives those reads time to end before the variable is restored.
            Thread.Sleep(500);
            Environment.SetEnvironmentVariable("ZALVAZO_DEVICES", m_devices);
        }
    }

    /// <summary>
    /// One fixture for the whole class, so all tests share one editor and one device. Each test
    /// starts from New() and puts back any device change it makes.
    /// </summary>
    public class MainFormTests : IClassFixture<EditorFixture>
    {
        readonly EditorFixture m_fx;
        readonly EditorHost m_host;

        public MainFormTests(EditorFixture fx)
        {
            m_fx = fx;
            m_host = fx.Host;
        }

        ProfileDoc Doc
        {
            get { return m_host.Editor.ProfileDocument; }
        }

        string NewPath(string name)
        {
            // Inside Dir, so Dispose removes the saved profiles too.
            return Path.Combine(m_fx.Dir, name + ".pr0");
        }

        [Fact]
        public void NewGivesTheSeedsController()
        {
            New();
            Assert.Equal(m_fx.Seed.Guid, Doc.CurrentController.Guid);
            ControlList controls = (ControlList)Doc.CurrentController.FindChildRecursive(ControlList.StaticTag);
            Assert.Equal(m_fx.Seed.Controller.FindChildRecursive(ControlList.StaticTag).NChildren, controls.NChildren);
            // A new document holds the seed's controller, but no profile has been loaded from a
            // file.
            Assert.False(Doc.IsProfileLoaded);
        }

        [Fact]
        public void SaveAsSaveAndOpenGoThroughTheFile()
        {
            string first = NewPath("first"), second = NewPath("second");
            New();
            // The path answers the save dialog. The profile's Name comes from the file name.
            m_host.Click("m_toolStripButtonSave", first);
            Assert.Contains("Name=first", File.ReadAllText(first));
            Assert.Equal(first, Doc.Doc.Title.Path);

            // Get runs the delegate on the editor's thread. The 0 is returned only because Get
            // takes a function.
            m_host.Get(delegate { Doc.SetDirty(); return 0; });
            // The file is deleted so its return proves that Save wrote to the remembered path
            // without asking.
            File.Delete(first);
            m_host.Click("m_toolStripButtonSave");
            Assert.True(File.Exists(first));
            Assert.False(Doc.IsDirty);

            // Save As is reached through the Save split button's drop-down, not the main tool
            // strip.
            m_host.Do(delegate { ((ToolStripSplitButton)Item("m_toolStripButtonSave")).DropDownItems["m_toolStripMenuItemSaveAs"].PerformClick(); }, second);
            Assert.Contains("Name=second", File.ReadAllText(second));

            // Cleared first, so Open has to bring the profile back from the file.
            New();
            m_host.Click("m_toolStripButtonOpen", first);
            Assert.Equal(first, Doc.Doc.Title.Path);
            Assert.Equal("first", Doc.CurrentProfile.Name);
            Assert.Equal(m_fx.Seed.Guid, Doc.CurrentController.Guid);
        }

        [Fact]
        public void AChangedDocumentAsksBeforeClosing()
        {
            New();
            m_host.Get(delegate { Doc.SetDirty(); return 0; });
            // Cancel keeps the changed document. No discards it, and New then goes ahead.
            m_host.Click("m_toolStripButtonNew", "Cancel");
            Assert.True(Doc.IsDirty);
            m_host.Click("m_toolStripButtonNew", "No");
            Assert.False(Doc.IsDirty);
        }

        [Fact]
        public void PrintWritesAPdfPage()
        {
            string pdfs = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
            Directory.CreateDirectory(pdfs);
            // Counted first, because the folder may already hold PDFs from earlier runs.
            int before = Directory.GetFiles(pdfs, "*.pdf").Length;
            m_host.Click("m_toolStripButtonPrint", "accept");
            Assert.True(m_host.WaitFor(delegate { return Directory.GetFiles(pdfs, "*.pdf").Length > before; }));
        }

        [Fact]
        public void Pr0fileLeavesTheSavedProfileOnTheDevice()
        {
            string path = NewPath("onDevice");
            New();
            m_host.Click("m_toolStripButtonPr0file", path);
            Assert.True(File.Exists(path));
            Assert.Equal(path, new TorontoDevice(m_fx.Link).Profile);
        }

        [Fact]
        public void TestProfilePutsATemporaryProfileOnTheDeviceLogsKeysAndOkRestoresTheOldOne()
        {
            string old = NewPath("old");
            // An empty file is enough: only its path is compared.
            File.WriteAllText(old, "");
            new TorontoDevice(m_fx.Link).Profile = old;
            string during = null, text = null, log = null;
            // The check runs while the Testing dialog is open, so it sees the temporary profile
            // that is on the device at that moment.
            m_host.Click("toolStripTestButton", (Func<Form, bool>)delegate(Form dialog)
            {
                if (!(dialog is Testing))
                    return false;
                during = new TorontoDevice(m_fx.Link).Profile;
                text = File.ReadAllText(during);
                Control box = dialog.Controls["tbTest"];
                // OnKeyDown is protected, so it is invoked through reflection to feed F to the box
                // as if it were typed.
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { new KeyEventArgs(Keys.F) });
                log = box.Text;
                return true;
            }, "OK");
            Assert.NotEqual(old, during);
            Assert.Contains(m_fx.Seed.Guid.ToString(), text);
            Assert.Contains("F", log);
            // After OK, the device points at the old profile again, and the temporary file is
            // gone.
            Assert.Equal(old, new TorontoDevice(m_fx.Link).Profile);
            Assert.False(File.Exists(during));
        }

        [Fact]
        public void DeviceButtonsSelectControlsAndShiftCombosSwitchShiftStates()
        {
            int selected = -1;
            Shift shift = null;
            // selected stays -1 until a selection event arrives.
            EventsInstance.Events.ControlSelectionChange.Register(delegate(ControlSelectionChangeArgs a) { selected = a.Index; });
            EventsInstance.Events.ShiftStateSelectionChange.Register(delegate(ShiftStateSelectionChangeArgs a) { shift = a.ShiftState; });

            New();
            // Pressing button 3 on the device selects the control whose HID is button 3.
            m_fx.Set("button.3", "1");
            Assert.True(m_host.WaitFor(delegate { return selected >= 0; }));
            Assert.Equal(0x00090003u, ((ControlList)Doc.CurrentController.FindChildRecursive(ControlList.StaticTag)).Controls[selected].Hid);
            // Released before the combo exists, so it cannot take part in it.
            m_fx.Set("button.3", "0");

            Shift combo = m_host.Get(delegate
            {
                // Built on the editor's thread. The broadcast is what makes the editor aware of
                // the new combo on button 2.
                Shift s = Shift.CreateNode(Doc.ShiftList);
                s.Guid = Guid.NewGuid();
                ButtonCombo buttons = new ButtonCombo(s);
                new ButtonHid(buttons).Value = 0x00090002;
                EventsInstance.Events.ControlDataChange.Broadcast(new ControlDataChangeArgs(buttons));
                return s;
            });
            m_fx.Set("button.2", "1");
            // Reference equality: the event has to carry this very node.
            Assert.True(m_host.WaitFor(delegate { return shift == combo; }));
            m_fx.Set("button.2", "0");
            // Releasing the combo button switches to some other shift.
            Assert.True(m_host.WaitFor(delegate { return shift != null && shift != combo; }));
        }

        [Fact]
        public void UnpluggingTheDeviceDisablesPr0fileAndTest()
        {
            Assert.True(m_host.Get(delegate { return m_host.Editor.EnableProfile && m_host.Editor.EnableTest; }));
            string away = m_fx.Device + ".away";
            // Moving the file away unplugs the device. The finally block puts it back because the
            // rest of the class shares this device.
            File.Move(m_fx.Device, away);
            try
            {
                Assert.True(m_host.WaitFor(delegate { return !m_host.Editor.EnableProfile && !m_host.Editor.EnableTest; }));
            }
            finally
            {
                File.Move(away, m_fx.Device);
            }
            Assert.True(m_host.WaitFor(delegate { return m_host.Editor.EnableProfile; }));
        }

        [Fact]
        public void StartupPageRemembersItsCheckBox()
        {
            // false runs first, then true, so the test fails whether the page saves nothing or
            // always saves the same value.
            foreach (bool show in new bool[] { false, true })
            {
                m_host.Do(delegate
                {
                    StartupPage page = new StartupPage();
                    // The check box is set once the page is on screen. The "OK" answer then closes
                    // the dialog that ShowDialog blocks on.
                    page.Shown += delegate
                    {
                        ((CheckBox)EditorHost.Find(page, typeof(CheckBox))).Checked = show;
                    };
                    page.ShowDialog();
                }, "OK");
                // A fresh page reads the setting back from where the first one saved it.
                Assert.Equal(show, m_host.Get(delegate { return new StartupPage().ShowStartupPage; }));
            }
        }

        /// <summary>
        /// A new document, after a clean one
        /// </summary>
        void New()
        {
            // Marked clean so that New does not stop to ask about unsaved changes.
            m_host.Get(delegate { Doc.Doc.Title.IsDirty = false; return 0; });
            m_host.Click("m_toolStripButtonNew");
        }

        ToolStripItem Item(string name)
        {
            return ((ToolStrip)EditorHost.Find(m_host.Editor, typeof(ToolStrip))).Items[name];
        }
    }
}
