using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASService
{
    public class ServiceZ24Cadr : Cadr
    {
        /// <summary>
        /// Defines a frame with a byte Id, three signed Ram fields and an unsigned RamCRC16. The
        /// same group repeats for the Eep fields, and CreateWorkArray follows the final Add.
        /// </summary>
        public ServiceZ24Cadr()
        {
            Add(new ByteParameter(Z24Id.Id));
            Add(new ShortParameter(Z24Id.RamVial1));
            Add(new ShortParameter(Z24Id.RamVialSliv));
            Add(new ShortParameter(Z24Id.RamEvaporator));
            Add(new UShortParameter(Z24Id.RamCRC16));
            Add(new ShortParameter(Z24Id.EepVial1));
            Add(new ShortParameter(Z24Id.EepVialSliv));
            Add(new ShortParameter(Z24Id.EepEvaporator));
            Add(new UShortParameter(Z24Id.EepCRC16));
            CreateWorkArray();
        }
    }
}
