/*
 * Encodes programs for a small byte-coded register machine, and turns each opcode back into text
 * or into a C# source fragment that emulates it. Instance methods write an opcode byte and then
 * its operand bytes to a caller-supplied stream, using the shortest immediate form where one
 * exists. The static CommandTo reports, per opcode, the instruction length, a mnemonic or
 * description, or statements that read Prog, Mem and PC, call runtime helpers and advance PC. The
 * bytes each builder method writes must match the PC offsets its fragment reads and the length
 * reported for Size. Most peripheral opcodes read their arguments from AX, BX or BP, so earlier
 * instructions must load those registers.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    /// <summary>
    /// Строитель команд программ для интегратора
    /// </summary>
    [Localizable(false)]
    public class ASParofazCommandBuilder
    {
        /// <summary>
        /// Name of the program byte array in the generated code. ProgPattern indexes it relative to
        /// PC, or relative to the Mem cell whose index is Reg.Bp's byte value.
        /// </summary>
        public const string prog = "Prog";
        /// <summary>
        /// Name of the register array in the generated code. A register is addressed by its Reg
        /// byte value, either written as a literal index or read from the instruction bytes as
        /// Mem[Prog[PC+n]].
        /// </summary>
        public const string mem = "Mem";
        /// <summary>
        /// Name of the program counter in the generated code. Every fragment except the jumps,
        /// calls, Ret and Reset ends by adding the instruction length to it.
        /// </summary>
        public const string pc = "PC";
        /// <summary>
        /// Scratch variable name used in the generated code. Swap parks the first register's value
        /// in it, and PushRange and PopRange use it as the loop counter over register indices.
        /// </summary>
        public const string itmp = "i_tmp";
        public const string stmp = "s_tmp";
        public const string ctmp = "c_tmp";

        /// <summary>
        /// Condition names written bare into the if of the conditional jump fragments, so the code
        /// that runs those fragments must have identifiers with these names in scope. JE uses fe,
        /// JNE fne, JG fg, JGE fge, JL fl and JLE fle.
        /// </summary>
        public const string sfe = "fe";
        public const string sfne = "fne";
        public const string sfg = "fg";
        public const string sfge = "fge";
        public const string sfl = "fl";
        public const string sfle = "fle";
        /// <summary>
        /// Type names that GetIntTextCode puts into its casts. Four-byte immediates use int, signed
        /// two-byte immediates use short, and jump targets use ushort.
        /// </summary>
        public const string sint = "int";
        public const string sshort = "short";
        public const string sushort = "ushort";
        public const string ssbyte = "sbyte";
        public const string subyte = "byte";
        /// <summary>
        /// The text ends with an opening parenthesis, so each use must append the destination
        /// index, a comma, the value and a closing parenthesis. The destination always comes first,
        /// as in SetupReg(Prog[PC+1],value).
        /// </summary>
        public const string setupReg = "SetupReg(";
        /// <summary>
        /// Also ends with an opening parenthesis. The compare fragments append the first register's
        /// value, a comma, the second operand and ")". The call only passes the two operands;
        /// branching happens in a later conditional jump fragment.
        /// </summary>
        public const string scmp = "Compare(";
        #region Команды
        /// <summary>
        /// Пропуск операций
        /// </summary>
        public const byte _Nop = 0x00;

        /// <summary>
        /// Положить данные в ячейку памяти (byte,int)
        /// </summary>
        public const byte _Mov = 0x01;

        /// <summary>
        /// Переложить данные из одной ячейки в другую (byte,byte)
        /// </summary>
        public const byte _MovAddr = 0x02;
        /// <summary>
        /// Переложить данные из места, куда указывает вторая ячейка в первую
        /// </summary>
        public const byte _MovAddr2 = 0x03;
        /// <summary>
        /// Сохранить значение из памяти в стеке
        /// </summary>
        public const byte _Push = 0x04;
        /// <summary>
        ///  Сохранить диапазон значений (byte, byte)
        /// </summary>
        public const byte _PushRange = 0x05;
        /// <summary>
        /// Получить из стэка значение (byte)
        /// </summary>
        public const byte _Pop = 0x06;
        /// <summary>
        /// Получить из стэка диапаона значений значение (byte,byte)
        /// </summary>
        public const byte _PopRange = 0x07;
        /// <summary>
        ///  Положить в стэк значение регистра AX
        /// </summary>
        public const byte _PushAX = 0x08;
        /// <summary>
        /// Забрать из стека значение в регистр AX
        /// </summary>
        public const byte _PopAX = 0x09;
        /// <summary>
        /// Получить из стэка значение в регистр Reg но приэтом стэк не трогать
        /// </summary>
        public const byte _Peek = 0x0A;
        /// <summary>
        /// Поменять местами 2 ячейки памяти (byte,byte)
        /// </summary>
        public const byte _Swap = 0x0B;


        /// <summary>
        /// Записать в память программы значение (byte)
        /// </summary>
        public const byte _Set = 0x0C;
        /// <summary>
        /// Записать в память программы значение лежащее в указанном регистре (byte)
        /// </summary>
        public const byte _SetAddr = 0x0D;
        /// <summary>
        /// Получить из памяти программы значение в RX - смещение лежит в BP
        /// </summary>
        public const byte _Get = 0x0E;


        /// <summary>
        /// reg++
        /// </summary>
        public const byte _Inc = 0x10;
        /// <summary>
        /// reg--
        /// </summary>
        public const byte _Dec = 0x11;
        /// <summary>
        /// Reg=Reg+[char]
        /// </summary>
        public const byte _AddChar = 0x12;
        /// <summary>
        /// Reg=Reg+[short]
        /// </summary>
        public const byte _AddShort = 0x13;
        /// <summary>
        /// Reg=Reg+[int]
        /// </summary>
        public const byte _AddInt = 0x14;
        /// <summary>
        /// Reg=Reg+Reg1
        /// </summary>
        public const byte _AddAddr = 0x15;
        /// <summary>
        /// Reg=Reg-Reg1
        /// </summary>
        public const byte _SubAddr = 0x16;


        /// <summary>
        /// Reg=Reg*[char]
        /// </summary>
        public const byte _MulChar = 0x20;
        /// <summary>
        /// Reg=Reg*[short]
        /// </summary>
        public const byte _MulShort = 0x21;
        /// <summary>
        /// Reg=Reg*Reg1
        /// </summary>
        public const byte _MulAddr = 0x22;
        /// <summary>
        /// Reg=Reg/[char]
        /// </summary>
        public const byte _DivChar = 0x23;
        /// <summary>
        /// Reg=Reg/[short]
        /// </summary>
        public const byte _DivShort = 0x24;
        /// <summary>
        /// Reg=Reg/Reg1
        /// </summary>
        public const byte _DivAddr = 0x25;


        /// <summary>
        /// Сравнить Reg с [char]
        /// </summary>
        public const byte _CmpChar = 0x26;
        /// <summary>
        /// Сравнить Reg с [short]
        /// </summary>
        public const byte _CmpShort = 0x27;
        /// <summary>
        /// Сравнить Reg с [int]
        /// </summary>
        public const byte _CmpInt = 0x28;
        /// <summary>
        /// Сравнить Reg1 и Reg2
        /// </summary>
        public const byte _CmpAddr = 0x29;


        /// <summary>
        /// Безусловный переход на метку (short)
        /// </summary>
        public const byte _JMP = 0x30;
        /// <summary>
        /// Перход на метку (short), если равно
        /// </summary>
        public const byte _JE = 0x31;
        /// <summary>
        /// Перход на метку (short), если не равно
        /// </summary>
        public const byte _JNE = 0x32;
        /// <summary>
        /// Перход на метку (short), если больше
        /// </summary>
        public const byte _JG = 0x33;
        /// <summary>
        /// Перход на метку (short), если больше или равно
        /// </summary>
        public const byte _JGE = 0x34;
        /// <summary>
        /// Переход на метку (short), если меньше
        /// </summary>
        public const byte _JL = 0x35;
        /// <summary>
        /// Переход на метку (short), если меньше или равно
        /// </summary>
        public const byte _JLE = 0x36;

        /// <summary>
        /// Вызов процедуры (short)
        /// </summary>
        public const byte _Call = 0x37;
        /// <summary>
        /// Вызов процедуры (дрес процедуры находится по указателю (byte))
        /// </summary>
        public const byte _CallAddr = 0x38;
        /// <summary>
        /// Возврат из процедуры 
        /// </summary>
        public const byte _Ret = 0x39;


        /// <summary>
        ///  Reg=Reg or [int]
        /// </summary>
        public const byte _Or = 0x40;
        /// <summary>
        /// Reg=Reg or Reg1
        /// </summary>
        public const byte _OrAddr = 0x41;
        /// <summary>
        /// Reg=Reg and [int]
        /// </summary>
        public const byte _And = 0x42;
        /// <summary>
        /// Reg=Reg and Reg1
        /// </summary>
        public const byte _AndAddr = 0x43;
        /// <summary>
        ///  Reg=Reg xor [int]
        /// </summary>
        public const byte _Xor = 0x44;
        /// <summary>
        /// Reg=Reg xor reg
        /// </summary>
        public const byte _XorAddr = 0x45;
        /// <summary>
        /// reg=not(reg)
        /// </summary>
        public const byte _Not = 0x46;
        /// <summary>
        /// Двоичный сдвиг влево (byte) Reg=Reg shl [byte]
        /// </summary>
        public const byte _Shl = 0x47;
        /// <summary>
        /// Двоичный сдвиг влево (byte) Reg=Reg shl Reg2
        /// </summary>
        public const byte _ShlAddr = 0x48;
        /// <summary>
        /// Двоичный сдвиг вправо (byte) Reg=Reg shr [byte]
        /// </summary>
        public const byte _Shr = 0x49;
        /// <summary>
        /// Двоичный сдвиг вправо (byte) Reg=Reg shr Reg1
        /// </summary>
        public const byte _ShrAddr = 0x4A;


        #region Термостат и прочие наркоминиатюры

        #region Термостат
        /// <summary>
        /// Получить номер свободной виалы в термостате
        /// RX=[номер свободной виалы], 0-ое значение означает что виал свободных нет 
        /// </summary>
        public const byte _GetFreeVial = 0x80;
        /// <summary>
        /// Получить количество свободных термостатируемых виал
        /// RX = [количество]
        /// </summary>
        public const byte _GetCountFreeVial = 0x81;
        /// <summary>
        /// Получить общее количество термостатируемых виал
        /// RX = [количество]
        /// </summary>
        public const byte _GetCountThermoVial = 0x82;
        /// <summary>
        /// Снять флаг [занято] с термостатируемой виалы
        /// AX = [номер термостатируемой виалы]
        /// </summary>
        public const byte _SetFreeVial = 0x83;
        #endregion
        #region Время
        /// <summary>
        /// Запустить таймер
        /// AX =время таймера 
        /// </summary>
        public const byte _StartTimer = 0x90;
        /// <summary>
        /// Запустить таймер
        /// BX=порядковый номер таймера
        /// AX=время таймера
        /// </summary>
        public const byte _StartTimerAdrr = 0x91;
        /// <summary>
        /// Получить значение таймера (byte) в RX
        /// </summary>
        public const byte _GetTimer = 0x92;
        /// <summary>
        /// Получить значение таймера [BX] в RX
        /// </summary>
        public const byte _GetTimerAddr = 0x93;

        /// <summary>
        /// Запустить расширенный таймер
        /// </summary>
        public const byte _StartTimerEx = 0x94;
        /// <summary>
        /// Получить данные с готового таймера
        /// </summary>
        public const byte _GetTimerEx = 0x95;
        /// <summary>
        /// Получить количество запущенных расширенных таймеров
        /// </summary>
        public const byte _GetCountTimerEx = 0x96;
        /// <summary>
        /// Ждать
        /// AX = [время]
        /// <seealso cref="_StartTimer"  /> + <seealso cref="_GetTimer"/> 
        /// </summary>
        public const byte _Sleep = 0x97;
        #endregion
        #region Мувинг
        /// <summary>
        /// Перенести виалу в термостат
        /// </summary>
        public const byte _MovVialToIncubator = 0xA0;
        /// <summary>
        ///  Вернуть виалу из термостата на место
        /// </summary>
        public const byte _MovIncubatorToVial = 0xA1;
        /// <summary>
        ///  Двигаться в позицию в лотке виал
        ///  AX = [номер виалы]
        /// </summary>
        public const byte _MovVialPos = 0xA2;
        /// <summary>
        ///  Двигаться в позицию в термостате виал
        ///  AX = [номер термостатируемой виалы]
        /// </summary>
        public const byte _MovIncubatorPos = 0xA3;
        /// <summary>
        ///  Двигаться в позицию испарителя виал
        ///  AX = [номер испарителя]
        /// </summary>
        public const byte _MovEvaporatorPos = 0xA4;
        /// <summary>
        /// Двигать каретку виал
        /// AX = [глубина погружения в шагах], если меньше 0 - то двигаться вверх
        /// BX = частота
        /// </summary>
        public const byte _MovCarret = 0xA5;
        /// <summary>
        ///  Двигать поршень 
        ///  AX = [шаги], если меньше 0 - то в позицию для промывки сверху
        ///  BX = частота
        /// </summary>
        public const byte _MovPiston = 0xA6;
        /// <summary>
        /// Клапан 
        /// AX>0 открыть
        /// AX<=0 закрыть
        /// </summary>
        public const byte _Valve = 0xA7;
        /// <summary>
        ///  Шэйкер
        ///  AX = [2 байта интервал работы][2байта инетрвал простоя],
        ///  BX = скорость 0-выключен 1-медленно 2 и больше быстро
        /// </summary>
        public const byte _Shaker = 0xA8;
        #endregion
        #region Температура
        /// <summary>
        ///  Установить температуру
        /// [byte]-порядковый номер термостата, AX =температура 
        /// </summary>
        public const byte _SetTemp = 0xA9;
        /// <summary>
        ///  Установить температуру
        ///  BX=номер термостата, AX = значние температуры
        /// </summary>
        public const byte _SetTempAddr = 0xAA;
        /// <summary>
        /// Получить значение температуры [byte] - номер термостата в RX
        /// </summary>
        public const byte _GetTemp = 0xAB;
        /// <summary>
        ///  Получить значние температуры
        ///  BX=номер термостата
        /// </summary>
        public const byte _GetTempAddr = 0xAC;
        #endregion
        #region Апаратура
        /// <summary>
        ///  Старт анализа в хроматографе
        ///  AX=канал старта
        ///  BX = время анализа
        /// </summary>
        public const byte _StartAnalys = 0xB0;
        /// <summary>
        ///  Стоп анализа
        /// </summary>
        public const byte _StopAnalys = 0xB1;
        /// <summary>
        /// Отослать все регистры AX-BP - плагину
        /// </summary>
        public const byte _SendToPlugin = 0xB2;
        #endregion
        #endregion

        #region Иглы
        /// <summary>
        /// Двигать иглу
        /// AX = [1 байт номер иглы][2 байта позиция][1 байт скорость]
        /// </summary>
        public const byte _MoveNeedle = 0xC0;
        /// <summary>
        /// Двигать иглы синхронно
        /// AX = [2 байта позиция][1 байт скорость], BX = [2 байта позиция][1 байт скорость]
        /// </summary>
        public const byte _MoveNeedleSync = 0xC1;
        #endregion

        /// <summary>
        /// Рестарт программы
        /// </summary>
        public const byte _Reset = 0xCC;
        #endregion

        #region кодогенератор 
        /// <summary>
        /// Selects the text for a request that is not Hex, Size or Code. The mnemonic is returned
        /// when the enum value is numerically zero, and the description for any other value.
        /// CommandTo only calls this after its Hex, Size and Code checks.
        /// </summary>
        static string ChoseString(CommandToStringType type, string mnemonic, string comment)
        {
            // The test compares against numeric zero rather than a named member, so reordering
            // CommandToStringType changes which requests get mnemonics and which get descriptions.
            if (type != 0)
                return comment;
            else
                return mnemonic;
        }
        /// <summary>
        /// Возвращает запись переменной в виде POSITION[Value - начальный сдвиг,count - количество байт,types - тип записи (byte, sbyte, short, int, char и т. д.)]
        /// </summary>
        /// <param name="startPos"></param>
        /// <param name="count"></param>
        /// <param name="types"></param>
        /// <param name="isBase"></param>
        /// <returns></returns>
        public static string GetIntTextCode(int startPos, sbyte count, string types, bool isBase = false)
        {
            // Shift suffix for each byte index: index 0 gets no shift, index 1 gets << 8, index 2
            // gets << 16 and index 3 gets << 24. Byte n of the operand therefore lands in bits 8n
            // to 8n+7 of the result.
            string[] sd = new[] { "", "<< 8", "<< 16", "<< 24" };
            // Converts the byte count into the highest byte index: 4 becomes 3, 2 becomes 1 and 1
            // becomes 0. The mask keeps the index in 0..3, so a count of 0 also becomes 3, a count
            // of 5 becomes 0, and sd is never indexed out of range.
            count = (sbyte)((count - 1) & 0x03);
            // The whole OR expression is wrapped in an outer cast to the requested type. This
            // matters for short: each (short)byte << 8 is promoted to int by C#, and the outer
            // (short) truncates back to 16 bits so the sign bit takes effect.
            StringBuilder sb = new StringBuilder();
            sb.Append("(" + types + ")(");
            // Walks from the highest byte down to index 0, so the text lists the most significant
            // byte first. GetIntTextCode(2, 4, "int") yields (int)((int)Prog[PC+5] << 24 |
            // (int)Prog[PC+4] << 16 | (int)Prog[PC+3] << 8 | (int)Prog[PC+2] ). The lowest address
            // therefore holds the lowest byte.
            for (; count > -1; count--)
            {
                // Each byte is cast before it is shifted. A cast binds tighter than <<, and <<
                // binds tighter than |, so no extra parentheses are needed. With isBase the index
                // becomes Prog[Mem[n]+k] instead of Prog[PC+k], where n is Reg.Bp's byte value.
                sb.Append("(" + types + ")" + ProgPattern(startPos + count, isBase) + " " + sd[count]);
                // The separator goes only between terms, so no trailing | follows the index-0
                // byte.
                if (count > 0)
                    sb.Append(" | ");
            }
            // Closes the outer cast. The result has no statement terminator because callers embed
            // it inside larger expressions such as SetupReg arguments or a PC assignment.
            sb.Append(")");
            return sb.ToString();
        }

        /// <summary>
        /// Formats an offset to append after PC or a base: 3 gives "+3", -2 gives "-2", and 0 gives
        /// an empty string, so the index reads Prog[PC] rather than Prog[PC+0].
        /// </summary>
        static string GetShift(int shift)
        {
            string val = shift < 0 ? "-" + Math.Abs(shift).ToString() : "+" + shift;
            if (shift == 0)
                val = "";
            return val;
        }



        /// <summary>
        /// Возвращает переход на метку char или условный перехо
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public static string GoToPattern(string condition = "")
        {
            // Reads a two-byte unsigned target from the bytes right after the opcode, low byte at
            // PC+1. Bytes 0x34, 0x12 give PC=0x1234. The jump is absolute, an offset into Prog,
            // not a distance from the current PC.
            var command = "PC=" + GetIntTextCode(1, 2, sushort);
            // With no condition the jump is unconditional, and the fragment is a single assignment
            // without a terminator, which the caller's AppendLine ends.
            if (string.IsNullOrEmpty(condition))
                return command;
            // Conditional form: if (cond) PC=target; else PC=(ushort)(PC+3). The else branch steps
            // over the three bytes of opcode and target. Without it, a false condition would leave
            // PC on the jump itself.
            var s = new StringBuilder();
            s.AppendLine(IfPattern(condition));
            // This statement gets its own ';' because it is added through a plain StringBuilder,
            // not through the caller's StringBuilderEx.
            s.AppendLine(command + ";");
            s.AppendLine("else");
            // Appended without a newline or semicolon, like every other fragment, so the caller's
            // AppendLine terminates the last statement of the else branch.
            s.Append(PCPattern(3));
            return s.ToString();

        }
        /// <summary>
        /// Возвращает структуру if с заданным условием
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public static string IfPattern(string condition)
        {
            // Emits only the header, with no braces, so only the single statement that follows is
            // guarded. Callers that need an else branch write it on the next line themselves.
            return "if (" + condition + ")";
        }
        /// <summary>
        /// Команда выхода из программы
        /// </summary>
        /// <returns></returns>
        public static string ExitPattern()
        {
            // The statement that the Ret fragment runs when there is nothing to return to.
            // Whatever runs the generated code receives false at that point.
            return "return false";
        }
        /// <summary>
        /// Возвращает часть кода SetupReg(Prog[PC+1],Mem[Prog[PC+1]]+value)
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string RegPattern(string value)
        {
            // Writes a result back into the register named by the byte at PC+1. RegPattern(" + 1")
            // gives SetupReg(Prog[PC+1],Mem[Prog[PC+1]] + 1). The value text is joined directly
            // after the current register value, so it must begin with an operator.
            return setupReg + ProgPattern(1) + "," + MemPattern(1) + value + ")";
        }

        /// <summary>
        /// Возвращает значение ячейки памяти, номер которой лежит в программе - Mem[Prog[PC+shift]]
        /// входной параметр - сдвиг
        /// </summary>
        /// <param name="shift"></param>
        /// <returns></returns>
        public static string MemPattern(int shift)
        {
            // Double indirection: the instruction byte at PC+shift is a register index, and that
            // register's contents are read. MemPattern(2) gives Mem[Prog[PC+2]].
            return mem + "[" + ProgPattern(shift) + "]";
        }

        /// <summary>
        /// Возвращает предоставление программы в виде Prog[PC+shift]
        /// если isBase == true - Prog[Rbp+shift]
        /// входной параметр - сдвиг
        /// </summary>
        /// <param name="shift"></param>
        /// <param name="isBase"></param>
        /// <returns></returns>
        public static string ProgPattern(int shift, bool isBase = false)
        {
            // With isBase, the base is the contents of register BP, written as Mem[n] with n as
            // Reg.Bp's byte value; otherwise the base is PC. ProgPattern(1) gives Prog[PC+1], and
            // ProgPattern(0, true) gives Prog[Mem[n]].
            var basePos = isBase ? MemPattern(Reg.Bp) : pc;
            return prog + "[" + basePos + GetShift(shift) + "]";
        }
        /// <summary>
        /// Возвращает предоставление всей памяти в виде Mem[value]
        /// входной параметр - значение смещения
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string MemPattern(string value)
        {
            // Inserts the text unchanged, for example the loop variable i_tmp in PushRange. The
            // int overload instead emits a Prog lookup: MemPattern("3") gives Mem[3], but
            // MemPattern(3) gives Mem[Prog[PC+3]].
            return mem + "[" + value + "]";
        }

        /// <summary>
        /// Сдвиг
        /// </summary>
        /// <param name="shift"></param>
        /// <returns></returns>
        public static string PCPattern(int shift)
        {
            // Advances PC by the instruction length and casts the sum back to ushort, wrapping it
            // into 0..65535. PCPattern(6) gives PC=(ushort)(PC+6). The shift must equal the Size
            // value for the same opcode, or the next fragment starts in the middle of an
            // instruction.
            return "PC=(ushort)(PC" + GetShift(shift) + ")";
        }

        /// <summary>
        /// Выдаёт значение регистра Reg[reg]
        /// </summary>
        /// <param name="reg"></param>
        /// <returns></returns>
        public static string MemPattern(Reg reg)
        {
            // Emits a constant index from the enum, Mem[k] where k is the register's byte value.
            // It is used by opcodes whose register is fixed by the opcode rather than encoded
            // after it.
            return mem + "[" + ((byte)reg) + "]";
        }
        #endregion
        #region перевод записанных команд в нормальные числа
        /// <summary>
        /// Возвращает строку из регистров и байт которые потом будут добавлены к строке
        /// </summary>
        /// <param name="mus"></param>
        /// <returns></returns>
        static string RegParse(byte[] mus, bool twoReg = false)
        {
            // Formats operand bytes for a disassembly line: mus[0] as a register name, and the
            // remaining bytes according to how many there are.
            var val = string.Empty;
            // Null or empty operands yield an empty string, so the mnemonic is shown on its own.
            if (mus == null)
                return val;
            if (mus.Length == 0)
                return val;
            val = " " + mus[0].ToReg();
            // A single byte is a lone register operand, as in Push, Pop, Inc or Not.
            if (mus.Length == 1)
                return val;
            val += " , ";
            // Two bytes: twoReg decides whether the second byte is another register (MovAddr,
            // Swap, AddAddr) or a plain hex byte (AddChar, Shl). Three bytes: bytes 1..2 are read
            // as a ushort. Five bytes: bytes 1..4 are read as a 32-bit int, the register-plus-int
            // layout of Mov, AddInt, Or, And and Xor. BitConverter uses the host byte order,
            // little-endian on common .NET platforms, so bytes 0xE8, 0x03 read as 0x03E8.
            if (mus.Length == 2)
                val += twoReg ? mus[1].ToReg() : ModelCommon.ToHex(mus[1]);
            else if (mus.Length == 3)
                val += ModelCommon.ToHex(BitConverter.ToUInt16(mus, 1));
            else if (mus.Length == 5)
                val += ModelCommon.ToHex(BitConverter.ToInt32(mus, 1));
            else
            {
                // Any other length falls back to the hex of each byte after the register, joined
                // with no separator.
                for (int i = 1; i < mus.Length; i++)
                {
                    val += ModelCommon.ToHex(mus[i]);
                }
            }
            return val;
        }
        /// <summary>
        /// Возвращает значение из байтов
        /// </summary>
        /// <param name="mus"></param>
        /// <returns></returns>
        static string ValueParse(byte[] mus)
        {
            // Decodes an operand that has no register prefix. It serves opcodes whose operand is a
            // bare byte or a two-byte target, such as the jumps, Set, StartTimer, SetTemp and
            // GetTemp.
            var val = string.Empty;
            // Null or empty operands give an empty string, as in RegParse.
            if (mus == null)
                return val;
            if (mus.Length == 0)
                return val;
            val = " ";
            // One byte is shown as its hex. Two bytes, the jump and call target case, are read as
            // a ushort. Four bytes are read as an int. Other lengths fall back to per-byte hex.
            if (mus.Length == 1)
                val = (ModelCommon.ToHex(mus[0]));
            else if (mus.Length == 2)
                val += ModelCommon.ToHex(BitConverter.ToUInt16(mus, 0));
            else if (mus.Length == 4)
                val += ModelCommon.ToHex(BitConverter.ToInt32(mus, 0));
            else
            {
                // Fallback for lengths other than 1, 2 or 4: every byte is appended as hex with no
                // separator.
                for (int i = 0; i < mus.Length; i++)
                {
                    val += ModelCommon.ToHex(mus[i]);
                }
            }
            return val;
        }

        /// <summary>
        /// Переводит байт команды в красивую строчку или привычную hex
        /// </summary>
        /// <param name="command"></param>
        /// <param name="type"></param>
        /// <param name="mus"></param>
        /// <returns></returns>
        public static object CommandTo(byte command, CommandToStringType type, byte[] mus = null)
        {
            // Hex needs no per-opcode knowledge, so it returns the opcode's hex even for a byte
            // that has no case below.
            if (type == CommandToStringType.Hex)
                return ModelCommon.ToHex(command);
            // Collects the generated statements for a Code request. AppendLine is used for
            // complete statements, and AppendLineNoEnd for headers such as for, if and else that
            // must run into the next line.
            var sb = new StringBuilderEx();
            // Every case has the same three-way shape. Size returns the total length in bytes
            // including the opcode. Code appends statements and breaks out of the switch. Any
            // other request returns a mnemonic with operands decoded from mus, or a description,
            // through ChoseString.
            switch (command)
            {
                // One byte, and the fragment only advances PC past it.
                case _Nop:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                        sb.AppendLine(PCPattern(1));
                    else return ChoseString(type, "Nop", "Пропуск операций");
                    break;


                // Layout: the opcode, the destination register byte at PC+1, and a four-byte int
                // at PC+2..PC+5. Mov(Reg,int) writes the same six bytes.
                case _Mov:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 4;
                    if (type == CommandToStringType.Code)
                    {

                        // The immediate is rebuilt from four program bytes with the low byte at
                        // PC+2. Storing 1000 therefore requires bytes E8 03 00 00 at PC+2..PC+5.
                        sb.AppendLine(setupReg + ProgPattern(1) + "," + GetIntTextCode(2, 4, sint) + ")");
                        // Skips all six bytes. A count different from the Size value above would
                        // misalign every instruction that follows.
                        sb.AppendLine(PCPattern(1 + 1 + 4));
                    }
                    else return ChoseString(type, "Mov" + RegParse(mus),
                         "Положить данные в ячейку памяти (byte,int)");

                    break;
                // Layout: opcode, first register, second register. Both registers are read and
                // both are written.
                case _Swap:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {

                        // The first register's value is saved in i_tmp before it is overwritten.
                        // Copying from the second register and writing i_tmp back must happen in
                        // this order, or both registers end up with the second value.
                        sb.AppendLine(itmp + "=" + MemPattern(1));
                        sb.AppendLine(setupReg + ProgPattern(1) + "," + MemPattern(2) + ")");
                        sb.AppendLine(setupReg + ProgPattern(2) + "," + itmp + ")");
                        sb.AppendLine(PCPattern(1 + 1 + 1));
                    }
                    else return ChoseString(type, "Swap" + RegParse(mus, true),
                        "Поменять местами 2 ячейки памяти (byte,byte)");
                    break;
                // Register-to-register copy: the destination index is at PC+1 and the source index
                // at PC+2. Mov(Reg,Reg) writes them in that order.
                case _MovAddr:
                    if (type == CommandToStringType.Size)
                        return 3;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(setupReg + ProgPattern(1) + "," + MemPattern(2) + ")");
                        sb.AppendLine(PCPattern(3));
                    }
                    else return ChoseString(type, "MovAddr" + RegParse(mus, true),
                        "Переложить данные из одной ячейки в другую (byte,byte)");
                    break;
                case _MovAddr2:
                    if (type == CommandToStringType.Size)
                        return 3;
                    if (type == CommandToStringType.Code)
                    {
                        // The source register's value is treated as a pointer into Mem and masked
                        // to its low four bits, so it always selects one of Mem[0]..Mem[15]. A
                        // pointer value of 0x23 reads Mem[3].
                        sb.AppendLine(setupReg + ProgPattern(1) + ",Mem[ 0x0F &" + MemPattern(2) + "])");
                        sb.AppendLine(PCPattern(3));
                    }
                    else return ChoseString(type, "MovAddr2" + RegParse(mus, true),
                        "Переложить данные из места, куда указывает вторая ячейка в первую (byte,byte)");
                    break;
                // Pushes the value held in the register named at PC+1, not the index itself.
                case _Push:
                    if (type == CommandToStringType.Size)
                        return 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine("Push(" + MemPattern(1) + ")");
                        sb.AppendLine(PCPattern(1 + 1));
                    }
                    else return ChoseString(type, "Push" + RegParse(mus),
                        "Сохранить значение из памяти в стеке");
                    break;
                case _PushRange:
                    if (type == CommandToStringType.Size)
                        return 3;
                    if (type == CommandToStringType.Code)
                    {
                        // Pushes registers from the index at PC+1 up to and including the index at
                        // PC+2, in ascending order. PushRange 2..4 pushes Mem[2], Mem[3] and
                        // Mem[4]. If the first index is larger than the second, the loop body
                        // never runs.
                        sb.AppendLineNoEnd("for (" + itmp + " = " + ProgPattern(1) + "; " + itmp + " <= " + ProgPattern(2) + "; " + itmp + "++)");
                        // This single statement is the loop body, because the header above has no
                        // terminator and no braces are written.
                        sb.AppendLine("Push(" + MemPattern(itmp) + ")");
                        sb.AppendLine(PCPattern(3));
                    }
                    else return ChoseString(type, "PushRange(" + RegParse(mus, true) + ")",
                        "Сохранить диапазон значений (byte, byte)");
                    break;
                // Pops the top of the stack into the register named at PC+1.
                case _Pop:
                    if (type == CommandToStringType.Size)
                        return 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(setupReg + ProgPattern(1) + ", Pop())");
                        sb.AppendLine(PCPattern(1 + 1));
                    }
                    else return ChoseString(type, "Pop(" + RegParse(mus) + ")",
                        "Получить из стэка значение (byte)");
                    break;
                case _PopRange:
                    if (type == CommandToStringType.Size)
                        return 3;
                    if (type == CommandToStringType.Code)
                    {
                        // Counts downward from the index at PC+1 to the index at PC+2. Popping
                        // 4..2 after pushing 2..4 returns each value to the register it came from,
                        // since the last pushed value, Mem[4], is popped first.
                        sb.AppendLineNoEnd("for (" + itmp + " = " + ProgPattern(1) + "; " + itmp + " >= " + ProgPattern(2) + "; "+itmp+"--)");
                        // The destination comes from the loop counter rather than from an
                        // instruction byte, cast to ushort before SetupReg receives it.
                        sb.AppendLine("SetupReg((ushort)"+ itmp +", Pop())");
                        sb.AppendLine(PCPattern(3));
                    }else return ChoseString(type, "PopRange"+ RegParse(mus, true),
                        "Получить из стэка диапазон значений значение (byte,byte)");
                    break;

                // One-byte form: the register is fixed by the opcode, so no register byte follows
                // and PC advances by 1. Push(Reg) emits this form when the register is Ax.
                case _PushAX:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {

                        // The Ax index is written as a constant through the Reg overload of
                        // MemPattern.
                        sb.AppendLine("Push(" + MemPattern(Reg.Ax) + ")");
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "PushAX",
                        "Положить в стэк значение регистра AX");
                    break;
                // One-byte counterpart of PushAX, emitted by Pop(Reg) for Ax.
                case _PopAX:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The Ax index is inserted as a numeric literal rather than read from the
                        // program.
                        sb.AppendLine(setupReg+(byte)Reg.Ax+", Pop())");
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "PopAx",
                        "Забрать из стэка значение в регистр AX");
                    break;
                // Copies the top of the stack into the register named at PC+1 and leaves the stack
                // depth unchanged.
                case _Peek:
                    if (type == CommandToStringType.Size)
                        return 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(setupReg + ProgPattern(1) + ", Peek())");
                        sb.AppendLine(PCPattern(1 + 1));
                    }
                    else return ChoseString(type, "Peek" + RegParse(mus),
                        "Получить из стэка значение в регистр Reg но приэтом стэк не трогать");
                    break;


                // Writes the byte operand at PC+1 into program memory at the offset held in BP, so
                // a program can patch its own bytes. BP is not changed, so several Set
                // instructions in a row overwrite the same byte unless BP is incremented between
                // them.
                case _Set:
                    if (type == CommandToStringType.Size)
                        return 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(prog + "[" + MemPattern(Reg.Bp) + "] = " + ProgPattern(1));
                        sb.AppendLine(PCPattern(1 + 1));
                    }
                    else return ChoseString(type, "Set" + ValueParse(mus),
                        "Записать в память программы значение (byte)");
                    break;
                // Two bytes: the opcode and the register whose value is stored. BP gives the
                // destination offset.
                case _SetAddr:
                    if (type == CommandToStringType.Size)
                        return 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // Stores the register's four bytes at BP, BP+1, BP+2 and BP+3, low byte
                        // first. The value 0x11223344 is written as 44 33 22 11, the order in
                        // which Get reads it back.
                        sb.AppendLine(prog + "[" + MemPattern(Reg.Bp) + " + 0] = (byte)" + MemPattern(1));
                        sb.AppendLine(prog + "[" + MemPattern(Reg.Bp) + " + 1] = (byte)(" + MemPattern(1) + ">>8)");
                        sb.AppendLine(prog + "[" + MemPattern(Reg.Bp) + " + 2] = (byte)(" + MemPattern(1) + ">>16)");
                        sb.AppendLine(prog + "[" + MemPattern(Reg.Bp) + " + 3] = (byte)(" + MemPattern(1) + ">>24)");
                        // Skips only the opcode and register byte. BP still points at the first
                        // written byte afterwards.
                        sb.AppendLine(PCPattern(1 + 1));
                    }
                    else return ChoseString(type, "SetAddr" + RegParse(mus),
                        "Записать в память программы значение лежащее в указанном регистре (byte)");
                    break;
                // One byte with no operand, so BP must hold the program offset before this opcode
                // runs.
                case _Get:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        // Assembles four program bytes starting at BP, low byte first, into the
                        // register with literal index 14. The cases described as returning into RX
                        // use the same index.
                        sb.AppendLine(setupReg + 14 + ", " + GetIntTextCode(0, 4, sint,true)+")");
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "Get",
                        "Получить из памяти программы значение в RX - смещение лежит в BP");
                    break;

                // Two bytes, opcode and register. SubAdd emits this form when the amount is
                // exactly +1.
                case _Inc:
                    if (type == CommandToStringType.Size)
                        return 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The amount is part of the generated text rather than the instruction
                        // bytes.
                        sb.AppendLine(RegPattern(" + 1"));
                        sb.AppendLine(PCPattern(1 + 1));
                    }
                    else return ChoseString(type, "Inc" + RegParse(mus), "reg++");
                    break;
                // Two bytes. SubAdd emits this form for exactly -1, which includes Sub(reg, 1).
                case _Dec:
                    if (type == CommandToStringType.Size)
                        return 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(RegPattern(" - 1"));
                        sb.AppendLine(PCPattern(1 + 1));
                    }
                    else return ChoseString(type, "Dec" + RegParse(mus), "reg--");
                    break;



                // Three bytes: opcode, register and a signed byte. SubAdd uses this form for
                // amounts from -128 to 127 other than ±1.
                case _AddChar:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The operand byte is cast to sbyte so it is sign-extended: 0xFF adds -1,
                        // 0x80 adds -128 and 0x7F adds 127.
                        sb.AppendLine(RegPattern("+(sbyte)" + ProgPattern(2)));
                        sb.AppendLine(PCPattern(1 + 1 + 1));
                    }
                    else return ChoseString(type, "AddChar" + RegParse(mus), "Reg=Reg+[char]");
                    break;
                // Four bytes: opcode, register and a signed 16-bit amount. SubAdd uses this form
                // for amounts from -32768 to 32767 that do not fit a signed byte.
                case _AddShort:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 2;
                    if (type == CommandToStringType.Code)
                    {
                        // The bytes at PC+2 (low) and PC+3 (high) become a signed 16-bit value
                        // through the outer (short) cast. Bytes 18 FC give 0xFC18, which is -1000.
                        sb.AppendLine(RegPattern("+" + GetIntTextCode(2, 2, sshort)));
                        sb.AppendLine(PCPattern(1 + 1 + 2));
                    }
                    else return ChoseString(type, "AddChort" + RegParse(mus), "Reg=Reg+[short]");
                    break;
                // Six bytes with a full 32-bit amount. SubAdd falls back to this form when the
                // amount fits neither sbyte nor short.
                case _AddInt:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 4;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(RegPattern("+" + GetIntTextCode(2, 4, sint)));
                        sb.AppendLine(PCPattern(1 + 1 + 4));
                    }
                    else return ChoseString(type, "AddInt" + RegParse(mus), "Reg=Reg+[int]");
                    break;
                // Both operands are registers. The byte at PC+1 names the register that is read
                // and overwritten, and the byte at PC+2 names the register that is added.
                case _AddAddr:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(RegPattern("+" + MemPattern(2)));
                        sb.AppendLine(PCPattern(1 + 1 + 1));
                    }
                    else return ChoseString(type, "AddAddr" + RegParse(mus,true), "Reg=Reg+Reg1");
                    break;
                // Subtracts the second register (PC+2) from the first (PC+1) and stores the result
                // in the first. Sub(Reg,Reg) writes the bytes in that order.
                case _SubAddr:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(RegPattern("-" + MemPattern(2)));
                        sb.AppendLine(PCPattern(1 + 1 + 1));
                    }
                    else return ChoseString(type, "SubAddr" + RegParse(mus, true), "Reg=Reg-Reg1");
                    break;


                // Three bytes: the multiplier is a sign-extended byte, decoded the same way as
                // AddChar.
                case _MulChar:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The register named at PC+1 is both the multiplicand and the destination.
                        sb.AppendLine(RegPattern("*(sbyte)" + ProgPattern(2)));
                        sb.AppendLine(PCPattern(1 + 1 + 1));
                    }
                    else return ChoseString(type, "MulChar" + RegParse(mus), "Reg=Reg*[char]");
                    break;
                // Four bytes: the multiplier is a signed 16-bit value decoded as in AddShort.
                case _MulShort:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 2;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(RegPattern("*" + GetIntTextCode(2, 2, sshort)));
                        sb.AppendLine(PCPattern(1 + 1 + 2));
                    }
                    else return ChoseString(type, "MulShort" + RegParse(mus), "Reg=Reg*[short]");
                    break;
                // Multiplies the first register by the second and stores the product in the first.
                // Mul(Reg,int) also uses this form through a scratch register when the value needs
                // 32 bits.
                case _MulAddr:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(RegPattern("*" + MemPattern(2)));
                        sb.AppendLine(PCPattern(1 + 1 + 1));
                    }
                    else return ChoseString(type, "MulAddr" + RegParse(mus, true), "Reg=Reg*Reg1");
                    break;
                // Three bytes: the register named at PC+1 is the dividend and receives the
                // quotient, and the sign-extended byte at PC+2 is the divisor.
                case _DivChar:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(RegPattern("/(sbyte)" + ProgPattern(2)));
                        sb.AppendLine(PCPattern(1 + 1 + 1));
                    }
                    else return ChoseString(type, "DivChar" + RegParse(mus), "Reg=Reg/[char]");
                    break;
                // Four bytes: the divisor is the signed 16-bit value at PC+2..PC+3.
                case _DivShort:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 2;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(RegPattern("/" + GetIntTextCode(2, 2, sshort)));
                        sb.AppendLine(PCPattern(1 + 1 + 2));
                    }
                    else return ChoseString(type, "DivShort" + RegParse(mus), "Reg=Reg/[short]");
                    break;
                // The first register (PC+1) is divided by the second (PC+2) and receives the
                // quotient.
                case _DivAddr:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(RegPattern("/" + MemPattern(2)));
                        sb.AppendLine(PCPattern(1 + 1 + 1));
                    }
                    else return ChoseString(type, "DivAddr" + RegParse(mus, true), "Reg=Reg/Reg1");
                    break;


                // Three bytes: the register value and the byte at PC+2 are passed to Compare. This
                // fragment does not change control flow; it only advances PC.
                case _CmpChar:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(scmp + MemPattern(1) + "," + ProgPattern(2) + ")");
                        sb.AppendLine(PCPattern(1 + 1 + 1));
                    }
                    else return ChoseString(type, "Cmp" + RegParse(mus), "Сравнить Reg с [char]");
                    break;
                // Four bytes: the second operand is a signed 16-bit value decoded as in AddShort.
                case _CmpShort:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 2;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(scmp + MemPattern(1) + "," + GetIntTextCode(2, 2, sshort) + ")");
                        sb.AppendLine(PCPattern(1 + 1 + 2));
                    }
                    else return ChoseString(type, "CmpShort" + RegParse(mus), "Сравнить Reg с [short]");
                    break;
                // Six bytes with a full 32-bit operand. Cmp(Reg,int) always emits this form,
                // whatever the value.
                case _CmpInt:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 4;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(scmp + MemPattern(1) + "," + GetIntTextCode(2, 4, sint) + ")");
                        sb.AppendLine(PCPattern(1 + 1 + 4));
                    }
                    else return ChoseString(type, "CmpInt" + RegParse(mus), "Сравнить Reg с [int]");
                    break;
                // Compares two registers: the first named at PC+1 and the second at PC+2.
                case _CmpAddr:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(scmp + MemPattern(1) + "," + MemPattern(2) + ")");
                        sb.AppendLine(PCPattern(1 + 1 + 1));
                    }
                    else return ChoseString(type, "CmpAddr" + RegParse(mus, true), "Сравнить Reg1 и Reg2");
                    break;

                // Three bytes: the opcode and an absolute ushort target. No PC increment is
                // emitted because the assignment replaces PC.
                case _JMP:
                    if (type == CommandToStringType.Size)
                        return 1 + 2;
                    if (type == CommandToStringType.Code)
                    {
                        // No condition is passed, so the fragment is the bare assignment
                        // PC=target.
                        sb.AppendLine(GoToPattern());
                    }
                    else return ChoseString(type, "JMP" + ValueParse(mus),
                        "Безусловный переход на метку (short)");
                    break;
                // Jumps when the fe condition holds. Otherwise the else branch of GoToPattern
                // steps three bytes forward.
                case _JE:
                    if (type == CommandToStringType.Size)
                        return 1 + 2;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(GoToPattern(sfe));
                    }
                    else return ChoseString(type, "JE" + ValueParse(mus),
                        "Перход на метку (short), если равно");
                    break;
                // Same layout as JE; jumps on fne.
                case _JNE:
                    if (type == CommandToStringType.Size)
                        return 1 + 2;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(GoToPattern(sfne));
                    }
                    else return ChoseString(type, "JNE" + ValueParse(mus),
                        "Перход на метку (short), если не равно");
                    break;
                // Same layout as JE; jumps on fg.
                case _JG:
                    if (type == CommandToStringType.Size)
                        return 1 + 2;
                    if (type == CommandToStringType.Code)
                    {

                        sb.AppendLine(GoToPattern(sfg));
                    }
                    else return ChoseString(type, "JG" + ValueParse(mus),
                        "Перход на метку (short), если больше");
                    break;
                // Same layout as JE; jumps on fge.
                case _JGE:
                    if (type == CommandToStringType.Size)
                        return 1 + 2;
                    if (type == CommandToStringType.Code)
                    {

                        sb.AppendLine(GoToPattern(sfge));
                    }
                    else return ChoseString(type, "JGE" + ValueParse(mus),
                        "Перход на метку (short), если больше или равно");
                    break;
                // Same layout as JE; jumps on fl.
                case _JL:
                    if (type == CommandToStringType.Size)
                        return 1 + 2;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(GoToPattern(sfl));
                    }
                    else return ChoseString(type, "JL" + ValueParse(mus),
                        "Переход на метку (short), если меньше");
                    break;
                // Same layout as JE; jumps on fle.
                case _JLE:
                    if (type == CommandToStringType.Size)
                        return 1 + 2;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(GoToPattern(sfle));
                    }
                    else return ChoseString(type, "JLE" + ValueParse(mus),
                        "Переход на метку (short), если меньше или равно");
                    break;

                // Three bytes: the opcode and an absolute ushort target, the same layout as JMP.
                case _Call:
                    if (type == CommandToStringType.Size)
                        return 1 + 2;
                    if (type == CommandToStringType.Code)
                    {
                        // The return address PC+3 is pushed while PC still points at this Call;
                        // that address is the instruction right after it. Pushing after the jump
                        // assignment would save the call target instead.
                        sb.AppendLine("PushCommand((ushort)(PC+ " + (1 + 2) + "))");
                        // An unconditional GoToPattern, so control always moves to the target
                        // after the push.
                        sb.AppendLine(GoToPattern());
                    }
                    else return ChoseString(type, "Call" + ValueParse(mus), "Вызов процедуры (short)");
                    break;
                // Two bytes: the opcode and the register whose value is the target address.
                case _CallAddr:
                    if (type == CommandToStringType.Size)
                        return 2;
                    if (type == CommandToStringType.Code)
                    {
                        // The return address PC+2 steps over this two-byte instruction. It is
                        // pushed before PC is replaced, for the same reason as in Call.
                        sb.AppendLine("PushCommand((ushort)(PC+ " + (1 + 1) + "))");
                        // The target is the register value cast to ushort, so values above 65535
                        // wrap: 65537 becomes 1.
                        sb.AppendLine("PC=(ushort)" + MemPattern(1));
                    }
                    else return ChoseString(type, "CallAddr" + RegParse(mus),
                        "Вызов процедуры (дрес процедуры находится по указателю (byte))");
                    break;
                // One byte. If the return stack is empty, the generated code returns false instead
                // of jumping, so a Ret at top level ends the program.
                case _Ret:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The if header and the else below are written with AppendLineNoEnd, so
                        // each one guards exactly the statement appended right after it.
                        sb.AppendLineNoEnd(IfPattern("!CanPopCommand()"));
                        sb.AppendLine(ExitPattern());
                        sb.AppendLineNoEnd("else ");
                        // PopCommand yields an address that Call or CallAddr pushed, which already
                        // points past the calling instruction, so no increment follows.
                        sb.AppendLine("PC=PopCommand()");
                    }
                    else return ChoseString(type, "Ret", "Возврат из процедуры");
                    break;


                // Bitwise OR with a 32-bit immediate. There is no shorter form, so this
                // instruction is always six bytes.
                case _Or:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 4;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(RegPattern(" | " + GetIntTextCode(2, 4, sint)));
                        sb.AppendLine(PCPattern(1 + 1 + 4));
                    }
                    else return ChoseString(type, "Or" + RegParse(mus), "Reg=Reg or [int]");
                    break;
                // ORs the register at PC+2 into the register at PC+1.
                case _OrAddr:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(RegPattern(" | " + MemPattern(2)));
                        sb.AppendLine(PCPattern(1 + 1 + 1));
                    }
                    else return ChoseString(type, "OrAddr" + RegParse(mus, true), "Reg=Reg or Reg1");
                    break;
                // Bitwise AND with a 32-bit immediate, always six bytes.
                case _And:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 4;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(RegPattern(" & " + GetIntTextCode(2, 4, sint)));
                        sb.AppendLine(PCPattern(1 + 1 + 4));
                    }
                    else return ChoseString(type, "And" + RegParse(mus), "Reg=Reg and [int]");
                    break;
                // ANDs the register at PC+2 into the register at PC+1.
                case _AndAddr:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(RegPattern(" & " + MemPattern(2)));
                        sb.AppendLine(PCPattern(1 + 1 + 1));
                    }
                    else return ChoseString(type, "AndAddr" + RegParse(mus, true), "Reg=Reg and Reg1");
                    break;
                // Bitwise XOR with a 32-bit immediate, always six bytes.
                case _Xor:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 4;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(RegPattern(" ^ " + GetIntTextCode(2, 4, sint)));
                        sb.AppendLine(PCPattern(1 + 1 + 4));
                    }
                    else return ChoseString(type, "Xor" + RegParse(mus), "Reg=Reg xor [int]");
                    break;
                // XORs the register at PC+2 into the register at PC+1. Its mnemonic text shares
                // the Xor name, told apart by the two register names that RegParse adds.
                case _XorAddr:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(RegPattern(" ^ " + MemPattern(2)));
                        sb.AppendLine(PCPattern(1 + 1 + 1));
                    }
                    else return ChoseString(type, "Xor" + RegParse(mus, true), "Reg=Reg xor reg");
                    break;
                // Two bytes. The same register, named at PC+1, is both read and written.
                case _Not:
                    if (type == CommandToStringType.Size)
                        return 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // ~ flips every bit of the register value before SetupReg stores it back.
                        sb.AppendLine(setupReg + ProgPattern(1) + ", ~" + MemPattern(1) + ")");
                        sb.AppendLine(PCPattern(1 + 1));
                    }
                    else return ChoseString(type, "Not" + RegParse(mus), "reg=not(reg)");
                    break;
                // Three bytes. The shift count is the unsigned byte at PC+2, with no sign cast.
                case _Shl:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(RegPattern("<<" + ProgPattern(2)));
                        sb.AppendLine(PCPattern(1 + 1 + 1));
                    }
                    else return ChoseString(type, "Shl" + RegParse(mus),"Двоичный сдвиг влево (byte) Reg=Reg shl [byte]");
                    break;
                // The shift count is the value of the register named at PC+2.
                case _ShlAddr:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(RegPattern("<<" + MemPattern(2)));
                        sb.AppendLine(PCPattern(1 + 1 + 1));
                    }
                    else return ChoseString(type, "ShlAddr" + RegParse(mus, true), "Двоичный сдвиг влево (byte) Reg=Reg shl Reg2");
                    break;
                // Three bytes. Shifts the register at PC+1 right by the unsigned byte at PC+2.
                case _Shr:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(RegPattern(">>" + ProgPattern(2)));
                        sb.AppendLine(PCPattern(1 + 1 + 1));
                    }
                    else return ChoseString(type, "Shr" + RegParse(mus), "Двоичный сдвиг вправо (byte) Reg=Reg shr [byte]");
                    break;
                // Shifts right by the value of the register named at PC+2.
                case _ShrAddr:
                    if (type == CommandToStringType.Size)
                        return 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(RegPattern(">>" + MemPattern(2)));
                        sb.AppendLine(PCPattern(1 + 1 + 1));
                    }
                    else return ChoseString(type, "ShrAddr" + RegParse(mus, true), "Двоичный сдвиг вправо (byte) Reg=Reg shr Reg1");
                    break;
                #region Термостат и прочие наркоминиатюры

                #region Термостат
                // One byte. The result goes into index 14 through SetupReg. Because a result of 0
                // means no free vial, a program should compare it with 0 before using it as a vial
                // number.
                case _GetFreeVial:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(setupReg + 14 + ", GetFreeVial())"); //RX=GetFreeVial
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "GetFreeVial",
                        "Получить номер свободной виалы в термостате RX=[номер свободной виалы], 0-ое значение означает что виал свободных нет ");
                    break;
                // One byte. The count is stored into index 14.
                case _GetCountFreeVial:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(setupReg + 14 + ", GetCountFreeVial())");  //RX = GetCountFreeVial
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "GetCountFreeVial", "Получить количество свободных термостатируемых виал RX = [количество]");
                    break;



                // One byte. The total is stored into index 14.
                case _GetCountThermoVial:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(setupReg + 14 + ", GetCountThermoVial())");  //RX = GetCountThermoVial 
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "GetCountThermoVial", "Получить общее количество термостатируемых виал RX = [количество]");
                    break;



                // One byte. The vial number is read from AX at run time, so AX must be loaded by
                // an earlier instruction.
                case _SetFreeVial:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine("SetFreeVial(" + MemPattern(Reg.Ax) + ")"); //SetFreeVial(AX)
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "SetFreeVial",
                        "Снять флаг [занято] с термостатируемой виалы AX = [номер термостатируемой виалы]");
                    break;
                #endregion
                #region Время
                // Two bytes. The byte at PC+1 fills the argument that StartTimerAdrr takes from
                // BX, and the duration is read from AX at run time, so AX must be set first, for
                // example with Mov(Reg.Ax, t).
                case _StartTimer:
                    if (type == CommandToStringType.Size)
                        return 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine("StartTimer(" + ProgPattern(1) + "," + MemPattern(Reg.Ax) + ")"); //StartTimer(ProgMem(PC+1), AX) 
                        sb.AppendLine(PCPattern(1 + 1));
                    }
                    else return ChoseString(type, "StartTimer" + ValueParse(mus), "Запустить таймер AX =время таймера ");
                    break;
                // One byte. Only the low byte of BX is passed as the first argument, so BX = 0x105
                // selects 5.
                case _StartTimerAdrr:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine("StartTimer((byte)" + MemPattern(Reg.Bx) + "," + MemPattern(Reg.Ax) + ")");//StartTimer(BX, AX)
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "StartTimer", "Запустить таймер BX=порядковый номер таймера AX=время таймера");
                    break;
                // Two bytes. The byte at PC+1 selects the timer, and the result goes into index
                // 14.
                case _GetTimer:
                    if (type == CommandToStringType.Size)
                        return 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(setupReg + 14 + ", GetTimer(" + ProgPattern(1) + "))"); //RX=GetTimer(ProgMem[PC+1])
                        sb.AppendLine(PCPattern(1 + 1));
                    }
                    else return ChoseString(type, "GetTimer" + ValueParse(mus), "Получить значение таймера (byte) в RX");
                    break;
                // One byte. The timer is selected by the low byte of BX, and the result goes into
                // index 14.
                case _GetTimerAddr:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(setupReg + 14 + ", GetTimer((byte)" + MemPattern(Reg.Bx) + "))");//RX=GetTimer(BX)
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "GetTimer" + ValueParse(mus), "Получить значение таймера [BX] в RX");
                    break;



                // One byte. AX and BX are passed whole, AX first, so both must be loaded
                // beforehand.
                case _StartTimerEx:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine("StartTimerEx(" + MemPattern(Reg.Ax) + "," + MemPattern(Reg.Bx) + ")"); //StartTimerEx(AX,BX)
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "StartTimerEx", "Запустить расширенный таймер");
                    break;
                // One byte with no inputs. The result goes into index 14.
                case _GetTimerEx:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(setupReg + 14 + ", GetTimerEx())"); //RX=GetTimerEx()
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "GetTimerEx", "Получить данные с готового таймера");
                    break;
                // One byte. The count goes into index 14.
                case _GetCountTimerEx:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(setupReg + 14 + ", GetCountTimerEx())"); //RX GetCountTimerEx()
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "GetCountTimerEx", "Получить количество запущенных расширенных таймеров");
                    break;
                // One byte. The duration comes from AX; the builder's Sleep(int) loads AX just
                // before writing this opcode.
                case _Sleep:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine("Sleep(" + MemPattern(Reg.Ax) + ")"); //Sleep(AX)
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "Sleep", "Ждать AX = [время]");
                    break;
                #endregion
                #region Мувинг
                // AX is split into two bytes: bits 8..15 become the first argument and bits 0..7
                // the second. AX = 0x0305 calls MovVialToIncubator(3, 5).
                case _MovVialToIncubator:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine("MovVialToIncubator((byte) (0xFF&(" + MemPattern(Reg.Ax) + ">>8)),(byte)(" + MemPattern(Reg.Ax) + "&0xFF))"); //MovVialToIncubator(AX-высшие биты, AX - младшие биты)
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "MovVialToIncubator", "Перенести виалу в термостат");
                    break;
                // Uses the same byte split as MovVialToIncubator, but passes the low byte first.
                // AX = 0x0305 calls MovIncubatorToVial(5, 3).
                case _MovIncubatorToVial:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine("MovIncubatorToVial((byte)(0xFF&" + MemPattern(Reg.Ax) + "),(byte)((" + MemPattern(Reg.Ax) + ">>8)&0xFF))");//MovIncubatorToVial(AX - младшие биты, AX - высшие биты)
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "MovIncubatorToVial", "Вернуть виалу из термостата на место");
                    break;

                // One byte. The whole AX value is passed as the vial position.
                case _MovVialPos:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine("MovVialPos(" + MemPattern(Reg.Ax) + ")"); //MovVialPos(AX)
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "MovVialPos", "Двигаться в позицию в лотке виал AX = [номер виалы]");
                    break;
                // One byte. The whole AX value is passed as the thermostat position.
                case _MovIncubatorPos:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine("MovIncubatorPos(" + MemPattern(Reg.Ax) + ")"); //MovIncubatorPos(AX)
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "MovIncubatorPos", "Двигаться в позицию в термостате виал AX = [номер термостатируемой виалы]");
                    break;
                // One byte. The whole AX value is passed as the evaporator position.
                case _MovEvaporatorPos:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine("MovEvaporatorPos(" + MemPattern(Reg.Ax) + ")"); //MovEvaporatorPos(AX)
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "MovEvaporatorPos", "Двигаться в позицию испарителя виал AX = [номер испарителя]");
                    break;


                // One byte. AX and BX are passed unchanged; the generated code leaves the handling
                // of a negative AX to MovCarret.
                case _MovCarret:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine("MovCarret(" + MemPattern(Reg.Ax) + "," + MemPattern(Reg.Bx) + ")");//MovCarret(AX,BX)
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "MovCarret", "Двигать каретку виал AX = [глубина погружения в шагах], если меньше 0 - то двигаться вверх, BX = частота");
                    break;
                // One byte. AX and BX are passed unchanged, as for MovCarret.
                case _MovPiston:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine("MovPiston(" + MemPattern(Reg.Ax) + "," + MemPattern(Reg.Bx) + ")"); //MovPiston(AX,BX)
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "MovPiston", "Двигать поршень AX = [шаги], если меньше 0 - то в позицию для промывки сверху,BX = частота");
                    break;
                // One byte. AX is passed unchanged; the open-or-close decision is made inside
                // Valve.
                case _Valve:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine("Valve(" + MemPattern(Reg.Ax) + ")"); //Valve(AX)
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "Valve", "Клапан AX>0 открыть AX<=0 закрыть");
                    break;


                // AX is split into 16-bit halves: the high half is passed first and the low half
                // second, followed by BX. AX = 0x00640032 calls Shaker(100, 50, BX).
                case _Shaker:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine("Shaker((" + MemPattern(Reg.Ax) + ">>16)&0xFFFF," + MemPattern(Reg.Ax) + "&0xFFFF," + MemPattern(Reg.Bx) + ")");//Shaker (AX first 2 byte,AX last 2 byte,BX)
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "Shaker", "Шэйкер AX = [2 байта интервал работы][2байта инетрвал простоя],BX = скорость 0-выключен 1-медленно 2 и больше быстро");
                    break;
                #endregion
                #region Температура
                // Two bytes. The thermostat number is the byte at PC+1, and the temperature is
                // read from AX at run time.
                case _SetTemp:
                    if (type == CommandToStringType.Size)
                        return 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine("SetTemp(" + ProgPattern(1) + "," + MemPattern(Reg.Ax) + ")"); //SetTemp(ProgMem[PC+1],AX)
                        sb.AppendLine(PCPattern(1 + 1));
                    }
                    else return ChoseString(type, "SetTemp" + ValueParse(mus), "Установить температуру [byte]-порядковый номер термостата, AX =температура ");
                    break;
                // One byte. The thermostat number is the low byte of BX, and the temperature is
                // the whole AX value.
                case _SetTempAddr:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine("SetTemp((byte)" + MemPattern(Reg.Bx) + "," + MemPattern(Reg.Ax) + ")");//SetTemp(BX,AX)
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "SetTempAddr", "Установить температуру BX=номер термостата, AX = значние температуры");
                    break;
                // Two bytes. The byte at PC+1 selects the thermostat, and the reading goes into
                // index 14.
                case _GetTemp:
                    if (type == CommandToStringType.Size)
                        return 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(setupReg + 14 + ", GetTemp(" + ProgPattern(1) + "))"); //RX=GetTemp(ProgMem[PC+1])
                        sb.AppendLine(PCPattern(1 + 1));
                    }
                    else return ChoseString(type, "GetTemp" + ValueParse(mus), "Получить значение температуры [byte] - номер термостата в RX");
                    break;
                // One byte. The thermostat is selected by the low byte of BX, and the reading goes
                // into index 14.
                case _GetTempAddr:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine(setupReg + 14 + ", GetTemp((byte)" + MemPattern(Reg.Bx) + "))");//RX=GetTemp(BX)
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "GetTempAddr", "Получить значние температуры BX=номер термостата");
                    break;
                #endregion
                #region Аппаратура
                // One byte. AX and BX are passed unchanged, so both must be loaded beforehand.
                case _StartAnalys:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine("StartAnalys(" + MemPattern(Reg.Ax) + "," + MemPattern(Reg.Bx) + ")"); //StartAnalys(AX,BX)
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "StartAnalys", "Старт анализа в хроматографе AX=канал старта BX = время анализа");
                    break;
                // One byte with no operand, yet AX is passed to StopAnalys, so whatever AX holds
                // at that point reaches the call.
                case _StopAnalys:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine("StopAnalys(" + MemPattern(Reg.Ax) + ")"); //StopAnalys(AX)
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "StopAnalys", "Стоп анализа");
                    break;
                // One byte. The generated call takes no arguments; the builder's SendToPlugin
                // loads BP with a stream position before writing this opcode.
                case _SendToPlugin:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine("SendToPlugin()");
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "SendToPlugin", "Отослать все регистры AX-BP - плагину");
                    break;
                #endregion
                #endregion


                #region Иглы
                // AX is unpacked into bits 24..31, 8..23 and 0..7. AX = 0x01012C05 calls
                // MoveNeedle(1, 300, 5), since 0x012C is 300.
                case _MoveNeedle:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine("MoveNeedle((" + MemPattern(Reg.Ax) + ">>24)&0xFF, (" + MemPattern(Reg.Ax) + ">>8)&0xFFFF," + MemPattern(Reg.Ax) + "&0xFF)");//MoveNeedle (номер, позиция, скорость)
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "MoveNeedle", "Двигать иглу AX = [1 байт номер иглы][2 байта позиция][1 байт скорость]");
                    break;
                // Each of AX and BX is unpacked into bits 8..23 and 0..7, and the masks ignore
                // bits above 23. AX = 0x00C80A gives 200 and 10 as the first pair of arguments.
                case _MoveNeedleSync:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine("MoveNeedleSync((" + MemPattern(Reg.Ax) + ">>8)&0xFFFF," + MemPattern(Reg.Ax) + "&0xFF, (" + MemPattern(Reg.Bx) + ">>8)&0xFFFF," + MemPattern(Reg.Bx) + "&0xFF)");//MoveNeedle (позиция, скорость, позиция, скорость)
                        sb.AppendLine(PCPattern(1));
                    }
                    else return ChoseString(type, "MoveNeedleSync", "Двигать иглы синхронно AX = [2 байта позиция][1 байт скорость], BX = [2 байта позиция][1 байт скорость]");
                    break;

                #endregion

                // One byte. The fragment only sets PC to 0 and does not clear registers or stacks.
                case _Reset:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                    {
                        sb.AppendLine("PC=0");
                    }
                    else return ChoseString(type, "Reset", "Рестарт программы");
                    break;
            }
            // For known opcodes, only Code requests reach this point, because every other request
            // type returned inside its case. An unknown opcode asked for Code yields an empty
            // string.
            if (type == CommandToStringType.Code)
                return sb.ToString();
            // Any other request for an unknown opcode gets this text, including Size. Size callers
            // can therefore receive a string instead of an int and must check the type.
            return "Неизвестная команда " + ModelCommon.ToHex(command);
        }

        /// <summary>
        /// Все операции
        /// </summary>
        public static readonly byte[] AllCommands = new[]
                                                        {
                                                            _Nop,
                                                            _Mov,
                                                            _Swap,
                                                            _MovAddr,
                                                            _MovAddr2,
                                                            _Set,
                                                            _SetAddr,
                                                            _Get,
                                                            _Push,
                                                            _PushRange,
                                                            _Pop,
                                                            _PopRange,
                                                            _PushAX,
                                                            _PopAX,
                                                            _Peek,
                                                            _Inc,
                                                            _Dec,
                                                            _AddChar,
                                                            _AddShort,
                                                            _AddInt,
                                                            _AddAddr,
                                                            _SubAddr,
                                                            _MulChar,
                                                            _MulShort,
                                                            _MulAddr,
                                                            _DivChar,
                                                            _DivShort,
                                                            _DivAddr,
                                                            _CmpChar,
                                                            _CmpShort,
                                                            _CmpInt,
                                                            _CmpAddr,
                                                            _JMP,
                                                            _JE,
                                                            _JNE,
                                                            _JG,
                                                            _JGE,
                                                            _JL,
                                                            _JLE,
                                                            _Call,
                                                            _CallAddr,
                                                            _Ret,
                                                            _Or,
                                                            _OrAddr,
                                                            _And,
                                                            _AndAddr,
                                                            _Xor,
                                                            _XorAddr,
                                                            _Not,
                                                            _Shl,
                                                            _ShlAddr,
                                                            _Shr,
                                                            _ShrAddr,
                                                            _GetFreeVial,
                                                            _GetCountFreeVial,
                                                            _GetCountThermoVial,
                                                            _SetFreeVial,
                                                            _StartTimer,
                                                            _StartTimerAdrr,
                                                            _GetTimer,
                                                            _GetTimerAddr, 
                                                            _StartTimerEx, 
                                                            _GetTimerEx,
                                                            _GetCountTimerEx, 
                                                            _Sleep, 
                                                            _MovVialToIncubator, 
                                                            _MovIncubatorToVial, 
                                                            _MovVialPos,
                                                            _MovIncubatorPos, 
                                                            _MovEvaporatorPos, _MovCarret, _MovPiston, _Valve,
                                                            _Shaker,
                                                            _SetTemp,
                                                            _SetTempAddr,
                                                            _GetTemp,
                                                            _GetTempAddr,
                                                            _StartAnalys,
                                                            _StopAnalys,
                                                            _SendToPlugin,
                                                            _MoveNeedle,
                                                            _MoveNeedleSync,
                                                            _Reset,
                                                        };

        #endregion



        /// <summary>
        /// Записи события
        /// </summary>
        private readonly Stream _stream;



        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="stream"></param>
        public ASParofazCommandBuilder(Stream stream)
        {
            // Stores the stream without checking it, so a null stream fails on the first write.
            // The builder never flushes or closes it; the caller owns the stream and reads the
            // encoded bytes from it afterwards.
            _stream = stream;
        }
        /// <summary>
        /// Записывает команду в поток
        /// </summary>
        /// <param name="command"></param>
        void WriteCommand(byte command)
        {
            // Searches AllCommands linearly. An opcode not in that list only raises a modal
            // message box, and the byte is still written. A new opcode therefore belongs in
            // AllCommands, in the CommandTo switch with matching Size and Code, and in a builder
            // method.
            if (!AllCommands.Contains(command))
                MessageBox.Show("В общем списке отсутсвует команда");
            // Each builder method writes its opcode through here and then its operands directly to
            // the stream, so the operand bytes always follow their opcode in call order.
            _stream.WriteByte(command);
        }
        /// <summary>
        /// Добавить паузу 
        /// </summary>
        public void Nop()
        {
            WriteCommand(_Nop);
        }

        /// <summary>
        /// Положить Mem[Index] = value, Mem[Index] - байт, value - Int32
        /// </summary>
        /// <param name="reg"></param>
        /// <param name="value"></param>
        public void Mov(Reg reg, int value)
        {
            // Always six bytes, even for small values, because there is no shorter immediate move
            // opcode.
            WriteCommand(_Mov);
            _stream.WriteByte((byte)reg);
            // The Mov fragment treats PC+2 as the lowest byte, so this write must put the low byte
            // first.
            _stream.WriteInt(value);
        }
        /// <summary>
        /// Положить значение из регистра SourceReg в DestReg
        /// </summary>
        /// <param name="destReg"></param>
        /// <param name="sourceReg"></param>
        public void Mov(Reg destReg, Reg sourceReg)
        {
            // Destination first: Mov(Reg.Ax, Reg.Bx) copies BX into AX.
            WriteCommand(_MovAddr);
            _stream.WriteByte((byte)destReg);
            _stream.WriteByte((byte)sourceReg);
        }
        /// <summary>
        /// Положить значение из памяти указатель которой указан в SourceRegPointer
        /// </summary>
        /// <param name="destReg"></param>
        /// <param name="sourceRegPointer"></param>
        public void Mov2(Reg destReg, Reg sourceRegPointer)
        {
            // The destination receives the Mem cell selected by the source register's value,
            // masked to 0..15 in the generated code.
            WriteCommand(_MovAddr2);
            _stream.WriteByte((byte)destReg);
            _stream.WriteByte((byte)sourceRegPointer);
        }

        /// <summary> 
        /// Получить значение из стека без извлечения значения из стека
        /// </summary>        
        public void Peek(Reg reg)
        {
            // Two bytes, opcode and destination register. The stack depth is unchanged.
            WriteCommand(_Peek);
            _stream.WriteByte((byte)reg);
        }

        /// <summary>
        /// Положить значение из регистра в стек, если регистр AX то используется специальная команда
        /// </summary>
        /// <param name="reg"></param>
        public void Push(Reg reg)
        {
            // AX takes the one-byte PushAX form; any other register takes two bytes, opcode and
            // register.
            if (reg == Reg.Ax)
            {
                WriteCommand(_PushAX);
                return;
            }
            WriteCommand(_Push);
            _stream.WriteByte((byte)reg);
        }
        /// <summary>
        /// Положить значение из стека в регистр, если регистр AX, то используется специальная команда
        /// </summary>
        /// <param name="reg"></param>
        public void Pop(Reg reg)
        {
            // Mirrors Push: one byte for AX and two for any other register, so a Push and its
            // matching Pop of the same register use matching forms.
            if (reg == Reg.Ax)
            {
                WriteCommand(_PopAX);
                return;
            }
            WriteCommand(_Pop);
            _stream.WriteByte((byte)reg);
        }
        /// <summary>
        /// Поменять местами данные в памяти на которые указывают регистры 
        /// </summary>
        /// <param name="reg1"></param>
        /// <param name="reg2"></param>
        public void Swap(Reg reg1, Reg reg2)
        {
            // Both register bytes are written, and the generated code exchanges their values
            // through i_tmp.
            WriteCommand(_Swap);
            _stream.WriteByte((byte)reg1);
            _stream.WriteByte((byte)reg2);
        }
        /// <summary>
        /// Положить значение из памяти программы на значение которое указывает регистра BP в регистр RX
        /// </summary>
        public void Get()
        {
            // No operand is written, so BP must already hold the program offset that Get reads
            // from.
            WriteCommand(_Get);
        }
        /// <summary>
        /// положить value в memSet[bp].Value
        /// </summary>
        /// <param name="value"></param>
        public void Set(byte value)
        {
            // Writes the raw byte that the generated code stores at the offset in BP.
            WriteCommand(_Set);
            _stream.WriteByte(value);
        }
        /// <summary>
        /// Записать значение на которое указывает регистр в память на которую указывает BP
        /// </summary>
        /// <param name="reg"></param>
        public void Set(Reg reg)
        {
            // Writes only the register index. At run time that register's four bytes go to
            // BP..BP+3.
            WriteCommand(_SetAddr);
            _stream.WriteByte((byte)reg);
        }
        /// <summary>
        /// Значение reg= value
        /// </summary>
        /// <param name="reg"></param>
        /// <param name="value"></param>
        public void Sub(Reg reg, int value)
        {
            // Negates the amount and reuses SubAdd, so Sub(reg, 1) emits Dec and Sub(reg, 200)
            // emits AddShort with -200. For int.MinValue, negation wraps back to int.MinValue in
            // the default unchecked context. The result is unaffected, because adding and
            // subtracting 2^31 give the same 32-bit result.
            SubAdd(reg, -value);
        }
        /// <summary>
        /// Значение reg= value
        /// </summary>
        /// <param name="reg"></param>
        /// <param name="value"></param>
        public void Add(Reg reg, int value)
        {
            // Passes the amount unchanged, so Add(reg, 1) emits Inc and Add(reg, -1) emits Dec.
            SubAdd(reg, value);
        }

        /// <summary>
        /// First register minus second; the result is stored in the first register.
        /// </summary>
        public void Sub(Reg reg, Reg reg1)
        {
            WriteCommand(_SubAddr);
            _stream.WriteByte((byte)reg);
            _stream.WriteByte((byte)reg1);
        }
        /// <summary>
        /// First register plus second; the result is stored in the first register.
        /// </summary>
        public void Add(Reg reg, Reg reg1)
        {
            WriteCommand(_AddAddr);
            _stream.WriteByte((byte)reg);
            _stream.WriteByte((byte)reg1);
        }
        /// <summary>
        /// Значение reg= value увеличение или уменьшение на указанное большое или маленькое число
        /// </summary>
        /// <param name="reg"></param>
        /// <param name="value"></param>
        void SubAdd(Reg reg, int value)
        {
            // Picks the shortest encoding. ±1 uses Inc or Dec (two bytes), -128..127 uses AddChar
            // (three bytes), -32768..32767 uses AddShort (four bytes), and any other value uses
            // AddInt (six bytes). For example, 5 gives AddChar, 1000 gives AddShort and 100000
            // gives AddInt.
            if (value == 1)
            {
                WriteCommand(_Inc);
                _stream.WriteByte((byte)reg);
                return;
            }
            if (value == -1)
            {
                WriteCommand(_Dec);
                _stream.WriteByte((byte)reg);
                return;
            }
            // The round-trip cast equals the original only when the value lies in -128..127. A
            // value of 0 also lands here and emits a three-byte AddChar that adds nothing.
            if (value == (sbyte)value)
            {
                WriteCommand(_AddChar);
                _stream.WriteByte((byte)reg);
                _stream.WriteSByte((sbyte)value);
                return;
            }
            // The same round-trip test for 16 bits: 40000 becomes -25536 when cast to short, fails
            // the test and falls through to AddInt.
            if (value == (short)value)
            {
                WriteCommand(_AddShort);
                _stream.WriteByte((byte)reg);
                _stream.WriteShort((short)value);
                return;
            }
            WriteCommand(_AddInt);
            _stream.WriteByte((byte)reg);
            _stream.WriteInt(value);
        }
        /// <summary>
        /// reg=reg*reg1
        /// </summary>
        /// <param name="reg"></param>
        /// <param name="reg1"></param>
        public void Mul(Reg reg, Reg reg1)
        {
            // Three bytes. The first register is multiplied by the second and keeps the product.
            WriteCommand(_MulAddr);
            _stream.WriteByte((byte)reg);
            _stream.WriteByte((byte)reg1);
        }
        /// <summary>
        /// reg=reg*value
        /// </summary>
        /// <param name="reg"></param>
        /// <param name="value"></param>
        public void Mul(Reg reg, int value)
        {
            // Uses the same sbyte and short range tests as SubAdd, but there is no one-byte
            // shortcut for particular values.
            if (value == (sbyte)value)
            {
                WriteCommand(_MulChar);
                _stream.WriteByte((byte)reg);
                _stream.WriteSByte((sbyte)value);
                return;
            }
            if (value == (short)value)
            {
                WriteCommand(_MulShort);
                _stream.WriteByte((byte)reg);
                _stream.WriteShort((short)value);
                return;
            }
            // A 32-bit multiplier has no immediate opcode, so it is loaded into a scratch
            // register: BX when the target is AX, otherwise AX, never the target itself. The Push
            // and Pop around it restore the scratch register, so one stack slot must be free.
            // Mul(Reg.Ax, 100000) emits Push(BX), Mov, MulAddr and Pop(BX), 2+6+3+2 = 13 bytes.
            var tmp = reg == Reg.Ax ? Reg.Bx : Reg.Ax;
            Push(tmp);
            Mov(tmp, value);
            Mul(reg, tmp);
            // The Pop must come after MulAddr. Restoring the scratch register earlier would
            // multiply by its old value instead of the loaded constant.
            Pop(tmp);
        }
        /// <summary>
        /// reg = reg1/reg
        /// </summary>
        /// <param name="reg"></param>
        /// <param name="reg1"></param>
        public void Div(Reg reg, Reg reg1)
        {
            // Three bytes. The first register is divided by the second and receives the quotient,
            // matching the DivAddr fragment.
            WriteCommand(_DivAddr);
            _stream.WriteByte((byte)reg);
            _stream.WriteByte((byte)reg1);
        }
        /// <summary>
        /// reg=reg/value
        /// </summary>
        /// <param name="reg"></param>
        /// <param name="value"></param>
        public void Div(Reg reg, int value)
        {
            // Uses the same range tests as Mul: one signed byte, then 16 bits, then the
            // scratch-register sequence.
            if (value == (sbyte)value)
            {
                WriteCommand(_DivChar);
                _stream.WriteByte((byte)reg);
                _stream.WriteSByte((sbyte)value);
                return;
            }
            if (value == (short)value)
            {
                WriteCommand(_DivShort);
                _stream.WriteByte((byte)reg);
                _stream.WriteShort((short)value);
                return;
            }
            // Uses the same scratch rule as Mul. For any target other than AX the scratch register
            // is AX, whose Push and Pop take the one-byte forms, so the sequence is 1+6+3+1 = 11
            // bytes.
            var tmp = reg == Reg.Ax ? Reg.Bx : Reg.Ax;
            Push(tmp);
            Mov(tmp, value);
            Div(reg, tmp);
            Pop(tmp);
        }
        /// <summary>
        /// Always emits the six-byte CmpInt form. The shorter compare opcodes are never chosen
        /// here, even for small values.
        /// </summary>
        public void Cmp(Reg reg, int value)
        {
            WriteCommand(_CmpInt);
            _stream.WriteByte((byte)reg);
            _stream.WriteInt(value);
        }
        /// <summary>
        /// Three bytes. The first register's value is the first argument to Compare.
        /// </summary>
        public void Cmp(Reg reg1, Reg reg2)
        {
            WriteCommand(_CmpAddr);
            _stream.WriteByte((byte)reg1);
            _stream.WriteByte((byte)reg2);
        }
        /// <summary>
        /// The count is a raw byte, so the byte 200 reaches the generated shift unchanged.
        /// </summary>
        public void Shl(Reg reg, byte value)
        {
            WriteCommand(_Shl);
            _stream.WriteByte((byte)reg);
            _stream.WriteByte(value);
        }
        /// <summary>
        /// The count is the value held in the second register at run time.
        /// </summary>
        public void Shl(Reg reg, Reg reg1)
        {
            WriteCommand(_ShlAddr);
            _stream.WriteByte((byte)reg);
            _stream.WriteByte((byte)reg1);
        }
        /// <summary>
        /// Three bytes, mirroring Shl(Reg, byte) with a right shift.
        /// </summary>
        public void Shr(Reg reg, byte value)
        {
            WriteCommand(_Shr);
            _stream.WriteByte((byte)reg);
            _stream.WriteByte(value);
        }
        /// <summary>
        /// Mirrors Shl(Reg, Reg) with a right shift.
        /// </summary>
        public void Shr(Reg reg, Reg reg1)
        {
            WriteCommand(_ShrAddr);
            _stream.WriteByte((byte)reg);
            _stream.WriteByte((byte)reg1);
        }

        /// <summary>
        /// Always six bytes; the mask is written as a full int.
        /// </summary>
        public void And(Reg reg, int value)
        {
            WriteCommand(_And);
            _stream.WriteByte((byte)reg);
            _stream.WriteInt(value);
        }
        /// <summary>
        /// Three bytes: the second register is ANDed into the first.
        /// </summary>
        public void And(Reg reg, Reg reg1)
        {
            WriteCommand(_AndAddr);
            _stream.WriteByte((byte)reg);
            _stream.WriteByte((byte)reg1);
        }
        /// <summary>
        /// Always six bytes with a full int operand.
        /// </summary>
        public void Or(Reg reg, int value)
        {
            WriteCommand(_Or);
            _stream.WriteByte((byte)reg);
            _stream.WriteInt(value);
        }
        /// <summary>
        /// Three bytes: the second register is ORed into the first.
        /// </summary>
        public void Or(Reg reg, Reg reg1)
        {
            WriteCommand(_OrAddr);
            _stream.WriteByte((byte)reg);
            _stream.WriteByte((byte)reg1);
        }
        /// <summary>
        /// Always six bytes with a full int operand.
        /// </summary>
        public void Xor(Reg reg, int value)
        {
            WriteCommand(_Xor);
            _stream.WriteByte((byte)reg);
            _stream.WriteInt(value);
        }
        /// <summary>
        /// Three bytes: the second register is XORed into the first.
        /// </summary>
        public void Xor(Reg reg, Reg reg1)
        {
            WriteCommand(_XorAddr);
            _stream.WriteByte((byte)reg);
            _stream.WriteByte((byte)reg1);
        }
        /// <summary>
        /// Two bytes; the register is inverted in place.
        /// </summary>
        public void Not(Reg reg)
        {
            WriteCommand(_Not);
            _stream.WriteByte((byte)reg);
        }
        /// <summary>
        /// The position is an absolute offset that the fragment assigns to PC directly, not a
        /// distance from this instruction.
        /// </summary>
        public void Jmp(ushort position)
        {
            WriteCommand(_JMP);
            _stream.WriteUShort(position);
        }



        /// <summary>
        /// The enum value is written as the opcode byte itself, so its members must carry the
        /// numeric values of the jump opcodes for CommandTo to decode them, and any value outside
        /// AllCommands shows the message box. With the default argument the target written is 0.
        /// </summary>
        public void JmpCondition(JmpEnum jmp, ushort position = 0)
        {
            WriteCommand((byte)jmp);
            _stream.WriteUShort(position);
        }
        /// <summary>
        /// Three bytes. At run time the address just after this instruction is pushed before
        /// control moves to position.
        /// </summary>
        public void Call(ushort position)
        {
            WriteCommand(_Call);
            _stream.WriteUShort(position);
        }
        /// <summary>
        /// Two bytes. The target is whatever the register holds when the call runs, cast to ushort.
        /// </summary>
        public void Call(Reg reg)
        {
            WriteCommand(_CallAddr);
            _stream.WriteByte((byte)reg);
        }
        /// <summary>
        /// One byte. At top level, with no pending call, it ends execution.
        /// </summary>
        public void Ret()
        {
            WriteCommand(_Ret);
        }
        #region Термостат и прочие наркоминиатюры 
        /// <summary>
        /// Получить номер свободной виалы в термостате
        /// RX=[номер свободной виалы],
        /// 0-ое значение означает что виал свободных нет 
        /// </summary>
        public void GetFreeVial()
        {
            WriteCommand(_GetFreeVial);
        }
        /// <summary>
        /// Получить количество свободных термостатируемых виал
        /// RX = [количество]
        /// </summary>
        public void GetCountFreeVial()
        {
            WriteCommand(_GetCountFreeVial);
        }
        /// <summary>
        /// Получить общее количество термостатируемых виал
        /// RX = [количество]
        /// </summary>
        public void GetCountThermoVial()
        {
            WriteCommand(_GetCountThermoVial);
        }
        /// <summary>
        /// Снять флаг [занято] с термостатируемой виалы
        /// AX = [номер термостатируемой виалы]
        /// </summary>
        public void SetFreeVial()
        {
            WriteCommand(_SetFreeVial);
        }

        /// <summary>
        /// Запустить расширенный таймер
        /// </summary>
        public void StartTimerEx()
        {
            WriteCommand(_StartTimerEx);
        }
        /// <summary>
        /// Получить данные с готового таймера
        /// </summary>
        public void GetTimerEx()
        {
            WriteCommand(_GetTimerEx);
        }
        /// <summary>
        /// Получить количество запущенных расширенных таймеров
        /// </summary>
        public void GetCountTimerEx()
        {
            WriteCommand(_GetCountTimerEx);
        }

        /// <summary>
        /// Запустить таймер
        /// AX =время таймера 
        /// </summary>
        public void StartTimer(byte value)
        {
            WriteCommand(_StartTimer);
            _stream.WriteByte(value);
        }
        /// <summary>
        /// Запустить таймер
        /// BX=порядковый номер таймера
        /// AX=время таймера
        /// </summary>
        public void StartTimer()
        {
            WriteCommand(_StartTimerAdrr);
        }
        /// <summary>
        /// Получить значение таймера (byte) в RX
        /// </summary>
        public void GetTimer(byte value)
        {
            WriteCommand(_GetTimer);
            _stream.WriteByte(value);
        }
        /// <summary>
        /// Получить значение таймера [BX] в RX
        /// </summary>
        public void GetTimer()
        {
            WriteCommand(_GetTimerAddr);
        }
        /// <summary>
        /// Ждать
        /// AX = [время]
        /// </summary>
        public void Sleep()
        {
            WriteCommand(_Sleep);
        }
        /// <summary>
        /// Ждать AX миллисекунд
        /// </summary>
        public void Sleep(int time)
        {
            Mov(Reg.Ax, time);
            WriteCommand(_Sleep);
        }
        /// <summary>
        /// Перенести виалу в термостат
        /// </summary>
        public void MovVialToIncubator()
        {
            WriteCommand(_MovVialToIncubator);
        }
        /// <summary>
        /// Вернуть виалу из термостата на место
        /// </summary>
        public void MovIncubatorToVial()
        {
            WriteCommand(_MovIncubatorToVial);
        }
        /// <summary>
        /// Двигаться в позицию в лотке виал
        /// AX = [номер виалы]
        /// </summary>
        public void MovVialPos()
        {
            WriteCommand(_MovVialPos);
        }
        /// <summary>
        /// Двигаться в позицию в термостате виал
        /// AX = [номер термостатируемой виалы]
        /// </summary>
        public void MovIncubatorPos()
        {
            WriteCommand(_MovIncubatorPos);
        }
        /// <summary>
        /// Двигаться в позицию испарителя виал
        /// AX = [номер испарителя]
        /// </summary>
        public void MovEvaporatorPos()
        {
            WriteCommand(_MovEvaporatorPos);
        }
        /// <summary>
        /// Двигать каретку виал
        /// AX = [глубина погружения в шагах], если меньше 0 - то двигаться вверх
        /// BX = частота
        /// </summary>
        public void MovCarret()
        {
            WriteCommand(_MovCarret);
        }
        /// <summary>
        /// Двигать поршень 
        /// AX = [шаги], если меньше 0 - то в позицию для промывки сверху
        /// BX = частота
        /// </summary>
        public void MovPiston()
        {
            WriteCommand(_MovPiston);
        }
        /// <summary>
        /// Клапан
        /// AX>0 открыть
        /// AX<=0 закрыть
        /// </summary>
        public void Valve()
        {
            WriteCommand(_Valve);
        }
        /// <summary>
        ///  Шэйкер 
        ///  AX = [2 байта интервал работы][2байта инетрвал простоя]
        ///  BX = скорость 0-выключен 1-медленно 2 и больше быстро .
        /// </summary>
        public void Shaker()
        {
            WriteCommand(_Shaker);
        }
        /// <summary>
        /// Получить значение температуры [byte] - номер термостата в RX
        /// </summary>
        public void GetTemp(byte value)
        {
            WriteCommand(_GetTemp);
            _stream.WriteByte(value);
        }
        /// <summary>
        /// Получить значние температуры BX=номер термостата
        /// </summary>
        public void GetTemp()
        {
            WriteCommand(_GetTempAddr);
        }
        /// <summary>
        /// Установить температуру [byte]-порядковый номер термостата.
        ///  AX = температура 
        /// </summary>
        public void SetTemp(byte value)
        {
            WriteCommand(_SetTemp);
            _stream.WriteByte(value);
        }
        /// <summary>
        /// Установить температуру BX=номер термостата, AX = значние температуры
        /// </summary>
        public void SetTemp()
        {
            WriteCommand(_SetTempAddr);
        }
        /// <summary>
        /// Старт анализа в хроматографе
        /// AX=канал старта 
        /// BX = время анализа
        /// </summary>
        public void StartAnalys()
        {
            WriteCommand(_StartAnalys);
        }
        /// <summary>
        /// Стоп анализа
        /// </summary>
        public void StopAnalys()
        {
            WriteCommand(_StopAnalys);
        }
        /// <summary>
        /// Отослать все регистры AX-BP - плагину, в BP кладётся текущая позиция в программе
        /// </summary>
        public void SendToPlugin()
        {
            // The position is read before Mov writes anything, so BP receives the offset where
            // this Mov begins, six bytes before the SendToPlugin opcode. The ushort cast wraps
            // offsets above 65535, so 70000 becomes 4464. A stream that cannot seek throws
            // NotSupportedException when Position is read. The previous BP value is overwritten.
            Mov(Reg.Bp, (ushort)_stream.Position);
            WriteCommand(_SendToPlugin);
        }

        #endregion
        #region Иглы
        /// <summary>
        /// Двигать иглу
        /// AX = [1 байт номер иглы][2 байта позиция][1 байт скорость]
        /// </summary>
        public void MoveNeedle()
        {
            WriteCommand(_MoveNeedle);
        }
        /// <summary>
        /// Двигать иглы синхронно
        /// AX = [2 байта позиция][1 байт скорость], BX = [2 байта позиция][1 байт скорость]
        /// </summary>
        public void MoveNeedleSync()
        {
            WriteCommand(_MoveNeedleSync);
        }
        #endregion
        /// <summary>
        /// Рестарт программы
        /// </summary>
        public void Reset()
        {
            WriteCommand(_Reset);
        }
    }
}
