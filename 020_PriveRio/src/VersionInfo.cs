namespace Zalvazo.Devices
{
	/// <summary>
	/// Provides version information
	/// </summary>
	public class VersionInfo
	{
		internal VersionInfo(uint v1, uint v2, uint v3, uint v4)
		{
			m_v1 = v1;
			m_v2 = v2;
			m_v3 = v3;
			m_v4 = v4;
		}
		public uint Major
		{
			get { return m_v1; }
		}
		public uint Minor
		{
			get { return m_v2; }
		}
		public uint Revision
		{
			get { return m_v3; }
		}
		public uint Build
		{
			get { return m_v4; }
		}
		public override string ToString()
		{
			// The "0" format writes each number as plain decimal digits with no group separators.
			return m_v1.ToString("0") + "." + 
				   m_v2.ToString("0") + "." + 
				   m_v3.ToString("0") + "." + 
				   m_v4.ToString("0");
		}
		private uint m_v1;
		private uint m_v2;
		private uint m_v3;
		private uint m_v4;
	}
}
