using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zalvazo.Devices;

namespace Tests.Devices
{
    /// <summary>
    /// The device classes over the device stand-in: each test plugs devices in by writing files
    /// into a folder of its own, named by ZALVAZO_DEVICES.
    /// </summary>
    public class DeviceTests : IDisposable
    {
        const string Alias = "ad4560db-1749-405c-a571-b09790fd7fc4";
        const string Balias = "9a8d7d69-c59d-41c9-9633-41ac8430f8ac";
        /// <summary>
        /// The Mouse file lists two interfaces and the Panel only the second of them; dpi2 and
        /// default.dpi2 are both 1600, the value Reset goes back to.
        /// </summary>
        const string Mouse = "vid=06A3\npid=0CCE\ninterfaces={6c3e1b52-7d8a-4f0e-9b57-2e4a1d9c0f31} {4d1e55b2-f16f-11cf-88cb-001111000030}\n"
            + "alias=" + Alias + "\nbalias=" + Balias + "\nprofile=\ndpimode=1\n"
            + "dpi2.x=1600\ndpi2.y=1600\ndefault.dpi2.x=1600\ndefault.dpi2.y=1600\nbuttons=4\nvalues=30:0:255\n";
        const string Panel = "vid=06A3\npid=0B4E\ninterfaces={4d1e55b2-f16f-11cf-88cb-001111000030}\n";

        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a folder of its own.
        /// </summary>
        readonly string m_dir = Path.Combine(Path.GetTempPath(), "devices-" + Guid.NewGuid().ToString("N"));

