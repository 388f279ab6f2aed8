/*
 * Drives the master caution and master warning lights from other events. ConfigureMasterLights
 * sorts event codes into a warning list for a red lens or a caution list for an amber lens.
 * CheckMaster then takes each incoming event and tracks which listed codes are currently on. It
 * raises a MasterCaution or MasterWarning event that is on while any of its codes is on. Codes
 * must be registered before their events arrive, because unlisted codes are ignored, and one
 * shared instance comes from Instance().
 */
namespace ProFlightPlugin.BipDev
{
    using System;
    using System.Collections.Generic;
    using ProFlightPlugin.FlightEvents;
    using SimEventFactory = ProFlightPlugin.FlightEvents.SimEventFactory;

    internal class BipEventProcessor : ISubSystemProcessor
    {
        private static BipEventProcessor m_Instance;
        private List<EventCode> m_ActiveCautionList;
        private List<EventCode> m_ActiveWarningList;
        private List<EventCode> m_MasterCautionList;
        private List<EventCode> m_MasterWarningList;

        private BipEventProcessor()
        {
            this.m_MasterWarningList = new List<EventCode>();
            this.m_MasterCautionList = new List<EventCode>();
            this.m_ActiveWarningList = new List<EventCode>();
            this.m_ActiveCautionList = new List<EventCode>();
        }

        public void CheckMaster(SimEvent e)
        {
            // Master events are skipped, so a raised MasterCaution or MasterWarning is never
            // counted as one of its own causes.
            if ((EventCode.MasterWarning != e.Code) && (EventCode.MasterCaution != e.Code))
            {
                this.CheckDict(EventCode.MasterCaution, e, this.m_MasterCautionList, this.m_ActiveCautionList);
                this.CheckDict(EventCode.MasterWarning, e, this.m_MasterWarningList, this.m_ActiveWarningList);
            }
        }

        /// <summary>
        /// Example: FuelLow is in the caution list and turns on, so it joins activeList, is logged
        /// once and MasterCaution is raised on. A repeat of on neither re-adds nor re-logs it. When
        /// FuelLow turns off it leaves the list, and if the list is now empty MasterCaution is
        /// raised with State not set here.
        /// </summary>
        private void CheckDict(EventCode eCode, SimEvent e, List<EventCode> masterList, List<EventCode> activeList)
        {
            if (masterList.Contains(e.Code))
            {
                SimEvent event2 = SimEventFactory.Instance.AquireSimEvent();
                event2.Code = eCode;
                if (e.State)
                {
                    if (!activeList.Contains(e.Code))
                    {
                        activeList.Add(e.Code);
                        EventLogger.Instance().Write(eCode + " raised because of " + e.Code);
                    }
                }
                else if (activeList.Contains(e.Code))
                {
                    activeList.Remove(e.Code);
                }
                if (activeList.Count != 0)
                {
                    event2.State = true;
                }
                event2.RaiseEvent();
            }
        }

        public void ConfigureMasterLights(BIP.LenseData data, EventCode eCode)
        {
            if ((Zalvazo.Devices.BipDevice.LensColour.RED == data.Colour) && !this.m_MasterWarningList.Contains(eCode))
            {
                this.m_MasterWarningList.Add(eCode);
            }
            if ((Zalvazo.Devices.BipDevice.LensColour.AMBER == data.Colour) && !this.m_MasterCautionList.Contains(eCode))
            {
                this.m_MasterCautionList.Add(eCode);
            }
        }

        public static BipEventProcessor Instance()
        {
            if (m_Instance == null)
            {
                m_Instance = new BipEventProcessor();
            }
            return m_Instance;
        }
    }
}
