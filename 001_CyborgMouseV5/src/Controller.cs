using System;
using System.Reflection;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

using Zalvazo.Helpers;
using Zalvazo.Interfaces;          // For IProfileView
using Zalvazo.Devices;
using Zalvazo.Alias;

using ProfileInterface.Alias;
using ProfileInterface;
using Zalvazo.Branding;                  // for rat 5 brand
using Zalvazo.Branding.BaseBrands;       // for rat 5 brand
using Zalvazo.Branding.BaseBrands.CyborgRAT;     // for rat 5 brand
using Zalvazo.Branding.OtherBrands;      // for rat 5 brand

namespace CyborgMouse_V5
{
    /// <summary>
    /// This class implements the Zalvazo.Interfaces.IProfileDevice interface to provide an 
    /// entry point and return an array of appropriate <see cref="Zalvazo.Interfaces.IProfileView"/> objects.
    /// </summary>
    public class Controller : IProfileDevice
    {
        /// <summary>
        /// Fallback skin for empty, null or all-zero IDs. Its resources are also used when a skin
        /// has no resources of its own.
        /// </summary>
        private const string defaultSkinID = "ad4560db-1749-405c-a571-b09790fd7fc4"; //RAT 9
        private const string Namespace = "CyborgMouse_V5";
        /// <summary>
        /// Method implementing same method on the Zalvazo.Interfaces.IProfileDevice interface.
        /// Returns an array of Zalvazo.Interfaces.IProfileView objects
        /// </summary>
        [System.CLSCompliant(false)]
        public ReadOnlyCollection<IProfileView> Views()
        {
            return Views(defaultSkinID);
        } // Views


        /// <summary>
        /// Method implementing same method on the Zalvazo.Interfaces.IProfileDevice interface.
        /// Returns an array of Zalvazo.Interfaces.IProfileView objects
        /// </summary>
        [System.CLSCompliant(false)]
        public ReadOnlyCollection<IProfileView> Views(string skinID)
        {
            List<IProfileView> views = new List<IProfileView>();
            // The read-only wrapper reflects the list, so views added below still appear in the
            // returned collection.
            ReadOnlyCollection<IProfileView> returnViews = new ReadOnlyCollection<IProfileView>(views);

            // Empty and null are replaced before parsing because the Guid constructor throws on
            // them. Any other text that is not a GUID still throws a FormatException.
            if (skinID == String.Empty || skinID == null)
                skinID = defaultSkinID;

            Guid skinIDGuid = new Guid(skinID);
            // An all-zero GUID is treated like a missing ID.
            if (skinIDGuid == Guid.Empty)
            {
                skinID = defaultSkinID;
            }

            // this is our namespace which we will pass to the rotational
            string ourNamespace = Namespace + "." + Aliases.SkinIdToResourceName(skinID);

            // get a interface which we will use to check valid resource
            ViewInterface vi = new ViewInterface(Assembly.GetExecutingAssembly(), ourNamespace);
            // Only the resource namespace falls back. skinID keeps the requested value, so the
            // backdrop colour below still follows the requested skin.
            if (!vi.IsValidResource)
            {
                // hack to prevent crash if there is no image for our skin id
                // this forces us to use an image from defaultSkinID
                ourNamespace = Namespace + "." + Aliases.SkinIdToResourceName(defaultSkinID);
            }

            views.Clear();
            // Get the details of this device and create a profile view.
            IProfileView pView = ViewHelpers.GetInitializedView("RotationalView.dll", ourNamespace + ".Rotational", null, null);

            // If the rotational view cannot be created, an empty collection is returned.
            if (pView != null)
            {
                // This is an exact string comparison, so only this lower-case form of the ID
                // selects the black backdrop.
                if (skinID == "cdafc361-948a-4973-989a-29affdef280f") // The Stealth Mouse skin is the only skin to use a black backdrop.
                {
                    // Black backdrop
                    pView.BackColor = Color.Black;
                }
                else
                {
                    // Blue backdrop like all the other rat skins
                    pView.BackColor = Color.FromArgb(0x00, 0x29, 0x49);
                }
                
                views.Add(pView);
            }

            // Return all the views found.
            return returnViews;
        } // Views

