using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    public enum CommandToStringType
    {
        Mnemonic,
        Comment,
        Hex,
        Code,
        Size
    }

    public enum Procedure
    {
        Unknown, // Не обнаружена
        GetVialInfo, // Получение инфо о пробирке
        MovIncubatorToVial, // Перемещение пробирки в виал
        MovIncubatorToEvaporator, // Перемещене пробирки в испаритель
        MovVialToEveporator, // Перемещение пробирки из виала в испаритель
        MovVialToIncubator, // Перемещение пробирки из виала в инкубатор
        ShiftTimer, // Смещение таймеров
        Main, // Основная процедура
    }

    /// <summary>
    /// Conditional jumps test the value in AX; the low three bits of each code pick the comparison.
    /// </summary>
    public enum JmpEnum
    {
        //Прямые переходы по значениям регистра AX
        JE = 0x31,      // bin(00110 001) rrr = 001 (t = 01) 
        JNE = 0x32,     // bin(00110 010) rrr = 010 (t = 01) 
        JG = 0x33,      // bin(00110 011) rrr = 011 (t = 01) 
        JGE = 0x34,     // bin(00110 100) rrr = 100 (t = 01)
        JL = 0x35,      // bin(00110 101) rrr = 101 (t = 01) 
        JLE = 0x36,     // bin(00110 110) rrr = 110 (t = 01)
    }

    /// <summary>
    /// Counts of bytes as a selector, from none up to all.
    /// </summary>
    public enum Undefined
    {
        None = 0,
        OneByte,
        TwoByte,
        ThreeByte,
        All
    }
}
