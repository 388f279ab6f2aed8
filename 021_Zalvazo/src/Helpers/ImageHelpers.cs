using System;
using System.Windows.Media.Imaging;
using System.IO;
using System.Drawing;
using System.Security.Permissions;
using Microsoft.Win32;
using System.Runtime;

namespace Zalvazo.Helpers
{
    public static class ImageHelpers
    {
        /// <summary>
        /// Encodes a single PNG frame and returns it as Base64; the result is null if the stream
        /// conversion fails.
        /// </summary>
        public static string SerialisePngAsBase64(BitmapImage pngImage)
        {
            MemoryStream ms = new MemoryStream();
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(pngImage));
            encoder.Save(ms);
            // Rewinds before converting, because the converter reads Length bytes from the current
            // position and would otherwise get nothing.
            ms.Position = 0;
            string b64 = Serialisation.ConvertMemoryStreamToBase64(ms);
            ms.Close();
            return b64;
        }

        /// <summary>
        /// Invalid Base64 throws FormatException, since the stream conversion has no catch.
        /// </summary>
        public static BitmapImage DeserialiseBase64AsPng(string base64Str)
        {
            MemoryStream ms = Serialisation.ConvertBase64ToMemoryStream(base64Str);
            ms.Position = 0;
            BitmapImage decodedImage = new BitmapImage();
            decodedImage.BeginInit();
            // The image decodes from a copy of the bytes, so closing ms afterwards leaves the
            // image's source open.
            decodedImage.StreamSource = new MemoryStream(ms.ToArray());
            decodedImage.EndInit();
            ms.Close();
            return decodedImage;
        }

        // Reads the icon from a file at the given path.
        public static System.Drawing.Icon GetIconFromPath(string path)
        {
            // Returns null for a missing file or any failure, because all exceptions are swallowed
            // below.
            System.Drawing.Icon iconForFile = null;
            string iconResource = String.Empty;
            
            if (!System.IO.File.Exists(path))
            {
                return null;
            }

            try
            {
                if (Path.GetExtension(path).Equals(".lnk", StringComparison.OrdinalIgnoreCase))
                {

                    IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShellClass();

                    // path is a shortcut, so need to resolve the actual path..
                    IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(path);

                    // There are some files (pdf reader for example) that don't have an
                    // icon resource so we check to see if the path is empty and if it is
                    // we use the target path instead.
                    string[] iconSourceArr = shortcut.IconLocation.Split(new char[] { ',' });
                    // Defaults to the shortcut target. An IconLocation path longer than one
                    // character overrides it.
                    string iconPath = shortcut.TargetPath;
                    int iconIndex = 0;

                    if (iconSourceArr.Length > 1)
                    {
                        if (iconSourceArr[0].Length > 1)
                        {
                            iconPath = iconSourceArr[0];
                        }
                        // TryParse sets iconIndex to 0 when parsing fails, so a bad index falls
                        // back to the first icon.
                        int.TryParse(iconSourceArr[1], out iconIndex);
                    }
                    iconForFile = SafeNativeMethods.GetFileIcon(iconPath, iconIndex);
                    return iconForFile;
                }
                else if (Path.GetExtension(path).Equals(".exe", StringComparison.OrdinalIgnoreCase))
                {
                    iconForFile = SafeNativeMethods.GetFileIcon(path);
                    return iconForFile;
                }
                else
                {
                    //Get the file association key
                    string extension = Path.GetExtension(path);
                    // Other files: look up the extension under HKCR, then its class's DefaultIcon,
                    // and failing that the executable in its open command.
                    RegistryKey keyExt = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(extension, false);
                    if (keyExt != null)
                    {
                        //Get the default value of the file association key - this provides the path to 
                        // the icon resource
                        string key = keyExt.GetValue("") as string;
                        if (!String.IsNullOrEmpty(key))
                        {
                            // Closed before keyExt is reassigned so this handle is not leaked. The
                            // close after the lookup only covers the last key opened.
                            keyExt.Close();

                            //Open the registry key to get the name of the icon resource
                            keyExt = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(key + "\\DefaultIcon", false);
                            if (keyExt != null)
                            {
                                iconResource = keyExt.GetValue("") as string;
                                if (iconResource != null)
                                {
                                    string[] items = iconResource.Split(new char[] { ',' });
                                    int iconIndex = 0;
                                    if (items.Length > 1)
                                    {
                                        int.TryParse(items[1], out iconIndex);
                                    }
                                    // DefaultIcon holds "path,index". A value without a comma uses
                                    // index 0.
                                    iconForFile = SafeNativeMethods.GetFileIcon(items[0], iconIndex);
                                }
                            }
                            else
                            {
                                // we could not find a icon in the registry for the extension
                                // try getting an icon from the actual exe.
                                keyExt = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(key + "\\shell\\open\\command", false);
                                if (keyExt != null)
                                {
                                    iconResource = keyExt.GetValue("") as string;
                                    if (iconResource != null)
                                    {
                                        // Usually the string in the key looks something like this: " "C:\Program Files\Internet Explorer\IEXPLORE.EXE" -nohome"
                                        // We need to isolate the path to the exe and the extension.
                                        string exeExt = System.IO.Path.GetExtension(iconResource);
                                        // Cuts the extension at the first '%' so placeholders such
                                        // as %1 are dropped. A '%' at index 0 cannot occur because
                                        // the extension starts with '.'.
                                        int extIndex = exeExt.IndexOf('%');
                                        if (extIndex > 0)
                                        {
                                            exeExt = exeExt.Substring(0, extIndex);
                                        }

                                        // Rebuilds the path with the trimmed extension. The icon
                                        // is read only if that file exists.
                                        string exePath = Path.GetDirectoryName(iconResource) + "\\" + Path.GetFileNameWithoutExtension(iconResource) + exeExt;
                                        if (System.IO.File.Exists(exePath))
                                        {
                                            iconForFile = SafeNativeMethods.GetFileIcon(exePath);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Closes whichever key was opened last. An empty default value skips the
                    // earlier close, so this one covers that case too.
                    if (keyExt != null)
                    {
                        keyExt.Close();
                    }
                    return iconForFile;
                }
            }
            catch (Exception)
            {

            }
            return iconForFile;
        }
    }
}
