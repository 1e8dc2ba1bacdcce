/*
 * An injection variant whose IsUnknown override always returns true.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.AS3D
{
    public class AS3DInjection : Injection
    {
        public override bool IsUnknown { get { return true; } }
    }
}
