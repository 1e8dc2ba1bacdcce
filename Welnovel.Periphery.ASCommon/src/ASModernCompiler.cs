/*
 * Turns autosampler operations, expressed as depths, volumes, enum positions and speeds, into
 * calls on the inherited ModernCompiler instruction methods. Init has to run before any depth or
 * volume method, because CarretSteps and VolumeSteps stay null until then and invoking them would
 * throw. Piston speeds go through SpeedToHz, and depths and volumes go through the stored
 * conversion functions, before they reach the base emitters. The explicit IASCompiler members
 * forward unchanged to the same-named members. Operations this machine lacks throw
 * NotSupportedException.
 */
using System;
using Welnovel.Periphery.Compilers;

namespace Welnovel.Periphery.ASCommon
{
    public partial class ASModernCompiler : ModernCompiler, IASCompiler
    {
        /// <summary>
        /// Максмальная глубина пробоотбора
        /// </summary>
        public double MaxVialDepth { get; private set; }

        /// <summary>
        /// Максимальная глубина погружения в испаритель
        /// </summary>
        public double MaxEvaporatorDepth { get; private set; }

        /// <summary>
        /// Функция преобразующая глубину в шаги
        /// </summary>
        public Func<double, ushort> CarretSteps { get; private set; }

        /// <summary>
        /// Функция преобразующая объём в шаги
        /// </summary>
        public Func<double, short> VolumeSteps { get; private set; }

        /// <summary>
        /// Инициализация компилятора
        /// </summary>
        /// <param name="maxVialDepth">максимальная глубина пробоотбора</param>
        /// <param name="maxEvaporatorDepth">максимальная глубина погружения в испаритель</param>
        /// <param name="carretSteps">функция шагов каретки</param>
        /// <param name="volumeSteps">функция перевода объёма в шаги</param>
        /// <param name="speedToHz">функция перевода скорости в шаги</param>
        public void Init(double maxVialDepth, double maxEvaporatorDepth, Func<double, ushort> carretSteps, Func<double, short> volumeSteps, Func<int, ushort> speedToHz)
        {
            MaxVialDepth = maxVialDepth;
            MaxEvaporatorDepth = maxEvaporatorDepth;
            CarretSteps = carretSteps;
            VolumeSteps = volumeSteps;
            // A null speedToHz is replaced by a plain cast, so a speed of 300 is passed on as 300.
            SpeedToHz = speedToHz ?? new Func<int, ushort>(a => (ushort)a);
        }

        /// <summary>
        /// Необходимо для старрой версии компилятора
        /// </summary>
        /// <param name="count"></param>
        public void BeginCycle(int count)
        {
            // BeginCycle and EndCycle map onto Loop and EndLoop, so they must be called in pairs;
            // EndCycle's count is not passed on, because EndLoop takes no argument.
            Loop(count);
        }

        /// <summary>
        /// Необходимо для старрой версии компилятора
        /// </summary>
        /// <param name="count"></param>
        public void EndCycle(int count)
        {
            EndLoop();
        }

        public void MoveCassete(Enum vial)
        {
            // Convert.ToUInt16 takes the enum's numeric value, so vial 5 moves to position 5; a
            // value outside 0..65535 throws OverflowException.
            base.MoveCassete(Convert.ToUInt16(vial));
        }

        public void MoveCarretBySensors(SensorPosition position, byte speed)
        {
            // A SensorPosition value that no case matches emits nothing.
            switch (position)
            {
                case SensorPosition.MaxVialDepth:
                    // The configured maximum depth is turned into carriage steps and passed as an
                    // int, which binds to the inherited (int, byte) overload and not back to this
                    // method.
                    MoveCarretBySensors((int)CarretSteps(MaxVialDepth), speed);
                    break;
                case SensorPosition.MaxEvaporatorDepth:
                    MoveCarretBySensors((int)CarretSteps(MaxEvaporatorDepth), speed);
                    break;
                case SensorPosition.TouchVial:
                    // The explicit base. is needed here: a constant 0 converts implicitly to
                    // SensorPosition, so an unqualified call would bind back to this method as
                    // MaxVialDepth.
                    base.MoveCarretBySensors(0, speed);
                    break;
                case SensorPosition.Up:
                    MoveCarretBySensorsToUp( speed);
                    break;
            }
        }

        public void MoveCarretByDepth(double depth, byte speed)
        {
            MoveCarretBySteps((int) CarretSteps(depth), speed);
        }

