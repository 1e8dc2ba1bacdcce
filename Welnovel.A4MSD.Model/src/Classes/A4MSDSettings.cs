using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.Model.Utils;
using Welnovel.A4MSD.Model.Properties;


namespace Welnovel.A4MSD.Model.Classes {
	public class A4MSDSettings : IScanSettings {
		/// <summary>
		/// Selects the older rule for centroid selection in ToDeviceMethod.
		/// </summary>
		public bool OldVersion { get; set; }
		public bool IsFastScan { get; set; }
		public int AnalysisLengthType { get; set; } // Тип времени анализа - пользовательское время, согласно хроматографу или согласно режиму прямого ввода
		public double UserAnalysisLength { get; set; } // Заданное пользователем время анализа, мин
		public double IonSourceTemp { get; set; } // Температура источника ионов, °C
		public double TransferLineTemp { get; set; } // Температура переходной линии, °C
		public int IonizationType { get; set; } // Способ ионизации - электронный или химический
		public int GasReagentType { get; set; } // Тип реагентного газа - метан, изобутан, аммиак
		public double GasReagentFlow { get; set; } // Расход реагентного газа, мл/мин
		public int GasReagentInlet { get; set; } // Канал напуска реагентного газа - левый или правый
		public int CalibrationGasType { get; set; } // Тип калибровочного газа ПФТБА или ПЕРФТОРТРИБУТИЛАМИН
		/// <summary>
		/// The device method code tests values 1 and 3 only.
		/// </summary>
		public int ModeType { get; set; } // Режим работы - классика, China, Tsim
		/// <summary>
		/// Used only when its IsUse is set and the caller reports a direct input.
		/// </summary>
		public DirectInput DirectInput { get; set; }
		public ClassicMode ClassicMode { get; set; }
		public TSimChinaMode TSimChinaMode { get; set; }
	}
}
