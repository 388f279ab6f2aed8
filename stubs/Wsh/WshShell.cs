// Stand-in for the Windows Script Host COM library (IWshRuntimeLibrary): only the shortcut members
// the code calls. CreateShortcut reads a Windows shell link (.lnk) file in the published binary
// layout and gives its target path and icon location.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface WshShell
    {
        object CreateShortcut(string PathLink);
    }

    public interface IWshShortcut
    {
        string TargetPath { get; }
        /// <summary>"file,index" as the shell gives it; ",0" when the link names no icon.</summary>
        string IconLocation { get; }
    }

    public class WshShellClass : WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    internal class WshShortcut : IWshShortcut
    {
        private string m_targetPath = string.Empty;
        private string m_iconLocation = ",0";

        public string TargetPath { get { return m_targetPath; } }
        public string IconLocation { get { return m_iconLocation; } }

        public WshShortcut(string path)
        {
            // A missing file gives an empty shortcut, as the shell does for a new link.
            if (!File.Exists(path)) return;

            byte[] b = File.ReadAllBytes(path);
            if (b.Length < 76 || BitConverter.ToInt32(b, 0) != 0x4C) return;

            int flags = BitConverter.ToInt32(b, 20);
            int iconIndex = BitConverter.ToInt32(b, 56);
            bool unicode = (flags & 0x80) != 0;
            int pos = 76;

            if ((flags & 0x01) != 0)            // HasLinkTargetIDList
                pos += 2 + BitConverter.ToUInt16(b, pos);

            if ((flags & 0x02) != 0)            // HasLinkInfo
            {
                int size = BitConverter.ToInt32(b, pos);
                int infoFlags = BitConverter.ToInt32(b, pos + 8);
                if ((infoFlags & 0x01) != 0)    // VolumeIDAndLocalBasePath
                    m_targetPath = Ansi(b, pos + BitConverter.ToInt32(b, pos + 16)) + Ansi(b, pos + BitConverter.ToInt32(b, pos + 24));
                pos += size;
            }

            string relativePath = null, iconFile = string.Empty;
            int[] stringFlags = { 0x04, 0x08, 0x10, 0x20, 0x40 };   // name, relative path, working dir, arguments, icon
            foreach (int f in stringFlags)
            {
                if ((flags & f) == 0) continue;
                int count = BitConverter.ToUInt16(b, pos);
                pos += 2;
                int bytes = unicode ? count * 2 : count;
                string s = unicode ? Encoding.Unicode.GetString(b, pos, bytes) : Encoding.Default.GetString(b, pos, bytes);
                pos += bytes;
                if (f == 0x08) relativePath = s;
                if (f == 0x40) iconFile = s;
            }

            if (m_targetPath.Length == 0 && !string.IsNullOrEmpty(relativePath))
                m_targetPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), relativePath));

            m_iconLocation = iconFile + "," + iconIndex;
        }

        private static string Ansi(byte[] b, int start)
        {
            int end = start;
            while (end < b.Length && b[end] != 0) ++end;
            return Encoding.Default.GetString(b, start, end - start);
        }
    }
}
