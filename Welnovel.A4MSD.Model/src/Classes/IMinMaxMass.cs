/*
 * Mass range shared by DeviceScan and ScanConvertParam.
 */
#region


#endregion

namespace Welnovel.A4MSD.Model.Classes
{
    public interface IMinMaxMass
    {
        double MinMass { get; set; }

        double MaxMass { get; set; }
    }
}
