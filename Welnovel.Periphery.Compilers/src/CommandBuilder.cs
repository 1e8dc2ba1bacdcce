/*
 * Encodes a small register-machine program as bytes, and turns those bytes back into text or into
 * C statements for the firmware interpreter. Instance methods append one instruction at a time to
 * the stream given to the constructor. Each writes its opcode through WriteCommand, which rejects
 * values missing from AllCommands, and then writes the operand bytes. The static CommandTo takes
 * an opcode and returns its byte size, a mnemonic, a description, hex text, or a C snippet built
 * from ProgPattern, MemPattern, GetIntTextCode and PCPattern. For every opcode, the bytes the
 * writer emits, the Size CommandTo returns and the PC step in the snippet must agree.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;

namespace Welnovel.Periphery.Compilers
{
    /// <summary>
    /// The constants and CommandTo are static, so the code generator and the listing can use them
    /// without a builder. Each instance wraps one output stream and writes one instruction per
    /// method call.
    /// </summary>
    [Localizable(false)]
    public class CommandBuilder
    {
        /// <summary>
        /// Generated code indexes Prog in two ways. It uses PC plus an offset to read operands, and
        /// the value held in register Reg.Bp for Set, SetAddr and Get.
        /// </summary>
        public const string prog = "Prog";//Массив программы
        /// <summary>
        /// Mem is always indexed by a register number. That number is either read from a program
        /// byte or fixed from the Reg enum at generation time. Reads take Mem directly, and writes
        /// go through SetupReg.
        /// </summary>
        public const string mem = "Mem";//Массив регистров
        /// <summary>
        /// PC holds the offset of the current opcode in Prog. Operands are read at PC+1 onward, and
        /// every snippet ends by moving PC past its instruction or by jumping.
        /// </summary>
        public const string pc = "PC"; //Счетчик листинга программы

        /// <summary>
        /// Swap uses i_tmp as a save slot. PushRange and PopRange use it as the register-number
        /// loop counter, so its value after either loop is not the original.
        /// </summary>
        public const string itmp = "i_tmp";//Рабочие переменные (int)
        public const string stmp = "s_tmp";//Рабочие переменные (short)
        public const string ctmp = "c_tmp";//Рабочие переменные (char)

        /// <summary>
        /// The conditional jumps test these names in the generated code. They must match the
        /// variable names in the firmware.
        /// </summary>
        public const string sfe = "fe";//флаг компарации
        public const string sfne = "fne";//флаг компарации
        public const string sfg = "fg";//флаг компарации
        public const string sfge = "fge";//флаг компарации
        public const string sfl = "fl";//флаг компарации
        public const string sfle = "fle";//флаг компарации

        /// <summary>
        /// C type names used in the generated firmware code. The mapping takes C "int" as 16 bits
        /// and "long" as 32 bits, so 4-byte operands are built as long and 2-byte ones as int.
        /// </summary>
        public const string sint = "long";
        public const string sshort = "int";
        /// <summary>
        /// Only the jump-target read in GoToPattern uses this type. A target above 32767 is
        /// therefore not read as a negative number.
        /// </summary>
        public const string sushort = "unsigned int";
        /// <summary>
        /// AddChar, MulChar and DivChar cast their one-byte operand to this type, so the byte is
        /// taken as signed. For example, 0xFE acts as -2.
        /// </summary>
        public const string ssbyte = "signed char";
        public const string subyte = "char";

        /// <summary>
        /// Generated code writes registers through this call and never assigns Mem directly.
        /// </summary>
        public const string setupReg = "SetupReg(";
        /// <summary>
        /// The generated Compare call is expected to set the flag variables fe to fle that the
        /// conditional jumps test.
        /// </summary>
        public const string scmp = "Compare(";

        /// <summary>
        /// Each constant is written as the first byte of an instruction. A constant needs a case in
        /// CommandTo and an entry in AllCommands. Its Size there must equal the bytes its writer
        /// method emits.
        /// </summary>
        public const byte _Nop = 0x0;
        public const byte _Mov = 0x1;
        public const byte _MovAddr = 0x2;
        public const byte _MovAddr2 = 0x3;

        public const byte _Push = 0x4;
        public const byte _PushRange = 0x5;
        public const byte _Pop = 0x6;
        public const byte _PopRange = 0x7;
        /// <summary>
        /// Push and Pop pick these one-byte forms automatically when the register is Reg.Ax.
        /// Callers never choose them directly.
        /// </summary>
        public const byte _PushAX = 0x8;
        public const byte _PopAX = 0x9;
        public const byte _Peek = 0x0A;
        public const byte _Swap = 0x0B;

        /// <summary>
        /// These three address Prog itself, not Mem. The target offset comes from register Reg.Bp,
        /// which must be loaded before the instruction runs.
        /// </summary>
        public const byte _Set = 0xC;
        public const byte _SetAddr = 0xD;
        public const byte _Get = 0xE;

        /// <summary>
        /// SubAdd chooses among these. Inc and Dec cover exactly +1 and -1, and AddChar, AddShort
        /// and AddInt carry a 1-, 2- or 4-byte constant after the register byte.
        /// </summary>
        public const byte _Inc = 0x10;
        public const byte _Dec = 0x11;
        public const byte _AddChar = 0x12;
        public const byte _AddShort = 0x13;
        public const byte _AddInt = 0x14;
        public const byte _AddAddr = 0x15;
        public const byte _SubAddr = 0x16;

        /// <summary>
        /// The Char and Short forms carry a constant after the register byte. The Addr form carries
        /// a second register number instead.
        /// </summary>
        public const byte _MulChar = 0x20;
        public const byte _MulShort = 0x21;
        public const byte _MulAddr = 0x22;

        public const byte _DivChar = 0x23;
        public const byte _DivShort = 0x24;
        public const byte _DivAddr = 0x25;

        /// <summary>
        /// Cmp(Reg, int) emits only CmpInt. CommandTo also decodes CmpChar and CmpShort, with 1-
        /// and 2-byte constants.
        /// </summary>
        public const byte _CmpChar = 0x26;
        public const byte _CmpShort = 0x27;
        public const byte _CmpInt = 0x28;
        public const byte _CmpAddr = 0x29;

        /// <summary>
        /// All seven jump opcodes are three bytes long: the opcode and a 2-byte target offset from
        /// the start of the program.
        /// </summary>
        public const byte _JMP = 0x30;
        public const byte _JE = 0x31;
        public const byte _JNE = 0x32;
        public const byte _JG = 0x33;
        public const byte _JGE = 0x34;
        public const byte _JL = 0x35;
        public const byte _JLE = 0x36;

        /// <summary>
        /// Call and CallAddr save the return address with PushCommand, not with the Push used for
        /// registers. Ret takes it back with PopCommand.
        /// </summary>
        public const byte _Call = 0x37;
        public const byte _CallAddr = 0x38;
        public const byte _Ret = 0x39;

        /// <summary>
        /// The constant forms of Or, And and Xor always carry a 4-byte operand. The Addr forms
        /// carry a second register number, and Not carries only its register.
        /// </summary>
        public const byte _Or = 0x40;
        public const byte _OrAddr = 0x41;
        public const byte _And = 0x42;
        public const byte _AndAddr = 0x43;
        public const byte _Xor = 0x44;
        /// <summary>
        /// Same value as 0x45. The leading zero does not change it.
        /// </summary>
        public const byte _XorAddr = 0x045;
        public const byte _Not = 0x46;
        public const byte _Shl = 0x47;
        public const byte _ShlAddr = 0x48;
        public const byte _Shr = 0x49;
        public const byte _ShrAddr = 0x4A;

        /// <summary>
        /// From here on the device opcodes carry no operand, except StartTimer, GetTimer, SetTemp
        /// and GetTemp, which take one byte. The rest read their arguments from AX and BX, and
        /// several write their result to register 14.
        /// </summary>
        public const byte _GetFreeVial = 0x80;
        public const byte _GetCountFreeVial = 0x81;
        public const byte _GetCountThermoVial = 0x82;
        public const byte _SetFreeVial = 0x83;

        /// <summary>
        /// The plain timer forms take the timer number from the byte after the opcode. The Addr
        /// forms take it from the low byte of BX.
        /// </summary>
        public const byte _StartTimer = 0x90;
        public const byte _StartTimerAdrr = 0x91;
        public const byte _GetTimer = 0x92;
        public const byte _GetTimerAddr = 0x93;
        public const byte _StartTimerEx= 0x94;
        public const byte _GetTimerEx = 0x95;
        public const byte _GetCountTimerEx = 0x96;
        public const byte _Sleep = 0x97;

        /// <summary>
        /// None of these motion opcodes has an operand. Every argument is packed into AX, and for
        /// some into BX, before the opcode runs.
        /// </summary>
        public const byte _MovVialToIncubator = 0xA0;
        public const byte _MovIncubatorToVial = 0xA1;
        public const byte _MovVialPos = 0xA2;
        public const byte _MovIncubatorPos = 0xA3;
        public const byte _MovEvaporatorPos = 0xA4;
        public const byte _MovCarret = 0xA5;
        public const byte _MovPiston = 0xA6;
        public const byte _Valve = 0xA7;
        public const byte _Shaker = 0xA8;
        public const byte _SetTemp = 0xA9;
        public const byte _SetTempAddr = 0xAA;
        public const byte _GetTemp = 0xAB;
        public const byte _GetTempAddr = 0xAC;
        public const byte _MovVialLoadPos = 0xAD;
        public const byte _CheckVialPos = 0xAE;

        /// <summary>
        /// StartAnalys reads AX and BX, StopAnalys reads AX, and SendToPlugin takes no argument in
        /// the generated call.
        /// </summary>
        public const byte _StartAnalys = 0xB0;
        public const byte _StopAnalys = 0xB1;
        public const byte _SendToPlugin = 0xB2;

        /// <summary>
        /// MoveNeedle and MoveNeedleSync unpack several fields from AX and BX with shifts and masks
        /// in the generated code.
        /// </summary>
        public const byte _MoveNeedle = 0xC0;
        public const byte _MoveNeedleSync = 0xC1;
        public const byte _Reset = 0xCC;
        public const byte _setState = 0xD0;

        /// <summary>
        /// WriteCommand rejects any opcode missing from this list. A new opcode constant must be
        /// added here as well, and so must every JmpEnum value passed to JmpCondition.
        /// </summary>
        public static readonly byte[] AllCommands = {
0,1,11,2,3,
12,13,14,
4,5,6,7,8,9,10,
16,17,18,19,20,21,22,
32,33,34,
35,36,37,
38,39,40,41,
48,49,50,51,52,53,54,
55,56,57,
64,65,66,67,68,69,70,71,72,73,74,
128,129,130,131,
144,145,146,147,148,149,150,151,
160,161,162,163,164,165,166,167,168,169,170,171,172,
176,177,178,
192,193,
204,208,173,174

        };

        /// <summary>
        /// Each writer method writes to this stream at once, in call order. Offsets given to Jmp
        /// and Call are positions within it.
        /// </summary>
        private readonly Stream _stream;

        /// <summary>
        /// Every type other than Mnemonic gets the Russian description.
        /// </summary>
        private static string ChoseString(CommandToStringType type, string mnemonic, string comment)
        {
            if (type == CommandToStringType.Mnemonic)
                return mnemonic;
            return comment;
        }

        /// <summary>
        /// Builds a C expression that assembles a little-endian value from consecutive program
        /// bytes. count is reduced by one and masked to 0..3, so 1 to 4 bytes are read, and a count
        /// of 0 wraps to 4. The loop runs from the highest byte down, so the high byte is printed
        /// first. For example, GetIntTextCode(2, 4, "long") gives "(long)((long)Prog[PC+5] &lt;&lt;
        /// 24 | (long)Prog[PC+4] &lt;&lt; 16 | (long)Prog[PC+3] &lt;&lt; 8 | (long)Prog[PC+2] )".
        /// </summary>
        public static string GetIntTextCode(int startPos, sbyte count, string types, bool isBase = false)
        {
            // Indexed by byte position within the value. Index 0 is the least significant byte and
            // gets no shift, which is why its entry is empty.
            var arround = new string[] { "", "<< 8", "<< 16", "<< 24" };
            count--;
            // Keeps the index inside the four entries of arround. A count of 0 becomes -1 after
            // the decrement, and -1 & 3 = 3, so it reads four bytes instead of none.
            count &= 0x3;
            var sb = new StringBuilder();

            // The outer cast wraps the whole OR expression, so the result has the requested type
            // once all the bytes are combined.
            sb.Append($"({types})(");
            // Each pass casts its byte to the target type before the shift, so shifts by 16 or 24
            // happen in the wide type. For startPos 1 and count 2, it emits Prog[PC+2] << 8, then
            // Prog[PC+1] with no shift.
            for (; count > -1; count--)
            {
                sb.Append(
                        $"({types}){ProgPattern(startPos + count, isBase)} {arround[count]}");
                // No separator follows index 0, the last byte printed, so the expression ends
                // cleanly before the closing parenthesis.
                if (count > 0)
                    sb.Append(" | ");
            }
            sb.Append(")");
            return sb.ToString();
        }

        /// <summary>
        /// Formats an offset for appending to an index expression. Zero gives nothing, so the
        /// output is "PC" rather than "PC+0". For example, 3 gives "+3" and -2 gives "-2".
        /// </summary>
        private static string GetShift(int shift)
        {
            var s = shift < 0 ? "-" + Math.Abs(shift) : "+" + shift;
            // The zero check runs after the sign choice and replaces the "+0" that the first line
            // produced.
            if (shift == 0)
                s = "";
            return s;
        }

        /// <summary>
        /// The jump target is the unsigned 16-bit value in the two bytes after the opcode, read
        /// little-endian. That matches the ushort written by Jmp, JmpCondition and Call.
        /// </summary>
        public static string GoToPattern(string condition = "")
        {
            // startPos is 1 because the two target bytes start right after the opcode byte.
            var goTo = $"{pc}={GetIntTextCode(1, 2, sushort)}";

            // An unconditional jump only replaces PC. The caller adds the line terminator.
            if (string.IsNullOrEmpty(condition))
                return goTo;
            // For a conditional jump, PC skips the whole 3-byte instruction (opcode plus 2-byte
            // target) when the flag is false. That is why the fall-through is PCPattern(3).
            var sb = new StringBuilder();
            // System.Text.StringBuilder.AppendLine adds only a newline, so the jump line gets its
            // semicolon by hand. The else branch is left open for the caller, as the unconditional
            // form is. Neither branch has braces, so each must stay a single statement.
            sb.AppendLine(IfPattern(condition));
            sb.AppendLine(goTo + ";");
            sb.AppendLine("else");
            sb.Append(PCPattern(3));

            return sb.ToString();
        }

        public static string IfPattern(string condition)
        {
            // Gives only the header, with no terminator and no braces. The statement appended next
            // becomes its body.
            return $"if ({condition})";
        }

        public static string ExitPattern()
        {
            // No semicolon is included. Ret adds it when it appends the line.
            return $"return false";
        }



        /// <summary>
        /// Produces "SetupReg(register, Mem[register] value)". The register index is the operand
        /// byte right after the opcode, so the result is written back into the register it was read
        /// from. The value text must begin with an operator, for example " + 1" or "*Prog[PC+2]".
        /// </summary>
        public static string RegPattern(string value)
        {
            // For example, Inc produces SetupReg(Prog[PC+1],Mem[Prog[PC+1]] + 1). The same
            // register number is read once for the destination and once for the source.
            return $"{setupReg}{ProgPattern(1)},{MemPattern(1)}{value})";
        }

        public static string MemPattern(int shift)
        {
            // The register number is itself a program byte. So MemPattern(2) reads
            // Mem[Prog[PC+2]], the register named by the second operand byte, not register 2.
            return $"{mem}[{ProgPattern(shift)}]";
        }

        /// <summary>
        /// isBase makes the index relative to the address held in register Bp instead of PC. Get
        /// uses this to read data at a runtime offset.
        /// </summary>
        public static string ProgPattern(int shift, bool isBase = false)
        {
            // With isBase the index text becomes Mem[n] plus the shift, where n is the byte value
            // of Reg.Bp. Get relies on this to read Prog at that value through value+3.
            var shiftBase = isBase ? MemPattern(Reg.Bp) : pc;
            return $"{prog}[{shiftBase}{GetShift(shift)}]";
        }

        public static string MemPattern(string value)
        {
            // The value text goes into the index as given. PushRange passes i_tmp here so that the
            // register is chosen at run time.
            return $"{mem}[{value}]";
        }

        /// <summary>
        /// The sum is cast to unsigned int, the same type the jump targets use. A step of 3 from PC
        /// gives PC=(unsigned int)(PC+3).
        /// </summary>
        public static string PCPattern(int shift)
        {
            // Every Code snippet that falls through ends with this. Its shift must equal the size
            // the same case returns for Size, or the interpreter will land inside the next
            // instruction's operands.
            return $"{pc}=(unsigned int)({pc}{GetShift(shift)})";
        }

        public static string MemPattern(Reg reg)
        {
            // The register number comes from the enum at generation time, so the index is a
            // literal such as Mem[0]. MemPattern(int) instead reads it from the program.
            return $"{mem}[{(byte)reg}]";
        }


        /// <summary>
        /// mus holds the operand bytes after the opcode, with the register index first. The
        /// remaining bytes are shown according to their count. One byte is shown as a register
        /// (twoReg) or a hex byte. Two bytes are shown as a ushort and four bytes as an int, read
        /// little-endian by BitConverter on the usual platforms. Any other count is shown byte by
        /// byte.
        /// </summary>
        private static string RegParse(byte[] mus, bool twoReg = false)
        {
            var s = string.Empty;
            if (mus == null)
                return s;
            if (mus.Length == 0)
                return s;
            // Every instruction decoded through RegParse has a register as its first operand byte.
            s = " " + mus[0].ToReg();

            if (mus.Length == 1)
                return s;
            s += " , ";
            // For a Mov with mus {0x02, 0x10, 0x27, 0x00, 0x00}, the length is 5. It shows
            // register 2, then the int 0x00002710, which is 10000.
            if (mus.Length == 2)
                s += twoReg ? mus[1].ToReg() : mus[1].ToHex();
            else if (mus.Length == 3)
            {
                s += BitConverter.ToUInt16(mus,1).ToHex();
            }
            else if (mus.Length == 5)
            {
                s += BitConverter.ToInt32(mus,1).ToHex();
            }
            else
            {
                for (var i = 1; i < mus.Length; i++)
                    s += mus[i].ToHex();
            }
            return s;
        }

        /// <summary>
        /// Unlike RegParse, every byte in mus is a value and none is a register. Lengths 2 and 4
        /// are read as ushort and int from index 0.
        /// </summary>
        private static string ValueParse(byte[] mus)
        {
            var s = string.Empty;
            if (mus == null)
                return s;
            if (mus.Length == 0)
                return s;
            s = " ";
            // A single byte replaces the leading space rather than following it. Longer forms keep
            // the space in front.
            if (mus.Length == 1)
                s= mus[0].ToHex();
            else if (mus.Length == 2)
            {
                // Two bytes match the jump and call targets written by Jmp, JmpCondition and Call,
                // which all use WriteUShort.
                s += BitConverter.ToUInt16(mus, 0).ToHex();
            }
            else if (mus.Length == 4)
            {
                s += BitConverter.ToInt32(mus, 0).ToHex();
            }
            else
            {
                for (var i = 0; i < mus.Length; i++)
                    s += mus[i].ToHex();
            }
            return s;
        }

        /// <summary>
        /// Returns an int for Size and a string for every other type. Hex returns before the
        /// switch, so it works for any byte. Mnemonic and description return from inside the case.
        /// Code builds its lines in s and returns after the switch.
        /// </summary>
        public static object CommandTo(byte command, CommandToStringType type, byte[] mus = null)
        {
            if (type == CommandToStringType.Hex)
                return command.ToHex();
            var s = new StringBuilderEx();

            // Every case has the same shape. Size returns 1 for the opcode plus the operand
            // widths. Code appends statements that end with the PC update. The other types return
            // text through ChoseString, and only they use mus.
            switch (command)
            {
                case _Nop:
                    if (type == CommandToStringType.Size)
                        return 1;
                    if (type == CommandToStringType.Code)
                        s.AppendLine(PCPattern(1));
                    else
                        return ChoseString(type, "Nop", "Пропуск операций");
                    break;
                case _Mov:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 4 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The constant is read from PC+2 through PC+5 and stored whole into the
                        // register named at PC+1.
                        s.AppendLine(
                            $"{setupReg}{ProgPattern(1)},{GetIntTextCode(2, 4, sint)})");
                        s.AppendLine($"{PCPattern(6)}");
                    }
                    else
                        return ChoseString(type, "Mov" + RegParse(mus), "Положить данные в ячейку памяти (byte,int)");
                    break;
                case _Swap:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The first value is saved in i_tmp before it is overwritten. Without the
                        // save, both registers would end up holding the second value.
                        s.AppendLine($"{itmp}={MemPattern(1)}");
                        s.AppendLine(
                            $"{setupReg}{ProgPattern(1)},{MemPattern(2)})");
                        s.AppendLine($"{setupReg}{ProgPattern(2)},{itmp})");
                        s.AppendLine($"{PCPattern(3)}");
                    }
                    else
                        return ChoseString(type, "Swap" + RegParse(mus, true), "Поменять местами 2 ячейки памяти (byte,byte)");
                    break;
                case _MovAddr:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // Copies the register named at PC+2 into the one named at PC+1.
                        // Mov(destReg, sourceReg) writes them in that order.
                        s.AppendLine(
                            $"{setupReg}{ProgPattern(1)},{MemPattern(2)})");
                        s.AppendLine($"{PCPattern(3)}");
                    }
                    else
                        return ChoseString(type, "MovAddr" + RegParse(mus, true), "Переложить данные из одной ячейки в другую (byte,byte)");
                    break;
                case _MovAddr2:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // Masking the pointer keeps the index within 16 registers. For example, a
                        // pointer value of 0x13 reads register 3.
                        s.AppendLine(
                            $"{setupReg}{ProgPattern(1)},{mem}[ 0x0F &{MemPattern(2)}])");
                        s.AppendLine($"{PCPattern(3)}");
                    }
                    else
                        return ChoseString(type, "MovAddr2" + RegParse(mus, true), "Переложить данные из места, куда указывает вторая ячейка в первую (byte,byte)");
                    break;
                case _Push:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The register's content is pushed, not its number.
                        s.AppendLine($"Push({MemPattern(1)})");
                        s.AppendLine($"{PCPattern(2)}");
                    }
                    else
                        return ChoseString(type, "Push" + RegParse(mus, false), "Сохранить значение из памяти в стеке");
                    break;
                case _PushRange:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // Pushes registers in ascending order from the first operand to the
                        // second, so the first operand must not exceed the second. The loop header
                        // has no terminator so that the next line becomes its body.
                        s.AppendLineNoEnd($"for ({itmp} = {ProgPattern(1)}; {itmp} <= {ProgPattern(2)}; {itmp}++)");
                        // i_tmp holds a register number, so Mem[i_tmp] is the value pushed.
                        // Operands 1 and 3 push registers 1, 2 and 3. If the first operand is
                        // larger, nothing is pushed.
                        s.AppendLine($"Push({MemPattern(itmp)})");
                        s.AppendLine($"{PCPattern(3)}");
                    }
                    else
                        return ChoseString(type, $"PushRange({RegParse(mus, true)})", "Сохранить диапазон значений (byte, byte)");
                    break;
                case _Pop:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // Pop() is evaluated as the argument, so the popped value lands in the
                        // register named at PC+1.
                        s.AppendLine($"{setupReg}{ProgPattern(1)}, Pop())");
                        s.AppendLine($"{PCPattern(2)}");
                    }
                    else
                        return ChoseString(type, "Pop(" + RegParse(mus) + ")", "Получить из стэка значение (byte)");
                    break;
                case _PopRange:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // Pops in descending order, so PopRange(high, low) undoes PushRange(low,
                        // high) and each register gets its own value back. The first operand must
                        // not be below the second.
                        s.AppendLineNoEnd($"for ({itmp} = {ProgPattern(1)}; {itmp} >= {ProgPattern(2)}; {itmp}--)");
                        // The cast turns the counter into a register number for SetupReg. Operands
                        // 3 and 1 fill registers 3, 2 and 1, in that order.
                        s.AppendLine($"{setupReg}(unsigned int){itmp}, Pop())");
                        s.AppendLine($"{PCPattern(3)}");
                    }
                    else
                        return ChoseString(type, "PopRange" + RegParse(mus, true), "Получить из стэка диапазон значений значение (byte,byte)");
                    break;
                case _PushAX:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // No operand byte follows, so PC moves by 1 and the register index is
                        // fixed from Reg.Ax.
                        s.AppendLine($"Push({MemPattern(Reg.Ax)})");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "PushAX", "Положить в стэк значение регистра AX");
                    break;
                case _PopAX:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"{setupReg}{(byte)0}, Pop())");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "PopAx", "Забрать из стэка значение в регистр AX");
                    break;
                case _Peek:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // Same two-byte layout as Pop, with Peek() taking the place of Pop().
                        s.AppendLine($"{setupReg}{ProgPattern(1)}, Peek())");
                        s.AppendLine($"{PCPattern(2)}");
                    }
                    else
                        return ChoseString(type, "Peek" + RegParse(mus), "Получить из стэка значение в регистр Reg но приэтом стэк не трогать");
                    break;
                case _Set:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // Stores only one byte, at the program address held in Bp.
                        s.AppendLine($"{prog}[{MemPattern(Reg.Bp)}] = {ProgPattern(1)}");
                        s.AppendLine($"{PCPattern(2)}");
                    }
                    else
                        return ChoseString(type, "Set" + ValueParse(mus), "Записать в память программы значение (byte)");
                    break;
                case _SetAddr:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // Stores the 32-bit register little-endian into four program bytes
                        // starting at Bp. Bp must leave room for Bp+3.
                        s.AppendLine($"{prog}[{MemPattern(Reg.Bp)} + 0] = (char)" + MemPattern(1));
                        // For a register holding 0x11223344, Prog[Bp] gets 0x44, Prog[Bp+1] 0x33,
                        // Prog[Bp+2] 0x22 and Prog[Bp+3] 0x11.
                        s.AppendLine($"{prog}[{MemPattern(Reg.Bp)} + 1] = (char)({MemPattern(1)}>>8)");
                        s.AppendLine($"{prog}[{MemPattern(Reg.Bp)} + 2] = (char)({MemPattern(1)}>>16)");
                        s.AppendLine($"{prog}[{MemPattern(Reg.Bp)} + 3] = (char)({MemPattern(1)}>>24)");
                        // Only the register byte follows the opcode, so PC moves by 2 even though
                        // four program bytes were written.
                        s.AppendLine($"{PCPattern(2)}");
                    }
                    else
                        return ChoseString(type, "SetAddr" + RegParse(mus), "Записать в память программы значение лежащее в указанном регистре (byte)");
                    break;
                case _Get:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // Reads four bytes starting at the address in Bp and writes them to
                        // register 14, which the descriptions call RX.
                        s.AppendLine($"{setupReg}14, {GetIntTextCode(0, 4, sint, true)})");
                        // Get has no operand byte. The offset comes only from Bp, so PC moves by
                        // 1.
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "Get", "Получить из памяти программы значение в RX - смещение лежит в BP");
                    break;
                case _Inc:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"{RegPattern(" + 1")}");
                        s.AppendLine($"{PCPattern(2)}");
                    }
                    else
                        return ChoseString(type, $"Inc{RegParse(mus)}", $"reg++");
                    break;
                case _Dec:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"{RegPattern(" - 1")}");
                        s.AppendLine($"{PCPattern(2)}");
                    }
                    else
                        return ChoseString(type, "Dec" + RegParse(mus), "reg--");
                    break;
                case _AddChar:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The signed char cast makes byte 0xFE add -2 and 0x80 add -128. SubAdd
                        // stores negative steps in this form.
                        s.AppendLine($"{RegPattern($"+({ssbyte}){ProgPattern(2)}")}");
                        s.AppendLine($"{PCPattern(3)}");
                    }
                    else
                        return ChoseString(type, "AddChar" + RegParse(mus), "Reg=Reg+[char]");
                    break;
                case _AddShort:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 2;
                    if (type == CommandToStringType.Code)
                    {
                        // Reads the two bytes at PC+2 and PC+3 as int. Bytes 0xC8 0x00 add 200,
                        // and bytes 0x38 0xFF add -200.
                        s.AppendLine($"{RegPattern($"+{GetIntTextCode(2, 2, sshort)}")}");
                        s.AppendLine($"{PCPattern(4)}");
                    }
                    else
                        return ChoseString(type, "AddChort" + RegParse(mus), "Reg=Reg+[short]");
                    break;
                case _AddInt:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 4;
                    if (type == CommandToStringType.Code)
                    {
                        // Reads four bytes from PC+2 to PC+5. SubAdd uses this for constants
                        // outside the 16-bit range, such as 70000.
                        s.AppendLine($"{RegPattern($"+{GetIntTextCode(2, 4, sint)}")}");
                        s.AppendLine($"{PCPattern(6)}");
                    }
                    else
                        return ChoseString(type, "AddInt" + RegParse(mus), "Reg=Reg+[int]");
                    break;
                case _AddAddr:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"{RegPattern($"+{MemPattern(2)}")}");
                        s.AppendLine($"{PCPattern(3)}");
                    }
                    else
                        return ChoseString(type, "AddAddr" + RegParse(mus, true), "Reg=Reg+Reg1");
                    break;
                case _SubAddr:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The second register is subtracted from the first. Sub(reg, reg1) writes
                        // them in that order.
                        s.AppendLine($"{RegPattern($"-{MemPattern(2)}")}");
                        s.AppendLine($"{PCPattern(3)}");
                    }
                    else
                        return ChoseString(type, "SubAddr" + RegParse(mus, true), "Reg=Reg-Reg1");
                    break;
                case _MulChar:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // Mul(Reg, int) chooses this form for constants from -128 to 127. The byte
                        // is taken as signed.
                        s.AppendLine($"{RegPattern($"*({ssbyte}){ProgPattern(2)}")}");
                        s.AppendLine($"{PCPattern(3)}");
                    }
                    else
                        return ChoseString(type, "MulChar" + RegParse(mus), "Reg=Reg*[char]");
                    break;
                case _MulShort:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 2;
                    if (type == CommandToStringType.Code)
                    {
                        // Mul(Reg, int) chooses this form for constants that fit 16 bits but not
                        // 8.
                        s.AppendLine($"{RegPattern($"*{GetIntTextCode(2, 2, sshort)}")}");
                        s.AppendLine($"{PCPattern(4)}");
                    }
                    else
                        return ChoseString(type, "MulShort" + RegParse(mus), "Reg=Reg*[short]");
                    break;
                case _MulAddr:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"{RegPattern($"*{MemPattern(2)}")}");
                        s.AppendLine($"{PCPattern(3)}");
                    }
                    else
                        return ChoseString(type, "MulAddr" + RegParse(mus, true), "Reg=Reg*Reg1");
                    break;
                case _DivChar:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"{RegPattern($"/({ssbyte}){ProgPattern(2)}")}");
                        s.AppendLine($"{PCPattern(3)}");
                    }
                    else
                        return ChoseString(type, "DivChar" + RegParse(mus), "Reg=Reg/[char]");
                    break;
                case _DivShort:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 2;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"{RegPattern($"/{GetIntTextCode(2, 2, sshort)}")}");
                        s.AppendLine($"{PCPattern(4)}");
                    }
                    else
                        return ChoseString(type, "DivShort" + RegParse(mus), "Reg=Reg/[short]");
                    break;
                case _DivAddr:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"{RegPattern($"/{MemPattern(2)}")}");
                        s.AppendLine($"{PCPattern(3)}");
                    }
                    else
                        return ChoseString(type, "DivAddr" + RegParse(mus, true), "Reg=Reg/Reg1");
                    break;
                case _CmpChar:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // Compare receives the register value and the operand. The flags it sets
                        // are what the jump opcodes that follow test.
                        s.AppendLine(
                            $"{scmp}{MemPattern(1)},{ProgPattern(2)})");
                        s.AppendLine($"{PCPattern(3)}");
                    }
                    else
                        return ChoseString(type, "Cmp" + RegParse(mus), "Сравнить Reg с [char]");
                    break;
                case _CmpShort:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 2;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine(
                            $"{scmp}{MemPattern(1)},{GetIntTextCode(2, 2, sshort)})");
                        s.AppendLine($"{PCPattern(4)}");
                    }
                    else
                        return ChoseString(type, "CmpShort" + RegParse(mus), "Сравнить Reg с [short]");
                    break;
                case _CmpInt:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 4;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine(
                            $"{scmp}{MemPattern(1)},{GetIntTextCode(2, 4, sint)})");
                        s.AppendLine($"{PCPattern(6)}");
                    }
                    else
                        return ChoseString(type, "CmpInt" + RegParse(mus), "Сравнить Reg с [int]");
                    break;
                case _CmpAddr:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine(
                            $"{scmp}{MemPattern(1)},{MemPattern(2)})");
                        s.AppendLine($"{PCPattern(3)}");
                    }
                    else
                        return ChoseString(type, "CmpAddr" + RegParse(mus, true), "Сравнить Reg1 и Reg2");
                    break;
                case _JMP:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 2;
                    if (type == CommandToStringType.Code)
                        s.AppendLine(GoToPattern());
                    else
                        return ChoseString(type, "JMP" + ValueParse(mus), "Безусловный переход на метку (short)");
                    break;
                case _JE:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 2;
                    if (type == CommandToStringType.Code)
                    {
                        // The conditional jumps differ only in the flag variable they pass to
                        // GoToPattern.
                        s.AppendLine(GoToPattern(sfe));
                    }
                    else
                        return ChoseString(type, "JE" + ValueParse(mus), "Перход на метку (short), если равно");
                    break;
                case _JNE:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 2;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine(GoToPattern(sfne));
                    }
                    else
                        return ChoseString(type, "JNE" + ValueParse(mus), "Перход на метку (short), если не равно");
                    break;
                case _JG:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 2;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine(GoToPattern(sfg));
                    }
                    else
                        return ChoseString(type, "JG" + ValueParse(mus), "Перход на метку (short), если больше");
                    break;
                case _JGE:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 2;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine(GoToPattern(sfge));
                    }
                    else
                        return ChoseString(type, "JGE" + ValueParse(mus), "Перход на метку (short), если больше или равно");
                    break;
                case _JL:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 2;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine(GoToPattern(sfl));
                    }
                    else
                        return ChoseString(type, "JL" + ValueParse(mus), "Переход на метку (short), если меньше");
                    break;
                case _JLE:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 2;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine(GoToPattern(sfle));
                    }
                    else
                        return ChoseString(type, "JLE" + ValueParse(mus), "Переход на метку (short), если меньше или равно");
                    break;
                case _Call:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 2;
                    if (type == CommandToStringType.Code)
                    {
                        // The return address skips the 3-byte call, so Ret resumes at the next
                        // instruction.
                        s.AppendLine($"PushCommand((unsigned int)({pc}+ 3))");
                        // The push comes before the jump, so PushCommand still sees the PC of the
                        // call instruction.
                        s.AppendLine(GoToPattern());
                    }
                    else
                        return ChoseString(type, "Call" + ValueParse(mus), "Вызов процедуры (short)");
                    break;
                case _CallAddr:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The return address skips the 2-byte CallAddr. The new PC is taken from
                        // the register whose index follows the opcode.
                        s.AppendLine($"PushCommand((unsigned int)({pc}+ 2))");
                        // The target is the register's value cast to unsigned int. Nothing is
                        // added to it, so the register must hold an absolute program offset.
                        s.AppendLine($"{pc}=(unsigned int)" + MemPattern(1));
                    }

                    else
                        return ChoseString(type, "CallAddr" + RegParse(mus), "Вызов процедуры (дрес процедуры находится по указателю (byte))");
                    break;
                case _Ret:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // With no saved return address, Ret leaves the interpreter step with
                        // false, so a Ret at top level ends the program. The if has no terminator
                        // so that the return becomes its body.
                        s.AppendLineNoEnd(IfPattern("!CanPopCommand()"));
                        s.AppendLine($"{ExitPattern()}");
                        s.AppendLineNoEnd("else ");
                        // PopCommand returns the address Call or CallAddr pushed, which already
                        // points past the call. Execution resumes right after it.
                        s.AppendLine($"{pc}=PopCommand()");
                    }
                    else
                        return ChoseString(type, "Ret", "Возврат из процедуры");
                    break;
                case _Or:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 4;
                    if (type == CommandToStringType.Code)
                    {
                        // The constant is always four bytes, because Or(Reg, int) writes it with
                        // WriteInt.
                        s.AppendLine($"{RegPattern($" | {GetIntTextCode(2, 4, sint)}")}");
                        s.AppendLine($"{PCPattern(6)}");
                    }
                    else
                        return ChoseString(type, "Or" + RegParse(mus), "Reg=Reg or [int]");
                    break;
                case _OrAddr:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"{RegPattern($" | {MemPattern(2)}")}");
                        s.AppendLine($"{PCPattern(3)}");
                    }
                    else
                        return ChoseString(type, "OrAddr" + RegParse(mus, true), "Reg=Reg or Reg1");
                    break;
                case _And:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 4;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"{RegPattern($" & {GetIntTextCode(2, 4, sint)}")}");
                        s.AppendLine($"{PCPattern(6)}");
                    }
                    else
                        return ChoseString(type, "And" + RegParse(mus), "Reg=Reg and [int]");
                    break;
                case _AndAddr:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"{RegPattern($" & {MemPattern(2)}")}");
                        s.AppendLine($"{PCPattern(3)}");
                    }
                    else
                        return ChoseString(type, "AndAddr" + RegParse(mus, true), "Reg=Reg and Reg1");
                    break;
                case _Xor:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 4;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"{RegPattern($" ^ {GetIntTextCode(2, 4, sint)}")}");
                        s.AppendLine($"{PCPattern(6)}");
                    }
                    else
                        return ChoseString(type, "Xor" + RegParse(mus), "Reg=Reg xor [int]");
                    break;
                case _XorAddr:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"{RegPattern($" ^ {MemPattern(2)}")}");
                        s.AppendLine($"{PCPattern(3)}");
                    }
                    else
                        return ChoseString(type, "Xor" + RegParse(mus, true), "Reg=Reg xor reg");
                    break;
                case _Not:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The complement is taken of the register's own value and written back
                        // into the same register.
                        s.AppendLine($"{setupReg}{ProgPattern(1)}, ~{MemPattern(1)})");
                        s.AppendLine($"{PCPattern(2)}");
                    }
                    else
                        return ChoseString(type, "Not" + RegParse(mus), "reg=not(reg)");
                    break;
                case _Shl:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The shift count is the raw byte at PC+2, written by Shl(Reg, byte).
                        s.AppendLine($"{RegPattern($"<<{ProgPattern(2)}")}");
                        s.AppendLine($"{PCPattern(3)}");
                    }
                    else
                        return ChoseString(type, "Shl" + RegParse(mus), "Двоичный сдвиг влево (byte) Reg=Reg shl [byte]");
                    break;
                case _ShlAddr:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The shift count is the value of the register named at PC+2, not a
                        // constant.
                        s.AppendLine($"{RegPattern($"<<{MemPattern(2)}")}");
                        s.AppendLine($"{PCPattern(3)}");
                    }
                    else
                        return ChoseString(type, "ShlAddr" + RegParse(mus, true), "Двоичный сдвиг влево (byte) Reg=Reg shl Reg2");
                    break;
                case _Shr:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"{RegPattern($">>{ProgPattern(2)}")}");
                        s.AppendLine($"{PCPattern(3)}");
                    }
                    else
                        return ChoseString(type, "Shr" + RegParse(mus), "Двоичный сдвиг вправо (byte) Reg=Reg shr [byte]");
                    break;
                case _ShrAddr:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"{RegPattern($">>{MemPattern(2)}")}");
                        s.AppendLine($"{PCPattern(3)}");
                    }
                    else
                        return ChoseString(type, "ShrAddr" + RegParse(mus, true), "Двоичный сдвиг вправо (byte) Reg=Reg shr Reg1");
                    break;
                case _GetFreeVial:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The free vial number goes to register 14. Per the description, 0 means
                        // no free vial.
                        s.AppendLine($"{setupReg}14, GetFreeVial())");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "GetFreeVial", "Получить номер свободной виалы в термостате RX=[номер свободной виалы], 0-ое значение означает что виал свободных нет ");
                    break;
                case _GetCountFreeVial:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // Like GetFreeVial, this takes no operand and puts its result in register
                        // 14, overwriting what was there.
                        s.AppendLine($"{setupReg}14, GetCountFreeVial())");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "GetCountFreeVial", "Получить количество свободных термостатируемых виал RX = [количество]");
                    break;
                case _GetCountThermoVial:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"{setupReg}14, GetCountThermoVial())");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "GetCountThermoVial", "Получить общее количество термостатируемых виал RX = [количество]");
                    break;
                case _SetFreeVial:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The vial number is read from AX. SetFreeVial() writes only the opcode,
                        // so AX must be loaded first.
                        s.AppendLine($"SetFreeVial({MemPattern(Reg.Ax)})");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "SetFreeVial", "Снять флаг [занято] с термостатируемой виалы AX = [номер термостатируемой виалы]");
                    break;
                case _StartTimer:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The timer number is the byte after the opcode and the duration comes
                        // from AX. StartTimer(byte) writes that byte but leaves AX to the caller.
                        s.AppendLine($"StartTimer({ProgPattern(1)},{MemPattern(Reg.Ax)})");
                        s.AppendLine($"{PCPattern(2)}");
                    }
                    else
                        return ChoseString(type, "StartTimer" + ValueParse(mus), "Запустить таймер AX =время таймера ");
                    break;
                case _StartTimerAdrr:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The timer number comes from the low byte of BX through the char cast,
                        // and the time comes from AX.
                        s.AppendLine($"StartTimer((char){MemPattern(Reg.Bx)},{MemPattern(Reg.Ax)})");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "StartTimer", "Запустить таймер BX=порядковый номер таймера AX=время таймера");
                    break;
                case _GetTimer:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The timer number is the operand byte, and the timer value goes to
                        // register 14.
                        s.AppendLine($"{setupReg}14, GetTimer({ProgPattern(1)}))");
                        s.AppendLine($"{PCPattern(2)}");
                    }
                    else
                        return ChoseString(type, "GetTimer" + ValueParse(mus), "Получить значение таймера (byte) в RX");
                    break;
                case _GetTimerAddr:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The timer number comes from the low byte of BX, as in StartTimerAdrr, so
                        // only values 0 to 255 select a timer.
                        s.AppendLine($"{setupReg}14, GetTimer((char){MemPattern(Reg.Bx)}))");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "GetTimer" + ValueParse(mus), "Получить значение таймера [BX] в RX");
                    break;
                case _StartTimerEx:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // Both arguments come from AX and BX as they are, so both registers must
                        // be set before the opcode runs.
                        s.AppendLine($"StartTimerEx({MemPattern(Reg.Ax)},{MemPattern(Reg.Bx)})");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "StartTimerEx", "Запустить расширенный таймер");
                    break;
                case _GetTimerEx:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"{setupReg}14, GetTimerEx())");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "GetTimerEx", "Получить данные с готового таймера");
                    break;
                case _GetCountTimerEx:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"{setupReg}14, GetCountTimerEx())");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "GetCountTimerEx", "Получить количество запущенных расширенных таймеров");
                    break;
                case _Sleep:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // Sleep(int) loads AX itself before this opcode. Sleep() uses whatever AX
                        // already holds.
                        s.AppendLine($"Sleep({MemPattern(Reg.Ax)})");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "Sleep", "Ждать AX = [время]");
                    break;
                case _MovVialToIncubator:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // AX carries two byte-sized arguments in its low 16 bits, the high byte
                        // first. For example, AX = 0x0305 calls MovVialToIncubator(3, 5).
                        s.AppendLine($"MovVialToIncubator((char) (0xFF&({MemPattern(Reg.Ax)}>>8)),(char)({MemPattern(Reg.Ax)}&0xFF))");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "MovVialToIncubator", "Перенести виалу в термостат");
                    break;
                case _MovIncubatorToVial:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The argument order is the reverse of MovVialToIncubator: low byte first.
                        // For example, AX = 0x0305 calls MovIncubatorToVial(5, 3).
                        s.AppendLine($"MovIncubatorToVial((char)(0xFF&{MemPattern(Reg.Ax)}),(char)(({MemPattern(Reg.Ax)}>>8)&0xFF))");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "MovIncubatorToVial", "Вернуть виалу из термостата на место");
                    break;
                case _MovVialPos:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The single argument is AX as it is. No masking or splitting is applied.
                        s.AppendLine($"MovVialPos({MemPattern(Reg.Ax)})");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "MovVialPos", "Двигаться в позицию в лотке виал AX = [номер виалы]");
                    break;
                case _MovIncubatorPos:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"MovIncubatorPos({MemPattern(Reg.Ax)})");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "MovIncubatorPos", "Двигаться в позицию в термостате виал AX = [номер термостатируемой виалы]");
                    break;
                case _MovEvaporatorPos:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"MovEvaporatorPos({MemPattern(Reg.Ax)})");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "MovEvaporatorPos", "Двигаться в позицию испарителя виал AX = [номер испарителя]");
                    break;
                case _MovCarret:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // AX and BX are passed whole. Per the description, a negative AX moves the
                        // carriage up.
                        s.AppendLine($"MovCarret({MemPattern(Reg.Ax)},{MemPattern(Reg.Bx)})");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "MovCarret", "Двигать каретку виал AX = [глубина погружения в шагах], если меньше 0 - то двигаться вверх, BX = частота");
                    break;
                case _MovPiston:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"MovPiston({MemPattern(Reg.Ax)},{MemPattern(Reg.Bx)})");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "MovPiston", "Двигать поршень AX = [шаги], если меньше 0 - то в позицию для промывки сверху,BX = частота");
                    break;
                case _Valve:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"Valve({MemPattern(Reg.Ax)})");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "Valve", "Клапан AX>0 открыть AX<=0 закрыть");
                    break;
                case _Shaker:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // AX is split into two 16-bit halves: the upper half is the run interval
                        // and the lower half is the idle interval. For example, AX = 0x00640032
                        // passes 100 and 50.
                        s.AppendLine($"Shaker(({MemPattern(Reg.Ax)}>>16)&0xFFFF,{MemPattern(Reg.Ax)}&0xFFFF,{MemPattern(Reg.Bx)})");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "Shaker", "Шэйкер AX = [2 байта интервал работы][2байта инетрвал простоя],BX = скорость 0-выключен 1-медленно 2 и больше быстро");
                    break;
                // The thermostat number is the byte after the opcode and the temperature comes
                // from AX. SetTempAddr takes the number from BX instead.
                case _SetTemp:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"SetTemp({ProgPattern(1)},{MemPattern(Reg.Ax)})");
                        s.AppendLine($"{PCPattern(2)}");
                    }
                    else
                        return ChoseString(type, "SetTemp" + ValueParse(mus), "Установить температуру [byte]-порядковый номер термостата, AX =температура ");
                    break;
                case _SetTempAddr:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The thermostat number comes from BX through the char cast, so only its
                        // low byte counts.
                        s.AppendLine($"SetTemp((char){MemPattern(Reg.Bx)},{MemPattern(Reg.Ax)})");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "SetTempAddr", "Установить температуру BX=номер термостата, AX = значние температуры");
                    break;
                case _GetTemp:
                    if (type == CommandToStringType.Size)
                        return 0 + 1 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The thermostat number is the operand byte, and the reading goes to
                        // register 14.
                        s.AppendLine($"{setupReg}14, GetTemp({ProgPattern(1)}))");
                        s.AppendLine($"{PCPattern(2)}");
                    }
                    else
                        return ChoseString(type, "GetTemp" + ValueParse(mus), "Получить значение температуры [byte] - номер термостата в RX");
                    break;
                case _GetTempAddr:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"{setupReg}14, GetTemp((char){MemPattern(Reg.Bx)}))");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "GetTempAddr", "Получить значние температуры BX=номер термостата");
                    break;
                case _MovVialLoadPos:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"MovVialLoadPos({MemPattern(Reg.Ax)})");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "MovVialLoadPos", "Двигаться в позицию загрузки виалы AX = [номер виалы]");
                    break;
                case _CheckVialPos:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // Same one-byte layout as MovVialLoadPos, with AX as the only argument.
                        s.AppendLine($"CheckVialPos({MemPattern(Reg.Ax)})");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "CheckVialPos", "Проверить доступность позиции виалы AX = [номер виалы]");
                    break;
                case _StartAnalys:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // AX and BX are passed whole to StartAnalys. Neither is split.
                        s.AppendLine($"StartAnalys({MemPattern(Reg.Ax)},{MemPattern(Reg.Bx)})");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "StartAnalys", "Старт анализа в хроматографе AX=канал старта BX = время анализа");
                    break;
                case _StopAnalys:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        s.AppendLine($"StopAnalys({MemPattern(Reg.Ax)})");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "StopAnalys", "Стоп анализа");
                    break;
                case _SendToPlugin:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The generated call takes no arguments. SendToPlugin() in this class
                        // loads Bp just before the opcode.
                        s.AppendLine($"SendToPlugin()");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "SendToPlugin", "Отослать все регистры AX-BP - плагину");
                    break;
                case _MoveNeedle:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // AX packs the needle number in the top byte, a 16-bit position in the
                        // middle two bytes, and the speed in the low byte. For example, AX =
                        // 0x0101F40A gives needle 1, position 500, speed 10.
                        s.AppendLine($"MoveNeedle(({MemPattern(Reg.Ax)}>>24)&0xFF, ({MemPattern(Reg.Ax)}>>8)&0xFFFF,{MemPattern(Reg.Ax)}&0xFF)");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "MoveNeedle", "Двигать иглу AX = [1 байт номер иглы][2 байта позиция][1 байт скорость]");
                    break;
                case _MoveNeedleSync:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // Each register packs a 16-bit position above an 8-bit speed, and the top
                        // byte is ignored. For example, AX = 0x0001F40A gives position 500, speed
                        // 10.
                        s.AppendLine($"MoveNeedleSync(({MemPattern(Reg.Ax)}>>8)&0xFFFF,{MemPattern(Reg.Ax)}&0xFF, ({MemPattern(Reg.Bx)}>>8)&0xFFFF,{MemPattern(Reg.Bx)}&0xFF)");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "MoveNeedleSync", "Двигать иглы синхронно AX = [2 байта позиция][1 байт скорость], BX = [2 байта позиция][1 байт скорость]");
                    break;
                case _Reset:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // Reset takes no arguments, and PC still moves on by 1 afterwards.
                        s.AppendLine($"Reset()");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "Reset", "Сбросить состояние дозатора в 0");
                    break;
                case _setState:
                    if (type == CommandToStringType.Size)
                        return 0 + 1;
                    if (type == CommandToStringType.Code)
                    {
                        // The state is read from AX. SetState(int) loads AX in the instruction
                        // just before this opcode.
                        s.AppendLine($"SetState({MemPattern(Reg.Ax)})");
                        s.AppendLine($"{PCPattern(1)}");
                    }
                    else
                        return ChoseString(type, "SetState", "Установить состояние дозатора AX = состояние дозатора");
                    break;

            }
            // For an opcode with no case, Code gives an empty string, and every other type (Size
            // included) gives the "unknown command" text.
            if (type == CommandToStringType.Code)
                return s.ToString();
            return "Неизвестная команда " + command.ToHex();
        }


        /// <summary>
        /// The stream is written from its current position and is never closed here. Jump targets
        /// and the Bp value in SendToPlugin are taken from that position.
        /// </summary>
        public CommandBuilder(Stream stream)
        {
            // Only the reference is kept. The builder never seeks, so each write advances the
            // stream position.
            _stream = stream;
        }

        /// <summary>
        /// Validates the opcode before writing it, so a rejected command leaves the stream
        /// unchanged.
        /// </summary>
        private void WriteCommand(byte command)
        {
            // Contains is a linear search of AllCommands, repeated for every opcode written.
            if (!AllCommands.Contains(command))
                throw new Exception("В общем списке отсутсвует команда");
            _stream.WriteByte(command);
        }

        public void Nop()
        {
            WriteCommand(_Nop);
        }

        /// <summary>
        /// Always emits the 6-byte form (opcode, register, 4-byte int), even for small values.
        /// </summary>
        public void Mov(Reg reg, int value)
        {
            // The layout matches what CommandTo reads: register at PC+1 and value at PC+2 through
            // PC+5.
            WriteCommand(_Mov);
            _stream.WriteByte((byte)reg);
            // The generated code reads these four bytes low byte first, so WriteInt has to emit
            // them in that order.
            _stream.WriteInt(value);
        }

        public void Mov(Reg destReg, Reg sourceReg)
        {
            // Destination comes first and source second. The generated code copies the register
            // named at PC+2 into the one named at PC+1.
            WriteCommand(_MovAddr);
            _stream.WriteByte((byte)destReg);
            _stream.WriteByte((byte)sourceReg);
        }

        /// <summary>
        /// The second register holds a register index. The generated code masks it with 0x0F, so
        /// only registers 0 to 15 can be reached through it.
        /// </summary>
        public void Mov2(Reg destReg, Reg sourceRegPointer)
        {
            WriteCommand(_MovAddr2);
            _stream.WriteByte((byte)destReg);
            _stream.WriteByte((byte)sourceRegPointer);
        }

        public void Peek(Reg reg)
        {
            WriteCommand(_Peek);
            _stream.WriteByte((byte)reg);
        }

        /// <summary>
        /// AX has a 1-byte opcode with no operand. Every other register takes the 2-byte form.
        /// </summary>
        public void Push(Reg reg)
        {
            if (reg == Reg.Ax)
            {
                WriteCommand(_PushAX);
            }
            else
            {
                WriteCommand(_Push);
                _stream.WriteByte((byte)reg);
            }
        }
        /// <summary>
        /// As with Push, AX gets the operand-less opcode. Generated code for PopAX writes register
        /// 0, so AX must stay register 0.
        /// </summary>
        public void Pop(Reg reg)
        {
            if (reg == Reg.Ax)
            {
                WriteCommand(_PopAX);
            }
            else
            {
                WriteCommand(_Pop);
                _stream.WriteByte((byte)reg);
            }
        }

        public void Swap(Reg reg1, Reg reg2)
        {
            // Swapping is symmetric, so the order of the two registers does not change the result.
            WriteCommand(_Swap);
            _stream.WriteByte((byte)reg1);
            _stream.WriteByte((byte)reg2);
        }

        /// <summary>
        /// The offset must be loaded into Bp beforehand. The result goes to register 14.
        /// </summary>
        public void Get()
        {
            WriteCommand(_Get);
        }

        public void Set(byte value)
        {
            // The byte is stored at Prog[Bp] when the instruction runs, so Bp must be loaded
            // beforehand, for example with Mov(Reg.Bp, offset).
            WriteCommand(_Set);
            _stream.WriteByte(value);
        }

        public void Set(Reg reg)
        {
            // When the instruction runs, the register's four bytes are stored at Prog[Bp] through
            // Prog[Bp+3]. Bp must be loaded beforehand.
            WriteCommand(_SetAddr);
            _stream.WriteByte((byte)reg);
        }

        /// <summary>
        /// Subtraction by a constant is encoded as addition of the negated value. No separate
        /// subtract-constant opcode is used.
        /// </summary>
        public void Sub(Reg reg, int value)
        {
            // For example, Sub(reg, 1) becomes Dec, and Sub(reg, 200) becomes AddShort with -200.
            SubAdd(reg, -value);
        }

        public void Add(Reg reg, int value)
        {
            SubAdd(reg, value);
        }

        public void Sub(Reg reg, Reg reg1)
        {
            WriteCommand(_SubAddr);
            _stream.WriteByte((byte)reg);
            _stream.WriteByte((byte)reg1);
        }

        public void Add(Reg reg, Reg reg1)
        {
            WriteCommand(_AddAddr);
            _stream.WriteByte((byte)reg);
            _stream.WriteByte((byte)reg1);
        }

        /// <summary>
        /// Picks the shortest encoding for the constant. ±1 becomes Inc/Dec (2 bytes). -128..127
        /// becomes AddChar (3 bytes). -32768..32767 becomes AddShort (4 bytes). Anything else
        /// becomes AddInt (6 bytes). For example, 200 gives AddShort and 70000 gives AddInt.
        /// </summary>
        private void SubAdd(Reg reg, int value)
        {
            switch (value)
            {
                case 1:
                    WriteCommand(_Inc);
                    _stream.WriteByte((byte)reg);
                    break;
                case -1:
                    WriteCommand(_Dec);
                    _stream.WriteByte((byte)reg);
                    break;
                default:
                    // The comparison is true only when the value fits a signed byte. The AddChar
                    // code casts the operand to signed char, so negative steps are encoded
                    // correctly.
                    if (value == (sbyte)value)
                    {
                        WriteCommand(_AddChar);
                        _stream.WriteByte((byte)reg);
                        _stream.WriteSByte((sbyte)value);
                    }
                    else if (value == (short)value)
                    {
                        // Reached for values that fit 16 bits but not 8, such as 200 or -200. The
                        // result is 4 bytes.
                        WriteCommand(_AddShort);
                        _stream.WriteByte((byte)reg);
                        _stream.WriteShort((short)value);
                    }
                    else
                    {
                        // Everything else, such as 70000, takes the full 4-byte operand, 6 bytes
                        // in all.
                        WriteCommand(_AddInt);
                        _stream.WriteByte((byte)reg);
                        _stream.WriteInt(value);
                    }
                    break;
            }
        }

        public void Mul(Reg reg, Reg reg1)
        {
            WriteCommand(_MulAddr);
            _stream.WriteByte((byte)reg);
            _stream.WriteByte((byte)reg1);
        }

        /// <summary>
        /// The operand width is chosen as in SubAdd, but with no Inc/Dec shortcut. A value wider
        /// than 16 bits goes through a temporary register that is saved on the stack.
        /// </summary>
        public void Mul(Reg reg, int value)
        {
            if (value == (sbyte)value)
            {
                WriteCommand(_MulChar);
                _stream.WriteByte((byte)reg);
                _stream.WriteSByte((sbyte)value);
            }
            else if (value == (short)value)
            {
                WriteCommand(_MulShort);
                _stream.WriteByte((byte)reg);
                _stream.WriteShort((short)value);
            }
            else
            {
                // The temporary must differ from reg, or Mov would overwrite the value being
                // multiplied. That is why Bx is used when reg is Ax, and Ax otherwise.
                var tmp = reg == Reg.Ax ? Reg.Bx : Reg.Ax;
                // Emits four instructions. For reg Bx and 70000 they are PushAX, Mov Ax 70000,
                // MulAddr Bx Ax and PopAX, which is 1 + 6 + 3 + 1 = 11 bytes.
                Push(tmp);
                Mov(tmp, value);
                Mul(reg, tmp);
                // Popping restores the temporary's old value, so reg is the only register that
                // ends up changed.
                Pop(tmp);
            }
        }

        public void Div(Reg reg, Reg reg1)
        {
            WriteCommand(_DivAddr);
            _stream.WriteByte((byte)reg);
            _stream.WriteByte((byte)reg1);
        }

        public void Div(Reg reg, int value)
        {
            if (value == (sbyte)value)
            {
                WriteCommand(_DivChar);
                _stream.WriteByte((byte)reg);
                _stream.WriteSByte((sbyte)value);
            }
            else if (value == (short)value)
            {
                WriteCommand(_DivShort);
                _stream.WriteByte((byte)reg);
                _stream.WriteShort((short)value);
            }
            else
            {
                // Same temporary scheme as Mul. The divisor is loaded into tmp, reg is divided by
                // it, and tmp is then restored from the stack.
                var tmp = reg == Reg.Ax ? Reg.Bx : Reg.Ax;
                Push(tmp);
                Mov(tmp, value);
                Div(reg, tmp);
                Pop(tmp);
            }
        }

        /// <summary>
        /// Always uses the 4-byte compare, whatever the size of the value.
        /// </summary>
        public void Cmp(Reg reg, int value)
        {
            // The result is always 6 bytes: opcode, register and a 4-byte constant read by the
            // CmpInt code.
            WriteCommand(_CmpInt);
            _stream.WriteByte((byte)reg);
            _stream.WriteInt(value);
        }

        public void Cmp(Reg reg1, Reg reg2)
        {
            WriteCommand(_CmpAddr);
            _stream.WriteByte((byte)reg1);
            _stream.WriteByte((byte)reg2);
        }

        public void Shl(Reg reg, byte value)
        {
            WriteCommand(_Shl);
            _stream.WriteByte((byte)reg);
            _stream.WriteByte(value);
        }
        public void Shl(Reg reg, Reg reg1)
        {
            WriteCommand(_ShlAddr);
            _stream.WriteByte((byte)reg);
            _stream.WriteByte((byte)reg1);
        }
        public void Shr(Reg reg, byte value)
        {
            WriteCommand(_Shr);
            _stream.WriteByte((byte)reg);
            _stream.WriteByte(value);
        }
        public void Shr(Reg reg, Reg reg1)
        {
            WriteCommand(_ShrAddr);
            _stream.WriteByte((byte)reg);
            _stream.WriteByte((byte)reg1);
        }

        public void And(Reg reg, int value)
        {
            // Logic constants always take four bytes. Unlike Add, Mul and Div, no shorter form is
            // chosen.
            WriteCommand(_And);
            _stream.WriteByte((byte)reg);
            _stream.WriteInt(value);
        }

        public void And(Reg reg, Reg reg1)
        {
            WriteCommand(_AndAddr);
            _stream.WriteByte((byte)reg);
            _stream.WriteByte((byte)reg1);
        }

        public void Or(Reg reg, int value)
        {
            WriteCommand(_Or);
            _stream.WriteByte((byte)reg);
            _stream.WriteInt(value);
        }

        public void Or(Reg reg, Reg reg1)
        {
            WriteCommand(_OrAddr);
            _stream.WriteByte((byte)reg);
            _stream.WriteByte((byte)reg1);
        }

        public void Xor(Reg reg, int value)
        {
            WriteCommand(_Xor);
            _stream.WriteByte((byte)reg);
            _stream.WriteInt(value);
        }

        public void Xor(Reg reg, Reg reg1)
        {
            WriteCommand(_XorAddr);
            _stream.WriteByte((byte)reg);
            _stream.WriteByte((byte)reg1);
        }

        public void Not(Reg reg)
        {
            WriteCommand(_Not);
            _stream.WriteByte((byte)reg);
        }

        /// <summary>
        /// position is a byte offset from the start of the program, read back by the interpreter as
        /// unsigned 16-bit.
        /// </summary>
        public void Jmp(ushort position)
        {
            // Three bytes: the opcode and the target. The target is read back as Prog[PC+2] << 8 |
            // Prog[PC+1].
            WriteCommand(_JMP);
            _stream.WriteUShort(position);
        }

        /// <summary>
        /// The enum value is written as the opcode itself, so it must equal one of 0x31 to 0x36.
        /// </summary>
        public void JmpCondition(JmpEnum jmp, ushort position)
        {
            WriteCommand((byte)jmp);
            _stream.WriteUShort(position);
        }

        public void Call(ushort position)
        {
            // Three bytes, which matches the PC+3 return address the generated Call code pushes.
            WriteCommand(_Call);
            _stream.WriteUShort(position);
        }

        public void Call(Reg reg)
        {
            // Two bytes, which matches the PC+2 return address. The register must already hold the
            // absolute target offset.
            WriteCommand(_CallAddr);
            _stream.WriteByte((byte)reg);
        }

        public void Ret()
        {
            WriteCommand(_Ret);
        }

        public void GetFreeVial()
        {
            WriteCommand(_GetFreeVial);
        }

        public void GetCountFreeVial()
        {
            WriteCommand(_GetCountFreeVial);
        }

        public void GetCountThermoVial()
        {
            WriteCommand(_GetCountThermoVial);
        }

        public void SetFreeVial()
        {
            WriteCommand(_SetFreeVial);
        }

        public void StartTimerEx()
        {
            WriteCommand(_StartTimerEx);
        }

        public void GetTimerEx()
        {
            WriteCommand(_GetTimerEx);
        }

        public void GetCountTimerEx()
        {
            WriteCommand(_GetCountTimerEx);
        }

        public void StartTimer(byte value)
        {
            // The timer number is the operand byte. AX must already hold the duration.
            WriteCommand(_StartTimer);
            _stream.WriteByte(value);
        }

        public void StartTimer()
        {
            // Timer number from BX and time from AX, both set beforehand.
            WriteCommand(_StartTimerAdrr);
        }

        public void GetTimer(byte value)
        {
            WriteCommand(_GetTimer);
            _stream.WriteByte(value);
        }

        public void GetTimer()
        {
            WriteCommand(_GetTimerAddr);
        }

        public void Sleep()
        {
            WriteCommand(_Sleep);
        }

        /// <summary>
        /// The wait time is loaded into AX first, because the Sleep opcode reads only AX. Note that
        /// this overwrites AX.
        /// </summary>
        public void Sleep(int time)
        {
            Mov(Reg.Ax, time);
            WriteCommand(_Sleep);
        }

        public void MovVialToIncubator()
        {
            // AX must already hold both byte arguments, the high byte first. For example,
            // Mov(Reg.Ax, 0x0305) passes 3 and 5.
            WriteCommand(_MovVialToIncubator);
        }

        public void MovIncubatorToVial()
        {
            WriteCommand(_MovIncubatorToVial);
        }

        public void MovVialPos()
        {
            WriteCommand(_MovVialPos);
        }

        public void MovIncubatorPos()
        {
            WriteCommand(_MovIncubatorPos);
        }

        public void MovEvaporatorPos()
        {
            WriteCommand(_MovEvaporatorPos);
        }

        public void MovCarret()
        {
            WriteCommand(_MovCarret);
        }

        public void MovPiston()
        {
            WriteCommand(_MovPiston);
        }

        public void Valve()
        {
            WriteCommand(_Valve);
        }

        public void Shaker()
        {
            // AX and BX must be loaded first. For example, Mov(Reg.Ax, 0x00640032) gives a run
            // interval of 100 and an idle interval of 50.
            WriteCommand(_Shaker);
        }

        public void GetTemp(byte value)
        {
            WriteCommand(_GetTemp);
            _stream.WriteByte(value);
        }

        public void GetTemp()
        {
            WriteCommand(_GetTempAddr);
        }

        public void SetTemp(byte value)
        {
            // The thermostat number is the operand byte. AX must already hold the temperature.
            WriteCommand(_SetTemp);
            _stream.WriteByte(value);
        }

        public void SetTemp()
        {
            WriteCommand(_SetTempAddr);
        }

        public void StartAnalys()
        {
            WriteCommand(_StartAnalys);
        }

        public void StopAnalys()
        {
            WriteCommand(_StopAnalys);
        }

        /// <summary>
        /// Bp is loaded with the stream position before the Mov is written, so it points at the
        /// start of that Mov instruction. The ushort cast wraps positions above 65535.
        /// </summary>
        public void SendToPlugin()
        {
            Mov(Reg.Bp, (ushort)_stream.Position);
            // Mov is six bytes, so the SendToPlugin opcode sits six bytes after the value in Bp.
            // At position 100, Bp is 100 and the opcode is written at 106.
            WriteCommand(_SendToPlugin);
        }

        public void MoveVialLoadPos()
        {
            WriteCommand(_MovVialLoadPos);
        }

        public void CheckVialPosition()
        {
            WriteCommand(_CheckVialPos);
        }

        public void MoveNeedle()
        {
            // AX must be packed beforehand. For example, Mov(Reg.Ax, 0x02006405) gives needle 2,
            // position 100 and speed 5.
            WriteCommand(_MoveNeedle);
        }

        public void MoveNeedleSync()
        {
            // AX and BX must both be loaded first. The generated code ignores their top bytes.
            WriteCommand(_MoveNeedleSync);
        }

        public void Reset()
        {
            // One byte with no operand. Registers are left as they are in the stream.
            WriteCommand(_Reset);
        }

        /// <summary>
        /// Loads AX with the state, because SetState reads AX. Note that this overwrites AX.
        /// </summary>
        public void SetState(int state)
        {
            Mov(Reg.Ax, state);
            WriteCommand(_setState);
        }
    }

}
