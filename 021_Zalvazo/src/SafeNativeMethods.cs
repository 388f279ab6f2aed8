using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Drawing;


namespace Zalvazo
{
    /// <summary>
    /// Provides access to function in unmanaged code that have a suppress unmanaged code
    /// access permission.
    /// </summary>
    public class SafeNativeMethods
    {
        #region Enums

        /// <summary>
        /// Enummerator that defines flags used in the <see cref="SHGetFolderPathW"/> function
        /// </summary>
        public enum FolderID : int
        {
            /// <summary>Not a special folder ID</summary>
            NONE = -1,
            /// <summary>My desktop</summary>
            CSIDL_DESKTOP = 0,
            /// <summary>Internet Explore link on my desktop</summary>
            CSIDL_INTERNET = 0x0001,        // Internet Explorer (icon on desktop)
            /// <summary>My Programs Menu location and well as all its subfolders can be found here</summary>
            CSIDL_PROGRAMS = 0x0002,        // Start Menu\Programs
            /// <summary>
            /// Values match the shell CSIDL numbers passed unchanged as nFolder to
            /// SHGetFolderPathW; changing one selects a different folder.
            /// </summary>
            CSIDL_CONTROLS = 0x0003,        // My Computer\Control Panel
            CSIDL_PRINTERS = 0x0004,        // My Computer\Printers
            /// <summary>
            /// CSIDL_MYDOCUMENTS below is an alias with this same value, so the two compare equal.
            /// </summary>
            CSIDL_PERSONAL = 0x0005,        // My Documents. This is equivalent to CSIDL_MYDOCUMENTS in XP and above
            CSIDL_FAVORITES = 0x0006,        // <user name>\Favorites
            /// <summary>Links to programs that automatically load at start up</summary>
            CSIDL_STARTUP = 0x0007,        // Start Menu\Programs\Startup
            /// <summary>Documents you have recently opened</summary>
            CSIDL_RECENT = 0x0008,        // <user name>\Recent
            /// <summary>When you right click on a document and it gives you a list, these our the choices in that list</summary>
            CSIDL_SENDTO = 0x0009,        // <user name>\SendTo
            /// <summary>The recycling bin</summary>
            CSIDL_BITBUCKET = 0x000a,        // <desktop>\Recycle Bin
            /// <summary>The list of folders that are at the root of the Start Menu</summary>
            CSIDL_STARTMENU = 0x000b,        // <user name>\Start Menu
            /// <summary>My Document Folder, of at least XP and above</summary>
            CSIDL_MYDOCUMENTS = CSIDL_PERSONAL, //  Personal was just a silly name for My Documents
            /// <summary>The Music folder</summary>
            CSIDL_MYMUSIC = 0x000d,        // "My Music" folder
            /// <summary>The Video folder</summary>
            CSIDL_MYVIDEO = 0x000e,        // "My Videos" folder
            /// <summary>Your desktop is a folder</summary>
            CSIDL_DESKTOPDIRECTORY = 0x0010,        // <user name>\Desktop
            /// <summary>Top level view of your computer</summary>
            CSIDL_DRIVES = 0x0011,        // My Computer
            /// <summary>&quot;Network Neighborhood&quot;</summary>
            CSIDL_NETWORK = 0x0012,        // Network Neighborhood (My Network Places)
            /// <summary>Network Neightbors</summary>
            CSIDL_NETHOOD = 0x0013,        // <user name>\nethood
            /// <summary>The font folder</summary>
            CSIDL_FONTS = 0x0014,        // windows\fonts
            /// <summary>
            /// Values must keep the shell's numbering; gaps in the sequence are left on purpose so
            /// IDs are not renumbered.
            /// </summary>
            CSIDL_TEMPLATES = 0x0015,
            /// <summary>The shared area that the Start Menu, which is why you can edit it by any user login</summary>
            CSIDL_COMMON_STARTMENU = 0x0016,        // All Users\Start Menu
            /// <summary>Shared area for the Program Menu</summary>
            CSIDL_COMMON_PROGRAMS = 0X0017, // All Users\Start Menu\Programs
            /// <summary>Shared area for the startup items</summary>
            CSIDL_COMMON_STARTUP = 0x0018,  // All Users\Startup
            /// <summary>At least in XP this is the same as CSIDL_DESKTOPDIRECTORY</summary>
            CSIDL_COMMON_DESKTOPDIRECTORY = 0x0019, // All Users\Desktop
            /// <summary>This folder is the root of the APPDATA parent where the items reside</summary>
            CSIDL_APPDATA = 0x001a,         // <user name>\Application Data
            /// <summary>
            /// Network-printer shortcuts folder for the current user.
            /// </summary>
            CSIDL_PRINTHOOD = 0x001b,       // <user name>\PrintHood
            /// <summary>This is where the APPDATA folders reside</summary>
            CSIDL_LOCAL_APPDATA = 0x001c,   // <user name>\Local Settings\Applicaiton Data (non roaming)
            /// <summary>
            /// Temporary internet files folder.
            /// </summary>
            CSIDL_INTERNET_CACHE = 0x0020,
            /// <summary>This folder holds your internet cookies</summary>
            CSIDL_COOKIES = 0x0021,
            /// <summary>This folder holds your internet history</summary>
            CSIDL_HISTORY = 0x0022,
            /// <summary>Holds program files that are shared among users, but runs locally on a PC</summary>
            CSIDL_COMMON_APPDATA = 0x0023,  // All Users\Application Data
            /// <summary>Your Windows folder</summary>
            CSIDL_WINDOWS = 0x0024,         // GetWindowsDirectory()
            /// <summary>your Windows\System folder</summary>
            CSIDL_SYSTEM = 0x0025,          // GetSystemDirectory()
            /// <summary>your Windows\Program Files</summary>
            CSIDL_PROGRAM_FILES = 0x0026,   // C:\Program Files
            /// <summary>My Pictures folder</summary>
            CSIDL_MYPICTURES = 0x0027,
            /// <summary>Windows\Program Files\Common</summary>
            CSIDL_PROGRAM_FILES_COMMON = 0x002b,    // C:\Program Files\Common
            /// <summary>Shared Documents (typically for XP)</summary>
            CSIDL_COMMON_DOCUMENTS = 0x002e,
            /// <summary>(Vista+)Misc shared resources</summary>
            CSIDL_RESOURCES = 0x0038,
            /// <summary>(Vista+)Localized version of CSIDL_RESOURCES</summary>
            CSIDL_RESOURCES_LOCALIZED = 0x0039,
            /// <summary>Short names used by callers of Folders.GetFolder</summary>
            Documents = CSIDL_PERSONAL,
            Music = CSIDL_MYMUSIC,
            Pictures = CSIDL_MYPICTURES,
            Videos = CSIDL_MYVIDEO,
        }
        #endregion //Enums

