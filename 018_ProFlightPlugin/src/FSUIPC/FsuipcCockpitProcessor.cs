/*
 * Polls the simulator through FsuipcFlightPlugin for cockpit switches, gear, parking brake, door,
 * vacuum and instrument failures. It turns each reading into SimEvent objects that carry an event
 * code and an on/off state. The constructor hands each polling method to the base processor's
 * AddProcessor. Each method then reads its value, acquires fresh events from SimEventFactory, sets
 * State to true only when the reading matches, and raises the event, so off states are reported as
 * well as on states. Bit-packed readings are decoded through private flag enums and their Check
 * helpers.
 */
namespace ProFlightPlugin.FSUIPC
{
    using System;
    using ProFlightPlugin;
    using ProFlightPlugin.FlightEvents;

    public class FsuipcCockpitProcessor : SubSystemProcessor
    {
        /// <summary>
        /// A vacuum reading counts as low only when it is strictly below this value, so a reading
        /// of exactly 1.4 is not low.
        /// </summary>
        private const double m_VacuumLowLevel = 1.4;

        /// <summary>
        /// Bit masks for the 2-byte value read in LightSwitches, one bit per light from bit 0 to
        /// bit 9, so several lights can be on at once. For example, a reading of 5 sets NAVIGATION
        /// (1) and LANDING (4).
        /// </summary>
        [Flags]
        private enum LightData : int
        {
            CABIN = 512,
            LOGO = 256,
            WING = 128,
            RECOGNITION = 64,
            INSTRUMENTS = 32,
            STROBES = 16,
            TAXI = 8,
            LANDING = 4,
            BEACON = 2,
            NAVIGATION = 1
        }

        /// <summary>
        /// Bit masks for the 1-byte value read in RadioSwitches, one bit per audio or transmit
        /// selection from bit 0 to bit 7. For example, a reading of 0x90 (144) sets COM1_TRANS
        /// (0x80) and NAV1_SOUND (0x10).
        /// </summary>
        [Flags]
        private enum RadioAudioSwitches : int
        {
            COM1_TRANS = 0x80,
            COM2_TRANS = 64,
            COM_RECIEVE_BOTH = 32,
            NAV1_SOUND = 0x10,
            NAV2_SOUND = 8,
            MARKER_SOUND = 4,
            DME_SOUND = 2,
            ADF1_SOUND = 1,
        }

        /// <summary>
        /// Only bit 0 has a name here; DoorOpen tests that bit alone and ignores the other bits of
        /// the byte.
        /// </summary>
        [Flags]
        private enum DOORS : int
        {
            MAIN_DOOR = 1,
        }

        /// <summary>
        /// Hands each polling method to the base class, in the order listed.
        /// </summary>
        public FsuipcCockpitProcessor()
        {
            AddProcessor(this.AutoPilot);
            AddProcessor(this.DoorOpen);
            AddProcessor(this.FailADF);
            AddProcessor(this.FailAltimeter);
            AddProcessor(this.FailASI);
            AddProcessor(this.FailAttitudeInd);
            AddProcessor(this.FailCOM1);
            AddProcessor(this.FailCOM2);
            AddProcessor(this.FailCompass);
            AddProcessor(this.FailElectric);
            AddProcessor(this.FailFuelInd);
            AddProcessor(this.FailHeadingInd);
            AddProcessor(this.FailNav1);
            AddProcessor(this.FailNav2);
            AddProcessor(this.FailPitot);
            AddProcessor(this.FailTransponder);
            AddProcessor(this.FailTurnCoord);
            AddProcessor(this.FailVacuum);
            AddProcessor(this.FailVSI);
            AddProcessor(this.Gear);
            AddProcessor(this.LightSwitches);
            AddProcessor(this.ParkingBrake);
            AddProcessor(this.PitotHeat);
            AddProcessor(this.PropDeIce);
            AddProcessor(this.RadioSwitches);
            AddProcessor(this.StallWarning);
            AddProcessor(this.VacuumLow);
        }

        /// <summary>
        /// Returns true only when every bit of flagConst is also set in flagVar. With the
        /// single-bit constants used here this is a plain bit test: (5 &amp; 4) == 4 is true, while
        /// (5 &amp; 2) == 2 is false.
        /// </summary>
        private bool CheckLightSwitches(LightData flagVar, LightData flagConst)
        {
            return ((flagVar & flagConst) == flagConst);
        }

