/*
 * Defines a frame holding a byte id and type, two shorts (ZPos, RamZ) and two bytes (MaxZ, MinZ).
 * The work array is created after all six parameters are added.
 */
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASService
{
    public class RealZ24Cadr : Cadr
    {
        public RealZ24Cadr()
        {
            Add(new ByteParameter(RealZ24Id.Id));
            Add(new ByteParameter(RealZ24Id.Type));
            Add(new ShortParameter(RealZId.ZPos));
            Add(new ShortParameter(RealZId.RamZ));
            Add(new ByteParameter(RealZId.MaxZ));
            Add(new ByteParameter(RealZId.MinZ));
            CreateWorkArray();
        }
    }
}
