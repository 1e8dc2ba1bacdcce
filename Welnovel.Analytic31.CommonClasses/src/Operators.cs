/*
 * Numbers arithmetic and comparison operators and math functions, keeping each kind in its own
 * range of values.
 */
namespace Welnovel.Analytic31.CommonClasses
{
    public enum Operators
    {
        /// <summary>
        /// Plus through NoEq take 21 to 32, just above the functions Sin=1 through Random=20.
        /// </summary>
        Plus = 21,
        Minus,
        Mult,
        Div,
        Power,
        PointComma,
        Small,
        SmallOrEq,
        Big,
        BigOrEq,
        Eq,
        NoEq,
        Sin = 1,
        Cos,
        Tg,
        Ctg,
        Sec,
        Cosec,
        Sinh,
        Cosh,
        Tgh,
        Ctgh,
        Ln,
        Log,
        Arcsin,
        Arccos,
        Arctg,
        Arcctg,
        Arcsinh,
        Arccosh,
        Arctgh,
        Random,
        /// <summary>
        /// Abs is 34, Sign 35, Min 36 and Max 39, so 33, 37 and 38 name nothing.
        /// </summary>
        Abs = 34,
        Sign,
        Min,
        Max = 39
    }
}
