/*
 * Compiles a sequence of device commands into a byte program held in a MemoryStream, and can also
 * record each command as a line of Russian text in a StringBuilder. StartSequence opens the
 * sequence: it creates the stream, writes a leading zero byte and clears the text. Command methods
 * then append an opcode byte followed by their operands, and Finish appends a terminator and
 * returns the bytes. BeginCycle and EndCycle share a stack of stream positions, so a loop command
 * can point back to where its body began. Text is recorded only while BuildTextMethod is true.
 */
namespace Welnovel.Periphery.Compilers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.IO;

    public class ClassicCompiler
    {
        // Fields
        private readonly StringBuilder _sb = new StringBuilder();
        /// <summary>
        /// Holds stream offsets recorded by BeginCycle. Each EndCycle pops the latest one, so
        /// nested cycles close innermost first.
        /// </summary>
        private Stack<long> stackPositions = new Stack<long>();

        private MemoryStream _stream;
        /// <summary>
        /// One-shot flag: the next AddText call is skipped and clears it. MoveCarretBySensorsToUp
        /// uses it to replace the generic text line with its own.
        /// </summary>
        protected bool _blockText = false;

        public string TextMethod
        {
            get
            {
                return _sb.ToString();
            }
        }

        protected void Write(params byte[] ar)
        {
            if (!ar.Any()) return;
            _stream.Write(ar);
        }

        /// <summary>
        /// Returns the message unchanged when it is null or empty, or when no arguments are given,
        /// so braces in argument-free text never reach string.Format.
        /// </summary>
        private static string Format(string message, params object[] args)
        {
            if (string.IsNullOrEmpty(message))
                return message;

            if (args == null)
                return message;

            if (!args.Any())
                return message;

            return string.Format(message, args);
        }

        protected void AddText(string text, params object[] args)
        {
            // The flag is consumed even when BuildTextMethod is false, so it cannot carry over to
            // a later command.
            if (_blockText)
            {
                _blockText = false;
                return;
            }

            if (BuildTextMethod)
            {
                _sb.AppendLine(Format(text, args));
            }
        }

        public System.IO.Stream CompiledStream
        {
            get
            {
                return _stream;
            }
        }

        public bool BuildTextMethod { get; set; }

        public virtual void StartSequence(bool soft = false)
        {
            // Every command method writes to _stream, so this must run before any of them.
            this._stream = new MemoryStream();
            this._stream.WriteByte(0x00);
            this._sb.Clear();
            this.AddText("Начало последовательности");
        }

        public virtual void MoveCassete(UInt16 position)
        {
            this._stream.WriteByte(0x1);
            // Only the low byte of position is written, e.g. 300 becomes 44.
            this._stream.WriteByte((byte)position);
            this.AddText("Двигать касету ({0}) Позиция={1}", (byte)1, position);
        }

        public virtual void MoveCarretBySensors(byte position, byte speed)
        {
            this._stream.WriteByte(0x2);
            this._stream.WriteByte(position);
            this._stream.WriteByte(speed);
            this.AddText("Двигать кретку по датчикам ({0}) Позиция={1} Скорость={2}", (byte)2, position, speed);
        }

        public virtual void MoveCarretBySensorsToUp(byte speed)
        {
            _blockText = true;
            // Sends position 0 through the generic command. The flag set above suppresses that
            // method's text, so only the line below is recorded.
            this.MoveCarretBySensors(0, speed);
            this.AddText("Поднять каретку вверх Скорость={0}", speed);
            
        }

        public virtual void MoveCarretBySteps(int position, byte speed)
        {
            this._stream.WriteByte(0x3);
            // The cast keeps the low 16 bits of position, so values outside 0..65535 wrap.
            this._stream.WriteUShort((ushort)position);
            this._stream.WriteByte(speed);
            this.AddText("Двигать каретку по шагам ({0}) Позиция={1} Скорость={2}", (byte)3, position, speed);
        }

        public virtual void EnterProbe(ushort steps, byte speed)
        {
            this._stream.WriteByte(0x4);
            this._stream.WriteUShort(steps);
            this._stream.WriteByte(speed);
            this.AddText("Ввод пробы ({0}) Шаги={1} Корость={2}", (byte)4, steps, speed);
        }

        public virtual void MovePistonHz(short position, ushort speed)
        {
            this._stream.WriteByte(0x5);
            this._stream.WriteShort(position);
            // Speed is sent one lower, clamped at zero and cut to a byte, e.g. 10 becomes 9 and
            // both 1 and 0 become 0.
            this._stream.WriteByte((byte)Math.Max(speed - 1, 0));
            this.AddText("Двигать поршень ({0}) Позиция={1} Скорость={2}", (byte)5, position, speed);
        }

        public virtual void WaitCondition(ushort condition)
        {
            this._stream.WriteByte(0x6);
            this._stream.WriteUShort(condition);
            this.AddText("Ожидание условия ({0}) Условие={1}", (byte)6, condition);
        }

        public virtual void BeginCycle(int count)
        {
            this.AddText("Цикл");
            // Records the offset where the loop body's commands will start. No bytes are written
            // here.
            this.stackPositions.Push(this.CompiledStream.Position);
        }

        public virtual void EndCycle(int count)
        {
            // The count byte holds repeats after the first pass, so count 3 writes 2. Count 1
            // writes no loop command and only drops the recorded position. Count 0, or anything
            // above 256, throws.
            count--;
            if (count < 0 || count > 255)
                throw new Exception("Количество итераций цикла для данного компилятора не может превыщать 255");

            if (count == 0)
            {
                if (this.stackPositions.Count > 0)
                    this.stackPositions.Pop();
                return;
            }

            this.AddText("Конец цикла");
            this.Cycle((byte)count, this.stackPositions.Pop());
        }

        private void Cycle(byte count, long position)
        {
            this._stream.WriteByte(0x8);
            // The loop start offset is stored in 16 bits.
            this._stream.WriteUShort((UInt16)position);
            this._stream.WriteByte(count);
            this.AddText("Конец цикла ({0}) Количество={1}", (byte)8, count);
        }

        public virtual void StartGC(int startChannel)
        {
            this._stream.WriteByte(0x9);
            this._stream.WriteByte((byte)startChannel);
            this.AddText("Старт анализа ГХ ({0})", (byte)9);
        }

        public virtual void StopGC()
        {
            this._stream.WriteByte(0xa);
            this._stream.WriteByte(0x0);
            this.AddText("Стоп анализа ГХ ({0})", (byte)10);
        }

        public virtual void WaitShort(uint time)
        {
            if (time == 0)
                return;

            var totalTime = time;
            while (time > 0)
            {
                // The low 16 bits of the remaining time are written first. The remainder is then a
                // multiple of 65536; its zero low half writes nothing and lowers it by one,
                // leaving 65535 for the next chunk. For example, 70000 gives waits of 4464 and
                // then 65535.
                var t = (time & 0x0000ffff); // не нулевую разницу инт и шорт юзаем
                if (t > 0)
                {
                    this._stream.WriteByte(0xb);
                    this._stream.WriteUShort((ushort)t);
                }

                time = time - Math.Max(t, (uint)1);
            }

            this.AddText("Ждать (цикл) ({0}) Время={1}", (byte)11, totalTime);
        }

        public virtual void WaitLong(uint time)
        {
            if (time == 0)
                return;

            this._stream.WriteByte(0xb);
            // Uses the same opcode as WaitShort, but with a 32-bit operand whose low four bits are
            // replaced by 0001, e.g. 100 (0x64) becomes 0x61, which is 97.
            this._stream.WriteUInt(time & 0xfffffff0 | (uint)0x0001);
            this.AddText("Ждать ({0}) Время={1}", (byte)11, time);
        }

        public virtual void Valve(byte value)
        {
            this._stream.WriteByte(0xc);
            this._stream.WriteByte(value);
            this.AddText("Клапан ({0}) Значение={1}", (byte)12, value);
        }

        public virtual void SetState(byte state)
        {
            this._stream.WriteByte(0xe);
            this._stream.WriteByte(state);
            this.AddText("Установить состояние ({0}) Значение={1}({2})", (byte)14, state, state);
        }

        public virtual byte[] Finish()
        {
            // Terminator: opcode 13 followed by 0xFF.
            this._stream.WriteByte(0xd);
            this._stream.WriteByte(0xff);
            this.AddText("Завершение серии анализов ({0})", (byte)13);
            // ToArray copies the whole buffer whatever the Position is. Rewinding leaves the
            // stream returned by CompiledStream ready to read from the start.
            this._stream.Position = 0L;
            return this._stream.ToArray();
        }
    }
}