        /// <summary>
        /// The same all-bits test as CheckLightSwitches, for the radio flag type.
        /// </summary>
        private bool CheckRadioAudioSwitches(RadioAudioSwitches flagVar, RadioAudioSwitches flagConst)
        {
            return ((flagVar & flagConst) == flagConst);
        }

        /// <summary>
        /// Reads the light switch word once and produces one event per LightData member. Each event
        /// gets its code before any test runs, and State is only ever set to true here, so a clear
        /// bit leaves State as it came from the factory and the light is still raised in that
        /// state.
        /// </summary>
        public void LightSwitches()
        {
            int returnValue = FsuipcFlightPlugin.Instance().GetValue(3340, 2);
            // The cast keeps any bits above 512 as well; no check below matches them, so they are
            // ignored.
            LightData lightData = (LightData)returnValue;
            SimEvent navEvent = SimEventFactory.Instance.AquireSimEvent();
            SimEvent beaconEvent = SimEventFactory.Instance.AquireSimEvent();
            SimEvent landingEvent = SimEventFactory.Instance.AquireSimEvent();
            SimEvent taxiEvent = SimEventFactory.Instance.AquireSimEvent();
            SimEvent strobeEvent = SimEventFactory.Instance.AquireSimEvent();
            SimEvent instEvent = SimEventFactory.Instance.AquireSimEvent();
            SimEvent recEvent = SimEventFactory.Instance.AquireSimEvent();
            SimEvent wingEvent = SimEventFactory.Instance.AquireSimEvent();
            SimEvent logoEvent = SimEventFactory.Instance.AquireSimEvent();
            SimEvent cabinEvent = SimEventFactory.Instance.AquireSimEvent();
            
            navEvent.Code = EventCode.NavigationLights;
            beaconEvent.Code = EventCode.BeaconLights;
            landingEvent.Code = EventCode.LandingLights;
            taxiEvent.Code = EventCode.TaxiLights;
            strobeEvent.Code = EventCode.StrobeLights;
            instEvent.Code = EventCode.InstrumentLights;
            recEvent.Code = EventCode.RecognitionLights;
            wingEvent.Code = EventCode.WingLights;
            logoEvent.Code = EventCode.LogoLights;
            cabinEvent.Code = EventCode.CabinLights;

            if (CheckLightSwitches(lightData, LightData.NAVIGATION))
            {
                navEvent.State = true;
            }

            if (CheckLightSwitches(lightData, LightData.BEACON))
            {
                beaconEvent.State = true;
            }

            if (CheckLightSwitches(lightData, LightData.LANDING))
            {
                landingEvent.State = true;
            }

            if (CheckLightSwitches(lightData, LightData.TAXI))
            {
                taxiEvent.State = true;
            }

            if (CheckLightSwitches(lightData, LightData.STROBES))
            {
                strobeEvent.State = true;
            }

            if (CheckLightSwitches(lightData, LightData.INSTRUMENTS))
            {
                instEvent.State = true;
            }

            if (CheckLightSwitches(lightData, LightData.RECOGNITION))
            {
                recEvent.State = true;
            }

            if (CheckLightSwitches(lightData, LightData.WING))
            {
                wingEvent.State = true;
            }

            if (CheckLightSwitches(lightData, LightData.LOGO))
            {
                logoEvent.State = true;
            }

            if (CheckLightSwitches(lightData, LightData.CABIN))
            {
                cabinEvent.State = true;
            }

            // All ten events are raised on every call, whether or not their bit was set, so
            // switching a light off is passed on too.
            navEvent.RaiseEvent();
            beaconEvent.RaiseEvent();
            landingEvent.RaiseEvent();
            taxiEvent.RaiseEvent();
            strobeEvent.RaiseEvent();
            logoEvent.RaiseEvent();
            instEvent.RaiseEvent();
            recEvent.RaiseEvent();
            wingEvent.RaiseEvent();
            cabinEvent.RaiseEvent();
        }

