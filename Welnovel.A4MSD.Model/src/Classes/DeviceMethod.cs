using System;
using Welnovel.A4MSD.Model.Utils;


namespace Welnovel.A4MSD.Model.Classes {
	[Serializable]
	public class DeviceMethod {
		public double AnalysisTime { get; set; } // Время анализа, мин
		public bool IsCentroid { get; set; } // Центроид или профиль
		public double SamplesPerMass { get; set; } // Количество точек в пике
		public double IonSourceTemperature { get; set; } // Температура источника ионов, °C
		public double TransitionLineTemperature { get; set; } // Температура переходной линии, °C
		public int CalibrationGas { get; set; } // Тип калибровочного газа ПФТБА или ПЕРФТОРТРИБУТИЛАМИН
		/// <summary>
		/// Set only when IonizationType is 2; otherwise left null.
		/// </summary>
		public DeviceChemicalIonization ChemicalIonization { get; set; } // Параметры химической ионизации. Значение в приборе всегда должно быть
		/// <summary>
		/// Set only when direct input is both present and enabled; otherwise left null.
		/// </summary>
		public Isoterm[] DirectInputIsoterms { get; set; } // Параметры прямого ввода. Значение в приборе всегда должно быть
		public DeviceSegment[] Segments { get; set; }
		/// <summary>
		/// Indexed by original scan index; each entry lists the ids (segment &lt;&lt; 16 | scan)
		/// made from that scan.
		/// </summary>
		public uint[][] MatchingIds { get; set; }
	}
}
