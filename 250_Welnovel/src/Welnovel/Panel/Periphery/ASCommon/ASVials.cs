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
        Special2MSliv = 250
    }
}
