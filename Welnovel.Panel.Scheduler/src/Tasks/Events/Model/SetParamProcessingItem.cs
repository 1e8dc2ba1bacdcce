/*
 * Scheduled processing step that copies the Assigned value carried by ParamId's own Param onto the
 * instrument parameter with the same id, then reports the result. DoWork checks ParamId, looks the
 * parameter up in Instrument.Params, writes the value, and builds a success message showing the
 * new value. The message uses the enum name when the parameter has EnumInfo. A missing ParamId, an
 * unfound parameter or a failed write gives an Error result.
 */
using System;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Scheduler.Properties;
using Welnovel.Panel.Utils;

namespace Welnovel.Panel.Scheduler.Tasks.Events.Model
{
    /// <summary>
    /// Writes the assigned value carried by the ParamId to the matching instrument parameter.
    /// </summary>
    public class SetParamProcessingItem : ParamDependentProcessingItem
    {
        #region Fields

        public const string ValuePropertyName = "Value";

        private string _value;

        #endregion

        #region Overrides of ProcessingItem

        public override string Id
        {
            get { return "SetParamProcessingItem"; }
        }

        public override string Name
        {
            get { return Resources.SetParamProcessingItem_Name; }
        }

        public string Value
        {
            get { return _value; }
            // Stored through SetProperty under the ValuePropertyName constant.
            set { SetProperty(ref _value, value, ValuePropertyName); }
        }

        protected override ProcessingResult DoWork()
        {
            if (ParamId == null) return new ProcessingResult(this, ProcessingStatus.Error, "Не задан ParamId");

            // The key comes from ParamId.ToId(); a null entry is reported as not found on the next
            // line.
            Param param = Instrument.Params[ParamId.ToId()];
            if (param == null) return new ProcessingResult(this, ProcessingStatus.Error, string.Format("Не найден параметр {0}", ParamId));

            try
            {
                // A failed write is logged and reported as an error result.
                param.Assigned = ParamId.Param.Assigned;
            }
            catch (Exception exception)
            {
                EventsLogger.Error(this, exception, "{2676A948-CD00-4A6D-BE28-6ADAD2F9B876}");
                return new ProcessingResult(this, ProcessingStatus.Error,
                    string.Format("Не удалось присвоить значение параметру {0}: {1}", ParamId, exception.Message));
            }

            // A null Assigned value appears as an empty string in the message.
            string s = (param.Assigned?.ToString() ?? "");

            var info = param.Info as EnumInfo;
            // For enumerated parameters the numeric value is shown as its name; if the index is
            // out of range the raw text is kept.
            if (info != null) try
                {
                    // For example, Assigned 2 with three Names shows Names[2]; a value of 5 makes
                    // the lookup throw, and the raw text is kept.
                    s = info.Names[ParamValueHelper.GetValue<int>(param, p => p.Assigned)];
                }
                catch { }

            return new ProcessingResult(this, ProcessingStatus.Succided, string.Format("Параметру {0} присвоено значение {1}", ParamId, s));
        }

        #endregion

        #region Overrides of ProcessingItem

        public override ProcessingItem CreateInstance()
        {
            // Returns a new item built by the parameterless constructor; nothing is copied from
            // this instance.
            return new SetParamProcessingItem();
        }

        #endregion
    }
}
