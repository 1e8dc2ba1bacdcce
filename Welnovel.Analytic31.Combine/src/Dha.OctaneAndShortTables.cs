/*
 * Builds the Dha report's octane-number, hydrocarbon-ratio, hydrocarbon-content and short summary
 * subsections from a computed ReportObjectDha. Each builder reads the result's tables and returns
 * a new R.ReportSubSection of label/value rows. Most short builders take the final row of a table
 * through Last() as the summary line, so every table they read must be non-empty.
 * GetOctaneNumberTable rewrites the Group field of each octane row to its display name in place.
 * Anything that reads ReportOctaneNumberTable groups afterwards, such as GetPercentsTableShort2,
 * therefore sees display names rather than group codes. The round argument is a numeric format
 * string passed to cells or to ToString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C = Welnovel.Analytic31.CommonClasses;
using R = Welnovel.ReportHelper;
using T = Welnovel.Analytic31.Combine.Properties.Resources;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public static partial class Dha
    {
        #region Tabs

        /// <summary>
        /// Produces the octane table with one row per group in a fixed order: paraffins,
        /// isoparaffins, naphtenes, aromatics, olefins, oxygenates, then the groups chosen by
        /// GetUsersGroups, then not identified and total. When the result carries a non-blank
        /// identification message, it is attached as a right-aligned message under the table.
        /// </summary>
        private static R.ReportSubSection GetOctaneNumberTable(ReportObjectDha result, string round)
        {
            var reportSubSectionOctaneNumberTableTable = new R.ReportSubSection
            {
                Id = "Oct",
                Name = T.CommonReferenceOctaneNumberMotor,
                Style = R.TableStyle.NoHorizontalAndVerticalLines,
                SimpleHeaders =
                    new List<string> { T.CommonGroup, T.DhaResearchMethod, T.DhaMotorMethod },
                Table = new R.ReportTable()
            };

            // Collects rows in display order, so the order of the source list does not matter.
            var newlist = new List<OctaneNumberTable>();

            // Maps group codes to localized names by overwriting tb1.Group on the shared result
            // object itself. A value matching none of the six constants keeps its current text, so
            // a name that is already translated passes through unchanged on a later call.
            foreach (var tb1 in result.ReportOctaneNumberTable)
            {
                var groupName = "";

                switch (tb1.Group)
                {
                    #region
                    case GroupParaffins: groupName = T.DhaParaffins;
                        break;
                    case GroupIsoparaffins: groupName = T.DhaIsoparaffins;
                        break;
                    case GroupOlefins: groupName = T.DhaOlefins;
                        break;
                    case GroupAromatics: groupName = T.DhaAromatics;
                        break;
                    case GroupOxygenates: groupName = T.DhaOxygenates;
                        break;
                    case GroupNaphtenes: groupName = T.DhaNaphtenes;
                        break;
                    #endregion
                    default: groupName = tb1.Group;
                        break;
                }

                // This renaming must finish before the lookups below, because they compare against
                // the localized names and would find no match while the codes were still in place.
                tb1.Group = groupName;
            }

            // The candidate list holds every distinct current group name plus not identified and
            // total, and it is handed to GetUsersGroups to pick out the additional groups.
            var groupNamesList = result.ReportOctaneNumberTable.Select(g => g.Group).Distinct().ToList();
            groupNamesList.Add(T.DhaNotIdentified);
            groupNamesList.Add(T.DhaTotal_Result);

            // Check double if groups such as O, CN, S in list
            var fullGroupNamesList = GetUsersGroups(groupNamesList).Distinct().ToList();
       
            // Each fixed-group lookup takes the first row whose name matches. A group with no row
            // yields null and is left out when rows are appended below.
            var parafinsOctaneTable = result.ReportOctaneNumberTable.Where(v => v.Group == T.DhaParaffins).FirstOrDefault();
            var isoparafinsOctaneTable = result.ReportOctaneNumberTable.Where(v => v.Group == T.DhaIsoparaffins).FirstOrDefault();
            var naphtenesOctaneTable = result.ReportOctaneNumberTable.Where(v => v.Group == T.DhaNaphtenes).FirstOrDefault();
            var aromaticsOctaneTable = result.ReportOctaneNumberTable.Where(v => v.Group == T.DhaAromatics).FirstOrDefault();
            var olefinsOctaneTable = result.ReportOctaneNumberTable.Where(v => v.Group == T.DhaOlefins).FirstOrDefault();
            var oxygenatesOctaneTable = result.ReportOctaneNumberTable.Where(v => v.Group == T.DhaOxygenates).FirstOrDefault();
        
            var listOctaneTableAdditionalGroups = new List<OctaneNumberTable>();
            // Adds one entry per name in fullGroupNamesList, in that list's order, each holding
            // the first octane row with that group name.
            foreach (var groupItemName in fullGroupNamesList)
                listOctaneTableAdditionalGroups.Add(result.ReportOctaneNumberTable.Where(v => v.Group == groupItemName).FirstOrDefault());

            // Not identified and total are held back so they close the table, after the additional
            // groups.
            var notIdentifiedOctaneTable = result.ReportOctaneNumberTable.Where(v => v.Group == T.DhaNotIdentified).FirstOrDefault();
            var totalOctaneTable = result.ReportOctaneNumberTable.Where(v => v.Group == T.DhaTotal_Result).FirstOrDefault();

            if (parafinsOctaneTable != null) newlist.Add(parafinsOctaneTable);
            if (isoparafinsOctaneTable != null) newlist.Add(isoparafinsOctaneTable);
            if (naphtenesOctaneTable != null) newlist.Add(naphtenesOctaneTable);
            if (aromaticsOctaneTable != null) newlist.Add(aromaticsOctaneTable);
            if (olefinsOctaneTable != null) newlist.Add(olefinsOctaneTable);
            if (oxygenatesOctaneTable != null) newlist.Add(oxygenatesOctaneTable);

            if (listOctaneTableAdditionalGroups.Count > 0) foreach (var gr in listOctaneTableAdditionalGroups) newlist.Add(gr);

            if (notIdentifiedOctaneTable != null) newlist.Add(notIdentifiedOctaneTable);
            if (totalOctaneTable != null) newlist.Add(totalOctaneTable);

            foreach (var v in newlist)
            {
                // Group names are right-aligned, and both octane values use the italic item style
                // with the caller's round format.
                var allCells = new R.Cells
                {
                    new R.Cell                   { Value = v.Group, Align = "R"   },
                    new R.Cell                   { Value = v.ResearchMethod, Style = R.CellStyle.ItalicItem, Format = round   },
                    new R.Cell                   { Value = v.MotorMethod, Style = R.CellStyle.ItalicItem, Format = round   }
                };

                reportSubSectionOctaneNumberTableTable.Table.Add(allCells);
            }

            // Add header message
            if (result.NoInBaseIdenWelnovelAnalyticMessage.Trim() != string.Empty)
                reportSubSectionOctaneNumberTableTable.Messages.AddCell(result.NoInBaseIdenWelnovelAnalyticMessage, "R");
            
            return reportSubSectionOctaneNumberTableTable;
        }

        /// <summary>
        /// Lists each hydrocarbon ratio item as a name/value row in source order. It then attaches
        /// KmetMessage as a right-aligned message without checking whether it is blank, unlike the
        /// octane table's message.
        /// </summary>
        private static R.ReportSubSection GetReportHydrocarbonRatiosTable(ReportObjectDha result, string round)
        {
            var reportSubSectionReportHydrocarbonRatiosTableTable = new R.ReportSubSection
            {
                Id = "AddCalcHydr",
                Name = T.DhaHydrocarbonRatiosString,
                Style = R.TableStyle.NoHorizontalAndVerticalLines,
                Table = new R.ReportTable(),
                SimpleHeaders =
                    new List<string> { T.CommonGroup, T.CommonValue } 
            };

            foreach (var v in result.ReportHydrocarbonRatiosTable.Items)
            {
                var allCells = new R.Cells
                {
                    new R.Cell                   { Value = v.Name, Align = "R"   },
                    new R.Cell                   { Value = v.Value, Style = R.CellStyle.ItalicItem, Format = round   }
                };

                reportSubSectionReportHydrocarbonRatiosTableTable.Table.Add(allCells);
            }

            reportSubSectionReportHydrocarbonRatiosTableTable.Messages.AddCell(result.KmetMessage, "R"); //no translate
           
            return reportSubSectionReportHydrocarbonRatiosTableTable;
        }
        
        /// <summary>
        /// Builds a grouped table: for each content group, a bold heading row with the localized
        /// group name and an empty value cell, followed by one row per item in that group. Both
        /// header strings are empty, so the column titles are blank.
        /// </summary>
        private static R.ReportSubSection GetHydrocarbonContentGroupTable(ReportObjectDha result, string round)
        {
            var reportSubSectionReportHydrocarbonContentGroupTableTable = new R.ReportSubSection
            {
                Id = "AddCalcHydrGroup",
                Name = T.DhaHydrocarbonContentGroup,
                Style = R.TableStyle.NoHorizontalAndVerticalLines,
                SimpleHeaders = new List<string> { string.Empty, string.Empty },
                Table = new R.ReportTable()
            };
            
            foreach (var year in result.ReportHydrocarbonContentGroup)
            {
                var groupName = T.DhaNotIdentified;

                // Uses the same code-to-name mapping as the octane table, but only the local
                // groupName is translated. year.Name on the result object keeps its original
                // value.
                switch (year.Name)
                {
                    #region
                    case GroupParaffins: groupName = T.DhaParaffins;
                        break;
                    case GroupIsoparaffins: groupName = T.DhaIsoparaffins;
                        break;
                    case GroupOlefins: groupName = T.DhaOlefins;
                        break;
                    case GroupAromatics: groupName = T.DhaAromatics;
                        break;
                    case GroupOxygenates: groupName = T.DhaOxygenates;
                        break;
                    case GroupNaphtenes: groupName = T.DhaNaphtenes;
                        break;
                    #endregion
                    default: groupName = year.Name;
                        break;
                }

                reportSubSectionReportHydrocarbonContentGroupTableTable.Table.Add(new R.Cells
                                                                                   {
                                                                                       new R.Cell                       { Value = groupName, Style = R.CellStyle.Bold, Align = "R" },
                                                                                       new R.Cell                       { Value = "", Style = R.CellStyle.Bold, Align = "R" }
                                                                                   });

                foreach (var v in year.Items)
                {
                    // The total item is recognised by its name alone. Its label is italic like its
                    // value, while other item labels use the normal style. For example, an item
                    // named exactly DhaHydrocarbonContentInGasolineFraction_Total renders both
                    // cells italic.
                    if (v.Name != T.DhaHydrocarbonContentInGasolineFraction_Total)
                    {
                        var allCells = new R.Cells
                        {
                            new R.Cell                   { Value = v.Name, Style = R.CellStyle.Normal, Align = "R"   },
                            new R.Cell                   { Value = v.Value, Style = R.CellStyle.ItalicItem, Format = round   }
                        };

                        reportSubSectionReportHydrocarbonContentGroupTableTable.Table.Add(allCells);
                    }
                    else
                    {
                        var allCells = new R.Cells
                       {
                            new R.Cell                   { Value = v.Name, Style = R.CellStyle.ItalicItem, Align = "R"   },
                            new R.Cell                   { Value = v.Value, Style = R.CellStyle.ItalicItem, Format = round   }
                        };

                        reportSubSectionReportHydrocarbonContentGroupTableTable.Table.Add(allCells);
                    }
                }
            }

            return reportSubSectionReportHydrocarbonContentGroupTableTable;
        }

        /// <summary>
        /// Produces four header-less label/value rows from the last row of ReportAverageTable:
        /// average molar mass, the two relative densities and saturated vapour pressure. Last()
        /// throws InvalidOperationException when the table is empty.
        /// </summary>
        private static R.ReportSubSection GetAverageTableShort(ReportObjectDha result)
        {
            var reportSubSectionAve = new R.ReportSubSection
            {
                Style = R.TableStyle.NoHeader,
                Table = new R.ReportTable  
                {
                     new R.Cells { T.DhaMolMassAvg, result.ReportAverageTable.Last().OutputMolecularMass },
                     new R.Cells { T.DhaRelDensityAvg20, result.ReportAverageTable.Last().OutputRelativeDensity420 },
                     new R.Cells { T.DhaRelDensityAvg15, result.ReportAverageTable.Last().OutputRelativeDensity1515 },
                     new R.Cells { T.DhaVaporPressure, result.ReportAverageTable.Last().OutputSaturatedVapourPressure }
                }
            };

            return reportSubSectionAve;
        }

        /// <summary>
        /// Produces a header-less summary: the four averages, both octane numbers, PM index and
        /// oxygenates mass percent, then oxygen, carbon and hydrogen. ReportAverageTable,
        /// ReportOctaneNumberTable and ReportOxygenatesTable each supply their last row, so none of
        /// them may be empty.
        /// </summary>
        private static R.ReportSubSection GetDataTableShort(ReportObjectDha result, string round)
        {
            var reportSubSectionAddCalcTableValue = new R.ReportSubSection { Id = "AddCalc", Name = "", Style = R.TableStyle.NoHeader };

            // PmIndex is printed with three decimals whatever round says. For example, 0.12345
            // becomes "0.123", with the separator set by the current culture.
            var table = new R.ReportTable 
            {      
                new R.Cells { T.DhaMolMassAvg, result.ReportAverageTable.Last().OutputMolecularMass },
                new R.Cells { T.DhaRelDensityAvg20, result.ReportAverageTable.Last().OutputRelativeDensity420 },
                new R.Cells { T.DhaRelDensityAvg15, result.ReportAverageTable.Last().OutputRelativeDensity1515 },
                new R.Cells { T.DhaVaporPressure, result.ReportAverageTable.Last().OutputSaturatedVapourPressure },
                new R.Cells { T.DhaResearchMethod, result.ReportOctaneNumberTable.Last().OutputResearchMethod},
                new R.Cells { T.DhaMotorMethod, result.ReportOctaneNumberTable.Last().OutputMotorMethod},
                new R.Cells { T.DhaPMindexRep, result.PmIndex.ToString("F3") },
                new R.Cells { T.DhaOxygenatesRep, result.ReportOxygenatesTable.Last().MassPercOutput }
            };

            // CarbHydrNumber is read by position, with index 0 carbon, 1 hydrogen and 2 oxygen, so
            // it needs at least three elements. Each value is formatted with round; for example,
            // round "F2" turns 85.1234 into "85.12".
            var carbHydrNumber = result.CarbHydrNumber;
            var carb = carbHydrNumber[0].ToString(round);
            var hydr = carbHydrNumber[1].ToString(round);
            var oxy = carbHydrNumber[2].ToString(round);
                  
            // Rows are added oxygen first, then carbon and hydrogen, which is not the array order.
            table.Add(new R.Cells { T.DhaOxygenRep, oxy });
            table.Add(new R.Cells { T.DhaCarbonRep, carb });
            table.Add(new R.Cells { T.DhaHydrogenRep, hydr });

            // table is already an R.ReportTable, so the cast yields the same instance.
            reportSubSectionAddCalcTableValue.Table = table as R.ReportTable;

            return reportSubSectionAddCalcTableValue;
        }

        /// <summary>
        /// Builds the group composition table with mass, volume and molar percent columns. Each
        /// column reads the last row of one entry of ReportAllPercTables. The six fixed groups come
        /// first, then any additional groups, then not identified and total.
        /// </summary>
        private static R.ReportSubSection GetPercentsTableShort2(ReportObjectDha result)
        {
            var reportSubSectionReportGroupCompositionTableTable = new R.ReportSubSection
            {
                Id = "GrComp",
                Name = "",
                Style = R.TableStyle.NoHorizontalAndVerticalLines,
                SimpleHeaders = new List<string> { "", T.DhaMassPerc, T.DhaVolumePerc, T.DhaMolarPerc },
                Table = new R.ReportTable()
            };

            // Built the same way as in GetOctaneNumberTable. If that method has already run, these
            // are display names. Here the filtered list only supplies a count for the check below.
            var groupNames = result.ReportOctaneNumberTable.Select(g => g.Group).Distinct().ToList();
            groupNames.Add(T.DhaNotIdentified);
            groupNames.Add(T.DhaTotal_Result);

            var groupNamesList = GetUsersGroups(groupNames);
            // Check double if groups such as O, CN, S in list
            groupNamesList = groupNamesList.Distinct().ToList();

            // The three tables map by position to the three value headers: index 0 mass, 1 volume
            // and 2 molar percent. ReportAllPercTables must hold at least three entries, and each
            // must be non-empty for Last().
            var year1Table = result.ReportAllPercTables[0];
            var year2Table = result.ReportAllPercTables[1];
            var year3Table = result.ReportAllPercTables[2];

            // The fixed groups run paraffins, isoparaffins, aromatics, naphtenes, olefins,
            // oxygenates. In the octane table, naphtenes come before aromatics instead.
            reportSubSectionReportGroupCompositionTableTable.Table.Add(new R.Cells {                                        
                                                                                    T.DhaParaffins,
                                                                                    year1Table.Last().OutputParafins, 
                                                                                    year2Table.Last().OutputParafins, 
                                                                                    year3Table.Last().OutputParafins });

            reportSubSectionReportGroupCompositionTableTable.Table.Add(new R.Cells {
                                                                                    T.DhaIsoparaffins,
                                                                                    year1Table.Last().OutputIsoparafins,
                                                                                    year2Table.Last().OutputIsoparafins,
                                                                                    year3Table.Last().OutputIsoparafins });
            
            reportSubSectionReportGroupCompositionTableTable.Table.Add(new R.Cells { 
                                                                                    T.DhaAromatics,
                                                                                    year1Table.Last().OutputAromatic, 
                                                                                    year2Table.Last().OutputAromatic, 
                                                                                    year3Table.Last().OutputAromatic });
            
            reportSubSectionReportGroupCompositionTableTable.Table.Add(new R.Cells {        
                                                                                    T.DhaNaphtenes,
                                                                                    year1Table.Last().OutputNaftenes, 
                                                                                    year2Table.Last().OutputNaftenes, 
                                                                                    year3Table.Last().OutputNaftenes });

            reportSubSectionReportGroupCompositionTableTable.Table.Add(new R.Cells { 
                                                                                    T.DhaOlefins,
                                                                                    year1Table.Last().OutputOlefins, 
                                                                                    year2Table.Last().OutputOlefins, 
                                                                                    year3Table.Last().OutputOlefins });

            reportSubSectionReportGroupCompositionTableTable.Table.Add(new R.Cells {                                         
                                                                                    T.DhaOxygenates,
                                                                                    year1Table.Last().OutputOxygenates, 
                                                                                    year2Table.Last().OutputOxygenates, 
                                                                                    year3Table.Last().OutputOxygenates });

            // Additional rows appear only when the filtered list is non-empty and its count equals
            // the number of OtherGroups in the first table's last row. For example, three names
            // and three OtherGroups give three rows, while two names and three OtherGroups give
            // none. Labels come from OtherGroups' GroupName, not from groupNamesList. The volume
            // and molar tables are indexed at the same positions, so they need at least as many
            // OtherGroups.
            if (groupNamesList.Count > 0 && groupNamesList.Count == year1Table.Last().OtherGroups.Count)
            {
                for (var i = 0; i < groupNamesList.Count; i++)
                {
                    reportSubSectionReportGroupCompositionTableTable.Table.Add(new R.Cells { 
                        year1Table.Last().OtherGroups[i].GroupName,
                        year1Table.Last().OtherGroups[i].OutputValue, 
                        year2Table.Last().OtherGroups[i].OutputValue, 
                        year3Table.Last().OtherGroups[i].OutputValue });
                }
            }

            // Not identified represent by itself lov accuracy
            reportSubSectionReportGroupCompositionTableTable.Table.Add(new R.Cells { 
                                                                                    T.DhaNotIdentified,
                                                                                    year1Table.Last().OutputNotIden, 
                                                                                    year2Table.Last().OutputNotIden, 
                                                                                    year3Table.Last().OutputNotIden });
            
            // The total row closes the table, after not identified.
            reportSubSectionReportGroupCompositionTableTable.Table.Add(new R.Cells { 
                                                                                    T.DhaTotal_Result,
                                                                                    year1Table.Last().OutputTotal, 
                                                                                    year2Table.Last().OutputTotal, 
                                                                                    year3Table.Last().OutputTotal });
             
            return reportSubSectionReportGroupCompositionTableTable;
        }

        /// <summary>
        /// Two header-less rows, research and motor octane number, taken from the last row of
        /// ReportOctaneNumberTable and shown under the octane reference title.
        /// </summary>
        private static R.ReportSubSection GetOctaneNumberTableShort(ReportObjectDha result)
        {
            var reportSubSectionOct = new R.ReportSubSection
            {
                Name = T.CommonReferenceOctaneNumberMotor,
                Style = R.TableStyle.NoHeader,
                Table = new R.ReportTable
                {
                     new R.Cells { T.DhaResearchMethod, result.ReportOctaneNumberTable.Last().OutputResearchMethod },
                     new R.Cells { T.DhaMotorMethod, result.ReportOctaneNumberTable.Last().OutputMotorMethod }
                }
            };

            return reportSubSectionOct;
        }

        /// <summary>
        /// Two header-less rows taken from the last row of ReportOxygenatesTable: oxygenates mass
        /// percent and the oxygen share of the mass.
        /// </summary>
        private static R.ReportSubSection GetOxygenatesTableShort(ReportObjectDha result)
        {
            var reportSubSectionOxy = new R.ReportSubSection 
            { 
                Name = T.DhaOxygenates, 
                Style = R.TableStyle.NoHeader,
                Table = new R.ReportTable 
                 {
                    new R.Cells { T.DhaMassPerc, result.ReportOxygenatesTable.Last().MassPercOutput },
                    new R.Cells { T.DhaOxygenPartMassPerc, result.ReportOxygenatesTable.Last().OxygenMassOutput }
                }
            };

            return reportSubSectionOxy;
        }

        #endregion Tabs

    }
}
