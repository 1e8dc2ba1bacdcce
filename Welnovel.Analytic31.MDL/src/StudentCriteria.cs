/*
 * Looks up the T099 and T099_2 multipliers that Calc uses for a given count of chromatograms. A
 * static table, filled once in the static constructor and ordered by Num, is searched for the
 * first row at or above the count. Exact matches and counts of 7 or less return a table row. Other
 * counts get a new StudentValue built from the two neighbouring rows through MathEx.
 */
using System.Collections.Generic;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.MDL
{
    public static class StudentCriteria
    {
        private static readonly List<StudentValue> values;
        
        static StudentCriteria()
        {
            values = new List<StudentValue>();
            // Rows must stay in ascending Num order, because GetStudentValue stops at the first
            // Num not below the request; steps are 1 up to 30 and wider after that.
            Add(7, 3.143, 3.707);
            Add(8, 2.998, 3.499);
            Add(9, 2.896, 3.355);
            Add(10, 2.821, 3.250);
            Add(11, 2.764, 3.169);
            Add(12, 2.718, 3.106);
            Add(13, 2.681, 3.055);
            Add(14, 2.650, 3.012);
            Add(15, 2.624, 2.977);
            Add(16, 2.602, 2.947);
            Add(17, 2.583, 2.921);
            Add(18, 2.567, 2.898);
            Add(19, 2.552, 2.878);
            Add(20, 2.539, 2.861);
            Add(21, 2.528, 2.845);
            Add(22, 2.518, 2.831);
            Add(23, 2.508, 2.819);
            Add(24, 2.500, 2.807);
            Add(25, 2.492, 2.797);
            Add(26, 2.485, 2.787);
            Add(27, 2.479, 2.779);
            Add(28, 2.473, 2.771);
            Add(29, 2.467, 2.763);
            Add(30, 2.462, 2.756);
            Add(40, 2.423, 2.704);
            Add(50, 2.403, 2.678);
            Add(60, 2.390, 2.660);
            Add(80, 2.374, 2.639);
            Add(100, 2.365, 2.626);
        }

        private static void Add(int num, double t099, double t099_2)
        {
            values.Add(new StudentValue(num, t099, t099_2));
        }

        /// <summary>
        /// A request for 35 combines the rows for 30 and 40. Counts above 100 never break the loop,
        /// so the rows for 80 and 100 are used.
        /// </summary>
        public static StudentValue GetStudentValue(int num)
        {
            StudentValue prev = null;
            StudentValue curr = null;
            foreach (var studentValue in values)
            {
                prev = curr;
                curr = studentValue;
                if (studentValue.Num >= num)
                    break;
            }
            // prev is null only when the first row already stopped the loop, that is, when num is
            // 7 or less.
            if (curr.Num == num || prev == null)
                return curr;
            var t099s = new[] {prev.T099, curr.T099};
            var t099_2s = new[] {prev.T099_2, curr.T099_2};
            var numbers = new double[] {prev.Num, curr.Num};
            // The two neighbouring Num values and their multipliers go to MathEx.CalcLinear, and
            // MathEx.GetValue evaluates each result at num.
            PointD tF = MathEx.CalcLinear(numbers, t099s), t_2F = MathEx.CalcLinear(numbers, t099_2s);
            return new StudentValue(num, MathEx.GetValue(num, tF), MathEx.GetValue(num, t_2F));
        }
    }

    /// <summary>
    /// A table row, or a row computed by GetStudentValue; Num is the count it applies to.
    /// </summary>
    public class StudentValue
    {
        public StudentValue(int num, double t099, double t099_2)
        {
            Num = num;
            T099 = t099;
            T099_2 = t099_2;
        }
        public int Num { get; set; }
        /// <summary>
        /// α = 0.01 - вероятность 99%
        /// </summary>
        public double T099 { get; set; }
        /// <summary>
        /// α = 0.005 - вероятность 99%, двустороний критерий
        /// </summary>
        public double T099_2 { get; set; }
    }
}
