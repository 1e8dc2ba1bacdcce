using static Welnovel.Analytic31.Combine.Calculations.AbsoluteExtensions;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class DistComponentTemperatureFraction : DistCommonFraction
	{
		/// <summary>
		/// The public constructors fix IsComponent: the temperature-only form makes a fraction, the
		/// full form makes a component.
		/// </summary>
		private DistComponentTemperatureFraction(string name, string chromUid, double temperature, int cn, bool isHydrocarbon, int sn, bool isInd, bool isComponent) : base(name, chromUid)
		{
			Temperature = temperature;
			Cn = cn;
			IsHydrocarbon = isHydrocarbon;
			Sn = sn;
			IsIndividual = isInd;
			IsComponent = isComponent;
		}

		/// <summary>
		/// Конструктор для отображения компонента с заданной температурой кипения на хроматограмме
		/// </summary>
		public DistComponentTemperatureFraction(string name, string chromUid, double temperature)
			: this(name, chromUid, temperature, 0, false, 0, false, false)
		{
		}

		/// <summary>
		/// Конструктор для отображения компонента на индивидуальной хроматограмме
		/// </summary>
		public DistComponentTemperatureFraction(string name, string chromUid, double temperature, int cn, bool isHydrocarbon, int sn, bool isInd) 
			: this(name, chromUid, temperature, cn, isHydrocarbon, sn, isInd, true)
		{
		}

		/// <summary>
		/// Признак компонента. если false, значит, фракция 
		/// </summary>
		public bool IsComponent { get; }

		/// <summary>
		/// признак фракции
		/// </summary>
		public bool IsFraction => !IsComponent;

        public int Cn { get; }

		public bool IsHydrocarbon { get; }

		public int Sn { get; }

		public bool IsIndividual { get; }
    }
}
