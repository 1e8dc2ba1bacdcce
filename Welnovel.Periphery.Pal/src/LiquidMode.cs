using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Converter.Logger;
using Welnovel.Panel.TaskManager.Helpers;

namespace Welnovel.Periphery.Pal
{
    /// <summary>
    /// Injection mode for liquid samples; it needs a liquid syringe tool and a standard wash
    /// station, and only accepts the small vial racks listed in IsRackLiquid.
    /// </summary>
    public class LiquidMode : InjectionMode
    {
        #region Fields

        private string _name = "Liquid";
        private IEnumerable<IPalMethod> _methods =
            new ObservableCollection<IPalMethod>();

        private const string injector_description = "InjectorDescription";
        private const string rack_description = "RackDescription";
        private const string wash_station_description = "StandardWashStationDescription";
        private const string agitator_description = "AgitatorDescription";
        private const string tool_liquid_description = "ToolLiquidD7_57Description";
        private const string tool_gas_description = "ToolGas2500Description";
        private const string gc_description = "GCDescription";

        #endregion

        #region implemented abstract members of InjectionMode

        public override string Name
        {
            get { return _name; }
            protected set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public override IEnumerable<IPalMethod> Methods
        {
            get { return _methods; }
            set
            {
                _methods = value;
                OnPropertyChanged("Methods");
            }
        }

        /// <summary>
        /// Wraps the module list in a new collection, runs the private check and logs the mode name
        /// with the result.
        /// </summary>
        public override bool CheckInjectionModeAvailability(IEnumerable<PalModule> modules)
        {
            bool result = CheckInjectionModeAvailability(new ObservableCollection<PalModule>(modules));
            EventsLogger.Info(this, Name + ": " + result);
            return result;
        }

        public override void ProvideModules(IEnumerable<PalModule> modules)
        {
            // With no stored methods a fresh liquid method becomes selected; otherwise the last
            // stored method does.
            SelectedMethod = !Methods.Any() ?  new PalLiquidInjectionMode() : Methods.LastOrDefault();

            // The selected method gets filled here and again in the loop when it is also in
            // Methods, so each fill appends to lists that already hold entries.
            ProvideModules(new ObservableCollection<PalModule>(modules), SelectedMethod as PalLiquidInjectionMode);
            foreach (var method in Methods)
            {
                ProvideModules(new ObservableCollection<PalModule>(modules), method as PalLiquidInjectionMode);
            }
        }

        public override void CreateNewMethod(IEnumerable<PalModule> modules)
        {
            // The name carries the creation minute, so two methods created within the same minute
            // get the same name.
            var pal = new PalLiquidInjectionMode { MethodName = "Liquid method " + DateTime.Now.ToLocalTime().ToString("MM dd yyyy HH mm") };
            SelectedMethod = pal;
            ProvideModules(new ObservableCollection<PalModule>(modules), SelectedMethod as PalLiquidInjectionMode);
        }

        public override void CopyMethod(IEnumerable<PalModule> modules)
        {
            // The clone is a separate object, so changing the copy leaves the original method
            // untouched; this cast yields null when the selected method is not a liquid method.
            var pal = Serializer.Clone(SelectedMethod as PalLiquidInjectionMode);
            ProvideModules(new ObservableCollection<PalModule>(modules), pal);
            // The suffix is added after the module fill and before the copy is selected, so the
            // selected copy never carries the source name.
            pal.MethodName += " copy";
            SelectedMethod = pal;
        }

        /// <summary>
        /// Runs every check and collects one message per failed check; an empty list means the job
        /// can start.
        /// </summary>
        public override IEnumerable<string> CheckInjectionModeBeforeStart(PalJob job, IEnumerable<PalModule> availableModules)
        {
            var reportMessages = new List<string>();

            if (!CheckInjectionModeAvailability(availableModules))
            {
                string message = String.Format("Liquid injection mode is not available for vial '{0}'", job.VialAdress.FullAdress);
                reportMessages.Add(message);
            }

            if (!AnalysesCheckHelper.CheckRackAndMethodCompatibility(job, availableModules, IsRackLiquid))
            {
                string message = String.Format("Vial '{0}': Liquid injection is not available for this type of rack", job.VialAdress.FullAdress);
                reportMessages.Add(message);
            }
            if (!AnalysesCheckHelper.CheckVialNumber(job.VialAdress.VialNumber, job, availableModules))
            {
                string message = String.Format("Vial number '{0}' is out of available range", job.VialAdress.FullAdress);
                reportMessages.Add(message);
            }

            return reportMessages;
        }

        #endregion

        /// <summary>
        /// Besides the common checks, liquid injection needs a liquid syringe tool and a wash
        /// station among the module types.
        /// </summary>
        private bool CheckInjectionModeAvailability(ObservableCollection<PalModule> modules)
        {
            var types = modules.Select(x => x.Type);

            return AnalysesCheckHelper.CheckCommon(modules) && types.Contains(tool_liquid_description) &&
                   types.Contains(wash_station_description);
        }

        /// <summary>
        /// Methods of any other type are skipped. Wash stations and liquid syringes are filled in
        /// place of agitators.
        /// </summary>
        private void ProvideModules(ObservableCollection<PalModule> modules, IPalMethod method)
        {
            PalLiquidInjectionMode liquidMethod = method as PalLiquidInjectionMode;
            if (liquidMethod != null)
            {
                var injectors =
                    modules.Where(x => Equals(x.Type, injector_description)).Select(x => x.Name).ToList();
                liquidMethod.Injectors = liquidMethod.Injectors.AddRange(injectors);

                var gc =
                    modules.Where(x => Equals(x.Type, gc_description))
                        .Select(x => x.Name)
                        .ToList();
                liquidMethod.GCList = liquidMethod.GCList.AddRange(gc);

                var washstations =
                    modules.Where(x => Equals(x.Type, wash_station_description)).Select(x => x.Name).ToList();
                liquidMethod.WashStations = liquidMethod.WashStations.AddRange(washstations);

                var syringes =
                    modules.Where(x => Equals(x.Type, tool_liquid_description)).Select(x => x.Name).ToList();
                liquidMethod.Syringes = liquidMethod.Syringes.AddRange(syringes);

            }
        }

        /// <summary>
        /// Substring match: any rack value that contains one of these names counts.
        /// </summary>
        private bool IsRackLiquid(string rackItemValue)
        {
            return new List<string> { "2-CV NoCap", "2-CV NonMagnetic", "DeCapper 2mL", "LNXCappedLiner" }.
                Any(x => rackItemValue.Contains(x));
        }
    }
}
