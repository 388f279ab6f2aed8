/*
 * Supplies a device's profile views and its branded application view. Every Views call rebuilds
 * one static list that all instances share, and callers get a read-only wrapper over that list.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Zalvazo;
using Zalvazo.Helpers;
using Zalvazo.Interfaces;
using Zalvazo.Branding.BaseBrands.Madcatz;
using Zalvazo.DeviceSeeds;

namespace Default
{
    public class Controller
        : IProfileDevice
    {
        #region Private Data

        /// <summary>
        /// This wraps the static list without copying it, so any collection already handed out
        /// shows the new contents after each later Views call.
        /// </summary>
        readonly ReadOnlyCollection<IProfileView> readOnlyViews = new ReadOnlyCollection<IProfileView>(lViews);

        private static List<IProfileView> lViews = new List<IProfileView>();
        
        #endregion

        #region Public Methods
        
        [System.CLSCompliant(false)]
        public ReadOnlyCollection<IProfileView> Views()
        {
            return Views(string.Empty);
        }

        [System.CLSCompliant(false)]
        public ReadOnlyCollection<IProfileView> Views(string skinId)
        {
            // The list is emptied first so repeated calls do not pile up grid views.
            lViews.Clear();
            
            IProfileView gridView = ViewHelpers.GetInitializedView("GridView.dll", null, "GridView", null);
            if (null != gridView) lViews.Add(gridView);

            return readOnlyViews;
        }

        public IApplicationView ApplicationView(string skinID)
        {   
            System.Windows.Controls.UserControl control = new Madcats();
            IBrand brand = control as IBrand;

            // Returns null when the control does not implement IBrand.
            if (null == brand) return null;

            // The product title shows the text form of the current seed.
            brand.ProductTitle.Content = Seeds.Instance.CurSeed.ToString();

            return control as IApplicationView;
        }
        #endregion
    }
}
