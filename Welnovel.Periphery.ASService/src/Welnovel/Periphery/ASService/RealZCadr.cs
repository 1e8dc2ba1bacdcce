/*
 * Defines the same six-field layout as RealZ24Cadr, with Id and Type taken from RealZId.
 * Parameters are added in order, and then CreateWorkArray runs once.
 */
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASService
{
    public class RealZCadr : Cadr
    {
        public RealZCadr()
        {
            Add(new ByteParameter(RealZId.Id));
            Add(new ByteParameter(RealZId.Type));
            Add(new ShortParameter(RealZId.ZPos));
            Add(new ShortParameter(RealZId.RamZ));
            Add(new ByteParameter(RealZId.MaxZ));
            Add(new ByteParameter(RealZId.MinZ));
            CreateWorkArray();
        }
    }
}
