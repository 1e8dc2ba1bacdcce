/*
 * Holds the reference data for an uncertainty calculation as public static tables on the partial
 * class Gost57975_1_2017. ConcentrationMolarRange maps each component name to a two-element list
 * holding its lower and upper molar concentration limit. StandardDeviationRange splits the
 * concentration scale into ranges without naming a component. Uncertainty and StandardUncertainty
 * split it into ranges for each named component. Each range row carries a Min, a Max and two
 * coefficients, Uk and Ub. The fields are static and not readonly, so every instance shares them,
 * and any change made to them at run time is seen by every caller.
 */
using Welnovel.Analytic31.Combine.Base;
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Вычисление коэффициента неопределённости согласно ГОСТ57975-1-2017
    /// </summary>
    public partial class Gost57975_1_2017
    {
        /// <summary>
        /// Диапазоны молярных концентраций
        /// </summary>
        public static Dictionary<string, List<double>> ConcentrationMolarRange = new Dictionary<string, List<double>>()
        {
            {"метан",new List<double>() { 5, 99.7 } },
                  {"этан",new List<double>() { 0.1, 30 } },
                  {"пропан",new List<double>() { 0.1, 30 } },
                  {"и-бутан",new List<double>() { 0.01, 10 } },
                  {"н-бутан",new List<double>() { 0.01, 10 } },
                  {"неопентан",new List<double>() { 0.001, 0.1 } },
                  {"и-пентан",new List<double>() { 0.001, 5 } },
                  {"н-пентан",new List<double>() { 0.001, 5 } },
                  {"циклопентан",new List<double>() { 0.001, 0.1 } },
                  {"гексан",new List<double>() { 0.001, 1 } },
                  {"гептан",new List<double>() { 0.001, 0.5 } },
                  {"октан",new List<double>() { 0.001, 0.1 } },
                  {"нонан",new List<double>() { 0.001, 0.05 } },
                  {"декан",new List<double>() { 0.001, 0.01 } },
                  {"гексаны",new List<double>() { 0.001, 2 } },
                  {"гептаны",new List<double>() { 0.001, 1 } },
                  {"октаны",new List<double>() { 0.001, 0.2 } },
                  {"диоксид углерода",new List<double>() { 0.005, 15 } },
                  {"гелий",new List<double>() { 0.001, 1} },
                  {"водород",new List<double>() { 0.001, 1 } },
                  {"кислород",new List<double>() { 0.005, 0.1} },
                  {"азот",new List<double>() { 0.005, 40 } },
                  {"сероводород",new List<double>() { 0.1, 10 } },
                  {"метанол",new List<double>(){ 0.002, 0.1 } }
        };

        /// <summary>
        /// Стандартное отклонение для диапазонов
        /// </summary>
        public static List<UncertaintyData> StandardDeviationRange = new List<UncertaintyData>()
            {
                new UncertaintyData()
                {
                    // This lower bound is just under 0.001, so a concentration of exactly 0.001 is
                    // greater than this row's Min. In every row of this table, Max equals the next
                    // row's Min: 0.005, 0.01, 0.1, 1, 10, 20 and 50 each appear twice. The table
                    // alone therefore does not decide which of two neighbouring rows a boundary
                    // value such as 0.01 belongs to. That depends on the comparison used by the
                    // code that reads it. Uk is negative in every row, and its size falls from 250
                    // to 0.000425 as the ranges rise. Ub falls from 3.25 to 0.0713. The last range
                    // stops at 97.
                    Min = 0.0009999999,
                    Max= 0.005,
                    Uk=-250,
                    Ub=3.25
                },
                new UncertaintyData()
                {
                    Min = 0.005,
                    Max= 0.01,
                    Uk=-100,
                    Ub=2.5
                },
                new UncertaintyData()
                {
                    Min = 0.01,
                    Max= 0.1,
                    Uk=-5.6,
                    Ub=1.56
                },
                new UncertaintyData()
                {
                    Min = 0.1,
                    Max= 1,
                    Uk=-0.56,
                    Ub=1.056
                },
                new UncertaintyData()
                {
                    Min = 1,
                    Max= 10,
                    Uk=-0.044,
                    Ub=0.544
                },
                new UncertaintyData()
                {
                    Min = 10,
                    Max= 20,
                    Uk=-0.0025,
                    Ub=0.125
                },
                new UncertaintyData()
                {
                    Min = 20,
                    Max= 50,
                    Uk=-0.000833,
                    Ub=0.0917
                },
                new UncertaintyData()
                {
                    Min = 50,
                    Max= 97,
                    Uk=-0.000425,
                    Ub=0.0713
                }
            };

        /// <summary>
        /// Rows are grouped by Name, and each group lists ascending, back-to-back ranges whose Max
        /// equals the next row's Min. For example, этан at 0.05 lands in the row Min 0.01, Max 0.1,
        /// which gives Uk 0.14 and Ub 0.0006. Several groups repeat one coefficient set row for
        /// row, among them этан, пропан, both бутан entries, неопентан and both пентан entries. The
        /// ranges in a group need not match the limits in ConcentrationMolarRange: неопентан rows
        /// reach 30, while that dictionary gives 0.1 as its upper value. The group names here are
        /// "C6+" and "methane", which are not keys of that dictionary.
        /// </summary>
        public static List<UncertaintyData> Uncertainty = new List<UncertaintyData>()
            {
                new UncertaintyData()
                {
                    // The name of this group is written in Latin letters, while the dictionary key
                    // for the same position is the Cyrillic "метан". A search by Name matches
                    // these four rows only with the exact string "methane".
                    Name="methane",
                    Min = 5,
                    Max=10,
                    Uk=0.039,
                    Ub=0.060
                },
                new UncertaintyData()
                {
                    Name="methane",
                    Min = 10,
                    Max=20,
                    Uk=0.027,
                    Ub=0.180
                },
                new UncertaintyData()
                {
                    Name="methane",
                    Min = 20,
                    Max=50,
                    Uk=0.016,
                    Ub=0.400
                },

                new UncertaintyData()
                {
                    Name="methane",
                    Min = 50,
                    Max=99.7,
                    Uk=0.006,
                    Ub=0.900
                },
                 new UncertaintyData()
                 {
                     Name="этан",
                     Min = 0.001,
                     Max=0.005,
                     Uk=0.29,
                     Ub=0.000060
                 },
                 new UncertaintyData()
                 {
                     Name="этан",
                     Min = 0.005,
                     Max=0.01,
                     Uk=0.1,
                     Ub=0.001
                 },
                 new UncertaintyData()
                 {
                     Name="этан",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.14,
                     Ub=0.0006
                 },
                 new UncertaintyData()
                 {
                     Name="этан",
                     Min = 0.1,
                     Max=1,
                     Uk=0.094,
                     Ub=0.0056
                 },
                 new UncertaintyData()
                 {
                     Name="этан",
                     Min = 1,
                     Max=10,
                     Uk=0.039,
                     Ub=0.060
                 },
                 new UncertaintyData()
                 {
                     Name="этан",
                     Min = 10,
                     Max=20,
                     Uk=0.027,
                     Ub=0.180
                 },
                 new UncertaintyData()
                 {
                     Name="этан",
                     Min = 20,
                     Max=30,
                     Uk=0.016,
                     Ub=0.400
                 },
                 new UncertaintyData()
                 {
                     Name="пропан",
                     Min = 0.001,
                     Max=0.005,
                     Uk=0.29,
                     Ub=0.000060
                 },
                 new UncertaintyData()
                 {
                     Name="пропан",
                     Min = 0.005,
                     Max=0.01,
                     Uk=0.1,
                     Ub=0.001
                 },
                 new UncertaintyData()
                 {
                     Name="пропан",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.14,
                     Ub=0.0006
                 },
                 new UncertaintyData()
                 {
                     Name="пропан",
                     Min = 0.1,
                     Max=1,
                     Uk=0.094,
                     Ub=0.0056
                 },
                 new UncertaintyData()
                 {
                     Name="пропан",
                     Min = 1,
                     Max=10,
                     Uk=0.039,
                     Ub=0.060
                 },
                 new UncertaintyData()
                 {
                     Name="пропан",
                     Min = 10,
                     Max=20,
                     Uk=0.027,
                     Ub=0.180
                 },
                 new UncertaintyData()
                 {
                     Name="пропан",
                     Min = 20,
                     Max=30,
                     Uk=0.016,
                     Ub=0.400
                 },
                 new UncertaintyData()
                 {
                     Name="и-бутан",
                     Min = 0.001,
                     Max=0.005,
                     Uk=0.29,
                     Ub=0.000060
                 },
                 new UncertaintyData()
                 {
                     Name="и-бутан",
                     Min = 0.005,
                     Max=0.01,
                     Uk=0.1,
                     Ub=0.001
                 },
                 new UncertaintyData()
                 {
                     Name="и-бутан",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.14,
                     Ub=0.0006
                 },
                 new UncertaintyData()
                 {
                     Name="и-бутан",
                     Min = 0.1,
                     Max=1,
                     Uk=0.094,
                     Ub=0.0056
                 },
                 new UncertaintyData()
                 {
                     Name="и-бутан",
                     Min = 1,
                     Max=10,
                     Uk=0.039,
                     Ub=0.060
                 },
                 new UncertaintyData()
                 {
                     Name="и-бутан",
                     Min = 10,
                     Max=20,
                     Uk=0.027,
                     Ub=0.180
                 },
                 new UncertaintyData()
                 {
                     Name="и-бутан",
                     Min = 20,
                     Max=30,
                     Uk=0.016,
                     Ub=0.400
                 },
                 new UncertaintyData()
                 {
                     Name="н-бутан",
                     Min = 0.001,
                     Max=0.005,
                     Uk=0.29,
                     Ub=0.000060
                 },
                 new UncertaintyData()
                 {
                     Name="н-бутан",
                     Min = 0.005,
                     Max=0.01,
                     Uk=0.1,
                     Ub=0.001
                 },
                 new UncertaintyData()
                 {
                     Name="н-бутан",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.14,
                     Ub=0.0006
                 },
                 new UncertaintyData()
                 {
                     Name="н-бутан",
                     Min = 0.1,
                     Max=1,
                     Uk=0.094,
                     Ub=0.0056
                 },
                 new UncertaintyData()
                 {
                     Name="н-бутан",
                     Min = 1,
                     Max=10,
                     Uk=0.039,
                     Ub=0.060
                 },
                 new UncertaintyData()
                 {
                     Name="н-бутан",
                     Min = 10,
                     Max=20,
                     Uk=0.027,
                     Ub=0.180
                 },
                 new UncertaintyData()
                 {
                     Name="н-бутан",
                     Min = 20,
                     Max=30,
                     Uk=0.016,
                     Ub=0.400
                 },

                 new UncertaintyData()
                 {
                     Name="неопентан",
                     Min = 0.001,
                     Max=0.005,
                     Uk=0.29,
                     Ub=0.000060
                 },
                 new UncertaintyData()
                 {
                     Name="неопентан",
                     Min = 0.005,
                     Max=0.01,
                     Uk=0.1,
                     Ub=0.001
                 },
                 new UncertaintyData()
                 {
                     Name="неопентан",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.14,
                     Ub=0.0006
                 },
                 new UncertaintyData()
                 {
                     Name="неопентан",
                     Min = 0.1,
                     Max=1,
                     Uk=0.094,
                     Ub=0.0056
                 },
                 new UncertaintyData()
                 {
                     Name="неопентан",
                     Min = 1,
                     Max=10,
                     Uk=0.039,
                     Ub=0.060
                 },
                 new UncertaintyData()
                 {
                     Name="неопентан",
                     Min = 10,
                     Max=20,
                     Uk=0.027,
                     Ub=0.180
                 },
                 new UncertaintyData()
                 {
                     Name="неопентан",
                     Min = 20,
                     Max=30,
                     Uk=0.016,
                     Ub=0.400
                 },
                  new UncertaintyData()
                  {
                      Name="и-пентан",
                      Min = 0.001,
                      Max=0.005,
                      Uk=0.29,
                      Ub=0.000060
                  },
                  new UncertaintyData()
                  {
                      Name="и-пентан",
                      Min = 0.005,
                      Max=0.01,
                      Uk=0.1,
                      Ub=0.001
                  },
                  new UncertaintyData()
                  {
                      Name="и-пентан",
                      Min = 0.01,
                      Max=0.1,
                      Uk=0.14,
                      Ub=0.0006
                  },
                  new UncertaintyData()
                  {
                      Name="и-пентан",
                      Min = 0.1,
                      Max=1,
                      Uk=0.094,
                      Ub=0.0056
                  },
                  new UncertaintyData()
                  {
                      Name="и-пентан",
                      Min = 1,
                      Max=10,
                      Uk=0.039,
                      Ub=0.060
                  },
                  new UncertaintyData()
                  {
                      Name="и-пентан",
                      Min = 10,
                      Max=20,
                      Uk=0.027,
                      Ub=0.180
                  },
                  new UncertaintyData()
                  {
                      Name="и-пентан",
                      Min = 20,
                      Max=30,
                      Uk=0.016,
                      Ub=0.400
                  },
                  new UncertaintyData()
                  {
                      Name="н-пентан",
                      Min = 0.001,
                      Max=0.005,
                      Uk=0.29,
                      Ub=0.000060
                  },
                  new UncertaintyData()
                  {
                      Name="н-пентан",
                      Min = 0.005,
                      Max=0.01,
                      Uk=0.1,
                      Ub=0.001
                  },
                  new UncertaintyData()
                  {
                      Name="н-пентан",
                      Min = 0.01,
                      Max=0.1,
                      Uk=0.14,
                      Ub=0.0006
                  },
                  new UncertaintyData()
                  {
                      Name="н-пентан",
                      Min = 0.1,
                      Max=1,
                      Uk=0.094,
                      Ub=0.0056
                  },
                  new UncertaintyData()
                  {
                      Name="н-пентан",
                      Min = 1,
                      Max=10,
                      Uk=0.039,
                      Ub=0.060
                  },
                  new UncertaintyData()
                  {
                      Name="н-пентан",
                      Min = 10,
                      Max=20,
                      Uk=0.027,
                      Ub=0.180
                  },
                  new UncertaintyData()
                  {
                      Name="н-пентан",
                      Min = 20,
                      Max=30,
                      Uk=0.016,
                      Ub=0.400
                  },
                 new UncertaintyData()
                 {
                     Name="циклопентан",
                     Min = 0.001,
                     Max=0.005,
                     Uk=0.34,
                     Ub=0.000060
                 },
                 new UncertaintyData()
                 {
                     Name="циклопентан",
                     Min = 0.005,
                     Max=0.01,
                     Uk=0.15,
                     Ub=0.001
                 },
                 new UncertaintyData()
                 {
                     Name="циклопентан",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.194,
                     Ub=0.0006
                 },
                 new UncertaintyData()
                 {
                     Name="циклопентан",
                     Min = 0.1,
                     Max=1,
                     Uk=0.14,
                     Ub=0.006
                 },
                 new UncertaintyData()
                 {
                     Name="циклопентан",
                     Min = 1,
                     Max=2,
                     Uk=0.05,
                     Ub=0.1
                 },
                 new UncertaintyData()
                 {
                     Name="C6+",
                     Min = 0.001,
                     Max=0.005,
                     Uk=0.34,
                     Ub=0.000060
                 },
                 new UncertaintyData()
                 {
                     Name="C6+",
                     Min = 0.005,
                     Max=0.01,
                     Uk=0.15,
                     Ub=0.001
                 },
                 new UncertaintyData()
                 {
                     Name="C6+",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.194,
                     Ub=0.0006
                 },
                 new UncertaintyData()
                 {
                     Name="C6+",
                     Min = 0.1,
                     Max=1,
                     Uk=0.14,
                     Ub=0.006
                 },
                 new UncertaintyData()
                 {
                     Name="C6+",
                     Min = 1,
                     Max=2,
                     Uk=0.05,
                     Ub=0.1
                 },
                 new UncertaintyData()
                 {
                     Name="диоксид углерода",
                     Min = 0.005,
                     Max=0.01,
                     Uk=0.15,
                     Ub=0.001
                 },
                 new UncertaintyData()
                 {
                     Name="диоксид углерода",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.194,
                     Ub=0.0006
                 },
                 new UncertaintyData()
                 {
                     Name="диоксид углерода",
                     Min = 0.1,
                     Max=1,
                     Uk=0.117,
                     Ub=0.008
                 },
                 new UncertaintyData()
                 {
                     Name="диоксид углерода",
                     Min = 1,
                     Max=10,
                     Uk=0.047,
                     Ub=0.080
                 },
                 new UncertaintyData()
                 {
                     Name="диоксид углерода",
                     Min = 10,
                     Max=20,
                     Uk=0.035,
                     Ub=0.200
                 },
                 new UncertaintyData()
                 {
                     Name="диоксид углерода",
                     Min = 20,
                     Max=40,
                     Uk=0.005,
                     Ub=0.800
                 },
                 new UncertaintyData()
                 {
                     Name="азот",
                     Min = 0.005,
                     Max=0.01,
                     Uk=0.15,
                     Ub=0.001
                 },
                 new UncertaintyData()
                 {
                     Name="азот",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.194,
                     Ub=0.0006
                 },
                 new UncertaintyData()
                 {
                     Name="азот",
                     Min = 0.1,
                     Max=1,
                     Uk=0.117,
                     Ub=0.008
                 },
                 new UncertaintyData()
                 {
                     Name="азот",
                     Min = 1,
                     Max=10,
                     Uk=0.047,
                     Ub=0.080
                 },
                 new UncertaintyData()
                 {
                     Name="азот",
                     Min = 10,
                     Max=20,
                     Uk=0.035,
                     Ub=0.200
                 },
                 new UncertaintyData()
                 {
                     Name="азот",
                     Min = 20,
                     Max=40,
                     Uk=0.005,
                     Ub=0.800
                 },
                 new UncertaintyData()
                 {
                     Name="кислород",
                     Min = 0.005,
                     Max=0.01,
                     Uk=0.15,
                     Ub=0.001
                 },
                 new UncertaintyData()
                 {
                     Name="кислород",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.194,
                     Ub=0.0006
                 },
                 new UncertaintyData()
                 {
                     Name="кислород",
                     Min = 0.1,
                     Max=1,
                     Uk=0.117,
                     Ub=0.008
                 },
                 new UncertaintyData()
                 {
                     Name="кислород",
                     Min = 1,
                     Max=10,
                     Uk=0.047,
                     Ub=0.080
                 },
                 new UncertaintyData()
                 {
                     Name="кислород",
                     Min = 10,
                     Max=20,
                     Uk=0.035,
                     Ub=0.200
                 },
                 new UncertaintyData()
                 {
                     Name="кислород",
                     Min = 20,
                     Max=40,
                     Uk=0.005,
                     Ub=0.800
                 },
                 new UncertaintyData()
                 {
                     Name="диоксид углерода",
                     Min = 0.005,
                     Max=0.01,
                     Uk=0.15,
                     Ub=0.001
                 },
                 new UncertaintyData()
                 {
                     Name="диоксид углерода",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.194,
                     Ub=0.0006
                 },
                 new UncertaintyData()
                 {
                     Name="диоксид углерода",
                     Min = 0.1,
                     Max=1,
                     Uk=0.117,
                     Ub=0.008
                 },
                 new UncertaintyData()
                 {
                     Name="диоксид углерода",
                     Min = 1,
                     Max=10,
                     Uk=0.047,
                     Ub=0.080
                 },
                 new UncertaintyData()
                 {
                     Name="диоксид углерода",
                     Min = 10,
                     Max=20,
                     Uk=0.035,
                     Ub=0.200
                 },
                 new UncertaintyData()
                 {
                     Name="диоксид углерода",
                     Min = 20,
                     Max=40,
                     Uk=0.005,
                     Ub=0.800
                 },
                 new UncertaintyData()
                 {
                     Name="гелий",
                     Min = 0.001,
                     Max=0.005,
                     Uk=0.29,
                     Ub=0.000060
                 },
                 new UncertaintyData()
                 {
                     Name="гелий",
                     Min = 0.005,
                     Max=0.01,
                     Uk=0.1,
                     Ub=0.001
                 },
                 new UncertaintyData()
                 {
                     Name="гелий",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.14,
                     Ub=0.0006
                 },
                 new UncertaintyData()
                 {
                     Name="гелий",
                     Min = 0.1,
                     Max=1,
                     Uk=0.094,
                     Ub=0.0056
                 },
                 new UncertaintyData()
                 {
                     Name="водород",
                     Min = 0.001,
                     Max=0.005,
                     Uk=0.29,
                     Ub=0.000060
                 },
                 new UncertaintyData()
                 {
                     Name="водород",
                     Min = 0.005,
                     Max=0.01,
                     Uk=0.1,
                     Ub=0.001
                 },
                 new UncertaintyData()
                 {
                     Name="водород",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.14,
                     Ub=0.0006
                 },
                 new UncertaintyData()
                 {
                     Name="водород",
                     Min = 0.1,
                     Max=1,
                     Uk=0.094,
                     Ub=0.0056
                 },
                 new UncertaintyData()
                 {
                     Name="сероводород",
                     Min = 0.1,
                     Max=1,
                     Uk=0.14,
                     Ub=0.0006
                 },
                 new UncertaintyData()
                 {
                     Name="сероводород",
                     Min = 1,
                     Max=10,
                     Uk=0.05,
                     Ub=0.100
                 },
                 new UncertaintyData()
                 {
                     Name="метанол",
                     Min = 0.002,
                     Max=0.005,
                     Uk=0.34,
                     Ub=0.000060
                 },
                 new UncertaintyData()
                 {
                     Name="метанол",
                     Min = 0.005,
                     Max=0.01,
                     Uk=0.15,
                     Ub=0.001
                 },
                 new UncertaintyData()
                 {
                     Name="метанол",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.194,
                     Ub=0.0006
                 }
            };

        /// <summary>
        /// Laid out like Uncertainty, with Name, Min, Max, Uk and Ub, but holding different
        /// coefficients, and several Ub values are written in exponent form. For example, 0.7500e-4
        /// is 0.000075, 0.1e-3 is 0.0001, 0.560e-4 is 0.000056, 0.556e-3 is 0.000556, 0.56e-2 is
        /// 0.0056 and 0.0006e2 is 0.06. Taking этан at 15 as a worked row, the range Min 10, Max 20
        /// gives Uk 0.009 and Ub 0.06. The group names differ from Uncertainty: heavy components
        /// appear here as "C6-C10" rather than "C6+". The циклопентан and метанол groups stop at
        /// 0.1.
        /// </summary>
        public static List<UncertaintyData> StandardUncertainty = new List<UncertaintyData>()
            {
                new UncertaintyData()
                {
                    // As in Uncertainty, this group is named with the Latin string "methane", not
                    // the Cyrillic key "метан" used in ConcentrationMolarRange. Its four ranges,
                    // 5–10, 10–20, 20–50 and 50–99.7, match the methane ranges in Uncertainty. The
                    // Uk values here are 0.014, 0.009, 0.0053 and 0.002, against 0.039, 0.027,
                    // 0.016 and 0.006 there.
                    Name="methane",
                    Min = 5,
                    Max=10,
                    Uk=0.014,
                    Ub=0.0056
                },
                new UncertaintyData()
                {
                    Name="methane",
                    Min = 10,
                    Max=20,
                    Uk=0.009,
                    Ub=0.060
                },
                new UncertaintyData()
                {
                    Name="methane",
                    Min = 20,
                    Max=50,
                    Uk=0.0053,
                    Ub=0.130
                },

                new UncertaintyData()
                {
                    Name="methane",
                    Min = 50,
                    Max=99.7,
                    Uk=0.002,
                    Ub=0.300
                },
                 new UncertaintyData()
                 {
                     Name="этан",
                     Min = 0.001,
                     Max=0.005,
                     Uk=0.025,
                     Ub=0.7500e-4
                 },
                 new UncertaintyData()
                 {
                     Name="этан",
                     Min = 0.005,
                     Max=0.01,
                     Uk=0.02,
                     Ub=0.1e-3
                 },
                 new UncertaintyData()
                 {
                     Name="этан",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.024,
                     Ub=0.560e-4
                 },
                 new UncertaintyData()
                 {
                     Name="этан",
                     Min = 0.1,
                     Max=1,
                     Uk=0.0194,
                     Ub=0.556e-3
                 },
                 new UncertaintyData()
                 {
                     Name="этан",
                     Min = 1,
                     Max=10,
                     Uk=0.014,
                     Ub=0.56e-2
                 },
                 new UncertaintyData()
                 {
                     Name="этан",
                     Min = 10,
                     Max=20,
                     Uk=0.009,
                     Ub=0.0006e2
                 },
                 new UncertaintyData()
                 {
                     Name="этан",
                     Min = 20,
                     Max=30,
                     Uk=0.0053,
                     Ub=0.13
                 },
                 new UncertaintyData()
                 {
                     Name="пропан",
                     Min = 0.001,
                     Max=0.005,
                     Uk=0.025,
                     Ub=0.750e-4
                 },
                 new UncertaintyData()
                 {
                     Name="пропан",
                     Min = 0.005,
                     Max=0.01,
                     Uk=0.02,
                     Ub=0.1e-3
                 },
                 new UncertaintyData()
                 {
                     Name="пропан",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.024,
                     Ub=0.560e-4
                 },
                 new UncertaintyData()
                 {
                     Name="пропан",
                     Min = 0.1,
                     Max=1,
                     Uk=0.0194,
                     Ub=0.556e-3
                 },
                 new UncertaintyData()
                 {
                     Name="пропан",
                     Min = 1,
                     Max=10,
                     Uk=0.014,
                     Ub=0.56e-2
                 },
                 new UncertaintyData()
                 {
                     Name="пропан",
                     Min = 10,
                     Max=20,
                     Uk=0.009,
                     Ub=0.0006e2
                 },
                 new UncertaintyData()
                 {
                     Name="пропан",
                     Min = 20,
                     Max=30,
                     Uk=0.0053,
                     Ub=0.13
                 },
                 new UncertaintyData()
                 {
                     Name="и-бутан",
                     Min = 0.001,
                     Max=0.005,
                     Uk=0.025,
                     Ub=0.750e-4
                 },
                 new UncertaintyData()
                 {
                     Name="и-бутан",
                     Min = 0.005,
                     Max=0.01,
                     Uk=0.02,
                     Ub=0.1e-3
                 },
                 new UncertaintyData()
                 {
                     Name="и-бутан",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.024,
                     Ub=0.560e-4
                 },
                 new UncertaintyData()
                 {
                     Name="и-бутан",
                     Min = 0.1,
                     Max=1,
                     Uk=0.0194,
                     Ub=0.556e-3
                 },
                 new UncertaintyData()
                 {
                     Name="и-бутан",
                     Min = 1,
                     Max=10,
                     Uk=0.014,
                     Ub=0.56e-2
                 },
                 new UncertaintyData()
                 {
                     Name="и-бутан",
                     Min = 10,
                     Max=20,
                     Uk=0.009,
                     Ub=0.0006e2
                 },
                 new UncertaintyData()
                 {
                     Name="и-бутан",
                     Min = 20,
                     Max=30,
                     Uk=0.0053,
                     Ub=0.13
                 },
                 new UncertaintyData()
                 {
                     Name="н-бутан",
                     Min = 0.001,
                     Max=0.005,
                     Uk=0.025,
                     Ub=0.750e-4
                 },
                 new UncertaintyData()
                 {
                     Name="н-бутан",
                     Min = 0.005,
                     Max=0.01,
                     Uk=0.02,
                     Ub=0.1e-3
                 },
                 new UncertaintyData()
                 {
                     Name="н-бутан",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.024,
                     Ub=0.560e-4
                 },
                 new UncertaintyData()
                 {
                     Name="н-бутан",
                     Min = 0.1,
                     Max=1,
                     Uk=0.0194,
                     Ub=0.556e-3
                 },
                 new UncertaintyData()
                 {
                     Name="н-бутан",
                     Min = 1,
                     Max=10,
                     Uk=0.014,
                     Ub=0.56e-2
                 },
                 new UncertaintyData()
                 {
                     Name="н-бутан",
                     Min = 10,
                     Max=20,
                     Uk=0.009,
                     Ub=0.0006e2
                 },
                 new UncertaintyData()
                 {
                     Name="н-бутан",
                     Min = 20,
                     Max=30,
                     Uk=0.0053,
                     Ub=0.13
                 },

                 new UncertaintyData()
                 {
                     Name="неопентан",
                     Min = 0.001,
                     Max=0.005,
                     Uk=0.025,
                     Ub=0.7500e-4
                 },
                 new UncertaintyData()
                 {
                     Name="неопентан",
                     Min = 0.005,
                     Max=0.01,
                     Uk=0.02,
                     Ub=0.1e-3
                 },
                 new UncertaintyData()
                 {
                     Name="неопентан",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.024,
                     Ub=0.560e-4
                 },
                 new UncertaintyData()
                 {
                     Name="неопентан",
                     Min = 0.1,
                     Max=1,
                     Uk=0.0194,
                     Ub=0.556e-3
                 },
                 new UncertaintyData()
                 {
                     Name="неопентан",
                     Min = 1,
                     Max=10,
                     Uk=0.014,
                     Ub=0.56e-2
                 },
                 new UncertaintyData()
                 {
                     Name="неопентан",
                     Min = 10,
                     Max=20,
                     Uk=0.009,
                     Ub=0.0006e2
                 },
                 new UncertaintyData()
                 {
                     Name="неопентан",
                     Min = 20,
                     Max=30,
                     Uk=0.0053,
                     Ub=0.13
                 },
                  new UncertaintyData()
                  {
                      Name="и-пентан",
                      Min = 0.001,
                      Max=0.005,
                     Uk=0.025,
                     Ub=0.7500e-4
                  },
                  new UncertaintyData()
                  {
                      Name="и-пентан",
                      Min = 0.005,
                      Max=0.01,
                      Uk=0.02,
                      Ub=0.1e-3
                  },
                  new UncertaintyData()
                  {
                      Name="и-пентан",
                      Min = 0.01,
                      Max=0.1,
                      Uk=0.024,
                      Ub=0.560e-4
                  },
                  new UncertaintyData()
                  {
                      Name="и-пентан",
                      Min = 0.1,
                      Max=1,
                      Uk=0.0194,
                      Ub=0.556e-3
                  },
                  new UncertaintyData()
                  {
                      Name="и-пентан",
                      Min = 1,
                      Max=10,
                      Uk=0.014,
                      Ub=0.56e-2
                  },
                  new UncertaintyData()
                  {
                      Name="и-пентан",
                      Min = 10,
                      Max=20,
                      Uk=0.009,
                      Ub=0.0006e2
                  },
                  new UncertaintyData()
                  {
                      Name="и-пентан",
                      Min = 20,
                      Max=30,
                      Uk=0.0053,
                      Ub=0.13
                  },
                  new UncertaintyData()
                  {
                      Name="н-пентан",
                      Min = 0.001,
                      Max=0.005,
                      Uk=0.025,
                      Ub=0.7500e-4
                  },
                  new UncertaintyData()
                  {
                      Name="н-пентан",
                      Min = 0.005,
                      Max=0.01,
                      Uk=0.02,
                      Ub=0.1e-3
                  },
                  new UncertaintyData()
                  {
                      Name="н-пентан",
                      Min = 0.01,
                      Max=0.1,
                      Uk=0.024,
                      Ub=0.560e-4
                  },
                  new UncertaintyData()
                  {
                      Name="н-пентан",
                      Min = 0.1,
                      Max=1,
                      Uk=0.0194,
                      Ub=0.556e-3
                  },
                  new UncertaintyData()
                  {
                      Name="н-пентан",
                      Min = 1,
                      Max=10,
                      Uk=0.014,
                      Ub=0.56e-2
                  },
                  new UncertaintyData()
                  {
                      Name="н-пентан",
                      Min = 10,
                      Max=20,
                      Uk=0.009,
                      Ub=0.0006e2
                  },
                  new UncertaintyData()
                  {
                      Name="н-пентан",
                      Min = 20,
                      Max=30,
                      Uk=0.0053,
                      Ub=0.13
                  },
                 new UncertaintyData()
                 {
                     Name="C6-C10",
                     Min = 0.001,
                     Max=0.005,
                    Uk=0.025,
                    Ub=0.7500e-4
                 },
                 new UncertaintyData()
                 {
                     Name="C6-C10",
                     Min = 0.005,
                     Max=0.01,
                     Uk=0.02,
                     Ub=0.1e-3
                 },
                 new UncertaintyData()
                 {
                     Name="C6-C10",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.024,
                     Ub=0.560e-4
                 },
                 new UncertaintyData()
                 {
                     Name="C6-C10",
                     Min = 0.1,
                     Max=1,
                     Uk=0.0194,
                     Ub=0.556e-3
                 },
                 new UncertaintyData()
                 {
                     Name="C6-C10",
                     Min = 1,
                     Max=10,
                     Uk=0.014,
                     Ub=0.56e-2
                 },
                 new UncertaintyData()
                 {
                     Name="C6-C10",
                     Min = 10,
                     Max=20,
                     Uk=0.009,
                     Ub=0.0006e2
                 },
                 new UncertaintyData()
                 {
                     Name="C6-C10",
                     Min = 20,
                     Max=30,
                     Uk=0.0053,
                     Ub=0.13
                 },
                 new UncertaintyData()
                 {
                     Name="циклопентан",
                     Min = 0.001,
                     Max=0.005,
                    Uk=0.1375,
                    Ub=0.625e-4
                 },
                 new UncertaintyData()
                 {
                     Name="циклопентан",
                     Min = 0.005,
                     Max=0.01,
                      Uk=0.05,
                     Ub=0.0005
                 },
                 new UncertaintyData()
                 {
                     Name="циклопентан",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.067,
                     Ub=0.33e-3
                 },
                 new UncertaintyData()
                 {
                     Name="диоксид углерода",
                     Min = 0.005,
                     Max=0.01,
                     Uk=0.02,
                     Ub=0.0004
                 },
                 new UncertaintyData()
                 {
                     Name="диоксид углерода",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.0211,
                     Ub=0.389e-3
                 },
                 new UncertaintyData()
                 {
                     Name="диоксид углерода",
                     Min = 0.1,
                     Max=1,
                     Uk=0.0194,
                     Ub=0.556e-3
                 },
                 new UncertaintyData()
                 {
                     Name="диоксид углерода",
                     Min = 1,
                     Max=10,
                     Uk=0.0144,
                     Ub=0.00556
                 },
                 new UncertaintyData()
                 {
                     Name="диоксид углерода",
                     Min = 10,
                     Max=20,
                     Uk=0.009,
                     Ub=0.060
                 },
                 new UncertaintyData()
                 {
                     Name="диоксид углерода",
                     Min = 20,
                     Max=40,
                     Uk=0.00533,
                     Ub=0.133
                 },
                 new UncertaintyData()
                 {
                     Name="азот",
                     Min = 0.005,
                     Max=0.01,
                      Uk=0.02,
                     Ub=0.0004
                 },
                 new UncertaintyData()
                 {
                     Name="азот",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.0211,
                     Ub=0.389e-3
                 },
                 new UncertaintyData()
                 {
                     Name="азот",
                     Min = 0.1,
                     Max=1,
                     Uk=0.0194,
                     Ub=0.556e-3
                 },
                 new UncertaintyData()
                 {
                     Name="азот",
                     Min = 1,
                     Max=10,
                     Uk=0.0144,
                     Ub=0.00556
                 },
                 new UncertaintyData()
                 {
                     Name="азот",
                     Min = 10,
                     Max=20,
                     Uk=0.009,
                     Ub=0.060
                 },
                 new UncertaintyData()
                 {
                     Name="азот",
                     Min = 20,
                     Max=40,
                     Uk=0.00533,
                     Ub=0.133
                 },
                 new UncertaintyData()
                 {
                     Name="кислород",
                     Min = 0.005,
                     Max=0.01,
                      Uk=0.02,
                     Ub=0.0004
                 },
                 new UncertaintyData()
                 {
                     Name="кислород",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.0211,
                     Ub=0.389e-3
                 },
                 new UncertaintyData()
                 {
                     Name="кислород",
                     Min = 0.1,
                     Max=1,
                     Uk=0.0194,
                     Ub=0.556e-3
                 },
                 new UncertaintyData()
                 {
                     Name="кислород",
                     Min = 1,
                     Max=10,
                     Uk=0.0144,
                     Ub=0.00556
                 },
                 new UncertaintyData()
                 {
                     Name="кислород",
                     Min = 10,
                     Max=20,
                     Uk=0.009,
                     Ub=0.060
                 },
                 new UncertaintyData()
                 {
                     Name="кислород",
                     Min = 20,
                     Max=40,
                     Uk=0.00533,
                     Ub=0.133
                 },
                 new UncertaintyData()
                 {
                     Name="гелий",
                     Min = 0.001,
                     Max=0.005,
                     Uk=0.025,
                     Ub=0.750e-4
                 },
                 new UncertaintyData()
                 {
                     Name="гелий",
                     Min = 0.005,
                     Max=0.01,
                     Uk=0.02,
                     Ub=0.0001
                 },
                 new UncertaintyData()
                 {
                     Name="гелий",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.024,
                     Ub=0.560e-4
                 },
                 new UncertaintyData()
                 {
                     Name="гелий",
                     Min = 0.1,
                     Max=1,
                     Uk=0.0194,
                     Ub=0.556e-3
                 },
                 new UncertaintyData()
                 {
                     Name="водород",
                     Min = 0.001,
                     Max=0.005,
                     Uk=0.025,
                     Ub=0.750e-4
                 },
                 new UncertaintyData()
                 {
                     Name="водород",
                     Min = 0.005,
                     Max=0.01,
                     Uk=0.02,
                     Ub=0.0001
                 },
                 new UncertaintyData()
                 {
                     Name="водород",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.024,
                     Ub=0.560e-4
                 },
                 new UncertaintyData()
                 {
                     Name="водород",
                     Min = 0.1,
                     Max=1,
                     Uk=0.0194,
                     Ub=0.556e-3
                 },
                 new UncertaintyData()
                 {
                     Name="сероводород",
                     Min = 0.1,
                     Max=1,
                     Uk=0.0478,
                     Ub=0.00222
                 },
                 new UncertaintyData()
                 {
                     Name="сероводород",
                     Min = 1,
                     Max=10,
                     Uk=0.0222,
                     Ub=0.0278
                 },
                 new UncertaintyData()
                 {
                     Name="метанол",
                     Min = 0.002,
                     Max=0.005,
                     Uk=0.1375,
                     Ub=0.626e-4
                 },
                 new UncertaintyData()
                 {
                     Name="метанол",
                     Min = 0.005,
                     Max=0.01,
                      Uk=0.05,
                     Ub=0.0005
                 },
                 new UncertaintyData()
                 {
                     Name="метанол",
                     Min = 0.01,
                     Max=0.1,
                     Uk=0.067,
                     Ub=0.33e-3
                 }
            };
    }
}
