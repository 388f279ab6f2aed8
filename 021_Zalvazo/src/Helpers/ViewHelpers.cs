using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Zalvazo.Interfaces;

namespace Zalvazo.Helpers
{
    /// <summary>
    /// Loads the profile views (RotationalView.dll, BmpView.dll, ...) that controller plug-ins show.
    /// </summary>
    public static class ViewHelpers
    {
        [CLSCompliant(false)]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IProfileView GetInitializedView(string dll, string resourceNamespace)
        {
            return GetInitializedView(dll, resourceNamespace, null, null, Assembly.GetCallingAssembly());
        }

        /// <summary>
        /// Loads the view DLL from the program folder; a device view is handed the calling
        /// controller's resources under resourceNamespace. The view's id is id, else the DLL's
        /// name; its icon the calling assembly's resource icoResource when given. Null when the DLL
        /// is missing or holds no view.
        /// </summary>
        [CLSCompliant(false)]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IProfileView GetInitializedView(string dll, string resourceNamespace, string id, string icoResource)
        {
            return GetInitializedView(dll, resourceNamespace, id, icoResource, Assembly.GetCallingAssembly());
        }

        private static IProfileView GetInitializedView(string dll, string resourceNamespace, string id, string icoResource, Assembly caller)
        {
            IProfileView view = GeneralHelpers.GrabInterface(Folders.Program + dll, "IProfileView") as IProfileView;
            if (view == null) return null;

            IDeviceView deviceView = view as IDeviceView;
            if (deviceView != null)
            {
                deviceView.SetId(id ?? Path.GetFileNameWithoutExtension(dll));
                if (resourceNamespace != null)
                {
                    deviceView.Initialize(new ViewInterface(caller, resourceNamespace));
                }
            }

            if (icoResource != null)
            {
                Stream icon = GeneralHelpers.OpenAssemblyStream(icoResource, caller);
                if (icon != null)
                {
                    view.ViewIcon = new Icon(icon);
                }
            }

            return view;
        }
    }
}
