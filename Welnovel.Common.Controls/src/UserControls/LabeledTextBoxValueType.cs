namespace Welnovel.Controls.Common.UserControls
{
    /// <summary>
    /// Value kinds for a labeled text box, with Auto first.
    /// </summary>
    public enum LabeledTextBoxValueType
    {
        Auto,
        String,
        Enum, 
        Int, 
        Double,
        DeltaValue
    }
}
