namespace Zalvazo.Devices
{
	/// <summary>
	/// Values start at 1 and are stored as one byte.
	/// </summary>
	public enum ForceAxisID : byte
	{
		/// <summary>
		/// X axis
		/// </summary>
		X = 1,

		/// <summary>
		/// Y axis
		/// </summary>
		Y = 2,

		/// <summary>
		/// Rudder axis
		/// </summary>
		Rudder = 3
	}
}
