/*
 * Extends solvent washing with a serialized array of additional solvent vial numbers, placed at
 * order 5 by PropertyOrder.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.ASCommon;
using System.Runtime.Serialization;

namespace Welnovel.Periphery.AS3D
{
    public class AS3DSolventWashing : SolventWashing
    {
        public const string AdditionalSolventVialsStr = "AdditionalSolventVials";
        /// <summary>
        /// The field starts as null, so readers must handle a missing array as well as an empty
        /// one.
        /// </summary>
        private int[] _additionalSolventVials;
        [PropertyOrder(5)]
        [DataMember]
        public int[] AdditionalSolventVials
        {
            get { return _additionalSolventVials; }
            set { SetProperty(ref _additionalSolventVials, value, AdditionalSolventVialsStr); }
        }
    }
}
