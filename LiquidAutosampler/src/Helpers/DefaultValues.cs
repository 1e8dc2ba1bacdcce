namespace LiquidAutosampler.Helpers
{
    /// <summary>
    /// Values axis X Y, needle, sampling
    /// </summary>
    internal enum Motors
    {
        /// <summary>
        /// Motor X
        /// </summary>
        XMotor = 1,

        /// <summary>
        /// Motor Y
        /// </summary>
        YMotor = 2,

        /// <summary>
        /// Motor external needle support
        /// </summary>
        ExtNeedleMotor = 3,

        /// <summary>
        /// Motor internal needle support
        /// </summary>
        IntNeedleMotor = 4,

        /// <summary>
        /// Sampling pump
        /// </summary>
        SamplingMotor = 5
    }

    /// <summary>
    /// Values for movement direction
    /// </summary>
    internal enum Directions
    {
        /// <summary>
        /// No direction - motor does not move
        /// </summary>
        NoDirection = 0,
        
        /// <summary>
        /// Direction left 
        /// </summary>
        XLeft=1,

        /// <summary>
        /// Direction right
        /// </summary>
        XRight = 2,

        /// <summary>
        /// y directions
        /// </summary>
        YDown = 3,
        /// <summary>
        /// YDown and YUp follow the X directions, so each direction has its own value from 1 to 4;
        /// 0 means the motor does not move.
        /// </summary>
        YUp = 4 ,
    }
}
