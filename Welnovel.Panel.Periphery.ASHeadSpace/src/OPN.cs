/*
 * Parses and evaluates text formulas built from the variables x, y and z, the constants pi and e,
 * numeric literals, coefficient symbols and named functions. Calc first runs PrepareAndCheckError,
 * which strips spaces, validates the text and rewrites each function name into a one-character
 * code. It then runs Raspoz, which turns the infix text into a postfix string in which every
 * number ends in a comma, and finally evaluates that postfix string on a StackOpn<double>. While
 * evaluating, Calc records every step as an integer-coded ActionElement in _actions, and
 * CalcMachine replays that list on a plain array for new x, y and z without parsing again, so
 * CalcMachine needs an earlier Calc. LastError and _actions are instance state that Calc
 * overwrites. OpnStatic wraps one shared OPN and supplies the string helpers the parser uses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Welnovel.Controls.Common.Properties;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    /// <summary>
    /// Прямая обратная польская нотация
    /// </summary>
    public class OPN
    {
        /// <summary>
        /// Terminator written after every number in the postfix string built by Raspoz and read
        /// back by Calc. Commas typed in a formula are turned into decimal points beforehand, so
        /// this char never acts as a decimal separator here.
        /// </summary>
        private const char Comma = ',';
        private const char OpenScob = '(';
        private const char CloseScob = ')';
        /// <summary>
        /// Variable symbols. Calc and CalcMachine push their x, y and z arguments for them,
        /// recording step codes 0, 1 and 2.
        /// </summary>
        private const char X = 'x';
        private const char Y = 'y';
        private const char Z = 'z';
        /// <summary>
        /// PrepareAndCheckError rewrites every "pi" to this single letter, so a bare p in the input
        /// is also read as pi.
        /// </summary>
        private const char Pi = 'p';
        /// <summary>
        /// "exp" is rewritten to "e^", so exp(2) is evaluated as this constant raised to 2.
        /// </summary>
        private const char E = 'e';
        /// <summary>
        /// Char codes MinParam through MaxParam, 56 codes in all, are coefficient symbols. Code c
        /// selects coeff[c - MinParam], so code 200 reads coeff[0] and code 255 reads coeff[55].
        /// </summary>
        private const long MinParam = 200;
        private const long MaxParam = 255;


        /// <summary>
        /// One generator is shared by Calc and CalcMachine for the random function, so each
        /// evaluation draws the next values of the same sequence.
        /// </summary>
        private readonly Random _rnd = new Random();

        /// <summary>
        /// Maps each function name to its one-character code, which is the Operators value cast to
        /// char. PrepareAndCheckError swaps the name for the code through Replace.
        /// </summary>
        private readonly Dictionary<string, char> _functionDic = new Dictionary<string, char>();

        /// <summary>
        /// Used only by the constructor, to also register each function code in _charToOperator.
        /// </summary>
        private readonly List<Operators> _functionList = new List<Operators>();
        private readonly List<char> _digitList = new List<char>("0123456789");

        private readonly List<char> _constants = new List<char> {X, Y, Z, Pi, E};

        /// <summary>
        /// Holds every single-character token that acts as an operator: the six symbols + - * / ^ ;
        /// and each function code. OperatorSearch, IsOneOf, GetChar and the dispatch in Calc all
        /// read it.
        /// </summary>
        private readonly Dictionary<char, Operators> _charToOperator = new Dictionary<char, Operators>();
        /// <summary>
        /// Holds the steps recorded by the last Calc that reached evaluation. It is null until
        /// then, and CalcMachine replays it.
        /// </summary>
        private List<ActionElement> _actions;

        /// <summary>
        /// Возвращает была рассчитана выражение или нет
        /// </summary>
        public bool IsCalculated
        {
            // True once a Calc call has recorded at least one step.
            get { return _actions != null && _actions.Count > 0; }
        }


        /// <summary>
        /// Возвращает ошибку были при расчете или нет
        /// </summary>
        public string LastError { get; private set; }

        /// <summary>
        /// Priority levels returned by OperatorSearch. ';' gets 0, below these three, and a higher
        /// level binds tighter.
        /// </summary>
        internal const int WPlusMinus = 1;
        internal const int WMultDiv = 2;
        internal const int WPower = 3;
        /// <summary>
        /// OperatorSearch returns this level for every registered function code. Callers test level
        /// &lt; 4 to mean a binary operator or ';', and level &gt; WPower to mean a function.
        /// </summary>
        internal const int InvalidOperator = 4;

        public OPN()
        {
            // Registers chars 200 through 255 as coefficient constants, after x, y, z, p and e.
            for (long i = MinParam; i < MaxParam + 1; i++)
            {
                _constants.Add((char) i);
            }
            // Dictionary.Add throws on a repeated name, so each name can be registered only once.
            AddFunction("sin", Operators.Sin);
            AddFunction("cos", Operators.Cos);
            AddFunction("tg", Operators.Tg);
            AddFunction("ctg", Operators.Ctg);
            AddFunction("sec", Operators.Sec);
            AddFunction("cosec", Operators.Cosec);
            AddFunction("sinh", Operators.Sinh);
            AddFunction("cosh", Operators.Cosh);
            AddFunction("tgh", Operators.Tgh);
            AddFunction("ctgh", Operators.Ctgh);
            AddFunction("ln", Operators.Ln);
            AddFunction("log", Operators.Log);
            AddFunction("arcsin", Operators.Arcsin);
            AddFunction("arccos", Operators.Arccos);
            AddFunction("arctg", Operators.Arctg);
            AddFunction("arcctg", Operators.Arcctg);
            AddFunction("arcsinh", Operators.Arcsinh);
            AddFunction("arccosh", Operators.Arccosh);
            AddFunction("arctgh", Operators.Arctgh);
            AddFunction("random", Operators.Random);
            AddFunction("abs", Operators.Abs);
            AddFunction("sign", Operators.Sign);
            AddFunction("min", Operators.Min);
            AddFunction("max", Operators.Max);

            AddOperators('+', Operators.Plus);
            AddOperators('-', Operators.Minus);
            AddOperators('*', Operators.Mult);
            AddOperators('/', Operators.Div);
            AddOperators('^', Operators.Power);
            AddOperators(';', Operators.PointComma);

            // Function codes become operator tokens too. Dictionary.Add would throw if a code
            // equalled one of the six symbols above, so codes and symbols must stay distinct.
            foreach (Operators operat in _functionList)
            {
                AddOperators((char) operat, operat);
            }
        }

        private void AddFunction(string name, Operators operat)
        {
            _functionList.Add(operat);
            _functionDic.Add(name, (char) operat);
        }

        private void AddOperators(char symbol, Operators oper)
        {
            _charToOperator.Add(symbol, oper);
        }

        private bool IsOneOf(char symbol, params Operators[] operators)
        {
            if (operators == null) return false;
            if (!_charToOperator.ContainsKey(symbol)) return false;
            Operators searchOper = _charToOperator[symbol];
            return operators.Any(oper => oper == searchOper);
        }

        private char GetChar(Operators oper)
        {
            // Reverse lookup by linear search. It returns '\0', the default key, when no char maps
            // to oper.
            return _charToOperator.FirstOrDefault(a => a.Value == oper).Key;
        }

        private string GetName(Operators oper)
        {
            // Finds the name whose code maps to oper. It returns null when oper is not a function,
            // such as Plus.
            return
                _functionDic.FirstOrDefault(a => _charToOperator[a.Value] == oper).Key;
        }

        private string Replace(string source, Operators oper)
        {
            // Turns, for example, sin( into the Sin code followed by (. Only a name directly
            // followed by an opening bracket is rewritten, so "sin x" becomes "sinx" once spaces
            // are removed, keeps its letters and later fails as an unknown symbol.
            return source.OpnReplaceEx(GetName(oper) + "(", GetChar(oper).ToString(CultureInfo.InvariantCulture) + "(");
        }

        /// <summary>
        /// Вычисляем проиоритетность операторов в виде числа, чем выше число тем выше приоритетность
        /// </summary>
        /// <param name="symbol">Оператор</param>
        /// <returns>Уровень приоритетности</returns>
        private int OperatorSearch(Char symbol)
        {
            // -1 means the char is not an operator at all. Callers use it to tell operators apart
            // from digits, constants and brackets.
            if (!_charToOperator.ContainsKey(symbol))
            {
                return -1;
            }
            switch (_charToOperator[symbol])
            {
                case Operators.PointComma:
                    return 0;
                case Operators.Plus:
                case Operators.Minus:
                    return WPlusMinus;
                case Operators.Mult:
                case Operators.Div:
                    return WMultDiv;
                case Operators.Power:
                    return WPower;
                default:
                    return InvalidOperator;
            }
        }

        /// <summary>
        /// Проверяем наличие оператора в String
        /// </summary>
        /// <param name="symbol">Символ</param>
        /// <returns>Символ является оператором</returns>
        private bool OperSearch(char symbol)
        {
            return OperatorSearch(symbol) > -1;
        }

        /// <summary>
        /// Проверяем является ли символ константой
        /// </summary>
        /// <param name="symbol">Символ</param>
        /// <returns>Символ является константой</returns>
        private bool ConstantaSearch(char symbol)
        {
            // Covers x, y, z, p, e and the coefficient codes 200 to 255.
            return _constants.IndexOf(symbol) > -1;
        }

        /// <summary>
        /// Проверяем является ли символ точкой
        /// </summary>
        /// <param name="symbol">Символ</param>
        /// <returns>Символ является точкой</returns>
        private bool IsPoint(char symbol)
        {
            return symbol == '.';
        }

        /// <summary>
        /// Проверяем наличие цифры в String
        /// </summary>
        /// <param name="symbol">Символ</param>
        /// <returns>Символ является Цифрой</returns>
        private bool DigitSearch(char symbol)
        {
            return _digitList.IndexOf(symbol) > -1;
        }

        /// <summary>
        /// Проводит анализ строки на предмет наличия ошибок
        /// </summary>
        /// <param name="expression">Соьержит строку для проверки</param>
        /// <returns>Возвращает обработанную строку, если были найдены ошибки в строке, то поле LastError будет содержать
        /// смысл найденной ошибки
        /// </returns>
        private string PrepareAndCheckError(string expression)
        {
            // LastError is the only failure signal. An empty string means every check passed, and
            // each check below sets it and returns at once.
            LastError = string.Empty;
            if (expression == null)
            {
                LastError = Resources.OPN_ExpressionEmpty;
                return string.Empty;
            }
            // Убираем лишнии элементы
            string str = expression.OpnReplaceEx(" ", "");
            // A formula made only of spaces ends here with the same empty-expression error as
            // null.
            if (string.IsNullOrEmpty(str))
            {
                LastError = Resources.OPN_ExpressionEmpty;
                return str;
            }
            // Проверяем что выражение не начинается с операторов * / ^
            if (
                IsOneOf(expression.First(),
                    Operators.Mult, Operators.Div, Operators.Power))
            {
                LastError = Resources.OPN_WrongFisrtOperator;
                return str;
            }
            // Заменяем + и -
            str = str.OpnReplaceEx("(-", "((0-1)*");
            str = str.OpnReplaceEx("(+", "(");
            // Заменяем exp на e^
            str = str.OpnReplaceEx("exp", "e^");
            // Заменяем "," на "."
            str = new string(str.OpnReplaceEx(",", ".")
                .Select(c => c < 128 ? char.ToLowerInvariant(c) : c).ToArray());

            // Only chars below 128 were lowercased in the step above, so coefficient codes 200 to
            // 255, which lowercasing could change, keep their values. A leading minus becomes
            // (0-1)*, so -x+1 turns into (0-1)*x+1, which groups as ((0-1)*x)+1 because * binds
            // tighter than +.
            if (str.First() == GetChar(Operators.Minus))
            {
                str = "(0-1)*" + str.Substring(1);
            }
            // Where one name ends with another, the longer name is replaced first: sin( is the
            // tail of arcsin(, tg( of ctg( and arctg(, tgh( of ctgh( and arctgh(, and sec( of
            // cosec(. Replacing the shorter name first would leave arc, c or co behind as stray
            // letters.
            str = Replace(str, Operators.Arcsinh);
            str = Replace(str, Operators.Arccosh);
            str = Replace(str, Operators.Arctgh);
            str = Replace(str, Operators.Arcsin);
            str = Replace(str, Operators.Arccos);
            str = Replace(str, Operators.Arcctg);
            str = Replace(str, Operators.Arctg);
            str = Replace(str, Operators.Sinh);
            str = Replace(str, Operators.Cosh);
            str = Replace(str, Operators.Ctgh);
            str = Replace(str, Operators.Tgh);
            str = Replace(str, Operators.Sin);
            str = Replace(str, Operators.Cos);
            str = Replace(str, Operators.Ctg);
            str = Replace(str, Operators.Tg);
            str = Replace(str, Operators.Cosec);
            str = Replace(str, Operators.Sec);
            str = Replace(str, Operators.Ln);
            str = Replace(str, Operators.Log);
            str = Replace(str, Operators.Random);
            str = Replace(str, Operators.Abs);
            str = Replace(str, Operators.Sign);
            str = Replace(str, Operators.Min);
            str = Replace(str, Operators.Max);

            // Заменяем pi на слово p
            str = str.OpnReplaceEx("pi", Pi.ToString(CultureInfo.InvariantCulture));

            //Убираем здесь первый +
            int first = str.IndexOf(GetChar(Operators.Plus));
            // Only a plus at index 0 is dropped; every other plus sign stays as an operator.
            if (first == 0)
            {
                str = str.Substring(1);
            }

            // Index of the last char. The adjacent-pair checks below run only while i < len, so
            // they always have a next char.
            int len = str.Length - 1;
            // Bracket balance: each ( subtracts one and each ) adds one. A positive value
            // therefore means a ) came before its matching (.
            int scobcount = 0;

            for (int i = 0; i < str.Length; i++)
            {
                // Otherwise test and test1 hold the levels of the current and next chars. -5 marks
                // the last char, where no pair is examined; being below -1, it passes none of the
                // level tests below.
                int test = -5;
                int test1 = -5;
                //Отлавливает 2 идущих рядом оператора.
                if (i < len)
                {
                    test = OperatorSearch(str[i]);
                    test1 = OperatorSearch(str[i + 1]);
                }

                //Отлавливает точку после константы
                if (i < len && ConstantaSearch(str[i]) && IsPoint(str[i + 1]))
                {
                    LastError = Resources.OPN_CommaInConst;
                    return str;
                }

                //Отлавливает пропуск оператора между 2 идущяими рядом числами
                if (DigitSearch(str[i]) || ConstantaSearch(str[i]) || IsPoint(str[i]))
                {
                    // A number or constant directly before a function code, as in 2sin(x), needs
                    // an explicit operator, as in 2*sin(x).
                    if (test1 > WPower)
                    {
                        LastError = Resources.OPN_OperatorMissed;
                        return str;
                    }
                }
                // Two binary operators or ';' in a row, as in 2*-3, are rejected. A negative
                // operand after an operator must be bracketed, as in 2*(-3), which the (- rewrite
                // above accepts.
                if ((test < 4 && test1 < 4) && (test > -1 && test1 > -1))
                {
                    LastError = Resources.OPN_TwoOperator;
                    return str;
                }

                //Отлавливает пустые скобки
                if (i < len && str[i] == OpenScob && str[i + 1] == CloseScob)
                {
                    LastError = Resources.OPN_EmptyScob;
                    return str;
                }
                // Отлавливает пропуск оператора между 2 идущими скобкам
                if (i < len && str[i] == CloseScob && str[i + 1] == OpenScob)
                {
                    LastError = Resources.OPN_MissedScobOperator;
                    return str;
                }
                //отлавливает случай когда после скобки идет оператор или стоит в начале выражения.
                if (str[i] == OpenScob && ((test1 < 4 && test1 > -1)))
                {
                    // Catches ( directly followed by * / ^ or ;, as in (*2). The pairs (- and (+
                    // were already rewritten, so they never reach this test.
                    LastError = Resources.OPN_MissedNumberOperator;
                    return str;
                }
                //отлавливает 3 варианта лишних операторов
                if (i < len && str[i + 1] == CloseScob && (test < 4 && test > -1))
                {
                    // Catches a binary operator or ; right before a closing bracket, as in (1+).
                    LastError = Resources.OPN_ExtraOperator;
                    return str;
                }

                // Rejects a number, constant or point right before an opening bracket, as in 2(3)
                // or x(1). Raspoz supplies the multiplication only for 2x, x2 and xy.
                if (i < len)
                {
                    if (DigitSearch(str[i]) || ConstantaSearch(str[i]) || IsPoint(str[i]))
                    {
                        if (str[i + 1] == OpenScob)
                        {
                            LastError = Resources.OPN_MissedOperatorNumberScob;
                            return str;
                        }
                    }
                }

                //Отлавливает пропуск оператора между скобкой и функцией.
                if (i < len && test1 > WPower && str[i] == CloseScob)
                {
                    // Catches a closing bracket right before a function code, as in (1)sin(x).
                    LastError = Resources.OPN_MissedOperatorFuncScob;
                    return str;
                }

                // Catches a closing bracket right before a number, point or constant, as in (1)2
                // or (1)x.
                if (i < len)
                {
                    if (DigitSearch(str[i + 1]) || IsPoint(str[i + 1]) || ConstantaSearch(str[i + 1]))
                        if (str[i] == CloseScob)
                        {
                            LastError = Resources.OPN_MissedOperatorNumberScob;
                            return str;
                        }
                }

                //Проверка количества скобок в выражении
                if (str[i] == CloseScob)
                {
                    // Example: 1)+(2 reaches +1 at its first ) and stops here, even though the
                    // count would balance by the end.
                    scobcount++;
                    if (scobcount > 0)
                    {
                        LastError = Resources.OPN_ClosedUnopenedScob;
                        return str;
                    }
                }
                else if (str[i] == OpenScob)
                    scobcount--;
                else if (!DigitSearch(str[i]) && !OperSearch(str[i]) && !IsPoint(str[i]) && !ConstantaSearch(str[i]))
                {
                    // The message names the offending char. Any letter outside x, y, z, p and e
                    // that was not part of a rewritten function name ends up here.
                    LastError = Resources.OPN_UnknownSymbol + str[i] + Resources.OPN_OrFuncionWrong;
                    return str;
                }
            }

            // A negative count means unclosed brackets: ((1) leaves -1 and reports one missing
            // closing bracket.
            if (scobcount != 0)
            {
                if (scobcount < 0)
                {
                    LastError = Resources.OPN_Missed + (-scobcount).ToString(CultureInfo.InvariantCulture) +
                                Resources.OPN_CloseScob;
                }
                if (scobcount > 0)
                {
                    LastError = Resources.OPN_Missed + scobcount.ToString(CultureInfo.InvariantCulture) +
                                Resources.OPN_OpenScob;
                }
                return str;
            }
            // A trailing operator or function code, as in 1+, sets LastError, yet the prepared
            // string is still returned. Calc checks LastError, not the string.
            if (OperSearch(str[len]))
            {
                LastError = Resources.OPN_ExtraOperatorInEnd;
            }
            return str;
        }

        /// <summary>
        /// Создает строку, являющуюся записью формулы в ОПН
        /// <param name="strPol">
        /// Строка содержащая формулу
        /// </param>
        /// </summary>
        /// <returns>
        /// Строку в обратной польской нотации
        /// </returns>
        private string Raspoz(string strPol)
        {
            // repchar controls whether the next pass advances i. The number branch leaves i on the
            // char after the number, and that char must be processed without being skipped.
            bool repchar = true;
            // Строка результат
            var res = string.Empty;
            var stack = new StackOpn<char>();
            //заменяет нулевой символ строки на его кодировку для того чтобы программа не видела конец строки
            strPol += "\0";
            // The '\0' appended just above is a sentinel at index len, and the loops stop on it
            // instead of running past the end. Output numbers end with ',' and operators are
            // emitted as single chars, so 1+2*3 becomes 1,2,3,*+.
            int len = strPol.Length - 1;
            // Задаем переменные
            int b = 0;
            int i = -1;
            while (i < len + 1)
            {
                if (repchar)
                {
                    i++;
                }
                repchar = true;

                bool comma = false;

                if (strPol[i] == '\0')
                {
                    break;
                }

                // A constant is output directly. If a digit or constant follows, as in xy or x2,
                // the constant's own slot is overwritten with * and control falls through to the
                // operator branch, which pushes that *. The next pass moves on to the following
                // char, so xy becomes xy*.
                if (ConstantaSearch(strPol[i]))
                {
                    b++;
                    res = res + strPol[i];
                    if (i >= len || (!DigitSearch(strPol[i + 1]) && !ConstantaSearch(strPol[i + 1])))
                    {
                        continue;
                    }
                    strPol = strPol.SetChar(i, GetChar(Operators.Mult));
                }

                // A number is copied char by char until the first char that is neither a digit nor
                // a point. comma records whether a point has been seen, so 1.2.3 fails with
                // LastError set and the partial output returned.
                if (DigitSearch(strPol[i]) || strPol[i].IsPoint())
                {
                    repchar = false;
                    if (strPol[i].IsPoint())
                    {
                        comma = true;
                    }

                    while (DigitSearch(strPol[i]) || strPol[i].IsPoint())
                    {
                        b++;
                        res = res + strPol[i];
                        i++;

                        if (strPol[i].IsPoint() & comma)
                        {
                            LastError = Resources.OPN_TwoOrMoreCommaNumber;
                            return res;
                        }

                        if (strPol[i].IsPoint())
                        {
                            comma = true;
                        }
                    }

                    // Each number is closed with ','. If a constant follows, as in 2x, i steps
                    // back onto the number's last digit, already copied, and that slot becomes *.
                    // The operator branch then pushes the *, and the next pass reads x, giving
                    // 2,x*.
                    if (strPol[i] != '\0')
                    {
                        b++;
                        res = res + ',';
                        if (!ConstantaSearch(strPol[i]))
                        {
                            continue;
                        }
                        repchar = true;
                        i--;
                        strPol = strPol.SetChar(i, GetChar(Operators.Mult));
                    }
                    else
                    {
                        // A number at the end of the formula also gets its comma. The break leaves
                        // the loop so that the remaining stack is emptied below.
                        res = res + ',';
                        break;
                    }
                }

                // ( is pushed as a marker. OperatorSearch gives it -1, which stops the popping
                // loop below at a bracket.
                if (strPol[i] == OpenScob)
                {
                    stack.Push(OpenScob);
                }
                else if (strPol[i] == CloseScob)
                {
                    // ) pops operators to the output up to its matching (, which is dropped. A
                    // function code stays on the stack below that ( and is output later, by the
                    // next binary operator, an enclosing ) or the end of the formula.
                    while (true)
                    {
                        char cha = stack.Pop();
                        if (cha == OpenScob)
                        {
                            break;
                        }
                        b++;
                        res = res + cha;
                    }
                }
                else
                {
                    // Function codes, at level 4, are always pushed, because the popping branch
                    // needs test < 4. For a binary operator or ;, every stacked entry of equal or
                    // higher level is output first, so equal levels group left to right: 2-3-4
                    // gives 2,3,-4,- and 2^3^2 is evaluated as (2^3)^2.
                    int test = OperatorSearch(strPol[i]);
                    if (stack.IsEmpty() && test > -1)
                    {
                        stack.Push(strPol[i]);
                    }
                    else if (!stack.IsEmpty() && test > -1)
                    {
                        char cha = stack.Pop();
                        int testinstack = OperatorSearch(cha);
                        if (testinstack >= test && test < 4)
                        {
                            while (testinstack > -1 && testinstack >= test)
                            {
                                b++;
                                res = res + cha;
                                cha = '\0';
                                if (stack.IsEmpty())
                                    break;
                                cha = stack.Pop();
                                testinstack = OperatorSearch(cha);
                            }

                            // The last popped entry had lower priority or was (, so it goes back
                            // beneath the new operator. A '\0' in cha means the stack emptied and
                            // nothing needs to be restored.
                            if (cha != '\0')
                            {
                                stack.Push(cha);
                            }
                            stack.Push(strPol[i]);
                        }
                        else
                        {
                            stack.Push(cha);
                            stack.Push(strPol[i]);
                        }
                    }
                }
            }

            // Operators still stacked at the end are output top first.
            while (!stack.IsEmpty())
            {
                b++;
                res += stack.Pop().ToString();
            }
            return res;
        }

        /// <summary>
        /// Appends a step to _actions. Calc creates the list before its evaluation loop calls
        /// these.
        /// </summary>
        private void Add(ActionElement element)
        {
            _actions.Add(element);
        }

        private void Add(int action)
        {
            Add(new ActionElement(action));
        }

        private void Add(int action, double value)
        {
            Add(new ActionElement(action, value));
        }

        private double Cotan(double value)
        {
            // At 0 the division yields an infinity rather than an exception, as double division
            // does.
            return Math.Cos(value)/Math.Sin(value);
        }

        private double Cotanh(double value)
        {
            return 1/Math.Tanh(value);
        }

        private double Arccotan(double value)
        {
            // tan(atan(v)) gives back about v, so this computes atan(1/v): v = 1 gives pi/4, and v
            // = 0 gives atan of infinity, which is pi/2.
            return Math.Atan(1/Math.Tan(Math.Atan(value)));
        }

        private double Arcsinh(double value)
        {
            // Log form of the inverse hyperbolic sine; v = 0 gives log(1) = 0.
            return Math.Log(value + Math.Sqrt(value*value + 1));
        }

        private double Arccosh(double value)
        {
            // Defined for v >= 1, where v = 1 gives 0. For v between -1 and 1 the square root of a
            // negative number yields NaN.
            return Math.Log(value + Math.Sqrt(value*value - 1));
        }

        private double Arctanh(double value)
        {
            // Half of log((1+v)/(1-v)): v = 0.5 gives log(3)/2, about 0.549, while v = 1 divides
            // by zero and gives infinity.
            return Math.Log((1d + value)/(1d - value))/2d;
        }

        private double Sec(double value)
        {
            return 1/Math.Cos(value);
        }

        private double Cosec(double value)
        {
            return 1/Math.Sin(value);
        }

        /// <summary>
        /// Метод,считающий значение выражения в обр польской нотации
        /// </summary>
        /// <param name="expression">Выражение</param>
        /// <returns>Результат выражения</returns>
        public bool Calc(string expression, out double result, double x = 0, double y = 0, double z = 0,
            double[] coeff = null)
        {
            // Each call resets LastError and result. x, y, z and coeff supply the values for the
            // variables and for the coefficient codes, where code c reads coeff[c - 200].
            LastError = string.Empty;
            result = 0;
            //Заменяем все символы в соответствии с ОПН.
            // проверяем строку на наличие ошибок, если ошибка произошла, то в поле LastError будет содержаться 
            // информация об ошибке и смысл ее,
            string str = PrepareAndCheckError(expression);
            // This return, and the one after Raspoz, come before _actions is replaced. After a
            // failed call, IsCalculated and CalcMachine therefore still use the formula from the
            // last call that reached evaluation.
            if (!string.IsNullOrEmpty(LastError))
                return false;

            // A formula that is only a number returns here and is recorded as a single literal
            // step, so CalcMachine replays that number.
            if (double.TryParse(str, NumberStyles.Any & ~NumberStyles.AllowParentheses, CultureInfo.InvariantCulture, out result))
            {
                // NumberStyles.Any includes the exponent flag, so prepared text such as 2e3 is
                // taken here as 2000 and never becomes 2*e*3 on the postfix path. A leading minus
                // was already rewritten to (0-1)*, so -5 fails this parse and goes through the
                // postfix path.
                _actions = new List<ActionElement> {new ActionElement(6, result)};
                return true;
            }

            //преобразуем выражение в обратную польскую нотацию
            str = Raspoz(str);

            if (!string.IsNullOrEmpty(LastError))
                return false;

            // The list is rebuilt while the formula is evaluated, so the steps are recorded in the
            // same order in which CalcMachine must replay them.
            _actions = new List<ActionElement>();

            var stack = new StackOpn<double>();


            int i = -1;
            // wasoper plays the role of repchar in Raspoz. After a number, i already sits on its
            // closing comma, so the next pass must not advance before skipping that comma.
            bool wasoper = true;
            while (i < str.Length-1)
            {
                if (wasoper)
                    i++;
                wasoper = true;
                //ищем и помещаем в стэк константы и операторы
                if (str[i] == Comma)
                    continue;
                // Each push is paired with an Add of its step code: codes 0 to 4 stand for x, y,
                // z, pi and e.
                if (ConstantaSearch(str[i]))
                {
                    switch (str[i])
                    {
                        case X:
                            stack.Push(x);
                            Add(0);
                            break;
                        case Y:
                            stack.Push(y);
                            Add(1);
                            break;
                        case Z:
                            stack.Push(z);
                            Add(2);
                            break;
                        case Pi:
                            stack.Push(Math.PI);
                            Add(3);
                            break;
                        case E:
                            stack.Push(Math.E);
                            Add(4);
                            break;
                        default:
                            // Coefficient code c reads coeff[c - 200]. With coeff null or too
                            // short, the indexing throws, and OpnStatic.Calc turns that exception
                            // into false.
                            long id = str[i] - MinParam;
                            stack.Push(coeff[id]);
                            Add(new ActionElement(5, (int) id));
                            break;
                    }
                }
                //Производим разбор чисел

                else if (DigitSearch(str[i]) || OpnStatic.IsPoint(str[i]))
                {
                    // The digits up to the closing comma, which Raspoz always writes, are parsed
                    // with the invariant culture, so the decimal separator is the point that input
                    // commas were turned into.
                    wasoper = false;
                    string numberText = string.Empty;
                    while (str[i] != Comma)
                    {
                        numberText = numberText + str[i];
                        i++;
                    }
                    double res = double.Parse(numberText, CultureInfo.InvariantCulture);
                    Add(6, res);
                    stack.Push(res);
                }
                //Производим разбор операторов
                else if (OperSearch(str[i]))
                {
                    // The ';' separator is an operator token with no case here, so it pops nothing
                    // and records no step. In min(1;2), whose postfix is 1,2,; followed by the Min
                    // code, both arguments stay on the stack for Min.
                    switch (_charToOperator[str[i]])
                    {
                        case Operators.Plus:
                            stack.Push(stack.Pop() + stack.Pop());
                            Add(7);
                            break;
                        case Operators.Minus:
                            // The top of the stack is the right operand, so -top + below computes
                            // below - top: 5-2 pops 2, then 5, and gives 3.
                            stack.Push(-stack.Pop() + stack.Pop());
                            Add(8);
                            break;
                        case Operators.Mult:
                            stack.Push(stack.Pop()*stack.Pop());
                            Add(9);
                            break;
                        case Operators.Div:
                        {
                            // The divisor is popped first; the same holds for the exponent of ^
                            // below.
                            double a3 = stack.Pop();
                            stack.Push(stack.Pop()/a3);
                            Add(10);
                            break;
                        }
                        case Operators.Power:
                        {
                            double a3 = stack.Pop();
                            stack.Push(Math.Pow(stack.Pop(), a3));
                            Add(11);
                            break;
                        }
                        case Operators.Sin:
                            stack.Push(Math.Sin(stack.Pop()));
                            Add(12);
                            break;
                        case Operators.Cos:
                            stack.Push(Math.Cos(stack.Pop()));
                            Add(13);
                            break;
                        case Operators.Tg:
                            stack.Push(Math.Tan(stack.Pop()));
                            Add(14);
                            break;
                        case Operators.Ctg:
                            stack.Push(Cotan(stack.Pop()));
                            Add(15);
                            break;
                        case Operators.Sec:
                            stack.Push(Sec(stack.Pop()));
                            Add(16);
                            break;
                        case Operators.Cosec:
                            stack.Push(Cosec(stack.Pop()));
                            Add(17);
                            break;
                        case Operators.Sinh:
                            stack.Push(Math.Sinh(stack.Pop()));
                            Add(18);
                            break;
                        case Operators.Cosh:
                            stack.Push(Math.Cosh(stack.Pop()));
                            Add(19);
                            break;
                        case Operators.Tgh:
                            stack.Push(Math.Tanh(stack.Pop()));
                            Add(20);
                            break;
                        case Operators.Ctgh:
                            stack.Push(Cotanh(stack.Pop()));
                            Add(21);
                            break;
                        case Operators.Ln:
                            stack.Push(Math.Log(stack.Pop()));
                            Add(22);
                            break;
                        case Operators.Log:
                            stack.Push(Math.Log10(stack.Pop()));
                            Add(23);
                            break;
                        case Operators.Arcsin:
                            stack.Push(Math.Asin(stack.Pop()));
                            Add(24);
                            break;
                        case Operators.Arccos:
                            stack.Push(Math.Acos(stack.Pop()));
                            Add(25);
                            break;
                        case Operators.Arctg:
                            stack.Push(Math.Atan(stack.Pop()));
                            Add(26);
                            break;
                        case Operators.Arcctg:
                            stack.Push(Arccotan(stack.Pop()));
                            Add(27);
                            break;
                        case Operators.Arcsinh:
                            stack.Push(Arcsinh(stack.Pop()));
                            Add(28);
                            break;
                        case Operators.Arccosh:
                            stack.Push(Arccosh(stack.Pop()));
                            Add(29);
                            break;
                        case Operators.Arctgh:
                            stack.Push(Arctanh(stack.Pop()));
                            Add(30);
                            break;
                        case Operators.Random:
                            // Scales NextDouble by the argument, giving a value from 0 up to, but
                            // not including, the argument when the argument is positive.
                            stack.Push(_rnd.NextDouble()*stack.Pop());
                            Add(31);
                            break;
                        case Operators.Abs:
                            stack.Push(Math.Abs(stack.Pop()));
                            Add(32);
                            break;

                        case Operators.Sign:
                        {
                            double a = stack.Pop();
                            // NaN is neither above nor below 0, so it maps to 0.
                            if (a > 0)
                                stack.Push(1);
                            else if (a < 0)
                                stack.Push(-1);
                            else stack.Push(0);
                            Add(33);
                            break;
                        }
                        case Operators.Min:
                            // Min and Max are symmetric, so the pop order does not matter.
                            stack.Push(Math.Min(stack.Pop(), stack.Pop()));
                            Add(34);
                            break;
                        case Operators.Max:
                            stack.Push(Math.Max(stack.Pop(), stack.Pop()));
                            Add(35);
                            break;
                    }
                }
            }
            // The formula counts as valid only if exactly one value remains: 1;2 leaves 1 and 2,
            // so result is 2 and the call returns false.
            result = stack.Pop();
            return stack.IsEmpty();
        }

        /// <summary>
        /// This replays the steps recorded by the last Calc. The coeff argument is null, so it
        /// works only for formulas without coefficient symbols.
        /// </summary>
        public bool CalcMachine(out double result, double x = 0, double y = 0, double z = 0)
        {
            return CalcMachine(out result, x, y, z, null);
        }

        /// <summary>
        /// Replays _actions from the last Calc with new x, y, z and coeff, and returns false if no
        /// steps were recorded.
        /// </summary>
        public bool CalcMachine(out double result, double x, double y, double z, double[] coeff)
        {
            result = 0;
            if(_actions==null) return false;
            if(_actions.Count==0) return false;
            // A fixed array serves as the stack here, so at most 9999 values can be pending at
            // once. Every push increments i first, so slot 0 stays unused and the bottom value
            // lives at stack[1].
            var stack = new double[10000];
            int i = 0;
            for (int j = 0; j < _actions.Count; j++)
            {
                switch (_actions[j].Action)
                {
                    case 0:
                        i ++;
                        stack[i]= x;
                        break;
                    case 1:
                        i ++;
                        stack[i] =y;
                        break;
                    case 2:
                        i ++;
                        stack[i] = z;
                        break;
                    case 3:
                        i++;
                        stack[i] = Math.PI;
                        break;
                    case 4:
                        i ++;
                        stack[i] = Math.E;
                        break;
                    case 5:
                        i++;
                        stack[i] = coeff[_actions[j].IntValue];
                        break;
                    case 6:
                        i++;
                        stack[i] = _actions[j].Value;
                        break;

                    // Binary steps drop i to the lower operand and combine it with the former top
                    // at i + 1, in the same operand order as Calc: code 8 gives below - top and
                    // code 10 gives below / top.
                    case 7:
                        i--;
                        stack[i] = stack[i + 1] + stack[i];
                        break;
                    case 8:
                        i--;
                        stack[i] = -stack[i + 1] + stack[i];
                        break;

                    case 9:
                        i--;
                        stack[i] = stack[i + 1] * stack[i];
                        break;

                    case 10:
                    {
                        i--;
                        stack[i] = stack[i]/stack[i + 1];
                        break;
                    }
                    case 11:
                        i--;
                        // A base within about 1e-10 of Math.E is raised with Math.Exp. This covers
                        // e^ from exp(...), because step 4 pushes Math.E. Any other base here, and
                        // every base in Calc's own evaluation, goes through Math.Pow.
                        if (stack[i] > 2.7182818284 && stack[i] < 2.7182818286)
                        {
                            stack[i] = Math.Exp(stack[i + 1]);
                        }
                        else stack[i] = Math.Pow(stack[i], stack[i + 1]);
                        break;
                    case 12:
                        stack[i] = Math.Sin(stack[i]);
                        break;
                    case 13:
                        stack[i] = Math.Cos(stack[i]);
                        break;
                    case 14:
                        stack[i] = Math.Tan(stack[i]);
                        break;
                    case 15:
                        stack[i] = Cotan(stack[i]);
                        break;
                    case 16:
                        stack[i] = Sec(stack[i]);
                        break;
                    case 17:
                        stack[i] = Cosec(stack[i]);
                        break;
                    case 18:
                        stack[i] = Math.Sinh(stack[i]);
                        break;
                    case 19:
                        stack[i] = Math.Cosh(stack[i]);
                        break;
                    case 20:
                        stack[i] = Math.Tanh(stack[i]);
                        break;
                    case 21:
                        stack[i] = Cotanh(stack[i]);
                        break;
                    case 22:
                        stack[i] = Math.Log(stack[i]);
                        break;
                    case 23:
                        stack[i] = Math.Log10(stack[i]);
                        break;
                    case 24:
                        stack[i] = Math.Asin(stack[i]);
                        break;
                    case 25:
                        stack[i] = Math.Acos(stack[i]);
                        break;
                    case 26:
                        stack[i] = Math.Atan(stack[i]);
                        break;
                    case 27:
                        stack[i] = Arccotan(stack[i]);
                        break;
                    case 28:
                        stack[i] = Arcsinh(stack[i]);
                        break;
                    case 29:
                        stack[i] = Arccosh(stack[i]);
                        break;
                    case 30:
                        stack[i] = Arctanh(stack[i]);
                        break;
                    case 31:
                        stack[i] = _rnd.NextDouble() * stack[i];
                        break;
                    case 32:
                        stack[i] = Math.Abs(stack[i]);
                        break;
                    case 33:
                        var a = stack[i];
                        if (a > 0)
                            stack[i] = 1;
                        else if (a < 0)
                            stack[i] = -1;
                        else stack[i] = 0;
                        break;
                    case 34:
                        i--;
                        stack[i] = Math.Min(stack[i], stack[i + 1]);
                        break;
                    case 35:
                        i--;
                        stack[i] = Math.Max(stack[i], stack[i + 1]);
                        break;
                }
            }
            // Success means exactly one value is left, in the bottom slot stack[1].
            result = stack[i];
            return i == 1;
        }
    }

    /// <summary>
    /// One recorded step for CalcMachine. Action is the step code, from 0 to 35 as written by Calc.
    /// </summary>
    public class ActionElement
    {
        public int Action { get; private set; }
        /// <summary>
        /// IntValue is read only by code 5, as the coefficient index, and Value only by code 6, as
        /// the literal number.
        /// </summary>
        public int IntValue { get; private set; }

        public double Value { get; private set; }

        private void SetValues(int action, int intValue, double value)
        {
            Action = action;
            IntValue = intValue;
            Value = value;
        }

        public ActionElement(int action)
        {
            SetValues(action,0,0);
        }

        public ActionElement(int action, int intValue)
        {
            SetValues(action, intValue, 0);
        }

        public ActionElement(int action, double value)
        {
            SetValues(action, 0, value);
        }
        
    }

    /// <summary>
    /// Static entry points over one shared OPN instance, plus the string and char extensions that
    /// the parser relies on.
    /// </summary>
    public static class OpnStatic
    {
        #region  Статические переменные

        /// <summary>
        /// Every OpnStatic.Calc call runs on this one instance, so LastError and the recorded steps
        /// belong to the latest call from any caller.
        /// </summary>
        private static readonly OPN Opn = new OPN();

        #endregion

        #region  Статические методы

        /// <summary>
        /// Считает выражение
        /// </summary>
        /// <param name="expression">Выражение</param>
        /// <param name="value">Результат</param>
        /// <returns>Результат True если прошло успешно false в противном случае</returns>
        public static bool Calc(string expression, out double value)
        {
            value = double.NaN;
            try
            {
                // Formulas are evaluated with x, y and z as 0 and no coefficients. An exception,
                // such as one from a coefficient code with coeff null, is reported as false, and
                // LastError may then be empty.
                return Opn.Calc(expression, out value);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Возвращает последнюю ошибку расчета
        /// </summary>
        public static string LastError
        {
            get
            {
                if (Opn!=null)
                {
                    return Opn.LastError;
                }
                return null;
            }

        }

        /// <summary>
        /// Заменит указанную подстроку source параметра на подстроку с указанием индекса
        /// </summary>
        /// <param name="source">Оригинальная строка</param>
        /// <param name="search">Подстрока для поиска</param>
        /// <param name="replace">Подстрока для замены</param>
        /// <returns>Измененная строка</returns>
        public static string OpnReplaceEx(this string source, string search, string replace)
        {
            // Rescans from index 0 after each replacement, so it repeats until no match remains,
            // including matches formed by earlier replacements: replacing "--" with "-" turns
            // 1---2 into 1--2 and then 1-2. The comparison is ordinal, so case must match, and the
            // replacement must not contain the search text, or the loop would not end.
            string result = source;
            int pos = result.IndexOf(search, 0, StringComparison.Ordinal);
            while (pos > -1)
            {
                result = result.Substring(0, pos) + replace + result.Substring(pos + search.Length);
                pos = result.IndexOf(search, 0, StringComparison.Ordinal);
            }

            return result;
        }

        /// <summary>
        /// Устанавливает символ symbol  в строке source в заданный индекс
        /// </summary>
        /// <param name="source">Исходная строка</param>
        /// <param name="index">Индекс для установки</param>
        /// <param name="symbol">Символ для установки</param>
        /// <returns> Измененная строка </returns>
        public static string SetChar(this string source, int index, char symbol)
        {
            // An out-of-range index returns source unchanged. Otherwise exactly one char is
            // swapped, so "2x".SetChar(0, '*') gives "*x".
            if (index < 0 || index >= source.Length)
            {
                return source;
            }
            string result = source.Substring(0, index) + symbol;
            if (index < source.Length - 1)
            {
                result += source.Substring(index + 1);
            }
            return result;
        }

        /// <summary>
        /// Проверяет является символ point float point - точка
        /// </summary>
        /// <param name="symbol">Исходный символ</param>
        /// <returns>True, если символ явлется точкой</returns>
        public static bool IsPoint(this char symbol)
        {
            return symbol == '.';
        }

        #endregion
    }
}
