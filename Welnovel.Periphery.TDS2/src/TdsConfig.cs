/*
 * Exposes a parameter set whose values read and write each original parameter's Assigned value and
 * whose change events are forwarded under the parameter's id. ParamsFilter decides membership:
 * normally the control-assigned and control-limit-assigned parameters plus Mode. While
 * GetStateForTransfering reads State, a flag switches the filter to a mode-dependent set without
 * Mode.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Welnovel.Panel.Common;
using Param = Welnovel.Panel.Common.Param;

namespace Welnovel.Periphery.TDS2
{
    public class TdsConfig : TdsDirectParamsSet
    {
        private bool _configTransferingFlag;

        private const string ModeParamId = "Mode";

        protected override bool ParamsFilter(Param param)
        {
            // Outside a transfer, and for any Mode value not handled below, control falls through
            // to the category check at the end.
            if (_configTransferingFlag)
            {
                if (param.Id.ParamId == ModeParamId)
                {
                    return false;// 不包含模式，避免模式被切换
                }
                // A parameter passes if it is listed for the current mode or belongs to no mode
                // list; for example, in Annealing a parameter listed only for Analysis is dropped.
                switch (Mode)
                {
                    case TdsWorkMode.Analysis:
                        return TdsMode.AnalysisParams.Contains(param.Id.ParamId) || !TdsMode.AllFilterParams.Contains(param.Id.ParamId);
                    case TdsWorkMode.Conditioning:
                        return TdsMode.ConditioningParams.Contains(param.Id.ParamId) || !TdsMode.AllFilterParams.Contains(param.Id.ParamId);
                    case TdsWorkMode.TrapCleaning:
                        return TdsMode.TrapCleaningParams.Contains(param.Id.ParamId) || !TdsMode.AllFilterParams.Contains(param.Id.ParamId);
                    case TdsWorkMode.TrapTest:
                        return TdsMode.TrapTestParams.Contains(param.Id.ParamId) || !TdsMode.AllFilterParams.Contains(param.Id.ParamId);
                    case TdsWorkMode.Annealing:
                        return TdsMode.AnnealingParams.Contains(param.Id.ParamId) || !TdsMode.AllFilterParams.Contains(param.Id.ParamId);
                }
            }
            return param.Info.Category.HasFlag(ParamCategory.ControlAssigned) || param.Info.Category.HasFlag(ParamCategory.ControlLimitAssigned) || param.Id.ParamId == ModeParamId;
        }
        public override string GetStateForTransfering()
        {
            try
            {
                // The flag is on only while State is read, and finally clears it even if that read
                // throws.
                _configTransferingFlag = true;
                return State;
            }
            finally
            {
                _configTransferingFlag = false;
            }
        }

        public TdsWorkMode Mode
        {
            // The value is stored as an int keyed by this accessor's method and cast back to the
            // enum.
            get { return (TdsWorkMode)GetValue<int>(MethodBase.GetCurrentMethod()); }
            set { SetValue(MethodBase.GetCurrentMethod(), (int)value); }
        }

        protected override Func<object> GetGetter(Param param, Param originalParam)
        {
            return () => originalParam.Assigned;
        }

        protected override Action<object> GetSetter(Param param, Param originalParam)
        {
            return o => originalParam.Assigned = o;
        }

        protected override void OnParamAdded(Param param, Param originalParam)
        {
            base.OnParamAdded(param, originalParam);
            // The handler re-raises any property change of the original under its ParamId on this
            // set.
            originalParam.PropertyChanged += OriginalParamPropertyChanged;
        }

        private void OriginalParamPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var param = sender as Param;
            if (param == null)
            {
                return;
            }
            RaisePropertyChanged(param.Id.ParamId);
        }
    }
}
