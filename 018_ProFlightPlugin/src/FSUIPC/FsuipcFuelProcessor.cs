/*
 * Reads fuel values through the FSUIPC plugin and raises fuel events. The constructor registers
 * four checks with the base processor. Each check reads raw integers, turns them into percentages
 * and passes them to LowFuel. LowFuel raises the event on below 10 percent and leaves it as
 * acquired otherwise. A tank check is skipped when the tank's paired reading is zero.
 */
namespace ProFlightPlugin.FSUIPC
{
    using ProFlightPlugin.FlightEvents;
    using System;

    internal class FsuipcFuelProcessor : SubSystemProcessor
    {
        /// <summary>
        /// Divisor that turns a raw level into a fraction: a raw 8388608 gives 1.0, which
        /// CheckFuelLevel multiplies to 100 percent.
        /// </summary>
        private const float m_PercentConvertor = 8388608f;

        internal FsuipcFuelProcessor()
        {
            AddProcessor(new EventCheckerDelegate(FuelCrossFeed));
            AddProcessor(new EventCheckerDelegate(TotalFuelLevel));
            AddProcessor(new EventCheckerDelegate(CentreFuelLevel));
            AddProcessor(new EventCheckerDelegate(WingFuelLevel));
        }

        private void CentreFuelLevel()
        {
            if (FsuipcFlightPlugin.Instance().GetValue(2936, 4) != 0)
                CheckFuelLevel(FSUIPCCode.FUEL_CENTRE_LEVEL, EventCode.CenterFuelLow);
        }

        /// <summary>
        /// Returns the fraction rather than the percentage, so WingFuelLevel can weight it.
        /// Example: a raw 419430 gives about 0.05, which is 5 percent, so the event is raised on.
        /// </summary>
        private float CheckFuelLevel(FSUIPCCode fCode, EventCode eCode)
        {
            float num = (float)FsuipcFlightPlugin.Instance().GetValue((int)fCode, 4) / m_PercentConvertor;
            LowFuel(eCode, num * 100f);
            return num;
        }

        private void FuelCrossFeed()
        {
            SimEvent simEvent = SimEventFactory.Instance.AquireSimEvent();
            simEvent.Code = EventCode.FuelCrossFeed;

            int value = FsuipcFlightPlugin.Instance().GetValue(13343, 1);
            // Only readings 2 and 3 turn the cross-feed event on; any other value raises it with
            // State left as acquired.
            if (value == 2 || value == 3)
                simEvent.State = true;
            RaiseEvent(simEvent);
        }

        private void LowFuel(EventCode code, float percent)
        {
            SimEvent simEvent = SimEventFactory.Instance.AquireSimEvent();
            simEvent.Code = code;
            if ((double)percent < 10.0)
                simEvent.State = true;
            RaiseEvent(simEvent);
        }

        private void TotalFuelLevel()
        {
            int value1 = FsuipcFlightPlugin.Instance().GetValue(4672, 4);
            int value2 = FsuipcFlightPlugin.Instance().GetValue(4708, 4);
            // A zero divisor reading skips the check, so no division by zero happens.
            if (value1 == 0)
                return;
            LowFuel(EventCode.FuelLow, (float)value2 / (float)value1 * 100f);
        }

        /// <summary>
        /// For each side, every tank with a nonzero paired reading is checked on its own. The side
        /// level is then the reading-weighted average of those tank fractions. Example: readings
        /// 100 and 300 with fractions 0.05 and 0.2 give (int)65 over 400, which is 16.25 percent,
        /// so the side event stays off. The weighted sum is truncated to an integer before
        /// dividing.
        /// </summary>
        private void WingFuelLevel()
        {
            float num1 = 0.0f;
            float num2 = 0.0f;
            float num3 = 0.0f;
            int value1 = FsuipcFlightPlugin.Instance().GetValue(2944, 4);
            int value2 = FsuipcFlightPlugin.Instance().GetValue(2952, 4);
            int value3 = FsuipcFlightPlugin.Instance().GetValue(2960, 4);
            if (value1 != 0)
                num1 = CheckFuelLevel(FSUIPCCode.FUEL_LEFT_MAIN_LEVEL, EventCode.LeftMainFuelLow);
            if (value2 != 0)
                num2 = CheckFuelLevel(FSUIPCCode.FUEL_LEFT_AUX_LEVEL, EventCode.LeftAuxFuelLow);
            if (value3 != 0)
                num3 = CheckFuelLevel(FSUIPCCode.FUEL_LEFT_TIP_LEVEL, EventCode.LeftTipFuelLow);
            int num4 = value1 + value2 + value3;
            int num5 = (int)(value1 * num1 + value2 * num2 + value3 * num3);
            if (num4 != 0)
                LowFuel(EventCode.LeftFuelLow, (float)num5 / (float)num4 * 100f);
            float num6 = 0.0f;
            float num7 = 0.0f;
            float num8 = 0.0f;
            int value4 = FsuipcFlightPlugin.Instance().GetValue(2968, 4);
            int value5 = FsuipcFlightPlugin.Instance().GetValue(2976, 4);
            int value6 = FsuipcFlightPlugin.Instance().GetValue(2984, 4);
            if (value4 != 0)
                num6 = CheckFuelLevel(FSUIPCCode.FUEL_RIGHT_MAIN_LEVEL, EventCode.RightMainFuelLow);
            if (value5 != 0)
                num7 = CheckFuelLevel(FSUIPCCode.FUEL_RIGHT_AUX_LEVEL, EventCode.RightAuxFuelLow);
            if (value6 != 0)
                num8 = CheckFuelLevel(FSUIPCCode.FUEL_RIGHT_TIP_LEVEL, EventCode.RightTipFuelLow);
            int num9 = value4 + value5 + value6;
            int num10 = (int)(value4 * num6 + value5 * num7 + value6 * num8);
            if (num9 == 0)
                return;
            LowFuel(EventCode.RightFuelLow, (float)num10 / (float)num9 * 100f);
        }

        [Flags]
        private enum FuelTankSelector
        {
            None = 0,
            All = 1,
            Left = 2,
            Right = 3
        }
    }
}
