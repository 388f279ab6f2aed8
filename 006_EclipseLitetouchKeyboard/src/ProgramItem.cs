/*
 * Represents one programmed action as a 32 by 32 icon control: a file, a directory or a web link,
 * held as a string and launched with Process.Start. SetProgramming classifies the string by trying
 * file handling, then directory handling, then URL handling, and each of these sets the stored
 * string, type, title and icon. File and directory items store the string with ?name? tokens
 * expanded but %VAR% tokens kept; those are expanded again each time the item runs. The item works
 * with its owning EclipseKeyboardButton for delete, copy, selection and indicator refresh, and
 * with the DragingManager singleton when it is dragged.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Media;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using Microsoft.Win32;

namespace Eclipse_Litetouch_Keyboard
{
    public partial class ProgramItem : UserControl
    {
        public enum PROGRAM_TYPE
        {
            NOT_SET = 0,
            LINK,
            FILE,
            DIRECTORY
        }

        /// <summary>
        /// Splits the stored string into a program path and its arguments; only the first
        /// occurrence counts.
        /// </summary>
        const string ARGS_SEPERATOR = "☺";
        /// <summary>
        /// Marks environment variables, as in %WINDIR%; it is also used to cut placeholder
        /// arguments off registry open commands.
        /// </summary>
        const char ENV_SEPERATOR = '%';
        /// <summary>
        /// Marks special folder names, as in ?mymusic?.
        /// </summary>
        const char SPECIAL_SEPERATOR = '?';

        /// <summary>
        /// When set, every change of the programming string is written to this node and passed to
        /// Helpers.EnsureSave.
        /// </summary>
        BraveRia.Schema.SD.StringAction m_profileNode = null;

        public PROGRAM_TYPE ProgramType
        {
            get { return m_programType; }
        }
        PROGRAM_TYPE m_programType = PROGRAM_TYPE.NOT_SET;
        /// <summary>
        /// Assigning this property also updates the profile node; reading it never touches the
        /// node.
        /// </summary>
        private string m_programming
        {
            get { return _programming; }
            set
            {
                _programming = value;
                if( m_profileNode != null )
                {
                    m_profileNode.Value = value;
                    Helpers.EnsureSave(m_profileNode);
                }
            }
        }
        string _programming = string.Empty;

        private string m_programmingTitle
        {
            // Falls back to the programming string when the title is null or empty.
            get
            {
                if( string.IsNullOrEmpty( _programmingTitle ) )
                    return m_programming;
                else
                    return _programmingTitle;
            }
            set
            {
                // The title doubles as the control's tooltip.
                _programmingTitle = value;
                this.ToolTip = _programmingTitle;
            }
        }
        string _programmingTitle = string.Empty;
        /// <summary>
        /// Holds the owning EclipseKeyboardButton, or null; copy, delete, selection and parent
        /// refresh do nothing unless it holds that type.
        /// </summary>
        object m_parent = null;

        public ProgramItem()
        {
            InitializeComponent();
            ContextMenu_Copy.Click += new RoutedEventHandler( ContextMenu_Copy_Click );
            ContextMenu_Delete.Click += new RoutedEventHandler( ContextMenu_Delete_Click );
            ContextMenu_Run.Click += new RoutedEventHandler( ContextMenu_Run_Click );
            // Registration is skipped when the profile events instance is not available, and the
            // finalizer checks the same condition before unregistering.
            if( Zalvazo.ProfileEvents.EventsInstance.Events != null )
                Zalvazo.ProfileEvents.EventsInstance.Events.LanguageChanged.Register( Handler_LanguageChanged );
        }

        ~ProgramItem()
        {
            if( Zalvazo.ProfileEvents.EventsInstance.Events != null )
                Zalvazo.ProfileEvents.EventsInstance.Events.LanguageChanged.Unregister( Handler_LanguageChanged );
        }

        private void Handler_LanguageChanged( Zalvazo.CustomArgs.NoArgs args )
        {
            ApplyLocalizationStrings( );
        }

        private void ApplyLocalizationStrings()
        {
            ContextMenu_Run_Text.Text = Pr0fileEditorForms.Localize.Run;
            ContextMenu_Delete_Text.Text = Pr0fileEditorForms.Localize.Delete_text;
            ContextMenu_Copy_Text.Text = Pr0fileEditorForms.Localize.Copy;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Menu texts are localized once the template is applied and again on each
            // LanguageChanged event.
            ApplyLocalizationStrings();
        }

        /// <summary>
        /// Run stays enabled for every item, while copy and delete need an owning button.
        /// </summary>
        private void ContextMenu_Opened( object sender, RoutedEventArgs e )
        {
            ContextMenu_Copy.IsEnabled = true;
            ContextMenu_Delete.IsEnabled = true;
            ContextMenu_Run.IsEnabled = true;
            if( m_parent == null )
            {
                ContextMenu_Copy.IsEnabled = false;
                ContextMenu_Delete.IsEnabled = false;
            }
        }

        /// <summary>
        /// Runs the stored programming string; any exception while starting the process, including
        /// one for a missing file, is caught and ignored.
        /// </summary>
        internal void Run()
        {
            try
            {
                string run_args = m_programming;
                string filename = run_args;
                string args = string.Empty;
                int args_index = 0;
                // Only LINK items skip expansion and splitting, so the whole string goes to
                // Process.Start unchanged.
                switch (m_programType)
                {
                    case PROGRAM_TYPE.NOT_SET:
                    case PROGRAM_TYPE.FILE:
                    case PROGRAM_TYPE.DIRECTORY:
                        // Environment variables are expanded at run time because the stored string
                        // keeps them. For %WINDIR%\notepad.exe followed by the separator and
                        // a.txt, the file name becomes the value of WINDIR plus \notepad.exe, and
                        // the arguments become a.txt. A separator at index 0 does not split the
                        // string.
                        run_args = ExpandEnviromentVars( m_programming );
                        filename = run_args;
                        args_index = run_args.IndexOf( ARGS_SEPERATOR );
                        if( args_index > 0 )
                        {
                            filename = run_args.Substring( 0, args_index );
                            args = run_args.Substring( args_index + 1 );
                        }
                        break;
                }
                Process.Start( new ProcessStartInfo( filename, args ) );
            }
            catch( Exception )
            {
            }
        }

        private void ContextMenu_Run_Click( object sender, RoutedEventArgs e )
        {
            Run();
        }

        private void ContextMenu_Delete_Click( object sender, RoutedEventArgs e )
        {
            if( m_parent == null )
                return;

            EclipseKeyboardButton parent = m_parent as EclipseKeyboardButton;
            if( parent == null )
                return;
            parent.DeleteProgramItem( this );
        }

        private void ContextMenu_Copy_Click( object sender, RoutedEventArgs e )
        {
            if( m_parent == null )
                return;

            EclipseKeyboardButton parent = m_parent as EclipseKeyboardButton;
            if( parent == null )
                return;

            // The copy is rebuilt from the stored string, so it is classified again and its type
            // and title are recomputed rather than copied. It is added only when that succeeds.
            ProgramItem ClonedItem = new ProgramItem();
            if( !ClonedItem.SetProgramming( m_programming ) )
                return;

            parent.AddProgramItem( ClonedItem );
        }

        /// <summary>
        /// Resets the type first so no earlier type survives. Because ProcessUrl accepts any
        /// string, a string that is neither an existing file nor an existing directory still
        /// returns true and becomes a LINK or NOT_SET item.
        /// </summary>
        public bool SetProgramming( string programming )
        {
            bool rc = false;
            m_programType = PROGRAM_TYPE.NOT_SET;
            rc = ProcessFile( programming );
            if( !rc )
                rc = ProcessDirectory( programming );
            if( !rc )
                rc = ProcessUrl( programming );
            return rc;
        }

        /// <summary>
        /// Returns the icon for an existing file, or null. Any exception is caught, and rc is
        /// returned as it stood at that point.
        /// </summary>
        private static Icon GetFileIcon( String path )
        {
            Icon rc = null;
            string iconString = string.Empty;

            if( !File.Exists( path ) )
                return null;
            string[] IconComponents;
            try
            {
                // A shortcut's IconLocation has the form path,index. When the path part is longer
                // than one character it is used; otherwise the target's own icon is used. For
                // example, a location of ,0 falls back to TargetPath with index 0, and a
                // non-numeric index stays 0.
                if( Path.GetExtension( path ).Equals( ".lnk", StringComparison.OrdinalIgnoreCase ) )
                {
                    IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShellClass();
                    IWshRuntimeLibrary.IWshShortcut link = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut( path );
                    IconComponents = link.IconLocation.Split( new char[] { ',' } );
                    string filename = link.TargetPath;
                    int iconIndex = 0;
                    if( IconComponents.Length > 1 )
                    {
                        if( IconComponents[0].Length > 1 )
                            filename = IconComponents[0];
                        int.TryParse( IconComponents[1], out iconIndex );
                    }
                    rc = Zalvazo.SafeNativeMethods.GetFileIcon( filename, iconIndex );
                    return rc;
                }

                // Executables carry their own icon.
                if( Path.GetExtension( path ).Equals( ".exe", StringComparison.OrdinalIgnoreCase ) )
                {
                    rc = Zalvazo.SafeNativeMethods.GetFileIcon( path );
                    return rc;
                }
                string extension = Path.GetExtension( path );
                // For other files, the extension's default registry value names the file type,
                // whose DefaultIcon value gives path,index in the same form as shortcuts.
                RegistryKey classesRootKey = Zalvazo.Registry.OpenClassesRootKey( extension, false );
                if( classesRootKey != null )
                {
                    string fileType;
                    fileType = classesRootKey.GetValue( "" ) as string;
                    if( !string.IsNullOrEmpty( fileType ) )
                    {
                        classesRootKey.Close();
                        classesRootKey = Zalvazo.Registry.OpenClassesRootKey( fileType + "\\DefaultIcon", false );
                        if( classesRootKey != null )
                        {
                            iconString = classesRootKey.GetValue("") as string;
                            if( iconString != null )
                            {
                                IconComponents = iconString.Split( new char[] { ',' } );
                                int iconIndex = 0;
                                if( IconComponents.Length > 1 )
                                    int.TryParse( IconComponents[1], out iconIndex );
                                rc = Zalvazo.SafeNativeMethods.GetFileIcon( IconComponents[0], iconIndex );
                            }
                        }
                        // The open command is consulted only when the DefaultIcon key is missing,
                        // not when the key exists without a value.
                        if( classesRootKey == null )
                        {
                            classesRootKey = Zalvazo.Registry.OpenClassesRootKey( fileType + "\\shell\\open\\command", false );
                            if( classesRootKey != null )
                            {
                                iconString = classesRootKey.GetValue( "" ) as string;
                                if( iconString != null )
                                {
                                    // The command's extension is cut at the first '%', so
                                    // placeholder arguments after the program path are dropped
                                    // before the program file is checked.
                                    string ext = Path.GetExtension( iconString );
                                    int extindex = ext.IndexOf( ENV_SEPERATOR );
                                    if( extindex > 0 )
                                        ext = ext.Substring( 0, extindex );
                                    string filename = Path.GetDirectoryName( iconString ) + "\\" + Path.GetFileNameWithoutExtension( iconString ) + ext;
                                    if( File.Exists( filename ) )
                                        rc = Zalvazo.SafeNativeMethods.GetFileIcon( filename );
                                }
                            }
                        }
                    }
                    classesRootKey.Close();
                    return rc;
                }
            }
            catch( Exception )
            {
            }
            return rc;
        }

        /// <summary>
        /// Converts the icon to a WPF BitmapSource; a null icon or a failed conversion leads to the
        /// type's placeholder image.
        /// </summary>
        void SetImageFromIcon( Icon image )
        {
            BitmapSource source = null;
            if( image != null )
            {
                try
                {
                    Bitmap temp = image.ToBitmap();
                    source = Zalvazo.Helpers.GeneralHelpers.ConvertToBitmapSource( temp );
                }
                catch( Exception )
                {
                }
            }
            SetImageFromImageSource( source );
        }

        /// <summary>
        /// Chooses the placeholder by the current type, so m_programType must be set before this is
        /// called; the control is sized 32 by 32 in every case.
        /// </summary>
        void SetImageFromImageSource( ImageSource imageSource )
        {
            ProgramImage.Source = null;
            if( imageSource != null )
            {
                ProgramImage.Source = imageSource;
            }
            else
            {
                switch( m_programType )
                {
                    case PROGRAM_TYPE.FILE:
                    case PROGRAM_TYPE.DIRECTORY:
                        ProgramImage.Source = NoFileImage.Source;
                        break;
                    case PROGRAM_TYPE.LINK:
                        ProgramImage.Source = NoUrlImage.Source;
                        break;
                    default:
                        ProgramImage.Source = NoImage.Source;
                        break;
                }
            }
            this.Height = 32;
            this.Width = 32;
        }

        /// <summary>
        /// Items with no type show as an empty string.
        /// </summary>
        public override string ToString()
        {
            if( ProgramType != PROGRAM_TYPE.NOT_SET )
                return m_programmingTitle;
            return string.Empty;
        }

        public System.Windows.Controls.Image ProgramIconAsImage
        {
            get
            {
                return ProgramImage;
            }
        }

        public string ProgrammingTitle
        {
            get { return m_programmingTitle; }
        }

        public string Programming
        {
            get { return m_programming; }
        }

        private bool ProcessFile( string programming )
        {
            // ?name? tokens are expanded into the stored string, while %VAR% tokens are expanded
            // only for the existence check and remain in the stored value.
            programming = ExpandSpecialStrings( programming );
            bool rc = false;
            string filename = ExpandEnviromentVars( programming );
            // Surrounding quotes are trimmed, and anything from the argument separator on is cut
            // off before the existence check.
            filename = filename.Trim( new char[] { '\"' } );
            if( filename.Contains( ARGS_SEPERATOR ) )
                filename = filename.Substring( 0, filename.IndexOf( ARGS_SEPERATOR ) );
            if( File.Exists( filename ) )
            {
                m_programType = PROGRAM_TYPE.FILE;
                m_programming = programming;
                m_programmingTitle = Path.GetFileNameWithoutExtension( filename );
                Icon image = GetFileIcon( filename );
                // The icon handle is destroyed only after conversion to an image source, since the
                // conversion reads from it.
                SetImageFromIcon( image );
                if( image != null )
                    Zalvazo.SafeNativeMethods.DestroyIcon( image.Handle );
                rc = true;
            }
            return rc;
        }

        private bool ProcessDirectory( string programming )
        {
            programming = ExpandSpecialStrings( programming );
            bool rc = false;
            string directory = ExpandEnviromentVars( programming );
            if( Directory.Exists( directory ) )
            {
                m_programming = programming;
                m_programType = PROGRAM_TYPE.DIRECTORY;
                // The title is the last segment after splitting on either slash, for example Music
                // for C:\Users\Music. A trailing separator gives an empty segment, and the title
                // getter then shows the programming string.
                m_programmingTitle = directory.Split( new char[] { '\\', '/' } )[directory.Split( new char[] { '\\', '/' } ).Length-1];
                string shell32 = "%SystemRoot%\\system32\\shell32.dll";
                // Every directory shows the icon at index 4 of shell32.dll.
                Icon icon = Zalvazo.SafeNativeMethods.GetFileIcon( shell32, 4 );
                SetImageFromIcon(icon);
                Zalvazo.SafeNativeMethods.DestroyIcon( icon.Handle );
                rc = true;
            }
            return rc;
        }

        BitmapImage m_tempSrc = null;

        /// <summary>
        /// Accepts every string. It is typed LINK at once only when it begins with http or www;
        /// otherwise it stays NOT_SET until the asynchronous lookup reports valid info. A
        /// placeholder image shows until UpdatedProgrammingInfo runs.
        /// </summary>
        private bool ProcessUrl( string programming )
        {
            if( programming.StartsWith( "http", StringComparison.OrdinalIgnoreCase ) || programming.StartsWith( "www", StringComparison.OrdinalIgnoreCase ) )
            {
                m_programType = PROGRAM_TYPE.LINK;
            }
            m_programming = programming;
            ImageSource newImage = null;
            SetImageFromImageSource( newImage );
            Zalvazo.Internet.Url GetMeInfi = new Zalvazo.Internet.Url();
            GetMeInfi.InfoFromUrlAsync( m_programming, UpdatedProgrammingInfo );
            m_programmingTitle = programming;
            return true;
        }

        void UpdatedProgrammingInfo( Zalvazo.Internet.Url info )
        {
            if( !info.IsValid )
                return;
            m_programType = PROGRAM_TYPE.LINK;
            if( !m_programming.StartsWith( "http" ) )
                m_programming = "http://" + m_programming;
            if( !string.IsNullOrEmpty( info.FavIconLink ) )
            {
                BitmapImage bmp = new BitmapImage();
                // m_tempSrc carries the bitmap to bmp_DownloadCompleted; when EndInit finishes
                // without downloading, the image is applied at once instead.
                m_tempSrc = bmp;
                bmp.BeginInit();
                bmp.DownloadFailed += new EventHandler<ExceptionEventArgs>( bmp_DownloadFailed );
                bmp.DownloadCompleted += new EventHandler( bmp_DownloadCompleted );
                bmp.UriSource = new Uri( info.FavIconLink );
                bmp.EndInit();
                if( !bmp.IsDownloading )
                {
                    m_tempSrc = bmp;
                    SetImageFromImageSource( m_tempSrc );
                    m_tempSrc = null;
                }
            }
            else
                SetImageFromImageSource( null );
            if( !string.IsNullOrEmpty( info.PageTitle ) )
                m_programmingTitle = info.PageTitle;
            InvalidateParentVisual();
        }

        /// <summary>
        /// A completed favicon download is applied and the owning button's indicators are
        /// refreshed; a failed download falls back to the placeholder.
        /// </summary>
        void bmp_DownloadCompleted( object sender, EventArgs e )
        {
            SetImageFromImageSource( m_tempSrc );
            m_tempSrc = null;
            InvalidateParentVisual( );
        }

        void bmp_DownloadFailed( object sender, ExceptionEventArgs e )
        {
            SetImageFromImageSource( null );
        }

        /// <summary>
        /// Lets the owning button refresh its programmed and selected indicators after the title or
        /// icon changes.
        /// </summary>
        void InvalidateParentVisual()
        {
            if( m_parent != null )
            {
                EclipseKeyboardButton parent = m_parent as EclipseKeyboardButton;
                if( parent != null )
                {
                    parent.UpdateProgrammedIndicator();
                    parent.UpdateSelectedItemIndicator( );
                }
            }
        }

        /// <summary>
        /// A drag starts when the pointer leaves the item with the left button held.
        /// </summary>
        private void UserControl_MouseLeave( object sender, MouseEventArgs e )
        {
            if( e.LeftButton == MouseButtonState.Pressed )
                StartDraggingMe();
        }

        public object ParentButton
        {
            get { return m_parent; }
            set { m_parent = value; }
        }

        public BraveRia.Schema.SD.StringAction ProfileNode
        {
            get { return m_profileNode; }
            set { m_profileNode = value; }
        }

        /// <summary>
        /// Does nothing while another drag is in progress; Draging is set last, after the data,
        /// title, type tag and cursor image are in place.
        /// </summary>
        public void StartDraggingMe()
        {
            if( !DragingManager.Instance.Draging )
            {
                DragingManager.Instance.Data = this;
                DragingManager.Instance.Title = m_programmingTitle;
                DragingManager.Instance.Type = "ProgrammingItem";
                DragingManager.Instance.DragCursor = ProgramImage.Source;
                DragingManager.Instance.Draging = true;
            }
        }

        /// <summary>
        /// Marking the button-down as handled stops it from reaching handlers that ignore handled
        /// events.
        /// </summary>
        private void LayoutRoot_PreviewMouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            e.Handled = true;
        }

        private void UserControl_MouseLeftButtonUp( object sender, MouseEventArgs e )
        {
            SelectMe();
        }

        /// <summary>
        /// Selection is kept by the owning button, not by the item.
        /// </summary>
        private void SelectMe()
        {
            if( m_parent != null )
            {
                EclipseKeyboardButton parent = m_parent as EclipseKeyboardButton;
                if( parent != null )
                    parent.SelectedProgramItem = this;
            }
        }

        delegate string ExpandStringConvertDelegate( string conversion );

        private string ExpandEnviromentVars( string input )
        {
            return ExpandString( input, ENV_SEPERATOR, EnviromentVarLookup );
        }

        /// <summary>
        /// Matches names case-insensitively; an unknown name is returned unchanged, so ExpandString
        /// leaves its %NAME% token in place.
        /// </summary>
        private string EnviromentVarLookup( string input )
        {
            string rc = input;
            IDictionary environmentVariables = Environment.GetEnvironmentVariables( );
            foreach( DictionaryEntry de in environmentVariables )
            {
                if( string.Equals( input, ( string )de.Key, StringComparison.InvariantCultureIgnoreCase ) )
                {
                    rc = ( string )de.Value;
                    break;
                }
            }
            return rc;
        }

        private string ExpandSpecialStrings( string input )
        {
            return ExpandString( input, SPECIAL_SEPERATOR, SpecialStringLookup );
        }

        /// <summary>
        /// Knows four names, ignoring case: mymusic, mypictures, myvideos and mydocuments. Any
        /// other name maps to an empty string, so ExpandString removes its ?name? token.
        /// </summary>
        private string SpecialStringLookup( string input )
        {
            string rc = string.Empty;
            string specialString = input.ToLower();
            switch( specialString )
            {
                case "mymusic":
                    rc = Zalvazo.Folders.GetFolder( Zalvazo.SafeNativeMethods.FolderID.Music );
                    break;
                case "mypictures":
                    rc = Zalvazo.Folders.GetFolder( Zalvazo.SafeNativeMethods.FolderID.Pictures );
                    break;
                case "myvideos":
                    rc = Zalvazo.Folders.GetFolder( Zalvazo.SafeNativeMethods.FolderID.Videos );
                    break;
                case "mydocuments":
                    rc = Zalvazo.Folders.GetFolder( Zalvazo.SafeNativeMethods.FolderID.Documents );
                    break;
            }
            return rc;
        }

        /// <summary>
        /// Replaces each token enclosed in a pair of separators with the converter's result,
        /// scanning left to right. For %WINDIR%\a.exe, index1 becomes 1 and index2 becomes 7, so
        /// WINDIR is looked up and %WINDIR% is replaced; scanning resumes just after the inserted
        /// text. A converter that returns the name unchanged leaves the token in place, and an
        /// unpaired separator ends the scan.
        /// </summary>
        private string ExpandString( string input, char seperator, ExpandStringConvertDelegate converter )
        {
            char localSeperator = seperator;
            string localSeperatorString = seperator.ToString();
            if( input.Contains( localSeperatorString ) )
            {
                int index1 = -1, index2 = -1;
                int startpos = 0;
                while( ( input.Length >= startpos ) && ( input.Substring( startpos ).Contains( localSeperatorString ) ) )
                {
                    index1 = input.IndexOf( localSeperator, startpos );
                    startpos = index1 = index1 + 1;
                    index2 = input.IndexOf( localSeperator, startpos );
                    startpos = index2 + 1;
                    if( ( index1 == -1 ) || ( index2 == -1 ) )
                        break;
                    if( index1 < index2 )
                    {
                        string s = input.Substring( index1, ( index2 - index1 ) );
                        string converted = converter( s.Trim( localSeperator ) );
                        if( string.Compare( s, converted ) != 0 )
                        {
                            input = input.Replace( localSeperatorString + s + localSeperatorString, converted );
                            startpos = index1 - 1 + converted.Length;
                        }
                    }
                }
            }
            return input;
        }
    }
}
