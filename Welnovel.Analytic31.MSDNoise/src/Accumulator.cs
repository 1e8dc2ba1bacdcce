using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
#pragma warning disable 1591

namespace Welnovel.Analytic31.MSDNoise
{
    /// <summary>
    /// Статистический аккумулятор.
    /// Retains count, maximum, minimum, mean, variance and standard deviation
    /// of an arbitrary number of double precision floats. Uses P. Welford's
    /// algorithm to compute mean and variance with good numerical stability
    /// (see Welford B.P. (1962) "Note on a method for calculating corrected
    /// sums of squares and products". Technometrics 4, 419-420).
    /// </summary>
    public class Accumulator
    {
        /// <summary>
        /// Сумма значений.
        /// </summary>
        private Double _sum;

        /// <summary>
        /// Сумма квадратов значений.
        /// </summary>
        private Double _squaredSum;

        /// <summary>
        /// Количество значений.
        /// </summary>
        private Int32 _count;

        /// <summary>
        /// Средняя.
        /// </summary>
        private Double _mean;

        /// <summary>
        /// Сумма отклонений.
        /// </summary>
        private Double _varianceSum;

        /// <summary>
        /// Initializes a new instance of the <see cref="Accumulator"/> class. Creates a new instance of
        /// the Accumulator class for processing statistics on a stream of double precision
        /// floats.
        /// </summary>
        public Accumulator()
        {
            Clear();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Accumulator"/> class. Creates a new instance of
        /// the Accumulator class, and initializes it with the specified data.
        /// </summary>
        /// <param name="values">An array of double precision floats used to initialize the statistics.</param>
        public Accumulator(Double[] values)
        {
            Clear();
            AddRange(values);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Accumulator"/> class.
        /// </summary>
        /// <param name="values">A deprecated collection of double precision floats used to initialize the statistics.</param>
        [Obsolete("This method is obsolete, please use the generic version instead: Accumulator(IEnumerable<double>)", false)]
        public Accumulator(ICollection values)
        {
            Clear();
            AddRange(values);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Accumulator"/> class. Creates a new instance of
        /// the Accumulator class, and initializes it with the specified data.
        /// </summary>
        /// <param name="values">A collection of double precision floats used to initialize the statistics.</param>
        public Accumulator(IEnumerable<Double> values)
        {
            Clear();
            AddRange(values);
        }

        /// <summary>
        /// Adds a double precision float to the statistics.
        /// </summary>
        /// <param name="value">A scalar double precision float to be added to the statistics.</param>
        public void Add(Double value)
        {
            // The plain sums feed Sum and MeanSquared, while the running mean and deviation sum
            // feed Mean and Variance. A NaN value makes all of them NaN from then on.
            _sum += value;
            _squaredSum += value * value;
            _count++;

            // The first value sets the mean directly and resets the deviation sum, so nothing is
            // divided by the count yet.
            if (_count == 1)
            {
                _mean = value;
                _varianceSum = 0;
            }
            else
            {
                // The old mean is kept because the deviation update multiplies the distance to the
                // old mean by the distance to the new one. Example: adding 2, 4, 6 gives means 2,
                // 3, 4 and deviation sums 0, 2 (=(4-2)(4-3)) and 8 (=2+(6-3)(6-4)). Variance is
                // then 8/2 = 4 and Sigma is 2.
                var meanTemp = _mean;
                _mean = meanTemp + (value - meanTemp) / _count;
                _varianceSum += (value - meanTemp) * (value - _mean);
            }
        }

        /// <summary>
        /// Adds an array of double precision floats to the statistics.
        /// </summary>
        /// <param name="values">An array containing double precision floating values to be added to the statistics.</param>
        public void AddRange(Double[] values)
        {
            for (Int32 i = 0; i < values.Length; i++)
            {
                Add(values[i]);
            }
        }

        /// <summary>
        /// Adds a collection of double precision floats to the statistics.
        /// </summary>
        /// <param name="values">A deprecated collection of double precision floats to be added to the statistics.</param>
        /// <exception cref="T:System.ArgumentException">
        /// If an object type other than double was detected in the collection. 
        /// </exception>
        [Obsolete("This method is obsolete, please use the generic version instead: AddRange(IEnumerable<double>)", false)]
        public void AddRange(ICollection values)
        {
            // A non-double item throws ArgumentException, but the items before it are already
            // added. Boxed ints count as non-double.
            foreach (Object value in values)
            {
                if (value is Double == false)
                {
                    throw new ArgumentException(Properties.Resources.LocalStrings_ArgumentTypeMismatch_Type_mismatch_);
                }

                Add((Double)value);
            }
        }

        /// <summary>
        /// Adds a collection of floating point values to the statistics.
        /// </summary>
        /// <param name="values">A collection containing double precision floating point numbers to be added to the statistics.</param>
        public void AddRange(IEnumerable<Double> values)
        {
            foreach (Double value in values)
            {
                Add(value);
            }
        }

        /// <summary>
        /// Clears all statistical information. Sets all internal counters back to their initial state.
        /// </summary>
        public void Clear()
        {
            // The fields would start at zero anyway; the constructors call this so every path
            // begins from the same state.
            _sum = 0;
            _squaredSum = 0;
            _mean = 0;
            _varianceSum = 0;
            _count = 0;
        }

        /// <summary>
        /// Removes a value from the statistics.
        /// </summary>
        /// <param name="value">A value to be removed from the statistics.</param>
        public void Remove(double value)
        {
            // Remove undoes Add for a value added earlier, and nothing checks that it was.
            // Example: from 2, 4, 6 (mean 4, deviation sum 8), removing 6 gives mean (12-6)/2 = 3
            // and deviation sum 8-(6-3)(6-4) = 2. That matches the pair 2, 4.
            if (_count <= 0)
            {
                throw new InvalidOperationException(Properties.Resources.LocalStrings_InvalidOperationAccumulatorEmpty_The_operation_could_not_be_performed_because_the_accumulator_is_empty_);
            }

            _sum -= value;
            _squaredSum -= value * value;

            // The mean is recovered from count times mean, so _count must still hold the old count
            // until the last step.
            var meanTemp = _mean;
            _mean = ((meanTemp * _count) - value) / (_count - 1);
            _varianceSum -= (value - _mean) * (value - meanTemp);
            _count--;
        }

        /// <summary>
        /// Removes an array of values from the statistics.
        /// </summary>
        /// <param name="values">An array of values to be removed from the statistics.</param>
        public void RemoveRange(Double[] values)
        {
            for (Int32 i = 0; i < values.Length; i++)
            {
                Remove(values[i]);
            }
        }

        /// <summary>
        /// Removes a collection of values from the statistics.
        /// </summary>
        /// <param name="values">A deprecated collection of values to be removed from the statistics.</param>
        /// <exception cref="T:System.ArgumentException">
        /// If an object type other than double was detected in the collection. 
        /// </exception>
        [Obsolete("This method is obsolete, please use the generic version instead: RemoveRange(IEnumerable<double>)", false)]
        public void RemoveRange(ICollection values)
        {
            // As with AddRange, the values before a non-double item are already removed when it
            // throws.
            foreach (Object value in values)
            {
                if (value is Double == false)
                {
                    throw new ArgumentException(Properties.Resources.LocalStrings_ArgumentTypeMismatch_Type_mismatch_);
                }

                Remove((Double)value);
            }
        }

        /// <summary>
        /// Removes a collection of values from the statistics.
        /// </summary>
        /// <param name="values">A collection of values to be removed from the statistics.</param>
        public void RemoveRange(IEnumerable<Double> values)
        {
            foreach (Double value in values)
            {
                Remove(value);
            }
        }

        /// <summary>
        /// Gets count of all pushed values.
        /// </summary>
        /// <value>Count of all pushed values.</value>
        public Int32 Count
        {
            get { return _count; }
        }

        /// <summary>
        /// Gets sum of all pushed values.
        /// </summary>
        /// <value>Sum of all pushed values.</value>
        public Double Sum
        {
            get { return _sum; }
        }

        /// <summary>
        /// Gets sum of squares of all pushed values.
        /// </summary>
        /// <value>Sum of squares of all pushed values.</value>
        /// <remarks>From <see href="http://www.salford-software.com/support/ProdDocs/Msg/msg_SPSeries.htm#SUM_OF_SQUARES" />.</remarks>
        public Double SquaredSum
        {
            get { return _squaredSum; }
        }

        /// <summary>
        /// Gets sample mean of all pushed values.
        /// </summary>
        /// <value>Mean of all pushed values.</value>
        /// <exception cref="T:System.InvalidOperationException">Accumulator is empty</exception>
        public Double Mean
        {
            get
            {
                if (_count <= 0)
                {
                    throw new InvalidOperationException(Properties.Resources.LocalStrings_InvalidOperationAccumulatorEmpty_The_operation_could_not_be_performed_because_the_accumulator_is_empty_);
                }

                return _mean;
            }
        }

        /// <summary>
        /// Gets mean of squared pushed values.
        /// </summary>
        /// <value>Mean of squared pushed values.</value>
        /// <exception cref="T:System.InvalidOperationException">Accumulator is empty</exception>
        public Double MeanSquared
        {
            get
            {
                if (_count <= 0)
                {
                    throw new InvalidOperationException(Properties.Resources.LocalStrings_InvalidOperationAccumulatorEmpty_The_operation_could_not_be_performed_because_the_accumulator_is_empty_);
                }

                // This is the mean of the squares, not the square of the mean: values 2 and 4 give
                // 10, while Mean squared is 9.
                return _squaredSum / _count;
            }
        }

        /// <summary>
        /// Gets corrected sample variance of all pushed values.
        /// </summary>
        /// <value>Variance of all pushed values.</value>
        /// <exception cref="T:System.InvalidOperationException">Accumulator is empty</exception>
        public Double Variance
        {
            get
            {
                if (_count <= 0)
                {
                    throw new InvalidOperationException(Properties.Resources.LocalStrings_InvalidOperationAccumulatorEmpty_The_operation_could_not_be_performed_because_the_accumulator_is_empty_);
                }

                // This is sample variance with n-1 as the divisor. With one value it is 0/0, so
                // the result is NaN rather than an exception.
                return _varianceSum / (_count - 1);
            }
        }

        /// <summary>
        /// Gets estimate of the population standard deviation of all pushed values (a.k.a. sample standard deviation).
        /// </summary>
        /// <value>Standard deviation of all pushed values.</value>
        /// <exception cref="T:System.InvalidOperationException">Accumulator is empty</exception>
        public Double Sigma
        {
            // An empty accumulator throws through Variance.
            get { return Math.Sqrt(Variance); }
        }

        /// <summary>
        /// Gets estimate of the standard deviation of the sampling distribution of the mean (a.k.a. standard error).
        /// </summary>
        /// <value>Standard error of all pushed values.</value>
        /// <exception cref="T:System.InvalidOperationException">Accumulator is empty</exception>
        public Double ErrorEstimate
        {
            get
            {
                if (_count <= 0)
                {
                    throw new InvalidOperationException(Properties.Resources.LocalStrings_InvalidOperationAccumulatorEmpty_The_operation_could_not_be_performed_because_the_accumulator_is_empty_);
                }

                // The standard error is Sigma over the square root of the count; Sigma 2 with 4
                // values gives 1.
                return Sigma / Math.Sqrt(_count);
            }
        }
    }
}
#pragma warning restore 1591
