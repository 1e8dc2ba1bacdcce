using System;
using System.Globalization;

namespace Welnovel.Converter.CommonTypes.Utils
{
    /// <summary>
    /// Base for typed views over one Process, looked up by its ID in a Processes collection.
    /// Subclasses map properties to parameter IDs.
    /// </summary>
    public abstract class CalcProcessBase
    {
        #region Constants, Fields

        protected readonly Process Process;

        #endregion

        #region Constructors

        protected CalcProcessBase(Processes processes, string processID)
        {
            // The lookup result is kept as is. IsActive reads through this reference.
            Process = processes[processID];
        }

        #endregion

        #region Encapsulated methods

        /// <summary>
        /// Converts the stored text with the invariant culture, so "0.5" parses the same on every
        /// locale. A missing parameter gives default(T), for example 0, false or null.
        /// </summary>
        protected T GetValue<T>(string paramID)
        {
            var param = Process[paramID];
            if (param != null)
            {
                // For bool, Convert.ChangeType accepts "True"/"False" text but throws on "1" or
                // "0".
                return (T) Convert.ChangeType(param.Value, typeof (T), CultureInfo.InvariantCulture);
            }

            return default(T);
        }

        /// <summary>
        /// Writes the value as text with the invariant culture, as GetValue reads it, into the
        /// parameter with this ID, adding the parameter to the process when it has none yet.
        /// </summary>
        protected void SetValue(string paramID, object value)
        {
            var param = Process[paramID];
            if (param == null)
                Process.Add(param = new Param {ID = paramID});
            if (value is bool)
            {
                param.Value = (bool) value ? "1" : "0";
            }

            param.Value = Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Properties

        /// <summary>
        ///     <para>
        ///         Gets or sets whether process active or not.
        ///     </para>
        /// </summary>
        public bool IsActive
        {
            get { return Process.IsActive; }
            set { Process.IsActive = value; }
        }

        #endregion
    }
}
