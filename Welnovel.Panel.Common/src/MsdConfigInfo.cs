/*
 * Carries configuration values as plain settable properties, including a serial number, a scan
 * delay and an MSDType; it has no logic or validation.
 */
using Welnovel.Globals.Executor;

namespace Welnovel.Panel.Common
{
    public class MsdConfigInfo
    {
        public bool IsDirectInput { get; set; }

       public bool IsChemicalIonizationModule { get; set; }

       public bool IsVaccumInterLockPresent { get; set; }

       public string SerialNumber { get; set; }

       public MSDType MsdType { get; set; }

       public double ScanDelay { get; set; }

       public int DirectInputType { get; set; }
        
    }
}
