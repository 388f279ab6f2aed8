/*
 * Static helpers for embedded resources, plugin loading and UI images. They find a manifest
 * resource stream by exact name, load an assembly file and instantiate its first class with a
 * named interface, and convert a GDI+ bitmap into a WPF BitmapSource. They also pick a style that
 * a font family supports and fill a RichTextBox from an RTF resource. LoadRTFFromDLL builds on
 * OpenAssemblyStream, and CheckFontSupportsStyle builds on CheckAndSetSupportedFontStyle.
 */
using System;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Drawing;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using FontStyle = System.Drawing.FontStyle;


namespace Zalvazo.Helpers
{
    public static class GeneralHelpers
    {
        /// <summary>
        /// Returns the stream of the resource whose manifest name equals fileName exactly, with
        /// case counting. It returns null when the assembly is null or has no such resource.
        /// </summary>
        static public Stream OpenAssemblyStream( string fileName, Assembly assembly )
        {
            Stream stream = null;

            if ( assembly != null )
            {
                string[] manifests = assembly.GetManifestResourceNames();
                foreach ( string manifest in manifests )
                {
                    if ( string.Compare( manifest, fileName ) == 0 )
                    {
                        stream = assembly.GetManifestResourceStream( manifest );
                        break;
                    }
                }
            }

            return stream;
        }

        #region GrabInterface

        /// <summary>
        /// Returns the first class, in GetTypes order, that implements an interface of the given
        /// name, or null; GetTypes throws ReflectionTypeLoadException when some types cannot be
        /// loaded.
        /// </summary>
        static public Type GetInterfaceClass(Assembly asm, string findInterface)
        {
            Type type = null;

            foreach (Type t in asm.GetTypes())
            {
                if (t.IsClass && t.GetInterface(findInterface) != null)
                {
                    type = t;
                    break;
                }
            }

            return type;
        }

        /// <summary>
        /// Returns null for a missing file, for an assembly with no matching class, or when a
        /// ReflectionTypeLoadException is raised; other load or activation exceptions propagate.
        /// Activator.CreateInstance needs a public parameterless constructor on the class found.
        /// </summary>
        static public object GrabInterface(string filename, string interfaceName)
        {
            object obj = null;

            if (!System.IO.File.Exists(filename))
            {
                return null;
            }

            try
            {
                Assembly asm = Assembly.LoadFile(filename);
                Type type = GetInterfaceClass(asm, interfaceName);

                if (type != null)
                {
                    obj = Activator.CreateInstance(type);
                }
            }
            catch (ReflectionTypeLoadException)
            {
            }

            return obj;
        }
        #endregion

        /// <summary>
        /// A null bitmap gives null instead of an exception.
        /// </summary>
        public static BitmapSource ConvertToBitmapSource( Bitmap gdiPlusBitmap )
        {
            if ( gdiPlusBitmap == null )
            {
                return null;
            }

            // GetHbitmap creates a GDI bitmap handle that is released once the source is created.
            var handle = gdiPlusBitmap.GetHbitmap();

            // The finally block deletes the handle even when creating the source throws.
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap( handle, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions() );
            }
            finally
            {
                SafeNativeMethods.DeleteObject( handle );
            }
	    }

        /// <summary>
        /// True only when CheckAndSetSupportedFontStyle hands back the requested style unchanged.
        /// </summary>
        public static bool CheckFontSupportsStyle( Font font, FontStyle fontStyle )
        {
            if ( CheckAndSetSupportedFontStyle( font, fontStyle ) == fontStyle )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Keeps the requested style when the family supports it. Otherwise it falls back to the
        /// first available of Regular, Bold, Italic, Strikeout and Underline, in that order, and
        /// returns the request unchanged if none is available. Example: Bold asked of a family with
        /// only Regular and Italic gives Regular.
        /// </summary>
        public static FontStyle CheckAndSetSupportedFontStyle( Font font, FontStyle fontStyle )
        {
            if ( !font.FontFamily.IsStyleAvailable( fontStyle ) )
            {
                if ( !font.FontFamily.IsStyleAvailable( FontStyle.Regular ) )
                {
                    if ( !font.FontFamily.IsStyleAvailable( FontStyle.Bold ) )
                    {
                        if ( !font.FontFamily.IsStyleAvailable( FontStyle.Italic ) )
                        {
                            if ( !font.FontFamily.IsStyleAvailable( FontStyle.Strikeout ) )
                            {
                                if ( font.FontFamily.IsStyleAvailable( FontStyle.Underline ) )
                                {
                                    fontStyle = FontStyle.Underline;
                                }
                            }
                            else
                            {
                                fontStyle = FontStyle.Strikeout;
                            }
                        }
                        else
                        {
                            fontStyle = FontStyle.Italic;
                        }
                    }
                    else
                    {
                        fontStyle = FontStyle.Bold;
                    }
                }
                else
                {
                    fontStyle = FontStyle.Regular;
                }
            }

            return fontStyle;
        }



        /// <summary>
        /// Replaces the box's whole document with the RTF resource named richTextFile from the
        /// assembly that defines type. Returns false for an empty name, a missing resource, or any
        /// exception during loading, which is swallowed.
        /// </summary>
        public static bool LoadRTFFromDLL( RichTextBox box, string richTextFile, Type type )
        {
            bool loaded = false;

            if ( !string.IsNullOrEmpty( richTextFile ) )
            {
                try
                {
                    TextRange range = new TextRange( box.Document.ContentStart, box.Document.ContentEnd );
                    Stream stream = OpenAssemblyStream( richTextFile, Assembly.GetAssembly( type ) );
                    if ( stream != null )
                    {
                        range.Load( stream, DataFormats.Rtf );
                        loaded = true;
                    }
                }
                catch ( System.Exception )
                {

                }
            }

            return loaded;
        }

    }
}
