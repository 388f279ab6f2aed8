/*
 * Builds controller DLL paths by placing a name, or a Guid's hyphenated text with each hyphen
 * turned into an underscore, between Folders.Controllers and ".dll"; no separator is added, so the
 * folder string supplies it.
 */
using System;

namespace Zalvazo.File
{
    public static class Filenames
    {
        #region StaticMethods
        static public String MakeDeviceDLLFilename( Guid guid )
        {
            string name = guid.ToString().Replace( '-', '_' );
            name = MakeDeviceDLLFilename( name );

            return name;
        }

        static public String MakeDeviceDLLFilename( string name )
        {
            return Folders.Controllers + name + ".dll";
        }
        #endregion
    }
}
