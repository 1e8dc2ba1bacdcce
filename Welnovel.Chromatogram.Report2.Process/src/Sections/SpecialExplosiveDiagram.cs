/*
 * Builds a report section that judges whether a gas sample is explosive, using peak concentrations
 * from a chromatogram. GetReportSection reads the settings and calls GetExplosiveResult once. That
 * call computes the mixed-gas explosion limits, the diagram coordinates and a set of gas ratios.
 * GetReportSection then turns the single ExplosiveResult into two tables and, when enabled, two
 * diagram images. GetExplosiveResult fills the result object before calling DiagramCowardBuilder
 * and DiagramEllicottBuilder, which read its fields and return bitmaps kept as Base64 strings. The
 * constant tables, the drawing pens, brushes and font, and the InfluenceFactorForEveryFlammableGas
 * array are static and shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Report2.Process;
using Welnovel.ReportHelper;
using Welnovel.Chromatogram.Report2.Properties;

namespace Welnovel.Chromatogram.Report2.Sections
{
    using ReportHelper = Welnovel.Chromatogram.Report2.Process.ReportHelper;

    /// <summary>
    /// 本案专用气体爆炸分析
    /// </summary>
    public class SpecialExplosiveDiagram
    {
        /// <summary>
        /// 报告片段ID
        /// </summary>
        public const string Id = "SpecialExplosiveDiagram";

        /// <summary>
        /// 报告片段版本
        /// </summary>
        public static int Version = 1;

        /// <summary>
        /// 稀释气体参数-对应HashGasKey
        /// </summary>
        private const string DiluentGasKey = "ExplosiveDiagramDiluentGas";

        /// <summary>
        /// 可燃气C6-C8参参数-对应HashGasKey
        /// </summary>
        private const string FlammableGasesListKey = "ExplosiveDiagramFlammableGasesList";

        /// <summary>
        /// 柯沃德图表参数-对应HashGasKey
        /// </summary>
        private const string ShowCoward = "ExplosiveDiagramShowCoward";

        /// <summary>
        /// 爱利考特图表参数-对应HashGasKey
        /// </summary>
        private const string ShowElicott = "ExplosiveDiagramShowElicott";


        /// <summary>
        /// 获取默认配置（每次修改本类要修改一下方法里面的版本）
        /// </summary>
        /// <returns></returns>
        public static SettingsSection Default()
        {
            // Both Common parameters default to false, so the section starts on the current page
            // with its header shown. The diluent defaults to CO2, the component set defaults to
            // G3, and both diagrams are enabled.
            var sec = new SettingsSection()
                {
                    Version = SpecialExplosiveDiagram.Version,
                    Id = SpecialExplosiveDiagram.Id,
                    Name = SpecialExplosiveDiagram.Id,
                    IsActive = true,
                    Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter>
                        {
                            new Parameter { Name = "CommonNewPdfPage", IsMovable = false, Value = false },
                            new Parameter { Name = "CommonHideHeader", IsMovable = false, Value = false },
                            new Parameter { Name = DiluentGasKey, IsMovable = false, Value =DiluentGas.CO2 },
                            new Parameter { Name = FlammableGasesListKey, IsMovable = false, Value =FlammableGasesList.G3 },
                            new Parameter { Name = ShowCoward, IsMovable = false, Value =true },
                            new Parameter { Name = ShowElicott, IsMovable = false, Value =true },
                        }
                };

            // Each parameter's Id is copied from its Name after construction, so every Id equals
            // the key string used in the initializer.
            foreach (Parameter item in sec.Parameters)
            {
                item.Id = item.Name;
            }

            return sec;
        }

        /// <summary>
        /// 获得报告
        /// </summary>
        /// <param name="data">原始报告数据</param>
        /// <param name="section">当前报告设置选项</param>
        /// <returns></returns>
        public static ReportSection GetReportSection(PluginData data, SettingsSection section)
        {

            // SubSections starts empty, and the order of the AddSubSection calls below fixes the
            // report order: triangle parameters, gas ratios, then the optional diagrams.
            var rSec = new ReportSection
            {
                Name = section.GetName(),
                IsNewPdfPage = ReportHelper.IsNewPage(section),
                SubSections = new List<ReportSubSection>()
            };

            // The page width becomes the bitmap width of both diagrams. The height comes from
            // ConvertCm2Px called with 8 and 96, and the (int) casts drop any fraction.
            int pdfPageWidth = (int)Report.PdfPageWidth;
            int diagramHeight = (int)ReportHelper.ConvertCm2Px(8, 96);

            // The result, including both rendered diagrams, is computed once before the show flags
            // are read. Both bitmaps are therefore drawn and encoded even when neither diagram is
            // shown.
            ExplosiveResult result = GetExplosiveResult(data, section, pdfPageWidth, diagramHeight);

            rSec.AddSubSection(GetTriangleParams(result));
            rSec.AddSubSection(GetGasesRatios(result));

            // A missing ShowCoward or ShowElicott parameter falls back to true, the same value
            // Default() stores.
            bool showCoward = ReportHelper.GetValue(section, ShowCoward, true);
            if (showCoward)
            {
                rSec.AddSubSection(GetCowardDiagram(result));
            }

            bool showElicott = ReportHelper.GetValue(section, ShowElicott, true);
            if (showElicott)
            {
                rSec.AddSubSection(GetElicottDiagram(result));
            }

            return rSec;
        }

        /// <summary>
        /// 获取三角形参数
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private static ReportSubSection GetTriangleParams(ExplosiveResult result)
        {
            // Item2Vertical with the two simple headers lays out each row as a label cell followed
            // by a value cell.
            var rSub = new ReportSubSection
                {
                    Name = Resources.ExplosiveDiagramTriangleParams,
                    Style = TableStyle.Item2Vertical,
                    IsGroup = true,
                    SimpleHeaders = new List<string> { Resources.CommonParameter, Resources.CommonValue }
                };

            // Only one oxygen value is listed, picked by the diluent setting: the N2 form when
            // IsDiluentGasN2 is set, otherwise the CO2 form. The excess-nitrogen and
            // excess-carbon-dioxide rows are both listed regardless.
            double oPercentValue = result.IsDiluentGasN2 ? result.OxygenPercentWhenN2 : result.OxygenPercentWhenCo2;

            // Every value cell uses the F3 format, three decimals, and every label uses R. The
            // middle explosive limit row shows whichever midpoint limit GetExplosiveResult stored
            // for the chosen diluent.
            rSub.Table = new ReportTable
                {
                    new Cells(new[]
                        {
                            new Cell(Resources.ExplosiveDiagramComPercentGases,"R"),
                            new Cell(result.ComPercentExplosiveGases, "F3")
                        }),
                    new Cells(new[]
                        {
                            new Cell(Resources.ExplosiveDiagramBotExposiveLimit,"R"),
                            new Cell(result.BotExposiveLimitForMixedGas, "F3")
                        }),
                    new Cells(new[]
                        {
                            new Cell(Resources.ExplosiveDiagramTopExposiveLimit,"R"),
                            new Cell(result.TopExposiveLimitForMixedGas, "F3")
                        }),
                    new Cells(new[]
                        {
                            new Cell(Resources.ExplosiveDiagramMiddleExposiveLimit,"R"),
                            new Cell(result.MiddleExposiveLimitForMixedGas, "F3")
                        }),
                    new Cells(new[]
                        {
                            new Cell(Resources.ExplosiveDiagramExcessNitrogen,"R"),
                            new Cell(result.ExcessNitrogen, "F3")
                        }),
                    new Cells(new[]
                        {
                            new Cell(Resources.ExplosiveDiagramExcessCarbonDioxide,"R"),
                            new Cell(result.ExcessCarbonDioxide, "F3")
                        }),
                    new Cells(new[]
                        {
                            new Cell(Resources.ExplosiveDiagramOxygenPercent,"R"),
                            new Cell(oPercentValue, "F3")
                        }),
                    new Cells(new[]
                        {
                            new Cell(Resources.ExplosiveDiagramCoordinateX,"R"),
                            new Cell(result.CoordinateX, "F3")
                        }),
                    new Cells(new[]
                        {
                            new Cell(Resources.ExplosiveDiagramCoordinateY,"R"),
                            new Cell(result.CoordinateY, "F3")
                        })
                };

            return rSub;
        }

        /// <summary>
        /// 获取混合气体比值
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private static ReportSubSection GetGasesRatios(ExplosiveResult result)
        {
            var rSub = new ReportSubSection
                {
                    Name = Resources.ExplosiveDiagramGasesRatios,
                    Style = TableStyle.Item2Vertical,
                    IsGroup = true,
                    SimpleHeaders = new List<string> { Resources.CommonParameter, Resources.CommonValue }
                };

            // Row labels here are fixed English strings, not resources. Ratios whose divisor was
            // zero in GetExplosiveResult arrive as infinity or NaN, because all the arithmetic
            // there is done in double.
            rSub.Table = new ReportTable
                {
                    new Cells(new[]
                        {
                            new Cell("Graham’s ratio","R"),
                            new Cell(result.RatioGraham, "F3")
                        }),
                    new Cells(new[]
                        {
                            new Cell("Young’s ratio","R"),
                            new Cell(result.RatioYoung, "F3")
                        }),
                    new Cells(new[]
                        {
                            new Cell("Willet’s ratio","R"),
                            new Cell(result.RatioWillet, "F3")
                        }),
                    new Cells(new[]
                        {
                            new Cell("Morris ratio","R"),
                            new Cell(result.RatioMorris, "F3")
                        }),
                    new Cells(new[]
                        {
                            new Cell("Jones and Trickett ratio","R"),
                            new Cell(result.RatioJones, "F3")
                        }),
                    new Cells(new[]
                        {
                            new Cell("CO/CO2 ratio","R"),
                            new Cell(result.RatioCoCo2, "F3")
                        }),
                    new Cells(new[]
                        {
                            new Cell("C/H ratio","R"),
                            new Cell(result.RatioCh, "F3")
                        }),
                    new Cells(new[]
                        {
                            new Cell("Desorbed Hydrocarbon Index","R"),
                            new Cell(result.DesorbedHydrocarbonsIndex, "F3")
                        }),
                    new Cells(new[]
                        {
                            new Cell("CO Residual Gas Relationship","R"),
                            new Cell(result.ResidualGasRelation, "F3")
                        })
                };

            return rSub;
        }

        /// <summary>
        /// 获取爆炸坐标面积比例图表
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private static ReportSubSection GetCowardDiagram(ExplosiveResult result)
        {
            var rSub = new ReportSubSection();

            // The two message lines record the settings the diagram was drawn with: the diluent
            // gas, and whether the three-component or eight-component set was used.
            string msgGas = result.IsDiluentGasN2 ? Resources.ExplosiveDiagramMsgGasN2 : Resources.ExplosiveDiagramMsgGasCO2;
            string msgG3 = result.IsCalcForG3 ? Resources.ExplosiveDiagramMsgGases3 : Resources.ExplosiveDiagramMsgGases8;

            rSub.Name = Resources.ExplosiveDiagramCoward;
            // The image size is the same Width and Height used to create the bitmap, and the
            // Base64 text was produced in GetExplosiveResult.
            rSub.Images = new List<ReportImage> { new ReportImage { Width = result.Width, Height = result.Height, Base64 = result.CowardDiagram } };
            rSub.Messages = new Cells(new string[] { msgGas, msgG3 });

            return rSub;
        }

        /// <summary>
        /// 获取爱利考特图表
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private static ReportSubSection GetElicottDiagram(ExplosiveResult result)
        {
            var rSub = new ReportSubSection();

            rSub.Name = Resources.ExplosiveDiagramEllicott;
            // Unlike the Coward sub-section, no messages are attached here; only the image with
            // the shared width and height.
            rSub.Images = new List<ReportImage> { new ReportImage { Width = result.Width, Height = result.Height, Base64 = result.ElicottDiagram } };

            return rSub;
        }

        #region 算法部分

        /// <summary>
        /// 柯沃德图表配置颜色画布
        /// </summary>
        private static readonly Pen PenBaseLine = new Pen(Color.Black, 1f);

        /// <summary>
        /// 实际结论点颜色画布
        /// </summary>
        private static readonly Pen PenActualPoint = new Pen(Color.White, 1f);

        /// <summary>
        /// 基本字符颜色
        /// </summary>
        private static readonly SolidBrush BrushBasic = new SolidBrush(Color.Black);

        /// <summary>
        /// 柯沃德图表爆炸区域
        /// </summary>
        private static readonly SolidBrush ZoneExplosive = new SolidBrush(Color.Red);

        /// <summary>
        /// 柯沃德图表不爆炸区域1
        /// </summary>
        private static readonly SolidBrush ZoneNonExplosive1 = new SolidBrush(Color.LimeGreen);

        /// <summary>
        /// 柯沃德图表不爆炸区域2
        /// </summary>
        private static readonly SolidBrush ZoneNonExplosive2 = new SolidBrush(Color.PaleGreen);

        /// <summary>
        /// 默认字体
        /// </summary>
        private static readonly System.Drawing.Font Font = new Font("System", 10f, FontStyle.Regular);

        /// <summary>
        /// 混合气体的爆炸极限（N2为底）
        /// 数据定义1：爆炸下极限（V%）；2：爆炸上极限（V%）；3：中间爆炸下限（V%）；4：中间爆炸上限（V%）；
        /// 数据结构：行-气体指标、列-各自爆炸极限
        /// </summary>
        internal static double[,] ExposionTriangles =
            {
                {5.0, 14.0, 5.9, 5.96},     //CH4
                {4.0, 74.2, 4.3, 5.2},      //H2
                {12.5, 74.2, 13.8, 15.67},  //CO
                {2.75, 28.6, 2.89, 3.53},   //C2H4
                {3.0, 12.5, 3.12, 3.82},    //C2H6
                {2.0, 20.51, 2.09, 2.5},    //C3H6
                {2.12, 20.49, 2.21, 2.61},  //C3H8
                {2.5, 80.0, 2.67, 3.27}     //C2H2
            };

        /// <summary>
        /// 惰性气体比率
        /// 数据结构：行-气体指标、列-各自惰性气体比率
        /// </summary>
        internal static double[,] InertRelations =
            {
                {9.230, 5.690},     //CH4
                {16.980, 10.460},   //H2
                {4.770, 2.940},     //CO
                {23.590, 14.540},   //C2H4
                {18.180, 11.200},   //C2H6
                {32.390, 19.960},   //C3H6
                {30.350, 18.710},   //C3H8
                {27.810, 17.140},   //C2H2
            };

        /// <summary>
        /// 辅助系数（CO2与N2）
        /// 数据结构：行-气体指标、列-计算系数、计算系数 + 与某一气体爆炸极限下限相关的影响因子，该影响因子可以调整该气体对爆炸下限的影响程度	
        /// </summary>
        internal static double[,] AuxiliaryCoefficients =
            {
                {10.376,  3.016,  0        ,  1    ,          0, -0.780, 0       ,       0,    1, -2.852},
                {14.918,  3.533,  4.643    , 0.140 ,     -0.010, -0.107, 5.401  ,   0.116,  0.698, -2.435},
                {13.039,  3.396,  3.117    , 0.161 ,     -0.007, -0.400, 3.622  ,   0.133,  0.797, -2.619},
                {14.269,  3.526,  4.121    , 0.385 ,     -0.009, -0.216, 4.849  ,   0.072,  0.729, -2.519},
                {11.872,  2.909,  1.937    , 1.052 ,     -0.005, -0.724, 2.233  ,  -0.037,  0.875, -2.391},
                {12.869,  3.383,  2.934    , 1.098 ,     -0.006, -0.429, 3.442  ,  -0.061,  0.808, -2.637},
                {12.105,  3.294,  2.164    , 1.382 ,     -0.005, -0.538, 2.537  ,  -0.110,  0.858, -2.710},
                {15.308,  3.577,  4.901    , 0.127 ,     -0.011, -0.045, 5.719  ,   0.115,  0.680, -2.415}
            };

        /// <summary>
        /// 单一气体对混合气体爆炸下限影响系数；影响程度数据结构
        /// </summary>
        private static readonly double[] InfluenceFactorForEveryFlammableGas = new double[8];

        /// <summary>
        /// 获取爆炸结果对象
        /// </summary>
        /// <param name="data"></param>
        /// <param name="section"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        private static ExplosiveResult GetExplosiveResult(PluginData data, SettingsSection section, double width, double height)
        {
            // When the diluent parameter is absent the fallback is N2, whereas Default() stores
            // CO2. dg then selects the N2 or CO2 form of every diluent-dependent value below.
            DiluentGas diluentGas = ReportHelper.GetValue(section, DiluentGasKey, DiluentGas.N2);
            bool dg = diluentGas == DiluentGas.N2;

            FlammableGasesList flammableGasesList = ReportHelper.GetValue(section, FlammableGasesListKey, FlammableGasesList.G3);
            bool g3 = flammableGasesList == FlammableGasesList.G3;

            //图表坐标
            double sum1 = 0.0;
            double sum2 = 0.0;

            //爆炸气体组分
            double[] gases = new double[8];//顺序CH4-H2-CO-C2H4-C2H6-C3H6-C3H8-C2H2

            // With G3, only the first three entries of gases (CH4, H2 and CO) enter the limit,
            // residual and coordinate loops; otherwise all eight do.
            int length = g3 ? 3 : gases.Length; //是否选取3组分 GB3836.1-2000

            // 体积浓度
            double ch4 = 0.0;
            double h2 = 0.0;
            double cO = 0.0;
            double c2H4 = 0.0;
            double c2H6 = 0.0;
            double c3H6 = 0.0;
            double c3H8 = 0.0;
            double c2H2 = 0.0;
            double cCO2 = 0.0;
            double cN2 = 0.0;
            double cO2 = 0.0;

            double sLower = 0.0; //爆炸下限摩尔数
            double sUpper = 0.0; //爆炸上限摩尔数
            double sMidLower = 0.0; //中点下限处摩尔数
            double sMidUpper = 0.0; //中点上限处摩尔数
            double sResidualN2 = 0.0;
            double sResidualCo2 = 0.0;

            // Each component is the first peak, across all channels, whose name IsSynonyms
            // matches. Later duplicate matches are ignored, and a component with no matching peak
            // keeps concentration 0.
            Peak peakCH4 = data.Package.Chromatogram.Channels.SelectMany(ch => ch.Peaks).FirstOrDefault(p => Welnovel.Reference.ReferencePackage.Basic.Components.IsSynonyms("CH4", p.Name));
            Peak peakH2 = data.Package.Chromatogram.Channels.SelectMany(ch => ch.Peaks).FirstOrDefault(p => Welnovel.Reference.ReferencePackage.Basic.Components.IsSynonyms("H2", p.Name));
            Peak peakCO = data.Package.Chromatogram.Channels.SelectMany(ch => ch.Peaks).FirstOrDefault(p => Welnovel.Reference.ReferencePackage.Basic.Components.IsSynonyms("CO", p.Name));
            Peak peakC2H4 = data.Package.Chromatogram.Channels.SelectMany(ch => ch.Peaks).FirstOrDefault(p => Welnovel.Reference.ReferencePackage.Basic.Components.IsSynonyms("C2H4", p.Name));
            Peak peakC2H6 = data.Package.Chromatogram.Channels.SelectMany(ch => ch.Peaks).FirstOrDefault(p => Welnovel.Reference.ReferencePackage.Basic.Components.IsSynonyms("C2H6", p.Name));
            Peak peakC3H6 = data.Package.Chromatogram.Channels.SelectMany(ch => ch.Peaks).FirstOrDefault(p => Welnovel.Reference.ReferencePackage.Basic.Components.IsSynonyms("C3H6", p.Name));
            Peak peakC3H8 = data.Package.Chromatogram.Channels.SelectMany(ch => ch.Peaks).FirstOrDefault(p => Welnovel.Reference.ReferencePackage.Basic.Components.IsSynonyms("C3H8", p.Name));
            Peak peakC2H2 = data.Package.Chromatogram.Channels.SelectMany(ch => ch.Peaks).FirstOrDefault(p => Welnovel.Reference.ReferencePackage.Basic.Components.IsSynonyms("C2H2", p.Name));
            Peak peakCO2 = data.Package.Chromatogram.Channels.SelectMany(ch => ch.Peaks).FirstOrDefault(p => Welnovel.Reference.ReferencePackage.Basic.Components.IsSynonyms("CO2", p.Name));
            Peak peakN2 = data.Package.Chromatogram.Channels.SelectMany(ch => ch.Peaks).FirstOrDefault(p => Welnovel.Reference.ReferencePackage.Basic.Components.IsSynonyms("N2", p.Name));
            Peak peakO2 = data.Package.Chromatogram.Channels.SelectMany(ch => ch.Peaks).FirstOrDefault(p => Welnovel.Reference.ReferencePackage.Basic.Components.IsSynonyms("O2", p.Name));

            // Each concentration found goes into both the named variable and its slot in gases.
            // The slot order is CH4, H2, CO, C2H4, C2H6, C3H6, C3H8, C2H2, matching the rows of
            // ExposionTriangles, InertRelations and AuxiliaryCoefficients.
            if (peakCH4 != null)
            {
                ch4 = peakCH4.Calculation.Concentration.Value;
                gases[0] = ch4;
            }
            if (peakH2 != null)
            {
                h2 = peakH2.Calculation.Concentration.Value;
                gases[1] = h2;
            }
            if (peakCO != null)
            {
                cO = peakCO.Calculation.Concentration.Value;
                gases[2] = cO;
            }
            if (peakC2H4 != null)
            {
                c2H4 = peakC2H4.Calculation.Concentration.Value;
                gases[3] = c2H4;
            }
            if (peakC2H6 != null)
            {
                c2H6 = peakC2H6.Calculation.Concentration.Value;
                gases[4] = c2H6;
            }
            if (peakC3H6 != null)
            {
                c3H6 = peakC3H6.Calculation.Concentration.Value;
                gases[5] = c3H6;
            }
            if (peakC3H8 != null)
            {
                c3H8 = peakC3H8.Calculation.Concentration.Value;
                gases[6] = c3H8;
            }
            if (peakC2H2 != null)
            {
                c2H2 = peakC2H2.Calculation.Concentration.Value;
                gases[7] = c2H2;
            }

            // CO2, N2 and O2 stay out of gases and only enter the ratios, inertFactor and the
            // oxygen terms.
            if (peakCO2 != null)
            {
                cCO2 = peakCO2.Calculation.Concentration.Value;
            }
            if (peakN2 != null)
            {
                cN2 = peakN2.Calculation.Concentration.Value;
            }
            if (peakO2 != null)
            {
                cO2 = peakO2.Calculation.Concentration.Value;
            }

            double sSum;
            double sSumCombustible;

            double ratioGraham;//格雷厄姆比
            double ratioYoung;//杨氏比
            double ratioWillet;//威利特比
            double excessN2;//威利特比中的剩余氮

            double ratioMorris;//莫里斯
            double ratioJones;//琼斯和特里克特
            double ratioCoCo2;//一氧化碳/二氧化碳
            double ratioCh;//碳/氢
            double ratioResidualGas;//残余气体比
            double residualBase;
            double desorbedHydrocarbons;//已吸附的碳氢化合物指数

            // Accumulates the sums of Le Chatelier's mixing rule: each gas's concentration divided
            // by its limit, for the four ExposionTriangles columns (lower, upper, midpoint lower,
            // midpoint upper). The loop also adds the N2 and CO2 residuals, weighted by the two
            // InertRelations columns.
            for (int i = 0; i < length; i++)
            {
                sLower = sLower + gases[i] / ExposionTriangles[i, 0];
                sUpper = sUpper + gases[i] / ExposionTriangles[i, 1];
                sMidLower = sMidLower + gases[i] / ExposionTriangles[i, 2];
                sMidUpper = sMidUpper + gases[i] / ExposionTriangles[i, 3];
                sResidualN2 = sResidualN2 + InertRelations[i, 0] * gases[i];
                sResidualCo2 = sResidualCo2 + InertRelations[i, 1] * gases[i];
            }
            // sSum always adds all eight flammable components, even when length is 3 and the loop
            // above covered only CH4, H2 and CO.
            sSum = ch4 + h2 + cO + c2H4 + c2H6 + c3H6 + c3H8 + c2H2;
            // Each limit is the total divided by the per-gas sum, so for a single gas it reduces
            // to that gas's own limit. Example in G3 mode with CH4 = 1 and H2 = 1: sLower = 1/5 +
            // 1/4 = 0.45 and botLimit = 2 / 0.45 = 4.444. Likewise sUpper = 1/14 + 1/74.2 = 0.0849
            // and topLimit = 23.55. With no flammable gas every divisor is 0, and the limits
            // become NaN rather than throwing.
            double botLimit = sSum / sLower;
            double topLimit = sSum / sUpper;
            double midBotLimit = sSum / sMidLower;
            double midTopLimit = sSum / sMidUpper;

            // The residual sums are scaled from the sample total to the midpoint limit. For CH4 =
            // 1 alone: midBotLimit = 5.9 and sResidualN2 = 9.23, so excessNitrogen = 5.9 / 1 *
            // 9.23 = 54.457.
            double excessNitrogen = midBotLimit / sSum * sResidualN2;
            double excessCarbonDioxide = midTopLimit / sSum * sResidualCo2;
            // Takes 0.2093 times what is left of 100 after the excess diluent and the midpoint
            // limit. Continuing the CH4 example: 0.2093 * (100 - 54.457 - 5.9) = 8.297. The chosen
            // one of these two values is the height of point C in the Coward diagram.
            double oxygenN2 = 0.2093 * (100 - excessNitrogen - midBotLimit);
            double oxygenCo2 = 0.2093 * (100 - excessCarbonDioxide - midTopLimit);
            // inertFactor feeds both coordinate sums. Its divisor is zero when cCO2 + cN2 equals
            // 3.778 * cO2, which makes the factor infinite or NaN.
            double inertFactor = (cCO2 - 0.03) / (cCO2 + cN2 - 3.778 * cO2);

            // The shared static InfluenceFactorForEveryFlammableGas is rewritten here. Only the
            // first length entries are written, and only those are read later in the same call.
            for (int i = 0; i < length; i++)
            {
                // Each gas gets its own factor: the sample's O2 and flammable total, divided by
                // that gas's first two AuxiliaryCoefficients columns as adjusted by inertFactor.
                InfluenceFactorForEveryFlammableGas[i] = (20.93 - (cO2 - 0.2093 * sSum)) / (AuxiliaryCoefficients[i, 0] - AuxiliaryCoefficients[i, 1] * inertFactor);
                // The factor is capped at 1.0 from above only. There is no lower bound, so it may
                // be negative.
                if (InfluenceFactorForEveryFlammableGas[i] > 1.0)
                {
                    InfluenceFactorForEveryFlammableGas[i] = 1.0;
                }

                // sum1 and sum2 are weighted averages of per-gas linear expressions, with weights
                // gases[i] / sSum: columns 2 to 5 build X and columns 6 to 9 build Y. In the CH4
                // row, columns 2, 4, 6 and 7 are zero and columns 3 and 8 are 1. Its X term is
                // therefore sSum - 0.780 * inertFactor * factor, and its Y term is cO2 - 2.852 *
                // inertFactor * factor. A methane-only sample thus plots near (CH4 %, O2 %).
                sum1 = sum1 + (AuxiliaryCoefficients[i, 2] + AuxiliaryCoefficients[i, 3] * sSum + AuxiliaryCoefficients[i, 4] * cO2 + inertFactor * InfluenceFactorForEveryFlammableGas[i] * AuxiliaryCoefficients[i, 5]) * gases[i] / sSum;
                sum2 = sum2 + (AuxiliaryCoefficients[i, 6] + AuxiliaryCoefficients[i, 7] * sSum + AuxiliaryCoefficients[i, 8] * cO2 + inertFactor * InfluenceFactorForEveryFlammableGas[i] * AuxiliaryCoefficients[i, 9]) * gases[i] / sSum;
            }
            // Graham, Young and Jones share the divisor 0.265 * cN2 - cO2. Example: N2 = 78, O2 =
            // 19 and CO = 0.01 give 20.67 - 19 = 1.67, so Graham = 100 * 0.01 / 1.67 = 0.599. When
            // the divisor is 0 these results are infinite or NaN.
            ratioGraham = 100.0 * cO / (0.265 * cN2 - cO2);
            ratioYoung = 100.0 * cCO2 / (0.265 * cN2 - cO2);
            ratioJones = (cCO2 + 0.75 * cO - 0.25 * h2) / (0.265 * cN2 - cO2); //琼斯和特里克特
            // Morris divides by CO + CO2, so a sample with neither gas gives an infinite or NaN
            // ratio.
            ratioMorris = (cN2 - 3.8 * cO2) / (cO + cCO2);// 莫里斯 
            ratioCh = 6.0 * (cCO2 + cO + ch4 + 2.0 * c2H4) / (2.0 * (0.265 * cN2 - cO2 - cCO2 + c2H4 + ch4) + h2 - cO);
            // Expressed in percent. With no CO2 peak this becomes infinity, or NaN if CO is also
            // 0.
            ratioCoCo2 = 100.0 * cO / cCO2;
            // excessN2 subtracts 3.776 * cO2 from N2 and adds CO2 less 0.00143 * cO2. Willet's
            // ratio is then CO as a percent of that value plus sSum.
            excessN2 = cN2 - 3.776 * cO2 + (cCO2 - 0.00143 * cO2);
            ratioWillet = 100.0 * cO / (excessN2 + sSum);
            sSumCombustible = sSum - cO;
            // The 0.01 keeps the divisor non-zero when CO is the only flammable present; the index
            // is then 0. Example with CH4 = 1 only: 1000 * (1.01 - 1) / 1.01 = 9.90.
            desorbedHydrocarbons = 1000.0 * (1.01 * sSumCombustible - ch4) / (sSumCombustible + 0.01);
            residualBase = 100.0 - 4.77 * cO2 - ch4 - c2H4;
            // Math.Pow gives infinity when cO2 is 0 and NaN when residualBase is negative, and
            // those values go straight into the result.
            ratioResidualGas = cO * Math.Pow(residualBase, -1.5) * Math.Pow(cO2, -0.5) / 3.0;

            // The Ellicott point is the coordinate minus the midpoint limit and the oxygen value
            // for the chosen diluent. The centre of the Ellicott diagram therefore corresponds to
            // point C of the Coward diagram. DiagramEllicottBuilder works out the same offsets
            // again from CoordinateX, CoordinateY and the stored limits instead of reading these
            // two values.
            double ellicottPointX = dg ? sum1 - midBotLimit : sum1 - midTopLimit;
            double ellicottPointY = dg ? sum2 - oxygenN2 : sum2 - oxygenCo2;

            // Width and Height carry the page width and diagram height through to both builders
            // and to the ReportImage sizes.
            ExplosiveResult explosiveResult = new ExplosiveResult
            {
                Width = width,
                Height = height
            };

            explosiveResult.DiluentGas = diluentGas == DiluentGas.N2 ? "N2" : "CO2";
            explosiveResult.ComPercentExplosiveGases = sSum;
            explosiveResult.BotExposiveLimitForMixedGas = botLimit;
            explosiveResult.TopExposiveLimitForMixedGas = topLimit;
            // Only one midpoint limit is stored, chosen by the diluent: midBotLimit for N2 and
            // midTopLimit for CO2. The Coward diagram places point C at this x value.
            explosiveResult.MiddleExposiveLimitForMixedGas = dg ? midBotLimit : midTopLimit;
            explosiveResult.ExcessNitrogen = excessNitrogen;
            explosiveResult.ExcessCarbonDioxide = excessCarbonDioxide;
            explosiveResult.OxygenPercentWhenN2 = oxygenN2;
            explosiveResult.OxygenPercentWhenCo2 = oxygenCo2;
            explosiveResult.CoordinateX = sum1;
            explosiveResult.CoordinateY = sum2;

            explosiveResult.RatioGraham = ratioGraham;
            explosiveResult.RatioYoung = ratioYoung;
            explosiveResult.RatioCoCo2 = ratioCoCo2;
            explosiveResult.RatioJones = ratioJones;
            explosiveResult.RatioMorris = ratioMorris;
            explosiveResult.RatioWillet = ratioWillet;
            explosiveResult.RatioCh = ratioCh;
            explosiveResult.DesorbedHydrocarbonsIndex = desorbedHydrocarbons;
            explosiveResult.ResidualGasRelation = ratioResidualGas;

            explosiveResult.EllicottPointX = ellicottPointX;
            explosiveResult.EllicottPointY = ellicottPointY;


            // These flags must be set before the builders run, because both diagrams read
            // IsDiluentGasN2 to pick the oxygen value.
            explosiveResult.IsDiluentGasN2 = dg;
            explosiveResult.IsCalcForG3 = g3;

            // Each bitmap is encoded while still inside its using block and is disposed
            // afterwards; only the Base64 string is kept.
            using (Bitmap diagramCowardPng = DiagramCowardBuilder(explosiveResult))
            {
                explosiveResult.CowardDiagram = ReportExt.Bitmap2Base64(diagramCowardPng);
            }
            using (Bitmap diagramEllicottPng = DiagramEllicottBuilder(explosiveResult))
            {
                explosiveResult.ElicottDiagram = ReportExt.Bitmap2Base64(diagramEllicottPng);
            }

            return explosiveResult;
        }

        /// <summary>
        /// 创建柯沃德图表
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private static Bitmap DiagramCowardBuilder(ExplosiveResult result)
        {
            // Draws the triangle diagram on a Width by Height bitmap. Flammable percent runs on X
            // from 0 to 100 and oxygen percent on Y from 0 to 25. The plot sits inside margins of
            // 50 px on the left and bottom and 10 px on the right and top. The caller owns the
            // returned bitmap and disposes it.
            var bmp = new Bitmap((int)result.Width, (int)result.Height);

            using (var g = Graphics.FromImage(bmp))
            {
                //1、画布默认白底
                g.Clear(Color.White);

                float pointYStartPosition = (float)(result.Height - 50);
                float axisXEnd = (float)(result.Width - 10);

                //缩放系数（单位百分比对应的点数）
                float factorX = (axisXEnd - 50f) / 100f;
                // Both factors are pixels per percent. Example: a 560 px wide canvas gives
                // axisXEnd = 550 and factorX = 5; a 302 px tall canvas gives factorY = 242 / 25 =
                // 9.68.
                float factorY = (float)(result.Height - 50 - 10) / 25f;

                //2、爆炸坐标区域集合（参考某价值论文，写死）

                //A点
                var valueAx = result.BotExposiveLimitForMixedGas;
                double posAx = 50 + valueAx * factorX;

                // A lies on the line from (0, 21) to (100, 0), where y = 21 - 21x/100, at the
                // mixed lower limit; B does the same at the upper limit. Screen y is the baseline
                // minus value times factorY, because pixel y grows downward.
                var valueAy = -21 * valueAx / 100 + 21;
                double posAy = pointYStartPosition - (valueAy * factorY);

                //B点
                var valueBx = result.TopExposiveLimitForMixedGas;
                double posBx = 50 + valueBx * factorX;

                var posBy = pointYStartPosition - (-21 * valueBx / 100 + 21) * factorY;

                //C点
                float valueCx = result.IsDiluentGasN2 ? (float)result.OxygenPercentWhenN2 : (float)result.OxygenPercentWhenCo2;
                // C sits at the stored midpoint limit on X and at the diluent's oxygen percent on
                // Y. Despite its name, valueCx holds that Y value.
                double posCx = 50 + result.MiddleExposiveLimitForMixedGas * factorX;

                // From here on, D is (0, 21) on the Y axis and E is (100, 0) at the end of the X
                // axis. F is where the line from D through C meets the X axis, at x = -21 * mid /
                // (Cy - 21). With mid = 5.9 and Cy = 8.297, F lies at 123.9 / 12.703 = 9.754 %. If
                // Cy equals 21, the division gives infinity.
                float posCy = pointYStartPosition - valueCx * factorY;

                //更具以上数据还可以算出D-F点的坐标
                //D
                float valueDy = pointYStartPosition - 21f * factorY;

                //E
                float valueEx = axisXEnd;
                float valueEy = pointYStartPosition;

                //F
                var valueFx = 50 + -21 * result.MiddleExposiveLimitForMixedGas / (valueCx - 21) * factorX;
                float valueFy = pointYStartPosition;

                //实际点
                var valuePx = result.CoordinateX;
                // The sample point uses sum1 and sum2 directly on the same scale, so values
                // outside 0 to 100 or 0 to 25 land outside the plot area.
                var posPx = 50 + valuePx * factorX;

                var valuePy = result.CoordinateY;
                var posPy = pointYStartPosition - valuePy * factorY;

                //A1、基础背景数据模型
                PointF pointA = new PointF(50, pointYStartPosition);
                // The PointF names are shifted from the drawn letters: pointA is the origin,
                // pointB is letter A, pointC is B, pointD is C, pointE is D and pointF is F.
                PointF pointB = new PointF((float)posAx, (float)posAy);
                PointF pointC = new PointF((float)posBx, (float)posBy);
                PointF pointD = new PointF((float)posCx, posCy);
                PointF pointE = new PointF(50, valueDy);
                PointF pointF = new PointF((float)valueFx, valueFy);
                PointF[] zoneOne = { pointB, pointC, pointD };
                PointF[] zoneTwo = { pointE, pointB, pointD };
                PointF[] zoneThree = { pointE, pointF, pointA };

                //A2、背景区域图形
                g.FillPolygon(ZoneNonExplosive2, zoneTwo);//浅绿区
                // Fill order decides overlaps: pale green D-A-C goes first, then green D-F-origin,
                // and red A-B-C last so it stays on top.
                g.FillPolygon(ZoneNonExplosive1, zoneThree);//绿区
                g.FillPolygon(ZoneExplosive, zoneOne);//红区

                //B、坐标轴和轴刻度
                g.DrawLine(PenBaseLine, 50, pointYStartPosition, axisXEnd, pointYStartPosition);//横轴
                // Besides the two axes, the third line runs from D to E, the 21-to-0 line on which
                // A and B lie.
                g.DrawLine(PenBaseLine, 50, pointYStartPosition, 50, 10);//纵轴
                g.DrawLine(PenBaseLine, 50, valueDy, valueEx, valueEy);//基础背景线线

                //X轴刻度
                for (int i = 1; i <= 50; i++)
                {
                    // Fifty ticks at 2 % spacing cover 0 to 100. Every fifth tick, that is every
                    // 10 %, is twice as long and carries a label centred on it.
                    var tempX = 50 + (i * 2) * factorX;
                    var scaleTop = pointYStartPosition - 4;
                    var scaleTopLong = pointYStartPosition - 8;

                    g.DrawLine(PenBaseLine, tempX, pointYStartPosition, tempX, i % 5 == 0 ? scaleTopLong : scaleTop);
                    if (i % 5 == 0)
                    {
                        var strNum = (i * 2).ToString(CultureInfo.InvariantCulture);
                        var strSize = g.MeasureString(strNum, Font);
                        float labelOffset = strSize.Width / 2;
                        g.DrawString(strNum, Font, BrushBasic, tempX - labelOffset, pointYStartPosition + 4);
                    }
                }
                //Y轴刻度
                for (int i = 1; i <= 25; i++)
                {
                    // Y ticks step 1 % up to 25, with long ticks and labels every 5 %. Labels end
                    // 2 px left of the axis and are centred vertically on the tick.
                    var tempY = pointYStartPosition - i * factorY;

                    g.DrawLine(PenBaseLine, 50, tempY, i % 5 == 0 ? 58 : 54, tempY);
                    if (i % 5 == 0)
                    {
                        var strNum = i.ToString();
                        var strSize = g.MeasureString(strNum, Font);
                        float labelOffset = strSize.Height / 2;
                        g.DrawString(strNum, Font, BrushBasic, 50 - strSize.Width - 2, tempY - labelOffset);
                    }
                }

                //原点-因为原点被遮挡了
                g.DrawString("0", Font, BrushBasic, 38, pointYStartPosition + 4);

                //C、区域标识点
                g.FillEllipse(BrushBasic, (float)posPx, (float)posPy, 8, 8);
                // The marker's 8 by 8 box starts at the point itself, so the dot is drawn to the
                // lower right of the exact coordinate. A black fill is drawn first, then a white
                // outline.
                g.DrawEllipse(PenActualPoint, (float)posPx, (float)posPy, 8, 8);

                //C、区域标识点
                float letterOffset = g.MeasureString("A", Font).Height;
                // Letters are drawn just above their points, offset by the height of A. C is moved
                // 4 px right and half a letter up so it sits beside its point.
                g.DrawString("A", Font, BrushBasic, (float)posAx, (float)(posAy - letterOffset));
                g.DrawString("B", Font, BrushBasic, (float)posBx, (float)(posBy - letterOffset));
                g.DrawString("C", Font, BrushBasic, (float)(posCx + 4), (float)(posCy - letterOffset / 2));
                g.DrawString("D", Font, BrushBasic, 50 + 4, valueDy - letterOffset);
                g.DrawString("E", Font, BrushBasic, valueEx, valueEy - letterOffset);
                g.DrawString("F", Font, BrushBasic, (float)(valueFx + 4), valueFy - letterOffset);

                //D、图表标题
                float legendAxisXOffset = (float)(result.Width - 50 - g.MeasureString(Resources.ExplosiveDiagramLegendAxisX, Font).Width) / 2;
                // The X title is centred over the width to the right of the 50 px margin, 20 px
                // below the axis.
                g.DrawString(Resources.ExplosiveDiagramLegendAxisX, Font, BrushBasic, 50 + legendAxisXOffset, pointYStartPosition + 20);
                float legendAxisYOffset = (float)(result.Height - 50 - g.MeasureString(Resources.ExplosiveDiagramLegendAxisY, Font).Width) / 2;
                // The transform moves the origin to near the left edge at the title's starting
                // height and then rotates by -90 degrees, so text drawn at (0, 0) runs bottom to
                // top. It has to come last, because it changes every later drawing on g.
                g.TranslateTransform(14, pointYStartPosition - legendAxisYOffset);//将原点坐标移动到指定位置，因为是y轴文字从下至上旋转了90度

                g.RotateTransform(-90f);
                g.DrawString(Resources.ExplosiveDiagramLegendAxisY, Font, BrushBasic, 0, 0);
            }

            return bmp;
        }

        /// <summary>
        /// 爱利考特图表
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private static Bitmap DiagramEllicottBuilder(ExplosiveResult result)
        {
            // Draws a four-quadrant chart centred on the canvas with 24 px margins. X spans -100
            // to 100 and Y spans -25 to 25. X ticks are unitAxisX apart but labelled in steps of
            // 2, and Y ticks are unitAxisY / 2 apart and labelled in steps of 1. One unit is
            // therefore unitAxisX / 2 or unitAxisY / 2 pixels.
            var bmp = new Bitmap((int)result.Width, (int)result.Height);

            using (var g = Graphics.FromImage(bmp))
            {
                //1、画布默认白底
                g.Clear(Color.White);

                //原点坐标
                var startPointX = (float)(24d + (result.Width - 48) / 2d);
                // The origin is the centre of the area inside the margins, which is also the
                // canvas centre.
                var startPointY = (float)(24d + (result.Height - 48) / 2d);

                //1、单位像素（每格子为5）
                //等同于Js画布正中心为0坐标
                var unitAxisX = (float)(result.Width - 48) / 100;
                // Example: W = 560 and H = 302 give unitAxisX = 5.12 and unitAxisY = 10.16, so one
                // X unit is 2.56 px and one Y unit is 5.08 px.
                var unitAxisY = (float)(result.Height - 48) / 25;

                //2、背景区域图形
                g.FillRectangle(ZoneExplosive, startPointX, startPointY - 21 * unitAxisY / 2, 100 * unitAxisX / 2, 21 * unitAxisY / 2);//右上红区
                // In units, each filled rectangle is 100 wide and 21 tall. Red covers X 0 to 100,
                // Y 0 to 21; pale green covers X -100 to 0, Y 0 to 21; green covers X -100 to 0, Y
                // -21 to 0. The lower-right quadrant stays white, and the outline frames all four.
                g.FillRectangle(ZoneNonExplosive2, startPointX - 100 * unitAxisX / 2, startPointY - 21 * unitAxisY / 2, 100 * unitAxisX / 2, 21 * unitAxisY / 2);//左上浅绿区
                g.FillRectangle(ZoneNonExplosive1, startPointX - 100 * unitAxisX / 2, startPointY, 100 * unitAxisX / 2, 21 * unitAxisY / 2);//左下绿区
                g.DrawRectangle(PenBaseLine, startPointX - 100 * unitAxisX / 2, startPointY - 21 * unitAxisY / 2, 100 * unitAxisX, 21 * unitAxisY);
                g.DrawLine(PenBaseLine, 24, startPointY, (float)(result.Width - 24), startPointY);//水平线
                g.DrawLine(PenBaseLine, startPointX, 24, startPointX, (float)(result.Height - 24));//垂线
                // All four axis end labels are positioned using the measured size of +X.
                SizeF tempSizeF = g.MeasureString("+X", Font);
                g.DrawString("+X", Font, BrushBasic, (float)(result.Width - tempSizeF.Width), startPointY - tempSizeF.Height / 2);//X标识
                g.DrawString("-X", Font, BrushBasic, 0, startPointY - tempSizeF.Height / 2);
                g.DrawString("+Y", Font, BrushBasic, startPointX - tempSizeF.Width / 2, 0);
                g.DrawString("-Y", Font, BrushBasic, startPointX - tempSizeF.Width / 2, (float)(result.Height - tempSizeF.Height));//Y标识

                //X轴刻度
                for (int i = -50; i <= 50; i++)
                {
                    // Each of the 101 ticks is one unitAxisX apart, with long ticks every fifth
                    // step.
                    var dTempX = startPointX + i * unitAxisX;
                    var scaleTop = startPointY - 4;
                    var scaleTopLong = startPointY - 8;

                    g.DrawLine(PenBaseLine, dTempX, startPointY, dTempX, i % 5 == 0 ? scaleTopLong : scaleTop);
                    if (i % 5 == 0)
                    {
                        var strNum = (i * 2).ToString(CultureInfo.InvariantCulture);
                        tempSizeF = g.MeasureString(strNum, Font);
                        // The 0 label is moved a full label width left, so it ends at the vertical
                        // axis instead of lying across it.
                        float labelOffset = i == 0 ? tempSizeF.Width : tempSizeF.Width / 2;
                        g.DrawString(strNum, Font, BrushBasic, dTempX - labelOffset, startPointY + 4);
                    }
                }
                //Y轴刻度
                for (int i = -25; i <= 25; i++)
                {
                    var scaleTopOver = startPointX + 4;
                    var scaleTopLong = startPointX + 8;
                    // Y ticks are half a unitAxisY apart. The 0 label is skipped because the X
                    // axis already labels the origin.
                    var dTempY = startPointY - i * unitAxisY / 2;

                    g.DrawLine(PenBaseLine, startPointX, dTempY, i % 5 == 0 ? scaleTopLong : scaleTopOver, dTempY);
                    if (i % 5 == 0)
                    {
                        var strNum = i.ToString();
                        tempSizeF = g.MeasureString(strNum, Font);
                        float labelOffset = tempSizeF.Height / 2;
                        if (i != 0)
                        {
                            g.DrawString(strNum, Font, BrushBasic, startPointX - tempSizeF.Width - 2, dTempY - labelOffset);
                        }

                    }
                }

                //C、区域标识点
                var diagramPosX = startPointX + (result.CoordinateX - result.MiddleExposiveLimitForMixedGas) * unitAxisX / 2;
                // The point uses the same offsets as EllicottPointX and EllicottPointY: the
                // coordinate minus the midpoint limit, and minus the diluent's oxygen, scaled to
                // pixels with Y inverted. Points beyond the drawn ranges fall outside the
                // quadrants or off the canvas.
                var diagramPosY = result.IsDiluentGasN2 ? startPointY - (result.CoordinateY - result.OxygenPercentWhenN2) * unitAxisY / 2 : startPointY - (result.CoordinateY - result.OxygenPercentWhenCo2) * unitAxisY / 2;
                // As in the Coward diagram, the 8 by 8 marker box starts at the computed point.
                g.FillEllipse(BrushBasic, (float)diagramPosX, (float)diagramPosY, 8, 8);
                g.DrawEllipse(PenActualPoint, (float)diagramPosX, (float)diagramPosY, 8, 8);
            }

            return bmp;
        }

        #endregion
    }
}