        /// <summary>
        /// Decodes the 1-byte audio panel value into eight events, then chooses between Nav and Gps
        /// from a separate 4-byte value, and raises all ten through the base RaiseEvent.
        /// </summary>
        public void RadioSwitches()
        {
            int returnValue = FsuipcFlightPlugin.Instance().GetValue(12578, 1);
            RadioAudioSwitches switches = (RadioAudioSwitches)returnValue;
            SimEvent com1Event = SimEventFactory.Instance.AquireSimEvent();
            SimEvent com2Event = SimEventFactory.Instance.AquireSimEvent();
            SimEvent recBothEvent = SimEventFactory.Instance.AquireSimEvent();
            SimEvent nav1Event = SimEventFactory.Instance.AquireSimEvent();
            SimEvent nav2Event = SimEventFactory.Instance.AquireSimEvent();
            SimEvent dmeEvent = SimEventFactory.Instance.AquireSimEvent();
            SimEvent adfEvent = SimEventFactory.Instance.AquireSimEvent();
            SimEvent markerEvent = SimEventFactory.Instance.AquireSimEvent();

            com1Event.Code = EventCode.Com1;
            com2Event.Code = EventCode.Com2;
            recBothEvent.Code = EventCode.ComBoth;
            nav1Event.Code = EventCode.Nav1;
            nav2Event.Code = EventCode.Nav2;
            dmeEvent.Code = EventCode.Dme;
            adfEvent.Code = EventCode.Adf1;
            markerEvent.Code = EventCode.Marker;

            if (CheckRadioAudioSwitches(switches, RadioAudioSwitches.ADF1_SOUND))
            {
                adfEvent.State = true;
            }

            if (CheckRadioAudioSwitches(switches, RadioAudioSwitches.COM_RECIEVE_BOTH))
            {
                recBothEvent.State = true;
            }

            if (CheckRadioAudioSwitches(switches, RadioAudioSwitches.COM1_TRANS))
            {
                com1Event.State = true;
            }

            if (CheckRadioAudioSwitches(switches, RadioAudioSwitches.COM2_TRANS))
            {
                com2Event.State = true;
            }

            if (CheckRadioAudioSwitches(switches, RadioAudioSwitches.DME_SOUND))
            {
                dmeEvent.State = true;
            }

            if (CheckRadioAudioSwitches(switches, RadioAudioSwitches.MARKER_SOUND))
            {
                markerEvent.State = true;
            }

            if (CheckRadioAudioSwitches(switches, RadioAudioSwitches.NAV1_SOUND))
            {
                nav1Event.State = true;
            }

            if (CheckRadioAudioSwitches(switches, RadioAudioSwitches.NAV2_SOUND))
            {
                nav2Event.State = true;
            }

            SimEvent navEvent = SimEventFactory.Instance.AquireSimEvent();
            SimEvent gpsEvent = SimEventFactory.Instance.AquireSimEvent();
            navEvent.Code = EventCode.Nav;
            gpsEvent.Code = EventCode.Gps;

            // Exactly one of navEvent and gpsEvent becomes true: zero selects Nav, and any other
            // value, negatives included, selects Gps.
            int value = FsuipcFlightPlugin.Instance().GetValue(4908, 4);
            if (value == 0)
            {
                navEvent.State = true;
            }
            else
            {
                gpsEvent.State = true;
            }

            // Every event is raised on each pass, so a switch that was turned off is passed on
            // with State false instead of being skipped.
            RaiseEvent(adfEvent);
            RaiseEvent(recBothEvent);
            RaiseEvent(com1Event);
            RaiseEvent(com2Event);
            RaiseEvent(dmeEvent);
            RaiseEvent(markerEvent);
            RaiseEvent(navEvent);
            RaiseEvent(gpsEvent);
            RaiseEvent(nav1Event);
            RaiseEvent(nav2Event);
        }

