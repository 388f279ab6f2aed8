//==============================================================================
//
// File      : DeviceException.cs
// Created   : 1/12/2015 5:44 PM
//
//==============================================================================


using System; // for Exception

namespace Zalvazo.Devices
{
	//--------------------------------------------------------------------------
	// Device exception
	//--------------------------------------------------------------------------
	[Serializable]
	public class DeviceException : Exception
	{
		// public methods
		//======================================================================

		// use Exception's constructor
		public DeviceException()			: base()				{}
		/// <summary>
		/// Passes the message to Exception, where it becomes the Message property.
		/// </summary>
		public DeviceException(String str)	: base(str)				{}
		/// <summary>
		/// Keeps the lower-level exception as InnerException so callers can see what failed inside
		/// the device call.
		/// </summary>
		public DeviceException(String str, Exception inner) : base(str, inner)	{}
		/// <summary>
		/// Serialization rebuilds the exception through this constructor; the Exception base
		/// restores the message and inner exception from info, and the class adds no fields of its
		/// own to restore.
		/// </summary>
		protected DeviceException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext ctxt) : base(info, ctxt)	{}
	};	// class DeviceException
}	// namespace Zalvazo.Devices
