namespace Welnovel.Panel.Periphery.ASCommon {
    /// <summary>
    /// Растворители в кассете AS2M Classic.
    /// </summary>
    public enum AS2MClassicSolventVials {
        /// <summary>
        /// Пробирка с растворителем A.
        /// </summary>
        A = 253,
        /// <summary>
        /// Пробирка с растворителем B.
        /// </summary>
        B = 252,
        /// <summary>
        /// Пробирка с растворителем C.
        /// </summary>
        C = 251,
        /// <summary>
        /// Пробирка с растворителем D.
        /// </summary>
        D = 247,
        /// <summary>
        /// Циклическая промывка А-B-C.
        /// </summary>
        CycleABC = 250,
        // Names of the later AS2M plugin (Welnovel.Panel.Periphery.AS2M); Waste is the drain (ASVials.Sliv), the other codes
        // are this project's own.
        Waste = 249,
        Full = 248,
        Init = 246,
        WashingVialUpSt3 = 245,
        WashSolventVial03 = 244
    }
}
