/*
 * Plain data holder describing one instrument tune: type, hardware and software versions, network
 * address, serial, model and description, with no behaviour.
 */
using System;

namespace Welnovel.Msd.Communication.Legacy
{
    public class MSDTuneInfo
     {
         #region Properties
         public int Type { get; set; }
         public string HardVersion { get; set; }
         public string SoftVersion { get; set; }
         public string IP { get; set; }
         public string Serial { get; set; }
         public string Model { get; set; }
         public string Description { get; set; }
         #endregion Properties
     }
}
