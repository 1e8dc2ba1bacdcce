/*
 * Checks that two pressure readings differ by less than a set tolerance; the readings are fetched
 * as scheduler variables through the OnGetVariable event. InitVariables declares the two variables
 * under fixed ids, points this item at them and publishes them through OnInitVariables. DoWork
 * reads both values, stores their absolute difference in Delta and returns an error or success
 * result with the numbers in its message.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.Scheduler.Properties;

namespace Welnovel.Panel.Scheduler.Tasks.Events.Model
{
  public class TestVacuumProcessingItem : ProcessingItem, IVariableDependentProcessingItem, IVariableInitializerProcessingItem
  {
    public const string Pressure1VariableIdPropertyName = "Pressure1VariableId";
    private string _pressure1VariableId;
    public const string Pressure2VariableIdPropertyName = "Pressure2VariableId";
    private string _pressure2VariableId;
    public const string DeltaPropertyName = "Delta";
    private double _delta;
    public const string DeltaNormativePropertyName = "DeltaNormative";
    /// <summary>
    /// Tolerance for Delta. The comparison is strict, so a difference equal to it fails.
    /// </summary>
    private double _deltaNormative = 0.1;

    public TestVacuumProcessingItem()
    {
    }

    public override string Id { get { return "TestVacuumProcessingItem"; } }
    public override string Name { get { return Resources.TestVacuumProcessingItem_Name; } }

    public string Pressure1VariableId
    {
      get { return _pressure1VariableId; }
      set { SetProperty(ref _pressure1VariableId, value, Pressure1VariableIdPropertyName); }
    }

    public string Pressure2VariableId
    {
      get { return _pressure2VariableId; }
      set { SetProperty(ref _pressure2VariableId, value, Pressure2VariableIdPropertyName); }
    }

    public double Delta
    {
      get { return _delta; }
      set { SetProperty(ref _delta, value, DeltaPropertyName); }
    }

    public double DeltaNormative
    {
      get { return _deltaNormative; }
      set { SetProperty(ref _deltaNormative, value, DeltaNormativePropertyName); }
    }

    protected override ProcessingResult DoWork()
    {
      // With no handler attached, the null-conditional call yields null, which is reported the
      // same way as a missing variable.
      var v1 = OnGetVariable?.Invoke(this, Pressure1VariableId);
      var v2 = OnGetVariable?.Invoke(this, Pressure2VariableId);
      if (v1 == null || v2 == null)
      {
        return new ProcessingResult(this, ProcessingStatus.Error, "Не заданы переменные");
      }

      // Stored in the property so the computed difference stays visible after the run. For
      // readings of 1.05 and 1.00 it becomes 0.05, which is under the default 0.1, so the check
      // passes.
      Delta = Math.Abs(v1.Value - v2.Value);
      // Written as a negation so that a NaN difference also fails, because any comparison with NaN
      // is false.
      if (!(Delta < DeltaNormative))
      {
        return new ProcessingResult(this, ProcessingStatus.Error, String.Format("Разность давлений за пределами нормы {0} > {1}", Delta, DeltaNormative));
      }

      return new ProcessingResult(this, ProcessingStatus.Succided, String.Format("Разность давлений в норме {0} < {1}", Delta, DeltaNormative));
    }

    public override ProcessingItem CreateInstance()
    {
      return new TestVacuumProcessingItem();
    }

    public event Func<IVariableDependentProcessingItem, String, ProcessingVariable> OnGetVariable;
    public event Func<IVariableDependentProcessingItem, IEnumerable<ProcessingVariable>> OnGetVariables;

    public IEnumerable<ProcessingVariable> Variables
    {
      // Returns null when nobody handles OnGetVariables.
      get { return OnGetVariables?.Invoke(this); }
    }

    public event Action<IEnumerable<ProcessingVariable>> OnInitVariables;
    public const string Pressure1Id = "Pressure1";
    public const string Pressure2Id = "Pressure2";

    public void InitVariables()
    {
      var v1 = new ProcessingVariable
                 {
                   Id = Pressure1Id,
                   Description = Resources.TestVacuumProcessingItem_InitVariables_Pressure1
                 };
      var v2 = new ProcessingVariable
                 {
                   Id = Pressure2Id,
                   Description = Resources.TestVacuumProcessingItem_InitVariables_Pressure2
                 };
      // The ids are set before the event is raised, so handlers already see the item referring to
      // the new variables.
      Pressure1VariableId = Pressure1Id;
      Pressure2VariableId = Pressure2Id;

      OnInitVariables?.Invoke(new[] { v1, v2 });
    }
  }
}
