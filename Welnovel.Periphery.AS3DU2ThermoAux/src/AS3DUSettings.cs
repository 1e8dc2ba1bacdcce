/*
 * Stores a headspace run's settings as text: the mode state is just the method id, and the
 * analysis state is "evaporator|incubation time|incubator", such as "2|90|3".
 */
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASHS;

namespace Welnovel.Periphery.AS3DU2ThermoAux
{
	public class AS3DUSettings : HSSettingsBase<AS3DUMethod, AS3DUMethod, AS3DUConfig>
	{
		public AS3DUSettings(ASMethodStorage<AS3DUMethod> storage, ASMethodStorage<AS3DUMethod> spStorage)
			: base(storage, spStorage)
		{
		}

		protected override string GetModeState()
		{
			return $"{base.MethoId}";
		}
		protected override void SetModeState(string value)
		{
			string[] values = Parse(value, 1);
			UpdateMethod(values[0]);
		}
		protected override void SetAnalysisState(string value)
		{
			// Fields are read in the order GetAnalysisState writes them, with 1, 60 and 1 passed
			// to ToInt.
			string[] values = Parse(value, 3);
			EvaporatorNumber = ToInt(values[0], 1);
			IncubationTime = ToInt(values[1], 60);
			IncubatorNumber = ToInt(values[2], 1);
		}
		protected override string GetAnalysisState()
		{
			return $"{EvaporatorNumber}|{IncubationTime}|{IncubatorNumber}";
		}
	}
}
