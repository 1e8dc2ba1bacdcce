namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties.Wrappers
{
    public interface IPropertyWrapper
    {
        /// <summary>
        /// Label shown for the property, paired with VisualValue as display text.
        /// </summary>
        string VisualName { get; }

        string VisualValue { get; }

        /// <summary>
        /// The setter is reserved for compitability purpose.
        /// </summary>
        object Value { get; set; }
    }
}
