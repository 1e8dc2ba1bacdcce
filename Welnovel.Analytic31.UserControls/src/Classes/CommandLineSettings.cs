namespace Welnovel.Analytic31.UserControls.Classes
{
	/// <summary>
	/// Настройки, задаваемые в командной строке.
	/// </summary>
	public class CommandLineSettings
	{
		/// <summary>
		/// Отключить подписи пиков.
		/// </summary>
		public bool PeakCaptionOff { get; set; }
	}
}
