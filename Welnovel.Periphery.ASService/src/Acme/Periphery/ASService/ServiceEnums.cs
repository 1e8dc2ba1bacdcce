/*
 * Holds the enums shared by the service model and its parameters. They cover command codes for
 * engine and valve tests, device kinds, the position lists whose numeric values go into device
 * frames, and the field ids of the Dag24 live Z frame.
 */
namespace Welnovel.Periphery.ASService
{
    public enum ClapanTest
    {
        On = 0x01,
        /// <summary>
        /// Implicitly 0x02.
        /// </summary>
        Off
    }

    /// <summary>
    /// The names after the first three share their numeric values. A model built with, for example,
    /// AS2M behaves exactly as DagCassete in every comparison.
    /// </summary>
    public enum DagType
    {
        Dag3D,
        DagCassete,
        Dag24,

        // Names the plugins pass for their devices: each is the service kind above it works as.
        AS3D = Dag3D,
        AS3DU = Dag3D,
        PnvAs2Manager = Dag3D,
        PowerOn = Dag3D,
        Hs = Dag3D,
        ASHS = Dag3D,
        O2010 = Dag3D,
        ASAN = Dag3D,
        Пробоподготовка = Dag3D,
        AS2M = DagCassete,
        As2M18 = DagCassete,
        SB2M1 = DagCassete,
        Analytic3M = DagCassete,
        AS2M24 = Dag24,
        As24 = Dag24
    }

    public enum EngineTest
    {
        Off = 0x01,
        On = 0x02,
        AxisX = 0x03,
        AxisY = 0x04,
        Tower = 0x05,
        Syringe = 0x06,
        Shaker = 0x07
    }

    public enum Pos24Type
    {
        Vial1 = 0x01,
        VialSliv,
        Evaporator
    }

    /// <summary>
    /// Values run without gaps from 1 to 14. GetPositions depends on this, since it steps by adding
    /// 1 and stops at the first undefined value.
    /// </summary>
    public enum PosType
    {
        ParoVial = 0x01,
        ParoTermoVial,
        ParoTermoVialSamling,
        ParoEvaporator1,
        ParoEvaporator2,
        ParoEvaporator3,
        Vial,
        VialA,
        VialSliv,
        Evaporator1,
        Evaporator2,
        Evaporator3,
        SPMEVial,
        SPMEClean
    }

    public enum RealZ24Id
    {
        Id,
        Type,

        ZPos,
        RamZ,
        /// <summary>
        /// MaxZ comes before MinZ in this id order.
        /// </summary>
        MaxZ,
        MinZ
    }
}
