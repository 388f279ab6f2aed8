/*
 * Builds a catalogue of device seeds from .pr0 profile files in the local and common seed folders.
 * Each file whose controller list holds exactly one controller becomes a Seed, keyed by the
 * controller Guid and kept in a list sorted by controller text. The Seeds singleton picks and
 * tracks the current seed and broadcasts each change through the notifier handed over in
 * InitEvents, so InitEvents must run before the current seed is set, and LoadSeeds must run before
 * SetInitialSeed. It matches seeds to connected devices through their balias. Before a profile is
 * saved, it flags the current seed's controller and moves assigned seed commands into the
 * profile's own command list.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using Zalvazo.File;
using BraveRia;
using Schema = BraveRia.Schema;
using Zalvazo.Exceptions;
using Zalvazo.Interfaces;
using Zalvazo.CustomArgs;
using Zalvazo.MessageBox;
using Zalvazo.Devices;
using Zalvazo.ProfileEvents;

namespace Zalvazo.DeviceSeeds
{
    /// <summary>
    /// Wraps the profile, controller and command list read from one seed file; the controller's
    /// Guid is its identity, and its ToString is both its display text and its sort key.
    /// </summary>
    [System.CLSCompliant(false)]
    public class Seed : System.IComparable
    {
        #region Constructors
        /// <summary>
        /// References are stored as given; ToString, Guid and AddTo all read the controller, so it
        /// must not be null, while the command list is null when the seed file has none.
        /// </summary>
        public Seed( Schema.SD.Profile profile, Schema.SD.Controller controller, Schema.SD.CommandList commandList )
        {
            m_profile = profile;
            m_controller = controller;
            m_commandList = commandList;
        }

        #endregion

        #region Fields
        private Schema.SD.Profile m_profile;
        private Schema.SD.Controller m_controller;
        private Schema.SD.CommandList m_commandList;
        #endregion

        #region Properties
        public override string ToString()
        {
            return m_controller.ToString();
        }

        public Schema.SD.Profile Profile
        {
            get
            {
                return m_profile;
            }
        }

        public Schema.SD.Controller Controller
        {
            get
            {
                return m_controller;
            }
        }

        public Schema.SD.CommandList CommandList
        {
            get
            {
                return m_commandList;
            }
        }

        /// <summary>
        /// Key under which Seeds stores this seed, and the value compared with a device's balias
        /// when matching seeds to connected devices.
        /// </summary>
        public Guid Guid
        {
            get { return m_controller.Guid; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns the profile's copy of this seed's controller. The controller list is searched at
        /// any depth and created with Save false if absent. A controller with the same Guid is
        /// reused and gets missing members merged in through Seeds.AddMembers; otherwise the seed
        /// controller is cloned into the list with Save false, and it stays unflagged until
        /// EnsureControllerMarkedAsSave raises the flag on the current seed's controller.
        /// </summary>
        public Schema.SD.Controller AddTo( Base profile )
        {
            Schema.SD.ControllerList controllerList = profile.FindChildRecursive( Schema.SD.ControllerList.StaticTag ) as Schema.SD.ControllerList;
            if ( controllerList == null )
            {
                controllerList = new Schema.SD.ControllerList( profile );
                controllerList.Save = false;
            }

            Schema.SD.Controller controller = null;
            foreach ( Base b in controllerList )
            {
                Schema.SD.Controller c = b as Schema.SD.Controller;
                if ( c != null && m_controller.Guid == c.Guid )
                {
                    controller = c;
                    break;
                }
            }

            if ( controller == null )
            {
                controller = m_controller.Clone( controllerList ) as Schema.SD.Controller;
                controller.Save = false;
            }
            else
            {
                Seeds.AddMembers( m_controller, controller );
            }

            return controller;
        }
        #endregion

        #region IComparable
        /// <summary>
        /// Orders seeds by an ordinal comparison of their controller text, so List.Sort in
        /// LoadSeeds puts "Zeta" before "alpha", because uppercase letters have lower code points;
        /// a null argument compares as 1, placing this seed after null.
        /// </summary>
        public int CompareTo( object obj )
        {
            int compare = 1;

            Seed seed = obj as Seed;
            if ( obj != null )
            {
                string ts = seed.ToString();
                string tt = this.ToString();
                return string.Compare( tt, ts, StringComparison.Ordinal );
            }

            return compare;
        }
        #endregion

    }
}
namespace Zalvazo.DeviceSeeds
{
    /// <summary>
    /// Single instance, reached through Instance, holding the loaded seeds, the current seed, the
    /// last device reported by a device-change event and a device list built for
    /// TorontoDevice.InterfaceGuid; Dispose releases that device list.
    /// </summary>
    [System.CLSCompliant(false)]
    public class Seeds : System.IDisposable
    {
        #region Fields
        /// <summary>
        /// Written through CurSeed so that every change is broadcast.
        /// </summary>
        private Seed m_curSeed;
        /// <summary>
        /// Null until FirstHandler_ConnectedDevice records the device of a device-change event.
        /// </summary>
        private Device m_pluggedInSeed;
        /// <summary>
        /// Set by SetInitialSeed from the command line; false otherwise.
        /// </summary>
        private bool m_showSeedsInEditor;
        /// <summary>
        /// Set by SetInitialSeed to the text after a "-l" argument; null otherwise.
        /// </summary>
        private string m_cmdLineLink;
        #endregion

        #region Properties
        public bool ShowSeedList
        {
            get { return m_showSeedsInEditor; }
        }

        public string CmdLineLink
        {
            get { return m_cmdLineLink; }
        }
        #endregion

        #region Events
        
        /// <summary>
        /// Assigned by InitEvents; the CurSeed setter calls Broadcast on it.
        /// </summary>
        private INotify<SeedChangedArgs> SeedChanged;
        
        #endregion
        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Only managed state is released; nulling the list makes a second call do nothing.
        /// </summary>
        protected virtual void Dispose( bool disposing )
        {
            if ( disposing == true )
            {
                if ( m_deviceList != null )
                {
                    m_deviceList.Dispose();
                    m_deviceList = null;
                }
            }
        }
        #endregion

        #region Fields
        private SDFile m_file = new SDFile();
        /// <summary>
        /// Scratch map used by AddMembers for the Guids already present on the target controller;
        /// it is cleared at the end of every call.
        /// </summary>
        private Dictionary<Guid, Schema.SD.Member> m_memberMap = new Dictionary<Guid,Schema.SD.Member>();
        /// <summary>
        /// Filled together with m_seedList in AddSeed, so both hold the same seeds: the map gives
        /// lookup by controller Guid, and the list gives sort order and the indices used by
        /// CurIndex.
        /// </summary>
        private Dictionary<Guid, Seed> m_seedMap = new Dictionary<Guid,Seed>();
        private List<Seed> m_seedList = new List<Seed>();
        private DeviceList m_deviceList = new DeviceList( TorontoDevice.InterfaceGuid );
        #endregion

        #region Properties
        public DeviceList DeviceList
        {
            get { return m_deviceList; }
        }
        #endregion

        #region Constructors
        private Seeds()
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Keeps the notifier used by CurSeed and hooks FirstHandler_ConnectedDevice onto the
        /// device-change event, so m_pluggedInSeed follows the device of the latest
        /// DeviceChangedArgs.
        /// </summary>
        public void InitEvents(ProfileEventsClass events)
        {
            SeedChanged = events.SeedChanged;
            //need to do this first.
            events.DeviceChangedFirstHandler(new Handler<DeviceChangedArgs>(FirstHandler_ConnectedDevice));
        }

        private void FirstHandler_ConnectedDevice(DeviceChangedArgs args)
        {
            m_pluggedInSeed = args.Device;
        }

        static public Seeds Instance
        {
            get
            {
                return s_seeds;
            }
        }

        /// <summary>
        /// Lets foreach over Instance walk m_seedList in its sorted order.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return m_seedList.GetEnumerator();
        }

        /// <summary>
        /// Rebuilds both collections, local folder first. Because AddSeed keeps the first seed for
        /// a Guid, a local seed wins over a common one with the same controller Guid, and the
        /// common file's extra members are merged into it. m_curSeed is left unchanged.
        /// </summary>
        public void LoadSeeds()
        {
            m_seedMap.Clear();
            m_seedList.Clear();

            AddFolder( Folders.LocalSeed );
            AddFolder( Folders.CommonSeed );

            m_seedList.Sort();
        }

        /// <summary>
        /// Turns the link into a balias and makes the seed with that Guid current. It returns false
        /// and leaves the current seed alone when the link yields no balias or no seed has that
        /// balias.
        /// </summary>
        public bool SetCurrentSeedFromLink(string link)
        {
            bool ret = true;


            Guid balias = GetBaliasFromLink(link);
            Seed seed;
            m_seedMap.TryGetValue(balias, out seed);

            if (seed != null)
            {
                CurSeed = seed;
            }
            else
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Chooses the current seed in this order: the seed named by the balias of a "-l" link
        /// argument, then the Guid given by "-o", then the first sorted seed whose Guid matches a
        /// connected device's balias, and finally index 0. With no seeds loaded, nothing is set and
        /// the command line is not read.
        /// </summary>
        public void SetInitialSeed()
        {
            if ( m_seedList.Count > 0 )
            {
                string link = null;
                string guid = string.Empty;
                Guid balias = Guid.Empty;

                string[] cmdlineargs = Environment.GetCommandLineArgs();

                // "-showseeds" is matched as a case-insensitive prefix; "-l" and "-o" are matched
                // as case-sensitive prefixes whose first two characters are cut off, so "-lABC"
                // gives the link "ABC". When an option repeats, the last one wins.
                foreach (string arg in cmdlineargs)
                {
                    if (arg.StartsWith("-showseeds",StringComparison.OrdinalIgnoreCase ))
                    {
                        m_showSeedsInEditor = true;
                        continue;
                    }
                    if (arg.StartsWith("-l", StringComparison.Ordinal))
                    {
                        link = arg.Remove(0, 2);
                        m_cmdLineLink = link;
                    }
                    if (arg.StartsWith("-o", StringComparison.Ordinal))
                    {
                        guid = arg.Remove(0, 2);
                    }
                }

                if (!string.IsNullOrEmpty(link))
                {
                    balias = GetBaliasFromLink(link);
                }

                // The "-o" Guid is used only when there is no link or the link gives no balias.
                if (balias == Guid.Empty && !string.IsNullOrEmpty(guid))
                {
                    // A malformed Guid is ignored.
                    try
                    {
                        balias = new Guid(guid);
                    }
                    catch (FormatException)
                    {
                    }
                }

                // A balias that matches no loaded seed falls through to the device scan below.
                if (balias != Guid.Empty)
                {
                    foreach (Seed seed in Instance)
                    {
                        if (balias == seed.Guid)
                        {
                            CurSeed = seed;
                            return;
                        }
                    }
                }

                // Seeds are tried in sorted order and devices in list order, so when two connected
                // devices match, the seed that sorts first becomes current. A DeviceException
                // abandons the remaining devices for that seed and goes on with the next seed.
                foreach (Seed s in m_seedList)
                {
                    try
                    {
                        balias = s.Guid;
                        if (balias != Guid.Empty)
                        {
                            foreach (Device device in m_deviceList.Devices)
                            {
                                TorontoDevice toronto = new TorontoDevice(device.LinkName);

                                if (toronto.Balias == balias)
                                {
                                    CurIndex = m_seedList.IndexOf(s);
                                    return;
                                }
                            }
                        }
                    }
                    catch (DeviceException)
                    {
                        // next
                    }
                }


                // No Seed plugged in - view the first seed
                CurIndex = 0;
            }
        }

        //returns the current pluggedIn seed
        public Device PluggedInSeed
        {
           // The device from the most recent device-change event, or null before any event; it is
           // not compared with CurSeed.
           get { return m_pluggedInSeed; }                       
        }

        //checks if current network indexed seed is plugged in
        public bool CurSeedPluggedIn
        {
            // True whenever a device has been recorded by FirstHandler_ConnectedDevice.
            get { return (PluggedInSeed != null)? true: false;  }
        }

        /// <summary>
        /// Returns the first device in the list whose alias equals the argument, or null when none
        /// does. Guid.Empty returns null without a scan, and exceptions from TorontoDevice.GetAlias
        /// are not caught here.
        /// </summary>
        public Device FindPluggedInDeviceWithAlias(Guid alias)
        {
            Device ret = null;

            if (alias != Guid.Empty)
            {
                foreach (Device device in Instance.DeviceList.Devices)
                {
                    var activeAlias = TorontoDevice.GetAlias(device.LinkName);
                    if (activeAlias == alias)
                    {
                        ret = device;
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Same scan as FindPluggedInDeviceWithAlias, comparing each device's balias instead.
        /// </summary>
        public Device FindPluggedInDeviceWithBalias(Guid balias)
        {
            Device ret = null;

            if (balias != Guid.Empty)
            {
                foreach (Device device in Instance.DeviceList.Devices)
                {
                    Guid activeBalias = TorontoDevice.GetBalias(device.LinkName);
                    if (activeBalias == balias)
                    {
                        ret = device;
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Compares link names ignoring case and returns the first match, or null.
        /// </summary>
        public Device FindDeviceWithLinkName(string linkName)
        {
            Device ret = null;

            foreach (Device device in Instance.DeviceList.Devices)
            {
                if (String.Compare(device.LinkName, linkName, true) == 0)
                {
                    ret = device;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Raises the save flag on the profile controller whose Guid matches the current seed's
        /// controller, since AddTo leaves new controllers with Save false. Only a controller list
        /// that is a direct child of the profile is searched, unlike the search at any depth in
        /// AddTo. Nothing happens when root is not a profile or there is no list, no current seed
        /// or no match.
        /// </summary>
        public void EnsureControllerMarkedAsSave(Base root)
        {
            Schema.SD.Profile profile = root as Schema.SD.Profile;
            if ( profile != null )
            {
                Schema.SD.ControllerList controllerlist = profile.FindChild( Schema.SD.ControllerList.StaticTag ) as Schema.SD.ControllerList;
                if ( controllerlist != null )
                {
                    Seed seed = Seeds.Instance.CurSeed;
                    if ( seed != null )
                    {
                        BraveRia.Schema.SD.Controller controller = seed.Controller;
                        if ( controller != null )
                        {
                            Guid seedguid = controller.Guid;
                            foreach ( Base b in controllerlist )
                            {
                                BraveRia.Schema.SD.Controller profilecontroller = b as BraveRia.Schema.SD.Controller;
                                if ( profilecontroller != null && seedguid == profilecontroller.Guid )
                                {
                                    profilecontroller.UpSaveFlag( true );
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        // fixes issue where seed commands (Guid Commands), are being put in the Global Commands list now. Get saved with the local commands
        // Ensures the profile commands list contains the seed commands (Global Commands) before it starts the save
        // Commands are now stored locally, breaks the 2.1 / 2.2 backward compat, but fixes the issue of seed commands (Global Commands) "disappearing" next time 
        // you open up the profile
        public void EnsureAssignedSeedCommandsAreSavedToCommandList( BraveRia.Base root )
        {
            // The helper does all its work in its constructor, so the instance is not kept.
            BraveRia.Schema.SD.Profile profile = root as BraveRia.Schema.SD.Profile;
            if ( profile != null )
            {
                AddAssignedSeedCommands2CommandListClass temp = new AddAssignedSeedCommands2CommandListClass( profile, m_seedList );
            }
        }

        /// <summary>
        /// Writes the profile name to each connected device whose balias matches the current seed.
        /// A non-empty alias narrows this to the device with that alias; Guid.Empty writes to every
        /// match. With no current seed nothing is written, and a DeviceException ends the loop
        /// quietly, leaving later devices unchanged.
        /// </summary>
        public void Profile(string profileName, Guid alias)
        {
            try
            {
                Guid balias = CurBalias;
                if (balias != Guid.Empty)
                {
                    foreach (Device device in m_deviceList.Devices)
                    {
                        TorontoDevice toronto = new TorontoDevice( device.LinkName );

                        if ( toronto.Balias == balias )
                        {
                            if ( alias != Guid.Empty )
                            {
                                if ( toronto.Alias == alias )
                                {
                                    toronto.Profile = profileName;
                                }
                            }
                            else
                            {
                                toronto.Profile = profileName;
                            }
                        }
                    }
                }
            }
            catch (DeviceException)
            {
            }
        }

        #endregion

        #region Properties
        // Network index
        public Seed CurSeed
        {
            get
            {
                return m_curSeed;
            }
            // Setting the same reference again does nothing, so there is no repeated broadcast;
            // setting null does broadcast, with a null seed.
            set
            {
                if ( m_curSeed == value ) return;

                m_curSeed = value;
                SeedChanged.Broadcast( new SeedChangedArgs( m_curSeed ) );
            }
        }

        /// <summary>
        /// Index of the current seed in the sorted list, or -1 when there is none. Out-of-range
        /// values are ignored on set: with three seeds, setting 3 or -1 leaves the current seed as
        /// it was.
        /// </summary>
        public int CurIndex
        {
            get
            {
                int curIndex = -1;

                Seed seed = CurSeed;
                if ( seed != null )
                {
                    curIndex = m_seedList.IndexOf( seed );
                }

                return curIndex;
            }
            set
            {
                if ( value >= 0 && value < m_seedList.Count )
                {
                    CurSeed = m_seedList[value];
                }
            }
        }

        /// <summary>
        /// Guid.Empty when no seed is current; Profile relies on this to skip its device loop.
        /// </summary>
        public Guid CurBalias
        {
            get
            {
                if ( m_curSeed == null ) return Guid.Empty;
                return m_curSeed.Guid;
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Empty string when no seed is current.
        /// </summary>
        public override string ToString()
        {
            if ( m_curSeed != null )
            {
                return m_curSeed.ToString();
            }

            return string.Empty;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// A link that TorontoDevice.GetBalias rejects with a DeviceException yields Guid.Empty.
        /// </summary>
        static private Guid GetBaliasFromLink(string link)
        {
            Guid ret = Guid.Empty;

            try
            {
                ret = TorontoDevice.GetBalias(link);
            }
            catch (DeviceException)
            {
            }

            return ret;
        }
        /// <summary>
        /// A missing folder is skipped; otherwise every *.pr0 file in it and its subfolders is
        /// passed to AddFile.
        /// </summary>
        private void AddFolder( string seedFolder )
        {
            if ( Directory.Exists( seedFolder ) )
            {
                string[] files = Directory.GetFiles( seedFolder, "*.pr0", SearchOption.AllDirectories );
                foreach ( string file in files )
                {
                    AddFile( file );
                }
            }
        }

        /// <summary>
        /// One SDFile is reused for every file; files that fail to open, or whose root is not a
        /// profile, are skipped.
        /// </summary>
        private void AddFile( string filePath )
        {
            if ( !m_file.Open( filePath ) ) return;

            Schema.SD.Profile seedPr0file = m_file.Root as Schema.SD.Profile;
            if ( seedPr0file == null ) return;

            AddSeed( seedPr0file , filePath);
        }

        #region AddSeedHelpers
        /// <summary>
        /// Only a controller list that is a direct child of the profile counts, and it must hold
        /// exactly one controller; files with none or several are skipped. The command list may be
        /// missing, which leaves the seed's CommandList null.
        /// </summary>
        private void AddSeed(Schema.SD.Profile seed, string filePath)
        {
            Schema.SD.ControllerList controllerList = seed.FindChild(Schema.SD.ControllerList.StaticTag) as Schema.SD.ControllerList;
            if (controllerList == null) return;

            // expect a single device for a seed
            int count = CountControllers(controllerList);
            if (count == 0) return;

            if (count > 1) return; // not expected

            Schema.SD.Controller controller = controllerList.FindChild(Schema.SD.Controller.StaticTag) as Schema.SD.Controller;
            if (controller == null) return;

            Schema.SD.CommandList commandList = seed.FindChild(Schema.SD.CommandList.StaticTag) as Schema.SD.CommandList;

            AddSeed(seed, controller, commandList);
        }

        /// <summary>
        /// For a controller Guid already loaded, the first seed is kept and this file's members are
        /// merged into its controller; otherwise a new seed is added to both the map and the list.
        /// For a new seed, the AddMembers call merges the controller with itself, which adds
        /// nothing because every member is already in the map.
        /// </summary>
        private void AddSeed( Schema.SD.Profile seedPr0file, Schema.SD.Controller controller, Schema.SD.CommandList commandList )
        {
            Guid guid = controller.Guid;
            Seed seed;
            if ( m_seedMap.ContainsKey( guid ) )
            {
                seed = m_seedMap[guid];
            }
            else
            {
                seed = new Seed( seedPr0file, controller, commandList );
                m_seedMap.Add( guid, seed );
                m_seedList.Add( seed );
            }

            AddMembers( controller, seed.Controller );
        }

        /// <summary>
        /// Merges into target every member of controller whose Guid target lacks. Target's member
        /// Guids go into the map first, and each cloned member is added too, so a Guid repeated in
        /// controller is cloned only once. Target's members must have distinct Guids, because
        /// Dictionary.Add throws on a repeat. Example: if target has A and controller has A and two
        /// Bs, one B clone is appended. The map is emptied at the end so the next call starts
        /// clean.
        /// </summary>
        internal static void AddMembers(Schema.SD.Controller controller, Schema.SD.Controller target)
        {
            // Fix for "bad" members added directly to the controller, and not controllers
            // Ensure that controller members are all originally "Assigned Controls" Controls, and NOT general members
            // we will then add the general members as required (if they dont already exist in the map)
            // then look for general members of this controller and add them to the map if not present.
            foreach (Base b in target)
            {
                Schema.SD.Member member = b as Schema.SD.Member;
                if (member != null)
                {
                    Instance.m_memberMap.Add(member.Guid, member);
                }
            }

            foreach (Base b in controller)
            {
                Schema.SD.Member member = b as Schema.SD.Member;
                if (member != null)
                {
                    Guid guid = member.Guid;
                    if (!Instance.m_memberMap.ContainsKey(guid))
                    {
                        member.Clone(target);
                        Instance.m_memberMap.Add(guid, member);
                    }
                }
            }

            Instance.m_memberMap.Clear();
        }

        /// <summary>
        /// Counts direct Controller children; other node types in the list are not counted.
        /// </summary>
        private static int CountControllers(Schema.SD.ControllerList controllerList)
        {
            int count = 0;

            foreach (Base child in controllerList)
            {
                if (child is Schema.SD.Controller)
                {
                    ++count;
                }
            }

            return count;
        }
        #endregion
        #endregion

        #region Singleton
        /// <summary>
        /// Created once by the static field initializer, together with its device list.
        /// </summary>
        static Seeds s_seeds = new Seeds();

        /// <summary>
        /// Moves the seed commands that a profile's bands use into the profile's own command list,
        /// doing all its work in the constructor.
        /// </summary>
        private class AddAssignedSeedCommands2CommandListClass
        {
            /// <summary>
            /// Clones the commands of each seed whose controller is in the profile and flagged Save
            /// into a detached holding list. It then walks the profile and moves each command that
            /// a band references, and that the profile list lacks, from the holding list into the
            /// profile list. Finally it marks that list for saving if it has any children.
            /// </summary>
            public AddAssignedSeedCommands2CommandListClass( Schema.SD.Profile profile, List<Seed> seeds )
            {
                if ( profile != null && seeds != null )
                {
                    // global commandlist for profile - user created / global commands, not seed commands
                    m_commandlist = profile.FindChild( Schema.SD.CommandList.StaticTag ) as Schema.SD.CommandList;

                    //Guard that there should be a commandlist, but just in case
                    if ( m_commandlist == null )
                    {
                        m_commandlist = Schema.SD.CommandList.CreateNode( profile );
                    }

                    // temporary holder of seed commands that are assigned to a device
                    m_seedCommands = Schema.SD.CommandList.CreateNode( null );

                    // we need to add the seed commands to the holding commandlist m_seedCommands - then
                    // we ned to enum the assigned commands - looking for commands not in the global commandlist.
                    // this will then clear the m_seedCommands - which we move to the Global commandlist
                    Dictionary<Guid, Schema.SD.Controller> controllermap = new Dictionary<Guid, Schema.SD.Controller>();
                    Schema.SD.ControllerList controllerlist = profile.FindChild( Schema.SD.ControllerList.StaticTag ) as Schema.SD.ControllerList;
                    // The controller list, when present, is assumed made only of Controllers; a
                    // duplicate Guid throws on Add.
                    if ( controllerlist != null )
                    {
                        foreach ( Schema.SD.Controller t in controllerlist )
                        {
                            controllermap.Add( t.Guid, t );
                        }
                    }

                    foreach ( Seed s in seeds )
                    {
                        // Seeds whose controller is absent from the profile, or present with Save
                        // false, add no commands.
                        if (controllermap.ContainsKey(s.Controller.Guid) && controllermap[s.Controller.Guid].Save == true)
                        {
                            // fix for bug 24174
                            // only preserve the seed commands if they are actually assigned.
                            if ( s.CommandList != null )
                            {
                                foreach ( Base c in s.CommandList )
                                {
                                    Schema.SD.Command command = c as Schema.SD.Command;
                                    if ( command != null )
                                    {
                                        command.CloneEnsureSave( m_seedCommands );
                                    }
                                }
                            }
                        }
                    }

                    // we don't need to enum if no seed commands have been found for this profile.
                    if (m_seedCommands.NChildren > 0)
                    {
                    
                        // The walk calls AddAssignedSeedCommands2CommandList for the nodes of the
                        // profile.
                        BraveRia.EnumNodes enumnodes = new BraveRia.EnumNodes();
                        enumnodes.Enum( profile, AddAssignedSeedCommands2CommandList );

                        // if we have added more than 0 commands to the existing (active) command list
                        // ensure the list will be saved - some seed commands may be useful for the profile
                        // if not they will never get saved.
                        if ( m_commandlist.NChildren > 0 )
                        {
                            m_commandlist.Save = true;
                        }
                    }
                }
            }

            /// <summary>
            /// A band whose command the profile list lacks gets that command moved out of the
            /// holding list by reassigning its Parent. A second band with the same command then
            /// finds it in the profile list, so each command moves once. Bands with Guid.Empty
            /// commands are ignored, and holding-list commands that no band uses stay behind.
            /// </summary>
            private BraveRia.EnumNodesState AddAssignedSeedCommands2CommandList( BraveRia.Base node )
            {
                // Command and control lists are no bands themselves; the walk goes on below them.
                if ( node is Schema.SD.CommandList || node is Schema.SD.ControlList )
                {
                    return BraveRia.EnumNodesState.SkipNode;
                }

                Schema.SD.Band band = node as Schema.SD.Band;
                if ( band != null )
                {
                    // if the band command is Guid.Empty - 99% of cases this is a String and not a command
                    // so don't bother checking with GetCommand
                    if ( band.Command != Guid.Empty && m_commandlist.GetCommand( band.Command ) == null )
                    {
                        Schema.SD.Command command = m_seedCommands.GetCommand( band.Command );
                        if ( command != null )
                        {
                            command.Parent = m_commandlist;
                        }
                    }
                }

                return BraveRia.EnumNodesState.Continue;
            }

            /// <summary>
            /// The profile's own command list, created when missing, which receives the moved
            /// commands.
            /// </summary>
            private Schema.SD.CommandList m_commandlist;
            /// <summary>
            /// Detached list of cloned seed commands waiting to be moved.
            /// </summary>
            private Schema.SD.CommandList m_seedCommands;
        }

        #endregion
    }
}
