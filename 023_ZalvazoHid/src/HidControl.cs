/*
 * Turns one HID button or value capability into a control that tracks its current value and raises
 * ValueChanged when that value meaningfully changes. The constructors copy usage, range and null
 * support from the caps structs, and the axis path also derives a native bit resolution and a
 * jitter threshold. Each write to Value goes through hat-switch remapping, latch toggling, range
 * and null checks, resolution scaling and jitter filtering before the event fires, and the first
 * change on a new axis is absorbed silently. A single static flag turns jitter filtering on or off
 * for every control at once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Zalvazo.Devices
{
    [CLSCompliant(false)]
    public class HidControl
    {
        /// <summary>
        /// Static, so setting AntiJitterActivated changes DeJitterValue's behaviour for all
        /// controls, including those already created.
        /// </summary>
        private static bool aja = true;      //jitter control
        public static bool AntiJitterActivated { get { return aja; } set { aja = value; } }

        private uint iId;               //our id
        private ushort iUsagePage;      //hid's usage page
        private ushort iUsage;          //hid's usage
        private int iValue;             //hid's current value
        private int iMinVal;            //hid's minimum value
        private int iMaxVal;            //hid's maximum value
        private byte bHasNull;          //hid has null value
        private Resolution rNativeRes;  //hid's native resolution
        private Resolution rReportRes;  //resolution of reporting
        /// <summary>
        /// Only InitializeAxis sets this. While it is true, the first accepted change is stored but
        /// its event is swallowed; button controls start with it false.
        /// </summary>
        private bool bAxisInitalizing;  //axis is being initilized: supress updates
        private bool bLatchable;        //US0451 v0.8 support
        private bool bLatched;          //US0451 v0.8 support
        /// <summary>
        /// A change is reported only once same-direction movement adds up to more than
        /// iJitterFactor; iJitterCurrent holds the unreported tally.
        /// </summary>
        private int iJitterFactor;      //how much jitter we think this control has
        private int iJitterCurrent;     //current jitter tally
        private HidDeviceReader m_parentReader; //parent hid reader
        /// <summary>
        /// Starts true so the first full press of a latched button toggles; it is cleared after a
        /// toggle and set again once the value drops below the maximum.
        /// </summary>
        private bool latchedButtonReleased; //US0451 v0.8

        #region buttons
        /// <summary>
        /// Construct a new Control based on Button data
        /// </summary>
        public HidControl(uint id, ushort usage, HidApiDeclarations.HIDP_BUTTON_CAPS buttonCaps, HidDeviceReader parent)
        {
            // Buttons keep iMinVal at 0, so the range is 0..1 at one-bit resolution. Only buttons
            // are latchable.
            buttonCaps_ = buttonCaps;
            iId = id;
            iUsage = usage;
            iUsagePage = buttonCaps_.UsagePage;
            iMaxVal = 1;
            rNativeRes = Resolution.Bits1;
            rReportRes = rNativeRes;
            bLatchable = true;
            latchedButtonReleased = true;
            m_parentReader = parent;
        }
        #endregion
        #region axis
        /// <summary>
        /// Construct a new Control based on axis data
        /// </summary>
        /// <param name="jitterFactor">how magnotude of jitter for axis</param>
        public HidControl(uint id, HidApiDeclarations.HIDP_VALUE_CAPS valueCaps, int jitterFactor, HidDeviceReader parent)
        {
            InitializeAxis(id, valueCaps);
            iJitterFactor = jitterFactor;
            m_parentReader = parent;
        }
        /// <summary>
        /// Construct as HidControl from CAPS data
        /// </summary>
        public HidControl(uint id, HidApiDeclarations.HIDP_VALUE_CAPS valueCaps, HidDeviceReader parent)
        {
            InitializeAxis(id, valueCaps);
            // Integer arithmetic: a range of 0..1023 gives 3069 / 100 = 30, while any span of 33
            // or less gives 0, which turns jitter filtering off for that axis.
            iJitterFactor = 3 * (iMaxVal - iMinVal) / 100; //default jitter to 3% of total range
            m_parentReader = parent;
        }

        //work common to all
        private void InitializeAxis(uint Id, HidApiDeclarations.HIDP_VALUE_CAPS ValueCaps)
        {
            valueCaps_ = ValueCaps;
            iId = Id;
            // Reads through the NotRange view, so for a range entry this yields UsageMin, since
            // both share offset 0.
            iUsage = valueCaps_.Union.NotRange.Usage;
            iUsagePage = valueCaps_.UsagePage;
            iMinVal = valueCaps_.LogicalMin;
            bHasNull = valueCaps_.HasNull;
            bAxisInitalizing = true;

            //big axis (hack?)
            if (valueCaps_.LogicalMax < valueCaps_.LogicalMin)
            {
                iMaxVal = 1;
                for (int i = valueCaps_.BitSize; i > 0; i--)
                    iMaxVal *= 2;
                iMaxVal--;
            }
            else
                iMaxVal = valueCaps_.LogicalMax;

            //native resolution
            int diff = iMaxVal - iMinVal;
            // Each Resolution member numbered n tests bit n-1 of the span, and the highest member
            // whose bit is set wins. For example, with a span of 1023, a member numbered 10 tests
            // 512, which is set. rNativeRes starts from the enum's zero value.
            foreach (Resolution res in Enum.GetValues(typeof(Resolution)))
            {
                int test = 1;
                test <<= (int)res - 1;
                if ((test & diff) > 0)
                    if ((int)res > (int)rNativeRes)
                        rNativeRes = res;
            }

            // Hats start at 1 so the shifted centre value 0 counts as a change on the first
            // report.
            if (iUsage == (int)Usages.Hat)
                iValue = 1;
            // Reporting starts at native resolution, so ApplyResolutionModifyer is a no-op until
            // ReportResolution is changed.
            rReportRes = rNativeRes;
        }
        #endregion

        #region HidValueCaps
        /// <summary>
        /// Holds the caps passed to the axis constructor; the field initializer runs before the
        /// constructor body, so InitializeAxis overwrites it.
        /// </summary>
        HidApiDeclarations.HIDP_VALUE_CAPS valueCaps_ = default(HidApiDeclarations.HIDP_VALUE_CAPS);
        #endregion
        #region HidButtonCaps
        HidApiDeclarations.HIDP_BUTTON_CAPS buttonCaps_ = default(HidApiDeclarations.HIDP_BUTTON_CAPS);
        #endregion

        private int ApplyResolutionModifyer(int value)
        {
            // The shift is the numeric gap between the report and native Resolution values: two
            // above turns 100 into 400, two below turns 100 into 25.
            int mod = (int)rReportRes - (int)rNativeRes;
            if (mod == 0)
                return value;

            if (mod > 0)
                return value << mod;

            mod *= -1;
            return value >> mod;
        }

        #region Events
        private EventHandler<HidControlEventArgs> valueChanged;
        /// <summary>
        /// Fires received information when a control's value has changed
        /// </summary>
        public event EventHandler<HidControlEventArgs> ValueChanged
        {
            // Synchronized locks the instance around each accessor, so concurrent subscribe and
            // unsubscribe calls cannot lose a delegate.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                valueChanged = (EventHandler<HidControlEventArgs>)System.Delegate.Combine(valueChanged, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                valueChanged = (EventHandler<HidControlEventArgs>)System.Delegate.Remove(valueChanged, value);
            }
        }
        #endregion
        #region Properties

        public Resolution ReportResolution
        {
            get { return rReportRes; }
            set { rReportRes = value; }
        }

        /// <summary>
        /// Control's HID
        /// </summary>
        public uint Hid
        {
            get { return iId; }
        }

        /// <summary>
        /// Control current value
        /// </summary>
        public int Value
        {
            get { return ApplyResolutionModifyer(iValue); }
            set
            {
                // 8-way hats with a maximum of 7 are shifted by one: 0..7 become 1..8 and anything
                // above 7 becomes 0. The change must then show both after scaling and in the raw
                // value.
                if (iUsage == (int)Usages.Hat) //HAT switch special handling
                {
                    if (iMaxVal == 7)
                    // 8 way Hat switches use 0 as center so up (ie: 0) may stick; shifted to compensate
                    {
                        if (value <= 7)
                        {
                            value++;
                        }
                        else
                        {
                            value = 0;
                        }
                    }
                    if (ApplyResolutionModifyer(iValue) != ApplyResolutionModifyer(value) && value != iValue)
                    {
                        iValue = value;
                        if (valueChanged != null)
                        {
                            // The initializing flag is cleared only when a subscriber exists; a
                            // hat change is never swallowed.
                            bAxisInitalizing = false;
                            valueChanged(this, new HidControlEventArgs(iId, ApplyResolutionModifyer(iValue), this));
                        }
                    }
                }
                else //normal buttons or axis
                {
                    if (value >= iMinVal && value <= iMaxVal)
                    {
                        // While latched, a press at iMaxVal flips the stored value between min and
                        // max once. Releasing below max re-arms it, so holding the button does not
                        // keep toggling.
                        if (bLatched) //US0451 v0.8 latched toggle button support
                        {
                            if (value < iMaxVal)
                                latchedButtonReleased = true;
                            else
                            {
                                if (value > iMinVal && latchedButtonReleased == true)
                                {
                                    if (iValue > iMinVal)
                                        iValue = ApplyResolutionModifyer(iMinVal);
                                    else
                                        iValue = ApplyResolutionModifyer(iMaxVal);

                                    if (valueChanged != null)
                                        valueChanged(this, new HidControlEventArgs(iId, ApplyResolutionModifyer(iValue), this));
                                    latchedButtonReleased = false;
                                }
                            }
                            // Latched controls skip the normal jitter and change path entirely.
                            return;
                        }
                        // Raw values that scale to the same reported value are ignored and not
                        // even stored.
                        if (ApplyResolutionModifyer(iValue) != ApplyResolutionModifyer(value))
                        {
                            // When the jitter check fails, the value is stored silently, so the
                            // next delta is measured from it.
                            if (DeJitterValue(value))
                            {
                                iValue = value;
                                if (valueChanged != null)
                                {
                                    // The first reportable change after construction updates
                                    // iValue but raises no event.
                                    if (bAxisInitalizing)
                                    {
                                        bAxisInitalizing = false;
                                        return;
                                    }

                                    valueChanged(this, new HidControlEventArgs(iId, ApplyResolutionModifyer(iValue), this));
                                }
                            }
                            else //store value but don't throw it out if there is jitter
                            {
                                iValue = value;
                            }
                        }
                    }
                    else //out of range: only report it if the control has a null value
                    {
                        // Values outside iMinVal..iMaxVal are dropped unless the caps declare a
                        // null state; then they are stored and reported like any change.
                        if (bHasNull > 0)
                        {
                            iValue = value;
                            if (valueChanged != null)
                            {
                                if (bAxisInitalizing)
                                {
                                    bAxisInitalizing = false;
                                    return;
                                }
                                valueChanged(this, new HidControlEventArgs(iId, ApplyResolutionModifyer(iValue), this));
                            }
                        }
                    }
                }
            }
        }

        private bool DeJitterValue(int value)
        {
            // With no threshold or with filtering switched off, any raw difference counts.
            if (iJitterFactor == 0 || !AntiJitterActivated)
                return (value != iValue);

            // Example with a factor of 30 starting at 500: a move to 510 tallies 10 and returns
            // false, 525 tallies 25, and 535 gives 10 + 25 = 35 > 30, which resets the tally and
            // reports.
            int delta = value - iValue;
            if (delta > 0)
            {
                if (delta + iJitterCurrent > iJitterFactor)
                {
                    iJitterCurrent = 0;
                    return true;
                }
            }
            else
            {
                if (delta + iJitterCurrent < -1 * iJitterFactor)
                {
                    iJitterCurrent = 0;
                    return true;
                }
            }

            // Deltas of either sign share one tally, so movement back and forth cancels out rather
            // than building up.
            iJitterCurrent += delta;

            return false;
        }



        /// <summary>
        /// Control Usage Page
        /// </summary>
        public ushort UsagePage
        {
            get { return iUsagePage; }
        }

        /// <summary>
        /// Usage
        /// </summary>
        public ushort Usage
        {
            get { return iUsage; }
        }

        /// <summary>
        /// Minimum Value
        /// </summary>
        public int Min
        {
            // Min and Max are scaled the same way as Value, so they stay comparable with reported
            // values.
            get { return ApplyResolutionModifyer(iMinVal); }
        }

        /// <summary>
        /// Maximum Value
        /// </summary>
        public int Max
        {
            get { return ApplyResolutionModifyer(iMaxVal); }
        }
        /// <summary>
        /// latch state *US0451 v0.8 support*
        /// </summary>
        public bool IsLatched { get { return bLatchable && bLatched; } }

        /// <summary>
        /// does this control support latching? *US0451 v0.8 support*
        /// </summary>
        public bool Latchable { get { return bLatchable; } }

        public HidDeviceReader ParentHidReader
        {
            get { return m_parentReader; }
        }

        /// <summary>
        /// Assignment is ignored for controls that are not latchable. Unlatching while released
        /// resets Value to the minimum through the normal setter, which may raise ValueChanged.
        /// </summary>
        internal bool Latched
        {
            set
            {
                if (bLatchable)
                {
                    bLatched = value;
                }

                if (!bLatched && latchedButtonReleased)
                {
                    this.Value = iMinVal;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Carries the control's id, its scaled value at the time of the event and the control that
    /// raised it.
    /// </summary>
    public class HidControlEventArgs : EventArgs
    {
        private UInt32 _Id;
        private Int32 _Value;
        private HidControl _me;

        [CLSCompliant(false)]
        public HidControlEventArgs(UInt32 id, int value, HidControl me)
        {
            _Id = id;
            _Value = value;
            _me = me;
        }


        [CLSCompliant(false)]
        public UInt32 Id { get { return _Id; } }

        public Int32 Value { get { return _Value; } }

        [CLSCompliant(false)]
        public HidControl Sender { get { return _me; } }
    }
}
