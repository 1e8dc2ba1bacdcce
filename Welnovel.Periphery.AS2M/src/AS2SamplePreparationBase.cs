using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS2M
{
    /// <summary>
    /// Метод пробоподготовки автосамплера: промывка растворителем, переносы между виалами и
    /// промывка после них.
    /// </summary>
    [DataContract]
    public class AS2SamplePreparationBase<C> : BaseASMethod<C>, ISamplePreparationBase where C : AS2Config
    {
        public AS2SamplePreparationBase()
        {
            // Registers the part collection type in the constructor, before Init creates any
            // stage.
            AddArrayType(typeof(ObservableCollection<SamplePreparationPart>));
        }

        protected SolventWashing _solventWashingBefore;
        protected SamplePreparationStage _samplePreparation;
        protected SolventWashing _solventWashingAfter;

        protected virtual SolventWashing CreateSolventWashing()
        {
            return new SolventWashing();
        }

        /// <summary>
        /// Unlike the injection method, Init here sets no visibility and builds no rules. The two
        /// solvent washings are separate instances from the same factory.
        /// </summary>
        protected override void Init()
        {
            Stages = new ObservableCollection<Stage>();
            _solventWashingBefore = AddToStages(CreateSolventWashing());
            _samplePreparation = AddToStages(new SamplePreparationStage());
            _solventWashingAfter = AddToStages(CreateSolventWashing());
            Subscribe(this);
        }
    }

    [DataContract]
    public class AS2SamplePreparation : AS2SamplePreparationBase<AS2Config>
    {
    }
}