        /// <summary>
        /// Classifies the gear from three 4-byte readings. If all three are 0 it sets GearUp, if
        /// all three are 16383 it sets GearDown, and if they disagree it sets GearTransit. If all
        /// three agree on some other value, such as 8000, none of the events is set and all three
        /// are raised as false.
        /// </summary>
        public void Gear()
        {
            SimEvent gearUpEvent = SimEventFactory.Instance.AquireSimEvent();
            SimEvent gearDownEvent = SimEventFactory.Instance.AquireSimEvent();
            SimEvent gearTransitEvent = SimEventFactory.Instance.AquireSimEvent();
            gearUpEvent.Code = EventCode.GearUp;
            gearDownEvent.Code = EventCode.GearDown;
            gearTransitEvent.Code = EventCode.GearTransit;

            FsuipcFlightPlugin.Instance().GetValue(3048, 4);
            int hasCGear = FsuipcFlightPlugin.Instance().GetValue(3052, 4);
            int hasLGear = FsuipcFlightPlugin.Instance().GetValue(3060, 4);
            int hasRGear = FsuipcFlightPlugin.Instance().GetValue(3056, 4);

            // For example, the readings 16383, 0 and 16383 do not all match, so only
            // gearTransitEvent is set to true.
            if (hasCGear == hasLGear && hasLGear == hasRGear)
            {
                if (hasCGear == 0)
                {
                    gearUpEvent.State = true;
                }

                if (hasCGear == 16383)
                {
                    gearDownEvent.State = true;
                }
            }
            else
            {
                gearTransitEvent.State = true;
            }

            RaiseEvent(gearUpEvent);
            RaiseEvent(gearDownEvent);
            RaiseEvent(gearTransitEvent);
        }

        /// <summary>
        /// Shared helper for the single-value checks. It reads size bytes at the offset held in
        /// code, and maps a reading of 1 to State true and a reading of 0 to State false, setting
        /// the given event code in both cases. Any other reading leaves the event's Code and State
        /// as they came from the factory, so callers cannot assume that simEvent was applied.
        /// </summary>
        private SimEvent BasicEventChecker(FSUIPCCode code, int size, EventCode simEvent)
        {
            SimEvent event1 = SimEventFactory.Instance.AquireSimEvent();
            int returnValue = FsuipcFlightPlugin.Instance().GetValue((int)code, size);
            if (returnValue == 1)
            {
                event1.State = true;
                event1.Code = simEvent;
            }
                
            if (returnValue == 0)
            {
                event1.Code = simEvent;
            }

            return event1;
        }

        /// <summary>
        /// Each Fail method polls a 1-byte failure flag through BasicEventChecker and raises the
        /// result: the event is reported true while the reading is 1 and false while it is 0.
        /// </summary>
        public void FailElectric()
        {
            RaiseEvent(BasicEventChecker(FSUIPCCode.FAIL_ELECTRIC, 1, EventCode.FailElectric));
        }

        public void FailADF()
        {
            RaiseEvent(BasicEventChecker(FSUIPCCode.FAIL_ADF, 1, EventCode.FailAdf));
        }

        public void FailAltimeter()
        {
            RaiseEvent(BasicEventChecker(FSUIPCCode.FAIL_ALTIMETER, 1, EventCode.FailAltimeter));
        }
        
        public void FailASI()
        {
            RaiseEvent(BasicEventChecker(FSUIPCCode.FAIL_ASI, 1, EventCode.FailAsi));
        }

        public void FailAttitudeInd()
        {
            RaiseEvent(BasicEventChecker(FSUIPCCode.FAIL_ATTITUDE_INDICATOR, 1, EventCode.FailAttitude));
        }

        public void FailCOM1()
        {
            RaiseEvent(BasicEventChecker(FSUIPCCode.FAIL_COMM1, 1, EventCode.FailCom1Radio));
        }

        public void FailCOM2()
        {
            RaiseEvent(BasicEventChecker(FSUIPCCode.FAIL_COMM2, 1, EventCode.FailCom2Radio));
        }
        
        public void FailCompass()
        {
            RaiseEvent(BasicEventChecker(FSUIPCCode.FAIL_COMPASS, 1, EventCode.FailCompass));
        }

        public void FailFuelInd()
        {
            RaiseEvent(BasicEventChecker(FSUIPCCode.FAIL_FUEL_INDICATOR, 1, EventCode.FailFuelIndicators));
        }

        public void FailHeadingInd()
        {
            RaiseEvent(BasicEventChecker(FSUIPCCode.FAIL_HEADING_INDICATOR, 1, EventCode.FailHeadingIndicator));
        }

        public void FailNav1()
        {
            RaiseEvent(BasicEventChecker(FSUIPCCode.FAIL_NAV1, 1, EventCode.FailNav1));
        }

