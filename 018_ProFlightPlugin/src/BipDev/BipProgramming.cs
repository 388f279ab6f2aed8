using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Zalvazo.Devices;

namespace BIP {
    /// <summary>
    /// The programming of one lens: the event it shows (Id, an EventCode name), its position on
    /// the panel (Assignment, 0 to 23) and its colour.
    /// </summary>
    public class LenseData {
        public string Id { get; set; }
        public int Assignment { get; set; }
        public BipDevice.LensColour Colour { get; set; }
        public bool IsProgrammed { get; set; }
    }

    /// <summary>
    /// The programming of a panel: its brightness and its 24 lenses, keyed by position. It is read
    /// from a text file: a "Brightness n" line, then one "position event colour" line per
    /// programmed lens; '#' starts a comment. Lenses not named there are unprogrammed.
    /// </summary>
    public class BipProgramming {
        public int Brightness { get; set; }
        public Dictionary<int, LenseData> LenseProgramming { get; private set; }

        public BipProgramming() {
            LenseProgramming = new Dictionary<int, LenseData>();
            for (int i = 0; i < 24; ++i)
                LenseProgramming[i] = new LenseData { Id = "", Assignment = i, Colour = BipDevice.LensColour.Off };
        }

        public static BipProgramming Load(string path) {
            BipProgramming prog = new BipProgramming();
            foreach (string line in File.ReadAllLines(path)) {
                string[] words = line.Split('#')[0].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 2 && words[0] == "Brightness")
                    prog.Brightness = int.Parse(words[1], CultureInfo.InvariantCulture);
                else if (words.Length == 3) {
                    int pos = int.Parse(words[0], CultureInfo.InvariantCulture);
                    prog.LenseProgramming[pos] = new LenseData { Id = words[1], Assignment = pos, IsProgrammed = true,
                        Colour = (BipDevice.LensColour)Enum.Parse(typeof(BipDevice.LensColour), words[2], true) };
                }
            }
            return prog;
        }
    }
}

namespace ProFlightPlugin.BipDev {
    /// <summary>
    /// A programmed lens as the controller lights it: its position and colour.
    /// </summary>
    class BipLensData {
        public BipLensData(int pos, Zalvazo.Devices.BipDevice.LensColour colour) {
            Pos = pos;
            Colour = colour;
        }

        public int Pos { get; private set; }
        public Zalvazo.Devices.BipDevice.LensColour Colour { get; private set; }
    }
}
