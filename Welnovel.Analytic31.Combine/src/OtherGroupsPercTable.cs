/*
 * Holds one extra group's name, its numeric share and the formatted output string.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
    public class OtherGroupsPercTable
    {
        public string GroupName { get; set; }

        public double Value { get; set; }

        public string OutputValue { get; set; }
    }
}
