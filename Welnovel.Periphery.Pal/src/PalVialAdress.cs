/*
 * Splits an integer vial address into rack and vial numbers, and finds the matching rack module by
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Periphery.Pal
{
    public class PalVialAdress
    {
        /// <summary>
        /// The last two digits are the vial and the leading one or two digits are the rack. For
        /// example, 1203 gives rack 12, vial 3, and 512 gives rack 5, vial 12. Any other digit
        /// count leaves both numbers at 0.
        /// </summary>
        public PalVialAdress(int adress)
        {
            FullAdress = adress.ToString();
            if (FullAdress.Length == 4)
            {
                RackNumber = Convert.ToInt32(FullAdress.Substring(0, 2));
                VialNumber = Convert.ToInt32(FullAdress.Substring(2, 2));
            }
            else if(FullAdress.Length == 3)
            {
                RackNumber = Convert.ToInt32(FullAdress.Substring(0, 1));
                VialNumber = Convert.ToInt32(FullAdress.Substring(1, 2));
            }
        }

        public string FullAdress { get; set; }

        public int RackNumber { get; set; }

        public int VialNumber { get; set; }

        /// <summary>
        /// Matches rack-type modules named "Rack " followed by RackNumber, for example "Rack 5".
        /// When nothing matches it returns a new empty PalModule, never null.
        /// </summary>
        public PalModule GetRack(IEnumerable<PalModule> availableModules)
        {
            var racks = availableModules.Where(x => Equals(x.Type, "RackDescription"));
            if (racks == null || !racks.Any())
                return new PalModule();

            var requiredRack = racks.Where(x => Equals(x.Name, "Rack " + RackNumber));
            if (!requiredRack.Any())
                return new PalModule();

            return requiredRack.FirstOrDefault();
        }
    }
}
