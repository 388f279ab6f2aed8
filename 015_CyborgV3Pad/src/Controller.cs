/*
 * Supplies the display views and the branded application view for a small set of gamepad skins,
 * each identified by a GUID string constant. Views turns a skin ID into an embedded-resource
 * namespace and builds a bitmap view followed by a grid view. It falls back to the default skin
 * when the ID is empty, is the empty GUID, or has resources that fail validation. ApplicationView
 * chooses a brand control, a title and a product image by matching the skin ID against the same
 * constants. No state is kept between calls.
 */
namespace Cyborg_V3_Pad
{
	using System;
	using System.Collections.ObjectModel;
	using System.Drawing;
	using System.IO;
    using System.Windows.Controls;

	using Zalvazo.Helpers;
    using Zalvazo.Alias;
	using Zalvazo.Interfaces;
	using System.Reflection;
	using System.Collections.Generic;

    using Zalvazo.Branding.BaseBrands;
    using Zalvazo.Branding.BaseBrands.Cyborg;
    using Zalvazo.Branding.BaseBrands.Madcatz;
    

	public class Controller : IProfileDevice
	{
        #region Private Constants

        #region Gaming Controllers
        /// <summary>
        /// Used whenever a caller gives no usable skin, and also a case label in ApplicationView,
        /// so it must stay a constant.
        /// </summary>
        private const string defaultSkinID = "58cf827b-13d4-42aa-aab9-9130d438aeca";
        //Cyborg V.3 Pad
        private const string cyb_V3_Pad = "0f98c1cc-9561-4968-96d3-93188ed5a0c9";
        // MadCatz PS2700 Rumble Pad
        private const string PS2710_Rumble_PAD = "a14f7a98-e8c4-42e9-9a94-8a21eff2aaf1";
        #endregion
        
        #region namespace
        private const string Namespace = "Cyborg_V3_Pad";
        #endregion

	    #endregion

        #region Public Methods

        #region Views
	    [CLSCompliant(false)]
        public ReadOnlyCollection<IProfileView> Views()
		{
			return Views(defaultSkinID);
		}

	    [CLSCompliant(false)]
        public ReadOnlyCollection<IProfileView> Views(String skinID)
		{
			List<IProfileView> views = new List<IProfileView>();
			// The read-only wrapper is created before the list is filled; it wraps the list rather
			// than copying it, so the views added later are still visible through it.
			ReadOnlyCollection<IProfileView> viewsReturn = new ReadOnlyCollection<IProfileView>(views);

			// The Guid constructor throws on text that is not a GUID, so a malformed ID raises an
			// exception here instead of falling back.
			Guid skinGuid = string.IsNullOrEmpty(skinID) ? Guid.Empty : new Guid(skinID);
			if (skinGuid == Guid.Empty)
			{
				skinID = defaultSkinID;
			}
			if (skinID == string.Empty || skinID == null)
			{
				skinID = defaultSkinID;
			}

			string skinsNamespace = Namespace + "." + Aliases.SkinIdToResourceName(skinID);
			
			// Make sure the skin has been validated.
			ViewInterface iview = new ViewInterface(Assembly.GetExecutingAssembly(), skinsNamespace);
			// Only the resource namespace falls back here; skinID keeps the requested value, so
			// the background colour below still follows the requested skin.
			if (!iview.IsValidResource)
			{
				skinsNamespace = Namespace + "." + Aliases.SkinIdToResourceName(defaultSkinID);
			}
			
        	// Clear the return list.
			views.Clear();

			// Add each view dll available.
			IProfileView view = ViewHelpers.GetInitializedView(
				"BmpView.dll", skinsNamespace, null, skinsNamespace + ".pad.ico");
            if (view != null)
            {
                // An exact, case-sensitive match gives a white background; every other skin,
                // including the default, gets the dark blue RGB(0, 41, 73).
                if (string.Compare(skinID, PS2710_Rumble_PAD) == 0)
                {
                    view.BackColor = Color.White;    
                }
                else
                {
                    view.BackColor = Color.FromArgb(0, 41, 73);    
                }
                
                views.Add(view);
            }

			// The grid view takes no namespace or icon. When both views load, the bitmap view
			// comes first and the grid view second.
			view = ViewHelpers.GetInitializedView("GridPlusView.dll", null, null, null);
            if (view != null)
            {
                views.Add(view);
            }
			return viewsReturn;
        }
        #endregion
        #region ApplicationView
	    public IApplicationView ApplicationView(string skinId)
        {
			UserControl brandControl = null;
			IBrand profileBrand;
			Bitmap myBitMap = null;
			Stream imgStream = null;
			string title = string.Empty;

			// The empty-GUID text is compared case-insensitively, so an all-zero ID in either
			// letter case selects the default skin.
			if (string.IsNullOrEmpty(skinId) || string.Compare(Guid.Empty.ToString(), skinId, true) == 0)
			{
				skinId = defaultSkinID;
			}
			
			// Matching is exact and case-sensitive. An ID that matches none of the three constants
			// leaves brandControl null, so the method returns null just below.
			switch (skinId)
			{
                case cyb_V3_Pad:
					{
						brandControl = (UserControl)new Cyborg();
						title = "Cyborg V.3 Pad";

						imgStream = GeneralHelpers.OpenAssemblyStream(Namespace + "." + Aliases.SkinIdToResourceName(skinId) + ".cyb_v3Pad.png",
							Assembly.GetExecutingAssembly());
						break;
					}
				case defaultSkinID:
					{
						brandControl = (UserControl)new Cyborg();
						title = "Cyborg V.1 Pad";

						imgStream = GeneralHelpers.OpenAssemblyStream(Namespace + "." + Aliases.SkinIdToResourceName(skinId) + ".cyb_v1Pad.png",
							Assembly.GetExecutingAssembly());
						break;
					}
				
				case PS2710_Rumble_PAD:
					{
						brandControl = (UserControl)new Madcats();
						title = "PS2700 Rumble Pad";

						imgStream = GeneralHelpers.OpenAssemblyStream(Namespace + "." + Aliases.SkinIdToResourceName(skinId) + ".ps2700_main.png", Assembly.GetExecutingAssembly());
						break;
					}
			}
			// The 'as' cast yields null both when no case matched and when the control does not
			// implement IBrand.
			profileBrand = brandControl as IBrand;

			if (profileBrand == null)
			{
				return null;
			}

			// Set the device image.
            if (imgStream != null)
            {
                myBitMap = new Bitmap(imgStream);
                profileBrand.ProductImage1.Source = GeneralHelpers.ConvertToBitmapSource(myBitMap);
            }
			profileBrand.ProductTitle.Content = title;
			// Returns null if the brand control does not also implement IApplicationView.
			return brandControl as IApplicationView;

        }

        #endregion
        #endregion
    }
}
