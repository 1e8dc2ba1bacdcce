/*
 * Storage key prefixes, each formed by appending a section name to MainPrefix; for example,
 * Passport becomes "Analytic31PassportFields". GlobalSettings registers itself with storage under
 * the GlobalSettings key.
 */
namespace Welnovel.Analytic31.CommonClasses
{
    public static class Prefixs
    {
        /// <summary>
        /// Static initializers run in textual order, so MainPrefix must stay first. The other
        /// fields copy its value once at type initialization, and a later assignment to MainPrefix
        /// does not change them.
        /// </summary>
        public static string MainPrefix = "Analytic31";
        
        public static string Passport = MainPrefix + "PassportFields";
        public static string Info = MainPrefix + "InfoFields";
        public static string ProjectSettings = MainPrefix + "ProjectSettings";
        public static string Process = MainPrefix + "Process";
        public static string GlobalSettings = MainPrefix + "GlobalSettings";
        public static string PDASettings = MainPrefix + "PDASettings";
        public static string NoiseSettings = MainPrefix + "NoiseSettings";
        public static string Graph = MainPrefix + "Graph";
        public static string PDAGraph = MainPrefix + "PDAGraph";
        public static string Extension = MainPrefix + "Extension";
        public static string NIST = MainPrefix + "NIST";
        public static string Spectr = MainPrefix + "Spectr";
        public static string SynchroGraph = MainPrefix + "SynchroGraph";
        public static string QualityAnalyse = MainPrefix + "QualityAnalyse";
        public static string OnlinePeakFind = MainPrefix + "OnlinePeakFind";
        public static string ProcessByPrev = MainPrefix + "ProcessByPrev";
        public static string ModBus = MainPrefix + "ModBus";
        public static string MSD = MainPrefix + "MSD";
        public static string Connection = MainPrefix + "Connection";
        public static string Calculation = MainPrefix + "Calculation";
        public static string ProcessByMethod = MainPrefix + "ProcessByMethod";
        public static string ProcessByPlanner = MainPrefix + "ProcessByPlanner";
        public static string DataGridProfiles = MainPrefix + "DataGridProfiles";
        public static string Menu = MainPrefix + "Menu";
        public static string RecentFiles = MainPrefix + "RecentFiles";
        /// <summary>
        /// The suffix here is "MSDMaster", not the field name, so the key is "Analytic31MSDMaster".
        /// </summary>
        public static string DataGridMSDMaster = MainPrefix + "MSDMaster";
    }
}
