/*
 * Keeps named cells in a dictionary and works in two phases. While IsCellFilling is true, cells
 * may be added in any order, references to names not yet added get placeholder DebtCells, and
 * later adds overwrite earlier entries. FinishFill swaps placeholders in formula references for
 * the real cells and ends filling; after that, a duplicate or missing name throws. CheckCircular,
 * Calculate, ResetCache and ReplaceCell then work on the finished graph.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Welnovel.Analytic31.Combine.SolverMn.ExcellEmu
{
    public class ExcellSheet
    {
        /// <summary>
        /// The add methods store keys in lower case, while Cell and CellValue look names up as
        /// given, so reference names must already be lower case to match.
        /// </summary>
        public Dictionary<string, Cell> _dic = new Dictionary<string, Cell>();
        public bool IsCellFilling = true;

        private void CheckName(string name)
        {
            // During filling, a repeated name is allowed and the new cell replaces the old entry,
            // which is how a placeholder gets its real cell.
            if (_dic.ContainsKey(name) && !IsCellFilling)
                throw new Exception(string.Format("Ключ уже есть {0}", name));
        }

        public CellValue AddCellValue(string name, double value)
        {
            name = name.ToLowerInvariant();
            CheckName(name);
            return (_dic[name] = new CellValue(name, value)) as CellValue;
        }

        /// <summary>
        /// Set only when a lookup fails after filling has ended, just before the exception.
        /// </summary>
        public string MissingCellName { get; private set; }
        public Cell Cell(string name)
        {
            Cell cell = null;
            if (!_dic.TryGetValue(name, out cell))
            {
                if (IsCellFilling)
                {
                    // The placeholder is stored under the name, so later formulas referencing that
                    // name share it and FinishFill can detect it if the name is never added.
                    cell = new DebtCell(name);
                    return _dic[name] = cell;
                }
                else
                {
                    MissingCellName = name;
                    throw new Exception(string.Format("Отсутсвует ячейка {0}", name));
                }
            }

            return cell;
        }

        public CellValue CellValue(string name)
        {
            return _dic[name] as CellValue;
        }

        public CellFormula AddCellFormula(string name, string[] cellNames, Func<Cell[], double> func)
        {
            // The dictionary key and the CellFormula's own name are both lower-cased, and the
            // name is what ReplaceCell compares against.
            var nameS = name.ToLowerInvariant();
            // References are resolved when the formula is added, so a name added later stays a
            // placeholder in this array until FinishFill.
            var cell = new CellFormula(nameS, func)
            {
                ReferencedCells = cellNames.Select(a => Cell(a)).ToArray()
            };
            CheckName(nameS);
            _dic[nameS] = cell as Cell;
            return cell;
        }

        public void FinishFill()
        {
            foreach (var item in _dic)
            { 
                // A placeholder still in the dictionary means a name was referenced but never
                // added, and filling fails.
                if (item.Value is DebtCell)
                    throw new Exception(string.Format("Ячейка не создана {0}", item.Key));
                else
                {
                    if (item.Value is CellFormula cellFormula)
                    {
                        for (int q = 0; q < cellFormula.ReferencedCells.Length; q++)
                        {
                            var refCell = cellFormula.ReferencedCells[q];
                            // Cell now returns the real cell stored under that name, since adding
                            // it overwrote the placeholder.
                            if (refCell is DebtCell)
                                cellFormula.ReferencedCells[q] = Cell(refCell.Name);
                        }
                    }
                }
            }
            IsCellFilling = false;
        }

        public string CheckCircular()
        {
            foreach (var value in _dic)
            {
                var result = CheckCircular(value.Key);
                if (!string.IsNullOrEmpty(result))
                    return result;
            }

            return null;
        }

        /// <summary>
        /// Returns the path of the first cycle found from this cell, joined with "|", or null if
        /// there is none. Example: a referencing b and b referencing a gives "a|b|Circular 'a'|".
        /// </summary>
        public string CheckCircular(string name)
        {
            var cell = Cell(name);
            List<string> list = new List<string>();
            StringBuilder stingBuilder = new StringBuilder();
            if (CheckCircularInternal(cell, list))
            {
                foreach (var s in list)
                {
                    stingBuilder.Append(s);
                    stingBuilder.Append("|");
                }

                return stingBuilder.ToString();
            }

            return null;
        }

        /// <summary>
        /// Depth-first walk where list holds the current path. Value cells end a branch without
        /// being added, and a name is removed again when its branch finishes without a cycle.
        /// </summary>
        private bool CheckCircularInternal(Cell cell, List<string> list)
        {
            if (list.Contains(cell.Name))
            {
                list.Add(string.Format("Circular '{0}'", cell.Name));
                return true;
            }

            var formula = cell as CellFormula;
            if (formula == null)
                return false;

            list.Add(cell.Name);
            foreach (var refCell in formula.ReferencedCells)
            {
                if (CheckCircularInternal(refCell, list))
                    return true;
            }

            list.Remove(cell.Name);
            return false;
        }

        /// <summary>
        /// Evaluates every formula in dictionary order and fills its cache. The first exception,
        /// such as one from a placeholder or from a delegate, stops the loop and returns false;
        /// formulas evaluated before it keep their cached values.
        /// </summary>
        public bool Calculate()
        {
            foreach (var value in _dic)
            {
                if (value.Value is CellFormula formula)
                {
                    try
                    {
                        formula.Value();
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Empties the sheet and puts it back into filling mode.
        /// </summary>
        public void Clear()
        {
            this._dic.Clear();
            IsCellFilling = true;
        }

        public void ResetCache()
        {
            foreach (var value in _dic)
            {
                if (value.Value is CellFormula formula)
                {
                    formula.ResetCache();
                }
            }
        }


        /// <summary>
        /// Puts cell in place of the same-named entry in the dictionary and in every formula
        /// reference that matches by name. The caches of those formulas are reset, and so is cell's
        /// own cache if it is a formula.
        /// </summary>
        public void ReplaceCell(Cell cell)
        {
            foreach (var value in _dic)
            {
                if (value.Value is CellFormula formula)
                { 
                    var refCells = formula.ReferencedCells;
                    for (int i = 0; i < refCells.Length; i++)
                    {
                        if (refCells[i].Name == cell.Name)
                        {
                            refCells[i] = cell;
                            formula.ResetCache();
                        }
                    }                       
                }
            }
            (cell as CellFormula)?.ResetCache();
            _dic[cell.Name] = cell;
        }

        /// <summary>
        /// Freezes a cell at its current computed value by replacing it with a CellValue, so
        /// formulas that reference it stop recomputing from its inputs. Value throws if the cell is
        /// a placeholder.
        /// </summary>
        public void ReplaceWithCellValue(string cellName)
        {
            var cell = Cell(cellName);
            var cellValue = new CellValue(cellName, cell.Value());
            ReplaceCell(cellValue);
        }
    }
}