        /// <summary>
        /// Returns the skin name.
        /// </summary>
        public string GetName(string skinID)
        {
            string result = "Cyborg R.A.T. 5";

            // The all-zero check ignores case, but the switch below matches only these exact
            // lower-case IDs. Any other ID keeps the R.A.T. 5 name.
            if (string.IsNullOrEmpty(skinID) || String.Compare(Guid.Empty.ToString(), skinID, true) == 0)
                skinID = defaultSkinID;

            switch (skinID)
            {
                case "9089e681-30ab-4a7f-901b-20e9634ce580":
                    result = "Cyborg R.A.T. 5";
                    break;
                case "fa5bd368-039f-4360-882d-6aae5d56557e":
                    result = "Cyborg R.A.T. 7";
                    break;
                case "cdafc361-948a-4973-989a-29affdef280f":
                    result = "Stealth Mouse";
                    break;
                case "ad4560db-1749-405c-a571-b09790fd7fc4":
                    result = "Cyborg R.A.T. 9";
                    break;
            }

            return result;
        }



        /// <summary>
        /// Returns the image for the profiler to display in the skin combo box.
        /// </summary>
        public Bitmap GetImage(string skinID)
        {
            Bitmap bmp = null;
            System.IO.Stream stream = null;

            if (string.IsNullOrEmpty(skinID) || String.Compare(Guid.Empty.ToString(), skinID, true) == 0)
                skinID = defaultSkinID;

            // Unknown IDs fall to the default branch.
            switch (skinID)
            {
                case "9089e681-30ab-4a7f-901b-20e9634ce580":
                    stream = GeneralHelpers.OpenAssemblyStream("CyborgMouse_V5._9089e681_30ab_4a7f_901b_20e9634ce580.RAT5_Top.png", Assembly.GetExecutingAssembly());
                    break;
                case "fa5bd368-039f-4360-882d-6aae5d56557e":
                    stream = GeneralHelpers.OpenAssemblyStream("CyborgMouse_V5._fa5bd368_039f_4360_882d_6aae5d56557e.RAT7_Rear.png", Assembly.GetExecutingAssembly());
                    break;
                case "cdafc361-948a-4973-989a-29affdef280f":
                    stream = GeneralHelpers.OpenAssemblyStream("CyborgMouse_V5._cdafc361_948a_4973_989a_29affdef280f.StealthMouse.png", Assembly.GetExecutingAssembly());
                    break;
                case "ad4560db-1749-405c-a571-b09790fd7fc4":
                    stream = GeneralHelpers.OpenAssemblyStream("CyborgMouse_V5._ad4560db_1749_405c_a571_b09790fd7fc4.RAT9.png", Assembly.GetExecutingAssembly());
                    break;
                default:
                    stream = GeneralHelpers.OpenAssemblyStream("CyborgMouse_V5.ad4560db-1749-405c-a571-b09790fd7fc4.RAT5_Top.png", Assembly.GetExecutingAssembly());
                    break;
            }
            

            // If no stream is returned, the method returns null instead of a bitmap.
            if (stream != null)
                bmp = new Bitmap(stream);

            return bmp;
        }

