using System;

namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Represents action which corresponds grammar
    /// </summary>
    public class ActionElement
    {
        #region Properties

        /// <summary>
        /// Gets id of a action
        /// </summary>
        public Int32 Action { get; private set; }

        /// <summary>
        /// Gets int value
        /// </summary>
        public Int32 IntValue { get; private set; }

        /// <summary>
        /// Gets value
        /// </summary>
        public Double Value { get; private set; }

        #endregion Properties

        #region Private methods

        /// <summary>
        /// Sets action values
        /// </summary>
        /// <param name="action">Id of action being taken on stack</param>
        /// <param name="intValue">Set of enum</param>
        /// <param name="value">Number</param>
        private void SetValues(Int32 action, Int32 intValue, Double value)
        {
            // Only one of IntValue and Value has meaning for a given action: IntValue holds a
            // coefficient index, Value holds a numeric literal.
            Action = action;
            IntValue = intValue;
            Value = value;
        }

        #endregion Private methods

        #region Initializing

        /// <summary>
        /// Initializes an instance of <see cref="ActionElement"/>
        /// </summary>
        public ActionElement(Int32 action)
        {
            SetValues(action, 0, 0);
        }

        /// <summary>
        /// Initializes an instance of <see cref="ActionElement"/>
        /// </summary>
        public ActionElement(Int32 action, int intValue)
        {
            SetValues(action, intValue, 0);
        }

        /// <summary>
        /// Initializes an instance of <see cref="ActionElement"/>
        /// </summary>
        public ActionElement(Int32 action, Double value)
        {
            SetValues(action, 0, value);
        }

        #endregion Initializing
    }
}
