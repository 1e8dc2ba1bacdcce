/*
 * Parses two resource texts into the tables the calculation needs: named mass sums, the K and L
 * tables, and per-component formulas with selection thresholds. Parse runs once under a lock and
 * caches the results, plus fixed component groupings, in static properties. GetASTMData reads
 * lines as a state machine over Sections; a line the current section rejects ends that section and
 * is read again as a header. The current component and formula live in static fields, so
 * ParseFormula, GetAFormula and ParseFormulas depend on the order of the lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Welnovel.Analytic31.ASTMD2425.Properties;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.ASTMD2425
{
    public static class Parser
    {
        public const string SEC_SF = @"[SF]";
        public const string SEC_TableK = @"[TableK]";
        public const string SEC_TableL = @"[TableL]";
        public const string SEC_Components = @"[Components]";
        /// <summary>
        /// Component that the formula lines being read belong to; set by a name line in
        /// ParseFormula and left in place after parsing ends.
        /// </summary>
        static Component _tmpComponent;

        const string Nu = @"μ";
        /// <summary>
        /// Formula that the formula lines fill in; replaced at each component name line and each
        /// condition line.
        /// </summary>
        static AFormula _tmpAFormula;
        /// <summary>
        /// Marker word of the condition lines that carry a threshold for choosing a formula.
        /// </summary>
        const string IFS = "Если";


        static object _lockObj = new object();
        public static ASTMData Aromatic
        {
            get; private set;
        }
        public static ASTMData Saturate
        {
            get; private set;
        }
        /// <summary>
        /// Maps a group name to the original component names whose Omega values GroupComponents
        /// sums.
        /// </summary>
        public static Dictionary<string, string[]> Groups
        {
            get; private set; //группировка некоторых компонентов
        }

        public static void Parse()
        {
            lock (_lockObj)
            {
                // A non-null Aromatic marks the data as loaded, so only the first caller parses;
                // concurrent callers wait on the lock until it finishes.
                if (Aromatic != null)
                    return;
                
                Aromatic = GetASTMData(Resources.ASTMD2425);
                Saturate = GetASTMData(Resources.ASTMD2425_Sature);
                Groups = new Dictionary<string, string[]>();
                Groups["Paraffins"] = new[] { "Paraffins" };
                Groups["Cycloparaffins"] = new[] { "Cycloparaffins", "Monocycloparaffins", "Dicycloparaffins", "Tricycloparaffins" };
                Groups["Alkylbenzenes"] = new[] { "Alkylbenzenes" };
            } 
          
        }

        public static ASTMData GetASTMData(string value)
        {
            var res = new ASTMData();
            // Lines are split on Environment.NewLine with empty lines dropped, so the resource
            // text must use that line break.
            string[] lines = value.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).ToArray();            
            var sc = Sections.None;
            int i = 0;
            var sList = new List<SClass>();
            var tList = new List<TableClass>();
            //Группа таблиц L
            var tlList = new List<TableClass>();
            var oList = new List<Component>();
            // i advances only at the end of the loop body; the continue statements below skip that
            // step so the rejected line is examined again as a header.
            while (i < lines.Length)
            {
                var val = lines[i];
                switch (sc)
                {
                    // Outside a section a line must contain one of the four headers, or an
                    // exception is thrown; the [Components] header starts the Formulas state.
                    case Sections.None:
                        if (val.Contains(SEC_SF))
                            sc = Sections.SF;
                        else
                            if (val.Contains(SEC_TableK))
                                sc = Sections.TableK;
                            else
                                if (val.Contains(SEC_TableL))
                                    sc = Sections.TableL;
                                else
                                    if (val.Contains(SEC_Components))
                                        sc = Sections.Formulas;
                                    else
                                        throw new Exception(@"Непонятные исходные данные");
                        break;
                    case Sections.SF:
                        var sClass = ParseSClass(val);
                        if (sClass == null)
                        {
                            sc = Sections.None;
                            continue;
                        }
                        sList.Add(sClass);
                        break;
                    case Sections.TableK:
                        var tableK = ParseTableElement(val);
                        if (tableK == null)
                        {
                            sc = Sections.None;
                            continue;
                        }
                        tList.Add(tableK);
                        break;
                    case Sections.TableL:
                        var tableL = ParseTableElement(val);
                        if (tableL == null)
                        {
                            sc = Sections.None;
                            continue;
                        }
                        tlList.Add(tableL);
                        break;
                    case Sections.Formulas:
                        var component = ParseFormula(val);
                        if (component == null)
                        {
                            sc = Sections.None;
                            continue;
                        }
                        // ParseFormula returns the same Component object for every line of one
                        // component, so this reference check adds it once; Weight records its
                        // position, for example 0 for the first component.
                        if (!oList.Contains(component))
                        {
                            component.Weight = oList.Count;
                            oList.Add(component); 
                        }
                        break;
                }
                i++;
            }
            res.SClasses = sList.ToArray();
            res.TableK = tList.ToArray();
            res.TableL = tlList.ToArray();
            res.Components = oList.ToArray();
            return res;

        }

        /// <summary>
        /// Removes spaces and parses a line like "S1 = 91 + 105" into Name S1 and Masses [91, 105];
        /// a line without exactly one equals sign gives null and ends the section.
        /// </summary>
        private static SClass ParseSClass(string val)
        {
            string[] parts = val.Replace(" ", string.Empty).Split(new[] { '=' });
            if (parts.Length != 2)
                return null;
            var sclass = new SClass();
            sclass.Name = parts[0];
            var masses = parts[1].Split(new[] { '+' });
            var intMasses = new List<int>();
            foreach (var massVal in masses)
            {
                intMasses.Add(massVal.ToInt(0));
            }
            sclass.Masses = intMasses.ToArray();
            return sclass;
        }

        /// <summary>
        /// Reads space-separated fields as Number, Mass, K1 and K2. At least three fields are
        /// needed: with exactly three, K2 keeps its default 0, and fields after the fourth are
        /// ignored. A header line has one field and gives null.
        /// </summary>
        private static TableClass ParseTableElement(string val)
        {
            var tElement = new TableClass();
            int index = 0;
            var tblElements = val.Split(new[] { ' ' });
            foreach (var identVal in tblElements)
            {
                switch (index)
                {
                    case 0:
                        tElement.Number = identVal.ToInt(0);
                        break;
                    case 1:
                        tElement.Mass = identVal.ToInt(0);
                        break;
                    case 2:
                        tElement.K1 = identVal.ToDouble(0);
                        break;
                    case 3:
                        tElement.K2 = identVal.ToDouble(0);
                        break;
                }
                if (index == 3)
                    break;
                index++;
            }
            if (index != 3)
                return null;
            return tElement;
        }



        /// <summary>
        /// Looks the text up as a resource key and falls back to the text itself when no resource
        /// exists.
        /// </summary>
        public static string Translate(string value)
        {
            var str = Resources.ResourceManager.GetString(value);
            return str ?? value;
        }

        /// <summary>
        /// A name line starts a new component and a fresh formula; other lines go to GetAFormula as
        /// formulas of the current component, and that component object is returned for each of its
        /// lines. Null ends the Formulas section: either the line is neither kind, or no component
        /// has been started yet.
        /// </summary>
        private static Component ParseFormula(string val)
        {
            var names = GetFormulaNames(val);
            var component = _tmpComponent;
            if (names == null && component == null)
                return null;
            if (names == null)
            {
                var formula = GetAFormula(val);
                if (formula == null)
                    return null;
                // Lines after a condition line fill in the same formula object, so this reference
                // check keeps one entry per formula.
                if (!_tmpComponent.Formulas.Contains(formula))
                    _tmpComponent.Formulas.Add(formula);
            }
            else
            {
                _tmpComponent = new Component();
                _tmpAFormula = new AFormula();
                _tmpComponent.ShortName = names[0];
                _tmpComponent.FullName = names[1];
            }
            return _tmpComponent;
        }

        /// <summary>
        /// A name line has μ after its first character, followed by a hyphen or en dash. Example:
        /// "1. μ 5 – Naphthalenes" gives "μ5" and "Naphthalenes".
        /// </summary>
        private static string[] GetFormulaNames(string val)
        {
            int firstIndex = val.IndexOf(Nu);
            if (firstIndex <= 0)
                return null;
            int lastIndex = val.IndexOf(@"-");
            if (lastIndex <= 0)
                lastIndex = val.IndexOf(@"–");
            if (lastIndex <= 0)
                return null;
            return new string[] { val.Substring(firstIndex, lastIndex - firstIndex).Replace(" ", ""), val.Substring(lastIndex + 1, val.Length - lastIndex - 1).Trim() };
        }
        /// <summary>
        /// A line containing IFS starts a new formula: AB joins every digit in the line into one
        /// number, and IsA is set when the line contains " A" in Latin or Cyrillic. Any other line
        /// needs exactly one equals sign, and its right side fills the current formula.
        /// </summary>
        private static AFormula GetAFormula(string val)
        {
            if (val.Contains(IFS))
            {
                _tmpAFormula = new AFormula();
                _tmpAFormula.AB = val.ToIntEx();
                _tmpAFormula.IsA = val.Contains(@" A") || val.Contains(@" А");
                return _tmpAFormula;
            }
            var parts = val.Split(new[] { '=' }).ToArray();
            if (parts.Length != 2)
                return null;
            ParseFormulas(parts[1]);
            return _tmpAFormula;
        }

        /// <summary>
        /// Parses a right side such as "(S1+2∙S2)/3": Divider becomes 3, the first and last
        /// characters are dropped as parentheses, terms split on '+', and each term splits on '∙'
        /// into coefficient and name. The result is K [1, 2] and SName [S1, S2]; a term without '∙'
        /// gets coefficient 1.
        /// </summary>
        private static void ParseFormulas(string val)
        {
            var dvParts = val.Split(new char[] { '/' }).ToArray();
            _tmpAFormula.Divider = dvParts[1].ToInt(0);
            var oparts = dvParts[0].Substring(1, dvParts[0].Length - 2);
            var kvparts = oparts.Split(new[] { '+' }).ToArray();
            List<double> kval = new List<double>();
            List<string> sval = new List<string>();
            foreach (var vrt in kvparts)
            {
                var fv = vrt.Split(new []{'∙'}).ToArray();
                if (fv.Length > 1)
                {
                    kval.Add(fv[0].ToDouble(0));
                    sval.Add(fv[1]);
                }
                else
                {
                    kval.Add(1);
                    sval.Add(fv[0]);
                }
            }
            _tmpAFormula.K = kval.ToArray();
            _tmpAFormula.SName = sval.ToArray();            
        }

        /// <summary>
        /// Joins every ASCII digit of the string, so separate numbers merge (digits 1 and 0 give
        /// 10), then converts them with ToInt(0).
        /// </summary>
        private static int ToIntEx(this string val)
        {
            var digits = new StringBuilder();
            foreach (var ch in val)
            {
                if (IsDigit(ch))
                    digits.Append(ch);
            }
            return digits.ToString().ToInt(0);
        }

        /// <summary>
        /// Only '0' to '9' count; other Unicode digits do not.
        /// </summary>
        private static bool IsDigit(char c)
        {
            return c >= '0' && c <= '9';
        }
    }

    /// <summary>
    /// Named sum definition: the masses whose heights CreateSumData adds up under Name.
    /// </summary>
    public class SClass
    {
        public string Name { get; set; }
        public int[] Masses { get; set; }

        public override string ToString()
        {
            var res = new StringBuilder();
            res.Append(Name);
            res.Append("=");
            foreach (var i in Masses)
            {
                res.Append(i);
                res.Append("+");
            }
            // Drops the trailing '+'; with no masses it drops the '=' instead.
            return res.ToString(0, res.Length - 1);
        }
    }
    /// <summary>
    /// One K or L table row: CalcMu uses Mass, Mass - 1, K1 and K2, and Number becomes Mu.Num.
    /// </summary>
    public class TableClass
    {
        public int Number { get; set; }
        public int Mass { get; set; }
        public double K1 { get; set; }
        public double K2 { get; set; }

        public override string ToString()
        {
            return string.Format("{0} {1} {2} {3}", Number, Mass, K1, K2);
        }
    }

    /// <summary>
    /// GetASTMData sets Weight to the parse position; Formulas holds the alternatives GetFormula
    /// chooses from.
    /// </summary>
    public class Component
    {
        public Component()
        {
            Formulas = new List<AFormula>();
        }

        public string ShortName { get; set; }
        public string FullName { get; set; }
        public List<AFormula> Formulas
        {
            get; set;
        }

        public double Weight { get; set; }

        public override string ToString()
        {
            return string.Format("{0}-{1}", ShortName, FullName);
        }
    }

    /// <summary>
    /// One alternative formula: CalcFormula evaluates Divider, the coefficients K and the sum names
    /// SName, and GetFormula compares the AB threshold with A or B depending on IsA. A formula
    /// without a condition line keeps AB 0 and IsA false.
    /// </summary>
    public class AFormula
    {
        public int AB { get; set; }
        public bool IsA { get; set; }
        public int Divider { get; set; }
        public double[] K { get; set; }
        public string[] SName { get; set; }

        public override string ToString()
        {
            var res = new StringBuilder();
            if (IsA)
                res.Append("(A)");
            else
                res.Append("(B)");
            res.Append(AB);
            res.Append("= (");
            // Each term is followed by '+', and the closing "0)" completes the sum; a coefficient
            // of 1 is left out.
            for (int i = 0; i < K.Length; i++)
            {
                double v = K[i];
                if (v != 1)
                {
                    res.Append(v);
                    res.Append("∙");
                }
                res.Append(SName[i]);
                res.Append("+");
            }
            res.Append("0)/");
            res.Append(Divider);
            return res.ToString();
        }
    }


    public class ASTMData
    {
        public SClass[] SClasses { get; set; }
        public TableClass[] TableK { get; set; }
        public TableClass[] TableL { get; set; }
        public Component[] Components{ get; set; }
    }
}
