/*
 * Serializable record of a named calculation set for a project, stamped with the current
 * CombineSettings.Version by the constructor that takes values.
 */
using Welnovel.Analytic31.Combine.Base;
using System;
using System.Collections.ObjectModel;
using System.IO;

namespace Welnovel.Analytic31.Combine
{
    [Serializable]
    public class CombineSettingsStore
    {
        public string Name { get; set; }
        public string Project { get; set; }
        public int Version { get; set; }
        public ObservableCollection<CalculationSettings> Calculations { get; set; }

        public CombineSettingsStore()
        { }

        public CombineSettingsStore(string name, string project, ObservableCollection<CalculationSettings> calculations)
        {
            Name = name;
            Project = project;
            Calculations = calculations;
            Version = CombineSettings.Version;
        }

        public static CombineSettingsStore Default(string project)
        {
            // The name is the last segment of the project path, so projects/gas gives gas, and the
            // calculations are the defaults.
            return new CombineSettingsStore(Path.GetFileName(project), project, CombineSettings.DefaultCalculations());
        }
    }
}
