/*
 * Retention time and window width shared by TSimScan and TSimChinaScan.
 */
namespace Welnovel.A4MSD.Model.Classes.Modes
{
    public interface ISimScan
    {
        double RetentionTime { get; set; }

        double WindowWidth { get; set; }
    }
}
