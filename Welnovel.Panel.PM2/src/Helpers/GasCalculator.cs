/*
 * Links inlet pressure, gas flow and a derived speed through a column, using its length, radius
 * and temperature, the outlet (column) pressure, the ambient pressure and the gas viscosity.
 * SetPressure, SetFlow or SetSpeed sets one of the three: each clamps its input, derives the other
 * two through the Get* formulas and then recomputes the second flow from the stored ratio. The
 * column setters only clamp and store, so UpdateByPressure, UpdateByFlow or UpdateBySpeed must
 * follow them to refresh the derived values. Pressures passed to the Get* methods are relative to
 * the environment pressure.
 */
using System;

namespace Welnovel.Panel.PM2.Helpers
{
    public class GasCalculator
    {
        private const double REF_TEMPERATURE = 298.15;
        private const double REF_PRESSURE = 1013000;

        private GasType _gasType;
        private double _columnLength = 3000;
        private double _columnRadius = 0.016;
        private double _columnTemp = 373.15;
        private double _columnPressure = REF_PRESSURE;
        private double _environmentPressure = REF_PRESSURE;

        /// <summary>
        /// _pressure, _flow and _speed hold one consistent operating point, and _ratio ties _flow2
        /// to _flow.
        /// </summary>
        private double _pressure = 500000;
        private double _flow;
        private double _speed;
        private double _ratio = 1;
        private double _flow2;

        /// <summary>
        /// Out-of-range values are clamped rather than rejected. For example, SetColumnTemp(100)
        /// stores the lower bound.
        /// </summary>
        private static double EnsureRange(double value, double min, double max)
        {
            if (value < min)
                return min;
            if (value > max)
                return max;
            return value;
        }

        private static bool InRange(double value, double min, double max)
        {
            return value >= min && value <= max;
        }

        public GasType GasType
        {
            get { return _gasType; }
            set { _gasType = value; }
        }

        public double ColumnLength
        {
            get { return _columnLength; }
            set { SetColumnLength(value); }
        }

        public double ColumnRadius
        {
            get { return _columnRadius; }
            set { SetColumnRadius(value); }
        }

        public double ColumnTemp
        {
            get { return _columnTemp; }
            set { SetColumnTemp(value); }
        }

        public double ColumnPressure
        {
            get { return _columnPressure; }
            set { SetColumnPressure(value); }
        }

        public double EnvironmentPressure
        {
            get { return _environmentPressure; }
            set { SetEnvironmentPressure(value); }
        }

        public double Viscosity
        {
            get { return GetViscosity(); }
        }

        public TimeSpan DeadTime
        {
            get { return GetDeadTime(); }
        }

        public void UpdateByPressure()
        {
            SetPressure(_pressure);
        }

        public void UpdateByFlow()
        {
            SetFlow(_flow);
        }

        public void UpdateBySpeed()
        {
            SetSpeed(_speed);
        }

        /// <summary>
        /// The time to cross the column length at _speed. It is zero while the speed is not above
        /// 0.
        /// </summary>
        private TimeSpan GetDeadTime()
        {
            return _speed > 0
                ? TimeSpan.FromSeconds(_columnLength/_speed)
                : default(TimeSpan);
        }

