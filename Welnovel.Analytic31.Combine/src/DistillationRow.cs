using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// 行类
    /// </summary>
    //ReSharper disable once InconsistentNaming
    public class DistillationRow
    {
        /// <summary>
        /// 用于排序的数据类型
        /// </summary>
        //ReSharper disable once InconsistentNaming
        public SortCTFData CTFData;

        /// <summary>
        /// 是否是合计/总和项
        /// </summary>
        public bool IsTotal;

        /// <summary>
        /// 行名称
        /// </summary>
        public string Name;

        /// <summary>
        /// 行名称显示值
        /// </summary>
        public string NameView;

        /// <summary>
        /// 单元格列表
        /// </summary>
        private List<DistillationCell> _cells;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="name">行名称</param>
        /// <param name="nameView">行名称显示值</param>
        public DistillationRow(string name, string nameView = "")
        {
            Name = name;
            NameView = nameView;
            IsTotal = false;
            _cells = new List<DistillationCell>();
        }

        /// <summary>
        /// 求当前行的平均值
        /// </summary>
        /// <param name="count">平均的列数</param>
        /// <returns></returns>
        public double Average(int count)
        {
            // Only cells whose header contains "#" are summed; for example, cells 2 and 4 with
            // count 3 give 2. A count of 0 gives Infinity or NaN rather than throwing.
            return (_cells.Where(c => c.Header.Contains("#"))?.Sum(c => c.Value) ?? 0) / count;
        }

        /// <summary>
        /// 返回当前行的表头列表（排重
        /// </summary>
        public List<string> Headers => _cells.Select(c => c.Header).Distinct().ToList();

        /// <summary>
        /// 获取某个单元格
        /// </summary>
        /// <param name="header"></param>
        /// <returns></returns>
        public DistillationCell GetCell(string header)
        {
            return _cells.FirstOrDefault(c => c.Header == header);
        }

        /// <summary>
        /// 获取单元格的数值
        /// </summary>
        /// <param name="header">表头</param>
        /// <param name="defValue">若找不到，返回的默认值</param>
        /// <returns></returns>
        public double GetValue(string header, double defValue)
        {
            var cell = GetCell(header);
            if (cell != null)
            {
                return cell.Value;
            }
            return defValue;
        }

        /// <summary>
        /// 设置某个单元格
        /// </summary>
        /// <param name="header">表头</param>
        /// <param name="value">值</param>
        public void SetValue(string header, double value)
        {
            var cell = GetCell(header);
            if (cell == null)
            {
                // A new cell keeps its default empty string and unknown marker, so only the number
                // is set.
                _cells.Add(new DistillationCell(header) { Value = value });
            }
            else
            {
                cell.Value = value;
            }
        }

        /// <summary>
        /// 设置某列报警
        /// </summary>
        /// <param name="headers">需要设置报警的列表</param>
        public void SetWarn(List<string> headers)
        {
            headers.ForEach(h =>
                                {
                                    var cell = GetCell(h);
                                    // Headers with no cell in this row are skipped; no cell is
                                    // created.
                                    if (cell == null) return;
                                    cell.Warn();
                                });
        }

        /// <summary>
        /// 设置未知值的列
        /// </summary>
        /// <param name="value"></param>
        /// <param name="headers">需要设置未知的列表</param>
        public void SetUnknown(string value, List<string> headers)
        {
            headers.ForEach(h =>
            {
                var cell = GetCell(h);
                // Only existing cells are marked; the stored number stays as it is.
                if (cell == null) return;
                cell.Unknown(value);
            });
        }
    }
}
