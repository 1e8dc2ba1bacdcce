/*
 * Declares enumerations shared across the program for analysis end actions, calculation events,
 * condition comparison and logic, value and element types, console exit codes, extension kinds and
 * graduation travel modes. They carry no logic, and nine of the eleven use default numbering from
 * zero.
 */
namespace Welnovel.Analytic31.CommonClasses
{
    using System;
    using System.ComponentModel;

    public enum ActionEndAnalyse
    {
        None,
        ExecuteCalculation,
        ExecuteReport
    }

    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum CalculationEventType
    {
        Info,
        Warning,
        Error,
        Stopped,
        Pending
    }

    public enum ChromatogramType
    {
        Chromatogram,
        Method
    }

    public enum CollectionFunction
    {
        Sum,
        Avg,
        Min,
        Max
    }

    public enum ConditionCompareType
    {
        Larger,
        LargerOrEq,
        Eq,
        NotEq,
        LessOrEq,
        Less
    }

    public enum ConditionLogic
    {
        Or,
        And,
        Xor
    }

    public enum ConditionValueType
    {
        String,
        Digit,
        Bool,
        Reference
    }

    /// <summary>
    /// Ok is 0 and the error codes are negative, while BadChroms is the one positive code.
    /// </summary>
    public enum ConsoleResult
    {
        BadChroms = 1,
        Ok = 0,
        Exception = -1,
        ExtensionNotFound = -80,
        FileNotDefined = -90,
        FileNotFound = -91,
        FileCorrupted = -92,
        IdError = -100,
        ChromatogramsError = -101
    }

    public enum ElementType
    {
        etUnknown,
        etBool,
        etInt,
        etDouble
    }

    /// <summary>
    /// Members are separate bits, so both kinds combine as 3.
    /// </summary>
    [Flags]
    public enum ExtensionType
    {
        Common = 1,
        Grad = 2
    }

    public enum GraduationTravelMode
    {
        Default,
        Transfer
    }
}
