/*
 * Compiles autosampler commands into a byte program held in a MemoryStream, and can also build a
 * readable listing with one line per command. StartSequence must run first: it creates the stream,
 * writes a leading zero byte and clears the listing, and until then every command method fails on
 * the null stream. Each command writes a Command code followed by its operands; higher-level
 * methods convert depths, volumes, times or evaporator numbers and delegate to these basic
 * writers. Loops are written by recording a stream position and later writing a Cycle command that
 * points back to it, through StorePosition and Cycle or through nested Loop and EndLoop.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Welnovel.Panel.Periphery.ASCommon
{
    [System.ComponentModel.Localizable(false)]
    public class ASCompiler : IASCompiler
    {
        /// <summary>
        /// When false, AddText writes nothing, so TextMethod stays empty while the byte program is
        /// still produced.
        /// </summary>
        public bool BuildTextMethod { get; set; }
        private readonly StringBuilder _sb = new StringBuilder();
        private MemoryStream _stream;
        /// <summary>
        /// One-shot flag consumed by the next AddText call, which then skips its line; composite
        /// methods set it so the line of the basic command they call is replaced by their own.
        /// </summary>
        private bool _blockText;

        public Stream CompiledStream
        {
            get { return _stream; }
        }

        public string TextMethod
        {
            get { return _sb.ToString(); }
        }


        /// <summary>
        /// A null or empty message, or one with no arguments, is returned as is, so a label without
        /// arguments never goes through string.Format and any braces in it stay literal.
        /// </summary>
        private static string Format(string message, params object[] args)
        {
            if (string.IsNullOrEmpty(message))
                return message;
            if (args==null)
                return message;
            if (args.Any()==false)
                return message;
            return string.Format(message, args);
        }

        private void AddText(string text, params object[] args)
        {
            // The flag is cleared even when BuildTextMethod is false, so a set flag never carries
            // over to a later command.
            if (_blockText)
            {
                _blockText = false;
                return;
            }
            if (BuildTextMethod)
                _sb.AppendLine(Format(text, args));
        }


        /// <summary>
        /// A new stream is created on every call, so a Stream taken from CompiledStream earlier
        /// still refers to the previous program.
        /// </summary>
        public void StartSequence()
        {
            _stream = new MemoryStream();
            _sb.Clear();
            _stream.WriteByte(0);
            AddText("Начало последовательности");
        }

        /// <summary>
        /// Jump target for Cycle(byte): the position StorePosition recorded last, or 0 if it was
        /// never called; StartSequence does not reset it.
        /// </summary>
        long _position;
        public void StorePosition()
        {
            _position = CompiledStream.Position;
            AddText("Цикл");
        }

        public long GetCurrentPosition()
        {
            AddText("Цикл");
            return CompiledStream.Position;
        }

        public void MoveCassete(ushort position)
        {
            _stream.WriteByte((byte)Command.MoveCassete);
            _stream.WriteByte((byte)position);
            AddText("Двигать касету ({0}) Позиция={1}", (byte)Command.MoveCassete, position);
        }

        /// <summary>
        /// Convert.ToUInt16 takes the enum's underlying numeric value; a value outside the ushort
        /// range throws OverflowException.
        /// </summary>
        public void MoveCassete(Enum vial)
        {
            MoveCassete(Convert.ToUInt16(vial));
        }

        public void MoveCarretBySensors(byte position, byte speed)
        {
            _stream.WriteByte((byte)Command.MoveCarretBySensors);
            _stream.WriteByte(position);
            _stream.WriteByte(speed);
            AddText("Двигать кретку по датчикам ({0}) Позиция={1} Скорость={2}", (byte)Command.MoveCarretBySensors, position, speed);
        }
        public void MoveCarretBySensorsToUp(byte speed)
        {
            _blockText = true;
            MoveCarretBySensors(0, speed);
            AddText("Поднять каретку вверх Скорость={0}",speed);
        }
        public void MoveCarretBySteps(ushort position, byte speed)
        {
            _stream.WriteByte((byte)Command.MoveCarretBySteps);
            _stream.WriteUShort(position);
            _stream.WriteByte(speed);
            AddText("Двигать каретку по шагам ({0}) Позиция={1} Скорость={2}", (byte)Command.MoveCarretBySteps, position, speed);
        }

        public void MoveCarretByStepsEx(double position, byte speed)
        {
            MoveCarretBySteps((ushort) Math.Round(position, MidpointRounding.AwayFromZero), speed);
        }

        /// <summary>
        /// On AS3D the step count comes from ASStatic.CarretSteps; on other types MaxVialDepth is
        /// reached by a sensor move to position 1 and any other depth goes through the PP6, PP4 and
        /// needle-length formula.
        /// </summary>
        public void MoveCarretByDepth(double depth, byte speed)
        {
            if (ASStatic.Config.ASType == ASType.AS3D)
            {
                MoveCarretBySteps(ASStatic.CarretSteps(depth), speed);
                return;
            }
            // Comparing with double.Epsilon is in effect an exact-equality test, so a depth that
            // differs from MaxVialDepth only by rounding takes the step formula.
            if (Math.Abs(depth - ASStatic.Config.MaxVialDepth) < double.Epsilon)
            {
                MoveCarretBySensors(1, speed);
                return;
            }
            MoveCarretBySteps((ushort)Math.Round((ASStatic.PP6 + (depth - ASStatic.Config.Syringe.NeedleLength + 43) - 8) / ASStatic.PP4, MidpointRounding.AwayFromZero), speed);
        }
        /// <summary>
        /// Follows MoveCarretByDepth, but AS3D adds EvaporatorWidth, the sensor branch is taken
        /// when depth equals max and uses position 2, and the formula uses PP5.
        /// </summary>
        public void MoveCarretByEvaporatorDepth(double depth, double max, byte speed)
        {
            if (ASStatic.Config.ASType == ASType.AS3D)
            {
                MoveCarretBySteps(ASStatic.CarretSteps(depth+ASStatic.EvaporatorWidth), speed);
                return;
            }
            if (Math.Abs(depth - max) < double.Epsilon)
            {
                MoveCarretBySensors(2, speed);
                return;
            }
            MoveCarretBySteps((ushort)Math.Round((ASStatic.PP5 + depth - 2) / ASStatic.PP4, MidpointRounding.AwayFromZero), speed);
        }

        public void EnterProbe(ushort steps, byte speed)
        {
            _stream.WriteByte((byte)Command.EnterProbe);
            _stream.WriteUShort(steps);
            _stream.WriteByte(speed);
            AddText("Ввод пробы ({0}) Шаги={1} Корость={2}", (byte) Command.EnterProbe, steps, speed);
        }

        public void MovePiston(ushort position, byte speed)
        {
            _stream.WriteByte((byte)Command.MovePiston);
            _stream.WriteUShort(position);
            // The device receives the speed lowered by one and clamped at zero: 5 is written as 4,
            // both 1 and 0 as 0; the listing shows the speed as passed in.
            _stream.WriteByte((byte)Math.Max(speed - 1, 0));
            AddText("Двигать поршень ({0}) Позиция={1} Скорость={2}", (byte)Command.MovePiston, position, speed);
        }

        public void MovePistonEx(double position, byte speed)
        {
            MovePiston((ushort) Math.Round(position, MidpointRounding.AwayFromZero), speed);
        }

        /// <summary>
        /// Unlike MovePistonEx, whose double is already a step position, this overload converts a
        /// syringe volume with VolumeToSteps; an integer literal argument such as 65535 below
        /// selects the ushort overload instead.
        /// </summary>
        public void MovePiston(double volume, byte speeed)
        {
            MovePiston(ASStatic.Config.Syringe.VolumeToSteps(volume), speeed);
        }
        public void MovePistonToWashUpPosition(byte speed)
        {
            _blockText = true;
            MovePiston(65535, speed);
            AddText("Поднять поршень в позицию для промывки Сверху Скорость={0}", speed);
        }
        public void MovePistonToDown(byte speed)
        {
            _blockText = true;
            MovePiston(0, speed);
            AddText("Опустить поршень до упора вниз Скорость={0}", speed);
        }

        public void WaitCondition(ushort condition)
        {
            _stream.WriteByte((byte)Command.WaitCondition);
            _stream.WriteUShort(condition);
            AddText("Ожидание условия ({0}) Условие={1}", (byte)Command.WaitCondition, condition);
        }

        public void Cycle(byte count)
        {
            Cycle(count, _position);
        }
        public void Cycle(byte count, long position)
        {
            _stream.WriteByte((byte)Command.Cycle);
            _stream.WriteUShort((ushort)position);
            _stream.WriteByte(count);
            AddText("Конец цикла ({0}) Количество={1}", (byte)Command.Cycle, count);
        }

        private readonly System.Collections.Generic.Stack<Tuple<long, int>> _loops = new System.Collections.Generic.Stack<Tuple<long, int>>();

        public void Loop(int count)
        {
            // The loop body runs once before the Cycle command jumps back count - 1 times.
            _loops.Push(Tuple.Create(CompiledStream.Position, count));
            AddText("Цикл");
        }

        /// <summary>
        /// Pops the innermost open Loop, so pairs nest; without a matching Loop, Stack.Pop throws
        /// InvalidOperationException. Loop(3) ends with Cycle(2, start), while a count of 1 or less
        /// writes nothing.
        /// </summary>
        public void EndLoop()
        {
            var loop = _loops.Pop();
            if (loop.Item2 > 1)
                Cycle((byte)(loop.Item2 - 1), loop.Item1);
        }

        // The classic machine has no timers.
        public void StartTimer(byte num, double time) { throw new NotSupportedException(); }
        public void WaitEndTimer(byte num) { throw new NotSupportedException(); }

        public void StartGC(int startChannel)
        {
            _stream.WriteByte((byte)Command.GCStart);
            _stream.WriteByte((byte)startChannel);
            AddText("Старт анализа ГХ ({0})", (byte)Command.GCStart);
        }

        public void StopGC()
        {
            _stream.WriteByte((byte)Command.GCStop);
            _stream.WriteByte(0);
            AddText("Стоп анализа ГХ ({0})", (byte)Command.GCStop);
        }

        public void Wait(uint time)
        {
            // A zero time writes nothing and adds no listing line.
            if (time == 0)
                return;

            if (ASStatic.Config.ASType == ASType.AS3D)
            {
                _stream.WriteByte((byte)Command.Delay);
                _stream.WriteUInt((time & 0xfffffff0) | (0x01));
            }
            else
            {
                // Other machine types take 16-bit operands, so the time is split into chunks of at
                // most 65535: 150000 becomes 65535, 65535 and 18930, each its own Delay command,
                // with one listing line for the total.
                uint remaining = time;
                while (remaining > 0)
                {
                    uint p = Math.Min(remaining, 0xffffu);
                    _stream.WriteByte((byte)Command.Delay);
                    _stream.WriteUShort((ushort)p);
                    remaining -= p;
                }
            }
            AddText("Ждать ({0}) Время={1}", (byte)Command.Delay, time);
        }

        /// <summary>
        /// Scales by 1000 with half-away-from-zero rounding, e.g. 1.5 becomes Wait(1500).
        /// </summary>
        public void WaitTime(double time)
        {
            Wait((uint)Math.Round(time*1000, MidpointRounding.AwayFromZero));
        }

        public void Valve(byte value)
        {
            _stream.WriteByte((byte)Command.Valve);
            _stream.WriteByte(value);
            AddText("Клапан ({0}) Значение={1}", (byte)Command.Valve, value);
        }

        public void ValveOn()
        {
            Valve(1);
        }

        public void ValveOff()
        {
            Valve(0);
        }

        public void SetState(AS3DState state)
        {
            if (ASStatic.Config.ASType != ASType.AS3D)
                return;
            _stream.WriteByte((byte)Command.State);
            _stream.WriteByte((byte)state);
            AddText("Установить состояние ({0}) Значение={1}({2})", (byte)Command.State, state, (byte)state);
        }

        public void WaitOnNewState(double delay)
        {
            if (ASStatic.Config.ASType != ASType.AS3D)
                return;
            _stream.WriteByte((byte)Command.State);
            _stream.WriteByte((byte)AS3DState.WaitOnNewState);
            // Multiplied by 60 first, so a delay of 2 gives Wait(120000); that Delay's listing
            // line comes before this method's own line.
            WaitTime(delay*60);
            AddText("Двойной ввод Время={0} мин", delay);
        }

        /// <summary>
        /// AS3D combines num - 1 with a fixed bit mask to form the cassette position; other types
        /// always move to cassette position 0.
        /// </summary>
        public void MoveToEvaporator(byte num)
        {
            _blockText = true;
            if (ASStatic.Config.ASType == ASType.AS3D)
            {
                MoveCassete((ushort) ((num - 1)|0xe0));
            }
            else
            {
                MoveCassete(0);
            }
            AddText("Идти в испаритель Номер={0}", num);
        }


        /// <summary>
        /// The closing WaitCondition is written byte by byte rather than through WaitCondition, so
        /// it gets no listing line of its own; SetState writes only on AS3D.
        /// </summary>
        public void Finish()
        {
            SetState(AS3DState.CycleComplite);
            _stream.WriteByte((byte)Command.WaitCondition);
            _stream.WriteByte(128);
            _stream.WriteByte(0);
            _stream.WriteByte((byte)Command.Finish);
            _stream.WriteByte(255);
            AddText("Завершение серии анализов ({0})", (byte)Command.Finish);
        }
    }
}
