/*
 * Evaluates Formula with the operation's variables and writes the result to one instrument
 * parameter, the assigned value by default. If the instrument lacks that parameter but supports
 * ISendParamSupport, DoWork builds a standalone Param and sends it directly. Otherwise it sets
 * Measured or Assigned on the existing parameter. The step finishes as soon as DoWork returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.ServiceOperations.Helpers;

namespace Welnovel.Panel.ServiceOperations
{
    [Serializable]
    public class SetParamEvent : ParamDependentEvent, IVariableDependentEvent
    {
        private string _formula;

        public SetParamEvent()
        {
            // New steps write the assigned value unless ParamType is changed.
            ParamType = ParamType.Assigned;
        }

        public override string Description
        {
            get { return Properties.Resources.SetParamEvent_Description; }
        }

        protected override void DoWork()
        {
            try
            {
                var param = Instrument.Params[ParamId.ToId()];
                // If no OnGetValues handler is attached this is null and ToArray throws.
                var variables = RaiseOnGetValues().ToArray();
                // Each variable is passed to the formula as an Id and value pair. The formula is
                // evaluated before the parameter checks, so a failing formula throws even when the
                // instrument lacks the parameter.
                var value = FunctionExecutor.ExecuteFunction(
                    Formula,
                    from variable in variables
                    select new KeyValuePair<string, double>(variable.Id, variable.Value));

                if (param == null)
                {
                    var instrument = Instrument as ISendParamSupport;
                    if (instrument == null)
                        return;
                    // The Param is built from the id parts alone, with no ParamInfo, only to carry
                    // the value to SendParam.
                    param = new Param(
                        ParamId.DeviceId,
                        ParamId.DeviceNumber,
                        ParamId.ParameterId,
                        (ParamInfo)null,
                        Instrument);
                    // A measured value is sent once and an assigned value twice, each send with
                    // its own fixed selector value. Any other ParamType sends nothing but still
                    // returns.
                    switch (ParamType)
                    {
                        case ParamType.Measured:
                            param.Measured = value;
                            instrument.SendParam(param, () => 0);
                            break;
                        case ParamType.Assigned:
                            param.Assigned = value;
                            instrument.SendParam(param, () => 61);
                            instrument.SendParam(param, () => 126);
                            break;
                    }
                    return;
                }
                    
                // This check guards only the existing-parameter path; the send path above writes
                // whatever value the formula produced.
                if (string.IsNullOrEmpty(Formula))
                    return;

                switch(ParamType)
                {
                    case ParamType.Measured:
                        param.Measured = value;
                        break;
                    case ParamType.Assigned:
                        param.Assigned = value;
                        break;
                }
            }
            catch
            {
                // An empty Formula leaves the parameter unchanged; any other failure ends the
                // operation, as a failing step does.
                if (!string.IsNullOrEmpty(Formula))
                    throw;
            }
        }

        protected override bool IsFinished()
        {
            return true;
        }

        public override ServiceOperationEvent CreateInstance()
        {
            return new SetParamEvent();
        }

        public string Formula
        {
            get { return _formula; }
            set { SetProperty(ref _formula, value); }
        }

        public event Func<IEnumerable<Variable>> OnGetValues;
        protected IEnumerable<Variable> RaiseOnGetValues()
        {
            var handler = OnGetValues;
            return handler != null ? handler() : null;
        }
    }
}
