namespace Welnovel.Panel.Periphery.ASCommon {
    /// <summary>
    /// Растворители в кассете AS3DHS.
    /// </summary>
    public enum ASSolventVials {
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
        D = 250,
        // The AS3D solvent range of the later AS2M plugin (Welnovel.Panel.Periphery.AS2M): Source is its lower bound, SourceB
        // its upper bound and default (this project's choice of the present positions).
        Source = D,
        SourceB = B
    }
}
