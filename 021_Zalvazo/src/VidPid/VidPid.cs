using System;
using Zalvazo.Devices;

namespace Zalvazo.VidPid
{
	/// <summary>
	/// Represents the VendorID of Zalvazo devices so that they can be detected and used
	/// by this software.
	/// </summary>
	public class Vid
	{
		/// <summary>The vendor ID of Zalvazo</summary>
		public const UInt16 Zalvazo = 0x06A3;

		/// <summary>
		/// All members are constants, so an instance carries no data.
		/// </summary>
		public Vid() {}
	}

	/// <summary>
	/// Represents the Product IDs of Zalvazo devices so that they can be detected and used
	/// by this software.
	/// </summary>
	public class Pid
	{
		/// <summary>
		/// Product IDs matched together with Vid.Zalvazo to recognise a device.
		/// </summary>
		public const UInt16 BIP = 0x0B4E;
        public const UInt16 FirmwareUpdate = 0x505F;

		/// <summary>
		/// All members are constants, so an instance carries no data.
		/// </summary>
		public Pid() {}
	}
}
