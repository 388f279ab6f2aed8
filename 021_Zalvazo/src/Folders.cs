using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace Zalvazo
{
    /// <summary>
    /// Absolute folders of the program. Controllers, views, common seeds and manuals sit in the
    /// program folder (where this assembly is); local seeds and profiles in the user's documents.
    /// Folders that hold files end with a separator; Profile does not, its callers add one.
    /// </summary>
    public static class Folders
    {
        private static readonly string s_program = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar;
        private static readonly string s_sep = Path.DirectorySeparatorChar.ToString();

        /// <summary>The program folder, ending with a separator.</summary>
        public static string Program { get { return s_program; } }

        public static string Controllers { get { return s_program + "Controllers" + s_sep; } }

        public static string CommonSeed { get { return s_program + "Seeds" + s_sep; } }

        public static string Manuals { get { return s_program + "Manuals" + s_sep; } }

        public static string Manuals_Cyborg { get { return Manuals + "Cyborg" + s_sep; } }

        public static string LocalSeed { get { return UserFolder + s_sep + "Seeds" + s_sep; } }

        public static string Profile { get { return UserFolder + s_sep + "Profiles"; } }

        public static string StartMenuPrograms { get { return GetFolder(SafeNativeMethods.FolderID.CSIDL_PROGRAMS); } }

        private static string UserFolder { get { return GetFolder(SafeNativeMethods.FolderID.CSIDL_PERSONAL) + s_sep + "Zalvazo"; } }

        /// <summary>
        /// The shell folder for id, or an empty string when the shell has none.
        /// </summary>
        public static string GetFolder(SafeNativeMethods.FolderID id)
        {
            StringBuilder path = new StringBuilder(260);
            if (SafeNativeMethods.SHGetFolderPathW(IntPtr.Zero, (int)id, IntPtr.Zero, 0, path) != 0)
            {
                return string.Empty;
            }
            return path.ToString();
        }
    }
}
