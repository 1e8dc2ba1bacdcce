using System;

namespace Welnovel.Panel.UI.Behaviors
{
    /// <summary>
    /// Маска ввода для NumericUpDown.
    /// </summary>
    public enum MaskType
    {
        /// <summary>
        /// Любой ввод.
        /// </summary>
        Any,
        /// <summary>
        /// Только целое.
        /// </summary>
        Integer,
        /// <summary>
        /// Только десятичное.
        /// </summary>
        Decimal
    }
}
