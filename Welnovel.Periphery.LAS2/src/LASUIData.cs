/*
 * Pairs a UI command with a dynamically typed payload, so one command and its data travel
 * together.
 */
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData;

namespace Welnovel.Periphery.LAS2
{
	public class LASUIData
	{
		public UICommand Id { get; set; }
		public dynamic Data { get; set; }
	}
}
