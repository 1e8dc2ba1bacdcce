namespace Welnovel.Msd.Communication
{
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using Helpers;

    /// <summary>
    /// Represents types of stage, this stage of instrument.
    /// </summary>
    [ComVisible(true)]
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum Stage
    {
        /// <summary>
        /// Initialization sets Initializing and ends at WaitingForMethod.
        /// </summary>
        Unknown = 0,
        Initializing,
        WaitingForMethod,
        PreparingForRun,
        WaitingForRun,
        Running,
        ShuttingDown,
        Error,
    }
}
