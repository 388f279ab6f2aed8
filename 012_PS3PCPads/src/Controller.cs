using System;
using System.Reflection;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Resources;
using Zalvazo.Helpers;
using Zalvazo.Interfaces;
using System.Drawing;
using System.IO;
using System.Windows;

namespace PS3_PC_Pads
{
    public class Controller : IProfileDevice
    {
        private const string defaultSkinID = "_a14f7a98_e8c4_42e9_9a94_8a21eff2aaf1";
        private const string Namespace = "PS3_PC_Pads";

        [CLSCompliant(false)]
		public ReadOnlyCollection<IProfileView> Views()
		{
			return Views(defaultSkinID);
		}

		[CLSCompliant(false)]
        public ReadOnlyCollection<IProfileView> Views(string skinID)
        {
            List<IProfileView> l = new List<IProfileView>();//Setup a List to return via the ReadOnlyCollection
            // The wrapper does not copy the list, so views added to l below still show up through
            // roc.
            ReadOnlyCollection<IProfileView> roc = new ReadOnlyCollection<IProfileView>(l);
            string skinNamespace;
            // A null or empty ID selects the default skin.
            if (skinID == string.Empty || skinID == null)
            {
                skinNamespace = "PS3_PC_Pads." + defaultSkinID;
            }
            else
            {
                // Skin IDs are hyphenated GUIDs, which cannot be namespace segments, so the ID is
                // prefixed with "_" and its hyphens become underscores, e.g. "5df93ed5-f922-..."
                // gives "PS3_PC_Pads._5df93ed5_f922_...".
                skinNamespace = Namespace + "._" + skinID.Replace('-', '_');//the ViewInterface requires a namespace of where the XAML is located
            }
            ViewInterface vi = new ViewInterface(Assembly.GetExecutingAssembly(), skinNamespace);
            if (vi.IsValidResource == false)//we don't have resources for the skin specified, so use the base resources
            {
                // defaultSkinID already starts with "_", so only "." is added here.
                skinNamespace = Namespace + "." + defaultSkinID;//Default to Silhouette Skin
            }
            l.Clear();//Clear the list
            // A view that fails to initialise comes back null and is skipped, so the result may
            // hold zero, one or two views.
            IProfileView p = ViewHelpers.GetInitializedView("BmpView.dll", skinNamespace, null, skinNamespace + ".pad.ico");//Use the BmpView DLL to create the Image View
            if (p != null)
            {
                p.BackColor = Color.White;
                l.Add(p);//Add the BmpView class
            }
            p = ViewHelpers.GetInitializedView("GridPlusView.dll", null, null, null);
            if (p != null)
            {
                l.Add(p);//Add the GridPlusView class
            }
            return roc;
        }

        public string GetName(string skinID)
        {
            string s = string.Empty;
            switch (skinID)
            {
                case "5df93ed5-f922-46be-9b05-beca5d2d333c":  // PS1000 skin  
                    s = "PS1000 Dual Analog Pad";
                    break;

                // Any other ID, including null or empty, falls through to this name.
                default:      // PS2700 skin (Silhouette gets this one as there is no Special Edition skin available
                    s = "PS2700 Rumble Pad";
                    break;
            }
            return s;
        }

        public Bitmap GetImage(string skinID)
        {
            Bitmap bmp = null;
            string skinNamespace = "PS3_PC_Pads." + defaultSkinID;
            Stream strm;
            switch (skinID)
            {
                case "5df93ed5-f922-46be-9b05-beca5d2d333c":  // PS1000 skin
                    skinNamespace = Namespace + "._" + skinID.Replace('-', '_');
                    strm = GeneralHelpers.OpenAssemblyStream(skinNamespace + ".ps1000_main.png", Assembly.GetExecutingAssembly());
                    break;

                default:      // PS2700 skin (Silhouette gets this one as there is no Special Edition skin available
                    skinNamespace = Namespace + "." + defaultSkinID;
                    strm = GeneralHelpers.OpenAssemblyStream(skinNamespace + ".ps2700_main.png", Assembly.GetExecutingAssembly());
                    break;
            }
            // If the resource stream can't be opened, null is returned instead of a bitmap.
            if (strm != null)
            {
                bmp = new Bitmap(strm);
            }
            return bmp;
        }

        public Zalvazo.Interfaces.IApplicationView ApplicationView(string skinID)
        {
            Zalvazo.Interfaces.IBrand brand;
            System.Windows.Controls.UserControl appView = new Zalvazo.Branding.BaseBrands.Madcatz.Madcats();
            // If the branded control does not implement IBrand, null is returned.
            if ((brand = appView as Zalvazo.Interfaces.IBrand) != null)
            {
                brand.ProductImage1.Source = Zalvazo.Helpers.GeneralHelpers.ConvertToBitmapSource(GetImage(skinID));
                brand.ProductTitle.Content = GetName(skinID);
                
                return (appView as Zalvazo.Interfaces.IApplicationView);
            }
            return null;
        }
    }
}
