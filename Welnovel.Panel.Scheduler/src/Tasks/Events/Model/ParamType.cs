/*
 * Whether a parameter value is assigned or measured.
 */
using System.ComponentModel;
using Welnovel.Panel.Scheduler.Helpers;

namespace Welnovel.Panel.Scheduler.Tasks.Events.Model
{
    [TypeConverter(typeof (ResourceEnumConverter))]
    public enum ParamType
    {
        Assigned, Measured
    }
}