        public void FailNav2()
        {
            RaiseEvent(BasicEventChecker(FSUIPCCode.FAIL_NAV2, 1, EventCode.FailNav2));
        }

        public void FailPitot()
        {
            RaiseEvent(BasicEventChecker(FSUIPCCode.FAIL_PITOT, 1, EventCode.FailPitot));
        }

        public void FailTransponder()
        {
            RaiseEvent(BasicEventChecker(FSUIPCCode.FAIL_TRANSPONDER, 1, EventCode.FailTransponder));
        }

        public void FailTurnCoord()
        {
            RaiseEvent(BasicEventChecker(FSUIPCCode.FAIL_TURN_COORDINATOR, 1, EventCode.FailTurnCoordinator));
        }

        public void FailVacuum()
        {
            RaiseEvent(BasicEventChecker(FSUIPCCode.FAIL_VACUUM, 1, EventCode.FailVacuum));
        }

        public void FailVSI()
        {
            RaiseEvent(BasicEventChecker(FSUIPCCode.FAIL_VSI, 1, EventCode.FailVsi));
        }

        /// <summary>
        /// Reads a 2-byte value, and only an exact 1 counts as on, so any other nonzero value does
        /// not set the event to true.
        /// </summary>
        public void PitotHeat()
        {
            RaiseEvent(BasicEventChecker(FSUIPCCode.PITOT_HEAT, 2, EventCode.PitotHeat));
        }

        /// <summary>
        /// Reads a 4-byte value and uses the same exact 0 and 1 mapping.
        /// </summary>
        public void AutoPilot()
        {
            RaiseEvent(BasicEventChecker(FSUIPCCode.AUTOPILOT_MASTER_SWITCH, 4, EventCode.MasterAutopilot));
        }

        /// <summary>
        /// Raises the same LandingLights code that LightSwitches derives from bit 2 of the light
        /// word, but here it comes from its own reading through BasicEventChecker.
        /// </summary>
        public void LandingLights()
        {
            RaiseEvent(BasicEventChecker(FSUIPCCode.LANDING_LIGHTS, 1, EventCode.LandingLights));
        }

        public void StallWarning()
        {
            RaiseEvent(BasicEventChecker(FSUIPCCode.STALL_WARNING, 1, EventCode.StallWarning));
        }

        public void PropDeIce()
        {
            RaiseEvent(BasicEventChecker(FSUIPCCode.PROP_DE_ICE, 1, EventCode.PropDeice));
        }

        /// <summary>
        /// Reads an 8-byte floating-point value and raises VacuumLow as true while the value is
        /// below m_VacuumLowLevel. For example, 1.2 gives true, while 1.4 or 2.0 gives false.
        /// </summary>
        public void VacuumLow()
        {
            SimEvent event1 = SimEventFactory.Instance.AquireSimEvent();
            event1.Code = EventCode.VacuumLow;
            double vacuum = FsuipcFlightPlugin.Instance().GetDouble(2840, 8);
            if (vacuum < m_VacuumLowLevel)
            {
                event1.State = true;
            }

            RaiseEvent(event1);
        }

        /// <summary>
        /// Raises DoorOpenWarning as true when bit 0 of the 1-byte door value is set. For example,
        /// readings of 1 or 3 give true and a reading of 2 gives false.
        /// </summary>
        public void DoorOpen()
        {
            SimEvent event1 = SimEventFactory.Instance.AquireSimEvent();
            event1.Code = EventCode.DoorOpenWarning;
            DOORS doors = (DOORS)FsuipcFlightPlugin.Instance().GetValue(13159, 1);
            if (1 == (1 & (int)doors))
            {
                event1.State = true;
            }

            RaiseEvent(event1);

        }

        /// <summary>
        /// Only the readings 0 and 32767 produce an event, as false and true respectively. Any
        /// value in between raises nothing at all for that pass.
        /// </summary>
        public void ParkingBrake()
        {
            SimEvent event1 = SimEventFactory.Instance.AquireSimEvent();
            event1.Code = EventCode.ParkingBrake;
            int value = FsuipcFlightPlugin.Instance().GetValue(3016, 2);
            if (value == 0)
            {
                RaiseEvent(event1);
            }

            if (32767 == value)
            {
                event1.State = true;
                RaiseEvent(event1);
            }
        }
    }
}
