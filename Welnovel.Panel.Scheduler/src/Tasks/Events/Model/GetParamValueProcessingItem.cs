/*
 * Reads one instrument parameter and stores its value in a named variable of the owning section.
 * DoWork checks, in order, that a parameter id is set, that the instrument has that parameter,
 * that a variable name is set, and that OnGetVariable resolves that name. The owning
 * ProcessingSection subscribes OnGetVariable. Each failed check returns an Error result instead of
 * throwing. ParamType then selects whether the parameter's assigned or measured value is copied.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Scheduler.Properties;
using Welnovel.Panel.Utils;

namespace Welnovel.Panel.Scheduler.Tasks.Events.Model
{
    public class GetParamValueProcessingItem : ParamDependentProcessingItem, IVariableDependentProcessingItem
    {
        #region Fields

        public const string VariableIdPropertyName = "VariableId";
        
        private string _variableId;

        #endregion

        #region Overrides of ProcessingItem

        public override string Id
        {
            get { return "GetParamValueProcessingItem"; }
        }

        public override string Name
        {
            get { return Resources.GetParamValueProcessingItem_Name; }
        }

        protected override ProcessingResult DoWork()
        {
            // The base class starts ParamId as a new ParamId, so it is null here only if it was
            // set to null.
            if (ParamId == null) return new ProcessingResult(this, ProcessingStatus.Error, "Не задан идентификатор параметра");

            Param param = Instrument.Params[ParamId.ToId()];
            if (param == null) return new ProcessingResult(this, ProcessingStatus.Error, string.Format("Отсутствует параметр {0}", ParamId));

            if (string.IsNullOrEmpty(VariableId)) return new ProcessingResult(this, ProcessingStatus.Error, "Не задана переменная");

            // With no subscriber, for example when the item is not in a ProcessingSection's Items,
            // variable stays null and the next line reports it as missing.
            ProcessingVariable variable = OnGetVariable?.Invoke(this, VariableId);

            if (variable == null) return new ProcessingResult(this, ProcessingStatus.Error, "Переменная " + VariableId + " отсуствует");

            // Only Assigned and Measured are handled; any other ParamType throws out of Work
            // rather than returning an Error result.
            switch (ParamType)
            {
                case ParamType.Assigned:
                    // The lambda picks which field of the parameter ParamValueHelper reads, and
                    // the value is taken as a double.
                    variable.Value = ParamValueHelper.GetValue<double>(param, p => p.Assigned);
                    break;

                case ParamType.Measured:
                    variable.Value = ParamValueHelper.GetValue<double>(param, p => p.Measured);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            return new ProcessingResult(this, ProcessingStatus.Succided, string.Format("Переменной {0} присвоено значение {1}", VariableId, variable.Value));
        }
        
        #endregion
        
        #region Properties
        
        public string VariableId
        {
            get { return _variableId; }
            set
            {
                SetProperty(ref _variableId, value, VariableIdPropertyName);
            }
        }

        #endregion

        #region Overrides of ProcessingItem
        
        public override ProcessingItem CreateInstance()
        {
            return new GetParamValueProcessingItem();
        }
        
        #endregion

        #region Events

        /// <summary>
        /// The section subscribes this when the item enters its Items and unsubscribes it when the
        /// item leaves; it answers with the first variable whose Id matches.
        /// </summary>
        public event Func<IVariableDependentProcessingItem, string, ProcessingVariable> OnGetVariable;

        public event Func<IVariableDependentProcessingItem, IEnumerable<ProcessingVariable>> OnGetVariables;

        #endregion

        #region Implementation of IVariableDependentProcessingItem

        /// <summary>
        /// Null when no section has subscribed; otherwise a fresh array of all variables in the
        /// section's containers.
        /// </summary>
        public IEnumerable<ProcessingVariable> Variables => OnGetVariables?.Invoke(this);

        #endregion
    }
}
