/*
 * Sample-preparation set bound to AS24Config that registers AS24SolventVials as an array type and
 * creates AS24SolventWashing for solvent washing steps.
 */
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.AS2M24
{
    public class AS24SamplePreparation : AS2SamplePreparationBase<AS24Config>
    {
        public AS24SamplePreparation()
        {
            AddArrayType(typeof(AS24SolventVials));
        }

        protected override SolventWashing CreateSolventWashing()
        {
            return new AS24SolventWashing();
        }
    }
}
