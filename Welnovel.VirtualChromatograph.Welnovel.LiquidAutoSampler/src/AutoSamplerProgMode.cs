using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2
{
	/// <summary>
	/// Method mode is plain data with no Serialize method and no change notification, so it is
	/// never part of a binary frame.
	/// </summary>
	public class AutoSamplerProgMode : ILasProgMode, IMode
	{
		#region Implementation of IMode

		/// <summary>
		/// Возвращает или задает название метода
		/// </summary>
		public string MethodName { get; set; }

		/// <summary>
		/// Возвращает или задает идентификатор метода
		/// </summary>
		public string MethodId { get; set; }

		/// <summary>
		/// Возвращает или задает текущие команды прибору
		/// </summary>
		public AsModeCommands Commands { get; set; }

		#endregion
	}
}
