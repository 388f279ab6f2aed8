// Stand-in for the running flight simulator as its client libraries see it (used by the SimConnect
// and FSUIPC stand-ins): the simulator's variables come from a plain text file the user edits, one
// "NAME = value" a line ('#' starts a comment). SimConnect reads variables by name ("LIGHT LANDING"),
// FSUIPC by offset ("0x0D0C"). The file is named by the SIM_VARIABLES environment variable, else
// SimVariables.txt beside this assembly. The simulator counts as running while a process named
// fsx or Prepar3D exists (stubs/Simulator/fsx.c builds one).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;

internal static class SimVariables
{
    private static readonly object s_Lock = new object();
    private static Dictionary<string, double> s_Values = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
    private static string s_Path;
    private static DateTime s_Written;
    private static DateTime s_Checked;
    private static bool s_Running;

    public static string FilePath
    {
        get
        {
            string path = Environment.GetEnvironmentVariable("SIM_VARIABLES");
            return string.IsNullOrEmpty(path) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SimVariables.txt") : path;
        }
    }

    /// <summary>
    /// The value of a variable or offset, 0 when the file does not name it. The file is read again
    /// whenever it has changed.
    /// </summary>
    public static double Get(string name)
    {
        lock (s_Lock)
        {
            string path = FilePath;
            DateTime written = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
            if (path != s_Path || written != s_Written)
            {
                s_Values = Read(path);
                s_Path = path;
                s_Written = written;
            }
            double value;
            return s_Values.TryGetValue(name.Trim(), out value) ? value : 0;
        }
    }

    private static Dictionary<string, double> Read(string path)
    {
        Dictionary<string, double> values = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
        if (!File.Exists(path))
            return values;
        foreach (string raw in File.ReadAllLines(path))
        {
            string line = raw.Split('#')[0];
            int eq = line.IndexOf('=');
            double value;
            string name = line.Substring(0, eq < 0 ? 0 : eq).Trim();
            int offset;
            // Offsets are kept as 0x and four hex digits, however the file writes them.
            if (name.StartsWith("0x", StringComparison.OrdinalIgnoreCase) && int.TryParse(name.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out offset))
                name = "0x" + offset.ToString("X4");
            if (eq > 0 && double.TryParse(line.Substring(eq + 1).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                values[name] = value;
        }
        return values;
    }

    /// <summary>
    /// Whether a simulator process runs; looked up at most twice a second.
    /// </summary>
    public static bool SimulatorRunning()
    {
        lock (s_Lock)
        {
            if ((DateTime.UtcNow - s_Checked).TotalMilliseconds > 500)
            {
                s_Running = Process.GetProcessesByName("fsx").Length + Process.GetProcessesByName("Prepar3D").Length > 0;
                s_Checked = DateTime.UtcNow;
            }
            return s_Running;
        }
    }
}
