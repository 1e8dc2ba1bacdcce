/*
 * Enums describe how a stage property is edited and what state a parameter is in; ParameterInfo
 * identifies one parameter by stage id and name, and StateParameterInfo attaches a state and
 * tooltip to it.
 */
using System;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// vNone marks a property that gets no editor row, and the explicit numbers fix each member's
    /// value.
    /// </summary>
    public enum ValueType
    {
        vNone = 0,
        vBool = 1,
        vEnum = 2,
        vInt = 3,
        vArray = 4,
        vDouble = 5
    }

    public enum ParameterInfoStates
    {
        Unknown,
        Normal,
        Error,
        Maximum,
        Minimum,
        ReadOnly,
        Hidden,
        Visible
    }

    public abstract class ParameterInfo
    {
        public int StageId { get; set; }        
        
        public string ParamName { get; set; }

        /// <summary>
        /// Compares by stage id and name; a null side equals only another null.
        /// </summary>
        public static bool operator ==(ParameterInfo value1, ParameterInfo value2)
        {
            if (ReferenceEquals(value1, null) || ReferenceEquals(value2, null))
            {
                return ReferenceEquals(value1, value2);
            }

            // Two distinct objects compare equal when both fields match, e.g. stage 3 "Delay" on
            // each side.
            return value1.StageId == value2.StageId && value1.ParamName == value2.ParamName;
        }

        public static bool operator !=(ParameterInfo value1, ParameterInfo value2)
        {
            if (ReferenceEquals(value1, null) || ReferenceEquals(value2, null))
            {
                return !ReferenceEquals(value1, value2);
            }

            // Mirrors == case by case, so != is always its exact negation.
            return value1.StageId != value2.StageId || value1.ParamName != value2.ParamName;
        }
    }
    

    public class StateParameterInfo : ParameterInfo
    {  
        public ParameterInfoStates State { get; set; }

        public string ToolTip { get; set; }
    }
}
