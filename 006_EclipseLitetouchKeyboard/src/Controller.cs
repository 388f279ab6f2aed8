/*
 * Supplies this device's profile views and application view; ApplicationView builds a new
 * LitetouchKeyboard on every call and does not use skinID.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using Zalvazo.Interfaces;

namespace Eclipse_Litetouch_Keyboard {
	public class Controller : IProfileDevice {
		const string defaultSkinID = "_9089e681_30ab_4a7f_901b_20e9634ce580";
		const string Namespace = "Eclipse_Litetouch_Keyboard";

		public ReadOnlyCollection<IProfileView> Views() {
			return Views( defaultSkinID );
		}
		public ReadOnlyCollection<IProfileView> Views( string skinID ) {
			System.Collections.Generic.List<IProfileView> result_views = new System.Collections.Generic.List<IProfileView>();

			ReadOnlyCollection<IProfileView> views = new ReadOnlyCollection<IProfileView>( result_views );

			// Null or empty skinID selects the default skin namespace; otherwise dashes become
			// underscores, so skinID "a-b" gives "Eclipse_Litetouch_Keyboard._a_b". Null makes the
			// condition true, so Replace is never called on it.
			string ns = skinID == System.String.Empty || skinID == null ? "Eclipse_Litetouch_Keyboard._9089e681_30ab_4a7f_901b_20e9634ce580" : "Eclipse_Litetouch_Keyboard._" + skinID.Replace( '-', '_' );

			ViewInterface vi = new ViewInterface( Assembly.GetExecutingAssembly(), ns );
			// If ViewInterface reports that no valid resource exists under the computed namespace,
			// the default skin namespace is used instead.
			if ( !vi.IsValidResource )
				ns = "Eclipse_Litetouch_Keyboard._9089e681_30ab_4a7f_901b_20e9634ce580";

			result_views.Clear();

			// views wraps result_views directly rather than copying it, so it shows whatever that
			// list holds, and the list is empty here.
			return views;
		}

		public IApplicationView ApplicationView( string skinID ) {
			LitetouchKeyboard appView = new LitetouchKeyboard();
			return appView;
		}
	}
}
