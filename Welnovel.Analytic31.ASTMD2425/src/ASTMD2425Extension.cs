/*
 * Computes the ASTM D2425 group composition from two chromatograms, one for the aromatic fraction
 * and one for the saturate fraction. For each fraction, PlannerCalc loads an averaged scan between
 * the configured times and sums peak heights into named sums. It derives the averages A and B from
 * the K and L tables, evaluates each component's chosen formula, and scales the results so that
 * the fraction adds up to its configured mass. PlannerCalc runs Parser.Parse itself before reading
 * the tables. It then appends grouped totals and copied aromatic entries under a total group, and
 * Calculate stores that list as both results.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.DataProcess;
using Welnovel.A4MSD.Data.Scans;
using Welnovel.A4MSD.Data.StoreUtils;
using Welnovel.Analytic31.ASTMD2425.Properties;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.ASTMD2425
{
	/// <summary>
	/// Calculation plug-in for the host: identity, name, group and icons come from constants and
	/// resources, and the settings instance created in the constructor lives as long as the object.
	/// </summary>
	public class ASTMD2425Extension : Calculation.Classes.DefaultCalculation
	{        
		/// <summary>
		/// Also returned by ASTMD2425Settings.IdCalculation, so the settings and the calculation
		/// report the same identifier.
		/// </summary>
		public const string ASTMD2425ExtensionId = @"Welnovel.Analytic31.ASTMD2425";
		public ASTMD2425Extension()
		{
			Settings = new ASTMD2425Settings();
		}

		/// <summary>
		/// The private setter keeps the constructor's instance, which GetSettings hands out and
		/// Calculate reads, so edits to it apply to the next calculation.
		/// </summary>
		public ASTMD2425Settings Settings { get; private set; }
        
		/// <summary>
		/// уникальный идентификатор
		/// </summary>
		public override string Id
		{
			get { return ASTMD2425ExtensionId; }
		}

		/// <summary>
		/// Имя вычисления
		/// </summary>
		public override string Name
		{
			get { return Resources.ASTMD2425Extension_Name_ASTM_D2425; }
		}


		/// <summary>
		/// Группа.
		/// Если дочерние вычисления должны появиться в группе. 
		/// То в свойстве Group ожидается название группы.
		/// </summary>
		public override string Group
		{
			get { return Resources.ASTMD2425Extension_Group_МСД; }
		}

		public override string Icon
		{
			get
			{
				return Resources.ExtensionIcon;
			}
		}

		/// <summary>
		/// Not an override; it returns an Icon object from resources, while the Icon property above
		/// returns a resource string.
		/// </summary>
		public Icon IconForDesctop
		{
			get
			{
				return Resources.Welnovel_ASTMD2425;
			}
		}

		/// <summary>
		/// Получение настроек, которые используются в данном вычислении
		/// </summary>
		/// <returns></returns>
		public override BaseSettings GetSettings()
		{
			return Settings;
		}
        
		/// <summary>
		/// Произвести вычисление
		/// </summary>
		/// <param name="param"></param>
		public override void Calculate(CalculationObject param)
		{
            // Both results are cleared first so that an early return leaves them null instead of
            // holding the previous run's output.
            ReportResult = null;
            Result = null;
		    var res = PlannerCalc(Settings, param);
            if (res == null)
                return;
		    Result = res.Result;
		    ReportResult = res.ReportResult;
		}

        public override PlanerResult PlannerCalc(BaseSettings settings, CalculationObject param)
        {
            // Loads the static tables on the first call; later calls return at once.
            Parser.Parse();
            var arom = Parser.Aromatic;
            // GroupsInfo[0] is read as the aromatic chromatogram, and only its first entry is
            // used, passed through Utils.UnPrefix before loading.
            var aromChr = settings.GroupsInfo[0].Chromatograms.FirstOrDefault();
            var sttngs = (ASTMD2425Settings) settings;
            // The time settings are doubles and are narrowed to float for GetMidScan.
            MidScan scanArom = MSDataUtils.LoadFromFile(Utils.UnPrefix(aromChr)).GetMidScan((float)sttngs.AromaticStartTime, (float)sttngs.AromaticEndTime);
            var sumsArom = CreateSumData(scanArom, arom.SClasses);
            // The K table yields the value passed as A and the L table the value passed as B to
            // CalcComponents, where they select among each component's formulas.
            var musArom = CalcMu(arom.TableK, scanArom);
            var mulArom = CalcMu(arom.TableL, scanArom);
            double kArom = CalcMuVal(musArom); 
            double lArom = CalcMuVal(mulArom); 
            // Passing true makes CalcComponents merge the two naphthalene entries; AromaticMass is
            // the number the Omega values of this fraction add up to.
            var retArom = FillGroup(CalcComponents(arom.Components, sumsArom, kArom, lArom, sttngs.AromaticMass, true), Parser.Translate("Aromatic Fraction"));            
            //Насыщенные
            var saturateAll = Parser.Saturate;
            // The saturate fraction repeats the same steps on GroupsInfo[1], reusing the aromatic
            // variables for its intermediate values.
            var satChr = Utils.UnPrefix(settings.GroupsInfo[1].Chromatograms.FirstOrDefault());
            MidScan scanSatur = MSDataUtils.LoadFromFile(satChr).GetMidScan((float)sttngs.SaturationStartTime, (float)sttngs.SaturationEndTime);
            sumsArom = CreateSumData(scanSatur, saturateAll.SClasses);
            musArom = CalcMu(saturateAll.TableK, scanSatur);
            mulArom = CalcMu(saturateAll.TableL, scanSatur);
            kArom = CalcMuVal(musArom);
            lArom = CalcMuVal(mulArom);
            var satArom = FillGroup(CalcComponents(saturateAll.Components, sumsArom, kArom, lArom, sttngs.SaturationMass, false), Parser.Translate("Saturate Fraction"));
            var all = new List<CalcComponent>();
            all.AddRange(retArom);
            all.AddRange(satArom);
            // Totals for each Parser.Groups entry are summed over both fractions, so one group may
            // combine aromatic and saturate components.
            var grouped = GroupComponents(all);
            // GetComponents is lazy; AddRange runs it here over the finished aromatic list,
            // copying only Name and Omega of the listed original names.
            grouped.AddRange(GetComponents(retArom,
                                    "Indans and/or tetralins",
                                    "Indenes and/or CnH2n-10",
                                    "Naphthalenes",                                                                       
                                    "Acenaphtenes and/or CnH2n-14",
                                    "Acenaphtynes and/or CnH2n-16",
                                    "Tricyclic aromatics"));
            // Only the summed and copied entries get the total group; the fraction entries keep
            // the groups set above.
            FillGroup(grouped, Parser.Translate("Total result"));
            // The list ends up as fraction entries followed by the total entries, and the same
            // list object serves as both Result and ReportResult.
            all.AddRange(grouped); 
            return new PlanerResult
            {
                Result = all,
                ReportResult = all
            };
        }

        /// <summary>
        /// Yields a new component for each input whose OriginalName is in vals, in input order; the
        /// copy has no OriginalName, Mu, Weight or Group, so later matching by OriginalName will
        /// not find it.
        /// </summary>
        public IEnumerable<CalcComponent> GetComponents(IEnumerable<CalcComponent> components, params string[] vals)
        {
            foreach (var existing in components)
            {
                if (vals.Contains(existing.OriginalName))
                {
                    yield return new CalcComponent
                    {
                        Name = existing.Name,
                        Omega = existing.Omega
                    };
                }
            }
        }

        /// <summary>
        /// Sets Group on each element in place and returns the same object, which lets a call wrap
        /// the expression that builds the list, as PlannerCalc does.
        /// </summary>
        public T FillGroup<T>(T components, string group) where T : IEnumerable<CalcComponent>
        {
            foreach (var calcComponent in components)
            {
                calcComponent.Group = group;
            }
            return components;
        }

        /// <summary>
        /// Produces one entry per Parser.Groups key, in the order the dictionary enumerates its
        /// keys; a key with no matching component still gets an entry with Omega 0.
        /// </summary>
        public List<CalcComponent> GroupComponents(IEnumerable<CalcComponent> components)
        {
            var groups = Parser.Groups;
            var res = new List<CalcComponent>();
            foreach (var group in groups)
            {
                string key = group.Key;
                string[] compAliases = group.Value;
                var found = new List<CalcComponent>();
                foreach (var cmp in components)
                {
                    if (compAliases.Contains(cmp.OriginalName))
                        found.Add(cmp);
                }
                res.Add(GroupComponents(found, key));
            }
            return res;
        }

        /// <summary>
        /// Sums Omega of the given components into a new entry with a translated Name but no
        /// OriginalName, Mu or Group; for example Omega 12.5 and 7.5 give 20.
        /// </summary>
        public CalcComponent GroupComponents(IEnumerable<CalcComponent> components, string name)
        {
            var res = new CalcComponent();
            res.Name = Parser.Translate(name);
            double sum = 0;
            foreach (var calcComponent in components)
            {
                sum += calcComponent.Omega;
            }
            res.Omega = sum;
            return res;
        }

        /// <summary>
        /// Evaluates each component's formula into Mu, then scales it as Omega = Mu / total * mult,
        /// where total is the sum of every evaluated Mu. Example: Mu 2 and 6 with mult 40 give
        /// total 8 and Omega 10 and 30. A total of 0 gives NaN or infinite Omega values.
        /// </summary>
        public CalcComponent[] CalcComponents(Component[] components, SumData[] sumDatas, double A, double B, double mult, bool group)
        {
            var c = new List<CalcComponent>();
            double total = 0;
            foreach (var component in components)
            {
                var res = new CalcComponent
                              {
                                  Name = Parser.Translate(component.FullName),
                                  OriginalName = component.FullName,
                                  Weight = component.Weight
                              };
                // A and B choose one formula when a component has several; see GetFormula.
                var formula = GetFormula(component.Formulas, A, B);
                var resV = CalcFormula(formula, sumDatas);

                total += resV;
                res.Mu = resV;
                c.Add(res);
            }
            List<CalcComponent> lastList;
            if (group)
            {
                // With group set, components named Naphthalene and Naphthalenes must both exist,
                // or First throws. They are replaced by one Naphthalenes entry whose Mu is their
                // sum, so neither total nor the sum of Omega changes.
                var tetral = c.First(a => a.OriginalName == "Naphthalene");
                var naft = c.First(a => a.OriginalName == "Naphthalenes");
                // Averaging the two Weight values places the merged entry between their positions
                // when sorting; for example Weights 3 and 5 give 4.
                var naphtComponent = new CalcComponent
                                         {
                                             Name = Parser.Translate("Naphthalenes"),
                                             OriginalName = "Naphthalenes",
                                             Mu = tetral.Mu + naft.Mu,
                                             Weight = (tetral.Weight + naft.Weight)/2
                                         };
                lastList = new List<CalcComponent>() { naphtComponent };
                //удаляю неправильные
                foreach (var calcComponent in c)
                {
                    // Reference comparison drops exactly the two merged source objects.
                    if(calcComponent == tetral || calcComponent == naft)
                        continue;
                    lastList.Add(calcComponent);
                }    
            }
            else
                lastList = c;
            
            // Weight holds the parse position set by Parser, so sorting restores the resource
            // order of the components.
            var comp = lastList.OrderBy(a => a.Weight).ToArray();
            foreach (var calcComponent in comp)
            {
                calcComponent.Omega = (calcComponent.Mu / total) * mult;
            }
            return comp;
        }

        

        /// <summary>
        /// A single formula is returned without checking A or B. Otherwise formulas are tried in
        /// ascending AB, and the first whose threshold reaches its value wins: A for IsA formulas,
        /// B for the rest. Example: IsA thresholds 8 and 10 with A = 9.2 select the AB 10 formula.
        /// If none reaches, the last formula in list order is returned.
        /// </summary>
        public AFormula GetFormula(List<AFormula> formulas, double A, double B)
        {
            if (formulas.Count == 1)
                return formulas[0];
            foreach (var formula in formulas.OrderBy(a => a.AB))
            {
                if(formula.IsA)
                {
                    if (formula.AB >= A)
                        return formula; 
                }
                else
                {
                    if (formula.AB >= B)
                        return formula;   
                }
            }
            return formulas.Last();
        }
        /// <summary>
        /// Computes a weighted sum of named sums divided by Divider; every SName must match a
        /// SumData name or First throws. Example: K [1, 2] with sums 30 and 10 and Divider 5 gives
        /// (30 + 20) / 5 = 10.
        /// </summary>
        public double CalcFormula(AFormula formula, SumData[] sumDatas)
        {
            double v = 0;
            for (int i = 0; i < formula.K.Length; i++)
            {
                v += formula.K[i] * sumDatas.First(a => a.Name == formula.SName[i]).Value;
            }
            return v / formula.Divider;
        }

        /// <summary>
        /// Расчет среднего Mu
        /// </summary>
        /// <param name="mus"></param>
        /// <returns></returns>
        public double CalcMuVal(Mu[] mus)
        {
            // Average of Num weighted by Value: Num 8 with Value 3 and Num 9 with Value 1 give (24
            // + 9) / 4 = 8.25. An empty array or values summing to 0 give NaN or infinity.
            double rTimesK = 0;
            double sumR = 0;
            foreach (var mu in mus)
            {
                rTimesK += mu.Num * mu.Value;
                sumR += mu.Value;
            }
            return rTimesK/sumR;
        }


        /// <summary>
        /// Builds one Mu per table row from the height at the row's mass, minus K1 times the height
        /// one unit lower, divided by K2. Example: heights 100 and 20 with K1 0.5 and K2 2 give
        /// (100 - 10) / 2 = 45. Masses absent from the scan count as 0.
        /// </summary>
        public Mu[] CalcMu(TableClass[] table, MidScan sc)
        {
            var lst = new List<Mu>();
            foreach (var tableClass in table)
            {
                var mu = new Mu();
                lst.Add(mu);
                mu.Num = tableClass.Number;
                mu.Value = (GetMassHeight(sc, tableClass.Mass) - GetMassHeight(sc, tableClass.Mass - 1) * tableClass.K1) / tableClass.K2;
            }
            return lst.ToArray();
        }


        /// <summary>
        /// Produces one SumData per SClass, in table order, holding the summed heights of its
        /// masses; a mass absent from the scan adds 0.
        /// </summary>
        public SumData[] CreateSumData(MidScan scan, SClass[] sClasses)
        {
            var all = new List<SumData>();
            foreach (SClass sClass in sClasses)
            {
                var sum = sClass.Masses.Sum(mass => GetMassHeight(scan, mass));
                all.Add(new SumData { Name = sClass.Name, Value = sum });
            }
            return all.ToArray();
        }

        /// <summary>
        /// Searches linearly for the first point whose X, rounded half away from zero, equals mass,
        /// so 90.5 counts as 91; returns its Y, or 0 when nothing matches.
        /// </summary>
        public double GetMassHeight(MidScan midScan, int mass)
        {
            var scan = midScan.Scan;
            for (int i = 0; i < scan.Count; i++)
            {
                if ((int)Math.Round((double)scan.X(i), MidpointRounding.AwayFromZero) == mass)
                    return scan.Y(i);
            }
            return 0;
        }
    }

    /// <summary>
    /// Value computed for one K or L table row; Num is the row number that CalcMuVal averages,
    /// weighted by Value.
    /// </summary>
    public class Mu
    {
        public int Num { get; set; }
        public double Value { get; set; }

        public override string ToString()
        {
            return string.Format("μ{0}={1}", Num, Value);
        }
    }
    /// <summary>
    /// Named sum that CalcFormula looks up by Name.
    /// </summary>
    public class SumData
    {
        public string Name { get; set; }
        public double Value { get; set; }
        public override string ToString()
        {
            return string.Format("{0} = {1}", Name, Value);
        }
    }

    /// <summary>
    /// Result row: Mu is the raw formula value, Omega the scaled share or group total, Weight the
    /// sort key from parse order, and OriginalName the untranslated name used for matching.
    /// </summary>
    public class CalcComponent
    {
        public string Name { get; set; }
        public string OriginalName { get; set; }
        public double Mu { get; set; }
        public double Omega { get; set; }
        public double Weight{ get; set; }
        public string Group { get; set; }
        public override string ToString()
        {
            return string.Format("{0} μ={1} ω={2}", Name, Mu, Omega);
        }
    }
}
