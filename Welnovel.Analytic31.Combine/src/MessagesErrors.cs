/*
 * Holds process-wide, settable error text and error lists grouped by topic: input data, reference,
 * octane number, pressure, density, molar mass, normative, uncertainty and sum checks. Nothing
 * here initializes them, so every list stays null until some caller assigns it.
 */
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public static class MessagesErrors
    {
        public static string InputDataError { get; set; }
        public static List<string> InputDataErrors { get; set; }

        public static string RefError { get; set; }

        public static string OctaneNumberError { get; set; }
        public static List<string> OctaneNumberErrors { get; set; }

        public static string PressureError { get; set; }
        public static List<string> PressureErrors { get; set; }

        public static string DensityError { get; set; }
        public static List<string> DensityErrors { get; set; }

        public static string MolarMassError { get; set; }
        public static List<string> MolarMassErrors { get; set; }

        public static List<string> NormativeErrors { get; set; }

        public static List<string> UncertaintyErrors { get; set; }

        public static List<string> SumErrors { get; set; }
    }
}
