using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Converter.Logger;
using Welnovel.Panel.TaskManager.Helpers;
using Welnovel.Periphery.Pal.PalInjectionMethods;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Periphery.Pal
{
    /// <summary>
    /// Injection mode for headspace sampling; it needs a gas syringe tool and an agitator, and only
    /// accepts the headspace vial racks listed in IsRackHeadspace.
    /// </summary>
    public class HeadspaceMode : InjectionMode
    {
        #region Fields

        private string _name = "Headspace";
        private IEnumerable<IPalMethod> _methods = 
            new ObservableCollection<IPalMethod>();

        private const string injector_description = "InjectorDescription";
        private const string rack_description = "RackDescription";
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
            // With no stored methods a fresh headspace method becomes selected; otherwise the last
            // stored method does.
            SelectedMethod = !Methods.Any() ?  new PalHeadspaceInjectionMode() : Methods.LastOrDefault();

            // The selected method gets filled here and again in the loop when it is also in
            // Methods, so each fill appends to lists that already hold entries.
            ProvideModules(new ObservableCollection<PalModule>(modules), SelectedMethod as PalHeadspaceInjectionMode);
            foreach (var method in Methods)
            {
                ProvideModules(new ObservableCollection<PalModule>(modules), method as PalHeadspaceInjectionMode);
            }
        }

        public override void CreateNewMethod(IEnumerable<PalModule> modules)
        {
            // The name carries the creation minute, so two methods created within the same minute
            // get the same name.
            var pal = new PalHeadspaceInjectionMode { MethodName = "Headspace method " + DateTime.Now.ToLocalTime().ToString("MM dd yyyy HH mm") };
            SelectedMethod = pal;
            ProvideModules(new ObservableCollection<PalModule>(modules), SelectedMethod as PalHeadspaceInjectionMode);
        }

        public override void CopyMethod(IEnumerable<PalModule> modules)
        {
            // The clone is a separate object, so changing the copy leaves the original method
            // untouched; this cast yields null when the selected method is not a headspace method.
            var pal = Serializer.Clone(SelectedMethod as PalHeadspaceInjectionMode);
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
                string message = String.Format("Headspace injection mode is not available for vial '{0}'", job.VialAdress.FullAdress);
                reportMessages.Add(message);
            }

            if (!AnalysesCheckHelper.CheckRackAndMethodCompatibility(job, availableModules, IsRackHeadspace))
            {
                string message = String.Format("Vial '{0}': Headspace injection is not available for this type of rack", job.VialAdress.FullAdress);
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
        /// Methods of any other type are skipped. Module names are matched to list slots by their
        /// Type description string.
        /// </summary>
        private void ProvideModules(ObservableCollection<PalModule> modules, IPalMethod method)
        {
            PalHeadspaceInjectionMode hsMethod = method as PalHeadspaceInjectionMode;
            if (hsMethod != null)
            {
                var injectors =
                    modules.Where(x => Equals(x.Type, injector_description)).Select(x => x.Name).ToList();
                // The result of AddRange is assigned back, so the property holds whatever that
                // call returns.
                hsMethod.Injectors = hsMethod.Injectors.AddRange(injectors);

                var gc =
                    modules.Where(x => Equals(x.Type, gc_description))
                        .Select(x => x.Name)
                        .ToList();
                hsMethod.GCList = hsMethod.GCList.AddRange(gc);

                var agi = modules.Where(x => Equals(x.Type, agitator_description)).Select(x => x.Name).ToList();
                hsMethod.Agitators = hsMethod.Agitators.AddRange(agi);

                var syringes = modules.Where(x => Equals(x.Type, tool_gas_description)).Select(x => x.Name).ToList();
                hsMethod.Syringes = hsMethod.Syringes.AddRange(syringes);

            }
        }

        /// <summary>
        /// Besides the common checks, headspace needs a gas syringe tool and an agitator among the
        /// module types.
        /// </summary>
        private bool CheckInjectionModeAvailability(ObservableCollection<PalModule> modules)
        {
            var types = modules.Select(x => x.Type);

            return AnalysesCheckHelper.CheckCommon(modules) && types.Contains(tool_gas_description) &&
                   types.Contains(agitator_description);
        }

        /// <summary>
        /// Substring match: any rack value that contains one of these names counts, including
        /// longer names built on them.
        /// </summary>
        private bool IsRackHeadspace(string rackItemValue)
        {
            return new List<string> { "10-CV NoCap", "10-CV Magnetic", "20-CV Magnetic", "DeCapper 10mL", "DeCapper 20mL"}.
                Any(x => rackItemValue.Contains(x));
        }
    }
}
