using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData;

namespace Welnovel.Periphery.LAS2.Helpers
{
    public static class MethodHelper
    {
        /// <summary>
        /// Time one pre-dose wash takes (carriage to the port or vial, needles down, syringe filled and
        /// emptied, needles up), in seconds; this project's own estimate.
        /// </summary>
        public const double WashCycleSeconds = 30;

        /// <summary>
        /// One tab-indented "name : value" line per described setting of the mode, in PropertyOrder
        /// order; names come from the resources by the PropertyDescription key.
        /// </summary>
        public static string MethodToString(LASMode mode)
        {
            if (mode == null) return string.Empty;
            var text = new StringBuilder();
            foreach (var property in typeof(LASMode).GetProperties().OrderBy(p => p.GetOrder()))
            {
                var description = property.GetAttribute<PropertyDescriptionAttribute>();
                if (description == null) continue;
                var name = Properties.Resources.ResourceManager.GetString(description.NameKey) ?? property.Name;
                text.AppendLine(string.Format("\t{0} : {1}", name, property.GetValue(mode, null)));
            }
            return text.ToString();
        }

        /// <summary>
        /// Gives a mode whose name an earlier mode of the list already has the first free name
        /// "name (2)", "name (3)"...
        /// </summary>
        public static void CheckMethodNames<T>(ObservableCollection<T> modes) where T : IMode
        {
            for (var i = 1; i < modes.Count; i++)
            {
                var baseName = modes[i].MethodName;
                var name = baseName;
                for (var n = 2; modes.Take(i).Any(m => m.MethodName == name); n++)
                {
                    name = string.Format("{0} ({1})", baseName, n);
                }
                modes[i].MethodName = name;
            }
        }

        /// <summary>Seconds the enabled pre-dose washes of the current mode take.</summary>
        public static double CalculateWashingTime(IAutosamplerModel model)
        {
            var mode = model.Mode;
            var washes = (mode.CheckWashingPortBeforeDose ? mode.WashingPortBeforeDoseNumber : 0)
                         + (mode.CheckWashingInjectionPortBeforeDose ? mode.WashingInjectionPortBeforeDoseNumber : 0)
                         + (mode.CheckSolventWashingInVialBeforeDose ? mode.SolventWashingInVialBeforeDoseNumber : 0);
            return washes * WashCycleSeconds;
        }
    }

    public static class ConverterHelper
    {
        /// <summary>The localized text of an autosampler error code, or the code itself when it has none.</summary>
        public static string ErrorIdToStringConverter(int errorId)
        {
            var description = ((AsError)errorId).GetDescription();
            return (description == null ? null : Properties.Resources.ResourceManager.GetString(description)) ?? errorId.ToString();
        }
    }
}
