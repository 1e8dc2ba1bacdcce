using System.Globalization;
using System.Windows.Controls;

namespace Welnovel.Converter.Common
{
    /// <summary>What a validation rule tells the user when a value is rejected.</summary>
    public class RuleInfo
    {
        public string title { get; set; }
    }

    /// <summary>
    /// Accepts a number from min to max (both included); anything else is rejected with the rule's
    /// title.
    /// </summary>
    public class RangeValidationRule : ValidationRule
    {
        public double min { get; set; }

        public double max { get; set; }

        public RuleInfo RuleInfo { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            double number;
            var text = value == null ? null : System.Convert.ToString(value, cultureInfo);
            if (double.TryParse(text, NumberStyles.Float, cultureInfo, out number) && number >= min && number <= max)
            {
                return ValidationResult.ValidResult;
            }
            return new ValidationResult(false, RuleInfo == null ? null : RuleInfo.title);
        }
    }
}
