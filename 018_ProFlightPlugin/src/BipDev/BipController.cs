/*
 * Drives the lenses of one BIP panel from simulator events. The constructor builds a map from each
 * event code to the lenses that show it, then requests an event refresh. HandleEvent writes lens
 * colours into one shared packet buffer and sends it. Electrical failure and disconnection have
 * their own handlers, which blank the panel. While a failure lasts, HandleEvent updates the buffer
 * without sending it.
 */
using ProFlightPlugin.FlightEvents;
using System.Collections.Generic;
using Zalvazo.Devices;
using BIP;

namespace ProFlightPlugin.BipDev {
    class BipController : EventFilter {

        public BipDevice Device { get { return m_Bip; } }

        BipDevice m_Bip;
        BipManager m_BipMan;
        /// <summary>
        /// Shared by every handler, this buffer holds the panel's remembered lens colours.
        /// </summary>
        byte[] m_packet;
        Dictionary<EventCode, List<BipLensData>> m_LegendLayout;
        int m_Brightness;
        bool m_Disconnected = false;
        bool m_ElectricalFailure;

        public BipController(BipDevice bip, BipProgramming prog, BipManager bipMan) {
            EventLogger.Instance().Write("Found New Bip");
            m_BipMan = bipMan;
            m_Bip = bip;
            m_packet = BipDevice.CreateColourDataPacket();

            RegisterFnForEvent(EventCode.FailElectric, ElectricalFailure);
            RegisterFnForEvent(EventCode.Disconnected, Disconnected);

            m_LegendLayout = new Dictionary<EventCode, List<BipLensData>>();

            LoadProgramming(prog);

            EventProcessor.Instance().RefreshEvents();
        }

        /// <summary>
        /// Every lens is passed to the master-light setup, but only programmed lenses whose id
        /// resolves to a code other than NoEvent enter the layout; several lenses on one code share
        /// a list.
        /// </summary>
        private void LoadProgramming(BipProgramming prog) {
            m_Brightness = prog.Brightness;
            m_Bip.SendLedBrightness(m_Brightness);
            foreach (LenseData ld in prog.LenseProgramming.Values) {
                BipLensData bld = new BipLensData(ld.Assignment, ld.Colour);
                EventCode code = EventCode.NoEvent;
                m_BipMan.EventDictionary.TryGetValue(ld.Id, out code);
                BipEventProcessor.Instance().ConfigureMasterLights(ld, code);
                if (ld.IsProgrammed && EventCode.NoEvent != code) {
                    List<BipLensData> list;
                    if (m_LegendLayout.TryGetValue(code, out list))
                        list.Add(bld);
                    else {
                        list = new List<BipLensData>();
                        list.Add(bld);
                        m_LegendLayout.Add(code, list);
                    }
                }
            }
        }

        private void ElectricalFailure(SimEvent e) {
            // While the failure lasts a blank packet is sent; otherwise the last lit packet is
            // resent, so lenses come back when power returns.
            byte[] packet = m_packet;
            if (e.State) {
                packet = BipDevice.CreateColourDataPacket();
                for (int i = 0; i < 24; ++i) {
                    BipDevice.SetLedColourData(packet, i, BipDevice.LensColour.Off);
                }
            }
            m_ElectricalFailure = e.State;
            m_Bip.SendColourData(packet);
        }

        private void Disconnected(SimEvent e) {
            if (e.Code == EventCode.Disconnected) {
                // A change from disconnected to connected triggers a refresh.
                if (m_Disconnected && !e.State) {
                    EventProcessor.Instance().RefreshEvents();
                }
                else if (!m_Disconnected && e.State) {
                    // This blanks the shared buffer itself, so lenses stay off until HandleEvent
                    // sets them again. A repeated disconnect event does nothing here because
                    // m_Disconnected is already true.
                    for (int i = 0; i < 24; ++i) {
                        BipDevice.SetLedColourData(m_packet, i, BipDevice.LensColour.Off);
                    }
                    m_Bip.SendColourData(m_packet);
                }
                m_Disconnected = e.State;
            }
        }

        /// <summary>
        /// Example: for a code laid out at positions 3 and 7, both are set to their programmed
        /// colours when State is true and both to Off when it is false. Codes with no layout entry
        /// still reach CheckMaster and still trigger a send.
        /// </summary>
        public override void HandleEvent(SimEvent e) {
            List<BipLensData> list;
            if (m_LegendLayout.TryGetValue(e.Code, out list)) {
                foreach (BipLensData bld in list) {
                    if(e.State)
                        BipDevice.SetLedColourData(m_packet, bld.Pos, bld.Colour);
                    else
                        BipDevice.SetLedColourData(m_packet, bld.Pos, BipDevice.LensColour.Off);
                }
            }
            BipEventProcessor.Instance().CheckMaster(e);
            // During a failure the change stays in the buffer, and ElectricalFailure sends it once
            // the failure clears.
            if (!m_ElectricalFailure)
                m_Bip.SendColourData(m_packet);
        }

        /// <summary>
        /// Sends even during a failure or disconnection, since neither flag is checked.
        /// </summary>
        internal void TurnOff() {
            for (int i = 0; i < 24; ++i) {
                BipDevice.SetLedColourData(m_packet, i, BipDevice.LensColour.Off);
            }
            m_Bip.SendColourData(m_packet);
        }

    }
}
