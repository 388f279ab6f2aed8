using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Devices = Zalvazo.Devices;
using Interfaces = Zalvazo.Interfaces;
using Events = Zalvazo.ProfileEvents;
using Zalvazo.Branding.BaseBrands.CyborgRAT;
using System.Drawing;
using System.Net.NetworkInformation;
using Zalvazo.Helpers;
using System.Timers;

namespace CyborgRAT_5Button
{
    /// <summary>
    /// The product controller
    /// </summary>
    public class Controller : Zalvazo.Interfaces.IProfileDevice
    {
        /// Since this sets the default skin, you can change these two variables for all of the classes and everything
        /// should work out just fine, including the skins and the games dir location
        private const string defaultSkinID = "_447d7623_0a5b_48ba_8bb1_f608ce4d4ca4";
        /// <summary>
        /// Together with a skin ID this forms the embedded resource name prefix, so it must match
        /// the namespace the resources are compiled under.
        /// </summary>
        private const string Namespace = "CyborgRAT_5Button";

        public ReadOnlyCollection<Interfaces.IProfileView> Views()
        {
            return Views(defaultSkinID);
        }
        public ReadOnlyCollection<Interfaces.IProfileView> Views(string skinID)
        {

            List<Interfaces.IProfileView> views = new List<Interfaces.IProfileView>();
            // The read-only wrapper sees later additions to the list, so building it before the
            // views are added still returns them.
            ReadOnlyCollection<Interfaces.IProfileView> result = new ReadOnlyCollection<Interfaces.IProfileView>(views);
            string skin;
            Interfaces.ViewInterface viewInterface;
            Interfaces.IProfileView view;

            // Null or empty selects the default skin. Otherwise hyphens become underscores behind
            // a leading underscore, so "ab-cd" gives "CyborgRAT_5Button._ab_cd".
            if (skinID == string.Empty || skinID == null)
                skin = Namespace + "." + defaultSkinID;
            else
                skin = Namespace + "._" + skinID.Replace('-', '_');

            // Make sure the view is valid
            viewInterface = new Interfaces.ViewInterface(Assembly.GetExecutingAssembly(), skin);
            // When no resource exists under the derived name, the default skin is used instead.
            if (!viewInterface.IsValidResource)
                skin = Namespace + "." + defaultSkinID;

            // Clear out any previous views
            views.Clear();

            // This is the rotational view you get for free!!
            view = Zalvazo.Helpers.ViewHelpers.GetInitializedView("RotationalView.dll", skin + ".Rotational");
            // If no view loads, the collection is returned empty.
            if (view != null)
            {
                // The three-argument overload makes the colour fully opaque.
                view.BackColor = System.Drawing.Color.FromArgb(0, 41, 73);
                views.Add(view);
            }

            return result;

        }

        public Bitmap GetImage(string skinID)
        {
            Bitmap image = null;
            Stream s = null;

            // The image always comes from the default skin folder, whatever skinID is passed.
            s = GeneralHelpers.OpenAssemblyStream("CyborgRAT_5Button._447d7623_0a5b_48ba_8bb1_f608ce4d4ca4.RAT3.png", Assembly.GetExecutingAssembly());

            // A missing resource makes this return null.
            if (s != null)
                image = new Bitmap(s);

            return image;
        }

        public Zalvazo.Interfaces.IApplicationView ApplicationView(string skinID)
        {
            UserControl brand;

            brand = new CyborgRat(skinID);

            // For this brand to work, we have to know it's type
            Interfaces.IBrand brand2 = brand as Interfaces.IBrand;
            // Without IBrand there is nothing to fill in, so no application view is returned.
            if (brand2 == null) return null;

            Bitmap image = GetImage(skinID);

            if (image != null)
                brand2.ProductImage1.Source = GeneralHelpers.ConvertToBitmapSource(image);

            // Now fill in the blanks!
            brand2.ProductTitle.Content = "";

            brand2.ProductName = new RAT3Name();
            
            brand2.SettingsPage = new RAT3Settings();

            // This is null if the brand does not implement IApplicationView.
            return brand as Zalvazo.Interfaces.IApplicationView;

            }
    }
}
