/*
 * Defines a stage that rinses the syringe with solvent from sources A to D, each switched on by
 * its own flag. The constructor builds the parameters, binding the volume's maximum to the syringe
 * size. It then applies both visibility hooks for the C and D flags. Compile does nothing when the
 * volume or the count is zero. Otherwise it picks a discharge vial and calls MakeWashing once per
 * enabled source, one source after another. MakeWashing is static and is also called by
 * SampleWashing, so a change to it affects both stages.
 */
using System;
using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.AS2M.Properties;

namespace Welnovel.Panel.Periphery.AS2M
{
    public class SolventWashing : AS2MStage
    {
        public SolventWashing()
        {
            Init(Resources.SolventWashing_Name);
            Guid = "{7104A5A5-EF71-47D5-9D42-B3A4E6974A81}";

            WashA = CreateParameter(Resources.SolventWashing_UseA, true);
            WashB = CreateParameter(Resources.SolventWashing_UseB, false);
            WashC = CreateParameter(Resources.SolventWashing_UseC, false);
            WashD = CreateParameter(Resources.SolventWashing_UseD, false);
            Volume = CreateParameter(Resources.SolventWashing_Volume, 5.0, 0, ASStatic.Config.Syringe.MaxVolume);
            Count = CreateParameter(Resources.SolventWashing_Count, 1, 0, 100);
            Speed = CreateNewParameter(Resources.SolventWashing_SolventWashing_Скорость_слива, 1, 1, 10);
            ASStatic.AddConfigBinding("Syringe.MaxVolume", Volume, Parameter<double>.MaxProperty);

            SetTypeWashingVisible(TypeWashing.FromVials);
            // Both hooks write the same two visibility flags, so whichever runs last wins. Here
            // IsSpecialEditionChanged sets the initial state, which also shows C and D for the
            // special AS2M edition.
            ASTypeChanged();
            IsSpecialEditionChanged();
        }

        protected sealed override void ASTypeChanged()
        {
            var visWCD = ASType == ASType.AS2MAgilient || ASType == ASType.AS2MChinaSpec;
            WashC.IsVisible = visWCD;
            WashD.IsVisible = visWCD;
        }

        protected sealed override void IsSpecialEditionChanged()
        {
            var visWCD = (ASType == ASType.AS2M && IsSpecialEdition2M) || ASType == ASType.AS2MAgilient || ASType == ASType.AS2MChinaSpec;
            WashC.IsVisible = visWCD;
            WashD.IsVisible = visWCD;
        }

        public SamplingBase SamplingStage { get; set; }
        public Parameter<bool> WashA { get; private set; }
        public Parameter<bool> WashB { get; private set; }
        public Parameter<bool> WashC { get; private set; }
        public Parameter<bool> WashD { get; private set; }
        public Parameter<double> Volume { get; private set; }
        public Parameter<int> Count { get; private set; }
        public Parameter<int> Speed { get; private set; }

        public override void Compile(IASCompiler compiler, int startChannel)
        {
            // A zero volume or zero count returns before SetState, so nothing is emitted.
            if ((Math.Abs(Volume.Value - 0) < double.Epsilon) || (Count.Value == 0)) return;

            var depth = AS2MParameters.VialDepth.Value;

            compiler.SetState(AS3DState.SolventWashing);

            // The discharge vial is Init for the special no-GUI edition, Contramination on 3D, and
            // Waste otherwise.
            var slivVial = IsSpecialEdition2MNoGui ? (System.Enum)ASVials.Init : (ASStatic.Config.Is3D ? (System.Enum)ASVials.Contramination : AS2MClassicSolventVials.Waste);

            double delay = SamplingStage == null ? 0 : SamplingStage.Delay.Value;
            var speed = (byte)Speed.Value;
            if (WashA.Value)
                MakeWashing(compiler, ASStatic.GetVialCode(ASVials.SourceA), Volume.Value, (byte)Count.Value, speed, depth, delay, slivVial);
            // On plain AS2M, outside the special no-GUI edition, source B discharges into Full
            // instead.
            if (WashB.Value)
                MakeWashing(compiler, ASStatic.GetVialCode(ASVials.SourceB), Volume.Value, (byte)Count.Value, speed, depth, delay, ASStatic.Config.ASType == ASType.AS2M && !IsSpecialEdition2MNoGui ? (System.Enum)AS2MClassicSolventVials.Full : slivVial);
            // C and D are washed only on 3D or in the special no-GUI edition, whatever their
            // visibility.
            if (ASStatic.Config.Is3D || IsSpecialEdition2MNoGui)
            {
                if (WashC.Value)
                    MakeWashing(compiler, ASStatic.GetVialCode(ASVials.Kat), Volume.Value, (byte)Count.Value, speed, depth, delay, slivVial);
                // In the special no-GUI edition, source D is the Full vial code rather than Anion.
                if (WashD.Value)
                    MakeWashing(compiler, IsSpecialEdition2MNoGui ? (ushort)AS2MClassicSolventVials.Full : ASStatic.GetVialCode(ASVials.Anion), Volume.Value, (byte)Count.Value, speed, depth, delay, slivVial);
            }
        }

        /// <summary>
        /// One pass moves to the vial, lowers to depth, and draws at the default piston speed. It
        /// then waits for the delay, raises, moves to the discharge vial, lowers, expels and raises
        /// again. Repetition follows the same Loop or StorePosition/Cycle scheme as Sampling.
        /// </summary>
        public static void MakeWashing(IASCompiler compiler, ushort vial, double volume, byte count, byte speedDown, double depth, double delay, System.Enum slivVial)
        {
            double safeVolume = ASStatic.GetSafeVolume();

            if (ASStatic.Config.ASType == ASType.AS2MChinaSpec) compiler.Loop(count);
            else compiler.StorePosition();
            compiler.MoveCassete(vial);
            compiler.MoveCarretByDepth(depth, ASStatic.MaxCarretSpeed);
            compiler.MovePiston(volume, ASStatic.DefPistonSpeed);
            compiler.WaitTime(delay);
            compiler.MoveCarretBySensorsToUp(ASStatic.DefCarretSpeed);

            // ChinaSpec always discharges into Waste and ignores slivVial.
            if (ASStatic.Config.ASType == ASType.AS2MChinaSpec)
            {
                compiler.MoveCassete(ASStatic.GetVialCode(ASVials.Waste));
            }
            else
            {
                compiler.MoveCassete(slivVial);

            }

            if (ASStatic.Config.ASType == ASType.AS2MAgilient || ASStatic.Config.ASType == ASType.AS2MChinaSpec)
                compiler.MoveCarretByDepth(ASStatic.SlivVialDepth, ASStatic.DefCarretSpeed);
            else
                compiler.MoveCarretByStepsEx(ASStatic.PP6 / ASStatic.PP4, ASStatic.DefCarretSpeed);

            // At a speed above 1, any volume beyond the safe volume is first pushed out at speed
            // 1, then the rest goes at speedDown. Example: safe volume 3, volume 8, speed 5 moves
            // the piston to 3 at speed 1, then to the bottom at speed 5. A speed of 1 expels
            // everything at speed 1.
            if (speedDown > 1)
            {
                if (volume > safeVolume)
                    compiler.MovePiston(safeVolume, 1);
                compiler.MovePistonToDown(speedDown);
            }
            else
                compiler.MovePistonToDown(1);

            compiler.MoveCarretBySensorsToUp(ASStatic.DefCarretSpeed);
            if (ASStatic.Config.ASType == ASType.AS2MChinaSpec) compiler.EndLoop();
            else if (count > 1) compiler.Cycle((byte) (count - 1));
        }
    }
}
