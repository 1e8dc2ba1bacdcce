/*
 * Parses and evaluates text formulas over the variables x, y and z, the constants pi and e,
 * coefficient symbols, arithmetic, comparison operators and named functions. Calc first normalizes
 * and validates the text in PrepareAndCheckError, which rewrites each function name to a
 * one-character symbol and records any problem in LastError. Raspoz then turns the infix text into
 * postfix order, and a stack pass both computes the value and records each step as a numbered
 * ActionElement in _actions. CalcMachine replays that recorded list with new variable values
 * without parsing again, so a successful Calc must come first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Welnovel.Analytic31.CommonClasses.Properties;

namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Represents formula parser
    /// </summary>
    public class OPN
    {
        #region Constants
        //!\ Избегатьь изменения констант

        /// <summary>
        /// Specifies comma char constant
        /// </summary>
        private const char Comma = ',';

        /// <summary>
        /// Specifies open scob constant
        /// </summary>
        private const char OpenScob = '(';

        /// <summary>
        /// Specifies close scob constant
        /// </summary>
        private const char CloseScob = ')';

        /// <summary>
        /// Specifies X constant
        /// </summary>
        private const char X = 'x';

        /// <summary>
        /// Specifies Y constant
        /// </summary>
        private const char Y = 'y';

        /// <summary>
        /// Specifies Z constant
        /// </summary>
        private const char Z = 'z';

        /// <summary>
        /// Specifies Pi constant
        /// </summary>
        private const char Pi = 'p';

        /// <summary>
        /// Specifies E constant
        /// </summary>
        private const char E = 'e';

        /// <summary>
        /// Constant MIN PARAM
        /// </summary>
        private const long MinParam = 200;

        /// <summary>
        /// Constant MAX PARAM
        /// </summary>
        private const long MaxParam = 255;

        /// <summary>
        /// Priority of plus and minus operators
        /// </summary>
        internal const int WPlusMinus = 1;

        /// <summary>
        /// Priority of multiplication and division operators
        /// </summary>
        internal const int WMultDiv = 2;

        /// <summary>
        /// Priority of power operator
        /// </summary>
        internal const int WPower = 3;

        /// <summary>
        /// Priority of functions
        /// </summary>
        internal const int InvalidOperator = 4;

        #endregion Constants

        #region Fields and privates

        /// <summary>
        /// Specifies list of actions of the last calculated formula
        /// </summary>
        private List<ActionElement> _actions;

        /// <summary>
        /// Specifies keys and value dictionary. Keys are functions like "sin". Values are sybmbols like "A"
        /// </summary>
        private readonly Dictionary<string, char> _functionDic = new Dictionary<string, char>();

        /// <summary>
        /// Specifies functions list
        /// </summary>
        private readonly List<Operators> _functionList = new List<Operators>();

        /// <summary>
        /// Specifies digits list
        /// </summary>
        private readonly List<char> _digitList = new List<char>("0123456789");

        /// <summary>
        /// Specifies constants list
        /// </summary>
        private readonly List<char> _constants = new List<char> { X, Y, Z, Pi, E };

        /// <summary>
        /// Specifies operator and symbol dictionary. Keys are symbols like "+". Value are enum Operator like Operator.Plus
        /// </summary>
        private readonly Dictionary<char, Operators> _charToOperator = new Dictionary<char, Operators>();

        /// <summary>
        /// Specifies random
        /// </summary>
        private readonly Random _rnd = new Random();

        /// <summary>
        /// Fill variables, функции, краткие обозначения arithmetic operators, remove leading zero
        /// </summary>
        public OPN()
        {
            // Chars with codes 200 through 255 are added as constants, giving 56 coefficient
            // symbols; Calc maps each to coeff[code - 200], so the char with code 203 reads
            // coeff[3].
            for (long a = MinParam; a <= MaxParam; a++)
            {
                _constants.Add((char)a);
            }

            // Each function's Operators value, cast to char, becomes its one-character symbol in
            // the prepared formula; PrepareAndCheckError swaps call sites such as "sin(" for that
            // symbol.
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
            // Binary and comparison operators are keyed by their visible character.
            // PrepareAndCheckError produces ≥, ≤ and ≠ from >=, <=, <> and !=. ';' is a priority 0
            // operator that Calc evaluates to nothing, so in min(2;5) both arguments stay on the
            // stack for the two-operand function.
            AddOperators('+', Operators.Plus);
            AddOperators('-', Operators.Minus);
            AddOperators('*', Operators.Mult);
            AddOperators('/', Operators.Div);
            AddOperators('^', Operators.Power);
            AddOperators(';', Operators.PointComma);
            AddOperators('>', Operators.Big);
            AddOperators('≥', Operators.BigOrEq);
            AddOperators('<', Operators.Small);
            AddOperators('≤', Operators.SmallOrEq);
            AddOperators('=', Operators.Eq);
            AddOperators('≠', Operators.NoEq);

            // Registering each function symbol as an operator lets OperatorSearch, OperSearch and
            // IsOneOf treat function chars like other operators; they fall into the default
            // priority 4. Dictionary.Add throws on a duplicate key, so a symbol can be registered
            // only once.
            foreach (Operators func in _functionList)
            {
                AddOperators((char)func, func);
            }
        }

        /// <summary>
        /// Adds keys and values to function dictionary. Adds symbols to functon list
        /// </summary>
        /// <param name="name">Name of function (key)</param>
        /// <param name="operat">Operator (value)</param>
        private void AddFunction(string name, Operators operat)
        {
            // The list keeps registration order for the constructor loop, while the dictionary
            // lets GetName find the text name behind a symbol.
            _functionList.Add(operat);
            _functionDic.Add(name, (char)operat);
        }

        /// <summary>
        /// Adds symbol and operator to operator dictionary
        /// </summary>
        /// <param name="symbol">Char that represents operator (key)</param>
        /// <param name="oper">Operator (value)</param>
        private void AddOperators(char symbol, Operators oper)
        {
            // Dictionary.Add throws ArgumentException if the symbol is already a key.
            _charToOperator.Add(symbol, oper);
        }

        /// <summary>
        /// Checks if symbol 1) exists in operator dictionary; 2) equals one of operators from list
        /// </summary>
        /// <param name="symbol">Char that represents operator (key)</param>
        /// <param name="operators">Operator (value)</param>
        private bool IsOneOf(char symbol, params Operators[] operators)
        {
            // Chars that are not registered operators, such as digits or parentheses, give false.
            if (operators == null) return false;
            if (!_charToOperator.ContainsKey(symbol)) return false;
            Operators searchOper = _charToOperator[symbol];
            return operators.Any(oper => oper == searchOper);
        }

        /// <summary>
        /// Returns char that corresponds specified operators
        /// </summary>
        /// <param name="oper">Operator we want to return symbol for</param>
        private char GetChar(Operators oper)
        {
            // Scans all pairs for the first key mapped to oper; if none matches, the default
            // pair's key '\0' is returned. For a function this yields its enum-cast symbol.
            return _charToOperator
                .FirstOrDefault(a => a.Value == oper)
                .Key;
        }

        /// <summary>
        /// Returns function name for specified operator
        /// </summary>
        /// <param name="oper">Operator we want to return function name for</param>
        private string GetName(Operators oper)
        {
            // Looks up each function name's symbol in _charToOperator and returns the first name
            // whose symbol maps to oper, or null when oper is not a function.
            return _functionDic
                .FirstOrDefault(a => _charToOperator[a.Value] == oper)
                .Key;
        }

        /// <summary>
        /// Replaces first occurance of function name with char
        /// </summary>
        /// <param name="source">Formula</param>
        /// <param name="oper">Operator that needs replacing</param>
        private string Replace(string source, Operators oper)
        {
            // Matching the name together with "(" rewrites only call sites: "sin(x)" becomes the
            // Sin symbol followed by "(x)", while a bare "sin" stays and is later reported as an
            // unknown symbol. OpnReplaceEx rewrites every occurrence, not just the first.
            return source.OpnReplaceEx(GetName(oper) + "(", GetChar(oper).ToString(CultureInfo.InvariantCulture) + "(");
        }

        /// <summary>
        /// Returns: operators priority => 1) 0 - "<" and ">" and "≥" and "≤" and "=" and "≠" 2) 1 - "+" and "-"; 3) 2 - "*" and "/"; 4) "^"; 5) no operator found
        /// </summary>
        /// <param name="symbol">Arithmetic operator</param>
        /// <returns>First we look at the operator's priority. The higher it is, the first it will be calculated. When we come across several equal operators we go from left to right</returns>
        private int OperatorSearch(char symbol)
        {
            // Chars outside the dictionary, which include digits, '.', parentheses, constants and
            // '\0', get -1, which callers read as "not an operator".
            if (!_charToOperator.ContainsKey(symbol)) return -1;

            // Higher numbers bind tighter; Raspoz pops stacked operators whose priority is at
            // least that of the incoming one.
            switch (_charToOperator[symbol])
            {
                case Operators.PointComma:
                case Operators.Small:
                case Operators.SmallOrEq:
                case Operators.Big:
                case Operators.BigOrEq:
                case Operators.Eq:
                case Operators.NoEq:
                    // ';' shares the lowest priority with the comparisons, so "x+1<y*2" compares
                    // the finished x+1 with the finished y*2.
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
                    // Only function symbols reach this branch, so each function has priority 4,
                    // above ^; PrepareAndCheckError uses "> WPower" to recognise them.
                    return InvalidOperator;
            }
        }

        /// <summary>
        /// Checks if there is char that represents operator in operator dictionary
        /// </summary>
        /// <param name="symbol">Specified char</param>
        /// <returns>True, if parametr char is operator</returns>
        private bool OperSearch(char symbol)
        {
            // True for binary operators, comparisons, ';' and function symbols alike.
            return OperatorSearch(symbol) > -1;
        }

        /// <summary>
        /// Check if there is char that represents constant in constants list
        /// </summary>
        /// <param name="symbol">Specified char</param>
        /// <returns>True, if parametr char is constant</returns>
        private bool ConstantaSearch(char symbol)
        {
            // Linear search over x, y, z, p, e and the 56 coefficient chars.
            return _constants.IndexOf(symbol) > -1;
        }

        /// <summary>
        /// Checks if char is dot
        /// </summary>
        /// <param name="symbol">Specified char</param>
        private bool IsPoint(char symbol)
        {
            return symbol == '.';
        }

        /// <summary>
        /// Check if there is char that represent digit in digits list
        /// </summary>
        /// <param name="symbol">Specified char</param>
        /// <returns>True, if parametr char is digit</returns>
        private bool DigitSearch(char symbol)
        {
            // Only ASCII 0 to 9 count; other Unicode digits end up as unknown symbols.
            return _digitList.IndexOf(symbol) > -1;
        }

        /// <summary>
        /// Deletes spaces, convert formula into lower case. Checks formula for errors: 1) there can't be operator in the first one; 2) there can't be two operators;
        /// 3) there can't be a comma error; 4) an the end there can't be operator; 5) last scob always shuts the first scob 6) there is always
        /// number or constatnt after opertors;...
        /// </summary>
        /// <param name="expression">Formula</param>
        /// <returns>If everything is correct - formula otherwise error</returns>
        private string PrepareAndCheckError(string expression)
        {
            // LastError is cleared first because Calc judges success only by whether this method
            // left it empty; each error path below sets it and returns the partly prepared text.
            LastError = string.Empty;
            if (expression == null)
            {
                // A null formula is reported the same way as an empty one and yields an empty
                // string.
                LastError = Resources.OPN_ExpressionEmpty;
                return string.Empty;
            }

            // All spaces are removed, so "s i n(x)" is read as "sin(x)" and "1 2" as 12.
            string exp = expression.OpnReplaceEx(" ", "");
            if (string.IsNullOrEmpty(exp))
            {
                LastError = Resources.OPN_ExpressionEmpty;
                return exp;
            }

            // Only *, / and ^ are rejected at the start; a leading - or + is rewritten further
            // down.
            if (IsOneOf(expression.First(), Operators.Mult, Operators.Div, Operators.Power))
            {
                LastError = Resources.OPN_WrongFisrtOperator;
                return exp;
            }

            // Because there are no unary operators, a minus right after an opening parenthesis
            // becomes multiplication by (0-1): "(-x)" turns into "((0-1)*x)". A plus in that place
            // is simply dropped.
            exp = exp.OpnReplaceEx("(-", "((0-1)*");
            exp = exp.OpnReplaceEx("(+", "(");
            // exp becomes the constant e with ^, so "exp(2)" reads as e^(2), which CalcMachine
            // later evaluates with Math.Exp.
            exp = exp.OpnReplaceEx("exp", 'e' + "^");
            // Commas become decimal points here, and the text is lower-cased only at this point,
            // so any replacement above this line is case-sensitive. Only ASCII letters are
            // lower-cased, so coefficient symbols (codes 200 to 255) keep their slots.
            exp = new string(exp.OpnReplaceEx(Comma.ToString(CultureInfo.InvariantCulture), ".")
                .Select(c => c < 128 ? char.ToLowerInvariant(c) : c).ToArray());
            // Two-character comparisons are folded into the single chars registered in the
            // constructor, so each operator is one char from here on; "<>" and "!=" both become ≠.
            exp = exp.OpnReplaceEx("<=", "≤");
            exp = exp.OpnReplaceEx(">=", "≥");
            exp = exp.OpnReplaceEx("<>", "≠");
            exp = exp.OpnReplaceEx("!=", "≠");

            // A leading minus becomes (0-1)*, so "-x^2" evaluates as (0-1)*x^2 = -(x^2), because ^
            // binds tighter than *.
            if (exp.First() == GetChar(Operators.Minus))
            {
                exp = "(0-1)*" + exp.Substring(1);
            }

            // Longer names go first because a shorter name plus "(" can occur inside a longer
            // call: replacing "sin(" before "arcsin(" would leave "arc" followed by the Sin
            // symbol. The same holds for tg inside ctg, cos inside arccos and sec inside cosec.
            exp = Replace(exp, Operators.Arcsinh);
            exp = Replace(exp, Operators.Arccosh);
            exp = Replace(exp, Operators.Arctgh);
            exp = Replace(exp, Operators.Arcsin);
            exp = Replace(exp, Operators.Arccos);
            exp = Replace(exp, Operators.Arcctg);
            exp = Replace(exp, Operators.Arctg);
            exp = Replace(exp, Operators.Sinh);
            exp = Replace(exp, Operators.Cosh);
            exp = Replace(exp, Operators.Ctgh);
            exp = Replace(exp, Operators.Tgh);
            exp = Replace(exp, Operators.Sin);
            exp = Replace(exp, Operators.Cos);
            exp = Replace(exp, Operators.Ctg);
            exp = Replace(exp, Operators.Tg);
            exp = Replace(exp, Operators.Cosec);
            exp = Replace(exp, Operators.Sec);
            exp = Replace(exp, Operators.Ln);
            exp = Replace(exp, Operators.Log);
            exp = Replace(exp, Operators.Random);
            exp = Replace(exp, Operators.Abs);
            exp = Replace(exp, Operators.Sign);
            exp = Replace(exp, Operators.Min);
            exp = Replace(exp, Operators.Max);
            // After this step p is the pi constant and no multi-letter word is expected to remain;
            // any letter other than x, y, z, p or e fails the unknown-symbol check below.
            exp = exp.OpnReplaceEx("pi", Pi.ToString(CultureInfo.InvariantCulture));

            // A plus at position 0 is dropped; a plus anywhere else is left alone.
            int pos = exp.IndexOf(GetChar(Operators.Plus));
            if (pos == 0)
            {
                exp = exp.Substring(1);
            }

            // The loop looks at each char together with its successor; countScob drops on '(' and
            // rises on ')', so a positive value means a ')' without a matching '('.
            int endPos = exp.Length - 1;
            int countScob = 0;
            for (int i = 0; i < exp.Length; i++)
            {
                // -5 is below every priority, so on the last char, which has no successor, each
                // test that compares the two priorities fails.
                int thisStep = -5;
                int nextStep = -5;
                if (i < endPos)
                {
                    thisStep = OperatorSearch(exp[i]);
                    nextStep = OperatorSearch(exp[i + 1]);
                }

                // A constant followed by '.', as in "x.5", is rejected; numbers may contain a
                // point, constants may not.
                if ((i < endPos) && this.ConstantaSearch(exp[i]) && this.IsPoint(exp[i + 1]))
                {
                    LastError = Resources.OPN_CommaInConst;
                    return exp;
                }

                // A digit, point or constant directly before a function symbol, as in "2sin(x)",
                // is an error; Raspoz supplies implicit multiplication only between numbers and
                // constants.
                if (this.DigitSearch(exp[i]) || this.ConstantaSearch(exp[i]) || this.IsPoint(exp[i]))
                {
                    if (nextStep > WPower)
                    {
                        LastError = Resources.OPN_OperatorMissed;
                        return exp;
                    }
                }

                // Two adjacent operators of priority 0 to 3 are rejected, so "2*-3" fails and must
                // be written "2*(-3)", which the "(-" rewrite above turns into a valid product.
                if ((thisStep < InvalidOperator) && (nextStep < InvalidOperator) && (thisStep > -1) && (nextStep > -1))
                {
                    LastError = Resources.OPN_TwoOperator;
                    return exp;
                }
                // An empty pair "()" is rejected.
                if ((i < endPos) && (exp[i] == OpenScob) && (exp[i + 1] == CloseScob))
                {
                    LastError = Resources.OPN_EmptyScob;
                    return exp;
                }
                // ")(" is rejected because groups are never multiplied implicitly.
                if ((i < endPos) && (exp[i] == CloseScob) && (exp[i + 1] == OpenScob))
                {
                    LastError = Resources.OPN_MissedScobOperator;
                    return exp;
                }

                // An operator of priority 0 to 3 right after '(' is rejected, e.g. "(*2)"; "(-"
                // and "(+" were already rewritten above, and a function symbol after '(' is
                // allowed.
                if ((exp[i] == OpenScob) && (nextStep < InvalidOperator) && (nextStep > -1))
                {
                    LastError = Resources.OPN_MissedNumberOperator;
                    return exp;
                }
                // An operator of priority 0 to 3 just before ')' is rejected, e.g. "(2+)".
                if ((i < endPos) && (exp[i + 1] == CloseScob) && (thisStep < InvalidOperator) && (thisStep > -1))
                {
                    LastError = Resources.OPN_ExtraOperator;
                    return exp;
                }

                // A number or constant directly before '(' is rejected, so "2(x+1)" must be
                // written "2*(x+1)".
                if (i < endPos)
                {
                    if (this.DigitSearch(exp[i]) || this.ConstantaSearch(exp[i]) || this.IsPoint(exp[i]))
                    {
                        if (exp[i + 1] == OpenScob)
                        {
                            LastError = Resources.OPN_MissedOperatorNumberScob;
                            return exp;
                        }
                    }
                }

                // ')' directly before a function symbol, as in "(x)sin(y)", is rejected.
                if ((i < endPos) && (nextStep > WPower) && (exp[i] == CloseScob))
                {
                    LastError = Resources.OPN_MissedOperatorFuncScob;
                    return exp;
                }

                // ')' directly before a number, point or constant, as in "(x)2", is rejected.
                if (i < endPos)
                {
                    if (this.DigitSearch(exp[i + 1]) || this.IsPoint(exp[i + 1]) || this.ConstantaSearch(exp[i + 1]))
                    {
                        if (exp[i] == CloseScob)
                        {
                            LastError = Resources.OPN_MissedOperatorNumberScob;
                            return exp;
                        }
                    }
                }

                // As ')' raises the count and '(' lowers it, a positive value means more
                // parentheses were closed than opened so far; "x)+(1" fails at its first ')'.
                if (exp[i] == CloseScob)
                {
                    countScob++;
                    if (countScob > 0)
                    {
                        LastError = Resources.OPN_ClosedUnopenedScob;
                        return exp;
                    }
                }
                else if (exp[i] == OpenScob)
                {
                    countScob--;
                }
                else if (!this.DigitSearch(exp[i]) && !this.OperSearch(exp[i]) && !this.IsPoint(exp[i]) && !this.ConstantaSearch(exp[i]))
                {
                    // Anything that is not a digit, operator, point, constant or parenthesis is
                    // reported together with the offending char, which also catches misspelled
                    // function names.
                    LastError = Resources.OPN_UnknownSymbol + exp[i] + Resources.OPN_OrFuncionWrong;
                    return exp;
                }
            }

            // A count of -2 means two '(' are still open and is reported as two missing closing
            // parentheses.
            if (countScob != 0)
            {
                if (countScob < 0)
                {
                    LastError = Resources.OPN_Missed + (-countScob).ToString(CultureInfo.InvariantCulture) + Resources.OPN_CloseScob;
                }
                if (countScob > 0)
                {
                    LastError = Resources.OPN_Missed + countScob.ToString(CultureInfo.InvariantCulture) + Resources.OPN_OpenScob;
                }

                return exp;
            }

            // A trailing operator of any kind, including a function symbol with no argument, is
            // reported; this check runs only when the parentheses balance.
            if (this.OperSearch(exp[endPos]))
            {
                LastError = Resources.OPN_ExtraOperatorInEnd;
            }

            return exp;
        }

        /// <summary>
        /// Prepares string for calculation. Converts formula to be a correct one 
        /// </summary>
        /// <param name="strPol">Formula, that is checked for errors</param>
        /// <returns>Converted formula</returns>
        private string Raspoz(string strPol)
        {            
            // first controls whether the loop advances i: the number branch leaves i on the char
            // after the number, so the next pass must handle that char without stepping over it.
            bool first = true;

            // opn collects the postfix result; each number is ended with a comma so Calc can tell
            // adjacent numbers apart, e.g. "2+3" becomes "2,3,+".
            string opn = string.Empty;
            StackOpn<char> stackPol = new StackOpn<char>();

            // '\0' marks the end of the text; the number loop stops on it, and the main loop
            // drains the operator stack when it reaches it.
            strPol += '\0';

            int endPos = strPol.Length - 1;
            int numberLen = 0;
            // i starts at -1 because the first pass increments it before reading.
            int i = -1;
            while (i < endPos + 1)
            {
                if (first)
                {
                    i++;
                }

                first = true;
                // Tracks whether the number being read already contains a point.
                bool pointYto = false;

                if (strPol[i] != '\0')
                {
                    // A constant is emitted at once. When a digit or constant follows, as in "xy"
                    // or "x2", the constant's own slot is overwritten with '*' and falls through
                    // to the operator code, so "xy" becomes "xy*".
                    if (ConstantaSearch(strPol[i]))
                    {
                        numberLen++;
                        opn += strPol[i];
                        if ((i < endPos) && (DigitSearch(strPol[i + 1]) || ConstantaSearch(strPol[i + 1])))
                        {
                            strPol = strPol.SetChar(i, GetChar(Operators.Mult));
                        }
                        else
                        {
                            // Otherwise nothing more is done with this char.
                            continue;
                        }
                    }

                    // A number may start with a point, as in ".5"; the loop gathers digits and
                    // points into opn.
                    if (DigitSearch(strPol[i]) || strPol[i].IsPoint())
                    {
                        first = false;
                        if (strPol[i].IsPoint())
                        {
                            pointYto = true;
                        }

                        while (DigitSearch(strPol[i]) || strPol[i].IsPoint())
                        {
                            numberLen++;
                            opn += strPol[i];
                            i++;

                            // A second point in the same number, as in "1.2.3", stops the
                            // conversion with an error.
                            if (strPol[i].IsPoint() & pointYto)
                            {
                                LastError = Resources.OPN_TwoOrMoreCommaNumber;
                                return opn;
                            }
                            if (strPol[i].IsPoint()) pointYto = true;
                        }
                        // A number at the very end is closed with a comma and the loop is left;
                        // the operator stack is drained after the loop.
                        if (strPol[i] == '\0')
                        {
                            opn += Comma;
                            break;
                        }

                        numberLen++;
                        opn += Comma;

                        // If an operator or parenthesis follows, the loop continues with first
                        // still false, so that char is handled on the next pass.
                        if (!ConstantaSearch(strPol[i]))
                        {
                            continue;
                        }

                        // A number followed by a constant, as in "2x", gets an implicit
                        // multiplication: i steps back onto the number's last digit, already
                        // copied to opn, that slot becomes '*' and is handled as an operator
                        // below, and first makes the next pass move on to the constant. "2x"
                        // becomes "2,x*".
                        first = true;
                        i--;
                        strPol = strPol.SetChar(i, GetChar(Operators.Mult));
                    }

                    // Opening parentheses sit on the operator stack as barriers; OperatorSearch
                    // gives '(' -1, so the popping loop below never passes one.
                    if (strPol[i] == OpenScob)
                    {
                        stackPol.Push(OpenScob);
                    }
                    else if (strPol[i] == CloseScob)
                    {
                        // A closing parenthesis moves each stacked operator above the matching '('
                        // to the output and discards the '('. A function symbol pushed before its
                        // '(' stays below it and is emitted later by a following operator or by
                        // the final drain, e.g. "2*sin(x)" becomes "2,x" then Sin then "*".
                        char cpop;
                        do
                        {
                            cpop = stackPol.Pop();
                            if (cpop != OpenScob)
                            {
                                numberLen++;
                                opn += cpop;
                            }
                        } while (cpop != OpenScob);
                    }

                    // For any other char OperatorSearch decides: -1 means there is nothing to
                    // stack, while an operator is pushed after popping stacked operators of higher
                    // or equal priority.
                    if (strPol[i] != OpenScob && strPol[i] != CloseScob)
                    {
                        int nspoz = OperatorSearch(strPol[i]);
                        if (stackPol.IsEmpty() && nspoz > -1)
                        {
                            stackPol.Push(strPol[i]);
                        }
                        else if (!stackPol.IsEmpty() && nspoz > -1)
                        {
                            char spop = stackPol.Pop();

                            int noldpoz = OperatorSearch(spop);

                            // Only an incoming operator of priority 0 to 3 pops; a function symbol
                            // (4) is simply stacked. Popping on equal priority makes operators
                            // left-associative, so "8-3-2" is (8-3)-2 = 3 and "2^3^2" is (2^3)^2 =
                            // 64.
                            if (noldpoz >= nspoz && ((1 <= nspoz && nspoz <= 3) || nspoz == 0))
                            {
                                // Popping continues until the stack empties or a lower priority or
                                // '(' (priority -1) is on top; that last popped char is pushed
                                // back, and '\0' marks that nothing needs to go back.
                                while (noldpoz > -1 && noldpoz >= nspoz)
                                {
                                    numberLen++;
                                    opn += spop;
                                    spop = '\0';
                                    if (stackPol.IsEmpty()) break;
                                    spop = stackPol.Pop();
                                    noldpoz = OperatorSearch(spop);
                                }

                                if (spop != '\0')
                                    stackPol.Push(spop);
                                stackPol.Push(strPol[i]);
                            }
                            else
                            {
                                // The popped operator had lower priority, or the incoming char is
                                // a function symbol, so both go back with the new one on top.
                                stackPol.Push(spop);
                                stackPol.Push(strPol[i]);
                            }
                        }
                    }
                }
                else
                {
                    // At the '\0' terminator all remaining operators are appended in stack order.
                    while (!stackPol.IsEmpty())
                    {
                        numberLen++;
                        opn += stackPol.Pop();
                    }
                    break;
                }
            }

            //---------Очистка стека и подготовка к анилизу формулы----------------------//

            while (!stackPol.IsEmpty())
            {
                // Drains the stack left behind when a number at the end broke out of the loop.
                numberLen++;
                opn += stackPol.Pop();
            }
            return opn;
        }

        /// <summary>
        /// Adds element to action list
        /// </summary>
        /// <param name="element">Action element</param>
        private void Add(ActionElement element)
        {
            _actions.Add(element);
        }

        /// <summary>
        /// Adds action by enum ID
        /// </summary>
        /// <param name="action">Action ID</param>
        private void Add(int action)
        {
            Add(new ActionElement(action));
        }

        /// <summary>
        /// Adds action with default value
        /// </summary>
        /// <param name="action">Action ID</param>
        /// <param name="value">Value</param>
        private void Add(int action, double value)
        {
            // Used for literal numbers (action 6), whose value CalcMachine pushes back on replay.
            Add(new ActionElement(action, value));
        }

        /// <summary>
        /// Returns cotangence
        /// </summary>
        /// <param name="value">Value</param>
        /// <returns>Cotangence</returns>
        private double Cotan(double value)
        {
            // Cotangent as cos/sin; at 0 the sine is 0 and the double division gives infinity.
            return Math.Cos(value) / Math.Sin(value);
        }

        /// <summary>
        /// Returns hyperbolic cotangence
        /// </summary>
        /// <param name="value">Value</param>
        /// <returns>Hyperbolic cotangence</returns>
        private double Cotanh(double value)
        {
            // At 0 tanh is 0, so the result is infinity.
            return 1 / Math.Tanh(value);
        }

        /// <summary>
        /// Returns arcus cotangence
        /// </summary>
        /// <param name="value">Value</param>
        /// <returns>Arcus cotangence</returns>
        private double Arccotan(double value)
        {
            // Equals atan(1/v), since atan then tan returns v: v = 1 gives atan(1) = pi/4 ≈ 0.785,
            // and a negative v gives a negative angle.
            return Math.Atan(1 / Math.Tan(Math.Atan(value)));
        }

        /// <summary>
        /// Returns hyperbolic arcus sinus
        /// </summary>
        /// <param name="value">Value</param>
        /// <returns>Hyperbolic arcus sinus</returns>
        private double Arcsinh(double value)
        {
            // ln(v + sqrt(v² + 1)); v = 0 gives ln(1) = 0.
            return Math.Log(value + Math.Sqrt(value * value + 1));
        }

        /// <summary>
        /// Returns hyperbolic arcus cosinus
        /// </summary>
        /// <param name="value">Value</param>
        /// <returns>Hyperbolic arcus cosinus</returns>
        private double Arccosh(double value)
        {
            // ln(v + sqrt(v² - 1)) is real only for v >= 1; v = 1 gives 0, and below 1 Math.Sqrt
            // yields NaN.
            return Math.Log(value + Math.Sqrt(value * value - 1));
        }

        /// <summary>
        /// Returns hyperbolic arcus tangence
        /// </summary>
        /// <param name="value">Value</param>
        /// <returns>Hyperbolic arcus tangence</returns>
        private double Arctanh(double value)
        {
            // Half the log of (1 + v)/(1 - v): v = 0.5 gives ln(3)/2 ≈ 0.549, and v = 1 divides by
            // zero and gives infinity.
            return Math.Log((1 + value) / (1 - value)) / 2;
        }

        /// <summary>
        /// Returns secans
        /// </summary>
        /// <param name="value">Value</param>
        /// <returns>Secans</returns>
        private double Sec(double value)
        {
            return 1d / Math.Cos(value);
        }

        /// <summary>
        /// Returns cosecans
        /// </summary>
        /// <param name="value">Value</param>
        /// <returns>Cosecans</returns>
        private double Cosec(double value)
        {
            return 1d / Math.Sin(value);
        }

        /// <summary>
        /// Converts boolean value to number
        /// </summary>
        /// <param name="val">Boolean value</param>
        /// <returns>1 for true, 0 for false</returns>
        private static double ToDouble(bool val)
        {
            // Comparison results enter the number stack as 1 or 0, so they can take part in
            // further arithmetic, e.g. (x>0)*x.
            return val ? 1 : 0;
        }

        #endregion Fields and privates

        #region Property

        /// <summary>
        /// Gets status of calculation
        /// </summary>
        public bool IsCalculated
        {
            get
            {
                // Reports whether _actions holds a recorded formula; it stays true after a later
                // Calc that fails before replacing the action list.
                return _actions != null && _actions.Count > 0;
            }
        }

        /// <summary>
        /// Gets last error
        /// </summary>
        public string LastError { get; private set; }

        #endregion Property

        #region Methods

        /// <summary>
        /// Passes no coefficient array, so a formula with coefficient symbols fails when it reaches
        /// one. IsEmptyFormula is not read here.
        /// </summary>
        public bool Calc(OpnArgs args, out double result)
        {
            return Calc(args.Expression, out result, args.X, args.Y, args.Z, null);
        }

        /// <summary>
        /// Calculates result from formula
        /// </summary>
        /// <param name="expression">Formula</param>
        /// <param name="result">Returns parameter diagonal</param>
        /// <param name="x">Value of variable x</param>
        /// <param name="y">Value of variable y</param>
        /// <param name="z">Value of variable z</param>
        /// <param name="coeff">Коеффициенты алгоритма</param>
        /// <returns>True, if parser work fine</returns>
        public bool Calc(string expression, out double result, double x = 0, double y = 0, double z = 0, double[] coeff = null)
        {
            // result is 0 on each early error return; PrepareAndCheckError sets LastError again as
            // it runs.
            LastError = string.Empty;
            result = 0;

            // Errors from preparation or conversion leave _actions as it was before this call.
            string opn = PrepareAndCheckError(expression);
            if (!String.IsNullOrEmpty(LastError))
                return false;

            // A formula that is just a plain number is returned without conversion and recorded
            // as a single literal step, so CalcMachine replays that number.
            if (!opn.Contains("(") && double.TryParse(opn, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
            {
                _actions = new List<ActionElement> { new ActionElement(6, result) };
                return true;
            }
            // After conversion each number in opn ends with a comma and each operator follows its
            // operands.
            opn = Raspoz(opn);
            if (!String.IsNullOrEmpty(LastError))
                return false;

            // The action list is replaced only here, after both preparation steps have succeeded.
            _actions = new List<ActionElement>();

            StackOpn<double> soperands = new StackOpn<double>();

            // ind and first work as in Raspoz: after a number ind rests on its closing comma, and
            // first keeps the next pass from skipping it.
            int ind = -1;

            bool first = true;
            while (ind < opn.Length - 1)
            {
                if (first)
                {
                    ind++;
                }

                first = true;
                if (opn[ind] != Comma)
                {
                    // Each constant pushes its current value and records an action code that
                    // CalcMachine maps back to the same source: 0 to 2 for x, y and z, 3 for pi, 4
                    // for e and 5 for a coefficient.
                    if (ConstantaSearch(opn[ind]))
                    {
                        switch (opn[ind])
                        {
                            case 'x':
                                soperands.Push(x);
                                Add(0);
                                break;
                            case 'y':
                                soperands.Push(y);
                                Add(1);
                                break;
                            case 'z':
                                soperands.Push(z);
                                Add(2);
                                break;
                            case 'p':
                                soperands.Push(Math.PI);
                                Add(new ActionElement(3));
                                break;
                            case 'e':
                                soperands.Push(Math.E);
                                Add(4);
                                break;
                            default:
                                // Coefficient chars hold codes 200 to 255; subtracting MinParam
                                // gives the coeff index, which is also stored in IntValue so
                                // CalcMachine can read from the array it is given later.
                                long char8Param = opn[ind] - MinParam;
                                soperands.Push(coeff[char8Param]);
                                Add(new ActionElement(5, (int)char8Param));
                                break;
                        }
                        continue;
                    }

                    // Digits are gathered up to the comma Raspoz added after each number and
                    // parsed with the invariant culture, since PrepareAndCheckError turned decimal
                    // commas into points.
                    if (DigitSearch(opn[ind]) || opn[ind].IsPoint())
                    {
                        first = false;
                        string numberStr = string.Empty;

                        while (opn[ind] != ',')
                        {
                            numberStr += opn[ind++];
                        }

                        double number = double.Parse(numberStr, CultureInfo.InvariantCulture);

                        // Literals are recorded as action 6 with their value, so replay pushes the
                        // same number.
                        Add(6, number);
                        soperands.Push(number);

                        continue;
                    }

                    // Operators pop their operands and push the result while recording codes 7 to
                    // 41; ';' matches no case and records nothing.
                    if (OperSearch(opn[ind]))
                    {
                        double a;
                        switch (_charToOperator[opn[ind]])
                        {
                            case Operators.Plus:
                                // + and * pop both operands in either order because they commute.
                                soperands.Push(soperands.Pop() + soperands.Pop());
                                Add(7);
                                break;
                            case Operators.Minus:
                                // The first pop is the right operand: for "5-3" it pops 3, then 5,
                                // and pushes -3 + 5 = 2.
                                soperands.Push(-soperands.Pop() + soperands.Pop());
                                Add(8);
                                break;
                            case Operators.Mult:
                                soperands.Push(soperands.Pop() * soperands.Pop());
                                Add(9);
                                break;
                            case Operators.Div:
                                // Division and power pop the right operand first into a, so order
                                // is kept: "8/2" pushes 8/2 = 4.
                                a = soperands.Pop();
                                soperands.Push(soperands.Pop() / a);
                                Add(10);
                                break;
                            case Operators.Power:
                                a = soperands.Pop();
                                soperands.Push(Math.Pow(soperands.Pop(), a));
                                Add(11);
                                break;
                            case Operators.Sin:
                                // Functions pop the single argument that postfix order placed just
                                // before their symbol.
                                soperands.Push(Math.Sin(soperands.Pop()));
                                Add(12);
                                break;
                            case Operators.Cos:
                                soperands.Push(Math.Cos(soperands.Pop()));
                                Add(13);
                                break;
                            case Operators.Tg:
                                soperands.Push(Math.Tan(soperands.Pop()));
                                Add(14);
                                break;
                            case Operators.Ctg:
                                soperands.Push(Cotan(soperands.Pop()));
                                Add(15);
                                break;
                            case Operators.Sec:
                                soperands.Push(Sec(soperands.Pop()));
                                Add(16);
                                break;
                            case Operators.Cosec:
                                soperands.Push(Cosec(soperands.Pop()));
                                Add(17);
                                break;
                            case Operators.Sinh:
                                soperands.Push(Math.Sinh(soperands.Pop()));
                                Add(18);
                                break;
                            case Operators.Cosh:
                                soperands.Push(Math.Cosh(soperands.Pop()));
                                Add(19);
                                break;
                            case Operators.Tgh:
                                soperands.Push(Math.Tanh(soperands.Pop()));
                                Add(20);
                                break;
                            case Operators.Ctgh:
                                soperands.Push(Cotanh(soperands.Pop()));
                                Add(21);
                                break;
                            case Operators.Ln:
                                // Math.Log gives NaN for a negative argument and negative infinity
                                // for 0; such values flow on without setting LastError.
                                soperands.Push(Math.Log(soperands.Pop()));
                                Add(22);
                                break;
                            case Operators.Log:
                                soperands.Push(Math.Log10(soperands.Pop()));
                                Add(23);
                                break;
                            case Operators.Arcsin:
                                soperands.Push(Math.Asin(soperands.Pop()));
                                Add(24);
                                break;
                            case Operators.Arccos:
                                soperands.Push(Math.Acos(soperands.Pop()));
                                Add(25);
                                break;
                            case Operators.Arctg:
                                soperands.Push(Math.Atan(soperands.Pop()));
                                Add(26);
                                break;
                            case Operators.Arcctg:
                                soperands.Push(Arccotan(soperands.Pop()));
                                Add(27);
                                break;
                            case Operators.Arcsinh:
                                soperands.Push(Arcsinh(soperands.Pop()));
                                Add(28);
                                break;
                            case Operators.Arccosh:
                                soperands.Push(Arccosh(soperands.Pop()));
                                Add(29);
                                break;
                            case Operators.Arctgh:
                                soperands.Push(Arctanh(soperands.Pop()));
                                Add(30);
                                break;
                            case Operators.Random:
                                // Gives a value in [0, n) for a positive n; recorded as action 31,
                                // so CalcMachine draws a new number on each replay.
                                soperands.Push(_rnd.NextDouble() * soperands.Pop());
                                Add(31);
                                break;
                            case Operators.Abs:
                                soperands.Push(Math.Abs(soperands.Pop()));
                                Add(32);
                                break;
                            case Operators.Sign:
                                var val = soperands.Pop();
                                // Neither comparison holds for 0 or NaN, so both give 0.
                                if (val > 0) soperands.Push(1);
                                else if (val < 0) soperands.Push(-1);
                                else soperands.Push(0);
                                Add(33);
                                break;
                            case Operators.Min:
                                // Both operands come from the stack, so "min(2;5)" works because
                                // ';' left both 2 and 5 there.
                                soperands.Push(Math.Min(soperands.Pop(), soperands.Pop()));
                                Add(34);
                                break;
                            case Operators.Max:
                                soperands.Push(Math.Max(soperands.Pop(), soperands.Pop()));
                                Add(35);
                                break;
                            case Operators.Small:
                                // The right operand is popped first, so right > left here means
                                // left < right: "2<5" gives 1.
                                soperands.Push(ToDouble(soperands.Pop() > soperands.Pop()));
                                Add(36);
                                break;
                            case Operators.SmallOrEq:
                                soperands.Push(ToDouble(soperands.Pop() >= soperands.Pop()));
                                Add(37);
                                break;
                            case Operators.Big:
                                // The same reversal applies: right < left means left > right.
                                soperands.Push(ToDouble(soperands.Pop() < soperands.Pop()));
                                Add(38);
                                break;
                            case Operators.BigOrEq:
                                soperands.Push(ToDouble(soperands.Pop() <= soperands.Pop()));
                                Add(39);
                                break;
                            case Operators.Eq:
                                soperands.Push(ToDouble(soperands.Pop() == soperands.Pop()));
                                Add(40);
                                break;
                            case Operators.NoEq:
                                soperands.Push(ToDouble(soperands.Pop() != soperands.Pop()));
                                Add(41);
                                break;
                        }
                    }
                }
            }

            // The top of the stack is the result, and success also requires the stack to be empty
            // afterwards, so text that leaves extra values, such as "2;3", gives 3 but returns
            // false.
            result = soperands.Pop();
            return soperands.IsEmpty();
        }

        /// <summary>
        /// Calls actions one by one using action list calculates result and 
        /// </summary>
        /// <param name="result">Returns result - parametr asb</param>
        /// <param name="x">Value of variable x</param>
        /// <param name="y">Value of variable y</param>
        /// <param name="z">Value of variable z</param>
        /// <returns>Result of evaluating formula</returns>
        public bool CalcMachine(out double result, double x = 0, double y = 0, double z = 0)
        {
            // Replays without coefficients; a recorded coefficient step (action 5) needs the
            // overload that takes coeff.
            return CalcMachine(out result, x, y, z, null);
        }

        /// <summary>
        /// Calls actions one by one using action list calculates result and return
        /// </summary>
        /// <param name="result">Returns result - parametr asb</param>
        /// <param name="x">Value of variable x</param>
        /// <param name="y">Value of variable y</param>
        /// <param name="z">Value of variable z</param>
        /// <param name="coeff">Paramters of formula algorithm</param>
        /// <returns>True, if parser work fine</returns>
        public bool CalcMachine(out double result, double x, double y, double z, double[] coeff)
        {
            result = 0;
            // Fails until a Calc has recorded actions.
            if (_actions == null) return false;
            if (_actions.Count == 0) return false;

            // A fixed array serves as the number stack, so depth is limited to 9999 values; index
            // 0 stays unused because pushes increment curSimbol before writing.
            double[] numbers = new double[10000];
            // curSimbol is the index of the top value; 0 means empty.
            int curSimbol = 0;

            for (int i = 0; i < _actions.Count; i++)
            {
                switch (_actions[i].Action)
                {
                    // Codes 0 to 6 push one value each, matching the pushes Calc recorded.
                    case 0:
                        curSimbol++;
                        numbers[curSimbol] = x;
                        break;
                    case 1:
                        curSimbol++;
                        numbers[curSimbol] = y;
                        break;
                    case 2:
                        curSimbol++;
                        numbers[curSimbol] = z;
                        break;
                    case 3:
                        curSimbol++;
                        numbers[curSimbol] = Math.PI;
                        break;
                    case 4:
                        curSimbol++;
                        numbers[curSimbol] = Math.E;
                        break;
                    case 5:
                        curSimbol++;
                        // IntValue holds the index computed in Calc, so coeff must have more
                        // elements than that index.
                        numbers[curSimbol] = coeff[_actions[i].IntValue];
                        break;
                    case 6:
                        curSimbol++;
                        numbers[curSimbol] = _actions[i].Value;
                        break;
                    // Binary codes lower the top index by one, leaving the left operand at
                    // curSimbol and the right at curSimbol + 1. For x - 3 with x = 5 the steps 0,
                    // 6(3), 8 put 5 at 1 and 3 at 2, then set numbers[1] = -3 + 5 = 2.
                    case 7:
                        curSimbol--;
                        numbers[curSimbol] = numbers[curSimbol + 1] + numbers[curSimbol];
                        break;
                    case 8:
                        curSimbol--;
                        numbers[curSimbol] = -numbers[curSimbol + 1] + numbers[curSimbol];
                        break;
                    case 9:
                        curSimbol--;
                        numbers[curSimbol] = numbers[curSimbol + 1] * numbers[curSimbol];
                        break;
                    case 10:
                        curSimbol--;
                        numbers[curSimbol] = numbers[curSimbol] / numbers[curSimbol + 1];
                        break;
                    case 11:
                        curSimbol--;
                        // When the base lies within about 1e-10 of Math.E, which the e constant
                        // pushes and "exp(" produces, the power is computed with Math.Exp; Calc's
                        // own pass uses Math.Pow.
                        if ((numbers[curSimbol] > 2.7182818284) && (numbers[curSimbol] < 2.7182818286))
                        {
                            numbers[curSimbol] = Math.Exp(numbers[curSimbol + 1]);
                        }
                        else
                        {
                            numbers[curSimbol] = Math.Pow(numbers[curSimbol], numbers[curSimbol + 1]);
                        }
                        break;
                    // Codes 12 to 33 are one-argument functions that overwrite the top value in
                    // place without moving curSimbol.
                    case 12:
                        numbers[curSimbol] = Math.Sin(numbers[curSimbol]);
                        break;
                    case 13:
                        numbers[curSimbol] = Math.Cos(numbers[curSimbol]);
                        break;
                    case 14:
                        numbers[curSimbol] = Math.Tan(numbers[curSimbol]);
                        break;
                    case 15:
                        numbers[curSimbol] = Cotan(numbers[curSimbol]);
                        break;
                    case 16:
                        numbers[curSimbol] = Sec(numbers[curSimbol]);
                        break;
                    case 17:
                        numbers[curSimbol] = Cosec(numbers[curSimbol]);
                        break;
                    case 18:
                        numbers[curSimbol] = Math.Sinh(numbers[curSimbol]);
                        break;
                    case 19:
                        numbers[curSimbol] = Math.Cosh(numbers[curSimbol]);
                        break;
                    case 20:
                        numbers[curSimbol] = Math.Tanh(numbers[curSimbol]);
                        break;
                    case 21:
                        numbers[curSimbol] = Cotanh(numbers[curSimbol]);
                        break;
                    case 22:
                        numbers[curSimbol] = Math.Log(numbers[curSimbol]);
                        break;
                    case 23:
                        numbers[curSimbol] = Math.Log10(numbers[curSimbol]);
                        break;
                    case 24:
                        numbers[curSimbol] = Math.Asin(numbers[curSimbol]);
                        break;
                    case 25:
                        numbers[curSimbol] = Math.Acos(numbers[curSimbol]);
                        break;
                    case 26:
                        numbers[curSimbol] = Math.Atan(numbers[curSimbol]);
                        break;
                    case 27:
                        numbers[curSimbol] = Arccotan(numbers[curSimbol]);
                        break;
                    case 28:
                        numbers[curSimbol] = Arcsinh(numbers[curSimbol]);
                        break;
                    case 29:
                        numbers[curSimbol] = Arccosh(numbers[curSimbol]);
                        break;
                    case 30:
                        numbers[curSimbol] = Arctanh(numbers[curSimbol]);
                        break;
                    case 31:
                        // A fresh random factor is drawn on each replay, so the same formula can
                        // give different results.
                        numbers[curSimbol] = _rnd.NextDouble() * numbers[curSimbol];
                        break;
                    case 32:
                        numbers[curSimbol] = Math.Abs(numbers[curSimbol]);
                        break;
                    case 33:
                        {
                            var val = numbers[curSimbol];
                            // Both 0 and NaN fall through to 0, as in Calc.
                            if (val > 0) numbers[curSimbol] = 1;
                            else if (val < 0) numbers[curSimbol] = -1;
                            else numbers[curSimbol] = 0;
                        }                        
                        break;
                    case 34:
                        curSimbol--;
                        numbers[curSimbol] = Math.Min(numbers[curSimbol], numbers[curSimbol + 1]);
                        break;
                    case 35:
                        curSimbol--;
                        numbers[curSimbol] = Math.Max(numbers[curSimbol], numbers[curSimbol + 1]);
                        break;
                    case 36:
                        curSimbol--;
                        // Here the left operand sits at curSimbol, so the comparisons read in
                        // source order and agree with the reversed pops in Calc.
                        numbers[curSimbol] = ToDouble(numbers[curSimbol] < numbers[curSimbol + 1]);
                        break;
                    case 37:
                        curSimbol--;
                        numbers[curSimbol] = ToDouble(numbers[curSimbol] <= numbers[curSimbol + 1]);
                        break;
                    case 38:
                        curSimbol--;
                        numbers[curSimbol] = ToDouble(numbers[curSimbol] > numbers[curSimbol + 1]);
                        break;
                    case 39:
                        curSimbol--;
                        numbers[curSimbol] = ToDouble(numbers[curSimbol] >= numbers[curSimbol + 1]);
                        break;
                    case 40:
                        curSimbol--;
                        numbers[curSimbol] = ToDouble(numbers[curSimbol] == numbers[curSimbol + 1]);
                        break;
                    case 41:
                        curSimbol--;
                        numbers[curSimbol] = ToDouble(numbers[curSimbol] != numbers[curSimbol + 1]);
                        break;
                }
            }
            // The result is taken from the top of the stack.
            result = numbers[curSimbol];
            // Returns true whenever actions exist; unlike Calc, values left below the top are not
            // checked.
            return true;
        }

        #endregion Methods
    }
}
