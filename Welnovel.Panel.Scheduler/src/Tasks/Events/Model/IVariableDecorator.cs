/*
 * Three contracts for processing items and variables. One pulls variables by name or as a whole
 * set through handler events, one announces initialized variables through an event, and one stores
 * and accepts variables.
 */
using System;
using System.Collections.Generic;

namespace Welnovel.Panel.Scheduler.Tasks.Events.Model
{
    public interface IVariableDependentProcessingItem
    {
        event Func<IVariableDependentProcessingItem, string, ProcessingVariable> OnGetVariable;
        event Func<IVariableDependentProcessingItem, IEnumerable<ProcessingVariable>> OnGetVariables;
        IEnumerable<ProcessingVariable> Variables { get; }
    }

    public interface IVariableInitializerProcessingItem
    {
        event Action<IEnumerable<ProcessingVariable>> OnInitVariables;
        void InitVariables();
    }

    public interface IVariablesContainerProcessingItem
    {
        IEnumerable<ProcessingVariable> GetVariables();
        void AddVariables(params ProcessingVariable[] variables);
    }
}
