// Combine.Base and CommonClasses both hold a CalculationSettings; the editor means the
// settings of a Combine section.
global using CalculationSettings = Welnovel.Analytic31.Combine.Base.CalculationSettings;
