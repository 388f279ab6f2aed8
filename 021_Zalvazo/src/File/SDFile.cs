/*
 * Wraps a Pr0file so profiles can be used through IFile, passing every call straight through; Open
 * also runs Profile.SetCommandReferences on the loaded root.
 */
using System;
using System.Windows.Forms;
using TorvavoFile;
using BraveRia;

namespace Zalvazo.File
{
    [System.CLSCompliant( false )]
    public class SDFile : IFile
    {
        public Base Root
        {
            get { return m_profile.Root; }
            set { m_profile.Root = value; }
        }

        public void Close()
        {
            m_profile.Close();
        }

        public bool New()
        {
            return m_profile.New();
        }

        public bool Open( string path )
        {
            bool open = false;

            open = m_profile.Open( path );
            if ( open == true )
            {
                // Runs only after a successful open, so Root is the freshly loaded tree; a failed
                // open returns false without it.
                BraveRia.Schema.SD.Profile.SetCommandReferences( m_profile.Root );
            }

            return open;
        }

        public void Print( Control control )
        {
            m_profile.Print( control );
        }

        public bool Save( string path )
        {
            return m_profile.Save( path );
        }

        private Pr0file m_profile = new Pr0file();
    }
}
