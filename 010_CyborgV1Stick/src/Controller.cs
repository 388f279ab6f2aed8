using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Zalvazo.Interfaces;
using Zalvazo.Helpers;
using System.Windows.Controls;
using System.Windows.Media;

namespace Cyborg_V1_Stick
{
  public class Controller : IProfileDevice
  {
    private const string defaultSkinID = "_b2a6c52e_4e2b_41b7_b7a8_1af348a21993";
    private const string Namespace = "Cyborg_V1_Stick";

    /// <summary>
    /// Returns a read only collection of view on Views of the skin for this device. 
    /// </summary>
    /// <returns>A system.collections.generic.list of views appropriate for this device and its profiles</returns>
    [System.CLSCompliant(false)]
    public ReadOnlyCollection<IProfileView> Views()
    {
      return Views(defaultSkinID);
    }

    /// <summary>
    /// Returns a read only collection of view on Views of the skin for this device. 
    /// </summary>
    /// <param name="skinID">
    /// The system.guid of the skin’s ID 
    /// - profiles will check to see if device supports (skin–>deviceskins etc)
    /// </param>
    /// <returns>
    /// A system.collections.generic.list of views appropriate for this device and its profiles
    /// </returns>
    [System.CLSCompliant(false)]
    public ReadOnlyCollection<IProfileView> Views(string skinID)
    {
      List<IProfileView> _profileViews = new List<IProfileView>();
      // The read-only wrapper is a view over the list, so views added below still show up in the
      // returned collection. It is empty if neither view loads.
      ReadOnlyCollection<IProfileView> _returnCollection = new ReadOnlyCollection<IProfileView>(_profileViews);
      string _skin = defaultSkinID;
      //generate reflection friendly namespace 
      if (skinID == String.Empty || skinID == null)
        _skin = Namespace + "." + defaultSkinID;
      else
        _skin = Namespace + "." + "_" + skinID.Replace('-', '_');     
      
      ViewInterface _skinInterface = new ViewInterface(Assembly.GetExecutingAssembly(), _skin);

      // If the chosen skin has no embedded resources, the default skin is used instead.
      if (!_skinInterface.IsValidResource)
      {
        _skin = Namespace + "." + defaultSkinID;
      }
      _profileViews.Clear();
      // The icon resource name is the skin path followed by ".Cyborg_V1_Stick.ico".
      IProfileView _bitMapView = ViewHelpers.GetInitializedView("BmpView.dll", _skin, null, _skin + "." + Namespace + ".ico");
      // A view that fails to load is left out rather than added as null.
      if (_bitMapView != null)
      {
        _bitMapView.BackColor = System.Drawing.Color.FromArgb(0,41,73);
        _profileViews.Add(_bitMapView);
      }
      //Grid Plus
      IProfileView _profileView = ViewHelpers.GetInitializedView("GridPlusView.dll", null, null, null);
      if (_profileView != null)
        _profileViews.Add(_profileView);

      return _returnCollection;
    }

    /// <summary>
    /// These images are used by the profiles for generation of images like the popups
    /// </summary>
    /// <param name="skinID">
    /// The system.guid of the skin’s ID 
    /// - profiles will check to see if device supports (skin–>deviceskins etc)
    /// </param>
    /// <returns>The device bitmap</returns>
    public System.Drawing.Bitmap GetImage(string skinID)
    {
      System.Drawing.Bitmap _image = null;
      // The image always comes from the default skin, whatever skinID is passed.
      string _skin = Namespace + "." + defaultSkinID;
      System.IO.Stream _imageStream = GeneralHelpers.OpenAssemblyStream(_skin + ".cyb_v1stick.png", Assembly.GetExecutingAssembly());
      if (_imageStream != null)
      {
        _image = new System.Drawing.Bitmap(_imageStream);
      }
      
      return _image;
    }

    /// <summary>
    /// This method should return a class that inherits from system.windows.Controls.UserControl 
    /// that implements either IApplicationView or IApplicationDeviceView.
    /// It is highly recommended that any device specific WPF based UIs get added into the Zalvazo.Branding project.
    /// This provides standard look and feel to the applications in profiles and games.
    /// </summary>
    /// <returns>A class that inherits from system.windows.Controls.UserControl that implements either IApplicationView or IApplicationDeviceView.
    /// </returns>
    public IApplicationView ApplicationView(string skinID)
    {
      System.Windows.Controls.UserControl brandViewer = new Zalvazo.Branding.BaseBrands.Cyborg.Cyborg();
      IBrand viewer = brandViewer as IBrand;
      // Returns null when the branding control does not implement IBrand.
      if (viewer == null)
        return null;
      viewer.ProductImage1.Source = GeneralHelpers.ConvertToBitmapSource(GetImage(skinID));
      viewer.ProductTitle.Content = "Cyborg V.1 Stick";
      
      return brandViewer as IApplicationView;
    }
  }
}
