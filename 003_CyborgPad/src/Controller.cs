using System;
using System.Collections.ObjectModel;

using System.Windows.Controls;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

using System.Windows;
using System.Windows.Resources;

using Zalvazo.Interfaces;
using Zalvazo.Branding;
using Zalvazo.Branding.BaseBrands.Cyborg;
using Zalvazo.Branding.BaseBrands.Madcatz;
using Zalvazo.Branding.OtherBrands;
using Zalvazo.Helpers;

using System.Drawing;


namespace CyborgPad
{
    public class Controller : IProfileDevice
    {
        private const string defaultSkinID = "14f77a73-1e44-4cd4-86f3-4aabd1db018a";
        private const string Namespace = "CyborgPad";

        [System.CLSCompliant(false)]
        public ReadOnlyCollection<IProfileView> Views()
        {
            return Views(defaultSkinID);
        }

        [System.CLSCompliant(false)]
        public ReadOnlyCollection<IProfileView> Views(string skinID)
        {
            List<IProfileView> views = new List<IProfileView>();
            // The read-only wrapper is a view over the views list, not a copy, so views added
            // below still appear in the returned collection.
            ReadOnlyCollection<IProfileView> vs = new ReadOnlyCollection<IProfileView>(views);

            skinID = ResolveSkinId(skinID);
            // Builds the embedded resource prefix, e.g. "2e2bd570-b641-…" gives
            // "CyborgPad._2e2bd570_b641_…".
            string resourceName = Namespace + "._" + skinID.Replace('-', '_');
            ViewInterface vi = new ViewInterface(Assembly.GetExecutingAssembly(), resourceName);
            // Only the resource name falls back to the default look; skinID keeps the caller's
            // value, so an unknown look gets the default blue background below.
            if (!vi.IsValidResource)
            {
                resourceName = Namespace + "._" + defaultSkinID.Replace('-', '_');
            }
            views.Clear();

            IProfileView bmpView = ViewHelpers.GetInitializedView("BmpView.dll", resourceName, null, resourceName + ".cypad.ico");

            if (bmpView != null)
            {
                switch (skinID)
                {
                    case "7faf063c-ab2d-445c-90dd-e9a1588ace7f":
                        bmpView.BackColor = System.Drawing.Color.White;
                        break;
                    case "8efdcdf6-8466-440e-a349-9682d900bad6":
                        bmpView.BackColor = System.Drawing.Color.Black;
                        break;
                    default:
                        // Opaque colour with red 0, green 41, blue 73.
                        bmpView.BackColor = System.Drawing.Color.FromArgb(0, 41, 73);
                        break;
                }
                views.Add(bmpView);
            }

            // The grid view needs no look resources. Either view may fail to load, so the result
            // can hold zero, one or two views.
            bmpView = ViewHelpers.GetInitializedView("GridPlusView.dll", null, null, null);

            if (bmpView != null)
            {
                views.Add(bmpView);
            }


            return vs;
        }

        private string ResolveSkinId(string skinID)
        {
            // Null or empty input selects the default look.
            if (skinID == string.Empty || skinID == null)
            {
                skinID = defaultSkinID;
            }
            // Text that is not a GUID makes this constructor throw FormatException, and nothing
            // here catches it.
            Guid gSkin = new Guid(skinID);
            // ensure there is a valid skin loaded
            if (gSkin == Guid.Empty)
            {
                skinID = defaultSkinID;
            }
            return skinID;
        }

        /// <summary>
        /// The id is not resolved here, so null, empty and unknown ids all get the default name.
        /// </summary>
        public string GetName(string skinID)
        {
            string str = string.Empty;
            switch (skinID)
            {
                case "7faf063c-ab2d-445c-90dd-e9a1588ace7f":
                    str = "P3200";
                    break;

                case "2e2bd570-b641-4be2-b24d-0292a6ecb68e":
                    str = "Cyborg V.5 Pad";
                    break;

                case "8efdcdf6-8466-440e-a349-9682d900bad6":
                    str = "Stealth Pad";
                    break;

                default:
                    str = "Cyborg XBox Pad";// defaultSkinID
                    break;

            }
            return str;
        }

        public Bitmap GetImage(string skinID)
        {
            Bitmap bitMap = null;
            string resourceName = Namespace + "._" + skinID.Replace('-', '_');
            try
            {
                Stream s = null;

                switch (skinID)
                {
                    case "7faf063c-ab2d-445c-90dd-e9a1588ace7f":
                        s = GeneralHelpers.OpenAssemblyStream(resourceName + ".p3200_main.png", Assembly.GetExecutingAssembly());
                        break;
                    case "2e2bd570-b641-4be2-b24d-0292a6ecb68e":
                        s = GeneralHelpers.OpenAssemblyStream(resourceName + ".cyb_v5Pad.png", Assembly.GetExecutingAssembly());
                        break;
                    case "8efdcdf6-8466-440e-a349-9682d900bad6":
                        s = GeneralHelpers.OpenAssemblyStream(resourceName + ".stealthpad_main.png", Assembly.GetExecutingAssembly());
                        break;
                    default:
                        // An unknown id has no resources of its own, so the prefix is rebuilt from
                        // the default id.
                        resourceName = Namespace + "._" + defaultSkinID.Replace('-', '_');
                        s = GeneralHelpers.OpenAssemblyStream(resourceName + ".cyb_pad_PC_Xbox.png", Assembly.GetExecutingAssembly());
                        break;
                }
                if (s != null)
                {
                    bitMap = new Bitmap(s);
                }
            }
            catch (Exception e)
            {
                PR("GetImage: " + e.Message);
                bitMap = null;
            }
            return bitMap;
        }


        public System.Windows.Controls.UserControl GetBranding(string skinID)
        {
            UserControl branding = null;
            // Only two looks have their own header; every other id, including the V.5 pad, gets
            // the Cyborg one.
            switch (skinID)
            {
                case "7faf063c-ab2d-445c-90dd-e9a1588ace7f":
                    branding = new Madcats();
                    break;

                case "8efdcdf6-8466-440e-a349-9682d900bad6":
                    branding = new Zalvazo.Branding.OtherBrands.CallOfDuty_BlackOps();
                    break;

                default:
                    branding = new Cyborg(); // defaultSkinID
                    break;

            }
            return branding;
        }

        public IApplicationView ApplicationView(string skinId)
        {
            // Resolving first keeps the header, picture and name on the same look.
            skinId = ResolveSkinId(skinId);
            UserControl control = GetBranding(skinId);
            IBrand view = control as IBrand;
            // A header control that does not implement IBrand gives no application view.
            if (view == null)
            {
                return null;
            }

            view.ProductImage1.Source = GeneralHelpers.ConvertToBitmapSource(GetImage(skinId));
            view.ProductTitle.Content = GetName(skinId);

            return control as IApplicationView;
        }

        private void PR(string msg)
        {
            Console.WriteLine("CyborgRumblePadXBox360: " + msg);
        }

    }
}
