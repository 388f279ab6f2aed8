/*
 * Thin helpers over the Windows registry: opening subkeys of the current user or classes root,
 * creating them when write access is wanted, and reading a DWORD value.
 */
using System;
using Microsoft.Win32;

namespace Zalvazo
{
    public static class Registry
    {
        public const string ProfileEditorRegKey = @"Software\Zalvazo\ProfileEditor";

        public const string SeedCopyRegString = "AlwaysCopySeedCommand";


        /// <summary>
        /// Leading and trailing backslashes are trimmed first. Writable access uses CreateSubKey,
        /// which creates missing keys; read-only access uses OpenSubKey, which returns null for a
        /// missing key.
        /// </summary>
        static public RegistryKey OpenKey(string key, bool writable)
        {
            key = key.Trim( '\\' );
            string keyFull = key;

            if ( writable )
            {
                return Microsoft.Win32.Registry.CurrentUser.CreateSubKey( keyFull );
            }

            return Microsoft.Win32.Registry.CurrentUser.OpenSubKey( keyFull );
        }

        static public RegistryKey OpenClassesRootKey(string key, bool writable)
        {
            key = key.Trim('\\');
            string keyFull = key;

            if (writable)
            {
                return Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(keyFull);
            }

            return Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(keyFull);
        }

        /// <summary>
        /// Returns true and sets value only for a DWORD; a null key, a missing value or any other
        /// value kind returns false and leaves value untouched.
        /// </summary>
        static public bool GetInt( RegistryKey key, string name, ref int value )
        {
            if ( key == null ) return false;

            object obj = key.GetValue( name );

            if ( obj == null ) return false;

            if ( key.GetValueKind( name ) == RegistryValueKind.DWord )
            {
                value = (int) obj;
                return true;
            }

            return false;
        }
    }
}
