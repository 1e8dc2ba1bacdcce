/*
 * Computes an MD5 digest of a whole stream.
 */
using System.IO;
using System.Security.Cryptography;

namespace Welnovel.Panel.Profile.Helpers
{
	internal static class HashHelper
	{
		public static byte[] CalcHash(this Stream stream)
		{
			try
			{
				// The stream is rewound before hashing and again afterwards, so it must be
				// seekable and is left at position 0 for the caller.
				stream.Position = 0;
				using(var md5 = MD5.Create()) return md5.ComputeHash(stream);
			}
			finally
			{
				stream.Position = 0;
			}
		}
	}
}
