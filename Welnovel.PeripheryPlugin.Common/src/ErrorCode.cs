/*
 * Error codes with None as zero; the others are numbered 1 to 3.
 */
namespace Welnovel.PeripheryPlugin.Common 
{
    public enum ErrorCode
    {
        None = 0,
        VialMissing,
        FatalError,
        Error
    }
}
