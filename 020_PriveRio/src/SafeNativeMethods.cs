using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Zalvazo.Devices
{
	/// <summary>
	/// The Windows calls the device classes make: setupapi enumeration, kernel32 device I/O and
	/// hid.dll, and the user32 device change notifications.
	/// </summary>
	internal static partial class SafeNativeMethods
	{
		#region Structures
		/// <summary>
		/// cbSize must hold Marshal.SizeOf of this struct before SetupDiEnumDeviceInterfaces is
		/// called. Reserved is an IntPtr so that size matches the process: 28 bytes in 32-bit, 32
		/// in 64-bit.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct SP_DEVICE_INTERFACE_DATA
		{
			public uint cbSize;
			public Guid InterfaceClassGuid;
			public uint Flags;
			public IntPtr Reserved;
		}

		/// <summary>
		/// As with SP_DEVICE_INTERFACE_DATA, cbSize must be set to the marshalled size before the
		/// struct is passed in.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct SP_DEVINFO_DATA
		{
			public uint cbSize;
			public Guid ClassGuid;
			public uint DevInst;
			public IntPtr Reserved;
		}

		/// <summary>
		/// The first part of every WM_DEVICECHANGE broadcast. dbch_devicetype tells whether the
		/// rest may be read as a DEV_BROADCAST_DEVICEINTERFACE.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct DEV_BROADCAST_HDR
		{
			public int dbch_size;
			public int dbch_devicetype;
			public int dbch_reserved;
		}

		/// <summary>
		/// The name follows the class guid, 28 bytes into the broadcast.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct DEV_BROADCAST_DEVICEINTERFACE
		{
			public int dbcc_size;
			public int dbcc_devicetype;
			public int dbcc_reserved;
			public Guid dbcc_classguid;
			/// <summary>
			/// Only the first UTF-16 character of the null-terminated name. The rest of the string
			/// lies past the end of the marshalled struct, in the native buffer.
			/// </summary>
			public short dbcc_name;
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct HIDD_ATTRIBUTES
		{
			/// <summary>
			/// Size must be set to the marshalled size before HidD_GetAttributes fills in the ids.
			/// </summary>
			public int Size;
			public ushort VendorID;
			public ushort ProductID;
			public ushort VersionNumber;
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct HIDP_CAPS
		{
			public ushort Usage;
			public ushort UsagePage;
			public ushort InputReportByteLength;
			public ushort OutputReportByteLength;
			public ushort FeatureReportByteLength;
			/// <summary>
			/// The 17 reserved words keep the counts below at their native offsets. Changing
			/// SizeConst shifts every one of them.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
			public ushort[] Reserved;
			public ushort NumberLinkCollectionNodes;
			public ushort NumberInputButtonCaps;
			public ushort NumberInputValueCaps;
			public ushort NumberInputDataIndices;
			public ushort NumberOutputButtonCaps;
			public ushort NumberOutputValueCaps;
			public ushort NumberOutputDataIndices;
			public ushort NumberFeatureButtonCaps;
			public ushort NumberFeatureValueCaps;
			public ushort NumberFeatureDataIndices;
		}
		#endregion

		#region I/O control codes
		/// <summary>
		/// CTL_CODE(deviceType, function, method, access)
		/// </summary>
		internal static uint CtlCode(int deviceType, int function, int method, int access)
		{
			// Device type goes in bits 16-31, access in 14-15, function in 2-13 and method in 0-1.
			// For example, CtlCode(0x22, 1, 0, 0) gives 0x220004. A function above 0xFFF spills
			// into the access bits.
			return (uint)((deviceType << 16) | (access << 14) | (function << 2) | method);
		}

		/// <summary>
		/// A buffered, any-access code of FILE_DEVICE_UNKNOWN.
		/// </summary>
		internal static uint CtlCode(int function)
		{
			// For example, CtlCode(0x800) gives 0x222000.
			return CtlCode(0x22, function, 0, 0);
		}
		#endregion

		#region kernel32
		/// <summary>
		/// On failure this returns INVALID_HANDLE_VALUE (-1), not zero.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "CreateFileW", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern IntPtr CreateFile(string fileName, int desiredAccess, int shareMode,
												 IntPtr securityAttributes, int creationDisposition,
												 int flagsAndAttributes, IntPtr templateFile);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool CloseHandle(IntPtr handle);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool DeviceIoControl(IntPtr device, uint ioControlCode, byte[] inBuffer,
													int inBufferSize, byte[] outBuffer, int outBufferSize,
													out int bytesReturned, IntPtr overlapped);

		/// <summary>
		/// For handles opened with FILE_FLAG_OVERLAPPED, which take an OVERLAPPED on every call.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool DeviceIoControl(IntPtr device, uint ioControlCode, byte[] inBuffer,
													int inBufferSize, byte[] outBuffer, int outBufferSize,
													out int bytesReturned, ref NativeOverlapped overlapped);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool ReadFile(IntPtr file, byte[] buffer, int numberOfBytesToRead,
											 out int numberOfBytesRead, IntPtr overlapped);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool WriteFile(IntPtr file, byte[] buffer, int numberOfBytesToWrite,
											  out int numberOfBytesWritten, IntPtr overlapped);

		/// <summary>
		/// Returns WAIT_OBJECT_0 plus the index of the handle that was signalled. At most 64
		/// handles may be passed.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern uint WaitForMultipleObjects(uint count, IntPtr[] handles, bool waitAll,
														   uint milliseconds);
		#endregion

		#region setupapi
		/// <summary>
		/// Returns INVALID_HANDLE_VALUE on failure. A list it returns must be freed with
		/// SetupDiDestroyDeviceInfoList.
		/// </summary>
		[DllImport("setupapi.dll", EntryPoint = "SetupDiGetClassDevsW", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, IntPtr enumerator, IntPtr hwndParent,
														  int flags);

		/// <summary>
		/// Nonzero on success. Zero with last error ERROR_NO_MORE_ITEMS means memberIndex has
		/// passed the last interface.
		/// </summary>
		[DllImport("setupapi.dll", SetLastError = true)]
		internal static extern uint SetupDiEnumDeviceInterfaces(IntPtr deviceInfoSet, IntPtr deviceInfoData,
																ref Guid interfaceClassGuid, uint memberIndex,
																ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData);

		/// <summary>
		/// The first call passes no buffer and size 0 to learn requiredSize. That call fails with
		/// ERROR_INSUFFICIENT_BUFFER.
		/// </summary>
		[DllImport("setupapi.dll", EntryPoint = "SetupDiGetDeviceInterfaceDetailW", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern uint SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet,
																	ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData,
																	IntPtr deviceInterfaceDetailData,
																	uint deviceInterfaceDetailDataSize,
																	out uint requiredSize,
																	ref SP_DEVINFO_DATA deviceInfoData);

		[DllImport("setupapi.dll", EntryPoint = "SetupDiGetDeviceInstanceIdW", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern uint SetupDiGetDeviceInstanceId(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData,
															   StringBuilder deviceInstanceId,
															   uint deviceInstanceIdSize, ref uint requiredSize);

		[DllImport("setupapi.dll", SetLastError = true)]
		internal static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);
		#endregion

		#region hid
		[DllImport("hid.dll")]
		internal static extern void HidD_GetHidGuid(out Guid hidGuid);

		[DllImport("hid.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.U1)]
		internal static extern bool HidD_GetAttributes(IntPtr device, ref HIDD_ATTRIBUTES attributes);

		/// <summary>
		/// Data returned here must be released with HidD_FreePreparsedData.
		/// </summary>
		[DllImport("hid.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.U1)]
		internal static extern bool HidD_GetPreparsedData(IntPtr device, out IntPtr preparsedData);

		[DllImport("hid.dll")]
		[return: MarshalAs(UnmanagedType.U1)]
		internal static extern bool HidD_FreePreparsedData(IntPtr preparsedData);

		/// <summary>
		/// Returns an NTSTATUS. Success is HIDP_STATUS_SUCCESS, not zero.
		/// </summary>
		[DllImport("hid.dll")]
		internal static extern int HidP_GetCaps(IntPtr preparsedData, ref HIDP_CAPS capabilities);

		/// <summary>
		/// The first byte of the buffer is the report id. The length is the FeatureReportByteLength
		/// from HidP_GetCaps.
		/// </summary>
		[DllImport("hid.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.U1)]
		internal static extern bool HidD_GetFeature(IntPtr device, byte[] reportBuffer, int reportBufferLength);

		[DllImport("hid.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.U1)]
		internal static extern bool HidD_SetFeature(IntPtr device, byte[] reportBuffer, int reportBufferLength);
		#endregion

		#region user32
		/// <summary>
		/// With flags 0 the recipient is a window handle, and WM_DEVICECHANGE arrives at that
		/// window.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true)]
		internal static extern IntPtr RegisterDeviceNotification(IntPtr recipient, ref DEV_BROADCAST_DEVICEINTERFACE filter, int flags);

		[DllImport("user32.dll", SetLastError = true)]
		internal static extern bool UnregisterDeviceNotification(IntPtr handle);
		#endregion
	}

	internal static class NativeConstants
	{
		internal const int DIGCF_PRESENT = 0x02;
		internal const int DIGCF_DEVICEINTERFACE = 0x10;
		internal const int ERROR_INSUFFICIENT_BUFFER = 122;
		internal const int ERROR_NO_MORE_ITEMS = 259;
		internal const int DBT_DEVTYP_DEVICEINTERFACE = 5;
		internal const int WM_DEVICECHANGE = 0x0219;
		internal const int DBT_DEVICEARRIVAL = 0x8000;
		internal const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
		internal const uint FILE_SHARE_READ = 0x01;
		internal const uint FILE_SHARE_WRITE = 0x02;
		internal const int OPEN_EXISTING = 3;
		internal const int FILE_FLAG_OVERLAPPED = 0x40000000;
		internal const uint WAIT_OBJECT_0 = 0;
		/// <summary>
		/// An NTSTATUS value; HidP_GetCaps results are compared against it.
		/// </summary>
		internal const int HIDP_STATUS_SUCCESS = 0x00110000;
	}
}
