namespace Welnovel.Panel.Periphery.ASCommon {
    /// <summary>
    /// Положения на кассете автосамплера.
    /// </summary>
    public enum ASVials {
        /// <summary>
        /// Пробирка A.
        /// </summary>
        A = 253,
        /// <summary>
        /// Пробирка B.
        /// </summary>
        B = 252,
        /// <summary>
        /// Пробирка C.
        /// </summary>
        C = 251,
        /// <summary>
        /// Пробирка D.
        /// </summary>
        D = 250,
        /// <summary>
        /// Слив.
        /// </summary>
        Sliv = 249,
        /// <summary>
        /// Доп.Слив для Gilson 2M.
        /// </summary>
        Special2MSliv = 250,
        // Names of the later AS2M plugin (Welnovel.Panel.Periphery.AS2M): the solvents A-D of its washing stage and the
        // drain; the positions from Contramination on are this project's own codes.
        SourceA = A,
        SourceB = B,
        Kat = C,
        Anion = D,
        Waste = Sliv,
        Contramination = 248,
        Init = 246,
        WashingVialUpSt3 = 245,
        WashSolventVial03 = 244
    }
}
