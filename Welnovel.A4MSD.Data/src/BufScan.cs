using Welnovel.A4MSD.Data.Scans;

namespace Welnovel.A4MSD.Data
{
	/// <summary>
	/// Буфер с типизированными сканами для быстрого чтения.
	/// </summary>
	internal class BufScan
	{
		/// <summary>
		/// Типизированный скан.
		/// </summary>
		public IScan Scan
		{
			get;
			private set;
		}

		/// <summary>
		/// Идентификатор скана.
		/// </summary>
		public uint ScanId
		{
			get;
			private set;
		}

		/// <param name="scanId">Идентификатор скана.</param>
		/// <param name="scan">Типизированный скан.</param>
		public BufScan(uint scanId, IScan scan)
		{
			ScanId = scanId;
			Scan = scan;
		}
	}
}
