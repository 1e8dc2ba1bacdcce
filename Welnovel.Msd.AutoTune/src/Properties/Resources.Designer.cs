namespace Welnovel.Msd.AutoTune.Properties
{
	[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
	[System.Diagnostics.DebuggerNonUserCode]
	internal class Resources
	{
		private static System.Resources.ResourceManager resourceMan;
		private static System.Globalization.CultureInfo resourceCulture;

		internal Resources()
		{
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
					resourceMan = new System.Resources.ResourceManager("Welnovel.Msd.AutoTune.Properties.Resources", typeof(Resources).Assembly);
				return resourceMan;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static System.Globalization.CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		internal static string CathodeTest { get { return ResourceManager.GetString("CathodeTest", resourceCulture); } }
		internal static string CathodeTest_Continuity { get { return ResourceManager.GetString("CathodeTest_Continuity", resourceCulture); } }
		internal static string CathodeTest_EmissionCurrent { get { return ResourceManager.GetString("CathodeTest_EmissionCurrent", resourceCulture); } }
		internal static string CathodeTest_LeakageCurrent { get { return ResourceManager.GetString("CathodeTest_LeakageCurrent", resourceCulture); } }
		internal static string CathodeTest_Regulation { get { return ResourceManager.GetString("CathodeTest_Regulation", resourceCulture); } }
		internal static string CoeffsTune { get { return ResourceManager.GetString("CoeffsTune", resourceCulture); } }
		internal static string DetectorTest { get { return ResourceManager.GetString("DetectorTest", resourceCulture); } }
		internal static string DetectorTest_AcceleratingVoltage0 { get { return ResourceManager.GetString("DetectorTest_AcceleratingVoltage0", resourceCulture); } }
		internal static string DetectorTest_AcceleratingVoltageN { get { return ResourceManager.GetString("DetectorTest_AcceleratingVoltageN", resourceCulture); } }
		internal static string DetectorTest_AcceleratingVoltageP { get { return ResourceManager.GetString("DetectorTest_AcceleratingVoltageP", resourceCulture); } }
		internal static string DetectorTest_Dynode0 { get { return ResourceManager.GetString("DetectorTest_Dynode0", resourceCulture); } }
		internal static string DetectorTest_DynodeN { get { return ResourceManager.GetString("DetectorTest_DynodeN", resourceCulture); } }
		internal static string DetectorTest_DynodeNoise { get { return ResourceManager.GetString("DetectorTest_DynodeNoise", resourceCulture); } }
		internal static string DetectorTest_DynodeP { get { return ResourceManager.GetString("DetectorTest_DynodeP", resourceCulture); } }
		internal static string DetectorTest_ElectrometerNoise { get { return ResourceManager.GetString("DetectorTest_ElectrometerNoise", resourceCulture); } }
		internal static string DetectorTest_Multiplier { get { return ResourceManager.GetString("DetectorTest_Multiplier", resourceCulture); } }
		internal static string DetectorTest_Multiplier0 { get { return ResourceManager.GetString("DetectorTest_Multiplier0", resourceCulture); } }
		internal static string DetectorTest_MultiplierNoise { get { return ResourceManager.GetString("DetectorTest_MultiplierNoise", resourceCulture); } }
		internal static string FreqTest { get { return ResourceManager.GetString("FreqTest", resourceCulture); } }
		internal static string FreqTest_Frequency { get { return ResourceManager.GetString("FreqTest_Frequency", resourceCulture); } }
		internal static string FreqTune { get { return ResourceManager.GetString("FreqTune", resourceCulture); } }
		internal static string GainTest { get { return ResourceManager.GetString("GainTest", resourceCulture); } }
		internal static string GainTune { get { return ResourceManager.GetString("GainTune", resourceCulture); } }
		internal static string IonOffsetTune { get { return ResourceManager.GetString("IonOffsetTune", resourceCulture); } }
		internal static string IonRatioTune { get { return ResourceManager.GetString("IonRatioTune", resourceCulture); } }
		internal static string LeakTest { get { return ResourceManager.GetString("LeakTest", resourceCulture); } }
		internal static string LeakTest_GasIsOff { get { return ResourceManager.GetString("LeakTest_GasIsOff", resourceCulture); } }
		internal static string LeakTest_GasIsOn { get { return ResourceManager.GetString("LeakTest_GasIsOn", resourceCulture); } }
		internal static string LeakTest_Leakage { get { return ResourceManager.GetString("LeakTest_Leakage", resourceCulture); } }
		internal static string LensTest { get { return ResourceManager.GetString("LensTest", resourceCulture); } }
		internal static string LensTune_ElectronLens { get { return ResourceManager.GetString("LensTune_ElectronLens", resourceCulture); } }
		internal static string LensTune_ElectronsEnergy { get { return ResourceManager.GetString("LensTune_ElectronsEnergy", resourceCulture); } }
		internal static string LensTune_EmissionCurrent { get { return ResourceManager.GetString("LensTune_EmissionCurrent", resourceCulture); } }
		internal static string LensTune_Lens1 { get { return ResourceManager.GetString("LensTune_Lens1", resourceCulture); } }
		internal static string LensTune_Lens2 { get { return ResourceManager.GetString("LensTune_Lens2", resourceCulture); } }
		internal static string LensTune_Lens3 { get { return ResourceManager.GetString("LensTune_Lens3", resourceCulture); } }
		internal static string LensTune_PrefilterOffset { get { return ResourceManager.GetString("LensTune_PrefilterOffset", resourceCulture); } }
		internal static string MassTune { get { return ResourceManager.GetString("MassTune", resourceCulture); } }
		internal static string PowerSupplyTest { get { return ResourceManager.GetString("PowerSupplyTest", resourceCulture); } }
		internal static string PowerSupplyTest_AnalogPartN15 { get { return ResourceManager.GetString("PowerSupplyTest_AnalogPartN15", resourceCulture); } }
		internal static string PowerSupplyTest_AnalogPartP15 { get { return ResourceManager.GetString("PowerSupplyTest_AnalogPartP15", resourceCulture); } }
		internal static string PowerSupplyTest_AnalogPartP5 { get { return ResourceManager.GetString("PowerSupplyTest_AnalogPartP5", resourceCulture); } }
		internal static string PowerSupplyTest_DcBoardN550 { get { return ResourceManager.GetString("PowerSupplyTest_DcBoardN550", resourceCulture); } }
		internal static string PowerSupplyTest_DcBoardP550 { get { return ResourceManager.GetString("PowerSupplyTest_DcBoardP550", resourceCulture); } }
		internal static string PowerSupplyTest_DetectorN19 { get { return ResourceManager.GetString("PowerSupplyTest_DetectorN19", resourceCulture); } }
		internal static string PowerSupplyTest_DetectorP19 { get { return ResourceManager.GetString("PowerSupplyTest_DetectorP19", resourceCulture); } }
		internal static string PowerSupplyTest_DigitalPartP5 { get { return ResourceManager.GetString("PowerSupplyTest_DigitalPartP5", resourceCulture); } }
		internal static string PowerSupplyTest_GeneratorCurrent { get { return ResourceManager.GetString("PowerSupplyTest_GeneratorCurrent", resourceCulture); } }
		internal static string PowerSupplyTest_GeneratorN24 { get { return ResourceManager.GetString("PowerSupplyTest_GeneratorN24", resourceCulture); } }
		internal static string PowerSupplyTest_GeneratorP28 { get { return ResourceManager.GetString("PowerSupplyTest_GeneratorP28", resourceCulture); } }
		internal static string PowerSupplyTest_GeneratorP36 { get { return ResourceManager.GetString("PowerSupplyTest_GeneratorP36", resourceCulture); } }
		internal static string PowerSupplyTest_LensesN150 { get { return ResourceManager.GetString("PowerSupplyTest_LensesN150", resourceCulture); } }
		internal static string PowerSupplyTest_LensesP150 { get { return ResourceManager.GetString("PowerSupplyTest_LensesP150", resourceCulture); } }
		internal static string PowerSupplyTest_P24 { get { return ResourceManager.GetString("PowerSupplyTest_P24", resourceCulture); } }
		internal static string PowerSupplyTest_Processor { get { return ResourceManager.GetString("PowerSupplyTest_Processor", resourceCulture); } }
		internal static string PowerSupplyTest_ProcessorCore { get { return ResourceManager.GetString("PowerSupplyTest_ProcessorCore", resourceCulture); } }
		internal static string PowerSupplyTest_ProcessorFlash { get { return ResourceManager.GetString("PowerSupplyTest_ProcessorFlash", resourceCulture); } }
		internal static string PowerSupplyTest_ProcessorRom { get { return ResourceManager.GetString("PowerSupplyTest_ProcessorRom", resourceCulture); } }
		internal static string PowerSupplyTest_VacuumP12 { get { return ResourceManager.GetString("PowerSupplyTest_VacuumP12", resourceCulture); } }
		internal static string ReportTest { get { return ResourceManager.GetString("ReportTest", resourceCulture); } }
		internal static string ReportTest_Failed { get { return ResourceManager.GetString("ReportTest_Failed", resourceCulture); } }
		internal static string ReportTest_IonSource { get { return ResourceManager.GetString("ReportTest_IonSource", resourceCulture); } }
		internal static string ReportTest_Leak { get { return ResourceManager.GetString("ReportTest_Leak", resourceCulture); } }
		internal static string ReportTest_MassScale { get { return ResourceManager.GetString("ReportTest_MassScale", resourceCulture); } }
		internal static string ReportTest_Multiplier { get { return ResourceManager.GetString("ReportTest_Multiplier", resourceCulture); } }
		internal static string ReportTest_Passed { get { return ResourceManager.GetString("ReportTest_Passed", resourceCulture); } }
		internal static string ReportTest_Resolution { get { return ResourceManager.GetString("ReportTest_Resolution", resourceCulture); } }
		internal static string ReportTune { get { return ResourceManager.GetString("ReportTune", resourceCulture); } }
		internal static string ReportTune_ChemicalIonization { get { return ResourceManager.GetString("ReportTune_ChemicalIonization", resourceCulture); } }
		internal static string ReportTune_ElectronIonization { get { return ResourceManager.GetString("ReportTune_ElectronIonization", resourceCulture); } }
		internal static string ResolutionTune { get { return ResourceManager.GetString("ResolutionTune", resourceCulture); } }
		internal static string RodTest { get { return ResourceManager.GetString("RodTest", resourceCulture); } }
		internal static string RodTest_Average { get { return ResourceManager.GetString("RodTest_Average", resourceCulture); } }
		internal static string RodTest_PairA { get { return ResourceManager.GetString("RodTest_PairA", resourceCulture); } }
		internal static string RodTest_PairB { get { return ResourceManager.GetString("RodTest_PairB", resourceCulture); } }
		internal static string RodTest_PolarityChange { get { return ResourceManager.GetString("RodTest_PolarityChange", resourceCulture); } }
		internal static string SetTune { get { return ResourceManager.GetString("SetTune", resourceCulture); } }
		internal static string Sign_False { get { return ResourceManager.GetString("Sign_False", resourceCulture); } }
		internal static string Sign_True { get { return ResourceManager.GetString("Sign_True", resourceCulture); } }
		internal static string SystemTest { get { return ResourceManager.GetString("SystemTest", resourceCulture); } }
		internal static string SystemTest_IsotopeMass { get { return ResourceManager.GetString("SystemTest_IsotopeMass", resourceCulture); } }
		internal static string SystemTest_Mass { get { return ResourceManager.GetString("SystemTest_Mass", resourceCulture); } }
		internal static string SystemTest_MassesRatio { get { return ResourceManager.GetString("SystemTest_MassesRatio", resourceCulture); } }
		internal static string SystemTest_MassWidth { get { return ResourceManager.GetString("SystemTest_MassWidth", resourceCulture); } }
		internal static string TestReportTemplate { get { return ResourceManager.GetString("TestReportTemplate", resourceCulture); } }
		internal static string TuneReportTemplate { get { return ResourceManager.GetString("TuneReportTemplate", resourceCulture); } }
	}
}
