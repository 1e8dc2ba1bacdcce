using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Converter.Logger;
using Welnovel.Panel.TaskManager.Helpers;
using Welnovel.Periphery.Pal.PalInjectionMethods;

namespace Welnovel.Periphery.Pal
{
    /// <summary>
    /// Injection mode for fibre extraction; it needs the arrow tool and an agitator, uses the arrow
    /// injector type and accepts the same racks as headspace.
    /// </summary>
    public class SPMEMode : InjectionMode
    {
        #region Fields

        private string _name = "SPME";
        private IEnumerable<IPalMethod> _methods = 
            new ObservableCollection<IPalMethod>();

        private const string injector_description = "ArrowInjectorDescription";
        private const string rack_description = "RackDescription";
        private const string wash_station_description = "StandardWashStationDescription";
        private const string agitator_description = "AgitatorDescription";
        private const string tool_liquid_description = "ToolLiquidD7_57Description";
        private const string tool_gas_description = "ToolGas2500Description";
        private const string tool_spme_arrow_description = "ToolSPMEArrowDescription";
        private const string spme_arrow_cond_description = "SPMEArrowCondDescription";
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

        public override bool CheckInjectionModeAvailability(IEnumerable<PalModule> modules)
        {
            bool result = CheckInjectionModeAvailability(new ObservableCollection<PalModule>(modules));
            EventsLogger.Info(this, Name + ": " + result);
            return result;
        }

        /// <summary>
        /// With no stored methods a fresh SPME method becomes selected; otherwise the last stored
        /// method does.
        /// </summary>
        public override void ProvideModules(IEnumerable<PalModule> modules)
        {
            SelectedMethod = !Methods.Any() ?  new PalSPMEInjectionMode() : Methods.LastOrDefault();

            // The selected method gets filled here and again in the loop when it is also in
            // Methods, so each fill appends to lists that already hold entries.
            ProvideModules(new ObservableCollection<PalModule>(modules), SelectedMethod as PalSPMEInjectionMode);
            foreach (var method in Methods)
            {
                ProvideModules(new ObservableCollection<PalModule>(modules), method as PalSPMEInjectionMode);
            }
        }

        public override void CreateNewMethod(IEnumerable<PalModule> modules)
        {
            // The name carries the creation minute, so two methods created within the same minute
            // get the same name.
            var pal = new PalSPMEInjectionMode { MethodName = "SPME method " + DateTime.Now.ToLocalTime().ToString("MM dd yyyy HH mm") };
            SelectedMethod = pal;
            ProvideModules(new ObservableCollection<PalModule>(modules), SelectedMethod as PalSPMEInjectionMode);
        }

        public override void CopyMethod(IEnumerable<PalModule> modules)
        {
            // The clone is a separate object, so changing the copy leaves the original method
            // untouched; this cast yields null when the selected method is not an SPME method.
            var pal = Serializer.Clone(SelectedMethod as PalSPMEInjectionMode);
            ProvideModules(new ObservableCollection<PalModule>(modules), pal);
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
                string message = String.Format("SPME injection mode is not available for vial '{0}'", job.VialAdress.FullAdress);
                reportMessages.Add(message);
            }

            if (!AnalysesCheckHelper.CheckRackAndMethodCompatibility(job, availableModules, IsRackSPME))
            {
                string message = String.Format("Vial '{0}': SPME injection is not available for this type of rack", job.VialAdress.FullAdress);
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
        /// Besides the common checks, fibre extraction needs the arrow tool and an agitator among
        /// the module types.
        /// </summary>
        private bool CheckInjectionModeAvailability(ObservableCollection<PalModule> modules)
        {
            var types = modules.Select(x => x.Type);

            return AnalysesCheckHelper.CheckCommon(modules) && types.Contains(tool_spme_arrow_description) &&
                   types.Contains(agitator_description);
        }

        private void ProvideModules(ObservableCollection<PalModule> modules, IPalMethod method)
        {
            PalSPMEInjectionMode spmeMethod = method as PalSPMEInjectionMode;
            if (spmeMethod != null)
            {
                // Only modules typed as arrow injectors are listed here, not the plain injectors
                // used by the other modes.
                var injectors =
                    modules.Where(x => Equals(x.Type, injector_description)).Select(x => x.Name).ToList();
                spmeMethod.Injectors = spmeMethod.Injectors.AddRange(injectors);

                var gc =
                    modules.Where(x => Equals(x.Type, gc_description))
                        .Select(x => x.Name)
                        .ToList();
                spmeMethod.GCList = spmeMethod.GCList.AddRange(gc);

                var agi = modules.Where(x => Equals(x.Type, agitator_description)).Select(x => x.Name).ToList();
                spmeMethod.Agitators = spmeMethod.Agitators.AddRange(agi);

                var syringes =
                    modules.Where(x => Equals(x.Type, tool_spme_arrow_description)).Select(x => x.Name).ToList();
                spmeMethod.Syringes = spmeMethod.Syringes.AddRange(syringes);

                var condPorts =
                    modules.Where(x => Equals(x.Type, spme_arrow_cond_description)).Select(x => x.Name).ToList();
                spmeMethod.ConditioningPorts = spmeMethod.ConditioningPorts.AddRange(condPorts);
                // Conditioning is optional, so "None" is always offered, and added only once even
                // when the fill runs again.
                if (!spmeMethod.ConditioningPorts.Contains("None")) spmeMethod.ConditioningPorts.Add("None");

                var washstations =
                    modules.Where(x => Equals(x.Type, wash_station_description)).Select(x => x.Name).ToList();
                // Wash station modules fill the internal standard station list; "None" follows so
                // that this step can be left out.
                spmeMethod.InternalStdStations = spmeMethod.InternalStdStations.AddRange(washstations);
                if (!spmeMethod.InternalStdStations.Contains("None")) spmeMethod.InternalStdStations.Add("None");
            }
        }

        /// <summary>
        /// The same rack names as headspace; substring matching applies.
        /// </summary>
        private bool IsRackSPME(string rackItemValue)
        {
            return new List<string> { "10-CV NoCap", "10-CV Magnetic", "20-CV Magnetic", "DeCapper 10mL", "DeCapper 20mL" }.
                Any(x => rackItemValue.Contains(x));
        }
    }
}
