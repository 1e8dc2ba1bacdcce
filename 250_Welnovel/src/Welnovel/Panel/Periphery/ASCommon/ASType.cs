namespace Welnovel.Panel.Periphery.ASCommon {
    /// <summary>
    /// Типы шприцов.
    /// </summary>
    public enum ASType {
        /// <summary>
        /// AS2M.
        /// </summary>
        AS2M = 1,
        /// <summary>
        /// AS3D.
        /// </summary>
        AS3D = 4,
        /// <summary>
        /// AS2M18.
        /// </summary>
        AS2M18 = 5,
        /// <summary>
        /// AS3DHS.
        /// </summary>
        AS3DHS = 10,
        /// <summary>
        /// AS3DU.
        /// </summary>
        AS3DU = 11,
        /// <summary>
        /// ASSPME.
        /// </summary>
        ASSPME = 12,
        /// <summary>
        /// TDS.
        /// </summary>
        TDS = 20,
        /// <summary>
        /// Неопределён.
        /// </summary>
        Undefined = 0
    }
}
