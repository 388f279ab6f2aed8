using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AldeRia;
using BraveRia;
using BraveRia.Schema.SD;
using TorvavoFile;
using Xunit;
using Zalvazo.DeviceSeeds;
using Zalvazo.Exceptions;
using Zalvazo.Helpers;
using Zalvazo.Interfaces;
using Zalvazo.ProfileEditor_Control;
using Zalvazo.ProfileEvents;

namespace Tests.Views
{
	/// <summary>
	/// BmpView, GridPlusView and GridView loaded as the editor loads them, through the pad and the
	/// default controller plug-ins (out/Controllers/), shown in a form under Xvfb.
	/// </summary>
	public class GridViewsTests
	{
		/// <summary>
		/// Button 1, programmed in both shifts by SeedProfile.
		/// </summary>
		const uint Button1 = 0x00090001;

		internal static IProfileDevice Plugin(string dll, string type)
		{
			// Loaded from out/Controllers next to the build, as the editor loads plug-ins.
			Assembly plugin = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(typeof(GridViewsTests).Assembly.Location), "../../out/Controllers/" + dll));
			return (IProfileDevice)Activator.CreateInstance(plugin.GetType(type));
		}

		/// <summary>
		/// The file name is the pad's balias, PadsBalias, with underscores in place of dashes.
		/// </summary>
		internal static IProfileDevice Pads() { return Plugin("3bddb53d_2de3_42c3_9ebf_c599834f5ba5.dll", "CyborgPad.Controller"); }

		[Fact]
		public void ThePluginsGetTheirViewsFromTheViewDllsAndBmpViewShowsTheSkinsPicture()
		{
			// New events, so handlers left by earlier tests do not fire.
			EventsInstance.Events = new ProfileEventsClass();
			// The skin alias picks the views. Their order is BmpView, then GridPlusView.
			ReadOnlyCollection<IProfileView> pad = Pads().Views("7faf063c-ab2d-445c-90dd-e9a1588ace7f");
			Assert.Equal(new[] { "BmpView", "GridPlusView" }, pad.Select(v => v.GetType().Assembly.GetName().Name));
			Assert.Equal(Color.White, pad[0].BackColor);
			Assert.NotNull(((Control)pad[0]).Controls.OfType<Panel>().Single().Controls.OfType<PictureBox>().Single().Image);

			IProfileView grid = Plugin("Default.dll", "Default.Controller").Views(string.Empty).Single();
			Assert.Equal("GridView", grid.GetType().Assembly.GetName().Name);
			Assert.Equal("GridView", grid.Id);
			Assert.Equal(Pr0fileEditorForms.Localize.GridView, grid.ViewName);
			foreach (IProfileView view in pad.Concat(new[] { grid })) view.Close();

			// A skin without the layout fails the view.
			Assert.Throws<ViewFailedException>(() => ViewHelpers.GetInitializedView("BmpView.dll", "CyborgPad._none"));
		}

		/// <summary>
		/// The pad seed with a command list and a second shift, as the editor's document makes it;
		/// button 1 runs "Copy" in the first shift and "Paste" in the second.
		/// </summary>
		internal static Profile SeedProfile(out Controller controller)
		{
			EventsInstance.Events = new ProfileEventsClass();
			Pr0file file = new Pr0file();
			Assert.True(file.Open(Zalvazo.Folders.CommonSeed + "CyborgPad.pr0"));
			Profile profile = (Profile)file.Root;
			CommandList commands = CommandList.CreateNode(profile);
			controller = (Controller)profile.FindChildRecursive(Controller.StaticTag);
			ControlList controls = (ControlList)controller.FindChild(ControlList.StaticTag);
			foreach (Base control in controls) controls.Controls.Add((NodeControl)control);
			Shift first = (Shift)controller.FindChildRecursive(Shift.StaticTag);
			// A clone under the same parent becomes the second shift. It gets its own guid because
			// the clone would otherwise share the first one's.
			Shift second = (Shift)first.Clone(first.Parent);
			second.Name = "Shift 2";
			second.Guid = Guid.NewGuid();
			foreach (Shift shift in new[] { first, second })
			{
				CommandAction command = CommandAction.CreateNode(commands);
				command.Name = shift == first ? "Copy" : "Paste";
				command.Guid = Guid.NewGuid();
				Band band = Band.CreateNode(Bands.CreateNode(shift.FindControl(Button1)));
				// Band 1 is the band that Command(1) reads back in the test.
				band.Value = 1;
				band.Command = command.Guid;
			}
			return profile;
		}

		internal static void Raise(Control control, string method, EventArgs args)
		{
			// Looked up on the control's own type, so methods declared only by a subclass, such as
			// ComboBox's OnSelectionChangeCommitted, are found too.
			control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { args });
		}

		[Fact]
		public void EveryControlHasACellThatFollowsTheShiftAndProgramsTheControl()
		{
			Controller controller;
			Profile profile = SeedProfile(out controller);
			IProfileView view = Pads().Views(null)[0];
			using (Form form = new Form())
			{
				form.ClientSize = new Size(600, 500);
				form.Controls.Add((Control)view);
				// Data is given after the view is in the form, as the editor does.
				view.InitData(profile, controller);
				form.Show();
				Panel panel = ((Control)view).Controls.OfType<Panel>().Single();
				Label[] labels = panel.Controls.OfType<Label>().ToArray();
				foreach (NodeControl c in ((ControlList)controller.FindChild(ControlList.StaticTag)).Controls)
					Assert.Contains(labels, l => l.Text == c.Name);
				// Each cell carries its control's HID in Tag.
				Label cell = labels.Single(l => l.Tag is uint && (uint)l.Tag == Button1);
				Assert.Equal("Copy", cell.Text);

				ComboBox shifts = ((Control)view).Controls.OfType<ComboBox>().Single();
				shifts.SelectedIndex = 1;
				// Setting SelectedIndex from code does not raise SelectionChangeCommitted in
				// WinForms, so it is raised by hand.
				Raise(shifts, "OnSelectionChangeCommitted", EventArgs.Empty);
				Assert.Equal("Paste", cell.Text);

				Raise(cell, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
				Tests.Editor.CellMenuTests.Entries("Paste");
				panel.Controls.OfType<ActionCommandEditor>().Single().Controls.OfType<TextBox>().First().Text = "Fire";
				// A click in the far corner, away from the editor, closes it and commits the new
				// text.
				Raise(panel, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 590, 490, 0));

				Assert.Empty(panel.Controls.OfType<ActionCommandEditor>());
				// Child 1 is the clone SeedProfile added.
				Shift second = (Shift)controller.FindChildRecursive(ShiftList.StaticTag).GetChild(1);
				Command command = ((CommandList)profile.FindChild(CommandList.StaticTag)).GetCommand(((ControlProgrammable)second.FindControl(Button1)).Command(1));
				Assert.Equal("Fire", command.Name);
				Assert.Equal("Fire", cell.Text);
				view.Close();
			}
		}

		static readonly Guid PadsBalias = new Guid("3bddb53d-2de3-42c3-9ebf-c599834f5ba5");

		/// <summary>
		/// The editor control hosted in a form, the seed of a balias selected (when there is one)
		/// and its plug-in shown as the main window does it.
		/// </summary>
		internal static MainForm ShowController(Form form, Guid balias)
		{
			// Installed before MainForm is built, so the editor finds the plug-ins.
			Tests.Controllers.ControllerTests.Install();
			EventsInstance.Events = new ProfileEventsClass();
			MainForm editor = new MainForm();
			editor.InitEvents((ProfileEventsClass)EventsInstance.Events);
			form.ClientSize = new Size(800, 600);
			form.Controls.Add(editor);
			form.Show();
			// Lets the form finish showing before a controller is put in it.
			Application.DoEvents();
			// If no seed has this balias, CurSeed is left as it was.
			foreach (Seed seed in Seeds.Instance) if (seed.Guid == balias) Seeds.Instance.CurSeed = seed;
			editor.ViewsVisible = true;
			editor.ShowController(balias, new Guid("14f77a73-1e44-4cd4-86f3-4aabd1db018a"));
			return editor;
		}

		internal static IProfileView Shown(MainForm editor)
		{
			ToolStripContainer container = editor.Controls.OfType<ToolStripContainer>().Single();
			return container.ContentPanel.Controls.OfType<IProfileView>().Single(v => v.Visible);
		}

		[Fact]
		public void TheViewsButtonSwitchesThePadsViewsAndTheLastOneShownComesBackAfterARestart()
		{
			// File.Delete does not throw when the file is missing.
			File.Delete(Zalvazo.Folders.Profile + "/ViewsStatus.xml");	// no view remembered yet
			using (Form form = new Form())
			{
				MainForm editor = ShowController(form, PadsBalias);
				ToolStripContainer container = editor.Controls.OfType<ToolStripContainer>().Single();
				ToolStrip bar = container.TopToolStripPanel.Controls.OfType<ToolStrip>().Single();
				// Found by position: the fifth item on the bar is the views button.
				ToolStripItem views = bar.Items[4];
				Assert.True(views.Available);
				Assert.Equal("BmpView", Shown(editor).Id);
				Assert.True(bar.Visible);
				Assert.Equal(bar.Height, container.ContentPanel.Top);	// laid out at once, not behind the view
				views.PerformClick();
				Assert.Equal("GridPlusView", Shown(editor).Id);
				Assert.True(bar.Visible);

				// RotationalView, with buttons of its own, hides the bar.
				Control rotational = (Control)RotationalViewTests.Load();
				// Made visible only once it is in the panel, so the bar sees a visible view of its
				// own kind appear.
				rotational.Visible = false;
				container.ContentPanel.Controls.Add(rotational);
				rotational.Visible = true;
				Assert.False(bar.Visible);
				((IProfileView)rotational).Close();
				// The second form stands for a restart: a new editor for the same balias has to
				// show the last view again.
				Assert.True(editor.AskForClose());
			}
			using (Form form = new Form())
			{
				Assert.Equal("GridPlusView", Shown(ShowController(form, PadsBalias)).Id);
			}
		}
	}
}
