/*
 * Defines a stage that rinses the syringe with the sample itself before sampling. The constructor
 * sets up the count, speed and volume parameters, binding the volume's limits to the configured
 * syringe size. Compile picks the vial to discharge into from the autosampler type and the edition
 * flags. It then hands the whole draw-and-discharge cycle to SolventWashing.MakeWashing, using the
 * sample vial as the source. The wait after each draw is borrowed from the linked SamplingStage
 * when one is set.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.AS2M.Properties;

namespace Welnovel.Panel.Periphery.AS2M
{
    public class SampleWashing : AS2MStage
    {
        public SampleWashing()
        {
            Init(Resources.SampleWashing_Name);
            Guid = "{B80D2414-60BE-4833-9460-FD0F6E2A27C9}";

            Count = CreateParameter(Resources.SampleWashing_Count, 3, 0, 100);
            Speed = CreateNewParameter(Resources.SolventWashing_SolventWashing_Скорость_слива, 1, 1, 10);
            // The default and the minimum are half the syringe's maximum, e.g. MaxVolume 10 gives
            // a default of 5 and a range of 5 to 10. The two bindings below keep Max equal to
            // Syringe.MaxVolume and Min equal to half of it when the config changes.
            double vol = ASStatic.Config.Syringe.MaxVolume / 2;
            Volume = CreateParameter(Resources.SampleWashing_Volume, vol, vol, ASStatic.Config.Syringe.MaxVolume);
            ASStatic.AddConfigBinding("Syringe.MaxVolume", Volume, Parameter<double>.MaxProperty);
            ASStatic.AddConfigBinding("Syringe.MaxVolume", Volume, Parameter<double>.MinProperty, new VolumeConverter());

            SetTypeWashingVisible(TypeWashing.FromVials, TypeWashing.Top);
        }

        public SamplingBase SamplingStage { get; set; }

        public Parameter<int> Count { get; private set; }
        public Parameter<double> Volume { get; private set; }

        public Parameter<int> Speed { get; private set; }

        public override void Compile(IASCompiler compiler, int startChannel)
        {
            compiler.SetState(AS3DState.SampleWashing);

            System.Enum slivVial;

            switch (ASStatic.Config.ASType)
            {
                case ASType.AS2M:
                    // The cast to System.Enum is needed because the branches yield values of two
                    // different enum types.
                    slivVial = IsSpecialEdition2MNoGui ? (System.Enum) ASVials.Init : (UseOnlyOneSlivVial ? AS2MClassicSolventVials.Full : AS2MClassicSolventVials.Init);
                    break;
                case ASType.AS2MAgilient:
                case ASType.AS2MChinaSpec:
                    slivVial = ASVials.Waste;
                    break;
                default:
                    slivVial = UseOnlyOneSlivVial ? AS2MClassicSolventVials.Waste : AS2MClassicSolventVials.Init;
                    break;
            }

            // With no linked sampling stage there is no wait after each draw.
            double delay = SamplingStage == null ? 0 : SamplingStage.Delay.Value;
            var speed =   (byte )Speed.Value; 
            SolventWashing.MakeWashing(compiler, ASStatic.SampleVial, ASStatic.GetSampleWashingVolume(Volume.Value), (byte)Count.Value, speed, AS2MParameters.VialDepth.Value, delay, slivVial);
        }

        /// <summary>
        /// Halves the bound MaxVolume to feed the Min binding. If the value is not a boxed double,
        /// the unboxing cast throws and the value passes through unchanged.
        /// </summary>
        private class VolumeConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                try
                {
                    return (double) value/2;
                }
                catch (Exception)
                {
                    return value;
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
}
