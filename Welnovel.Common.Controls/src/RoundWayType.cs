namespace Welnovel.Controls.Common
{
    /// <summary>
    /// Rounding modes with values 1, 2 and 4, which are distinct bits.
    /// </summary>
    public enum RoundWayType 
    {
        DigitsAfterComma = 1,
        SignDigits = 2,
        ErrorRound = 4
    }
}
