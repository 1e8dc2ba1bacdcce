namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData
{
    /// <summary>
    /// 摆放位置
    /// </summary>
    public class Position
    {
        /// <summary>
        /// 新ID
        /// </summary>
        public string NewId { get; set; }

        /// <summary>
        /// 旧ID
        /// </summary>
        public string OldId { get; set; }
    }
}
