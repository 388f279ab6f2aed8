/*
 * Entry point, which either edits the simulator's exe.xml launch files or runs the event plugin.
 * With no arguments, or an unknown first argument, it runs the SimConnect plugin. Run allows one
 * instance at a time, starts listening for HID devices and hands matching ones to BipManager. It
 * then blocks in the plugin's Worker loop and afterwards stops listening and turns all lights off.
 * Install and Uninstall search the application-data folders for the simulator folders and add or
 * remove a Launch.Addon entry named "ProFlight Plugin" pointing at this executable.
 */
using Microsoft.Win32;

using Zalvazo.Devices;

using ProFlightPlugin.FlightEvents;
using ProFlightPlugin.MSSimConnect;
using ProFlightPlugin.FSUIPC;
using ProFlightPlugin.BipDev;

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;

namespace ProFlightPlugin
{
	internal class Program
	{

        /// <summary>
        /// Folder names searched under each application-data folder by GetGameCompanyDirs.
        /// </summary>
        public static string[] COMPANY_FOLDERS = new string[] {
                                                                  "Microsoft" 
                                                             ,  "Lockheed Martin" 
                                                              };

        /// <summary>
        /// Used both as folder names under each company folder and as substrings matched against
        /// process names in FlightSimRunning.
        /// </summary>
        public static string[] GAME_FOLDERS = new string[] {     
                                                                "fsx"
                                                             ,  "Prepar3D" 
                                                              };

        private static BipManager           BipMan    = null;
        
        private static FlightPlugin         m_Plugin;

        private static DeviceList           Devices;
             

        private enum Mode { Fsuipc, SimConnect }

        /// <summary>
        /// Any argument sends control to ProcessArgs instead of the default SimConnect run.
        /// </summary>
        [STAThread]
		private static void Main(string[] args)
		{
            if (args.Length != 0)
            {
                ProcessArgs(args);
                return;  
            }

            Run(Mode.SimConnect);
		}

        /// <summary>
        /// Only the first argument is read, and it is lowercased first, so "-I" works like "-i".
        /// The "-l" switch creates the file logger before Run so that every later Instance() call
        /// gets it, and it always uses SimConnect.
        /// </summary>
        private static void ProcessArgs(string[] args)
        {
            switch (args[0].ToLowerInvariant())
            {
                
                case "-help"     : case "/?"    : case "/help"     : case "help"    :  case "/h"   : case "-h" : HelpMessage();                             return;
                case "-install"  : case "-i"  : Install();                                                                                               return;
                case "-uninstall": case "-u"                       :                                  Uninstall();                                       return;
                case "-l"        : case "-log"     : EventLogger.Instance(EventLogger.Mode.File);                          Run(Mode.SimConnect);           return;
                case "-f"        : case "-fsuipc"   :                                                                          Run(Mode.Fsuipc);                       return;
                case "-s"        : case "-simconnect":                                                                          Run(Mode.SimConnect);          return;

                default:
                    Run(Mode.SimConnect);
                    break;
            }
        }

        private static void Run(Mode pluginMode)
        {
            // Taken before the try block so that the finally block can close the log however Run
            // ends.
            EventLogger log = EventLogger.Instance();
            
            try
            {

                // When another process with the same name is already running, nothing starts and
                // only the log is closed.
                if (EnsureRunOnce())
                {
                    // Handlers are attached and BipMan is created before enumeration and listening
                    // begin, because the handlers call into BipMan.
                    Devices = new DeviceList(HidDevice.InterfaceGuid);
                    Devices.OnDeviceAdded += Devices_OnDeviceAdded;
                    Devices.OnDeviceRemoved += Devices_OnDeviceRemoved;
                    BipMan = new BipManager();
                    Devices.EnumerateExistingDevices();
                    Devices.StartListen();

                    if (pluginMode == Mode.Fsuipc)
                    {
                        m_Plugin = FsuipcFlightPlugin.Instance();
                      
                    }
                    else
                    {
                        m_Plugin = SimConnectFlightPlugin.Instance();
                    }

                    // Runs the polling loop on this thread and returns only after the plugin is
                    // stopped. Device cleanup below is skipped if an exception escapes.
                    m_Plugin.Worker();

                    Devices.StopListen();
                    BipMan.TurnAllLightsOff();
                }
            }
            catch (System.Exception exc)
            {

                EventLogger.Instance().Write("Main Thread has crashed because " + exc.Message);

                // The trace is built at this catch site, not at the exception's origin, so the
                // file, method and line logged below describe Run. Only the indexes of the local
                // variables are written, not their values.
                StackTrace trace = new StackTrace(new StackFrame(true));

                EventLogger.Instance().Write("Exception Occured in Main Thread " + exc.ToString());
                EventLogger.Instance().Write(" Stack trace for current level: " + trace.ToString()); 

                StackFrame frame = trace.GetFrame(0);

                EventLogger.Instance().Write(" File: " + frame.GetFileName());
                EventLogger.Instance().Write(" Method: " + frame.GetMethod().Name);
                EventLogger.Instance().Write(" Local Variables:- ");

                IList<LocalVariableInfo> list = frame.GetMethod().GetMethodBody().LocalVariables;

                foreach (LocalVariableInfo l in list)
                {
                    EventLogger.Instance().Write("\t" + l.LocalIndex );
                }


                EventLogger.Instance().Write(" Line Number: " + frame.GetFileLineNumber()); 
                EventLogger.Instance().Write(" Column Number: " + frame.GetFileColumnNumber());
            }
            finally
            {
                log.Close();
            }

        }


