/*
 * Holds fixed lookup tables that map a measurement count to a tabulated value, plus GetKrit, which
 * reads one value from such a table for a given count. Each table is an array of
 * SingleMeasureValue entries sorted by ascending MeasureCount. GetKrit returns the listed value
 * when the count appears in the table. When the count is larger than the last entry it returns
 * that last value, when it falls in a gap between entries it interpolates linearly between the two
 * neighbours, and when it is below the first entry it returns NaN. The tables are public static
 * fields built once when the type is initialized and shared by every caller, so a change to any
 * entry is seen by all later lookups.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Container for the shared tables and the lookup routine. The tables and GetKrit are static
    /// and need no instance. The only per-instance member is the note property at the end.
    /// </summary>
    public class Iso6974_2000ex
    {

        /// <summary>
        /// Ninety-eight entries with consecutive counts from 3 to 100, each with Digits 3 and Prob
        /// rising from 1.155 to 3.383. Every count in that range is listed, so GetKrit never
        /// interpolates on this table. A count from 3 to 100 is an exact hit. Any count above 100
        /// is clamped to 3.383, for example n = 150 gives 3.383. A count of 2 or less gives NaN.
        /// </summary>
        public static SingleMeasureValue[] Grubs1Values = new SingleMeasureValue[] 
				{
					new SingleMeasureValue(){Digits = 3, MeasureCount = 3, Prob = 1.155},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 4, Prob = 1.481},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 5, Prob = 1.715},
					
					new SingleMeasureValue(){Digits = 3, MeasureCount = 6, Prob = 1.887},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 7, Prob = 2.020},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 8, Prob = 2.126},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 9, Prob = 2.215},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 10, Prob = 2.290},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 11, Prob = 2.355},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 12, Prob = 2.412},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 13, Prob = 2.462},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 14, Prob = 2.507},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 15, Prob = 2.549},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 16, Prob = 2.585},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 17, Prob = 2.620},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 18, Prob = 2.651},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 19, Prob = 2.681},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 20, Prob = 2.709},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 21, Prob = 2.733},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 22, Prob = 2.758},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 23, Prob = 2.781},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 24, Prob = 2.802},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 25, Prob = 2.822},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 26, Prob = 2.841},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 27, Prob = 2.859},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 28, Prob = 2.876},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 29, Prob = 2.893},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 30, Prob = 2.908},

					new SingleMeasureValue(){Digits = 3, MeasureCount = 31, Prob = 2.924},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 32, Prob = 2.938},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 33, Prob = 2.952},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 34, Prob = 2.965},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 35, Prob = 2.979},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 36, Prob = 2.991},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 37, Prob = 3.003},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 38, Prob = 3.014},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 39, Prob = 3.025},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 40, Prob = 3.036},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 41, Prob = 3.046},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 42, Prob = 3.057},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 43, Prob = 3.067},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 44, Prob = 3.075},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 45, Prob = 3.085},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 46, Prob = 3.094},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 47, Prob = 3.103},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 48, Prob = 3.111},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 49, Prob = 3.120},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 50, Prob = 3.128},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 51, Prob = 3.136},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 52, Prob = 3.143},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 53, Prob = 3.151},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 54, Prob = 3.158},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 55, Prob = 3.166},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 56, Prob = 3.172},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 57, Prob = 3.180},					
					new SingleMeasureValue(){Digits = 3, MeasureCount = 58, Prob = 3.186},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 59, Prob = 3.193},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 60, Prob = 3.199},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 61, Prob = 3.205},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 62, Prob = 3.212},
					
					new SingleMeasureValue(){Digits = 3, MeasureCount = 63, Prob = 3.218},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 64, Prob = 3.224},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 65, Prob = 3.230},					
					new SingleMeasureValue(){Digits = 3, MeasureCount = 66, Prob = 3.235},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 67, Prob = 3.241},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 68, Prob = 3.246},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 69, Prob = 3.252},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 70, Prob = 3.257},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 71, Prob = 3.262},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 72, Prob = 3.267},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 73, Prob = 3.272},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 74, Prob = 3.278},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 75, Prob = 3.282},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 76, Prob = 3.287},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 77, Prob = 3.291},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 78, Prob = 3.297},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 79, Prob = 3.301},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 80, Prob = 3.305},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 81, Prob = 3.309},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 82, Prob = 3.315},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 83, Prob = 3.319},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 84, Prob = 3.323},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 85, Prob = 3.327},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 86, Prob = 3.331},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 87, Prob = 3.335},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 88, Prob = 3.339},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 89, Prob = 3.343},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 90, Prob = 3.347},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 91, Prob = 3.350},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 92, Prob = 3.355},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 93, Prob = 3.358},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 94, Prob = 3.362},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 95, Prob = 3.365},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 96, Prob = 3.369},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 97, Prob = 3.372},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 98, Prob = 3.377},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 99, Prob = 3.380},
					new SingleMeasureValue(){Digits = 3, MeasureCount = 100, Prob = 3.383}
							
				};

        /// <summary>
        /// Sixteen entries with Digits 2 and Prob rising from 2.10 to 5.62. Counts run one by one
        /// from 5 to 12, then 14, 16, 18, 20, 30, 40, 50 and 100. Unlisted counts inside that range
        /// are interpolated. For example, n = 25 lies between 20 (4.11) and 30 (4.56), giving 4.11
        /// + 0.45 * 5 / 10 = 4.335. A count below 5 gives NaN.
        /// </summary>
        public static SingleMeasureValue[] Grubs22Values = new SingleMeasureValue[] {
                                                                                                                 new SingleMeasureValue(){Digits = 2,
                                                                                                                    MeasureCount = 5,Prob=2.10},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 6, Prob = 2.41},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 7, Prob = 2.66},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 8, Prob = 2.87},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 9, Prob = 3.04},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 10, Prob = 3.18},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 11, Prob = 3.31},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 12, Prob = 3.44},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 14, Prob = 3.66},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 16, Prob = 3.83},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 18, Prob = 3.96},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 20, Prob = 4.11},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 30, Prob = 4.56},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 40, Prob = 4.84},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 50, Prob = 5.06},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 100, Prob = 5.62}
                                                                                                    };
        /// <summary>
        /// Fourteen entries with Digits 2 and Prob rising from 2.97 to 7.77. Counts run one by one
        /// from 7 to 12, then by twos to 20, then 30, 40, 50 and 100. The first listed count is 7,
        /// so GetKrit returns NaN for any n below 7. Counts above 100 are clamped to 7.77.
        /// </summary>
        public static SingleMeasureValue[] Grubs23Values = new SingleMeasureValue[] {
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 7, Prob = 2.97},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 8, Prob = 3.29},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 9, Prob = 3.58},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 10, Prob = 3.82},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 11, Prob = 4.03},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 12, Prob = 4.24},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 14, Prob = 4.57},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 16, Prob = 4.85},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 18, Prob = 5.08},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 20, Prob = 5.30},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 30, Prob = 6.03},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 40, Prob = 6.49},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 50, Prob = 6.82},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 100, Prob = 7.77}
                                                                                                    };
        /// <summary>
        /// Twelve entries with Digits 2 and Prob rising from 3.82 to 9.71. Counts start at 9, so n
        /// below 9 gives NaN. The widest gap is between 50 (8.38) and 100 (9.71). For n = 75
        /// GetKrit returns 8.38 + 1.33 * 25 / 50 = 9.045.
        /// </summary>
        public static SingleMeasureValue[] Grubs24Values = new SingleMeasureValue[] {
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 9, Prob = 3.82},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 10, Prob = 4.17},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 11, Prob = 4.45},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 12, Prob = 4.72},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 14, Prob = 5.20},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 16, Prob = 5.60},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 18, Prob = 5.91},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 20, Prob = 6.22},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 30, Prob = 7.26},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 40, Prob = 7.93},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 50, Prob = 8.38},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 100, Prob = 9.71}         
                                                                                                    };
        /// <summary>
        /// Fifteen entries with Digits 2 whose Prob falls as the count grows, from 91.0 at 5 down
        /// to 1.22 at 100. Count 11 is not listed here, so n = 11 is interpolated between 10 (5.13)
        /// and 12 (3.76): 5.13 + (-1.37) * 1 / 2 = 4.445. This shows the interpolation handles
        /// falling values because it uses a signed difference. The trailing comma after the last
        /// entry is allowed in a C# array initializer.
        /// </summary>
        public static SingleMeasureValue[] Grubs3Values = new SingleMeasureValue[] {
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 5, Prob = 91.0},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 6, Prob = 22.7},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 7, Prob = 12.8},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 8, Prob = 8.33},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 9, Prob = 6.29},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 10, Prob = 5.13},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 12, Prob =  3.76},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 14, Prob = 3.12},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 16, Prob = 2.71},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 18, Prob = 2.43},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 20, Prob = 2.23},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 30, Prob = 1.75},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 40, Prob = 1.55},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 50, Prob = 1.43},
                                                                                                                 new SingleMeasureValue(){Digits = 2, MeasureCount = 100, Prob = 1.22},
															         
                                                                                                    };

        /// <summary>
        /// Three hundred and one entries with Digits 7 and Prob falling from 12.7062047 at count 1
        /// toward 1.9623391. Counts run consecutively from 1 to 300 and then jump to 1000. Any n
        /// from 301 to 999 is interpolated across that single gap. For example, n = 650 gives
        /// 1.9679030 + (1.9623391 - 1.9679030) * 350 / 700, which is about 1.9651211. Any n above
        /// 1000 is clamped to 1.9623391, and n = 0 gives NaN.
        /// </summary>
        public static SingleMeasureValue[] StudValues = new SingleMeasureValue[] {
					new SingleMeasureValue(){Digits = 7, MeasureCount =1 ,Prob=12.7062047},
					new SingleMeasureValue(){Digits = 7, MeasureCount =2 ,Prob=4.3026527},
					new SingleMeasureValue(){Digits = 7, MeasureCount =3 ,Prob=3.1824463},
					new SingleMeasureValue(){Digits = 7, MeasureCount =4 ,Prob=2.7764451},
					new SingleMeasureValue(){Digits = 7, MeasureCount =5 ,Prob=2.5705818},
					new SingleMeasureValue(){Digits = 7, MeasureCount =6 ,Prob=2.4469119},
					new SingleMeasureValue(){Digits = 7, MeasureCount =7 ,Prob=2.3646243},
					new SingleMeasureValue(){Digits = 7, MeasureCount =8 ,Prob=2.3060041},
					new SingleMeasureValue(){Digits = 7, MeasureCount =9 ,Prob=2.2621572},
					new SingleMeasureValue(){Digits = 7, MeasureCount =10 ,Prob=2.2281389},
					new SingleMeasureValue(){Digits = 7, MeasureCount =11 ,Prob=2.2009852},
					new SingleMeasureValue(){Digits = 7, MeasureCount =12 ,Prob=2.1788128},
					new SingleMeasureValue(){Digits = 7, MeasureCount =13 ,Prob=2.1603687},
					new SingleMeasureValue(){Digits = 7, MeasureCount =14 ,Prob=2.1447867},
					new SingleMeasureValue(){Digits = 7, MeasureCount =15 ,Prob=2.1314495},
					new SingleMeasureValue(){Digits = 7, MeasureCount =16 ,Prob=2.1199053},
					new SingleMeasureValue(){Digits = 7, MeasureCount =17 ,Prob=2.1098156},
					new SingleMeasureValue(){Digits = 7, MeasureCount =18 ,Prob=2.1009220},
					new SingleMeasureValue(){Digits = 7, MeasureCount =19 ,Prob=2.0930241},
					new SingleMeasureValue(){Digits = 7, MeasureCount =20 ,Prob=2.0859634},
					new SingleMeasureValue(){Digits = 7, MeasureCount =21 ,Prob=2.0796138},
					new SingleMeasureValue(){Digits = 7, MeasureCount =22 ,Prob=2.0738731},
					new SingleMeasureValue(){Digits = 7, MeasureCount =23 ,Prob=2.0686576},
					new SingleMeasureValue(){Digits = 7, MeasureCount =24 ,Prob=2.0638986},
					new SingleMeasureValue(){Digits = 7, MeasureCount =25 ,Prob=2.0595386},
					new SingleMeasureValue(){Digits = 7, MeasureCount =26 ,Prob=2.0555294},
					new SingleMeasureValue(){Digits = 7, MeasureCount =27 ,Prob=2.0518305},
					new SingleMeasureValue(){Digits = 7, MeasureCount =28 ,Prob=2.0484071},
					new SingleMeasureValue(){Digits = 7, MeasureCount =29 ,Prob=2.0452296},
					new SingleMeasureValue(){Digits = 7, MeasureCount =30 ,Prob=2.0422725},
					new SingleMeasureValue(){Digits = 7, MeasureCount =31 ,Prob=2.0395134},
					new SingleMeasureValue(){Digits = 7, MeasureCount =32 ,Prob=2.0369333},
					new SingleMeasureValue(){Digits = 7, MeasureCount =33 ,Prob=2.0345153},
					new SingleMeasureValue(){Digits = 7, MeasureCount =34 ,Prob=2.0322445},
					new SingleMeasureValue(){Digits = 7, MeasureCount =35 ,Prob=2.0301079},
					new SingleMeasureValue(){Digits = 7, MeasureCount =36 ,Prob=2.0280940},
					new SingleMeasureValue(){Digits = 7, MeasureCount =37 ,Prob=2.0261925},
					new SingleMeasureValue(){Digits = 7, MeasureCount =38 ,Prob=2.0243942},
					new SingleMeasureValue(){Digits = 7, MeasureCount =39 ,Prob=2.0226909},
					new SingleMeasureValue(){Digits = 7, MeasureCount =40 ,Prob=2.0210754},
					new SingleMeasureValue(){Digits = 7, MeasureCount =41 ,Prob=2.0195410},
					new SingleMeasureValue(){Digits = 7, MeasureCount =42 ,Prob=2.0180817},
					new SingleMeasureValue(){Digits = 7, MeasureCount =43 ,Prob=2.0166922},
					new SingleMeasureValue(){Digits = 7, MeasureCount =44 ,Prob=2.0153676},
					new SingleMeasureValue(){Digits = 7, MeasureCount =45 ,Prob=2.0141034},
					new SingleMeasureValue(){Digits = 7, MeasureCount =46 ,Prob=2.0128956},
					new SingleMeasureValue(){Digits = 7, MeasureCount =47 ,Prob=2.0117405},
					new SingleMeasureValue(){Digits = 7, MeasureCount =48 ,Prob=2.0106348},
					new SingleMeasureValue(){Digits = 7, MeasureCount =49 ,Prob=2.0095752},
					new SingleMeasureValue(){Digits = 7, MeasureCount =50 ,Prob=2.0085591},
					new SingleMeasureValue(){Digits = 7, MeasureCount =51 ,Prob=2.0075838},
					new SingleMeasureValue(){Digits = 7, MeasureCount =52 ,Prob=2.0066468},
					new SingleMeasureValue(){Digits = 7, MeasureCount =53 ,Prob=2.0057460},
					new SingleMeasureValue(){Digits = 7, MeasureCount =54 ,Prob=2.0048793},
					new SingleMeasureValue(){Digits = 7, MeasureCount =55 ,Prob=2.0040448},
					new SingleMeasureValue(){Digits = 7, MeasureCount =56 ,Prob=2.0032407},
					new SingleMeasureValue(){Digits = 7, MeasureCount =57 ,Prob=2.0024655},
					new SingleMeasureValue(){Digits = 7, MeasureCount =58 ,Prob=2.0017175},
					new SingleMeasureValue(){Digits = 7, MeasureCount =59 ,Prob=2.0009954},
					new SingleMeasureValue(){Digits = 7, MeasureCount =60 ,Prob=2.0002978},
					new SingleMeasureValue(){Digits = 7, MeasureCount =61 ,Prob=1.9996236},
					new SingleMeasureValue(){Digits = 7, MeasureCount =62 ,Prob=1.9989715},
					new SingleMeasureValue(){Digits = 7, MeasureCount =63 ,Prob=1.9983405},
					new SingleMeasureValue(){Digits = 7, MeasureCount =64 ,Prob=1.9977297},
					new SingleMeasureValue(){Digits = 7, MeasureCount =65 ,Prob=1.9971379},
					new SingleMeasureValue(){Digits = 7, MeasureCount =66 ,Prob=1.9965644},
					new SingleMeasureValue(){Digits = 7, MeasureCount =67 ,Prob=1.9960084},
					new SingleMeasureValue(){Digits = 7, MeasureCount =68 ,Prob=1.9954689},
					new SingleMeasureValue(){Digits = 7, MeasureCount =69 ,Prob=1.9949454},
					new SingleMeasureValue(){Digits = 7, MeasureCount =70 ,Prob=1.9944371},
					new SingleMeasureValue(){Digits = 7, MeasureCount =71 ,Prob=1.9939434},
					new SingleMeasureValue(){Digits = 7, MeasureCount =72 ,Prob=1.9934636},
					new SingleMeasureValue(){Digits = 7, MeasureCount =73 ,Prob=1.9929971},
					new SingleMeasureValue(){Digits = 7, MeasureCount =74 ,Prob=1.9925435},
					new SingleMeasureValue(){Digits = 7, MeasureCount =75 ,Prob=1.9921022},
					new SingleMeasureValue(){Digits = 7, MeasureCount =76 ,Prob=1.9916726},
					new SingleMeasureValue(){Digits = 7, MeasureCount =77 ,Prob=1.9912544},
					new SingleMeasureValue(){Digits = 7, MeasureCount =78 ,Prob=1.9908471},
					new SingleMeasureValue(){Digits = 7, MeasureCount =79 ,Prob=1.9904502},
					new SingleMeasureValue(){Digits = 7, MeasureCount =80 ,Prob=1.9900634},
					new SingleMeasureValue(){Digits = 7, MeasureCount =81 ,Prob=1.9896863},
					new SingleMeasureValue(){Digits = 7, MeasureCount =82 ,Prob=1.9893186},
					new SingleMeasureValue(){Digits = 7, MeasureCount =83 ,Prob=1.9889598},
					new SingleMeasureValue(){Digits = 7, MeasureCount =84 ,Prob=1.9886097},
					new SingleMeasureValue(){Digits = 7, MeasureCount =85 ,Prob=1.9882679},
					new SingleMeasureValue(){Digits = 7, MeasureCount =86 ,Prob=1.9879342},
					new SingleMeasureValue(){Digits = 7, MeasureCount =87 ,Prob=1.9876083},
					new SingleMeasureValue(){Digits = 7, MeasureCount =88 ,Prob=1.9872899},
					new SingleMeasureValue(){Digits = 7, MeasureCount =89 ,Prob=1.9869787},
					new SingleMeasureValue(){Digits = 7, MeasureCount =90 ,Prob=1.9866745},
					new SingleMeasureValue(){Digits = 7, MeasureCount =91 ,Prob=1.9863772},
					new SingleMeasureValue(){Digits = 7, MeasureCount =92 ,Prob=1.9860863},
					new SingleMeasureValue(){Digits = 7, MeasureCount =93 ,Prob=1.9858018},
					new SingleMeasureValue(){Digits = 7, MeasureCount =94 ,Prob=1.9855234},
					new SingleMeasureValue(){Digits = 7, MeasureCount =95 ,Prob=1.9852510},
					new SingleMeasureValue(){Digits = 7, MeasureCount =96 ,Prob=1.9849843},
					new SingleMeasureValue(){Digits = 7, MeasureCount =97 ,Prob=1.9847232},
					new SingleMeasureValue(){Digits = 7, MeasureCount =98 ,Prob=1.9844675},
					new SingleMeasureValue(){Digits = 7, MeasureCount =99 ,Prob=1.9842170},
					new SingleMeasureValue(){Digits = 7, MeasureCount =100 ,Prob=1.9839715},
					new SingleMeasureValue(){Digits = 7, MeasureCount =101 ,Prob=1.9837310},
					new SingleMeasureValue(){Digits = 7, MeasureCount =102 ,Prob=1.9834953},
					new SingleMeasureValue(){Digits = 7, MeasureCount =103 ,Prob=1.9832641},
					new SingleMeasureValue(){Digits = 7, MeasureCount =104 ,Prob=1.9830375},
					new SingleMeasureValue(){Digits = 7, MeasureCount =105 ,Prob=1.9828153},
					new SingleMeasureValue(){Digits = 7, MeasureCount =106 ,Prob=1.9825973},
					new SingleMeasureValue(){Digits = 7, MeasureCount =107 ,Prob=1.9823834},
					new SingleMeasureValue(){Digits = 7, MeasureCount =108 ,Prob=1.9821735},
					new SingleMeasureValue(){Digits = 7, MeasureCount =109 ,Prob=1.9819675},
					new SingleMeasureValue(){Digits = 7, MeasureCount =110 ,Prob=1.9817653},
					new SingleMeasureValue(){Digits = 7, MeasureCount =111 ,Prob=1.9815668},
					new SingleMeasureValue(){Digits = 7, MeasureCount =112 ,Prob=1.9813718},
					new SingleMeasureValue(){Digits = 7, MeasureCount =113 ,Prob=1.9811804},
					new SingleMeasureValue(){Digits = 7, MeasureCount =114 ,Prob=1.9809923},
					new SingleMeasureValue(){Digits = 7, MeasureCount =115 ,Prob=1.9808075},
					new SingleMeasureValue(){Digits = 7, MeasureCount =116 ,Prob=1.9806260},
					new SingleMeasureValue(){Digits = 7, MeasureCount =117 ,Prob=1.9804476},
					new SingleMeasureValue(){Digits = 7, MeasureCount =118 ,Prob=1.9802722},
					new SingleMeasureValue(){Digits = 7, MeasureCount =119 ,Prob=1.9800999},
					new SingleMeasureValue(){Digits = 7, MeasureCount =120 ,Prob=1.9799304},
					new SingleMeasureValue(){Digits = 7, MeasureCount =121 ,Prob=1.9797638},
					new SingleMeasureValue(){Digits = 7, MeasureCount =122 ,Prob=1.9795999},
					new SingleMeasureValue(){Digits = 7, MeasureCount =123 ,Prob=1.9794387},
					new SingleMeasureValue(){Digits = 7, MeasureCount =124 ,Prob=1.9792801},
					new SingleMeasureValue(){Digits = 7, MeasureCount =125 ,Prob=1.9791241},
					new SingleMeasureValue(){Digits = 7, MeasureCount =126 ,Prob=1.9789706},
					new SingleMeasureValue(){Digits = 7, MeasureCount =127 ,Prob=1.9788195},
					new SingleMeasureValue(){Digits = 7, MeasureCount =128 ,Prob=1.9786708},
					new SingleMeasureValue(){Digits = 7, MeasureCount =129 ,Prob=1.9785245},
					new SingleMeasureValue(){Digits = 7, MeasureCount =130 ,Prob=1.9783804},
					new SingleMeasureValue(){Digits = 7, MeasureCount =131 ,Prob=1.9782385},
					new SingleMeasureValue(){Digits = 7, MeasureCount =132 ,Prob=1.9780988},
					new SingleMeasureValue(){Digits = 7, MeasureCount =133 ,Prob=1.9779613},
					new SingleMeasureValue(){Digits = 7, MeasureCount =134 ,Prob=1.9778258},
					new SingleMeasureValue(){Digits = 7, MeasureCount =135 ,Prob=1.9776923},
					new SingleMeasureValue(){Digits = 7, MeasureCount =136 ,Prob=1.9775608},
					new SingleMeasureValue(){Digits = 7, MeasureCount =137 ,Prob=1.9774312},
					new SingleMeasureValue(){Digits = 7, MeasureCount =138 ,Prob=1.9773035},
					new SingleMeasureValue(){Digits = 7, MeasureCount =139 ,Prob=1.9771777},
					new SingleMeasureValue(){Digits = 7, MeasureCount =140 ,Prob=1.9770537},
					new SingleMeasureValue(){Digits = 7, MeasureCount =141 ,Prob=1.9769315},
					new SingleMeasureValue(){Digits = 7, MeasureCount =142 ,Prob=1.9768110},
					new SingleMeasureValue(){Digits = 7, MeasureCount =143 ,Prob=1.9766922},
					new SingleMeasureValue(){Digits = 7, MeasureCount =144 ,Prob=1.9765751},
					new SingleMeasureValue(){Digits = 7, MeasureCount =145 ,Prob=1.9764596},
					new SingleMeasureValue(){Digits = 7, MeasureCount =146 ,Prob=1.9763457},
					new SingleMeasureValue(){Digits = 7, MeasureCount =147 ,Prob=1.9762333},
					new SingleMeasureValue(){Digits = 7, MeasureCount =148 ,Prob=1.9761225},
					new SingleMeasureValue(){Digits = 7, MeasureCount =149 ,Prob=1.9760132},
					new SingleMeasureValue(){Digits = 7, MeasureCount =150 ,Prob=1.9759053},
					new SingleMeasureValue(){Digits = 7, MeasureCount =151,Prob=1.9757989},
					new SingleMeasureValue(){Digits = 7, MeasureCount =152,Prob=1.9756939},
					new SingleMeasureValue(){Digits = 7, MeasureCount =153,Prob=1.9755903},
					new SingleMeasureValue(){Digits = 7, MeasureCount =154,Prob=1.9754881},
					new SingleMeasureValue(){Digits = 7, MeasureCount =155,Prob=1.9753871},
					new SingleMeasureValue(){Digits = 7, MeasureCount =156,Prob=1.9752875},
					new SingleMeasureValue(){Digits = 7, MeasureCount =157,Prob=1.9751892},
					new SingleMeasureValue(){Digits = 7, MeasureCount =158,Prob=1.9750921},
					new SingleMeasureValue(){Digits = 7, MeasureCount =159,Prob=1.9749962},
					new SingleMeasureValue(){Digits = 7, MeasureCount =160,Prob=1.9749016},
					new SingleMeasureValue(){Digits = 7, MeasureCount =161,Prob=1.9748081},
					new SingleMeasureValue(){Digits = 7, MeasureCount =162,Prob=1.9747158},
					new SingleMeasureValue(){Digits = 7, MeasureCount =163,Prob=1.9746246},
					new SingleMeasureValue(){Digits = 7, MeasureCount =164,Prob=1.9745346},
					new SingleMeasureValue(){Digits = 7, MeasureCount =165,Prob=1.9744456},
					new SingleMeasureValue(){Digits = 7, MeasureCount =166,Prob=1.9743578},
					new SingleMeasureValue(){Digits = 7, MeasureCount =167,Prob=1.9742710},
					new SingleMeasureValue(){Digits = 7, MeasureCount =168,Prob=1.9741852},
					new SingleMeasureValue(){Digits = 7, MeasureCount =169,Prob=1.9741004},
					new SingleMeasureValue(){Digits = 7, MeasureCount =170,Prob=1.9740167},
					new SingleMeasureValue(){Digits = 7, MeasureCount =171,Prob=1.9739340},
					new SingleMeasureValue(){Digits = 7, MeasureCount =172,Prob=1.9738522},
					new SingleMeasureValue(){Digits = 7, MeasureCount =173,Prob=1.9737713},
					new SingleMeasureValue(){Digits = 7, MeasureCount =174,Prob=1.9736914},
					new SingleMeasureValue(){Digits = 7, MeasureCount =175,Prob=1.9736125},
					new SingleMeasureValue(){Digits = 7, MeasureCount =176,Prob=1.9735344},
					new SingleMeasureValue(){Digits = 7, MeasureCount =177,Prob=1.9734572},
					new SingleMeasureValue(){Digits = 7, MeasureCount =178,Prob=1.9733809},
					new SingleMeasureValue(){Digits = 7, MeasureCount =179,Prob=1.9733054},
					new SingleMeasureValue(){Digits = 7, MeasureCount =180,Prob=1.9732308},
					new SingleMeasureValue(){Digits = 7, MeasureCount =181,Prob=1.9731570},
					new SingleMeasureValue(){Digits = 7, MeasureCount =182,Prob=1.9730841},
					new SingleMeasureValue(){Digits = 7, MeasureCount =183,Prob=1.9730119},
					new SingleMeasureValue(){Digits = 7, MeasureCount =184,Prob=1.9729405},
					new SingleMeasureValue(){Digits = 7, MeasureCount =185,Prob=1.9728699},
					new SingleMeasureValue(){Digits = 7, MeasureCount =186,Prob=1.9728001},
					new SingleMeasureValue(){Digits = 7, MeasureCount =187,Prob=1.9727310},
					new SingleMeasureValue(){Digits = 7, MeasureCount =188,Prob=1.9726627},
					new SingleMeasureValue(){Digits = 7, MeasureCount =189,Prob=1.9725951},
					new SingleMeasureValue(){Digits = 7, MeasureCount =190,Prob=1.9725282},
					new SingleMeasureValue(){Digits = 7, MeasureCount =191,Prob=1.9724620},
					new SingleMeasureValue(){Digits = 7, MeasureCount =192,Prob=1.9723965},
					new SingleMeasureValue(){Digits = 7, MeasureCount =193,Prob=1.9723317},
					new SingleMeasureValue(){Digits = 7, MeasureCount =194,Prob=1.9722675},
					new SingleMeasureValue(){Digits = 7, MeasureCount =195,Prob=1.9722041},
					new SingleMeasureValue(){Digits = 7, MeasureCount =196,Prob=1.9721412},
					new SingleMeasureValue(){Digits = 7, MeasureCount =197,Prob=1.9720790},
					new SingleMeasureValue(){Digits = 7, MeasureCount =198,Prob=1.9720175},
					new SingleMeasureValue(){Digits = 7, MeasureCount =199,Prob=1.9719565},
					new SingleMeasureValue(){Digits = 7, MeasureCount =200,Prob=1.9718962},
					new SingleMeasureValue(){Digits = 7, MeasureCount =201,Prob=1.9718365},
					new SingleMeasureValue(){Digits = 7, MeasureCount =202,Prob=1.9717774},
					new SingleMeasureValue(){Digits = 7, MeasureCount =203,Prob=1.9717188},
					new SingleMeasureValue(){Digits = 7, MeasureCount =204,Prob=1.9716609},
					new SingleMeasureValue(){Digits = 7, MeasureCount =205,Prob=1.9716035},
					new SingleMeasureValue(){Digits = 7, MeasureCount =206,Prob=1.9715467},
					new SingleMeasureValue(){Digits = 7, MeasureCount =207,Prob=1.9714904},
					new SingleMeasureValue(){Digits = 7, MeasureCount =208,Prob=1.9714347},
					new SingleMeasureValue(){Digits = 7, MeasureCount =209,Prob=1.9713795},
					new SingleMeasureValue(){Digits = 7, MeasureCount =210,Prob=1.9713248},
					new SingleMeasureValue(){Digits = 7, MeasureCount =211,Prob=1.9712706},
					new SingleMeasureValue(){Digits = 7, MeasureCount =212,Prob=1.9712170},
					new SingleMeasureValue(){Digits = 7, MeasureCount =213,Prob=1.9711639},
					new SingleMeasureValue(){Digits = 7, MeasureCount =214,Prob=1.9711113},
					new SingleMeasureValue(){Digits = 7, MeasureCount =215,Prob=1.9710591},
					new SingleMeasureValue(){Digits = 7, MeasureCount =216,Prob=1.9710075},
					new SingleMeasureValue(){Digits = 7, MeasureCount =217,Prob=1.9709563},
					new SingleMeasureValue(){Digits = 7, MeasureCount =218,Prob=1.9709056},
					new SingleMeasureValue(){Digits = 7, MeasureCount =219,Prob=1.9708554},
					new SingleMeasureValue(){Digits = 7, MeasureCount =220,Prob=1.9708056},
					new SingleMeasureValue(){Digits = 7, MeasureCount =221,Prob=1.9707563},
					new SingleMeasureValue(){Digits = 7, MeasureCount =222,Prob=1.9707074},
					new SingleMeasureValue(){Digits = 7, MeasureCount =223,Prob=1.9706590},
					new SingleMeasureValue(){Digits = 7, MeasureCount =224,Prob=1.9706110},
					new SingleMeasureValue(){Digits = 7, MeasureCount =225,Prob=1.9705634},
					new SingleMeasureValue(){Digits = 7, MeasureCount =226,Prob=1.9705162},
					new SingleMeasureValue(){Digits = 7, MeasureCount =227,Prob=1.9704695},
					new SingleMeasureValue(){Digits = 7, MeasureCount =228,Prob=1.9704232},
					new SingleMeasureValue(){Digits = 7, MeasureCount =229,Prob=1.9703773},
					new SingleMeasureValue(){Digits = 7, MeasureCount =230,Prob=1.9703318},
					new SingleMeasureValue(){Digits = 7, MeasureCount =231,Prob=1.9702867},
					new SingleMeasureValue(){Digits = 7, MeasureCount =232,Prob=1.9702419},
					new SingleMeasureValue(){Digits = 7, MeasureCount =233,Prob=1.9701976},
					new SingleMeasureValue(){Digits = 7, MeasureCount =234,Prob=1.9701536},
					new SingleMeasureValue(){Digits = 7, MeasureCount =235,Prob=1.9701101},
					new SingleMeasureValue(){Digits = 7, MeasureCount =236,Prob=1.9700669},
					new SingleMeasureValue(){Digits = 7, MeasureCount =237,Prob=1.9700240},
					new SingleMeasureValue(){Digits = 7, MeasureCount =238,Prob=1.9699815},
					new SingleMeasureValue(){Digits = 7, MeasureCount =239,Prob=1.9699394},
					new SingleMeasureValue(){Digits = 7, MeasureCount =240,Prob=1.9698976},
					new SingleMeasureValue(){Digits = 7, MeasureCount =241,Prob=1.9698562},
					new SingleMeasureValue(){Digits = 7, MeasureCount =242,Prob=1.9698151},
					new SingleMeasureValue(){Digits = 7, MeasureCount =243,Prob=1.9697744},
					new SingleMeasureValue(){Digits = 7, MeasureCount =244,Prob=1.9697340},
					new SingleMeasureValue(){Digits = 7, MeasureCount =245,Prob=1.9696939},
					new SingleMeasureValue(){Digits = 7, MeasureCount =246,Prob=1.9696542},
					new SingleMeasureValue(){Digits = 7, MeasureCount =247,Prob=1.9696148},
					new SingleMeasureValue(){Digits = 7, MeasureCount =248,Prob=1.9695757},
					new SingleMeasureValue(){Digits = 7, MeasureCount =249,Prob=1.9695369},
					new SingleMeasureValue(){Digits = 7, MeasureCount =250,Prob=1.9694984},
					new SingleMeasureValue(){Digits = 7, MeasureCount =251,Prob=1.9694602},
					new SingleMeasureValue(){Digits = 7, MeasureCount =252,Prob=1.9694224},
					new SingleMeasureValue(){Digits = 7, MeasureCount =253,Prob=1.9693848},
					new SingleMeasureValue(){Digits = 7, MeasureCount =254,Prob=1.9693475},
					new SingleMeasureValue(){Digits = 7, MeasureCount =255,Prob=1.9693106},
					new SingleMeasureValue(){Digits = 7, MeasureCount =256,Prob=1.9692739},
					new SingleMeasureValue(){Digits = 7, MeasureCount =257,Prob=1.9692375},
					new SingleMeasureValue(){Digits = 7, MeasureCount =258,Prob=1.9692014},
					new SingleMeasureValue(){Digits = 7, MeasureCount =259,Prob=1.9691656},
					new SingleMeasureValue(){Digits = 7, MeasureCount =260,Prob=1.9691300},
					new SingleMeasureValue(){Digits = 7, MeasureCount =261,Prob=1.9690947},
					new SingleMeasureValue(){Digits = 7, MeasureCount =262,Prob=1.9690597},
					new SingleMeasureValue(){Digits = 7, MeasureCount =263,Prob=1.9690250},
					new SingleMeasureValue(){Digits = 7, MeasureCount =264,Prob=1.9689905},
					new SingleMeasureValue(){Digits = 7, MeasureCount =265,Prob=1.9689563},
					new SingleMeasureValue(){Digits = 7, MeasureCount =266,Prob=1.9689223},
					new SingleMeasureValue(){Digits = 7, MeasureCount =267,Prob=1.9688886},
					new SingleMeasureValue(){Digits = 7, MeasureCount =268,Prob=1.9688552},
					new SingleMeasureValue(){Digits = 7, MeasureCount =269,Prob=1.9688220},
					new SingleMeasureValue(){Digits = 7, MeasureCount =270,Prob=1.9687890},
					new SingleMeasureValue(){Digits = 7, MeasureCount =271,Prob=1.9687563},
					new SingleMeasureValue(){Digits = 7, MeasureCount =272,Prob=1.9687238},
					new SingleMeasureValue(){Digits = 7, MeasureCount =273,Prob=1.9686916},
					new SingleMeasureValue(){Digits = 7, MeasureCount =274,Prob=1.9686596},
					new SingleMeasureValue(){Digits = 7, MeasureCount =275,Prob=1.9686279},
					new SingleMeasureValue(){Digits = 7, MeasureCount =276,Prob=1.9685963},
					new SingleMeasureValue(){Digits = 7, MeasureCount =277,Prob=1.9685650},
					new SingleMeasureValue(){Digits = 7, MeasureCount =278,Prob=1.9685340},
					new SingleMeasureValue(){Digits = 7, MeasureCount =279,Prob=1.9685031},
					new SingleMeasureValue(){Digits = 7, MeasureCount =280,Prob=1.9684725},
					new SingleMeasureValue(){Digits = 7, MeasureCount =281,Prob=1.9684421},
					new SingleMeasureValue(){Digits = 7, MeasureCount =282,Prob=1.9684119},
					new SingleMeasureValue(){Digits = 7, MeasureCount =283,Prob=1.9683819},
					new SingleMeasureValue(){Digits = 7, MeasureCount =284,Prob=1.9683522},
					new SingleMeasureValue(){Digits = 7, MeasureCount =285,Prob=1.9683226},
					new SingleMeasureValue(){Digits = 7, MeasureCount =286,Prob=1.9682933},
					new SingleMeasureValue(){Digits = 7, MeasureCount =287,Prob=1.9682641},
					new SingleMeasureValue(){Digits = 7, MeasureCount =288,Prob=1.9682352},
					new SingleMeasureValue(){Digits = 7, MeasureCount =289,Prob=1.9682064},
					new SingleMeasureValue(){Digits = 7, MeasureCount =290,Prob=1.9681779},
					new SingleMeasureValue(){Digits = 7, MeasureCount =291,Prob=1.9681496},
					new SingleMeasureValue(){Digits = 7, MeasureCount =292,Prob=1.9681214},
					new SingleMeasureValue(){Digits = 7, MeasureCount =293,Prob=1.9680935},
					new SingleMeasureValue(){Digits = 7, MeasureCount =294,Prob=1.9680657},
					new SingleMeasureValue(){Digits = 7, MeasureCount =295,Prob=1.9680381},
					new SingleMeasureValue(){Digits = 7, MeasureCount =296,Prob=1.9680107},
					new SingleMeasureValue(){Digits = 7, MeasureCount =297,Prob=1.9679835},
					new SingleMeasureValue(){Digits = 7, MeasureCount =298,Prob=1.9679565},
					new SingleMeasureValue(){Digits = 7, MeasureCount =299,Prob=1.9679297},
					new SingleMeasureValue(){Digits = 7, MeasureCount =300,Prob=1.9679030},
					new SingleMeasureValue(){Digits = 7, MeasureCount =1000,Prob=1.9623391},
		};

        /// <summary>
        /// One table row: a count, the value tabulated for it, and a digit count. All three are
        /// settable, so rows inside the shared static tables can be changed after initialization.
        /// </summary>
        public class SingleMeasureValue
        {
            /// <summary>
            /// Lookup key for GetKrit. Within one table the keys must be strictly ascending,
            /// because the bracket search and the unsigned difference in the interpolation depend
            /// on that order. Being unsigned, it cannot hold a negative count.
            /// </summary>
            public uint MeasureCount { get; set; }
            /// <summary>
            /// The value GetKrit returns directly or interpolates from. It may rise with the count
            /// (as in the Grubs2x and Grubs1 tables) or fall (as in Grubs3Values and StudValues).
            /// </summary>
            public double Prob { get; set; }
            /// <summary>
            /// Constant within each shown table (3, 2 or 7). The value GetKrit returns is computed
            /// from MeasureCount and Prob alone.
            /// </summary>
            public int Digits { get; set; }

            /// <summary>
            /// Parameterless constructor with no body. The tables fill each row through object
            /// initializers, which set the properties after this runs.
            /// </summary>
            public SingleMeasureValue()
            {

            }
        }

        /// <summary>
        /// Looks up the tabulated value for count n in a list sorted by ascending MeasureCount. The
        /// static tables are arrays, so a caller turns one into a List first, for example with
        /// ToList(). An exact match returns that row's Prob. An n above the last count returns the
        /// last Prob without extrapolating. An n inside the range but not listed is interpolated
        /// between its two neighbours. An n below the first count, including zero or negative
        /// values, yields NaN. An empty list throws when the last element is read, and a null list
        /// throws on first access.
        /// </summary>
        public static double GetKrit(List<SingleMeasureValue> kritValues, int n)
        {
            // Assigned on every branch below before the single return.
            double ret;
            // Largest count in the table, given ascending order. On an empty list, indexing at
            // Count - 1 = -1 throws ArgumentOutOfRangeException here.
            uint m = kritValues[kritValues.Count - 1].MeasureCount;
            // Marker of -1 meaning no row can be returned directly. It stays -1 when n is below
            // the first count or lies in a gap, and then the interpolation branch decides.
            int ix = -1;
            // Comparing int n with uint m promotes both to long, so a negative n does not wrap to
            // a huge unsigned value and is not mistaken for a count above the table. Counts beyond
            // the top are pinned to the last row. For example, Grubs3Values with n = 200 returns
            // 1.22.
            if (n > m)
                ix = kritValues.Count - 1;
            else
            {
                // Smallest count in the table. It is only needed when n does not exceed the
                // largest.
                uint m2 = kritValues[0].MeasureCount;
                // Searching only when n is inside the table's range means a miss here always comes
                // from a gap. For Grubs22Values with n = 13, FindIndex returns -1 because only 12
                // and 14 are listed. If a count appeared twice, FindIndex would pick the first of
                // them.
                if (n >= m2)
                    ix = kritValues.FindIndex(v => v.MeasureCount == n);
            }
            // Covers both the exact hit and the clamp above the top, since both left a real index
            // in ix.
            if (ix != -1)
                ret = kritValues[ix].Prob;
            else
            {
                // Will hold the index of the row just below n. Its start value of 0 is always
                // replaced, because the loop below always breaks when this branch is reached.
                int ix2 = 0;
                // Linear scan for the first row whose count exceeds n, which relies on ascending
                // order. When n is inside the range but unlisted, the last row exceeds n, so a
                // break is certain. When n is below the first count, the break comes at i = 0.
                for (int i = 0; i < kritValues.Count; i++)
                    if (kritValues[i].MeasureCount > n)
                    {
                        // The row before the first larger one is the left neighbour. When the very
                        // first row already exceeds n, this becomes -1.
                        ix2 = i - 1;
                        // Stopping at the first larger row keeps left and right adjacent. Without
                        // the break, ix2 would end at the row before the last larger one and the
                        // wrong pair would be used.
                        break;
                    }
                // An ix2 of -1 means n is below the table, and NaN is returned instead of
                // throwing. Callers need double.IsNaN to detect it, because NaN compares false
                // with every number.
                if (ix2 < 0 || ix2 > kritValues.Count)
                    ret = double.NaN;
                else
                {
                    // Row just below n, whose count is strictly less than n because an exact match
                    // was already ruled out.
                    SingleMeasureValue left = kritValues[ix2];
                    // Index ix2 + 1 is the first row with a larger count found by the scan, so it
                    // always exists here.
                    SingleMeasureValue right = kritValues[ix2 + 1];
                    // Left and right Prob values are the two endpoints of the straight line drawn
                    // between the neighbouring rows.
                    Double kritLeft = left.Prob;
                    int digitsLeft = left.Digits;

                    // Right endpoint. It can be smaller than the left one for falling tables; the
                    // signed difference below handles either direction.
                    Double kritRight = right.Prob;
                    int digitsRight = right.Digits;
                    // Linear interpolation. n - left.MeasureCount mixes int and uint, so it is
                    // computed as a non-negative long. The right minus left count is a positive
                    // uint under strict ascending order. The double product is formed before the
                    // division, so no integer division occurs; dividing the two count differences
                    // first would truncate to 0 for every gap. Example for Grubs22Values with n =
                    // 13: left is 12 (3.44), right is 14 (3.66), so 3.44 + 0.22 * 1 / 2 = 3.55.
                    ret = kritLeft + (kritRight - kritLeft) * (n - left.MeasureCount) / (right.MeasureCount - left.MeasureCount);
                }


            }
            // Holds the exact value, the clamped top value, an interpolated value or NaN,
            // depending on where n fell.
            return ret;
        }

        /// <summary>
        /// Per-instance text kept next to the static members. GetKrit is static, takes no instance
        /// and does not read it.
        /// </summary>
        public string note { get; set; }
    }
}
