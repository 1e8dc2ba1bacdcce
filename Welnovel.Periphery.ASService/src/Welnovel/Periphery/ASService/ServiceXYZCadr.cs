using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASService
{
    /// <summary>
    /// Defines a frame with a byte Id and Type, then three signed Ram coordinates followed by an
    /// unsigned RamCRC. The same four-field group repeats for the Eep fields, and the work array is
    /// built last.
    /// </summary>
    public class ServiceXYZCadr : Cadr
    {
        public ServiceXYZCadr()
        {
            Add(new ByteParameter(XYZId.Id));
            Add(new ByteParameter(XYZId.Type));
            Add(new ShortParameter(XYZId.RamX));
            Add(new ShortParameter(XYZId.RamY));
            Add(new ShortParameter(XYZId.RamZ));
            Add(new UShortParameter(XYZId.RamCRC));
            Add(new ShortParameter(XYZId.EepX));
            Add(new ShortParameter(XYZId.EepY));
            Add(new ShortParameter(XYZId.EepZ));
            Add(new UShortParameter(XYZId.EepCRC));
            CreateWorkArray();
        }
    }
}
