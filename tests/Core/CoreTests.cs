using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using BraveRia;
using BraveRia.Schema.SD;
using Pr0fileEditorForms;
using Xunit;
using Zalvazo.CustomArgs;
using Zalvazo.DeviceSeeds;
using Zalvazo.Devices;
using Zalvazo.Helpers;
using Zalvazo.Localization;
using Zalvazo.ProfileEvents;

namespace Tests.Core
{
    public class CoreTests
    {
        /// <summary>
        /// The balias written into the pad's device file below; SetInitialSeed must end on the seed
        /// with this Guid.
        /// </summary>
        static readonly Guid Pad = new Guid("6db79b2b-33e6-44e8-b326-d91bef58eac9");

        [Fact]
        public void ShippedSeedsLoadSortedAndThePluggedInDeviceSeedIsPicked()
        {
            string folder = Path.Combine(Path.GetTempPath(), "core-devices-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            // The file is in place before LoadSeeds and EnumerateExistingDevices, as both go by
            // the folder named in ZALVAZO_DEVICES.
            File.WriteAllText(Path.Combine(folder, "pad.dev"), "vid=06A3\npid=0C50\nname=PS1000 Dual Analog Pad\n"
                + "interfaces={" + TorontoDevice.InterfaceGuid + "}\nalias=5df93ed5-f922-46be-9b05-beca5d2d333c\nbalias=" + Pad + "\n");
            // Kept so the variable can be put back at the end; a null value there removes it
            // again.
            string devices = Environment.GetEnvironmentVariable("ZALVAZO_DEVICES");
            Environment.SetEnvironmentVariable("ZALVAZO_DEVICES", folder);

            ProfileEventsClass events = new ProfileEventsClass();
            List<Seed> changed = new List<Seed>();
            events.SeedChanged.Register(args => changed.Add(args.Seed));
            Seeds seeds = Seeds.Instance;
            seeds.InitEvents(events);
            seeds.LoadSeeds();

            List<string> names = new List<string>();
            foreach (Seed seed in seeds) names.Add(seed.ToString());
            // The seeds must come out in ordinal order of their names, which the sorted copy
            // checks.
            Assert.Equal(10, names.Count);
            List<string> sorted = new List<string>(names);
            sorted.Sort(StringComparer.Ordinal);
            Assert.Equal(sorted, names);

            // Choosing index 0 raises the first SeedChanged with names[0]; SetInitialSeed then
            // raises the second, for the plugged pad.
            seeds.CurIndex = 0;
            seeds.DeviceList.EnumerateExistingDevices();
            seeds.SetInitialSeed();
            Assert.Equal(Pad, seeds.CurBalias);
            Assert.Equal(new[] { names[0], "PS1000 Dual Analog Pad" }, changed.ConvertAll(s => s.ToString()).ToArray());
            Environment.SetEnvironmentVariable("ZALVAZO_DEVICES", devices);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AddToAddsTheTemplateControllerThenOnlyItsMissingMembers()
        {
            // AddTo matches controllers by Guid: a second call reuses the controller it added,
            // brings over only the template's members not yet there, and leaves the ControllerList
            // holding one controller.
            Profile template = new Profile(null);
            Controller controller = new Controller(new ControllerList(template));
            controller.Guid = Guid.NewGuid();
            new Member(controller).Guid = Guid.NewGuid();
            Seed seed = new Seed(template, controller, null);

            Profile profile = new Profile(null);
            Controller added = seed.AddTo(profile);
            Assert.Equal(controller.Guid, added.Guid);
            Assert.Equal(1, added.NChildren);

            // This member joins the template after the first AddTo, so only it is missing from the
            // copy.
            new Member(controller).Guid = Guid.NewGuid();
            Assert.Same(added, seed.AddTo(profile));
            Assert.Equal(2, added.NChildren);
            Assert.Equal(1, profile.FindChildRecursive(ControllerList.StaticTag).NChildren);
        }

        [Fact]
        public void TheFirstHandlerRunsBeforeTheOthers()
        {
            ProfileEventsClass events = new ProfileEventsClass();
            List<string> calls = new List<string>();
            events.DeviceChanged.Register(args => calls.Add("registered"));
            // Set after the ordinary handler, yet the broadcast calls it first.
            events.DeviceChangedFirstHandler(args => calls.Add("first"));
            events.DeviceChanged.Broadcast(new DeviceChangedArgs(null));
            Assert.Equal(new[] { "first", "registered" }, calls.ToArray());
        }

        [Fact]
        public void StringsAndTheirDocumentsReadBackInTheChosenLanguage()
        {
            // The UI culture belongs to the thread, so it is put back in finally for the tests
            // that follow.
            CultureInfo before = Thread.CurrentThread.CurrentUICulture;
            try
            {
                LanguageInfo german = new LanguageInfo("de");
                Language.SetCulture(german);
                Assert.True(german.IsCurrentCulure);
                Assert.Contains(Language.SupportedLanguages(), l => l.Name == "en");
                Assert.Equal("Apply", Localize.Apply);
                using (Stream rtf = GeneralHelpers.OpenAssemblyStream(Localize.TestRTF, typeof(Localize).Assembly))
                {
                    // An RTF document opens with the {\rtf1 group.
                    Assert.StartsWith(@"{\rtf1", new StreamReader(rtf).ReadLine());
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = before;
            }
        }

        [Fact]
        public void AViewDllLoadsFromTheProgramFolderAndAMissingOneGivesNull()
        {
            // Each test sets up its own ProfileEventsClass in the shared EventsInstance.
            EventsInstance.Events = new ProfileEventsClass();
            Assert.NotNull(ViewHelpers.GetInitializedView("RotationalView.dll", null, null, null));
            // A missing DLL yields null rather than an exception.
            Assert.Null(ViewHelpers.GetInitializedView("NoSuchView.dll", null, null, null));
        }
    }
}
