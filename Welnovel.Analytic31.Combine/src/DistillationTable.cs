/*
 * Collects numeric cells keyed by row name and column header, then turns them into a ReportTable
 * for export. Callers fill rows through SetValue or CreateRow, may register per-column defaults
 * and styles through AddColumn, AddColumns or SetFirstColumnStyle, and may append a summed row
 * with AddTotalRow before calling GetReportTable. Column defaults are looked up by header only at
 * output time, so they can be registered before or after the data. AddTotalRow reads only the rows
 * present when it is called.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// 表格类
    /// </summary>
    //ReSharper disable once InconsistentNaming
    public class DistillationTable
    {
        /// <summary>
        /// 第一列名称
        /// </summary>
        private const string _name = "_name";

        /// <summary>
        /// 表名
        /// </summary>
        public string Name;

        /// <summary>
        /// 行列表
        /// </summary>
        public List<DistillationRow> Rows;

        /// <summary>
        /// 需要进行默认值设置的列
        /// </summary>
        private List<DefValuesByHeader> _defColumnValues;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="name">表名</param>
        public DistillationTable(string name = "")
        {
            Name = name;
            Rows = new List<DistillationRow>();
            _defColumnValues = new List<DefValuesByHeader>();
        }

        /// <summary>
        /// 添加多列信息
        /// </summary>
        /// <param name="columns">列</param>
        public void AddColumns(List<DefValuesByHeader> columns)
        {
            columns.ForEach(c =>
                                {
                                    // The first entry registered for a header is kept and later
                                    // entries with the same header are ignored, so a second
                                    // SetFirstColumnStyle call does not change the style.
                                    if (!_defColumnValues.Any(d => d.Header == c.Header))
                                    {
                                        _defColumnValues.Add(c);
                                    }
                                });
        }

        /// <summary>
        /// 添加一列
        /// </summary>
        /// <param name="column">列</param>
        public void AddColumn(DefValuesByHeader column)
        {
            if (!_defColumnValues.Any(d => d.Header == column.Header))
            {
                _defColumnValues.Add(column);
            }
        }

        /// <summary>
        /// 创建行
        /// </summary>
        /// <param name="name">行名称</param>
        /// <param name="createIfExist">若存在，是否新建单元格</param>
        /// <param name="nameView">行名称显示值</param>
        /// <returns></returns>
        public DistillationRow CreateRow(string name, string nameView = "", bool createIfExist = false)
        {
            // Without createIfExist, the first row with this name is reused and its NameView is
            // left unchanged. With it, a new row is always appended, though later lookups by name
            // still find the first one.
            if (!createIfExist)
            {
                var ret = Rows.FirstOrDefault(r => r.Name == name);
                if (ret != null)
                {
                    return ret;
                }
            }
            var row = new DistillationRow(name) { NameView = nameView };
            Rows.Add(row);
            return row;
        }

        /// <summary>
        /// 设置第一列的样式
        /// </summary>
        /// <param name="style"></param>
        public DistillationTable SetFirstColumnStyle(CellStyle style)
        {
            AddColumn(new DefValuesByHeader(_name, 0.0, "", style));
            return this;
        }

        /// <summary>
        /// 将所有项求和后填入新行
        /// </summary>
        /// <param name="name">合计的行名</param>
        /// <param name="headers">需要求和的字段</param>
        public void AddTotalRow(string name, List<string> headers)
        {
            // If a row that is not yet a total already has this name, that row is reused, its own
            // values count in the sums, and it is then flagged as total.
            var row = CreateRow(name);
            headers.ForEach(h =>
            {
                // GetSum runs over all rows not marked as total, with a missing cell counted as 0;
                // a total row already present is left out of the sum.
                row.SetValue(h, GetSum(h));
            });
            row.IsTotal = true;
        }

        /// <summary>
        /// 设置某个单元格的值
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="header">表头</param>
        /// <param name="value">值</param>
        /// <param name="createIfExist">若已创建是否新建</param>
        public void SetValue(string name, string header, double value, bool createIfExist = false)
        {
            var row = CreateRow(name);
            // A row counts as already holding the header when GetValue does not return the NaN
            // fallback. Since CreateRow always returns the first row of that name, each repeated
            // call for the same name and header appends another row, and that row gets no
            // NameView.
            if (createIfExist)
            {
                if (!double.IsNaN(row.GetValue(header, double.NaN)))
                {
                    row = new DistillationRow(name);
                    Rows.Add(row);
                }
            }
            row.SetValue(header, value);
        }

        /// <summary>
        /// 生成表格
        /// </summary>
        /// <param name="round">圆整规则</param>
        /// <param name="columnOrder">列排序</param>
        /// <param name="firstColumnStyle"></param>
        /// <returns></returns>
        public ReportTable GetReportTable(string round, List<string> columnOrder = null, CellStyle firstColumnStyle = 0)
        {
            var ret = new ReportTable();
            foreach (var row in Rows)
            {
                // Total rows get bold; other rows get the style registered for the first column,
                // or 0 if none. firstColumnStyle is ORed in as flags.
                var style = row.IsTotal ? CellStyle.Bold : GetDefStyle(_name);
                if (firstColumnStyle != 0)
                {
                    style = style | firstColumnStyle;
                }
                var cell = new Cell(row.Name, style, "R");
                if (!string.IsNullOrEmpty(row.NameView))
                {
                    cell.ValueString = row.NameView;
                }
                Cells cs = new Cells { cell };
                // columnOrder is replaced on the first row, so every row uses the headers gathered
                // once from all rows.
                if (columnOrder == null || columnOrder.Count() < 1)
                {
                    columnOrder = GetHeaders();
                }
                foreach (var h in columnOrder)
                {
                    var c = row.GetCell(h);
                    // A warned cell takes the warn style over bold and over the column style.
                    var stl = c?.IsWarn == true ? CellStyle.Warn : row.IsTotal ? CellStyle.Bold : GetDefStyle(h);

                    if (c == null)
                    {
                        // A missing cell shows the registered column default, or NaN when none is
                        // registered. A default with a non-empty ValueString gives 0 here, since
                        // only its Value is read.
                        cs.Add(new Cell(GetDefValue(h, double.NaN), stl, round));
                    }

                    else if (c.IsUnknown)
                    {
                        // An unknown marker wins over both ValueString and Value, and it is passed
                        // with "R" instead of the rounding rule.
                        cs.Add(new Cell(c.UnknownValue, stl, "R"));
                    }

                    else if (!string.IsNullOrEmpty(c.ValueString))
                    {
                        cs.Add(new Cell(c.ValueString, stl, "R"));
                    }

                    else
                    {
                        cs.Add(new Cell(c.Value, stl, round));
                    }
                }
                ret.Add(new Cells(cs.ToArray()));
            }
            return ret;
        }

        /// <summary>
        /// 获取表头列表
        /// </summary>
        /// <returns></returns>
        private List<string> GetHeaders()
        {
            // Headers appear in first-seen order across rows, then the stable OrderBy moves those
            // containing "#" to the front. Rows with headers C1,#1 and #2,C2 give #1,#2,C1,C2.
            return Rows.SelectMany(r => r.Headers, (r, rh) => rh).Distinct().OrderBy(h => h.Contains("#") ? 0 : 1).ToList();
        }

        /// <summary>
        /// 获取某一列的默认值
        /// </summary>
        /// <param name="header">表头</param>
        /// <param name="defValue">若找不到的默认值</param>
        /// <returns></returns>
        private double GetDefValue(string header, double defValue = double.NaN)
        {
            var ret = _defColumnValues.FirstOrDefault(c => c.Header == header);
            if (ret != null)
            {
                return ret.Value;
            }
            return defValue;
        }

        /// <summary>
        /// 获取某一列的默认样式
        /// </summary>
        /// <param name="header">表头</param>
        /// <param name="defStyle">若找不到的默认值</param>
        /// <returns></returns>
        private CellStyle GetDefStyle(string header, CellStyle defStyle = 0)
        {
            var ret = _defColumnValues.FirstOrDefault(c => c.Header == header);
            if (ret != null)
            {
                return ret.Style;
            }
            return defStyle;
        }

        /// <summary>
        /// 计算某一列的和
        /// </summary>
        /// <param name="header">表头</param>
        /// <returns></returns>
        private double GetSum(string header)
        {
            // Sums over every row except total rows already present.
            return Rows.Where(r => !r.IsTotal).Sum(r => r.GetValue(header, 0));
        }
    }
}
