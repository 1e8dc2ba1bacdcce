/*
 * Holds the module list given at construction, stored as passed rather than copied.
 */
using System.Collections.Generic;

namespace Welnovel.Periphery.Pal
{
    public class PalConfiguration
    {
        List<PalModule> Modules = new List<PalModule>();

        public PalConfiguration(List<PalModule> modules)
        {
            Modules = modules;
        }
    }
}
