/*
 * Battery charge levels, from Unknown through High and Low to Critical.
 */
using UPSMonitor.Models;

namespace UPSMonitor.ViewModels
{
	// ReSharper disable InconsistentNaming
	public enum BatteryChargeStatus
	{
		Unknown,
		High,
		Low,
		Critical
	}
}
