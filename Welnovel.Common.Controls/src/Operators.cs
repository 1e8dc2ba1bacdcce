/*
 * Operator and function codes with explicit numbers. Declaration order differs from numeric order.
 * The codes are not contiguous: 27–33, 37 and 38 are unassigned.
 */
namespace Welnovel.Controls.Common
{
    public enum Operators
    {
        Plus = 21,
        Minus = 22,
        Mult = 23,
        Div = 24,
        Power = 25,
        PointComma = 26,
        Sin = 1,
        Cos = 2,
        Tg = 3,
        Ctg = 4,
        Sec = 5,
        Cosec = 6,
        Sinh = 7,
        Cosh = 8,
        Tgh = 9,
        Ctgh = 10,
        Ln = 11,
        Log = 12,
        Arcsin = 13,
        Arccos = 14,
        Arctg = 15,
        Arcctg = 16,
        Arcsinh = 17,
        Arccosh = 18,
        Arctgh = 19,
        Random = 20,
        Abs = 34,
        Sign = 35,
        Min = 36, //минимум
        Max = 39, //максимум
    }
}
