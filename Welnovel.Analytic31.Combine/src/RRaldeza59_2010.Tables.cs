using System.Collections.Generic;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public partial class RRaldeza59_2010
    {
        /// <summary>
        /// 개 표준위 상한 농도 1
        /// </summary>
        public static Dictionary<string, List<double>> ConcentrationMolarRange = new Dictionary<string, List<double>> {
            {"метан",new List<double>(){5.0,99.7}},
            {"этан",new List<double>(){0.1,30.0}},
            {"пропан",new List<double>(){0.1,30.0}},
            {"и-бутан",new List<double>(){0.01,10.0}},
            {"н-бутан",new List<double>(){0.01,10.0}},
            {"неопентан",new List<double>(){0.001,0.1}},
            {"и-пентан",new List<double>(){0.001,5.0}},
            {"н-пентан",new List<double>(){0.001,5.0}},
            {"циклопентан",new List<double>(){0.001,0.1}},
            {"гексан",new List<double>(){0.001,1.0}},
            {"гептан",new List<double>(){0.001,0.5}},
            {"октан",new List<double>(){0.001,0.1}},
            {"нонан",new List<double>(){0.001,0.05}},
            {"декан",new List<double>(){0.001,0.01}},
            {"гексаны",new List<double>(){0.001,2.0}},
            {"гептаны",new List<double>(){0.001,1.0}},
            {"октаны",new List<double>(){0.001,0.2}},
            {"диоксид углерода",new List<double>(){0.005,15.0}},
            {"гелий",new List<double>(){0.001,1.0}},
            {"водород",new List<double>(){0.001,1.0}},
            {"кислород",new List<double>(){0.005,0.1}},
            {"азот",new List<double>(){0.005,40.0}},
            {"сероводород",new List<double>(){0.1,10.0}},
            {"метанол",new List<double>(){0.002,0.1}},

            {"толуол",new List<double>(){0.001,1.0}},
            {"бензол",new List<double>(){0.001,2.0}},
            {"2,2-диметилбутан",new List<double>(){0.001,2.0}}
        };


        /// <summary>
        /// 개 표준위 상한 농도 2
        /// </summary>
        public static Dictionary<string, List<List<double>>> MolarConcRangeConst = new Dictionary<string, List<List<double>>> {
            {"метан",new List<List<double>>(){new List<double>{5.0,95.0}}},
            {"этан",new List<List<double>>(){new List<double>{3,30.0}}},
            {"пропан",new List<List<double>>(){new List<double>{1,40.0}}},
            {"изобутан",new List<List<double>>(){new List<double>{0.5,10.0}}},
            {"н-Бутан",new List<List<double>>(){new List<double>{0.2,10.0}}},
            {"изопентан",new List<List<double>>(){new List<double>{0.05,5.0}}},
            {"н-Пентан",new List<List<double>>(){new List<double>{0.05,3.0}}},
            {"неопентан",new List<List<double>>(){new List<double>{0.0005,20.0}}},
            {"гексаны",new List<List<double>>(){new List<double>{0.02,2.0}}},
            {"гептаны",new List<List<double>>(){new List<double>{0.02,1.0}}},
            {"октаны",new List<List<double>>(){new List<double>{0.02,0.2}}},
            {"диоксид углерода",new List<List<double>>(){new List<double>{0.01,10.0}}},
            {"сероводород",new List<List<double>>(){new List<double>{0.0001,0.1},new List<double>{0.1,7.0}}},
            {"гелий",new List<List<double>>(){new List<double>{0.001,0.5}}},
            {"водород",new List<List<double>>(){new List<double>{0.001,0.5}}},
            {"кислород",new List<List<double>>(){new List<double>{0.01,2.0}}},
            {"азот",new List<List<double>>(){new List<double>{0.1,15.0}}},
            {"серооксид углерода",new List<List<double>>(){new List<double>{0.0001,0.05}}},
            {"сероуглерод",new List<List<double>>(){new List<double>{0.0001,0.05}}},
            {"метилмеркаптан",new List<List<double>>(){new List<double>{0.0001,0.05}}},
            {"этилмеркаптан",new List<List<double>>(){new List<double>{0.0001,0.05}}},
            {"диметилсульфид",new List<List<double>>(){new List<double>{0.0001,0.05}}},
            {"и-Пропилмеркаптан",new List<List<double>>(){new List<double>{0.0001,0.05}}},
            {"н-Пропилмеркаптан",new List<List<double>>(){new List<double>{0.0001,0.05}}},
            {"2-Метил-2-пропилмеркаптан",new List<List<double>>(){new List<double>{0.0001,0.05}}},
            {"2-Метил-1-пропилмеркаптан",new List<List<double>>(){new List<double>{0.0001,0.05}}},
            {"1-Метил-1-пропилмеркаптан",new List<List<double>>(){new List<double>{0.0001,0.05}}},
            {"1-Бутилмеркаптан",new List<List<double>>(){new List<double>{0.0001,0.05}}},
            {"диметилдисульфид",new List<List<double>>(){new List<double>{0.0002,0.05}}},
            {"диэтилсульфид",new List<List<double>>(){new List<double>{0.0002,0.05}}},
            {"тетрагидротиофен",new List<List<double>>(){new List<double>{0.0002,0.05}}},
            {"диэтилдисульфид",new List<List<double>>(){new List<double>{0.0002,0.05}}},
            {"2,2-диметилбутан",new List<List<double>>(){new List<double>{0.02,2.0}}},
            {"бензол",new List<List<double>>(){new List<double>{0.02,2.0}}},
            {"толуол",new List<List<double>>(){new List<double>{0.02,1.0}}}
        };


        /// <summary>
        /// 개 (실린더 측정 불확실도)
        /// 매뉴얼 대로 하면 수소, 헬륨에 없음.
        /// 원본 DB에 있으나, 일단 DB를 따르기로 한다.
        /// </summary>
        public static Dictionary<string, List<double>> MetrologicalCharacteristicsConst = new Dictionary<string, List<double>> {
             {"метан",new List<double>(){2,0.4,0.8,1.1}},
             {"этан",new List<double>(){4,0.8,1.6,2.2}},
             {"пропан",new List<double>(){6,0.9,1.8,2.5}},
             {"изобутан",new List<double>(){5.5,1.1,2.2,3}},
             {"н-Бутан",new List<double>(){6,0.75,1.5,2}},
             {"изопентан",new List<double>(){10,2.5,5,7}},
             {"н-Пентан",new List<double>(){8.5,2.0,4,5.5}},
             {"неопентан",new List<double>(){24,5,10,14}},
             {"гексаны",new List<double>(){8.5,2,4,5.5}},
             {"гептаны",new List<double>(){16,4,8,11}},
             {"октаны",new List<double>(){32,8,15,22}},
             {"диоксид углерода",new List<double>(){16,4,8,11}},
             {"сероводород",new List<double>(){6,1.5,3,4}},
             {"гелий",new List<double>(){32,9,15,25}},
             {"водород",new List<double>(){30,7,14,19}},
             {"кислород",new List<double>(){20,5,10,14}},
             {"азот",new List<double>(){24,6,12,17}},
              {"серооксид углерода",new List<double>() {}},
              {"сероуглерод",new List<double>() {}},
              {"метилмеркаптан",new List<double>() {}},
              {"этилмеркаптан",new List<double>() {}},
              {"диметилсульфид",new List<double>() {}},
              {"и-Пропилмеркаптан",new List<double>() {}},
              {"н-Пропилмеркаптан",new List<double>() {}},
              {"2-Метил-2-пропилмеркаптан",new List<double>() {}},
              {"2-Метил-1-пропилмеркаптан",new List<double>() {}},
              {"1-Метил-1-пропилмеркаптан",new List<double>() {}},
              {"1-Бутилмеркаптан",new List<double>(){}},
              {"диметилдисульфид",new List<double>(){}},
              {"диэтилсульфид",new List<double>(){}},
              {"тетрагидротиофен",new List<double>(){}},
              {"диэтилдисульфид",new List<double>(){}},
             {"бензол",new List<double>(){8.5,2,4,5.5}},
             {"2,2-диметилбутан",new List<double>(){8.5,2,4,5.5}},
             {"толуол",new List<double>(){16,4,8,11}}
         }; 

        /// <summary>
        /// 개, 시험성적서 정밀도
        /// </summary>
        public static Dictionary<string, List<List<double>>> MetrologicalSCharacteristicsConst = new Dictionary<string, List<List<double>>> {
             {"метан",new List<List<double>>() {new List<double>(){}}},
             {"этан",new List<List<double>>() {new List<double>(){}}},
             {"пропан",new List<List<double>>() {new List<double>(){}}},
             {"изобутан",new List<List<double>>() {new List<double>(){}}},
             {"н-Бутан",new List<List<double>>() {new List<double>(){}}},
             {"изопентан",new List<List<double>>() {new List<double>(){}}},
             {"н-Пентан",new List<List<double>>() {new List<double>(){}}},
             {"неопентан",new List<List<double>>() {new List<double>(){}}},
             {"гексаны",new List<List<double>>() {new List<double>(){}}},
             {"гептаны",new List<List<double>>() {new List<double>(){}}},
             {"октаны",new List<List<double>>() {new List<double>(){}}},
             {"диоксид углерода",new List<List<double>>() {new List<double>(){}}},
             {"сероводород",new List<List<double>>() {new List<double>(){14,3,6,9}}},
             {"гелий",new List<List<double>>() {new List<double>(){}}},
             {"водород",new List<List<double>>() {new List<double>(){}}},
             {"кислород",new List<List<double>>() {new List<double>(){}}},
             {"азот",new List<List<double>>() {new List<double>(){}}},
              {"бензол",new List<List<double>>() {new List<double>(){}}},
             {"2,2-диметилбутан",new List<List<double>>() {new List<double>(){}}},
             {"толуол",new List<List<double>>() {new List<double>(){}}},

             {"серооксид углерода",new List<List<double>>(){new List<double>{32,6,12,16},new List<double>{27,5,10,14},new List<double>{22,4,8,11},new List<double>{12,3,6,6}}},
             {"сероуглерод",new List<List<double>>(){new List<double>{32,6,12,16},new List<double>{27,5,10,14},new List<double>{22,4,8,11},new List<double>{12,3,6,6}}},
              {"метилмеркаптан",new List<List<double>>(){new List<double>{32,6,12,16},new List<double>{27,5,10,14},new List<double>{22,4,8,11},new List<double>{12,3,6,6}}},
              {"этилмеркаптан",new List<List<double>>(){new List<double>{32,6,12,16},new List<double>{27,5,10,14},new List<double>{22,4,8,11},new List<double>{12,3,6,6}}},
              {"диметилсульфид",new List<List<double>>(){new List<double>{32,6,12,16},new List<double>{27,5,10,14},new List<double>{22,4,8,11},new List<double>{12,3,6,6}}},
              {"и-Пропилмеркаптан",new List<List<double>>(){new List<double>{32,6,12,16},new List<double>{27,5,10,14},new List<double>{22,4,8,11},new List<double>{12,3,6,6}}},
              {"н-Пропилмеркаптан",new List<List<double>>(){new List<double>{32,6,12,16},new List<double>{27,5,10,14},new List<double>{22,4,8,11},new List<double>{12,3,6,6}}},
              {"2-Метил-2-пропилмеркаптан",new List<List<double>>(){new List<double>{32,6,12,16},new List<double>{27,5,10,14},new List<double>{22,4,8,11},new List<double>{12,3,6,6}}},
              {"2-Метил-1-пропилмеркаптан",new List<List<double>>(){new List<double>{32,6,12,16},new List<double>{27,5,10,14},new List<double>{22,4,8,11},new List<double>{12,3,6,6}}},
              {"1-Метил-1-пропилмеркаптан",new List<List<double>>(){new List<double>{32,6,12,16},new List<double>{27,5,10,14},new List<double>{22,4,8,11},new List<double>{12,3,6,6}}},
              {"1-Бутилмеркаптан",new List<List<double>>(){new List<double>{32,6,12,16},new List<double>{27,5,10,14},new List<double>{22,4,8,11},new List<double>{12,3,6,6}}},
              {"диметилдисульфид",new List<List<double>>(){new List<double>{32,6,12,16},new List<double>{27,5,10,14},new List<double>{22,4,8,11},new List<double>{12,3,6,6}}},
              {"диэтилсульфид",new List<List<double>>(){new List<double>{32,6,12,16},new List<double>{27,5,10,14},new List<double>{22,4,8,11},new List<double>{12,3,6,6}}},
              {"тетрагидротиофен",new List<List<double>>(){new List<double>{32,6,12,16},new List<double>{27,5,10,14},new List<double>{22,4,8,11},new List<double>{12,3,6,6}}},
              {"диэтилдисульфид",new List<List<double>>(){new List<double>{32,6,12,16},new List<double>{27,5,10,14},new List<double>{22,4,8,11},new List<double>{12,3,6,6}}}
          };

        /// <summary>
        /// 개 R = S
        /// </summary>
        public static Dictionary<string, List<List<double>>> MolarConcSRangeConst = new Dictionary<string, List<List<double>>> {
             {"метан",new List<List<double>>() {new List<double>(){}}},
             {"этан",new List<List<double>>() {new List<double>(){}}},
             {"пропан",new List<List<double>>() {new List<double>(){}}},
             {"изобутан",new List<List<double>>() {new List<double>(){}}},
             {"н-Бутан",new List<List<double>>() {new List<double>(){}}},
             {"изопентан",new List<List<double>>() {new List<double>(){}}},
             {"н-Пентан",new List<List<double>>() {new List<double>(){}}},
             {"неопентан",new List<List<double>>() {new List<double>(){}}},
             {"гексаны",new List<List<double>>() {new List<double>(){}}},
             {"гептаны",new List<List<double>>() {new List<double>(){}}},
             {"октаны",new List<List<double>>() {new List<double>(){}}},
             {"диоксид углерода",new List<List<double>>() {new List<double>(){}}},
             {"сероводород",new List<List<double>>() {new List<double>(){0.0001,0.1}}},
             {"гелий",new List<List<double>>() {new List<double>(){}}},
             {"водород",new List<List<double>>() {new List<double>(){}}},
             {"кислород",new List<List<double>>() {new List<double>(){}}},
             {"азот",new List<List<double>>() {new List<double>(){}}},
              {"бензол",new List<List<double>>() {new List<double>(){}}},
             {"2,2-диметилбутан",new List<List<double>>() {new List<double>(){}}},
             {"толуол",new List<List<double>>() {new List<double>(){}}},

             {"серооксид углерода",new List<List<double>>(){new List<double>{0.0001,0.001},new List<double>{0.001,0.005},new List<double>{0.005,0.01},new List<double>{0.01,0.05}}},
             {"сероуглерод",new List<List<double>>(){new List<double>{0.0001,0.001},new List<double>{0.001,0.005},new List<double>{0.005,0.01},new List<double>{0.01,0.05}}},
              {"метилмеркаптан",new List<List<double>>(){new List<double>{0.0001,0.001},new List<double>{0.001,0.005},new List<double>{0.005,0.01},new List<double>{0.01,0.05}}},
              {"этилмеркаптан",new List<List<double>>(){new List<double>{0.0001,0.001},new List<double>{0.001,0.005},new List<double>{0.005,0.01},new List<double>{0.01,0.05}}},
              {"диметилсульфид",new List<List<double>>(){new List<double>{0.0001,0.001},new List<double>{0.001,0.005},new List<double>{0.005,0.01},new List<double>{0.01,0.05}}},
              {"и-Пропилмеркаптан",new List<List<double>>(){new List<double>{0.0001,0.001},new List<double>{0.001,0.005},new List<double>{0.005,0.01},new List<double>{0.01,0.05}}},
              {"н-Пропилмеркаптан",new List<List<double>>(){new List<double>{0.0001,0.001},new List<double>{0.001,0.005},new List<double>{0.005,0.01},new List<double>{0.01,0.05}}},
              {"2-Метил-2-пропилмеркаптан",new List<List<double>>(){new List<double>{0.0001,0.001},new List<double>{0.001,0.005},new List<double>{0.005,0.01},new List<double>{0.01,0.05}}},
              {"2-Метил-1-пропилмеркаптан",new List<List<double>>(){new List<double>{0.0001,0.001},new List<double>{0.001,0.005},new List<double>{0.005,0.01},new List<double>{0.01,0.05}}},
              {"1-Метил-1-пропилмеркаптан",new List<List<double>>(){new List<double>{0.0001,0.001},new List<double>{0.001,0.005},new List<double>{0.005,0.01},new List<double>{0.01,0.05}}},
              {"1-Бутилмеркаптан",new List<List<double>>(){new List<double>{0.0001,0.001},new List<double>{0.001,0.005},new List<double>{0.005,0.01},new List<double>{0.01,0.05}}},
              {"диметилдисульфид",new List<List<double>>(){new List<double>{0.0001,0.001},new List<double>{0.001,0.005},new List<double>{0.005,0.01},new List<double>{0.01,0.05}}},
              {"диэтилсульфид",new List<List<double>>(){new List<double>{0.0001,0.001},new List<double>{0.001,0.005},new List<double>{0.005,0.01},new List<double>{0.01,0.05}}},
              {"тетрагидротиофен",new List<List<double>>(){new List<double>{0.0001,0.001},new List<double>{0.001,0.005},new List<double>{0.005,0.01},new List<double>{0.01,0.05}}},
              {"диэтилдисульфид",new List<List<double>>(){new List<double>{0.0001,0.001},new List<double>{0.001,0.005},new List<double>{0.005,0.01},new List<double>{0.01,0.05}}}
          };
    }
}
