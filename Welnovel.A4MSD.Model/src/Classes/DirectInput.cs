/*
 * Holds a direct-input setup with its isotherm steps and gives the allowed value, time and speed
 * ranges for each direct-input type. DirectInputRestrictions maps a DirectInputType code to a
 * MinMax pair. Cell and Wire share their time and speed limits and differ only in the value
 * ceiling, 450 against 1000. Any other code makes each getter throw the MSDException built by
 * UnknownType.
 */
using System;

namespace Welnovel.A4MSD.Model.Classes
{
    public class DirectInput
    {
        public int Type { get; set; }

        public bool IsUse { get; set; }

        public Isoterm[] Isoterms { get; set; }
    }

    [Serializable]
    public class Isoterm
    {
        public double Value { get; set; }

        public double Time { get; set; }

        public double Speed { get; set; }
    }

    public static class DirectInputRestrictions
    {
        public const double WireMinValue = 50;
        public const double WireMaxValue = 1000;

        public const double WireMinTime = 0;
        public const double WireMaxTime = 120;

        public const double WireMinSpeed = 5;
        public const double WireMaxSpeed = 250;

        public const double CellMinValue = 50;
        public const double CellMaxValue = 450;

        public const double CellMinTime = 0;
        public const double CellMaxTime = 120;

        public const double CellMinSpeed = 5;
        public const double CellMaxSpeed = 250;

        /// <summary>
        /// Only builds the exception for a code that is neither Cell nor Wire; each getter must
        /// throw the result itself.
        /// </summary>
        internal static MSDException UnknownType(int directInputType)
        {
            return new MSDException(String.Format("Неизвестный тип прямого ввода {0}", directInputType));
        }
        
        /// <summary>
        /// Example: GetSpeed(DirectInputType.Wire) returns Min 5 and Max 250.
        /// GetSpeed(DirectInputType.Batch) also works, because Batch equals Cell. GetSpeed(0)
        /// throws.
        /// </summary>
        public static MinMax GetSpeed(int directInputType)
        {
            switch (directInputType)
            {
                case DirectInputType.Cell:
                    return new MinMax(CellMinSpeed, CellMaxSpeed);
                case DirectInputType.Wire:
                    return new MinMax(WireMinSpeed, WireMaxSpeed);
                default:
                    throw UnknownType(directInputType);
            }
        }

        public static MinMax GetValue(int directInputType)
        {
            switch (directInputType)
            {
                case DirectInputType.Cell:
                    return new MinMax(CellMinValue, CellMaxValue); 
                case DirectInputType.Wire:
                    return new MinMax(WireMinValue, WireMaxValue);
                default:
                    throw UnknownType(directInputType);
            }
        }

        public static MinMax GetTime(int directInputType)
        {
            switch (directInputType)
            {
                case DirectInputType.Cell:
                    return new MinMax(CellMinTime, CellMaxTime); 
                case DirectInputType.Wire:
                    return new MinMax(WireMinTime, WireMaxTime);
                default:
                    throw UnknownType(directInputType);
            }
        }
    }

    /// <summary>
    /// Plain mutable pair; nothing here checks that Min is not above Max.
    /// </summary>
    public class MinMax
    {
        public MinMax(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; set; }
        public double Max { get; set; }
    }
}
