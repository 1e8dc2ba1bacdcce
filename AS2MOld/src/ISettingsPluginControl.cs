/*
 * Declares what a settings control must expose (the shared settings, the plugin master and the
 * engine), and the analysis status enum, whose text comes from resources.
 */
using System.ComponentModel;
using AS2MOld.Helpers;
using Welnovel.Panel.Periphery.Common;

namespace AS2MOld
{
	internal interface ISettingsPluginControl
	{
		Settings Settings { get; set; }

		IPeripheryPluginMaster Master { get; set; }

		Engine Engine { get; set; }
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum AnalysisStatus
	{
		Waiting = 0,
		Sampling,
		Analysis,
		Finished,
		Missing,
		Interrupted,
		Paused,
		RunMethod,
		NotActive
	}
}
