using System;
using System.Collections.Generic;
using System.IO;
using BIP;
using ProFlightPlugin.FlightEvents;
using Zalvazo.Devices;

namespace ProFlightPlugin.BipDev {
    /// <summary>
    /// Keeps one controller per BIP panel plugged in. Every panel gets the programming of
    /// BipProgramming.txt beside the program, whose lens ids are EventCode names.
    /// </summary>
    class BipManager {

        const short BipPid = 0x0B4E;

        List<BipController> m_Controllers = new List<BipController>();

        public BipManager() {
            EventDictionary = new Dictionary<string, EventCode>();
            foreach (EventCode code in Enum.GetValues(typeof(EventCode))) {
                EventDictionary[code.ToString()] = code;
            }
        }

        /// <summary>
        /// Lens ids to the events they show.
        /// </summary>
        public Dictionary<string, EventCode> EventDictionary { get; private set; }

        /// <summary>
        /// Devices that are not BIP panels are ignored.
        /// </summary>
        public void AddBip(Device device) {
            if (device.Pid != BipPid)
                return;
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BipProgramming.txt");
            BipController controller = new BipController(new BipDevice(device), BipProgramming.Load(path), this);
            lock (m_Controllers)
                m_Controllers.Add(controller);
        }

        public void RemoveBip(Device device) {
            lock (m_Controllers) {
                foreach (BipController controller in m_Controllers) {
                    if (controller.Device.Device.LinkName == device.LinkName) {
                        EventLogger.Instance().Write("Bip removed");
                        controller.Unsubscribe();
                        m_Controllers.Remove(controller);
                        return;
                    }
                }
            }
        }

        public void TurnAllLightsOff() {
            lock (m_Controllers) {
                foreach (BipController controller in m_Controllers) {
                    controller.TurnOff();
                }
            }
        }
    }
}
