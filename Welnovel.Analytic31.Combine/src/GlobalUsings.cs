// Combine.Base and Welnovel.Analytic31.CommonClasses both hold a CalculationSettings; the Combine files mean the
// settings of a Combine section. The Model and Reference helper namespaces repeat some classes.
global using CalculationSettings = Welnovel.Analytic31.Combine.Base.CalculationSettings;
global using LinearChange = Welnovel.Chromatogram.Model.Helpers.LinearChange;
global using Extrapolation = Welnovel.Chromatogram.Model.Helpers.Extrapolation;
global using Extras = Welnovel.Chromatogram.Model.Extras;
global using PeakWrapper = Welnovel.Analytic31.Combine.Base.PeakWrapper;
global using Extra = Welnovel.Chromatogram.Model.Extra;
global using Component = Welnovel.Reference.Component;
global using Line = Welnovel.Chromatogram.Model.Helpers.Line;
// The standards name the parameter-key constants of Combine.Base CombineBase also CombineConstants and CombineConst.
global using CombineConstants = Welnovel.Analytic31.Combine.Base.CombineBase;
global using CombineConst = Welnovel.Analytic31.Combine.Base.CombineBase;
