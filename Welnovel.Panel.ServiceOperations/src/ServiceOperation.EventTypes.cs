/*
 * Declares the shared enums and contracts for service operation events. Both enums get their
 * display names from resources through ResourceEnumConverter. The interfaces mark events that
 * expose variables, that obtain variable values through a callback event, or that can be
 * interrupted.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.ServiceOperations.Helpers;
using System.ComponentModel;

namespace Welnovel.Panel.ServiceOperations
{
    [TypeConverter(typeof (ResourceEnumConverter))]
    public enum ParamType
    {
        Measured,
        Assigned
    };

    public interface IVariablesContainerEvent
    {
        // Methods
        IEnumerable<Variable> GetVariables();
    }

    public interface IVariableDependentEvent
    {
        // Events
        event Func<IEnumerable<Variable>> OnGetValues;
    }

    public interface IInterruptibleEvent
    {
        void Interrupt();
    }

    [TypeConverter(typeof (ResourceEnumConverter))]
    public enum ChromatorgaphCommand
    {
        None,
        RunMethod,
        StartAnalysis,
        StopAnalysis,
        Cooling,
        Ignition,
        SaveConfig
    }
}
