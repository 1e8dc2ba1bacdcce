/*
 * Validates PAL jobs against the modules currently available. A module collection must contain
 * injector, rack and GC types. A job's sample rack must support the job's method and hold the
 * requested vial. Both job checks take the job's "sampleRack" parameter value, find the module
 * whose Reference equals it, and then read one named parameter of that module. Any failure along
 * that chain yields false rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Welnovel.Periphery.Pal
{
    internal class PalAnalysesCheckHelper
    {
        /// <summary>
        /// Module Type values, matched by exact string comparison.
        /// </summary>
        private const string injector_description = "InjectorDescription";
        private const string rack_description = "RackDescription";
        private const string agitator_description = "AgitatorDescription";
        private const string tool_liquid_description = "ToolLiquidD7_57Description";
        private const string tool_gas_description = "ToolGas2500Description";
        private const string gc_description = "GCDescription";
        
        /// <summary>
        /// True only when injector, rack and GC types all appear among the module types; agitator
        /// and tool types are not required.
        /// </summary>
        public bool CheckCommon(ObservableCollection<PalModule> modules)
        {
            var list = modules.Select(x => x.Type);
            return list.Contains(injector_description) && list.Contains(rack_description) && list.Contains(gc_description);
        }

        /// <summary>
        /// The delegate receives the rack's RackItemType value and decides compatibility. A missing
        /// sampleRack parameter, rack module or RackItemType throws inside the try and returns
        /// false, as does any exception from the delegate.
        /// </summary>
        public bool CheckRackAndMethodCompatibility(PalJob job, IEnumerable<PalModule> availableModules, Converter<string, bool> isRackCompatibleForMethod)
        {
            try
            {
                var sampleRackParamValue = job.Parameters
                                              .Where(x => Equals(x.xKey, "sampleRack"))
                                              .FirstOrDefault().Value.ToString();
                
                var availableRackTypeParam = GetAvailableRack(sampleRackParamValue, availableModules).Parameters
                                                              .Where(x => Equals(x.xKey, "RackItemType"))
                                                              .FirstOrDefault();
                
                if (!isRackCompatibleForMethod.Invoke(availableRackTypeParam.Value))
                    return false;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Example: with MaxIndex "54", vial 54 passes and vial 55 fails. A non-numeric MaxIndex or
        /// any missing lookup is caught and returns false. Vial numbers of zero or below are not
        /// rejected here.
        /// </summary>
        public bool CheckVialNumber(int vialNumber, PalJob job, IEnumerable<PalModule> availableModules)
        {
            try
            {
                var sampleRackParamValue = job.Parameters
                                              .Where(x => Equals(x.xKey, "sampleRack"))
                                              .FirstOrDefault().Value.ToString();

                var availableNumberOfVialsParam = GetAvailableRack(sampleRackParamValue, availableModules).Parameters
                                                                  .Where(x => Equals(x.xKey, "MaxIndex"))
                                                                  .FirstOrDefault();

                if (vialNumber > int.Parse(availableNumberOfVialsParam.Value))
                    return false;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns null when no module's Reference matches, and the callers' try blocks turn that
        /// into false.
        /// </summary>
        private PalModule GetAvailableRack(string uri, IEnumerable<PalModule> availableModules)
        {
            return availableModules.Where(x => Equals(x.Reference, uri)).FirstOrDefault();
        }
    }
}
