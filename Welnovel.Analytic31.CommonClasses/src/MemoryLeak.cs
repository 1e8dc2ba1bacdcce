/*
 * Builds a 100,000,000-byte array once, on first read, and gives every BigData read a fresh copy.
 */
using System.Linq;

namespace Welnovel.Analytic31.CommonClasses
{
	public static class MemoryLeak
	{
		public const string Id = "MemoryLeak";

		public const int Size = 100000000;

		private static byte[] _bigData;

		public static byte[] BigData
		{
			get { return GetBigData(); }
		}

		private static byte[] GetBigData()
		{
			if (_bigData == null)
			{
				_bigData = new byte[Size];

				for (int i = 0; i < Size; i++)
				{
					// The cast keeps the low eight bits, so the bytes cycle from 0 to 255.
					_bigData[i] = (byte) i;
				}
			}

			return _bigData.ToArray();
		}
	}
}
