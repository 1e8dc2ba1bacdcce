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
        Undefined = 0,
        // The names below are those of the later AS2M plugin (Welnovel.Panel.Periphery.AS2M). The four ASE2M names and
        // AS2MClassic are other names of the four types it supports (CheckSupport "10 1/4/5/11"):
        // its stages show the 3- and 4-waste-vial options for ASE2MI/ASE2MLVI and read them for
        // AS2M/AS2MClassic, give double injection to ASE2MII/ASE2MLVI128 only on 3D types, and keep
        // ASE2MLVI128 off the commands the AS3DU compiler lacks. Agilent and China codes are this
        // project's own (no file gives them).
        /// <summary>
        /// AS2M классический (18 пробирок).
        /// </summary>
        AS2MClassic = AS2M18,
        ASE2MI = AS2M,
        ASE2MII = AS3D,
        ASE2MLVI = AS2MClassic,
        ASE2MLVI128 = AS3DU,
        AS2MAgilient = 21,
        AS2MChinaSpec = 22
    }
}