        /// <summary>
        /// Matches process names by case-sensitive substring and returns true at the first match.
        /// </summary>
        public static bool FlightSimRunning()
        {
            foreach (Process p in Process.GetProcesses())
            {
                foreach (string s in GAME_FOLDERS)
                {
                    if (p.ProcessName.Contains(s))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The count includes this process, so exactly one means no other copy is running.
        /// </summary>
        private static bool EnsureRunOnce()
        {
            return Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length == 1;

        }
        private static void HelpMessage()
        {
            EventLogger.Instance().Write("ProFlightPlugin is the Northwind Plugin for obtaining events from Flight Simulator \n Valid switches are:-");

            EventLogger.Instance().Write("-help : Prints this help message");
            EventLogger.Instance().Write("-install, -i : Locates the exe.xml and adds the path to this executable into the start up for FlightSim");
            EventLogger.Instance().Write("-uninstall, -u : Locates the exe.xml and removes the path to this executable from the start up for FlightSim");
            EventLogger.Instance().Write("-log, -l : Creates a log file and begins logging to this file");
            EventLogger.Instance().Write("no arguments are needed to run the application, however the application will shutdown if FlightSim is not running");
        }
        private static void Uninstall()
        {
            List<DirectoryInfo> files = FindFlightSimXml();

            foreach(DirectoryInfo info in files)
            {
                Remove(info);
            }
        }
        /// <summary>
        /// Does nothing if the folder has no exe.xml. After the plugin entries are removed the file
        /// is saved, and it is deleted if no Launch.Addon entry is left.
        /// </summary>
        private static void Remove(DirectoryInfo dirInfo)
        {
            if (dirInfo.GetFiles("exe.xml").Length == 0)
                return;

            FileInfo waypointsSimbase = dirInfo.GetFiles("exe.xml")[0];

            XmlDocument xDoc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities.
            xDoc.XmlResolver = null;
            xDoc.Load(waypointsSimbase.DirectoryName + "\\" + waypointsSimbase.Name);
            RemoveXmlNodes(xDoc);
            xDoc.Save(waypointsSimbase.DirectoryName + "\\" + waypointsSimbase.Name);

            XmlNodeList nodes = xDoc.GetElementsByTagName("Launch.Addon");
            if (nodes.Count == 0)
                waypointsSimbase.Delete();

        }
        /// <summary>
        /// Removes the parent element of every Name whose text is exactly "ProFlight Plugin". It
        /// removes one element per call, then recurses and breaks, because the live node list
        /// changes once the document is edited. For example, two entries take three calls, and the
        /// last call finds no match.
        /// </summary>
        private static void RemoveXmlNodes(XmlDocument xDoc)
        {

            XmlNodeList nodes = xDoc.GetElementsByTagName("Name");
            XmlNode parent;
            XmlNode grandParent;
            foreach (XmlNode node in nodes)
            {
                if ("ProFlight Plugin" == node.InnerText)
                {
                    parent = node.ParentNode;
                    grandParent = parent.ParentNode;
                    grandParent.RemoveChild(parent);
                    RemoveXmlNodes(xDoc);
                    break;
                }
            }
        }
        private static void CreateAndAdd()
        {

        }
        private static void Install()
        {
           List<DirectoryInfo> files = FindFlightSimXml();

           foreach (DirectoryInfo info in files)
           {
                Add(info, Application.ExecutablePath);
           }
        }
        /// <summary>
        /// Removing first keeps a repeated install to a single entry. If that removal deletes an
        /// emptied exe.xml, a fresh skeleton is created below.
        /// </summary>
        private static void Add(DirectoryInfo dirInfo, String p)
        {
            Remove(dirInfo);

            if (dirInfo.GetFiles("exe.xml").Length == 0)
                Create(dirInfo);

            FileInfo waypointsSimbase = dirInfo.GetFiles("exe.xml")[0];

            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.Load(waypointsSimbase.DirectoryName + "\\" + waypointsSimbase.Name);
            XmlNodeList nodes = xDoc.GetElementsByTagName("SimBase.Document");

            XmlNode parent = nodes.Item(0);
            // The entry is appended as text to the first SimBase.Document element. The path is
            // escaped so that characters such as & or < keep the XML valid.
            parent.InnerXml = parent.InnerXml + "<Launch.Addon> \r\n" +
                "\t<Name>ProFlight Plugin</Name> \r\n" +
	            "\t<Disabled>False</Disabled> \r\n"+
	            "\t<Path>" + System.Security.SecurityElement.Escape(p.ToString()) + "</Path> \r\n"+
	            "\t<CommandLine></CommandLine> \r\n"+
            "</Launch.Addon>";

            
            xDoc.Save(waypointsSimbase.DirectoryName + "\\" + waypointsSimbase.Name);
        }
        /// <summary>
        /// Writes a skeleton launch document with no addon entries, which Add then fills.
        /// </summary>
        private static void Create(DirectoryInfo dirInfo)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.InnerXml = "<?xml version=\"1.0\" encoding=\"Windows-1252\"?>\r\n" +
            "<SimBase.Document Type=\"Launch\" version=\"1,0\">\r\n" +
	        "\t<Descr>Launch</Descr>\r\n" +
	        "\t<Filename>exe.xml</Filename>\r\n" +
	        "\t<Disabled>False</Disabled>\r\n" +
	        "\t<Launch.ManualLoad>False</Launch.ManualLoad>\r\n" +
            "</SimBase.Document>";
            xDoc.Save(dirInfo.FullName + "\\exe.xml");
        }
   
        /// <summary>
        /// Returns the simulator folders in which exe.xml is expected, taking the first match for
        /// each company folder and game name.
        /// </summary>
        private static List<DirectoryInfo> FindFlightSimXml()
        {
            List<DirectoryInfo> companyDirs = GetGameCompanyDirs();

            List<DirectoryInfo> areaDirs = new List<DirectoryInfo>();
            DirectoryInfo[] files;

            foreach (DirectoryInfo d in companyDirs)
            {
                foreach (string s in GAME_FOLDERS)
                {
                    files = d.GetDirectories(s);

                    if (files.Length != 0)
                        areaDirs.Add(files[0]);
                }
            }

            return areaDirs;
        
        }

        /// <summary>
        /// Looks in the roaming, common and local application-data folders for each company name,
        /// so up to 3 × 2 = 6 folders can be found. Finding none throws, and because ProcessArgs
        /// has no handler this ends an install or uninstall with the exception.
        /// </summary>
        private static List<DirectoryInfo> GetGameCompanyDirs()
        {
            List<DirectoryInfo> dirs = new List<DirectoryInfo>();
            List<Environment.SpecialFolder> spfolder = new List<Environment.SpecialFolder>();
            DirectoryInfo[] msfiles;
            DirectoryInfo folder;

            spfolder.Add(Environment.SpecialFolder.ApplicationData);
            spfolder.Add(Environment.SpecialFolder.CommonApplicationData);
            spfolder.Add(Environment.SpecialFolder.LocalApplicationData);

            foreach(Environment.SpecialFolder f in spfolder)
            {
                folder = new DirectoryInfo(Environment.GetFolderPath(f));

                foreach (string company in COMPANY_FOLDERS)
                {
                    msfiles = folder.GetDirectories(company);

                    if (msfiles.Length == 1)
                        dirs.Add(msfiles[0]);
                }
            }

            if (dirs.Count == 0)
                throw new SystemException("Cannot find Microsoft Directory in Users Application Directory, cannot update the exe.xml");

            return dirs;

        }

        /// <summary>
        /// An iterative depth-first walk using a stack, returning file paths only. A directory that
        /// cannot be read is skipped silently together with everything below it.
        /// </summary>
        public static List<string> GetFilesRecursive(string root, bool onlyDirs)
        {
            List<string> result = new List<string>();
            Stack<string> stack = new Stack<string>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                string dir = stack.Pop();
                try
                {
                    result.AddRange(Directory.GetFiles(dir, "*.*"));
                    foreach (string dn in Directory.GetDirectories(dir))
                        stack.Push(dn);
                }
                catch
                {
                }
            }
            return result;
        }

       
        /// <summary>
        /// Only devices whose vendor id is 0x06A3 are passed to BipMan, here and in
        /// Devices_OnDeviceAdded.
        /// </summary>
        private static void Devices_OnDeviceRemoved(object sender, DeviceChangeEventArgs e)
        {
            if (e.Device.Vid == 0x06A3)
            {
                BipMan.RemoveBip(e.Device);
            }
        }

        private static void Devices_OnDeviceAdded(object sender, DeviceChangeEventArgs e)
        {
            if (e.Device.Vid == 0x06A3)
            {
                BipMan.AddBip(e.Device);
            }

        }
 
	}

}
