/*
 * Supplies the UI pieces for a rudder pedal device in one of two skins, keyed by GUID strings.
 * Views and ApplicationView first normalise the skin ID through ResolveSkinId, so an unknown ID
 * falls back to the default skin. ResolveResourcePath then builds the embedded-resource prefix
 * from the normalised ID. GetName and GetImage match the raw ID they are given, so any caller that
 * has not normalised the ID gets an empty name or a null image.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Reflection;

using Zalvazo.Interfaces;
using Zalvazo.Helpers;
using Zalvazo.Branding;
using Zalvazo.Alias;

namespace RudderPedals
{
    public class Controller : IProfileDevice
    {
        /// <summary>
        /// The fallback skin for null, empty, all-zero or unrecognised IDs. It is also a case label
        /// in every switch here.
        /// </summary>
        private const string defaultSkinID = "37d6eb8c-03a3-4c5d-8f6c-896f31bbe98d";
        private const string Namespace = @"RudderPedals";

        [CLSCompliantAttribute(false)]
        public ReadOnlyCollection<IProfileView> Views()
        {
            return Views(defaultSkinID);
        }

        [CLSCompliantAttribute(false)]
        public ReadOnlyCollection<IProfileView> Views(string skinID)
        {
            List<IProfileView> views = new List<IProfileView>();
            // The read-only wrapper is a view over the list, not a copy, so the views added below
            // still show up in the returned collection.
            ReadOnlyCollection<IProfileView> readOnlyList = new ReadOnlyCollection<IProfileView>(views);

            string resourcePath = ResolveResourcePath(skinID);

            skinID = ResolveSkinId(skinID);

            ViewInterface vi = new ViewInterface(Assembly.GetExecutingAssembly(),resourcePath);
            // When the resolved path is not a valid resource, the prefix becomes the namespace
            // plus the raw default GUID, not the aliased name.
            if (!vi.IsValidResource)
                resourcePath = "RudderPedals." + defaultSkinID;

            views.Clear();

            //Add our Device Views
            IProfileView view1 = null;
            // skinID is already normalised here, so exactly one case always matches. The two cases
            // differ only in the icon resource.
            switch (skinID)
            {
                case "7df6f720-ce98-436d-a73d-b2777d9b3a82":
                    view1 = ViewHelpers.GetInitializedView("BmpView.dll",
                                                                           resourcePath,
                                                                           null,
                                                                           resourcePath + ".rudderpedals.ico");
                    break;
                case defaultSkinID:
                    view1 = ViewHelpers.GetInitializedView("BmpView.dll",
                                                                           resourcePath,
                                                                           null,
                                                                           resourcePath + ".combatpedals.ico");
                    break;
            }
            if (view1 != null)
            {
                // FromArgb(r, g, b) gives an opaque colour with red 0, green 0 and blue 77.
                view1.BackColor = System.Drawing.Color.FromArgb(0, 0, 77);                
                views.Add(view1);
            }
            view1 = ViewHelpers.GetInitializedView("GridPlusView.dll", null, null, null);
            if (view1 != null)
            {
                views.Add(view1);
            }

            return readOnlyList;
        }

        /// <summary>
        /// Null, empty or all-zero IDs give the default. Any other ID is kept only if it matches
        /// one of the two known GUIDs exactly. A string that is not a GUID, such as "abc", makes
        /// the Guid constructor throw before the switch runs.
        /// </summary>
        private string ResolveSkinId(string skinId)
        {
            string retStr = skinId;
            if (skinId == string.Empty || skinId == null || Guid.Empty == new Guid(skinId))
            {
                retStr = defaultSkinID;
            }

            switch (retStr)
            {
                case "7df6f720-ce98-436d-a73d-b2777d9b3a82":
                case defaultSkinID:
                    break;
                default:                    
                    retStr = defaultSkinID;
                    break;
            }
            return retStr;
        }

        private string ResolveResourcePath(string skinId)
        {
            string resourcePath = Namespace + @"." + Aliases.SkinIdToResourceName(ResolveSkinId(skinId));
            return resourcePath;
        }

        /// <summary>
        /// The match is exact and case-sensitive, and no normalisation is done, so an unknown ID
        /// returns an empty string.
        /// </summary>
        public string GetName(string skinID)
        {
            string name = string.Empty;
            switch(skinID)
            {
                case "7df6f720-ce98-436d-a73d-b2777d9b3a82":
                    name = "Rudder Pedals";
                    break;
                case defaultSkinID:
                    name = "Combat Rudder Pedals";
                    break;

            }
            return name;
        }

        /// <summary>
        /// An unknown ID leaves the path null. Any exception from opening or decoding the stream is
        /// written to the console, and null is returned.
        /// </summary>
        public Bitmap GetImage(string skinID)
        {
            Bitmap bitMap = null;
            string resourcepath = null;
            switch (skinID)
            {
                case "7df6f720-ce98-436d-a73d-b2777d9b3a82":
                    resourcepath = ResolveResourcePath(skinID) + ".pf_rudder_pedals.png";
                break;
                case defaultSkinID:
                    resourcepath = ResolveResourcePath(skinID) + ".combatpedals_productImage.png";
                break;

            }

            try
            {
                Stream s = GeneralHelpers.OpenAssemblyStream(resourcepath, Assembly.GetExecutingAssembly());


                if (s != null)
                {
                    bitMap = new System.Drawing.Bitmap(s);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("GetImage: (RudderPedals) failed to get image for skinId: " + skinID + " : Exception: " + ex.Message);
            }
            return bitMap;
        }


        /// <summary>
        /// Returns null if the view does not implement IBrand. The product image is set only when
        /// the bitmap converts to a non-null source.
        /// </summary>
        public IApplicationView ApplicationView(string skinID)
        {
            skinID = ResolveSkinId(skinID);
            UserControl b = new Zalvazo.Branding.BaseBrands.ZalvazoBrand.ZalvazoView();
            IBrand brand = b as IBrand;
            if (brand == null)
                return null;

            Bitmap bmp = GetImage(skinID);
            BitmapSource bmpSource = GeneralHelpers.ConvertToBitmapSource(bmp);
            if (bmpSource != null)
                brand.ProductImage1.Source = bmpSource;

            brand.ProductTitle.Content = GetName(skinID);
            return b as IApplicationView;
        }
    }
}