        #region Methods
        /// <summary>
        /// The caller supplies pszPath and must give it enough capacity for a full path before the
        /// call; the result is written into it.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int SHGetFolderPathW(IntPtr hwndOwner, int nFolder, IntPtr hToken, uint dwFlags, [Out,MarshalAs(UnmanagedType.LPTStr)]StringBuilder pszPath);

        /// <summary>
        /// reservedValue must be 0; connectionDescription receives the connection type flags.
        /// </summary>
        [DllImport("wininet.dll")]
        public extern static bool InternetGetConnectedState(out int connectionDescription, int reservedValue);

        //Get icons off any file with extension
        //param1 [in] HINSTANCE - application instance
        //param2 [in] LPCTSTR - name of the file for which you wnat the icons
        //param3 [in] UINT - indicates the icon the function is to extract
        [DllImport("shell32.dll")]
        private static extern IntPtr ExtractIcon(IntPtr hInst, string lpszExeFileName, Int32 nIconIndex);

        /// <summary>
        /// Releases an icon handle; icons returned by GetFileIcon come from ExtractIcon, so their
        /// handles are owned by the caller.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool DestroyIcon(IntPtr hIcon);

        [DllImport("gdi32.dll")]
        internal static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Private constructor so the class is used only through its static members.
        /// </summary>
        private SafeNativeMethods() { }     // this is all static functions we need no public constructor

        /// <summary>Returns the default icon for the file specified in the paramter</summary>
        /// <param name="Filename">name of the file you want the icon from</param>
        /// <returns>The default Windows Icon</returns>
        public static System.Drawing.Icon GetFileIcon(string Filename)
        {
            // Index 0 is the first icon in the file.
            return GetFileIcon(Filename, 0);
        }

        /// <summary>Returns the specified Icon from the filename specified in the paramter</summary>
        /// <param name="Filename">name of the file you want the icon from</param>
        /// <param name="index">The index (starting at 0) which defines wich icon is wanted</param>
        /// <returns>The Icon at the specified index</returns>
        public static System.Drawing.Icon GetFileIcon(string Filename, int index)
        {
            // ExtractIcon returns 0 when the file has no icon at that index and 1 when the file is
            // not an icon source; both leave the result null.
            IntPtr ptr = ExtractIcon(IntPtr.Zero, Filename, index);
            System.Drawing.Icon icon = null;
            if ((int)ptr > 1)
            {
                // Icon.FromHandle does not take ownership; the handle has to be released with
                // DestroyIcon when the icon is no longer needed.
                icon = System.Drawing.Icon.FromHandle(ptr);
            }
            return icon;
        }

        #endregion //Methods

    }
}
