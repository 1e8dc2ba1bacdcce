/*
 * Defines the base for AS2M method stages, which links each stage to its method and parameters and
 * sets its visibility by washing type. It also defines a base for sampling stages and the top
 * washing stage. The sliv-vial helpers combine the configured device type with method parameters
 * to decide whether a washing stage uses one sliv vial or several. TopWashing compiles a
 * device-specific move to the washing vial, then runs the valve for the configured time and
 * returns the piston and carriage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.AS2M.Properties;

namespace Welnovel.Panel.Periphery.AS2M
{
    public abstract class AS2MStage : ASStageEx
    {
        [Browsable(false)]
        public AS2MParameters AS2MParameters { get; set; }
        [Browsable(false)]
        public AS2MMethod Method { get; set; }
        [Browsable(false)]
        public List<TypeWashing> TypeWashingVisible { get; protected set; }


        /// <summary>
        /// Replaces the list rather than adding to it, so each call defines the full set of washing
        /// types that show this stage.
        /// </summary>
        protected void SetTypeWashingVisible(params TypeWashing[] elements)
        {
            TypeWashingVisible.Clear();
            foreach (var typeWashing in elements)
                TypeWashingVisible.Add(typeWashing);
        }

        protected bool UseOnlyOneSlivVial
        {
            get
            {
                // True either for the sampling type with this fixed GUID or whenever multiple sliv
                // vials are not in use.
                return Method.SampligType.Guid == "{94DF282A-A75C-450C-8213-344E934EFF8A}" || !UseMultipleSlivVials;
            }
        }

        protected bool UseMultipleSlivVials
        {
            get
            {
                // Only AS2M and AS2MClassic can use several sliv vials, each governed by its own
                // parameter. Every other type, and the special edition without GUI, uses one.
                if (IsSpecialEdition2MNoGui)
                    return false;

                var sType = ASStatic.Config.ASType;
                if (sType == ASType.AS2M)
                    return AS2MParameters.Use3SlivVials.Value;

                if (sType == ASType.AS2MClassic)
                    return AS2MParameters.Use4SlivVials.Value;

                return false;
            }
        }

        public void SetCurrentTypeWashing(TypeWashing typeWashing)
        {
            // A stage with an empty list is left as it is for any washing type; otherwise it is
            // visible only for the listed types.
            if (!TypeWashingVisible.Any())
                return;
            IsVisible = TypeWashingVisible.Contains(typeWashing);
        }

        protected AS2MStage()
        {
            TypeWashingVisible = new List<TypeWashing>();
        }
    }

    public abstract class AS2MSamplingStage : AS2MStage
    {
        public abstract void TouchVial(IASCompiler compiler);

        protected void Touch(IASCompiler compiler)
        {
            // Drops the carriage to depth 0 at maximum speed, then lifts it until the sensors stop
            // it.
            compiler.MoveCarretByDepth(0, ASStatic.MaxCarretSpeed);
            compiler.MoveCarretBySensorsToUp(ASStatic.DefCarretSpeed);
        }
    }

    public class TopWashing : AS2MStage
    {
        public TopWashing()
        {
            Init(Resources.TopWashing_Name, false);
            Guid = "{CD53F73B-085F-4876-BD51-9D444604919D}";
            WashingTime = CreateParameter(Resources.TopWashing_Time, 3, 0.1, 600);
            SetTypeWashingVisible(TypeWashing.Top);
        }

        public Parameter<double> WashingTime { get; private set; }

        public override void Compile(IASCompiler compiler, int startChannel)
        {
            compiler.SetState(AS3DState.Washing);

            var sType = ASStatic.Config.ASType;

            // AS3D and AS3DU go to the cassette code of the upper washing vial and move by depth;
            // the other types move by step counts.
            if (sType == ASType.AS3D || sType == ASType.AS3DU)
            {
                compiler.MoveCassete(ASStatic.GetVialCode(ASVials.WashingVialUpSt3));
                compiler.MoveCarretByDepth(ASStatic.SlivVialDepth, ASStatic.DefPistonSpeed);
                compiler.MovePistonToWashUpPosition(ASStatic.DefPistonSpeed);
            }
            else
            {
                if (UseOnlyOneSlivVial)
                {
                    // Single-vial choice: the special edition uses ASVials.WashSolventVial03,
                    // AS2MClassic uses the upper washing vial, and any other type uses
                    // WashSolventVial03 from the classic list.
                    Enum slivVial = IsSpecialEdition2MNoGui ? ASVials.WashSolventVial03
                        : ((ASStatic.Config.ASType == ASType.AS2MClassic) ? AS2MClassicSolventVials.WashingVialUpSt3 : AS2MClassicSolventVials.WashSolventVial03);

                    //Если стоит явное использовать только одну виалу для промывки
                    compiler.MoveCassete(slivVial);
                }
                else
                {
                    compiler.MoveCassete(AS2MClassicSolventVials.WashingVialUpSt3);
                }

                // Carriage steps are PP6 / PP4 and piston travel is PP7 / PP3, with PP3 taken from
                // the last configuration packet the plugin parsed.
                var pos = ASStatic.PP6 / ASStatic.PP4;
                //Точное позиционирование
                compiler.MoveCarretByStepsEx(pos, ASStatic.DefCarretSpeed);

                pos = ASStatic.PP7 / ASStatic.PP3;
                compiler.MovePistonEx(pos, ASStatic.DefPistonSpeed);
            }

            // The valve stays open for WashingTime between on and off. Afterwards the piston goes
            // down and the carriage returns up by its sensors.
            compiler.ValveOn();
            compiler.WaitTime(WashingTime.Value);
            compiler.ValveOff();
            compiler.MovePistonToDown(1);
            compiler.MoveCarretBySensorsToUp(ASStatic.DefPistonSpeed);
        }
    }
}
