/*
 * Keeps a fixed table of hotkeys, each pairing a uint usage with a name key, an icon file name and
 * a group index into the group-name list. Each HotKey finds its icon by matching the end of an
 * embedded resource name in the running assembly, and loads it when the stream exists. The table
 * and its icons are built once, when the HotKeys class is first used, and all callers share the
 * same array. GetHotKey scans it by usage, mapping one extra usage onto an existing entry.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Microsoft.Win32;

namespace AldeRia.Utils
{
    /// <summary>
    /// Owns its Icon, which stays null when the image name is empty or matches no resource.
    /// </summary>
    public sealed class HotKey : IDisposable
    {
        private uint m_usage;
        private string m_name;
        private string m_image;
        private int m_group;
        private Icon m_icon;

        public HotKey(uint usage, string name, string image, int group)
        {
            m_usage = usage;
            m_name = name;
            m_image = image;
            m_group = group;

            // Example: image "Media_Play.ico" matches the first resource name ending in that text,
            // whatever namespace prefix it carries.
            string name1 = GetResourceFullName(image);
            if (name1 != null)
            {
                System.IO.Stream streamIcon = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(name1);
                if (streamIcon != null)
                {
                    m_icon = new Icon(streamIcon);
                }
            }
        }

        /// <summary>
        /// Disposing an entry from the shared table would leave its icon disposed for every caller.
        /// </summary>
        public void Dispose()
        {
            if (m_icon != null)
            {
                m_icon.Dispose();
            }
        }
        public uint Usage
        {
            get { return m_usage; }
        }
        public string Name
        {
            get { return m_name; }
        }
        public string Image
        {
            get { return m_image; }
        }
        public int Group
        {
            get { return m_group; }
        }

        public Icon Icon
        {
            get { return m_icon; }
        }

        /// <summary>
        /// Set by the type initializer, so it is ready before any constructor calls
        /// GetResourceFullName.
        /// </summary>
        private static System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
        private static string GetResourceFullName(string name)
        {
            // NOTE: This won't handle a non-unique name
            string name1 = null;
            // An empty name skips the search and yields null; the loop takes the first suffix
            // match in the order the manifest lists them.
            if (0 < name.Length)
            {
                string[] names = assembly.GetManifestResourceNames();
                foreach (string n in names)
                {
                    if (n.EndsWith(name))
                    {
                        name1 = n;
                        break;
                    }
                }
            }
            return name1;
        }
    }

    public static class HotKeys
    {
        /// <summary>
        /// Position matches the Group value in the table: 0 media, 1 volume, 2 application launch,
        /// 3 application control.
        /// </summary>
        private static string[] m_groups = {
                "group_media",
                "group_volume",
                "group_applaunch",
                "group_appctrl"
            };

        public static string[] Groups()
        {
            return m_groups;
        }

        /// <summary>
        /// Usages are unique within the table, so GetHotKey finds at most one entry; the name key
        /// "hotkey_stop" appears twice, under 0x00B7 and 0x0226.
        /// </summary>
        private static HotKey[] m_hotkeys = {
                // Media keys
                new HotKey(0x00B0, "hotkey_play",        "Media_Play.ico",                   0),
                new HotKey(0x00B1, "hotkey_pause",       "Media_Pause.ico",                  0),
                new HotKey(0x00B7, "hotkey_stop",        "Media_Stop.ico",                   0),
                new HotKey(0x00B3, "hotkey_fastforward", "Media_Ffwd.ico",                   0),
                new HotKey(0x00B4, "hotkey_rewind",      "Media_Rewind.ico",                 0),
                new HotKey(0x00B5, "hotkey_nexttrack",   "Media_Next.ico",                   0),
                new HotKey(0x00B6, "hotkey_prevtrack",   "Media_Prev.ico",                   0),
                new HotKey(0x00B8, "hotkey_eject",       "Media_Eject.ico",                  0),
                new HotKey(0x00CC, "hotkey_stopeject",   "Media_StopEject.ico",              0),
                new HotKey(0x00CD, "hotkey_playpause",   "Media_PlayPause.ico",              0),
                new HotKey(0x00CE, "hotkey_playskip",    "Media_PlaySkip.ico",               0),
                // Volume keys
                new HotKey(0x00E2, "hotkey_mute",        "Media_Mute.ico",                   1),
                new HotKey(0x00E9, "hotkey_volinc",      "Media_VolumeInc.ico",              1),
                new HotKey(0x00EA, "hotkey_voldec",      "Media_VolumeDec.ico",              1),
                // Application Launch keys
                new HotKey(0x0194, "hotkey_computer",    "AppLaunch_MyComp.ico",             2),
                new HotKey(0x0223, "hotkey_internet",    "AppLaunch_Internet.ico",           2),
                new HotKey(0x018A, "hotkey_email",       "AppLaunch_EMail.ico",              2),
                new HotKey(0x0183, "hotkey_mediaplayer", "AppLaunch_Media.ico",              2),
                new HotKey(0x0192, "hotkey_calculator",  "AppLaunch_Calc.ico",               2),
                // Application Control keys
                new HotKey(0x0221, "hotkey_search",      "AppCtrl_Search.ico",               3),
                new HotKey(0x0224, "hotkey_back",        "AppCtrl_Back.ico",                 3),
                new HotKey(0x0225, "hotkey_forward",     "AppCtrl_Fwd.ico",                  3),
                new HotKey(0x0226, "hotkey_stop",        "AppCtrl_Stop.ico",                 3),
                new HotKey(0x0227, "hotkey_refresh",     "AppCtrl_Refresh.ico",              3),
                new HotKey(0x022a, "hotkey_bookmarks",   "AppCtrl_Favorites.ico",            3),
            };

        /// <summary>
        /// Returns the table array itself, so changes to its elements are seen by all callers.
        /// </summary>
        public static HotKey[] HotKey()
        {
            return m_hotkeys;
        }

        public static HotKey GetHotKey(uint usage)
        {
            if (usage == 0x0196)
            {
                // 0x0196 has no entry of its own and resolves to the 0x0223 entry,
                // "hotkey_internet".
                usage = 0x223;
            }
            foreach (HotKey key in HotKey())
            {
                if (key.Usage == usage)
                {
                    return key;
                }
            }
            // Any usage not in the table, after that remapping, throws ArgumentNullException
            // naming the parameter.
            throw new System.ArgumentNullException("usage");
        }
    }
}
