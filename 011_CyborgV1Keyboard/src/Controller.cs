/*
 * Supplies a keyboard device's profile views, display name, product image and branded application
 * view, each chosen by a skin ID string. Views builds a resource namespace from the skin ID and
 * falls back to the default skin's namespace when that one is not a valid resource. It then loads
 * a bitmap view and a grid view. GetName and GetImage recognize one skin ID literal and treat
 * every other value, null included, as their default case. ApplicationView puts GetImage and
 * GetName together on a branding control.
 */
#region Using directives
using System;
using System.IO;
using System.Xml.XPath;
using System.Reflection;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Security.Permissions;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Interop;
using System.Windows.Ink;
using System.Windows.Automation;
using System.ComponentModel.Design;
#endregion

namespace Cyborg_V1_Keyboard {
    public class Controller : Zalvazo.Interfaces.IProfileDevice {
        /// <summary>
        /// Already in underscore form, so it is joined to Namespace with "." alone, while a
        /// caller-supplied ID is joined with "._".
        /// </summary>
        private const string defaultSkinID = "_bbdf3ded_f37c_4f35_b782_e532044f3129";
        private const string Namespace = "Cyborg_V1_Keyboard";

        #region IProfileDevice Members

        /// <summary>
        /// Passes the default skin constant as skinID, so the BackColor switch in the overload
        /// below takes its default case.
        /// </summary>
        [CLSCompliant(false)]
        public ReadOnlyCollection<Zalvazo.Interfaces.IProfileView> Views() {
            return this.Views(defaultSkinID);
        }

        [CLSCompliant(false)]
        public ReadOnlyCollection<Zalvazo.Interfaces.IProfileView> Views(string skinID) {
            List<Zalvazo.Interfaces.IProfileView> views = new List<Zalvazo.Interfaces.IProfileView>();
            // The read-only wrapper is made before any view is added, but it wraps the list rather
            // than copying it, so the views added below appear in the returned collection.
            ReadOnlyCollection<Zalvazo.Interfaces.IProfileView> readonlyViews =
                new ReadOnlyCollection<Zalvazo.Interfaces.IProfileView>(views);

            string viewEnumNamespace = null;
            // Null or empty IDs go straight to the default namespace, so Replace is never called
            // on a null skinID.
            if ((skinID == string.Empty) || (skinID == null)) {
                viewEnumNamespace = Namespace + "." + defaultSkinID;
            }
            else {
                // Forms the skin's resource namespace, e.g. "a3acac5d-573c-412e-b7fe-42b1ee5437c2"
                // becomes "Cyborg_V1_Keyboard._a3acac5d_573c_412e_b7fe_42b1ee5437c2".
                viewEnumNamespace = Namespace + "._"
                    + skinID.Replace('-', '_');
            }

            // set the viewEnumNamespace to the default if its not a resource
            Zalvazo.Interfaces.ViewInterface viewInterface =
                new Zalvazo.Interfaces.ViewInterface(Assembly.GetExecutingAssembly(), viewEnumNamespace);
            // ViewInterface is used only for this validity test and is not passed on to the view
            // loaders.
            if (!viewInterface.IsValidResource) {
                viewEnumNamespace = Namespace + "." + defaultSkinID;
            }

            views.Clear();

            // The icon resource name is built from the chosen namespace, e.g. the default gives
            // "Cyborg_V1_Keyboard._bbdf3ded_f37c_4f35_b782_e532044f3129.Cyborg_V1_Keyboard.ico".
            Zalvazo.Interfaces.IProfileView view =
                Zalvazo.Helpers.ViewHelpers.GetInitializedView("BmpView.dll", viewEnumNamespace, null, viewEnumNamespace + "." + Namespace + ".ico");
            if (view != null) {
                string skinGuid = skinID;
                switch (skinGuid) {
                    case "a3acac5d-573c-412e-b7fe-42b1ee5437c2":
                        view.BackColor = System.Drawing.Color.FromArgb(0, 41, 73);
                        break;
                    default:
                        view.BackColor = System.Drawing.Color.FromArgb(0, 41, 73);
                        break;
                }
                // Add this view to the collection
                views.Add(view);
            }
            // Add GridPlusView
            view =
                Zalvazo.Helpers.ViewHelpers.GetInitializedView("GridPlusView.dll", null, null, null);
            // A null result from either load is skipped, so the returned collection may hold two,
            // one or no views.
            if (view != null) {
                views.Add(view);
            }

            return readonlyViews;
        }

        /// <summary>
        /// Only an exact match of the ID string takes the first case; null, empty or any other ID
        /// gets the default-case name.
        /// </summary>
        public string GetName(string skinID) {
            string name = string.Empty;
            switch (skinID) {
                case "a3acac5d-573c-412e-b7fe-42b1ee5437c2":
                    name = "Cyborg V.1 Keyboard";
                    break;
                default:
                    name = "Cyborg V.5 Keyboard";
                    break;
            }
            return name;
        }

        /// <summary>
        /// The namespace starts at the default skin's value, so only the recognized ID needs to
        /// reassign it to its own namespace.
        /// </summary>
        public System.Drawing.Bitmap GetImage(string skinID) {
            System.Drawing.Bitmap bitmap = null;
            string viewEnumNamespace = Namespace + "." + defaultSkinID;
            Stream bitmapStream;
            switch (skinID) {
                case "a3acac5d-573c-412e-b7fe-42b1ee5437c2":
                    viewEnumNamespace = Namespace + "._" + skinID.Replace('-', '_');
                    bitmapStream = Zalvazo.Helpers.GeneralHelpers.OpenAssemblyStream(viewEnumNamespace
                        + ".cyb_v1Keyboard.png", Assembly.GetExecutingAssembly());
                        break;
                default:
                    bitmapStream = Zalvazo.Helpers.GeneralHelpers.OpenAssemblyStream(viewEnumNamespace
                        + ".cyb_v5Keyboard.png", Assembly.GetExecutingAssembly());
                    break;
            }
            // When the resource stream can't be opened, null is returned in place of a bitmap.
            if (bitmapStream != null) {
                bitmap = new System.Drawing.Bitmap(bitmapStream);
            }
            return bitmap;
        }

        /// <summary>
        /// Builds a new Cyborg branding control on each call and fills its product image and title
        /// from GetImage and GetName for the same skin ID.
        /// </summary>
        public Zalvazo.Interfaces.IApplicationView ApplicationView(string skinID) {
            System.Windows.Controls.UserControl brandingControl =
                new Zalvazo.Branding.BaseBrands.Cyborg.Cyborg();
            Zalvazo.Interfaces.IBrand brandiface = brandingControl as Zalvazo.Interfaces.IBrand;
            // brandiface is null when the control does not implement IBrand, and then nothing is
            // filled in.
            if (brandiface == null)
                return null;

            brandiface.ProductImage1.Source = Zalvazo.Helpers.GeneralHelpers.ConvertToBitmapSource(this.GetImage(skinID));
            brandiface.ProductTitle.Content = this.GetName(skinID);

            // Gives null if the control does not also implement IApplicationView.
            return brandingControl as Zalvazo.Interfaces.IApplicationView;
        }
        #endregion
    }
}
