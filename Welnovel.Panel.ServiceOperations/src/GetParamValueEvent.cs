/*
 * Reads one instrument parameter, measured or assigned as ParamType selects, into a named variable
 * of the owning operation. DoWork looks the parameter up and assigns Value. The Value setter then
 * asks OnGetValues for the operation's variables and writes to the first one whose Id equals
 * VariableId, so later formula steps see the new number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.ServiceOperations
{
    public class GetParamValueEvent : ParamDependentEvent, IVariableDependentEvent
    {
        private string _variableId = Properties.Resources.GetParamValueEvent__ChangeVariable;
        private double _value;
        public string VariableId
        {
            get { return _variableId; }
            set { SetProperty(ref _variableId, value); }
        }

        public double Value
        {
            get { return _value; }
            set
            {
                SetProperty(ref _value, value);
                // With no subscriber or no matching Id, only this event's Value changes. The
                // Variable objects come from the container events, so a write here updates them.
                var variables = RaiseOnGetValues();
                if (variables == null) return;
                var variable = variables.FirstOrDefault(v => v.Id == VariableId);
                if (variable == null) return;
                variable.Value = value;
            }
        }

        public override string Description
        {
            get { return Properties.Resources.GetParamValueEvent_Description; }
        }

        protected override void DoWork()
        {
            var param = Instrument.Params[ParamId.ToId()];
            // A parameter the instrument does not have is skipped without error.
            if (param == null)
                return;
            switch (ParamType)
            {
                case ParamType.Measured:
                    Value = param.GetValue<double>(p => p.Measured);
                    break;
                case ParamType.Assigned:
                    Value = param.GetValue<double>(p => p.Assigned);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override bool IsFinished()
        {
            return true;
        }

        public override ServiceOperationEvent CreateInstance()
        {
            return new GetParamValueEvent();
        }

        public event Func<IEnumerable<Variable>> OnGetValues;
        protected IEnumerable<Variable> RaiseOnGetValues()
        {
            var handler = OnGetValues;
            return handler != null ? handler() : null;
        }
    }
}
