using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests.ProFlight
{
    /// <summary>
    /// ProFlightPlugin run as its user runs it, from out/, with a temporary home, devices folder
    /// (ZALVAZO_DEVICES) and simulator variables file (SIM_VARIABLES).
    /// </summary>
    public class ProFlightTests
    {
        static readonly string Out = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "out"));

        // The same aircraft as SimConnect and as FSUIPC sees it: landing lights on, gear down,
        // one engine running normally.
        const string SimConnectVariables = "LIGHT LANDING = 1\nGEAR TOTAL PCT EXTENDED = 1\nSUCTION PRESSURE = 5\nNUMBER OF ENGINES = 1\n"
            + "GENERAL ENG OIL PRESSURE:1 = 60\nGENERAL ENG OIL TEMPERATURE:1 = 80\nGENERAL ENG FUEL PRESSURE:1 = 20\n";
        const string FsuipcVariables = "0x0D0C = 4\n0x0BEC = 16383\n0x0BF0 = 16383\n0x0BF4 = 16383\n0x0B18 = 5\n0x0AEC = 1\n"
            + "0x08BA = 16384\n0x08B8 = 8192\n";

        static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "proflight-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "devices"));
            return dir;
        }

        static Process Start(string file, string args, string dir)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, args);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.WorkingDirectory = dir;
            info.EnvironmentVariables["HOME"] = dir;
            info.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
            info.EnvironmentVariables.Remove("XDG_DATA_HOME");
            info.EnvironmentVariables["ZALVAZO_DEVICES"] = Path.Combine(dir, "devices");
            info.EnvironmentVariables["SIM_VARIABLES"] = Path.Combine(dir, "vars.txt");
            return Process.Start(info);
        }

        static Process Plugin(string dir, string args)
        {
            return Start("mono", Path.Combine(Out, "ProFlightPlugin.exe") + " " + args, dir);
        }

        static string Run(string dir, string args)
        {
            Process p = Plugin(dir, args);
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }

        static string Lenses(string dir, string panel = "BIP.dev")
        {
            string line = File.ReadAllLines(Path.Combine(dir, "devices", panel)).FirstOrDefault(l => l.StartsWith("feature.B2="));
            return line == null ? null : line.Substring(11);
        }

        static void WaitForLenses(string dir, string packet, string panel = "BIP.dev")
        {
            for (int i = 0; i < 100 && Lenses(dir, panel) != packet; i++)
                Thread.Sleep(200);
            Assert.Equal(packet, Lenses(dir, panel));
        }

        [Fact]
        public void HelpDescribesTheSwitches()
        {
            string output = Run(TempDir(), "-h");
            Assert.Contains("-install, -i : Locates the exe.xml and adds", output);
            Assert.Contains("-uninstall, -u : Locates the exe.xml and removes", output);
        }

        [Fact]
        public void InstallAddsOneEntryToEachExeXmlAndUninstallTakesItOut()
        {
            string home = TempDir();
            string fsx = Directory.CreateDirectory(Path.Combine(home, ".config", "Microsoft", "fsx")).FullName;
            string p3d = Directory.CreateDirectory(Path.Combine(home, ".local", "share", "Lockheed Martin", "Prepar3D")).FullName;
            File.WriteAllText(Path.Combine(p3d, "exe.xml"), "<?xml version=\"1.0\" encoding=\"Windows-1252\"?>\n"
                + "<SimBase.Document Type=\"Launch\" version=\"1,0\"><Launch.Addon><Name>Other</Name></Launch.Addon></SimBase.Document>");

            Run(home, "-i");
            Run(home, "-i");
            foreach (string dir in new string[] { fsx, p3d })
            {
                string xml = File.ReadAllText(Path.Combine(dir, "exe.xml"));
                Assert.Single(xml.Split(new string[] { "<Name>ProFlight Plugin</Name>" }, StringSplitOptions.None).Skip(1));
                Assert.Contains("<Path>" + Path.Combine(Out, "ProFlightPlugin.exe") + "</Path>", xml);
            }

            Run(home, "-u");
            Assert.False(File.Exists(Path.Combine(fsx, "exe.xml")));
            string left = File.ReadAllText(Path.Combine(p3d, "exe.xml"));
            Assert.DoesNotContain("ProFlight Plugin", left);
            Assert.Contains("<Name>Other</Name>", left);
        }

        /// <summary>
        /// Lens 8 GearDown and 16 LandingLights are green, 0 MasterWarning and 2 EngineFire red
        /// (BipProgramming.txt); the packet holds 3 bytes of green bits, then 3 of red bits.
        /// </summary>
        [Theory]
        [InlineData("-l", SimConnectVariables, "LIGHT LANDING = 1", "ENG ON FIRE:1 = 1", "PARTIAL PANEL AVIONICS = 1")]
        [InlineData("-f", FsuipcVariables, "0x0D0C = 4", "0x3366 = 1", "0x0B6A = 1")]
        public void LensesFollowTheSimulatorAndGoOffWhenItStops(string mode, string variables, string landingLights, string engineFire, string electricalFailure)
        {
            string dir = TempDir();
            File.Copy(Path.Combine(Out, "devices", "BIP.dev"), Path.Combine(dir, "devices", "BIP.dev"));
            File.WriteAllText(Path.Combine(dir, "vars.txt"), variables);
            Process sim = Start(Path.Combine(Out, "fsx"), "", dir);
            Process plugin = Plugin(dir, mode);
            var output = plugin.StandardOutput.ReadToEndAsync();
            try
            {
                WaitForLenses(dir, "B2 00 01 01 00 00 00");
                File.WriteAllText(Path.Combine(dir, "vars.txt"), variables.Replace(landingLights, engineFire));
                WaitForLenses(dir, "B2 00 01 00 05 00 00");
                // An electrical failure darkens the panel, and keeps it dark while a second panel
                // plugged in meanwhile has the states replayed.
                File.WriteAllText(Path.Combine(dir, "vars.txt"), variables.Replace(landingLights, engineFire + "\n" + electricalFailure));
                WaitForLenses(dir, "B2 00 00 00 00 00 00");
                File.Copy(Path.Combine(Out, "devices", "BIP.dev"), Path.Combine(dir, "devices", "BIP2.dev"));
                WaitForLenses(dir, "B2 00 00 00 00 00 00", "BIP2.dev");
                Thread.Sleep(1000);
                Assert.Equal("B2 00 00 00 00 00 00", Lenses(dir));
            }
            finally
            {
                sim.Kill();
            }
            Assert.True(plugin.WaitForExit(20000));
            Assert.Equal("B2 00 00 00 00 00 00", Lenses(dir));
            // -l sends what the run writes to ProFlightPlugin.log instead of the console.
            string log = mode == "-l" ? File.ReadAllText(Path.Combine(dir, "ProFlightPlugin.log")) : output.Result;
            Assert.Contains("Adding EngineFire1 to plane state", log);
        }
    }
}