        public void MoveCarretByEvaporatorDepth(double depth, double max, byte speed)
        {
            // Uses the same CarretSteps conversion as MoveCarretByDepth.
            MoveCarretBySteps((int)CarretSteps(depth), speed);
        }

        /// <summary>
        /// Передвижение шприца поршнем
        /// </summary>
        /// <param name="volume">объём для передвижения</param>
        /// <param name="speed">скорость передвижения</param>
        public void MovePistonByVolume(double volume, int speed)
        {
            // The speed goes through SpeedToHz first, then the volume becomes signed piston steps
            // in MovePistonByVolumeHz, and the result reaches MovePistonHz.
            MovePistonByVolumeHz(volume, SpeedToHz(speed));
        }

        public void MovePistonByVolumeHz(double volume, ushort speeed)
        {
            MovePistonHz(VolumeSteps(volume), speeed);
        }

        public bool EnterProbe(double depth, int speed, double timeBefore, double timeAfter, int startChannel, double sampleVolume,
            int evaporatorPosition = 0)
        {
            return false;
        }

        /// <summary>
        /// ValveState declares On as 0 and Off as 1, and that number is the byte the overload
        /// receives.
        /// </summary>
        public void Valve(ValveState state)
        {
            // The enum's numeric value is sent as the valve byte: Off is 0, On is 1.
            Valve((byte)state);
        }

        public void SetState(byte state)
        {
            // The state byte is written straight through the inherited CommandBuilder, not through
            // a compiler method.
            CommandBuilder.SetState(state);
        }

        /// <summary>
        /// Each explicit member forwards to the same-named member with the same arguments; Finish
        /// hands back the compiled byte array.
        /// </summary>
        void IASCompiler.StartSequence(bool soft) { StartSequence(soft); }
        void IASCompiler.MoveCarretBySteps(int position, byte speed) { MoveCarretBySteps(position, speed); }
        void IASCompiler.MovePiston(short position, int speed) { MovePiston(position, speed); }
        void IASCompiler.MovePistonHz(short position, ushort speed) { MovePistonHz(position, speed); }
        void IASCompiler.MovePistonToWashUpPosition(int speed) { MovePistonToWashUpPosition(speed); }
        void IASCompiler.MovePistonToWashUpPositionHz(ushort speed) { MovePistonToWashUpPositionHz(speed); }
        void IASCompiler.MovePistonToDown(int speed) { MovePistonToDown(speed); }
        void IASCompiler.MovePistonToDownHz(ushort speed) { MovePistonToDownHz(speed); }
        void IASCompiler.StartGC(int startChannel) { StartGC(startChannel); }
        void IASCompiler.StopGC() { StopGC(); }
        void IASCompiler.Wait(uint time) { Wait(time); }
        void IASCompiler.WaitTime(double time) { WaitTime(time); }
        void IASCompiler.StartTimer(byte num, double time) { StartTimer(num, time); }
        void IASCompiler.WaitEndTimer(byte num) { WaitEndTimer(num); }
        void IASCompiler.MoveToEvaporator(byte num) { MoveToEvaporator(num); }
        byte[] IASCompiler.Finish() { return Finish(); }
        void IASCompiler.GetFreeVial() { GetFreeVial(); }
        void IASCompiler.MoveToLoadPosition(ushort position) { MoveToLoadPosition(position); }
        void IASCompiler.CheckVialPosition(ushort position) { CheckVialPosition(position); }

        public void SetStage(int stage)
        {

        }

        public void SetGoal(Goal goal)
        {

        }

        // The modern machine has no cassette cycle, stopwatch or state-wait instruction.
        public void MoveCassete(ushort[] positions) { throw new NotSupportedException(); }
        public void TopWashingMoveCassete(ushort[] positions) { throw new NotSupportedException(); }
        public void StartStopwatch(int num) { throw new NotSupportedException(); }
        public void FinishStopwatch(int num) { throw new NotSupportedException(); }
        public void SmartWait(double time) { throw new NotSupportedException(); }
        public void WaitOnNewState(double delay) { throw new NotSupportedException(); }

        /// <summary>
        /// The explicit base. stops the call from binding back to this overload, whose purpose
        /// parameter is optional, which would recurse without end.
        /// </summary>
        public void MoveCassete(ushort position, PositionPurpose? purpose = default)
        {
            base.MoveCassete(position);
        }
    }
}
