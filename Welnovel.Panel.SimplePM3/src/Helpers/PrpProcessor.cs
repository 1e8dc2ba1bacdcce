namespace Welnovel.Panel.SimplePM3.Helpers
{
    /// <summary>
    /// Param ids of the split (PRP) inlet processing that the driver compares commands against.
    /// </summary>
    internal static class PrpProcessor
    {
        public const string SplitMode = "SplitMode";
    }
}
