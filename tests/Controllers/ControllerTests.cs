using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Tests.Views;
using Xunit;
using Zalvazo;
using Zalvazo.DeviceSeeds;
using Zalvazo.File;
using Zalvazo.Helpers;
using Zalvazo.Interfaces;
using Zalvazo.ProfileEvents;

namespace Tests.Controllers
{
	/// <summary>
	/// The controller plug-ins loaded as the main window loads them: Controllers/&lt;balias&gt;.dll,
	/// else Controllers/Default.dll. The build puts them in out/Controllers; they are copied beside
	/// this program's Zalvazo.dll, where Folders.Controllers points.
	/// </summary>
	public class ControllerTests
	{
		/// <summary>
		/// Per balias: the alias of one of its skins, the name and image file that skin has (null
		/// when the plug-in has no GetName / GetImage), and the view DLLs its Views loads.
		/// </summary>
		static readonly Dictionary<Guid, object[]> Skins = new Dictionary<Guid, object[]>
		{
			{ new Guid("9a8d7d69-c59d-41c9-9633-41ac8430f8ac"), new object[] { "fa5bd368-039f-4360-882d-6aae5d56557e", "Cyborg R.A.T. 7", "RAT7_Rear.png", "RotationalView.dll" } },
			{ new Guid("40d52643-5c85-4b6b-84a6-34008527889b"), new object[] { "447d7623-0a5b-48ba-8bb1-f608ce4d4ca4", null, "RAT3.png", "RotationalView.dll" } },
			{ new Guid("3bddb53d-2de3-42c3-9ebf-c599834f5ba5"), new object[] { "7faf063c-ab2d-445c-90dd-e9a1588ace7f", "P3200", "p3200_main.png", "BmpView.dll", "GridPlusView.dll" } },
			{ new Guid("d3557805-0114-45bf-bfb9-a7791636e9a5"), new object[] { "a3acac5d-573c-412e-b7fe-42b1ee5437c2", "Cyborg V.1 Keyboard", "cyb_v1Keyboard.png", "BmpView.dll", "GridPlusView.dll" } },
			{ new Guid("6db79b2b-33e6-44e8-b326-d91bef58eac9"), new object[] { "5df93ed5-f922-46be-9b05-beca5d2d333c", "PS1000 Dual Analog Pad", "ps1000_main.png", "BmpView.dll", "GridPlusView.dll" } },
			{ new Guid("c1c5a4f0-6a0e-4a53-9d35-2b0f7e6a8d14"), new object[] { "7df6f720-ce98-436d-a73d-b2777d9b3a82", "Rudder Pedals", "pf_rudder_pedals.png", "BmpView.dll", "GridPlusView.dll" } },
			{ new Guid("9e513d71-8b0c-40f7-9ddf-e7e308a65cd0"), new object[] { "b2a6c52e-4e2b-41b7-b7a8-1af348a21993", null, "cyb_v1stick.png", "BmpView.dll", "GridPlusView.dll" } },
			{ new Guid("e14696a2-9943-4ea4-8521-a6528cf4ca8d"), new object[] { "48fa7494-a60b-4238-b32f-043129ba03c5", null, "cyb_Xstick.png", "BmpView.dll", "GridPlusView.dll" } },
			{ new Guid("0f78f3cd-5014-4b7c-a427-5fca543d35a9"), new object[] { "0f98c1cc-9561-4968-96d3-93188ed5a0c9", null, null, "BmpView.dll", "GridPlusView.dll" } },
			{ new Guid("94c350da-5d71-4a1a-871e-1bddd7d2659e"), new object[] { "9089e681-30ab-4a7f-901b-20e9634ce580", null, null } },
		};

		static ControllerTests()
		{
			EventsInstance.Events = new ProfileEventsClass();	// as the main window starts it, before any view
			Install();
		}

		/// <summary>
		/// The plug-ins the build put in out/Controllers, where the program finds them.
		/// </summary>
		internal static void Install()
		{
			string built = Path.Combine(Folders.Program, "..", "..", "out", "Controllers");
			Directory.CreateDirectory(Folders.Controllers);
			foreach (string dll in Directory.GetFiles(built, "*.dll")) File.Copy(dll, Folders.Controllers + Path.GetFileName(dll), true);
		}

		/// <summary>
		/// GrabInterface as MainWindow.GetDeviceInterface calls it. Mono has no WPF, so there a
		/// plug-in holding WPF pages fails GetTypes and GrabInterface gives null; its controller is
		/// then taken from the types that do load.
		/// </summary>
		static IProfileDevice Load(string file)
		{
			IProfileDevice device = GeneralHelpers.GrabInterface(file, "IProfileDevice") as IProfileDevice;
			if (device != null || Type.GetType("System.Windows.Controls.UserControl, PresentationFramework") != null) return device;
			Type[] types;
			try { types = Assembly.LoadFile(file).GetTypes(); }
			catch (ReflectionTypeLoadException e) { types = e.Types; }
			return (IProfileDevice)Activator.CreateInstance(types.First(t => t != null && typeof(IProfileDevice).IsAssignableFrom(t)));
		}

		[Fact]
		public void EachShippedSeedsPluginLoadsByItsBaliasAndASkinsAliasPicksItsViewsNameAndImage()
		{
			Seeds.Instance.LoadSeeds();
			List<Guid> bAliases = new List<Guid>();
			foreach (Seed seed in Seeds.Instance) bAliases.Add(seed.Guid);
			Assert.Equal(Skins.Keys.OrderBy(g => g), bAliases.OrderBy(g => g));

			foreach (Guid balias in bAliases)
			{
				object[] skin = Skins[balias];
				string alias = (string)skin[0];
				IProfileDevice device = Load(Filenames.MakeDeviceDLLFilename(balias));
				Assert.NotEqual("Default", device.GetType().Namespace);

				ReadOnlyCollection<IProfileView> views = device.Views(alias);
				Assert.Equal(skin.Length - 3, views.Count);
				foreach (IProfileView view in views) view.Close();

				MethodInfo getName = device.GetType().GetMethod("GetName");
				Assert.Equal(skin[1], getName == null ? null : getName.Invoke(device, new object[] { alias }));
				if (skin[2] == null) continue;
				Bitmap image = (Bitmap)device.GetType().GetMethod("GetImage").Invoke(device, new object[] { alias });
				Assert.NotNull(image);
			}
		}

		[Fact]
		public void ABaliasWithoutAPluginFallsBackToDefaultAndMinusDLoadsAPluginByName()
		{
			Guid balias = Guid.NewGuid();
			Assert.False(File.Exists(Filenames.MakeDeviceDLLFilename(balias)));
			Assert.Null(GeneralHelpers.GrabInterface(Filenames.MakeDeviceDLLFilename(balias), "IProfileDevice"));
			using (Form form = new Form())
				Assert.Equal("GridView", GridViewsTests.Shown(GridViewsTests.ShowController(form, balias)).Id);

			IProfileDevice device = Load(Filenames.MakeDeviceDLLFilename("3bddb53d_2de3_42c3_9ebf_c599834f5ba5"));
			Assert.Equal("CyborgPad.Controller", device.GetType().FullName);
		}
	}
}
