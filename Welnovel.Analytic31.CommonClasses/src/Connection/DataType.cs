namespace Welnovel.Analytic31.CommonClasses.Connection
{
    /// <summary>
    /// Names the numeric element types used for 3D channel data; DoubleDouble is the default value.
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// double - double
        /// </summary>
        DoubleDouble, 
        /// <summary>
        /// double_float
        /// </summary>
        DoubleFloat, 
        /// <summary>
        /// float - float
        /// </summary>
        FloatFloat
    }
}