        /// <summary>
        /// Handles an embedded dynamic link library that contains a user control used on a settings page.
        /// </summary>
        public IWPFSettingsPage GetWPFSettingsPage(string skinID)
        {
            IWPFSettingsPage control;

            if (string.IsNullOrEmpty(skinID) || String.Compare(Guid.Empty.ToString(), skinID, true) == 0)
                skinID = defaultSkinID;

            // Unknown IDs get the R.A.T. 5 settings page.
            switch (skinID)
            {
                case "9089e681-30ab-4a7f-901b-20e9634ce580":
                    control = new RAT5Settings();
                    break;
                case "fa5bd368-039f-4360-882d-6aae5d56557e":
                    control = new RAT7Settings();
                    break;
                case "cdafc361-948a-4973-989a-29affdef280f":
                    control = new COD_Stealth_Settings();
                    break;
                case "ad4560db-1749-405c-a571-b09790fd7fc4":
                    control = new RAT9Settings();
                    break;
                default:
                    control = new RAT5Settings();
                    break;
            }

            return control;
        }

        /// <summary>
        /// Handles an embedded dynamic link library that, when loaded into a user control, places custom text into the middle of the pane on the left (the LCD area)
        /// </summary>
        public System.Windows.Controls.UserControl GetNameUserControl(string skinID)
        {
            System.Windows.Controls.UserControl control;

            if (string.IsNullOrEmpty(skinID) || String.Compare(Guid.Empty.ToString(), skinID, true) == 0)
                skinID = defaultSkinID;

            switch (skinID)
            {
                case "9089e681-30ab-4a7f-901b-20e9634ce580":       // rat 5
                    control = new RatName();
                    break;
                case "fa5bd368-039f-4360-882d-6aae5d56557e":       // rat 7
                    control = new RAT7Name();
                    break;
                case "cdafc361-948a-4973-989a-29affdef280f":       // cod stealth
                    // Returning null for this skin makes ApplicationView show the plain-text
                    // product name instead.
                    control = null;
                    break;
                case "ad4560db-1749-405c-a571-b09790fd7fc4":       // rat 9
                    control = new RAT9Name();
                    break;
                // Unknown IDs get the R.A.T. 5 name control.
                default:
                    control = new RatName();
                    break;
            }

            return control;
        }

        /// <summary>
        /// Handles the left side of the application main window.
        /// </summary>
        public IApplicationView ApplicationView(string skinID)
        {
            System.Windows.Controls.UserControl content = null;
            
            if (string.IsNullOrEmpty(skinID) || String.Compare(Guid.Empty.ToString(), skinID, true) == 0)
                skinID = defaultSkinID;

            // There is no default branch. An unknown ID leaves content null, and the method
            // returns null.
            switch (skinID)
            {
                case "9089e681-30ab-4a7f-901b-20e9634ce580":        // cyborg rat 5
                case "fa5bd368-039f-4360-882d-6aae5d56557e":        // cyborg rat 7
                    content = new CyborgRat(skinID);
                    break;
                case "ad4560db-1749-405c-a571-b09790fd7fc4":        // cyborg rat 9
                    {
                        CyborgRat ratB = new CyborgRat(skinID);
                        content = ratB;
                        // Only the R.A.T. 9 skin shows the battery charge indicator.
                        ratB.BatteryCharge.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
                case "cdafc361-948a-4973-989a-29affdef280f":        // cod stealth
                    content = new CallOfDuty_BlackOps();
                    break;
            }

            if (content == null)
                return null;

            // Content must implement IBrand to receive the image, name and settings page.
            // Otherwise null is returned.
            IBrand ib = content as IBrand;
            if (ib == null)
                return null;

            Bitmap bmp = GetImage(skinID);
            if (bmp != null)
            {
                ib.ProductImage1.Source = Zalvazo.Helpers.GeneralHelpers.ConvertToBitmapSource(bmp);
            }

            // The name control and the text title exclude each other: the title is cleared
            // whenever a control is supplied.
            ib.ProductName = GetNameUserControl(skinID);
            if (ib.ProductName == null)
                ib.ProductTitle.Content = GetName(skinID);
            else
                ib.ProductTitle.Content = "";

            ib.SettingsPage = GetWPFSettingsPage(skinID);

            // Returns null if the content does not also implement IApplicationView.
            return (content as IApplicationView);
        }
 
    } // Controller
} // CyborgMouse_V5
