/*
 * Declares managed copies of Windows HID parser structures and the hid.dll entry points used to
 * read a device's capabilities and decode its reports. HidD_GetPreparsedData turns an open device
 * handle into a preparsed-data pointer. HidP_GetCaps reads HIDP_CAPS from that pointer, and its
 * counts, multiplied by the sizeOf helpers, size unmanaged buffers for HidP_GetSpecificButtonCaps
 * and HidP_GetSpecificValueCaps. HidP_GetUsages and HidP_GetUsageValue decode raw report bytes
 * against the same pointer, which HidD_FreePreparsedData finally releases. The outer class has
 * only a private constructor, so only its nested types and static helpers are used.
 */
using System;

using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Zalvazo.Devices
{
    [CLSCompliant(false)]
    public sealed class HidApiDeclarations
    {

        /// <summary>
        /// Private so the class cannot be instantiated; callers use only its constants, nested
        /// types and static helpers.
        /// </summary>
        private HidApiDeclarations()
        {
        }

        /// <summary>
        /// Report type codes for the ReportType argument of the HidP_ calls; they are shorts, and
        /// the extern signatures take int, so they widen implicitly when passed.
        /// </summary>
        internal const short HidP_Input = 0;
        internal const short HidP_Output = 1;
        internal const short HidP_Feature = 2;



        /// <summary>
        /// Pack = 1 lays the fields out back to back in declaration order, so the marshalled size
        /// matches each element hid.dll writes into a caps buffer. A buffer holding several entries
        /// is walked at this size per element.
        /// </summary>
        [StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct HIDP_BUTTON_CAPS
        {
            public ushort UsagePage;
            public byte ReportID;
            public byte IsAlias;
            public ushort BitField;
            public ushort LinkCollection;
            public ushort LinkUsage;
            public ushort LinkUsagePage;
            public byte IsRange;
            public byte IsStringRange;
            public byte IsDesignatorRange;
            public byte IsAbsolute;

            /// <summary>
            /// ByValArray with SizeConst places 10 uints (40 bytes) inline instead of a pointer;
            /// without it the marshalled size and every later offset would shift.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 10)]
            public uint[] Reserved;

            /// <summary>
            /// Range and NotRange both sit at offset 0 and share the same 16 bytes. IsRange being
            /// nonzero means the Range view holds the data; zero means NotRange does.
            /// </summary>
            [StructLayout(LayoutKind.Explicit)]
            public struct _Union
            {

                [StructLayout(LayoutKind.Explicit)]
                public struct _NotRange
                {
                    /// <summary>
                    /// The Reserved gaps line each value up with the Min field of _Range: Usage
                    /// with UsageMin, StringIndex with StringMin, DesignatorIndex with
                    /// DesignatorMin and DataIndex with DataIndexMin. Reading NotRange on a range
                    /// entry therefore yields the minimums.
                    /// </summary>
                    [System.Runtime.InteropServices.FieldOffset(0)]
                    public ushort Usage;
                    [System.Runtime.InteropServices.FieldOffset(2)]
                    public ushort Reserved1;
                    [System.Runtime.InteropServices.FieldOffset(4)]
                    public ushort StringIndex;
                    [System.Runtime.InteropServices.FieldOffset(6)]
                    public ushort Reserved2;
                    [System.Runtime.InteropServices.FieldOffset(8)]
                    public ushort DesignatorIndex;
                    [System.Runtime.InteropServices.FieldOffset(10)]
                    public ushort Reserved3;
                    [System.Runtime.InteropServices.FieldOffset(12)]
                    public ushort DataIndex;
                    [System.Runtime.InteropServices.FieldOffset(14)]
                    public ushort Reserved4;
                }


                [StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
                public struct _Range
                {
                    [System.Runtime.InteropServices.FieldOffset(0)]
                    public ushort UsageMin;
                    [System.Runtime.InteropServices.FieldOffset(2)]
                    public ushort UsageMax;
                    [System.Runtime.InteropServices.FieldOffset(4)]
                    public ushort StringMin;
                    [System.Runtime.InteropServices.FieldOffset(6)]
                    public ushort StringMax;
                    [System.Runtime.InteropServices.FieldOffset(8)]
                    public ushort DesignatorMin;
                    [System.Runtime.InteropServices.FieldOffset(10)]
                    public ushort DesignatorMax;
                    [System.Runtime.InteropServices.FieldOffset(12)]
                    public ushort DataIndexMin;
                    [System.Runtime.InteropServices.FieldOffset(14)]
                    public ushort DataIndexMax;
                }

                [System.Runtime.InteropServices.FieldOffset(0)]
                public HIDP_BUTTON_CAPS._Union._Range Range;
                [System.Runtime.InteropServices.FieldOffset(0)]
                public HIDP_BUTTON_CAPS._Union._NotRange NotRange;
            }


            /// <summary>
            /// The union comes after Reserved. The marshalled size is 16 bytes of header, 40 of
            /// Reserved and 16 of union, 72 in all.
            /// </summary>
            public HIDP_BUTTON_CAPS._Union Union;
        }

        /// <summary>
        /// Packed the same way as HIDP_BUTTON_CAPS for the same reason: one element's marshalled
        /// size must equal the stride of the native buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HIDP_VALUE_CAPS
        {
            public ushort UsagePage;
            public byte ReportID;
            public byte IsAlias;
            public ushort BitField;
            public ushort LinkCollection;
            public ushort LinkUsage;
            public ushort LinkUsagePage;
            public byte IsRange;
            public byte IsStringRange;
            public byte IsDesignatorRange;
            public byte IsAbsolute;
            /// <summary>
            /// Nonzero when the control can send a value outside LogicalMin..LogicalMax as "no
            /// value"; HidControl reads this to decide whether out-of-range values still raise
            /// events.
            /// </summary>
            public byte HasNull;
            public byte Reserved;
            /// <summary>
            /// Width of the field in bits. HidControl uses it to derive a maximum when LogicalMax
            /// is below LogicalMin; for example, 16 bits gives 65535.
            /// </summary>
            public ushort BitSize;
            public ushort ReportCount;
            /// <summary>
            /// Five ushorts, 10 bytes inline. The whole struct adds up to 32 bytes, then 8 for the
            /// unit fields, 16 for the four limits and 16 for the union, 72 in all.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 5)]
            public ushort[] Reserved2;
            public uint UnitsExp;
            public uint Units;
            /// <summary>
            /// Signed 32-bit limits; HidControl takes LogicalMin and LogicalMax as the axis range.
            /// </summary>
            public int LogicalMin;
            public int LogicalMax;
            public int PhysicalMin;
            public int PhysicalMax;
            [StructLayout(LayoutKind.Explicit)]
            public struct _Union
            {

                [StructLayout(LayoutKind.Explicit)]
                public struct _NotRange
                {
                    [System.Runtime.InteropServices.FieldOffset(0)]
                    public ushort Usage;
                    [System.Runtime.InteropServices.FieldOffset(2)]
                    public ushort Reserved1;
                    [System.Runtime.InteropServices.FieldOffset(4)]
                    public ushort StringIndex;
                    [System.Runtime.InteropServices.FieldOffset(6)]
                    public ushort Reserved2;
                    [System.Runtime.InteropServices.FieldOffset(8)]
                    public ushort DesignatorIndex;
                    [System.Runtime.InteropServices.FieldOffset(10)]
                    public ushort Reserved3;
                    [System.Runtime.InteropServices.FieldOffset(12)]
                    public ushort DataIndex;
                    [System.Runtime.InteropServices.FieldOffset(14)]
                    public ushort Reserved4;
                }


                [StructLayout(LayoutKind.Explicit)]
                public struct _Range
                {
                    [System.Runtime.InteropServices.FieldOffset(0)]
                    public ushort UsageMin;
                    [System.Runtime.InteropServices.FieldOffset(2)]
                    public ushort UsageMax;
                    [System.Runtime.InteropServices.FieldOffset(4)]
                    public ushort StringMin;
                    [System.Runtime.InteropServices.FieldOffset(6)]
                    public ushort StringMax;
                    [System.Runtime.InteropServices.FieldOffset(8)]
                    public ushort DesignatorMin;
                    [System.Runtime.InteropServices.FieldOffset(10)]
                    public ushort DesignatorMax;
                    [System.Runtime.InteropServices.FieldOffset(12)]
                    public ushort DataIndexMin;
                    [System.Runtime.InteropServices.FieldOffset(14)]
                    public ushort DataIndexMax;
                }

                [System.Runtime.InteropServices.FieldOffset(0)]
                public HIDP_VALUE_CAPS._Union._Range Range;
                [System.Runtime.InteropServices.FieldOffset(0)]
                public HIDP_VALUE_CAPS._Union._NotRange NotRange;
            }


            public HIDP_VALUE_CAPS._Union Union;

        }

        /// <summary>
        /// No StructLayout attribute, but C# structs default to sequential layout. VersionNumber is
        /// signed, so a version above 32767 reads as negative.
        /// </summary>
        internal struct HIDD_ATTRIBUTES
        {
            internal Int32 Size;
            internal UInt16 VendorID;
            internal UInt16 ProductID;
            internal Int16 VersionNumber;
        }

        /// <summary>
        /// All fields are signed 16-bit, so a value above 32767 would read as negative. The
        /// Number... counts give how many caps entries to request from the GetSpecific calls.
        /// </summary>
        public struct HIDP_CAPS
        {
            public Int16 Usage;
            public Int16 UsagePage;
            public Int16 InputReportByteLength;
            public Int16 OutputReportByteLength;
            public Int16 FeatureReportByteLength;
            /// <summary>
            /// 17 Int16 values, 34 bytes kept inline so the counts that follow land at their native
            /// offsets.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 17)]
            public Int16[] Reserved;
            public Int16 NumberLinkCollectionNodes;
            public Int16 NumberInputButtonCaps;
            public Int16 NumberInputValueCaps;
            public Int16 NumberInputDataIndices;
            public Int16 NumberOutputButtonCaps;
            public Int16 NumberOutputValueCaps;
            public Int16 NumberOutputDataIndices;
            public Int16 NumberFeatureButtonCaps;
            public Int16 NumberFeatureValueCaps;
            public Int16 NumberFeatureDataIndices;
        }

        internal class NativeMethods
        {
            /// <summary>
            /// The native return is a one-byte BOOLEAN, so U1 reads a single byte instead of the
            /// default four-byte BOOL.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("hid.dll")]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            internal static extern bool HidD_FreePreparsedData(System.IntPtr PreparsedData);
            /// <summary>
            /// PreparsedData is passed by ref to receive a pointer owned by hid.dll; it stays valid
            /// until it is handed to HidD_FreePreparsedData.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("hid.dll")]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            internal static extern bool HidD_GetPreparsedData(Microsoft.Win32.SafeHandles.SafeFileHandle HidDeviceObject, ref System.IntPtr PreparsedData);
            /// <summary>
            /// Returns a status code rather than a bool; Capabilities is filled in place.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("hid.dll")]
            internal static extern int HidP_GetCaps(System.IntPtr PreparsedData, ref HIDP_CAPS Capabilities);
            /// <summary>
            /// ButtonCaps points to a caller-allocated unmanaged buffer. ButtonCapsLength goes in
            /// as the number of entries the buffer holds and comes back as the number written, so
            /// it must be set before the call.
            /// </summary>
            [DllImport("hid.dll")]
            internal static extern int HidP_GetSpecificButtonCaps(int ReportType, short UsagePage,
                     short LinkCollection, short Usage, IntPtr ButtonCaps, ref short ButtonCapsLength,
                     IntPtr PreparsedData);

            [DllImport("hid.dll")]
            internal static extern int HidP_GetSpecificValueCaps(int ReportType, short UsagePage,
                     short LinkCollection, short Usage, IntPtr ValueCaps, ref short ValueCapsLength,
                     IntPtr PreparsedData);

            /// <summary>
            /// Returns the largest number of usages HidP_GetUsages can report for this report type
            /// and page; this is the capacity to allocate for UsageList.
            /// </summary>
            [DllImport("hid.dll")]
            internal static extern int HidP_MaxUsageListLength(int ReportType, ushort UsagePage,
                     IntPtr PreparsedData);

            /// <summary>
            /// Raw pointers require an unsafe context, with UsageList and Report pinned for the
            /// call. UsageLength goes in as the list's capacity and comes back as the count of
            /// active usages.
            /// </summary>
            [DllImport("hid.dll")]
            internal static unsafe extern int HidP_GetUsages(int ReportType, ushort UsagePage,
                     short LinkCollection, ushort* UsageList, ref int UsageLength, IntPtr PreparsedData,
                     byte* Report, int ReportLength);

            /// <summary>
            /// UsageValue receives the raw field value from the report, before any scaling.
            /// </summary>
            [DllImport("hid.dll")]
            internal static unsafe extern int HidP_GetUsageValue(int ReportType, ushort UsagePage,
                      short LinkCollection, ushort Usage, ref int UsageValue, IntPtr PreparsedData,
                      byte* Report, int ReportLength);

            private NativeMethods()
            {
            }
        }


        #region helper functions
        /// <summary>
        /// Marshal.SizeOf measures the unmanaged layout, including the inline arrays, rather than
        /// the managed object, which is why a default instance is enough. For these declarations
        /// that is 72 bytes; three entries need a 216-byte buffer.
        /// </summary>
        internal static int sizeOfHidPButtonCaps()
        {
            HIDP_BUTTON_CAPS caps = new HIDP_BUTTON_CAPS();
            return Marshal.SizeOf(caps);
        }

        /// <summary>
        /// Same measurement for HIDP_VALUE_CAPS, also 72 bytes, used to size value caps buffers and
        /// to step through them.
        /// </summary>
        internal static int sizeOfHidPValueCaps()
        {
            HIDP_VALUE_CAPS caps = new HIDP_VALUE_CAPS();
            return Marshal.SizeOf(caps);
        }
        #endregion
    }
}
