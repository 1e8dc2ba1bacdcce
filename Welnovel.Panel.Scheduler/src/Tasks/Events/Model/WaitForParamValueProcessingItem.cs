/*
 * Waits until an instrument parameter reaches the value stored with this item's ParamId. Depending
 * on ParamType, it compares either the parameter's assigned value or its measured value. Values
 * are compared as serialized strings, and Interrupt can cut the wait short.
 */
using System;
using System.Collections;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Scheduler.Properties;

namespace Welnovel.Panel.Scheduler.Tasks.Events.Model
{
  public class WaitForParamValueProcessingItem : ParamDependentProcessingItem, IInterruptibleProcessingItem
  {
    private bool _isInterrupted;

    public override string Id { get { return "WaitForParamValueProcessingItem"; } }
    public override string Name { get { return Resources.WaitForParamValueProcessingItem_Name; } }

    protected override ProcessingResult DoWork()
    {
      // Cleared at the start of every run, so an Interrupt call made before DoWork begins has no
      // effect.
      _isInterrupted = false;

      if (ParamId == null)
      {
        return new ProcessingResult(this, ProcessingStatus.Error, "Не задан ParamId");
      }

      var param = Instrument.Params[ParamId.ToId()];
      if (param == null)
      {
        return new ProcessingResult(this, ProcessingStatus.Error, String.Format("Параметр {0} не найден", ParamId));
      }

      switch(ParamType)
      {
        case ParamType.Assigned:
          // Values that are not IEnumerable are wrapped in a one-element array, so both sides
          // reach Serializer.ToString as sequences; strings are IEnumerable and pass unwrapped.
          // The target is always ParamId.Param.Assigned, in either mode.
          WaitHelper.Wait(() => Serializer.ToString(param.Assigned as IEnumerable ?? new object[] { param.Assigned }) == Serializer.ToString(ParamId.Param.Assigned as IEnumerable ?? new object[] { ParamId.Param.Assigned }) , 10, () => _isInterrupted);  
          break;
          case ParamType.Measured:
          WaitHelper.Wait(() => Serializer.ToString(param.Measured as IEnumerable ?? new object[] { param.Measured }) == Serializer.ToString(ParamId.Param.Assigned as IEnumerable ?? new object[] { ParamId.Param.Assigned }) , 10, () => _isInterrupted);  
          break;
        default: 
          throw new ArgumentOutOfRangeException();
      }

      // After WaitHelper.Wait returns, the outcome depends only on the flag: set means Failed,
      // clear means Succided.
      if (!_isInterrupted)
      {
        return new ProcessingResult(this, ProcessingStatus.Succided,
          String.Format("Ожидание параметра {0} завершено успешно", ParamId));
      }

      return new ProcessingResult(this, ProcessingStatus.Failed,
        String.Format("Ожидание параметра {0} прервано", ParamId));
    }

    public override ProcessingItem CreateInstance()
    {
      return new WaitForParamValueProcessingItem();
    }

    public void Interrupt()
    {
      _isInterrupted = true;
    }
  }
}
