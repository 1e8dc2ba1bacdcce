/*
 * A cloned parameter set whose values live in Assigned, plus a collection that passes parameter
 * updates to each of its modes. Normally only assigned parameters that are not plugin or hidden
 * parameters pass the filter. While GetStateForTransfering runs, a flag switches the filter to
 * per-work-mode whitelists. The serialized state then holds the current Mode's parameters plus
 * those in no list. Typed properties such as TubeN map by name to TDSA parameter number 1 through
 * the base GetValue and SetValue.
 */
using System;
using System.Linq;
using System.Reflection;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Periphery.TDS2.Properties;

namespace Welnovel.Periphery.TDS2
{
    public class TdsMode : TdsClonedParamsSet
    {
        public const string DefaultModeId = "{96023b5d-53d9-4311-b24d-003069bdd85b}";

        /// <summary>
        /// Set only while GetStateForTransfering runs. It changes what ParamsFilter accepts and
        /// therefore what State serializes.
        /// </summary>
        private bool _modeTransferingFlag;

        public static string DefaultModeName = Resources.DefaultMethodName;

        private static string[] _permanentParams = new string[] { "" };

        public static readonly string[] AnalysisParams = new[]
                                                             {
                                                                 "GnE", "TrapE", "TubeEP", "PurgeEP", "TimeEP", "TubeED", "PurgeED", "TimeED",
                                                                 "TrapEA", "SpeedEA", "TimeEA", "DivEA", "TubeEC", "PurgeEC", "TimeEC", "GnType", "RsrTube",
                                                                 "GcTime", "TapE", "LineE", "Leak", "PurgeType"
                                                             };

        public static readonly string[] ConditioningParams = new[]
                                                             {
                                                                 "TubeEC", "PurgeEC", "TimeEC", "TapE", "LineE", "Leak", "PurgeType"
                                                             };

        public static readonly string[] TrapCleaningParams = new[]
                                                             {
                                                                 "TrapEA", "PurgeEC", "TimeEC", "TapE", "LineE", "Leak", "PurgeType"
                                                             };

        public static readonly string[] TrapTestParams = new[]
                                                             {
                                                                 "GnE", "TrapEA", "SpeedEA", "TimeEA", "DivEA", "GnType",
                                                                 "TapE", "LineE", "Leak", "PurgeType"
                                                             };

        public static readonly string[] AnnealingParams = new[]
                                                             {
                                                                 "TimeA", "AuxE", "TrapEA", "TubeEC", "TapE", "LineE"
                                                             };

        /// <summary>
        /// Union of all whitelists, duplicates kept. It tells whether a parameter belongs to any
        /// mode-specific list.
        /// </summary>
        public static readonly string[] AllFilterParams =
            AnalysisParams.Concat(ConditioningParams).Concat(TrapCleaningParams).Concat(TrapTestParams).Concat(
                AnnealingParams).ToArray();

        protected override bool ParamsFilter(Param param)
        {
            if (_modeTransferingFlag)
            {
                var paramId = param.Id.ParamId;
                // A parameter in no whitelist passes for every work mode. For example, in
                // Conditioning, TubeEC passes through its list. GnE is rejected because it is
                // listed only for Analysis and TrapTest. TubeN, absent from all lists, passes.
                var notFiltered = !AllFilterParams.Contains(paramId);
                switch (Mode)
                {
                    case TdsWorkMode.Analysis: return AnalysisParams.Contains(paramId) || notFiltered;
                    case TdsWorkMode.Conditioning: return ConditioningParams.Contains(paramId) || notFiltered;
                    case TdsWorkMode.TrapCleaning: return TrapCleaningParams.Contains(paramId) || notFiltered;
                    case TdsWorkMode.TrapTest: return TrapTestParams.Contains(paramId) || notFiltered;
                    case TdsWorkMode.Annealing: return AnnealingParams.Contains(paramId) || notFiltered;
                    // Any other Mode value keeps only service-category parameters.
                    default: return param.Info.Category.HasFlag(ParamCategory.Service);
                }
            }
            // Outside a transfer, a parameter needs an assigned value and must not be a plugin or
            // hidden parameter.
            return param.Assigned != null && !param.Info.Category.HasFlag(ParamCategory.Plugin) && !param.Info.Category.HasFlag(ParamCategory.Hide);
        }

        /// <summary>
        /// Modes read and write Assigned instead of the base default Measured, so the typed
        /// properties act on Assigned.
        /// </summary>
        protected override Func<Param, object> GetParamGetter()
        {
            return param => param.Assigned;
        }

        protected override Action<Param, object> GetParamSetter()
        {
            return (param, o) => param.Assigned = o;
        }

        public override string GetStateForTransfering()
        {
            try
            {
                // Reading State here runs the filter with the flag set. The finally block clears
                // the flag even if serialization throws.
                _modeTransferingFlag = true;
                return State;
            }
            finally
            {
                _modeTransferingFlag = false;
            }
        }

        public int TubeN
        {
            // Reads the TDSA parameter number 1 named TubeN, falling back to 1 when it is missing
            // or unassigned.
            get { return GetValue<int>(MethodBase.GetCurrentMethod(), 1); }
            set { SetValue(MethodBase.GetCurrentMethod(), value); }
        }

        public int RsrTubeN
        {
            get { return GetValue<int>(MethodBase.GetCurrentMethod(), 1); }
            set { SetValue(MethodBase.GetCurrentMethod(), value); }
        }

        public double TimeEP
        {
            get { return GetValue<double>(MethodBase.GetCurrentMethod(), 1); }
            set { SetValue(MethodBase.GetCurrentMethod(), value); }
        }

        public double TimeED
        {
            get { return GetValue<double>(MethodBase.GetCurrentMethod(), 1); }
            set { SetValue(MethodBase.GetCurrentMethod(), value); }
        }

        public double TimeEC
        {
            get { return GetValue<double>(MethodBase.GetCurrentMethod(), 1); }
            set { SetValue(MethodBase.GetCurrentMethod(), value); }
        }

        public TdsWorkMode Mode
        {
            // Stored as an int, so a missing parameter gives 0 cast to TdsWorkMode.
            get { return (TdsWorkMode)GetValue<int>(MethodBase.GetCurrentMethod(), 0); }
            set { SetValue(MethodBase.GetCurrentMethod(), (int)value); }
        }

        public double TimeEA
        {
            get { return GetValue<double>(MethodBase.GetCurrentMethod(), 1); }
            set { SetValue(MethodBase.GetCurrentMethod(), value); }
        }
    }

    public class TdsModes : System.Collections.ObjectModel.ObservableCollection<TdsMode>
    {
        public void UpdateParams(params Param[] @params)
        {
            // Passes the same parameter array to UpdateParams of every mode in the collection.
            this.ProcessAll(tdsm => tdsm.UpdateParams(@params));
        }
    }
}
