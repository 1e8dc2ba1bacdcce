/*
 * Defines the symbolic values the compiler works with: procedure identifiers, sixteen registers
 * numbered 0 to 15, the forms CommandBuilder.CommandTo can return for a command, and the byte
 * values of conditional jumps.
 */
namespace Welnovel.Periphery.Compilers
{
  public enum Procedure : int
  {
    Unknown = 0,
    GetVialInfo = 1,
    MovIncubatorToVial = 2,
    MovIncubatorToEvaporator = 3,
    MovVialToEveporator = 4,
    MovVialToIncubator = 5,
    ShiftTimer = 6,
    Main = 7
  }

  public enum Reg : int
  {
    Ax = 0,
    Bx = 1,
    Dx = 2,
    Cx = 3,
    Ex = 4,
    R1 = 5,
    R2 = 6,
    R3 = 7,
    R4 = 8,
    R5 = 9,
    R6 = 10,
    R7 = 11,
    R8 = 12,
    R9 = 13,
    Rx = 14,
    Bp = 15
  }

  public enum CommandToStringType : int
  {
    Mnemonic = 0,
    Comment = 1,
    Hex = 2,
    Code = 3,
    Size = 4
  }

  public enum JmpEnum : int
  {
    JE = 0x31,
    JNE = 0x32,
    JG = 0x33,
    JGE = 0x34,
    JL = 0x35,
    JLE = 0x36
  }
}
