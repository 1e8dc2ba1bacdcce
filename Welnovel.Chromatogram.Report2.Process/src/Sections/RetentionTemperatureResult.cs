namespace Welnovel.Chromatogram.Report2.Sections
{
	/// <summary>
	/// Holds the outcome of the retention-temperature lookup, which the main template formats into
	/// a single line.
	/// </summary>
	public class RetentionTemperatureResult
	{
		public string ChannelName { get; set; }

		public string ComponentName { get; set; }

		public double CorrectionFactor { get; set; }

		/// <summary>
		/// The channel's sample value at the peak top times the configured correction factor. It stays 0
		/// when no peak matched or the channel was not found.
		/// </summary>
		public double Temperature { get; set; }
	}
}