        public DeviceTests()
        {
            Directory.CreateDirectory(m_dir);
            Environment.SetEnvironmentVariable("ZALVAZO_DEVICES", m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        string Plug(string name, string text)
        {
            // The text goes to a dot-named file without the .dev ending first, then is moved or
            // swapped in whole, so a watcher never sees a half-written device file.
            string tmp = Path.Combine(m_dir, "." + name);
            File.WriteAllText(tmp, text);
            string path = Path.Combine(m_dir, name + ".dev");
            if (File.Exists(path))
                File.Replace(tmp, path, null);
            else
                File.Move(tmp, path);
            return path;
        }

        /// <summary>
        /// Takes the first device listed, so the folder must hold only one device under that
        /// interface.
        /// </summary>
        static string Link(Guid guid)
        {
            DeviceList list = new DeviceList(guid);
            list.EnumerateExistingDevices();
            return list.Devices[0].LinkName;
        }

        /// <summary>
        /// Up to 250 polls 20 ms apart, about five seconds; pump runs the message loop so window
        /// messages reach WndProc on this thread.
        /// </summary>
        static bool Wait(Func<bool> done, bool pump)
        {
            for (int i = 0; i < 250 && !done(); i++)
            {
                if (pump)
                    Application.DoEvents();
                Thread.Sleep(20);
            }
            return done();
        }

        class Window : Control
        {
            public DeviceList List;
            protected override void WndProc(ref Message m)
            {
                // Every message still reaches the base WndProc, whether or not the list was given
                // it.
                if (m.Msg == 0x219)
                    List.WndProcHook(m.Msg, m.WParam.ToInt32(), m.LParam);
                base.WndProc(ref m);
            }
        }

        [Fact]
        public void DeviceFileAddedAndRemovedReachesAWindow()
        {
            Device added = null, removed = null;
            Window window = new Window { List = new DeviceList(TorontoDevice.InterfaceGuid) };
            window.List.OnDeviceAdded += (s, e) => added = e.Device;
            window.List.OnDeviceRemoved += (s, e) => removed = e.Device;
            // Reading Handle creates the window handle, which RegisterForChanges is given.
            window.List.RegisterForChanges(window.Handle);

            string file = Plug("Mouse", Mouse);
            // Pumped, because the news comes through the window's messages on this thread.
            Assert.True(Wait(() => added != null, true));
            Assert.Equal(0x0CCE, added.Pid);
            File.Delete(file);
            Assert.True(Wait(() => removed != null, true));
            // The removed device is matched to the added one by LinkName.
            Assert.Equal(added.LinkName, removed.LinkName);
            window.List.UnregisterForChanges();
        }

        [Fact]
        public void DeviceFileAddedAndRemovedReachesTheListener()
        {
            Device added = null, removed = null;
            DeviceList list = new DeviceList(HidDevice.InterfaceGuid);
            list.OnDeviceAdded += (s, e) => added = e.Device;
            list.OnDeviceRemoved += (s, e) => removed = e.Device;
            list.StartListen();

            string file = Plug("Bip", Panel);
            // The listener needs no message loop, so nothing is pumped.
            Assert.True(Wait(() => added != null, false));
            Assert.Equal(0x06A3, added.Vid);
            Assert.Equal(0x0B4E, added.Pid);
            File.Delete(file);
            Assert.True(Wait(() => removed != null, false));
            list.StopListen();
        }

        [Fact]
        public void TorontoDeviceGivesAliasesAndKeepsTheProfile()
        {
            string file = Plug("Mouse", Mouse);
            string link = Link(TorontoDevice.InterfaceGuid);
            Assert.Equal(new Guid(Alias), TorontoDevice.GetAlias(link));
            Assert.Equal(new Guid(Balias), TorontoDevice.GetBalias(link));

            TorontoDevice device = new TorontoDevice(link);
            Assert.Equal(new Guid(Balias), device.Balias);
            // Setting Profile writes it into the device file at once.
            device.Profile = "/home/me/Profiles/Flight.pr0";
            Assert.Contains("profile=/home/me/Profiles/Flight.pr0", File.ReadAllText(file));
            Assert.Equal("/home/me/Profiles/Flight.pr0", TorontoDevice.GetActiveProfile(link));
            device.ClearProfile();
            // A fresh device reads the cleared profile back as empty.
            Assert.Equal("", new TorontoDevice(link).Profile);
        }

        [Fact]
        public void LinkNamingNoDeviceRaisesDeviceException()
        {
            Plug("Mouse", Mouse);
            // With no device behind the link the constructor throws, while the static getters give
            // Guid.Empty and null.
            string link = Link(TorontoDevice.InterfaceGuid).Replace("#MOUSE#", "#NONE#");
            Assert.Throws<DeviceException>(() => new TorontoDevice(link));
            Assert.Equal(Guid.Empty, TorontoDevice.GetAlias(link));
            Assert.Null(TorontoDevice.GetDriverVersion(link));
        }

        [Fact]
        public void DpiDeviceSetsCommitsReadsBackAndResets()
        {
            Plug("Mouse", Mouse);
            string link = Link(TorontoDevice.InterfaceGuid);
            DpiDevice dpi = new DpiDevice(new Device(link));
            // Slot 2 set through MouseDpi reads back through Dpi(1), once committed and read by a
            // new DpiDevice.
            dpi.MouseDpi(2, new DpiPair(1200, 1300));
            dpi.Commit();

            DpiPair back = new DpiDevice(new Device(link)).Dpi(1);
            Assert.Equal(1200, back.X);
            Assert.Equal(1300, back.Y);
            dpi.Reset();
            // Reset brings slot 2 back to its default of 1600; slot 3 is not in the file, so it
            // reads as null.
            Assert.Equal(1600, dpi.MouseDpi(2).Y);
            Assert.Null(dpi.MouseDpi(3));
        }

        [Fact]
        public void ButtonPressedInTheFileReachesTheReadersHandler()
        {
            Plug("Mouse", Mouse);
            HidControlEventArgs pressed = null;
            HidDeviceReader reader = new HidDeviceReader(Link(TorontoDevice.InterfaceGuid), (s, e) => pressed = e);
            reader.StartReadThread();
            // Lets the read thread read the file as first plugged, so the rewrite below shows as a
            // change.
            Thread.Sleep(100);

            Plug("Mouse", Mouse + "button.3=1\n");
            Assert.True(Wait(() => pressed != null, false));
            // button.3=1 in the file arrives as id 0x90003 with value 1.
            Assert.Equal(0x90003u, pressed.Id);
            Assert.Equal(1, pressed.Value);
            Assert.Same(reader, pressed.Sender.ParentHidReader);
            reader.Close();
        }

        [Fact]
        public void BipColourPacketLandsInThePanelsFile()
        {
            string file = Plug("Bip", Panel);
            BipDevice bip = new BipDevice(new Device(Link(HidDevice.InterfaceGuid)));
            byte[] packet = BipDevice.CreateColourDataPacket();
            BipDevice.SetLedColourData(packet, 0, BipDevice.LensColour.RED);
            BipDevice.SetLedColourData(packet, 9, BipDevice.LensColour.AMBER);
            bip.SendColourData(packet);
            // Brightness 60 is written as hex 3C.
            bip.SendLedBrightness(60);

            string text = File.ReadAllText(file);
            Assert.Contains("feature.B2=B2 00 02 00 01 02 00", text);
            Assert.Contains("feature.B1=B1 3C", text);
        }
    }
}
