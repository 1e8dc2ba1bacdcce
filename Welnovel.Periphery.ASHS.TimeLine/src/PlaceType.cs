namespace Welnovel.Periphery.ASHS.TimeLine
{
    /// <summary>
    /// Where a text lies around its anchor point (see ASHSTimeLine.GetLeftTopPosition).
    /// </summary>
    public enum PlaceType
    {
        Center,
        BottomRight,
        BottomLeft,
        BottomCenter,
        UpRight,
        UpLeft,
        UpCenter,
        CenterLeft,
        CenterRight
    }
}
