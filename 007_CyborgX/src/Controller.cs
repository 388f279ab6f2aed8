using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using Zalvazo.Helpers;
using Zalvazo.Interfaces;
using Zalvazo.Branding.BaseBrands.Cyborg;
using System.Collections.ObjectModel;

namespace CyborgX
{
    /// <summary>
    /// Implements the needed members of the interface IProfileDevice.
    /// </summary>
    public class Controller : IProfileDevice 
    {
        private const string defaultSkinID = "_48fa7494_a60b_4238_b32f_043129ba03c5";
        private const string Namespace = "CyborgX";

        /// <summary>
        /// Returns a list of all the IProfileView that can be shown with IProfileDevice
        /// </summary>
        [System.CLSCompliant(false)]
        public ReadOnlyCollection<IProfileView> Views()
        {
            return Views(defaultSkinID);
        }

        /// <summary>
        /// Returns a list of all the IProfileView that can be shown with IProfileDevice
        /// </summary>
        [System.CLSCompliant(false)]
        public ReadOnlyCollection<IProfileView> Views(string skinID)
        {
            List<IProfileView> viewList = new List<IProfileView>();
            // The read-only wrapper is built before the list is filled; it wraps viewList itself,
            // so the views added below appear in the returned collection.
            ReadOnlyCollection<IProfileView> profileViewList = new ReadOnlyCollection<IProfileView>(viewList);
            string bundleNamespace;
            if (skinID == string.Empty || skinID == null)
            {
                bundleNamespace = Namespace + "." + defaultSkinID;
            }
            else
            {
                // Hyphens in a GUID-style skin ID become underscores and a leading underscore is
                // added so the ID matches the resource namespace form of defaultSkinID.
                bundleNamespace = Namespace + "." + "_" + skinID.Replace('-','_');
            }
            ViewInterface bundleInterface = new ViewInterface(Assembly.GetExecutingAssembly(), bundleNamespace);
            // A skin whose resources are not in this assembly falls back to the default skin
            // instead of returning no picture view.
            if (!bundleInterface.IsValidResource)
            {
                bundleNamespace = Namespace + "." + defaultSkinID;
            }

            //clear the old view list and get the new list
            viewList.Clear();
            IProfileView profileView;
            // The icon resource name is the skin namespace followed by "CyborgX.ico".
            profileView = ViewHelpers.GetInitializedView("BmpView.dll", bundleNamespace, null, bundleNamespace + "." + Namespace + ".ico");
            // Either view may fail to load; a missing one is left out, so the result can hold one,
            // two or no views.
            if (profileView != null)
            {
                profileView.BackColor = Color.FromArgb(0,41,73);
                viewList.Add(profileView);
            }
            profileView = ViewHelpers.GetInitializedView("GridPlusView.dll", null, null, null);
            if (profileView != null)
            {
                viewList.Add(profileView);
            }

            return profileViewList;
        }

        /// <summary>
        /// Returns the device image
        /// </summary>
        public Bitmap GetImage(string skinID)
        {
            Bitmap deviceImage = null;
            string bundleNamespace = Namespace + "." + defaultSkinID;
            // Always reads the picture from the default skin, whatever skinID is passed.
            System.IO.Stream imageStream = GeneralHelpers.OpenAssemblyStream(bundleNamespace + "." + "cyb_Xstick.png", Assembly.GetExecutingAssembly());
            if (imageStream != null)
            {
                deviceImage = new Bitmap(imageStream);
            }
            return deviceImage;
        }

        public IApplicationView ApplicationView(string skinID)
        {
            Cyborg appView = new Cyborg();
            IBrand saiBrand = appView as IBrand;
            // Returns null when Cyborg does not implement IBrand, so the banner cannot be filled.
            if (saiBrand == null)//make sure we got the brand interface
            {
                return null;
            }

            //set the banner image and title
            saiBrand.ProductImage1.Source = GeneralHelpers.ConvertToBitmapSource(GetImage(skinID)); ;
            saiBrand.ProductTitle.Content = "F.L.Y. 5";

            return appView as IApplicationView;
        }

    }
}
