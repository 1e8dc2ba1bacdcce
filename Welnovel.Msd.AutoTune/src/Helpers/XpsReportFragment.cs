namespace Welnovel.Msd.AutoTune.Helpers
{
    /// <summary>
    /// A marked place in a report template: "{{Id}}" or "{{Id:Value}}" is a single fragment whose
    /// Value is its format (a number format, a date format, an image size); "{{#Id}}...{{/Id}}" is
    /// a repeatable template whose Value is the text between the marks.
    /// </summary>
    public class XpsReportFragment
    {
        public string Id { get; private set; }

        public string Value { get; private set; }

        public XpsReportFragment(string id, string value)
        {
            Id = id;
            Value = value;
        }
    }
}
