/*
 * Builds a device program as a list of ProgramElement objects from IASCompiler calls, tagging each
 * with the current stage. BeginCycle and EndCycle keep nested cycle bodies on a stack, and every
 * Add goes to the innermost open body. Multi-vial cassette moves are resolved into single vials
 * only when they land in the top-level list. Init must supply the step conversions before the
 * depth or volume methods run. After StartSequence, the builder calls and Finish, FinishProgram
 * strips goal markers and attaches vial-absent fallbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;
#pragma warning disable 618

// ReSharper disable CheckNamespace
namespace Welnovel.Periphery.SequencePlayer
// ReSharper restore CheckNamespace
{
    public class SequenceCompiler : IASCompiler
    {
        private readonly BaseASConfig _config;
        /// <summary>
        /// Stage stamped on each element that Add creates. StartSequence resets it to 0, and
        /// SetStage only raises it, so 3 stays 3 after SetStage(2).
        /// </summary>
        private int _curStage;

        /// <summary>
        /// Rotating indexes into vial sets: curNumber for ordinary cycle moves and curNumber2 for
        /// top-washing ones, with -1 meaning no start chosen yet. StartSequence doesn't reset them,
        /// so rotation continues into the next sequence.
        /// </summary>
        private int curNumber = -1;
        private int curNumber2 = -1;

        /// <summary>
        /// Top-washing multi-vial moves kept unresolved inside cycle bodies.
        /// </summary>
        private readonly List<ProgramElement> _topWashingCycles = new List<ProgramElement>();

        public SequenceCompiler(BaseASConfig config)
        {
            _config = config;
            ProgramElements = new List<ProgramElement>();
            CycleStack = new Stack<List<ProgramElement>>();
        }

        /// <summary>
        /// Only speedToHz gets a default, a plain cast. CarretSteps and VolumeSteps stay null until
        /// given, so the depth and volume methods need Init first.
        /// </summary>
        public void Init(Func<double, ushort> carretSteps, Func<double, short> volumeSteps, Func<int, ushort> speedToHz)
        {
            CarretSteps = carretSteps;
            VolumeSteps = volumeSteps;
            SpeedToHz = speedToHz ?? (a => (ushort)a);
        }

        public Func<double, ushort> CarretSteps { get; private set; }
        private ProgramElement _command_moveCarretUp;


        public ProgramElement Command_MoveCarretUp
        {
            get
            {
                // Lazily created carriage move whose Options is negative, so GetPosition is
                // negative. Player treats it like the sensor Up move and clears the remembered
                // carriage move.
                return _command_moveCarretUp ?? (_command_moveCarretUp = new ProgramElement(ASCommands.MoveCarret, -247L));
            }
        }


        public Func<double, short> VolumeSteps { get; private set; }
        public Func<int, ushort> SpeedToHz { get; private set; }

        public void AddTo(List<ProgramElement> list, ProgramElement programElement)
        {
            list.Add(programElement);
        }


        private void Add(ProgramElement element)
        {
            AddTo(GetProgramElements(), element);
        }

        /// <summary>
        /// Stamps the current stage. A MoveCasseteCycle added straight to the top level is resolved
        /// at once into one MoveCassete. Inside a cycle body it stays unresolved so each repetition
        /// in EndCycle picks its own vial, and top-washing ones are registered by reference so they
        /// later rotate on curNumber2.
        /// </summary>
        private void Add(ASCommands command, long options, bool isTopWashing = false)
        {
            var list = GetProgramElements();
            ProgramElement element = new ProgramElement(command, options)
            {
                Stage = _curStage
            };

            if (command == ASCommands.MoveCasseteCycle)
                if (list == ProgramElements)
                    element = MakeCycleVial(element, isTopWashing);
                else if (isTopWashing)
                    _topWashingCycles.Add(element);
            AddTo(GetProgramElements(), element);
        }
        /// <summary>
        /// Packs the position into the high part and the Hz speed into the low 16 bits; -1 is used
        /// for the wash-up position and 0 for down.
        /// </summary>
        private void MovePistonInternalHz(int position, ushort speed)
        {
            Add(ASCommands.MovePiston, (position << 16) | speed);
        }

        /// <summary>
        /// Turns a cycle move into a MoveCassete for the next vial of its set and keeps the packed
        /// set in OriginalOptions for FinishProgram. Any other element is returned unchanged.
        /// </summary>
        private ProgramElement MakeCycleVial(ProgramElement programElement, bool isTopWashing = false)
        {
            if (programElement.Command == ASCommands.MoveCasseteCycle)
            {
                var po = programElement.Options;
                return new ProgramElement(ASCommands.MoveCassete, isTopWashing ? GetRandom(po.GetPositions(), ref curNumber2) : GetRandom(po.GetPositions(), ref curNumber))
                {
                    Stage = programElement.Stage,
                    OriginalOptions = po
                };
            }
            return programElement;
        }

        private bool IsTopWashingCycle(ProgramElement element)
        {
            return _topWashingCycles.Any(e => ReferenceEquals(e, element));
        }

        private int GetRandom(ushort[] ar)
        {
            if (curNumber < 0)
            {
                var random = new Random();
                curNumber = (int)Math.Round((ar.Length - 1) * random.NextDouble(), MidpointRounding.AwayFromZero);
            }
            else
                curNumber = (curNumber + 1) % ar.Length;
            return ar[curNumber];
        }

        /// <summary>
        /// Picks a random start index the first time (num below 0), then steps round. For [7, 3], a
        /// start at 0 yields 7, 3, 7 and so on. An empty set throws.
        /// </summary>
        private int GetRandom(ushort[] ar, ref int num)
        {
            if (num < 0)
            {
                var random = new Random();
                num = (int)Math.Round((ar.Length - 1) * random.NextDouble(), MidpointRounding.AwayFromZero);
            }
            else
                num = (num + 1) % ar.Length;
            return ar[num];
        }

        protected List<ProgramElement> ProgramElements { get; private set; }
        protected Stack<List<ProgramElement>> CycleStack { get; private set; }

        /// <summary>
        /// Returns the innermost open cycle body, or the top-level list when no cycle is open.
        /// </summary>
        public List<ProgramElement> GetProgramElements()
        {
            return CycleStack.Any() ? CycleStack.Peek() : ProgramElements;
        }

        public void StartSequence(bool soft = false)
        {
            _curStage = 0;
            ProgramElements.Clear();
            CycleStack.Clear();
            _topWashingCycles.Clear();
        }


        public void BeginCycle(int count)
        {
            CycleStack.Push(new List<ProgramElement>());
        }

        /// <summary>
        /// Pops the body and appends count clones of it to the enclosing list, so iterations share
        /// no element objects. At top level, each clone goes through MakeCycleVial: a cycle over
        /// vials 7 and 3 followed by Wait, with count 2, gives MoveCassete 7, Wait, MoveCassete 3,
        /// Wait when rotation starts at 7. Nested clones stay unresolved and inherit the
        /// top-washing mark. A count of 0 or less appends nothing.
        /// </summary>
        public void EndCycle(int count)
        {
            var list = CycleStack.Pop();
            var curList = GetProgramElements();
            for (; count > 0; count--)
                foreach (var sa in list)
                {
                    var isTop = IsTopWashingCycle(sa);
                    var clone = sa.Clone();
                    if (curList == ProgramElements)
                        curList.Add(MakeCycleVial(clone, isTop));
                    else
                    {
                        if (isTop)
                            _topWashingCycles.Add(clone);
                        curList.Add(clone);
                    }
                }
        }

        public void MoveCassete(ushort[] positions)
        {
            Add(ASCommands.MoveCasseteCycle, positions.SetPositions(), false);
        }

        public void MoveCassete(ushort position)
        {
            Add(ASCommands.MoveCassete, position);
        }

        /// <summary>
        /// A single position becomes a plain MoveCassete, on which the top-washing flag has no
        /// effect; an empty array throws.
        /// </summary>
        public void TopWashingMoveCassete(ushort[] positions)
        {
            if (positions.Length > 1)
                Add(ASCommands.MoveCasseteCycle, positions.SetPositions(), true);
            else
                Add(ASCommands.MoveCassete, positions[0], true);
        }

        public void MoveCassete(Enum vial)
        {
            MoveCassete(Convert.ToUInt16(vial));
        }

        /// <summary>
        /// Sensor targets map to step positions: TouchVial to 0 and Up to -1. Any other value
        /// throws.
        /// </summary>
        public void MoveCarretBySensors(SensorPosition position, byte speed)
        {
            switch (position)
            {
                case SensorPosition.TouchVial:
                    MoveCarretBySteps(0, speed);
                    break;
                case SensorPosition.Up:
                    MoveCarretBySteps(-1, speed);
                    break;
                default:
                    throw new Exception("Не понятно куда ехать " + position);
            }
        }

        public void MoveCarretBySteps(int position, byte speed)
        {
            Add(ASCommands.MoveCarret, (position << 16) | speed);
        }


        public void MoveCarretByDepth(double depth, byte speed)
        {
            MoveCarretBySteps(CarretSteps(depth), speed);
        }

        public void MoveCarretByEvaporatorDepth(double depth, double max, byte speed)
        {
            MoveCarretByDepth(depth, speed);
        }
        public void MovePiston(short position, int speed)
        {
            MovePistonHz(position, SpeedToHz(speed));
        }

        public void MovePistonHz(short position, ushort speed)
        {
            MovePistonInternalHz(position, speed);
        }

        public void MovePistonByVolume(double volume, int speed)
        {
            MovePistonByVolumeHz(volume, SpeedToHz(speed));
        }

        public void MovePistonByVolumeHz(double volume, ushort speed)
        {
            MovePistonInternalHz(VolumeSteps(volume), speed);
        }

        public void MovePistonToWashUpPosition(int speed)
        {
            MovePistonToWashUpPositionHz(SpeedToHz(speed));
        }

        public void MovePistonToWashUpPositionHz(ushort speed)
        {
            MovePistonInternalHz(-1, speed);
        }

        public void MovePistonToDown(int speed)
        {
            MovePistonToDownHz(SpeedToHz(speed));
        }

        public void MovePistonToDownHz(ushort speed)
        {
            MovePistonInternalHz(0, speed);
        }

        /// <summary>
        /// Moves the cassette to the evaporator position first. It then adds the element with
        /// Options set to the carriage steps for depth and Speed converted to Hz; the element sets
        /// its own Stage because Add(element) doesn't stamp one. Always returns true.
        /// </summary>
        public bool EnterProbe(double depth, int speed, double timeBefore, double timeAfter, int startChannel, double sampleVolume, int evaporatorPosition = 0)
        {
            MoveToEvaporator((byte)evaporatorPosition);
            var element = new EnterProbe
            {
                Depth = depth,
                Speed = SpeedToHz(speed),
                TimeBefore = timeBefore,
                TimeAfter = timeAfter,
                Options = CarretSteps(depth),
                StartChannel = startChannel,
                Stage = _curStage,
                SampleVolume = sampleVolume
            };
            Add(element);

            return true;
        }

        public void StartGC(int startChannel)
        {
        }

        public void StopGC()
        {
        }

        public void Wait(uint time)
        {
            if(time > 0)
                Add(ASCommands.Wait, time);
        }

        /// <summary>
        /// Multiplies by 1000 and rounds half away from zero, so 0.25 gives 250. Values that round
        /// to 0 are dropped by Wait.
        /// </summary>
        public void WaitTime(double time)
        {
            Wait((uint)Math.Round(time * 1000, MidpointRounding.AwayFromZero));
        }

        public void StartTimer(byte num, double time)
        {
            throw new NotSupportedException();
        }

        public void WaitEndTimer(byte num)
        {
            throw new NotSupportedException();
        }

        public void Valve(ValveState state)
        {
            Add(ASCommands.Valve, (int)state);
        }

        public void SetState(byte state)
        {
        }

        public void WaitOnNewState(double delay)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A CapperDecapper configuration gets a dedicated command; otherwise this is a plain
        /// cassette move to the same number.
        /// </summary>
        public void MoveToEvaporator(byte num)
        {
            if (_config.ASType == ASType.CapperDecapper)
                Add(ASCommands.MoveCasseteToEvaporator, num);
            else
                MoveCassete(num);
        }

        /// <summary>
        /// Requires every cycle to be closed, appends a move to cassette position 0 and returns
        /// null; the program itself comes from FinishProgram.
        /// </summary>
        public byte[] Finish()
        {
            if (CycleStack.Any())
                throw new Exception("В стэке циклов есть данные");
            MoveCassete((ushort)0);
            return null;
        }

        /// <summary>
        /// Removes SetGoal markers and, under MoveToCycleVial, attaches to each carriage move after a
        /// cassette move a chain of fallbacks. The chain tries each other vial of the set if the
        /// vial is absent.
        /// </summary>
        public ProgramElement[] FinishProgram()
        {
            var list = new List<ProgramElement>();
            Goal goal = Goal.Unknown;
            ProgramElement last = null;
            foreach (var pg in ProgramElements.ToArray())
            {
                if (pg.Command == ASCommands.SetGoal)
                    goal = (Goal)pg.Options;
                else
                {
                    if (goal == Goal.MoveToCycleVial && pg.Command == ASCommands.MoveCarret
                        && last != null && last.Command == ASCommands.MoveCassete)
                    {
                        // The other vials of the set the cassette move was chosen from. For a move
                        // not made from a cycle, OriginalOptions is 0, the list is empty and no
                        // fallback is added.
                        var poss = last.OriginalOptions.GetPositions().ToList();
                        poss.Remove((ushort)last.GetCassetePosition());

                        var carretMove = pg;
                        var fallback = new List<ProgramElement>();
                        // Builds a chain: the carriage move's VialAbsent fallback moves to the
                        // next vial and repeats the carriage move, and that repeated move gets the
                        // next fallback. With three vials and one chosen, the chain tries the
                        // other two in GetPositions order, and the last link has no fallback.
                        // ToArray gives each link its own array.
                        foreach (var po in poss)
                        {
                            fallback.Clear();
                            fallback.Add(new ProgramElement(ASCommands.MoveCassete, po)
                            {
                                Stage = last.Stage
                            });
                            var pe = new ProgramElement(ASCommands.MoveCarret, carretMove.Options);
                            fallback.Add(pe);
                            carretMove.Alt[SeqenceErrors.VialAbsent] = fallback.ToArray();
                            carretMove = pe;
                        }

                    }
                    list.Add(pg);
                }
                // last also takes SetGoal markers, so a marker between the cassette and carriage
                // moves prevents the fallbacks.
                last = pg;
            }
            return list.ToArray();
        }

        public void SetStage(int stage)
        {
            _curStage = Math.Max(_curStage, stage); // Только вперед
        }

        public void SetGoal(Goal goal)
        {
            Add(ASCommands.SetGoal, (int)goal);
        }

        public void StartStopwatch(int num)
        {
            Add(ASCommands.StartStopwatch, num);
        }

        public void FinishStopwatch(int num)
        {
            Add(ASCommands.FinishStopwatch, num);
        }

        /// <summary>
        /// Rounds without scaling and checks time before rounding, so 2.5 adds 3 while 0.4 adds a
        /// SmartWait of 0.
        /// </summary>
        public void SmartWait(double time)
        {
            if (time > 0)
                Add(ASCommands.SmartWait, (uint)Math.Round(time, MidpointRounding.AwayFromZero));
        }

        public void GetFreeVial()
        {
            Add(ASCommands.GetFreeVial, 0);
        }

        public void MoveToLoadPosition(ushort position)
        {
            Add(ASCommands.MoveCasseteToLoadPosition, position);
        }

        public void CheckVialPosition(ushort position)
        {
            Add(ASCommands.CheckVialPosition, position);
        }


        /// <summary>
        /// Sets the purpose on the last element of the current list, which is the move just added;
        /// a null purpose is stored as null.
        /// </summary>
        public void MoveCassete(ushort position, PositionPurpose? purpose = null)
        {
            Add(ASCommands.MoveCassete, position);
            var lastOrDefault = GetProgramElements().LastOrDefault();
            if (lastOrDefault != null)
                lastOrDefault.AuxData = purpose;
        }
    }
}
