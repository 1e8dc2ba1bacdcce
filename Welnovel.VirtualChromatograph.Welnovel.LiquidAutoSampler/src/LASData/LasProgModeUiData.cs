namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData
{
    /// <summary>
    /// Autosampler program mode UI data class.
    /// </summary>
    public class LasProgModeUiData
    {
        /// <summary>
        /// Gets or sets command name.
        /// </summary>
        public string CommandName { get; set; }

        /// <summary>
        /// Gets or sets command id.
        /// </summary>
        public AsModeCommandId CommandId { get; set; }

        /// <summary>
        /// Gets or sets operation.
        /// </summary>
        public LasProgModeCommand Operation { get; set; }

        /// <summary>
        /// Gets or sets method id.
        /// </summary>
        public string MethodId { get; set; }

        /// <summary>
        /// Gets or sets position.
        /// </summary>
        public Position Position { get; set; }
    }
}
