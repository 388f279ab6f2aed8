using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Zalvazo.Devices
{
    /// <summary>
    /// Reads a HID device: one HidControl per button and per value, fed from the device's input
    /// reports by a read thread. Each control raises ValueChanged to the handler on that thread.
    /// Controls are keyed by usage page and usage: (page &lt;&lt; 16) | usage.
    /// </summary>
    [CLSCompliant(false)]
    public class HidDeviceReader
    {
        private string m_linkName;
        private IntPtr m_handle;
        private IntPtr m_preparsed;
        private int m_reportLength;
        private Dictionary<uint, HidControl> m_buttons = new Dictionary<uint, HidControl>();
        private Dictionary<uint, HidControl> m_values = new Dictionary<uint, HidControl>();
        private List<ushort> m_buttonPages = new List<ushort>();
        private Thread m_readThread;
        private volatile bool m_reading;

        /// <summary>
        /// Opens the device and builds its controls. A device that can't be opened has none.
        /// </summary>
        public HidDeviceReader(string linkName, EventHandler<HidControlEventArgs> handler)
        {
            m_linkName = linkName;
            m_handle = Device.OpenDevice(linkName);
            if (m_handle == IntPtr.Zero)
                return;

            if (!HidApiDeclarations.NativeMethods.HidD_GetPreparsedData(new SafeFileHandle(m_handle, false), ref m_preparsed))
                return;

            HidApiDeclarations.HIDP_CAPS caps = new HidApiDeclarations.HIDP_CAPS();
            caps.Reserved = new short[17];
            if (HidApiDeclarations.NativeMethods.HidP_GetCaps(m_preparsed, ref caps) != NativeConstants.HIDP_STATUS_SUCCESS)
                return;
            m_reportLength = caps.InputReportByteLength;

            AddButtons(caps.NumberInputButtonCaps, handler);
            AddValues(caps.NumberInputValueCaps, handler);
        }

        public string LinkName
        {
            get { return m_linkName; }
        }

        public Dictionary<uint, HidControl> ControlButtons
        {
            get { return m_buttons; }
        }

        public Dictionary<uint, HidControl> ControlValues
        {
            get { return m_values; }
        }

        public void SetButtonLatchedState(uint hid, bool latched)
        {
            HidControl button;
            if (m_buttons.TryGetValue(hid, out button))
                button.Latched = latched;
        }

        public void StartReadThread()
        {
            if (m_readThread != null || m_preparsed == IntPtr.Zero)
                return;
            m_reading = true;
            m_readThread = new Thread(ReadThread);
            m_readThread.IsBackground = true;
            m_readThread.Start();
        }

        /// <summary>
        /// Closing the handle ends a read in progress; the read thread then ends by itself.
        /// </summary>
        public void Close()
        {
            m_reading = false;
            if (m_handle != IntPtr.Zero)
            {
                SafeNativeMethods.CloseHandle(m_handle);
                m_handle = IntPtr.Zero;
            }
            if (m_readThread == null)
                FreePreparsedData();
        }

        private static uint Id(ushort usagePage, ushort usage)
        {
            return ((uint)usagePage << 16) | usage;
        }

        private void AddButtons(short count, EventHandler<HidControlEventArgs> handler)
        {
            if (count <= 0)
                return;
            int size = HidApiDeclarations.sizeOfHidPButtonCaps();
            IntPtr buffer = Marshal.AllocHGlobal(size * count);
            if (HidApiDeclarations.NativeMethods.HidP_GetSpecificButtonCaps(HidApiDeclarations.HidP_Input, 0, 0, 0, buffer, ref count, m_preparsed) == NativeConstants.HIDP_STATUS_SUCCESS)
            {
                for (int i = 0; i < count; i++)
                {
                    HidApiDeclarations.HIDP_BUTTON_CAPS caps = (HidApiDeclarations.HIDP_BUTTON_CAPS)Marshal.PtrToStructure(
                        new IntPtr(buffer.ToInt64() + i * size), typeof(HidApiDeclarations.HIDP_BUTTON_CAPS));
                    ushort first = caps.IsRange != 0 ? caps.Union.Range.UsageMin : caps.Union.NotRange.Usage;
                    ushort last = caps.IsRange != 0 ? caps.Union.Range.UsageMax : first;
                    if (!m_buttonPages.Contains(caps.UsagePage))
                        m_buttonPages.Add(caps.UsagePage);
                    for (int usage = first; usage <= last; usage++)
                    {
                        HidControl button = new HidControl(Id(caps.UsagePage, (ushort)usage), (ushort)usage, caps, this);
                        button.ValueChanged += handler;
                        m_buttons[button.Hid] = button;
                    }
                }
            }
            Marshal.FreeHGlobal(buffer);
        }

        private void AddValues(short count, EventHandler<HidControlEventArgs> handler)
        {
            if (count <= 0)
                return;
            int size = HidApiDeclarations.sizeOfHidPValueCaps();
            IntPtr buffer = Marshal.AllocHGlobal(size * count);
            if (HidApiDeclarations.NativeMethods.HidP_GetSpecificValueCaps(HidApiDeclarations.HidP_Input, 0, 0, 0, buffer, ref count, m_preparsed) == NativeConstants.HIDP_STATUS_SUCCESS)
            {
                for (int i = 0; i < count; i++)
                {
                    HidApiDeclarations.HIDP_VALUE_CAPS caps = (HidApiDeclarations.HIDP_VALUE_CAPS)Marshal.PtrToStructure(
                        new IntPtr(buffer.ToInt64() + i * size), typeof(HidApiDeclarations.HIDP_VALUE_CAPS));
                    HidControl value = new HidControl(Id(caps.UsagePage, caps.Union.NotRange.Usage), caps, this);
                    value.ValueChanged += handler;
                    m_values[value.Hid] = value;
                }
            }
            Marshal.FreeHGlobal(buffer);
        }

        private void ReadThread()
        {
            IntPtr handle = m_handle;
            byte[] report = new byte[m_reportLength];
            int read;
            while (m_reading && SafeNativeMethods.ReadFile(handle, report, report.Length, out read, IntPtr.Zero))
            {
                if (m_reading)
                    Dispatch(report);
            }
            FreePreparsedData();
        }

        /// <summary>
        /// Hands one input report to the controls: a button is 1 while its usage is listed as
        /// pressed, a value takes the report's value of its usage.
        /// </summary>
        private unsafe void Dispatch(byte[] report)
        {
            fixed (byte* data = report)
            {
                foreach (ushort page in m_buttonPages)
                {
                    int length = HidApiDeclarations.NativeMethods.HidP_MaxUsageListLength(HidApiDeclarations.HidP_Input, page, m_preparsed);
                    ushort[] usages = new ushort[Math.Max(length, 1)];
                    fixed (ushort* list = usages)
                    {
                        if (HidApiDeclarations.NativeMethods.HidP_GetUsages(HidApiDeclarations.HidP_Input, page, 0, list, ref length, m_preparsed, data, report.Length) != NativeConstants.HIDP_STATUS_SUCCESS)
                            continue;
                    }
                    foreach (HidControl button in m_buttons.Values)
                    {
                        if (button.UsagePage == page)
                            button.Value = Array.IndexOf(usages, button.Usage, 0, length) >= 0 ? 1 : 0;
                    }
                }
                foreach (HidControl value in m_values.Values)
                {
                    int v = 0;
                    if (HidApiDeclarations.NativeMethods.HidP_GetUsageValue(HidApiDeclarations.HidP_Input, value.UsagePage, 0, value.Usage, ref v, m_preparsed, data, report.Length) == NativeConstants.HIDP_STATUS_SUCCESS)
                        value.Value = v;
                }
            }
        }

        private void FreePreparsedData()
        {
            lock (this)
            {
                if (m_preparsed != IntPtr.Zero)
                {
                    SafeNativeMethods.HidD_FreePreparsedData(m_preparsed);
                    m_preparsed = IntPtr.Zero;
                }
            }
        }
    }
}