        /// <summary>
        /// Viscosity rises linearly with column temperature, with separate coefficients for each
        /// gas. Any other gas type gives 0.
        /// </summary>
        public double GetViscosity()
        {
            switch (_gasType)
            {
                case GasType.Nitrogen:
                    return 7.95646E-05 + 3.49834E-07*_columnTemp;
                case GasType.Argon:
                    return 7.95215E-05 + 3.49893E-07*_columnTemp;
                case GasType.Helium:
                    return 6.91943E-05 + 4.28497E-07*_columnTemp;
                case GasType.Hydrogen:
                    return 4.44398E-05 + 1.81566E-07*_columnTemp;
                case GasType.Air:
                    return 7.95215E-05 + 3.49893E-07*_columnTemp;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Computes 60*pi*r^4*(Pin^2 - Pout^2)/(16*viscosity*L*REF_PRESSURE)*REF_TEMPERATURE/T.
        /// Here Pin is the environment pressure plus value and Pout is the column pressure. A
        /// temperature, radius or length that is not positive gives 0.
        /// </summary>
        public double GetFlowByPressure(double value)
        {
            var result = 0.0;

            try
            {
                if (_columnTemp <= 0)
                    return result;

                if (_columnRadius <= 0)
                    return result;

                if (_columnLength <= 0)
                    return result;

                result = 60*Math.PI*Math.Pow(_columnRadius, 4)/(16*GetViscosity()*_columnLength)
                         *(Math.Pow(_environmentPressure + value, 2) - Math.Pow(_columnPressure, 2))/
                         REF_PRESSURE*
                         REF_TEMPERATURE/_columnTemp;

                return result;
            }
            catch
            {
                return result;
            }
        }

        /// <summary>
        /// Computes 3*r^2/(32*viscosity*L)*(Pin^2 - Pout^2)^2/(Pin^3 - Pout^3), with Pin and Pout
        /// as in GetFlowByPressure. The guards return 0.
        /// </summary>
        public double GetSpeedByPressure(double value)
        {
            double result = 0;
            try
            {
                if (_columnTemp <= 0)
                    return result;

                if (_columnRadius <= 0)
                    return result;

                if (_columnLength <= 0)
                    return result;

                if (_environmentPressure < 0)
                    return result;

                result = (3.0*Math.Pow(_columnRadius, 2))/(32.0*GetViscosity()*_columnLength)
                         *
                         Math.Pow(
                             (Math.Pow(_environmentPressure + value, 2) - Math.Pow(_columnPressure, 2)), 2)/
                         (Math.Pow(_environmentPressure + value, 3) - Math.Pow(_columnPressure, 3));
            }
            catch
            {
                return result;
            }
            
            return result;
        }

        /// <summary>
        /// Inverts GetFlowByPressure for Pin: Pin =
        /// sqrt(16*viscosity*L/(60*pi*r^4)*value*REF_PRESSURE*T/REF_TEMPERATURE + Pout^2). The
        /// result is returned relative to the environment pressure, and a negative flow gives 0.
        /// </summary>
        public double GetPressureByFlow(double value)
        {
            double result = 0;
            try
            {
                if (value < 0)
                    return result;

                if (_columnTemp <= 0)
                    return result;

                if (_columnRadius <= 0)
                    return result;

                result = Math.Sqrt(16*GetViscosity()*_columnLength/(60*Math.PI*Math.Pow(_columnRadius, 4))
                                   *value*REF_PRESSURE*_columnTemp/REF_TEMPERATURE
                                   + Math.Pow(_columnPressure, 2)) - _environmentPressure;
            }
            catch
            {
                return result;
            }

            return result;

        }

        /// <summary>
        /// Conversions between speed and flow pass through pressure, so they share its guards and
        /// clamps.
        /// </summary>
        public double GetSpeedByFlow(double value)
        {
            return GetSpeedByPressure(GetPressureByFlow(value));
        }

        public double GetFlowBySpeed(double value)
        {
            return GetFlowByPressure(GetPressureBySpeed(value));
        }

        /// <summary>
        /// Inverts GetSpeedByPressure. With x = speed/(3*r^2/(32*viscosity*L)) and y = Pout, the
        /// speed equation reduces to (P - y)(P + y)^2 = x(P^2 + Py + y^2). That is the cubic P^3 +
        /// zP^2 + dP + f = 0 with z = y - x, d = -(y^2 + xy) and f = -y(y^2 + xy).
        /// </summary>
        public double GetPressureBySpeed(double value)
        {
            try
            {
                if (value < 0)
                    return 0;

                var z1 = (3*Math.Pow(_columnRadius, 2))/(32*GetViscosity()*_columnLength);

                var x = value/z1;

                // With zero outlet pressure the equation reduces to P = x, so no cubic needs
                // solving.
                if (Math.Abs(_columnPressure) < double.Epsilon)
                {
                    return x - _environmentPressure;
                }

                var y = _columnPressure;
                var z = y - x;
                var d = -(y*y + x*y);
                var f = -y*(y*y + x*y);
                // p and q are the coefficients of the depressed cubic, obtained by substituting P
                // = t - z/3.
                var p = d - z*z/3;
                var q = 2*z*z*z/27 - z*d/3 + f;

                // A negative Cardano discriminant means three real roots, and for that case 0 is
                // returned.
                if (Math.Pow(q/2, 2) < Math.Pow(-p/3, 3))
                {
                    return 0;
                }

                // The single real root is cbrt(u) + cbrt(-q - u). It is shifted back by -z/3 and
                // made relative to the environment pressure.
                var u = -q/2 + Math.Sqrt(Math.Pow(q/2, 2) - Math.Pow(-p/3, 3));

                return Math.Pow(-q - u, 1.0/3) + Math.Pow(u, 1.0/3) - z/3 - _environmentPressure;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Flow is clamped to 0.01..100, and pressure and speed are derived from the clamped value
        /// before _flow is stored.
        /// </summary>
        public void SetFlow(double value)
        {
            var tRange = EnsureRange(value, 0.01, 100);
            _pressure = GetPressureByFlow(tRange);
            _speed = GetSpeedByFlow(tRange);
            _flow = tRange;
            SetRatio(_ratio);
        }

        /// <summary>
        /// Speed is clamped to 0.1..200.
        /// </summary>
        public void SetSpeed(double value)
        {
            var tRange = EnsureRange(value, 0.1, 200);
            _pressure = GetPressureBySpeed(tRange);
            _flow = GetFlowBySpeed(tRange);
            _speed = tRange;
            SetRatio(_ratio);
        }

        /// <summary>
        /// Pressure is clamped between minus REF_PRESSURE and 10350000.
        /// </summary>
        public void SetPressure(double value)
        {
            var tRange = EnsureRange(value, -REF_PRESSURE, 10350000);
            _flow = GetFlowByPressure(tRange);
            _speed = GetSpeedByPressure(tRange);
            _pressure = tRange;
            SetRatio(_ratio);
        }

        /// <summary>
        /// Sets the second flow and derives the ratio from it. The ratio becomes 0 when the main
        /// flow lies outside 0.01..100. For example, flow 2 and SetFlow2(20) give ratio 10.
        /// </summary>
        public void SetFlow2(double value)
        {
            _flow2 = EnsureRange(value, 0.01, 100);

            if (InRange(_flow, 0.01, 100))
                _ratio = _flow2/_flow;
            else
                _ratio = 0;
        }

        /// <summary>
        /// The ratio is clamped to 0..1000, and the second flow becomes flow times ratio, so flow 2
        /// and ratio 10 give 20.
        /// </summary>
        public void SetRatio(double value)
        {
            _ratio = EnsureRange(value, 0, 1000);
            _flow2 = _flow*_ratio;
        }

        /// <summary>
        /// The column setters clamp (length 1..15000, radius 0.001..0.1, column pressure
        /// 0..10350000, environment pressure 1..10350000) and leave the operating point unchanged.
        /// </summary>
        public void SetColumnLength(double value)
        {
            _columnLength = EnsureRange(value, 1, 15000);
        }

        public void SetColumnRadius(double value)
        {
            _columnRadius = EnsureRange(value, 0.001, 0.1);
        }

        public void SetColumnTemp(double value)
        {
            _columnTemp = EnsureRange(value, 188.14999999999998, 773.15);
        }

        public void SetColumnPressure(double value)
        {
            _columnPressure = EnsureRange(value, 0, 10350000);
        }

        public void SetEnvironmentPressure(double value)
        {
            _environmentPressure = EnsureRange(value, 1, 10350000);
        }

        public double Speed
        {
            get { return _speed; }
        }

        public double Flow
        {
            get { return _flow; }
        }
    }
}
