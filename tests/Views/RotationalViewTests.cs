using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AldeRia;
using BraveRia;
using BraveRia.Schema.SD;
using TorvavoFile;
using Xunit;
using Zalvazo.CustomArgs;
using Zalvazo.Exceptions;
using Zalvazo.Helpers;
using Zalvazo.Interfaces;
using Zalvazo.ProfileEvents;

namespace Tests.Views
{
	/// <summary>
	/// RotationalView loaded as the editor loads it, through the mouse controller plug-in and the
	/// layout it ships, shown in a form under Xvfb.
	/// </summary>
	public class RotationalViewTests
	{
		const string Layout = "CyborgMouse_V5._ad4560db_1749_405c_a571_b09790fd7fc4.Rotational";
		const uint LeftButton = 0x00090001;
		static readonly Assembly Mice = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(typeof(RotationalViewTests).Assembly.Location),
			"../../out/Controllers/9a8d7d69_c59d_41c9_9633_41ac8430f8ac.dll"));

		/// <summary>
		/// The seed's profile with a command list and a second shift, as the editor's document
		/// makes it; the left button runs
		/// "Copy" in the first shift and "Paste" in the second.
		/// </summary>
		static Profile SeedProfile(out Controller controller)
		{
			EventsInstance.Events = new ProfileEventsClass();
			Pr0file file = new Pr0file();
			Assert.True(file.Open(Zalvazo.Folders.CommonSeed + "CyborgMouse_V5.pr0"));
			Profile profile = (Profile)file.Root;
			CommandList commands = CommandList.CreateNode(profile);
			controller = (Controller)profile.FindChildRecursive(Controller.StaticTag);
			ControlList controls = (ControlList)controller.FindChild(ControlList.StaticTag);
			foreach (Base control in controls) controls.Controls.Add((NodeControl)control);	// as the editor's document indexes them
			Shift first = (Shift)controller.FindChildRecursive(Shift.StaticTag);
			Shift second = (Shift)first.Clone(first.Parent);
			second.Name = "Shift 2";
			second.Guid = Guid.NewGuid();
			Program(commands, first, "Copy");
			Program(commands, second, "Paste");
			return profile;
		}

		static void Program(CommandList commands, Shift shift, string name)
		{
			CommandAction command = CommandAction.CreateNode(commands);
			command.Name = name;
			command.Guid = Guid.NewGuid();
			Band band = Band.CreateNode(Bands.CreateNode(shift.FindControl(LeftButton)));
			band.Value = 1;
			band.Command = command.Guid;
		}

		sealed class Host : IDisposable
		{
			public Form Form = new Form();
			public IProfileView View;
			public Control Panel;

			public Host(IProfileView view, Profile profile, Controller controller)
			{
				View = view;
				Form.ClientSize = new Size(600, 500);
				Form.Controls.Add((Control)view);
				view.InitData(profile, controller);
				Form.Show();
				// Hot spots and cells are drawn and placed on this panel, not on the view itself.
				Panel = ((Control)view).Controls.Cast<Control>().First(c => c.GetType().Name == "DoubleBufferedPanel");
				// Lets the first layout and paint happen before the test clicks anything.
				Pump(200);
			}

			public T Find<T>(Func<T, bool> match) where T : Control
			{
				return Panel.Controls.OfType<T>().FirstOrDefault(match);
			}

			public string ShownCommand(uint hid)
			{
				// GetCommandName is non-public and takes the HID as an int.
				return (string)View.GetType().GetMethod("GetCommandName", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(View, new object[] { (int)hid });
			}

			/// <summary>
			/// Hovers over the point until the hot spot's cell shows, then clicks it.
			/// </summary>
			public void ClickCell(int x, int y)
			{
				// Hovering comes first, because the cell only appears for the hot spot under the
				// pointer.
				Raise(Panel, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
				Pump(400);
				Raise(Panel, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
			}

			public void Dispose()
			{
				// Closes any open in-place editor without committing it, before the view it edits
				// goes away.
				SaiInplaceEdit.InplaceEditManager.Instance.Close(false);
				View.Close();
				Form.Dispose();
			}
		}

		static void Raise(Control control, string method, EventArgs args)
		{
			// Only Control's own handlers are needed here: OnMouseMove, OnMouseDown and OnClick.
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { args });
		}

		static void Pump(int milliseconds)
		{
			// Handles messages in a loop, instead of blocking, so paints and timers run during the
			// wait.
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		internal static IProfileView Load()
		{
			return ((IProfileDevice)Activator.CreateInstance(Mice.GetType("CyborgMouse_V5.Controller"))).Views(null)[0];
		}

		[Fact]
		public void HotSpotsShowTheShiftsCommandsAndACellProgramsItsControl()
		{
			Controller controller;
			Profile profile = SeedProfile(out controller);
			int changes = 0;
			Handler<ControlDataChangeArgs> changed = a => changes++;
			EventsInstance.Events.ControlDataChange.Register(changed);
			using (Host host = new Host(Load(), profile, controller))
			{
				Assert.Equal("Copy", host.ShownCommand(LeftButton));

				Raise(host.Find<Control>(b => b.GetType().Name == "FlatButtonShift" && b.Text == "Shift 2"), "OnClick", EventArgs.Empty);
				Assert.Equal("Paste", host.ShownCommand(LeftButton));

				// (20, 75) lies on the left button's hot spot in the shipped layout. The last test
				// moves that hot spot to another HID.
				host.ClickCell(20, 75);
				Tests.Editor.CellMenuTests.Entries("Paste");
				ActionCommandEditor editor = host.Find<ActionCommandEditor>(e => true);
				editor.Controls.OfType<TextBox>().First().Text = "Fire";
				// A click at (300, 300), away from the editor, commits the text.
				Raise(host.Panel, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 300, 300, 0));

				Assert.Null(host.Find<ActionCommandEditor>(e => true));
				Shift second = (Shift)controller.FindChildRecursive(ShiftList.StaticTag).GetChild(1);
				Command command = ((CommandList)profile.FindChild(CommandList.StaticTag)).GetCommand(((ControlProgrammable)second.FindControl(LeftButton)).Command(1));
				Assert.Equal("Fire", command.Name);
				Assert.Equal("Fire", host.ShownCommand(LeftButton));
				Assert.True(changes > 0);
			}
			EventsInstance.Events.ControlDataChange.Unregister(changed);
		}

		[Fact]
		public void SaveBroadcastsAndRotatingShowsTheOtherPagesSections()
		{
			Controller controller;
			Profile profile = SeedProfile(out controller);
			int saves = 0;
			((ProfileEventsClass)EventsInstance.Events).Command_SaveProfileFirstHandler(a => saves++);
			using (Host host = new Host(Load(), profile, controller))
			{
				// The button's text is the localized Save text with its & mnemonic marker removed.
				Raise(host.Find<Control>(b => b.Text == Pr0fileEditorForms.Localize.ToolStrip_Save.Replace('&', ' ').Trim()), "OnClick", EventArgs.Empty);
				Assert.Equal(1, saves);

				// Page 0 has a hot spot at the right of the fourth row, page 1 has none there.
				Color before = Pixel(host.Panel, 445, 190);
				// The page button is picked by its public page field: page 1.
				Raise(host.Find<Control>(b => b.GetType().Name == "FlatButtonView" && (int)b.GetType().GetField("page").GetValue(b) == 1), "OnClick", EventArgs.Empty);
				Pump(300);
				Assert.NotEqual(before, Pixel(host.Panel, 445, 190));
				// (445, 300) serves as the background sample, so the hot spot is gone after
				// rotating.
				Assert.Equal(Pixel(host.Panel, 445, 300), Pixel(host.Panel, 445, 190));
			}
		}

		static Color Pixel(Control control, int x, int y)
		{
			using (Bitmap bitmap = new Bitmap(control.Width, control.Height))
			{
				control.DrawToBitmap(bitmap, new Rectangle(0, 0, control.Width, control.Height));
				return bitmap.GetPixel(x, y);
			}
		}

		/// <summary>
		/// The shipped layout with one of its texts replaced.
		/// </summary>
		sealed class EditedLayout : IGetStreamData
		{
			IGetStreamData m_layout = new ViewInterface(Mice, Layout);
			string m_from, m_to;

			public EditedLayout(string from, string to) { m_from = from; m_to = to; }

			public Stream OpenStream(string fileName)
			{
				Stream stream = m_layout.OpenStream(fileName);
				// Only the layout XML is edited. Every other file comes back as the plug-in ships
				// it.
				if (fileName != "RotationalView.xml") return stream;
				return new MemoryStream(Encoding.UTF8.GetBytes(new StreamReader(stream).ReadToEnd().Replace(m_from, m_to)));
			}
		}

		[Fact]
		public void AHotSpotForAControlTheProfileLacksDoesNothingAndABrokenOneFailsTheView()
		{
			Controller controller;
			Profile profile = SeedProfile(out controller);
			IDeviceView view = (IDeviceView)ViewHelpers.GetInitializedView("RotationalView.dll", null);
			// The hot spot now names a HID the profile has no control for.
			view.Initialize(new EditedLayout("hid=\"0x00090001\"", "hid=\"0x00990001\""));
			using (Host host = new Host(view, profile, controller))
			{
				host.ClickCell(20, 75);
				// No in-place editor opens, and the shown command stays empty.
				Assert.False(SaiInplaceEdit.InplaceEditManager.Instance.Active);
				Assert.Equal(string.Empty, host.ShownCommand(0x00990001));
			}

			view = (IDeviceView)ViewHelpers.GetInitializedView("RotationalView.dll", null);
			// Renaming the attribute leaves the hot spot with no hid, which fails the view.
			Assert.Throws<ViewFailedException>(() => view.Initialize(new EditedLayout("hid=\"0x00090001\"", "id=\"0x00090001\"")));
		}
	}
}
