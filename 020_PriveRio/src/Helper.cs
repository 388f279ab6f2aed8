using System;
using System.Text;

namespace Zalvazo.Devices
{
	public class Helper
	{
		private Helper() { }

		/// <summary>
		/// Cuts the string off at the first null character
		/// </summary>
		internal static string RemoveNulls(string str)
		{
			if (str == null)
				return null;
			int pos = 0;
			for (; pos < str.Length; pos++)
			{
				if (str[pos] == 0) break;
			}
			return str.Substring(0, pos);
		}
		/// <summary>
		/// Converts four bytes to a 32-bit unsigned integer
		/// </summary>
		public static uint BytesToUInt(byte b1, byte b2, byte b3, byte b4)
		{
			uint u1 = (uint)(b1);
			uint u2 = (uint)(b2);
			uint u3 = (uint)(b3);
			uint u4 = (uint)(b4);

			return (u4 << 24 | u3 << 16 | u2 << 8 | u1);
		}
		/// <summary>
		/// Converts a 32-bit unsigned integer to four bytes
		/// </summary>
		public static void UIntToBytes(uint value, ref byte b1, ref byte b2, ref byte b3, ref byte b4)
		{
			byte[] uints = BitConverter.GetBytes(value);
			b4 = uints[0];
			b3 = uints[1];
			b2 = uints[2];
			b1 = uints[3];
		}
	}
}
