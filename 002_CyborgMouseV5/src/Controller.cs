/*
 * Serves one mouse device family to the host through IProfileDevice. A skin ID string picks one of
 * six variants. ResolveSkinId turns a missing, empty-GUID or unknown ID into the default skin, and
 * ResolveResourcePath builds from that skin the embedded-resource prefix that Views and GetImage
 * load from. GetName, GetImage, GetWPFSettingsPage and GetNameUserControl each map the ID to one
 * piece of branding. ApplicationView normalizes the ID first, then fills a branded view from those
 * methods. The class holds no state beyond its constants.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Drawing;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Controls;

using Zalvazo.Devices;
using Zalvazo.Helpers;
using Zalvazo.Interfaces;
using Zalvazo.Branding.BaseBrands;
using Zalvazo.Branding.BaseBrands.CyborgRAT;
using Zalvazo.Branding.OtherBrands;
using Zalvazo.Alias;

namespace CyborgMouse_V5
{
	public class Controller : IProfileDevice
	{
		/// <summary>
		/// Skin used whenever an ID is missing or unrecognized; it is also the only variant whose
		/// branded view sets UseBattery.
		/// </summary>
		private const string defaultSkinID = "ad4560db-1749-405c-a571-b09790fd7fc4";
		/// <summary>
		/// Prefix of the embedded resource names, joined with a dot to the skin's alias to form a
		/// resource path.
		/// </summary>
		private const string Namespace = "CyborgMouse_V5";

//SKINLIST
/// <summary>
/// 9089e681-30ab-4a7f-901b-20e9634ce580
/// fa5bd368-039f-4360-882d-6aae5d56557e
/// cdafc361-948a-4973-989a-29affdef280f
/// ad4560db-1749-405c-a571-b09790fd7fc4
/// 2f5bfa24-2ef9-4cb1-becb-3fbdc054962b
/// ebd1eff2-e21c-4e06-b8ae-b1b96e38bbcb
/// </summary>
		[CLSCompliant(false)]
		public System.Collections.ObjectModel.ReadOnlyCollection<IProfileView> Views()
		{
			return Views(defaultSkinID);
		}

		[CLSCompliant(false)]
		public System.Collections.ObjectModel.ReadOnlyCollection<IProfileView> Views(string skinID)
		{
			List<IProfileView> views = new List<IProfileView>();
			// The read-only wrapper shares the list, so the view added below shows through it; if
			// no view loads, the caller gets an empty collection.
			ReadOnlyCollection<IProfileView> viewList = new ReadOnlyCollection<IProfileView>(views);
			string resourcePath = ResolveResourcePath(skinID);
			// ResolveResourcePath resolves the ID on its own, so the path and skinID refer to the
			// same skin.
			skinID = ResolveSkinId(skinID);
			//check if it's a valid resource
			ViewInterface mouseViewInterface = new ViewInterface(Assembly.GetExecutingAssembly(), resourcePath);
			// If the assembly has no resources under the resolved path, the default skin's
			// resources are loaded, while skinID keeps the resolved value for the color choice
			// below.
			if(!mouseViewInterface.IsValidResource)
			{
				resourcePath = Namespace + "." + Zalvazo.Alias.Aliases.SkinIdToResourceName(defaultSkinID);
			}

			views.Clear();

			// Loads the rotational view from RotationalView.dll using the resources under the
			// ".Rotational" suffix; a null result means nothing is added.
			IProfileView view = ViewHelpers.GetInitializedView( "RotationalView.dll", resourcePath + ".Rotational", null, null);
			if (view != null)
			{
				// One skin gets a black background and every other skin gets the RGB color (0, 41,
				// 73).
				switch(skinID)
				{
					case "cdafc361-948a-4973-989a-29affdef280f":
						view.BackColor = System.Drawing.Color.Black;
						break;
					default:
						view.BackColor = System.Drawing.Color.FromArgb(0, 41, 73);
						break;
				}

				views.Add(view);
			}

			return viewList;
		}

		private string ResolveSkinId(string skinId)
		{
			string skinGuid = skinId;

			// Short-circuit evaluation catches null before the Guid constructor runs; an all-zero
			// GUID also maps to the default, and a non-empty string not in GUID form makes the
			// constructor throw FormatException.
			if (skinId == string.Empty || skinId == null || Guid.Empty == new Guid(skinId))
				skinGuid = defaultSkinID;

			// The match is an exact, case-sensitive string compare: only the six listed IDs pass
			// unchanged, so an upper-case form of a listed GUID also becomes the default.
			switch (skinGuid)
			{
				case "9089e681-30ab-4a7f-901b-20e9634ce580":
					break;
				case "fa5bd368-039f-4360-882d-6aae5d56557e":
					break;
				case "2f5bfa24-2ef9-4cb1-becb-3fbdc054962b":
					break;
				case "ebd1eff2-e21c-4e06-b8ae-b1b96e38bbcb":
					break;
				case "cdafc361-948a-4973-989a-29affdef280f":
					break;
				case defaultSkinID:
					break;
				default:
					skinGuid = defaultSkinID;
					break;
			}

			return skinGuid;
		}

		private string ResolveResourcePath(string skinId)
		{
			string resourcePath = Namespace + "." + Aliases.SkinIdToResourceName(ResolveSkinId(skinId));
			return resourcePath;
		}

		public string GetName(string skinID)
		{
			string name = "Cyborg R.A.T. 5";
			// Matches the raw ID, not the resolved one; a null or unknown ID keeps the initial
			// name, which equals the first case's.
			switch (skinID)
			{
				case "9089e681-30ab-4a7f-901b-20e9634ce580":
					name = "Cyborg R.A.T. 5";
					break;
				case "fa5bd368-039f-4360-882d-6aae5d56557e":
					name = "Cyborg R.A.T. 7";
					break;
				case "cdafc361-948a-4973-989a-29affdef280f":
					name = "Stealth Mouse";
					break;
				case defaultSkinID:
					name = "Cyborg R.A.T. 9";
					break;
				case "2f5bfa24-2ef9-4cb1-becb-3fbdc054962b":
					name = "Cyborg R.A.T.7 Contagion";
					break;
				case "ebd1eff2-e21c-4e06-b8ae-b1b96e38bbcb":
					name = "Cyborg R.A.T.7 Albino";
					break;
			}

			return name;
		}

		public System.Drawing.Bitmap GetImage(string skinID)
		{
			Bitmap bmp = null;
			// The folder comes from the resolved skin, while the file name below is chosen from
			// the raw ID.
			string imagePath = ResolveResourcePath(skinID) + ".";
			Stream stream;

			switch (skinID)
			{
				case "9089e681-30ab-4a7f-901b-20e9634ce580":
					imagePath += "RAT5_Top.png";
					break;
				case "fa5bd368-039f-4360-882d-6aae5d56557e":
					imagePath += "RAT7_Rear.png";
					break;
				case "cdafc361-948a-4973-989a-29affdef280f":
					imagePath += "StealthMouse.png";
					break;
				case defaultSkinID:
					imagePath += "RAT9.png";
					break;
				case "2f5bfa24-2ef9-4cb1-becb-3fbdc054962b":
					imagePath += "WhiteRat.png";
					break;
				case "ebd1eff2-e21c-4e06-b8ae-b1b96e38bbcb":
					imagePath += "WhiteRat.png";
					break;
				default:
					imagePath += "RAT5_Top.png";
					break;
			}

			// A missing resource gives a null stream and so a null bitmap; an exception while
			// opening or decoding is written to the console and also yields null.
			try
			{
				stream = GeneralHelpers.OpenAssemblyStream(imagePath, Assembly.GetExecutingAssembly());
				if (stream != null)
				{
					bmp = new Bitmap(stream);
				}
			}
			catch (Exception e)
			{
				Console.WriteLine( "GetImage: failed to get image for skinId: " + skinID + " : " + "Exception: " + e.Message );
			}

			return bmp;
		}

		public Zalvazo.Interfaces.IWPFSettingsPage GetWPFSettingsPage(string skinID)
		{
			RatSettingsPage page = new RatSettingsPage();

			// A null or unknown ID gets the same edition as the first case.
			switch (skinID)
			{
				case "9089e681-30ab-4a7f-901b-20e9634ce580":
					page.SetRatEdition(RatSettingsPage.RatEdition.Rat5);
					break;
				case "fa5bd368-039f-4360-882d-6aae5d56557e":
					page.SetRatEdition(RatSettingsPage.RatEdition.Rat7);
					break;
				case "cdafc361-948a-4973-989a-29affdef280f":
					page.SetRatEdition(RatSettingsPage.RatEdition.StealthMouse);
					break;
				case defaultSkinID:
					page.SetRatEdition(RatSettingsPage.RatEdition.Rat9);
					break;
				case "2f5bfa24-2ef9-4cb1-becb-3fbdc054962b":
					page.SetRatEdition(RatSettingsPage.RatEdition.Rat7Contagion);
					break;
				case "ebd1eff2-e21c-4e06-b8ae-b1b96e38bbcb":
					page.SetRatEdition(RatSettingsPage.RatEdition.Rat7Albino);
					break;
				default:
					page.SetRatEdition(RatSettingsPage.RatEdition.Rat5);
					break;
			}

			return page;
		}

		public System.Windows.Controls.UserControl GetNameUserControl(string skinID)
		{
			UserControl name = null;

			switch (skinID)
			{
				case "9089e681-30ab-4a7f-901b-20e9634ce580":
					name = new RatName();
					break;
				case "fa5bd368-039f-4360-882d-6aae5d56557e":
					name = new RAT7Name();
					break;
				case defaultSkinID:
					name = new RAT9Name();
					break;
				case "2f5bfa24-2ef9-4cb1-becb-3fbdc054962b":
					name = new RAT7Name();
					break;
				case "ebd1eff2-e21c-4e06-b8ae-b1b96e38bbcb":
					name = new RAT7Name();
					break;
				// Null here makes ApplicationView show the text name from GetName instead of a
				// logo control.
				case "cdafc361-948a-4973-989a-29affdef280f":
					//nothing: no logo for this one
					break;
				default:
					name = new RatName();
					break;
			}

			return name;
		}

		public IApplicationView ApplicationView(string skinID)
		{
			System.Windows.Controls.UserControl brandedView = null;

			// Normalized first so the switch matches one of its six cases and every helper gets a
			// listed ID.
			skinID = ResolveSkinId(skinID);

			switch (skinID)
			{
				case "9089e681-30ab-4a7f-901b-20e9634ce580":
				case "fa5bd368-039f-4360-882d-6aae5d56557e":
				case "2f5bfa24-2ef9-4cb1-becb-3fbdc054962b":
				case "ebd1eff2-e21c-4e06-b8ae-b1b96e38bbcb":
					brandedView = new CyborgRat(skinID);
					break;
				case defaultSkinID:
					CyborgRat cr = new CyborgRat(skinID);
					brandedView = cr;
					cr.UseBattery = true;
					break;
				case "cdafc361-948a-4973-989a-29affdef280f":
					brandedView = new CallOfDuty_BlackOps();
					break;
			}

			if (brandedView == null)
			{
				return null;
			}

			// Attempt to cast to the IBrand interface.

			IBrand brand = brandedView as IBrand;
			// A view that does not implement IBrand cannot take the branding, so null is returned.
			if (brand == null)
			{
				return null;
			}

			Bitmap image = GetImage(skinID);
			if (image != null)
			{
				brand.ProductImage1.Source = GeneralHelpers.ConvertToBitmapSource(image);
			}

			// add product name
			brand.ProductName = GetNameUserControl(skinID);

			// Only one of logo control and text title is shown: the title is filled when there is
			// no name control and cleared otherwise.
			if (brand.ProductName == null)
			{
				brand.ProductTitle.Content = GetName(skinID);
			}
			else
			{
				brand.ProductTitle.Content = "";
			}

			// Add the RatSettingsPage to this GUI as the settings page.

			brand.SettingsPage = GetWPFSettingsPage(skinID);

			// Return a casted version as the IApplicationView interface.

			return brandedView as IApplicationView;
		}

	}
}
