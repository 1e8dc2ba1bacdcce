/*
 * Read-only segment and group indices; DeviceScan implements them as settable properties.
 */
namespace Welnovel.A4MSD.Model.Utils
{
    public interface IScanDescription
    {
        ushort NumSegment { get; }

        ushort NumScanInGroup { get; }
    }
}
