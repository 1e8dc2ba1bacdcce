// Stand-in for FastReport .NET's FastReport.Data: data sources hold the objects the project registers
// and walk their rows; parameters keep their values and expressions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FastReport.Data
{
    [Flags]
    public enum BOConverterFlags
    {
        None = 0,
        AllowFields = 1,
        BrowsableOnly = 2,
    }

    public class DataComponentBase : Base
    {
        public string Alias { get; set; }
        public bool Enabled { get; set; } = true;
        public object Reference { get; set; }
    }

    public class Column : DataComponentBase
    {
        public ColumnCollection Columns { get; } = new ColumnCollection();
        public Type DataType { get; set; }
        public string PropName { get; set; }
    }

    public class ColumnCollection : FRCollectionBase { }
    public class DataSourceCollection : FRCollectionBase { }
    public class TotalCollection : FRCollectionBase { }
    public class ConnectionCollection : FRCollectionBase { }
    public class SystemVariables : FRCollectionBase { }
    public class DataConnectionBase : DataComponentBase { }

    public class DataSourceBase : DataComponentBase
    {
        public ColumnCollection Columns { get; } = new ColumnCollection();
        private List<object> _rows = new List<object>();

        public int CurrentRowNo { get; set; }
        public int RowCount { get { return _rows.Count; } }
        public bool EOF { get { return CurrentRowNo >= _rows.Count; } }
        public object CurrentRow { get { return CurrentRowNo >= 0 && CurrentRowNo < _rows.Count ? _rows[CurrentRowNo] : null; } }
        public IList<object> Rows { get { return _rows; } }
        public Type DataType { get { return Reference != null ? Reference.GetType() : typeof(object); } }

        public virtual void Init()
        {
            var enumerable = Reference as IEnumerable;
            _rows = enumerable != null && !(Reference is string) ? enumerable.Cast<object>().ToList() : new List<object>();
            CurrentRowNo = 0;
        }

        public void First()
        {
            CurrentRowNo = 0;
        }

        public void Next()
        {
            CurrentRowNo++;
        }
    }

    public class ViewDataSource : DataSourceBase { }
    public class BusinessObjectDataSource : DataSourceBase { }
    public class TableDataSource : DataSourceBase { }

    public class ParameterCollection : FRCollectionBase
    {
        public Parameter FindByName(string name)
        {
            return this.OfType<Parameter>().FirstOrDefault(p => p.Name == name);
        }
    }

    public class Parameter : Base
    {
        public Parameter() { }

        public Parameter(string name)
        {
            Name = name;
        }

        public ParameterCollection Parameters { get; } = new ParameterCollection();
        public string Description { get; set; }
        public string Expression { get; set; }
        public Type DataType { get; set; } = typeof(string);
        public object Value { get; set; }
        public void AddChild(Base child)
        {
            child.SetParent(null);
            Parameters.Add(child);
        }

        public string FullName { get { return Parent is Parameter p ? p.FullName + "." + Name : Name; } }
    }

    public class Total : Base
    {
        /// <summary>
        /// Nothing in this stub ever computes Value. FastReport's engine accumulates a total while
        /// the report runs.
        /// </summary>
        public DataBand Evaluator { get; set; }
        public string EvaluateCondition { get; set; }
        public object Value { get; set; }
        public string Expression { get; set; }
    }

    public class Dictionary : Base
    {
        public DataSourceCollection DataSources { get; } = new DataSourceCollection();
        public ParameterCollection Parameters { get; } = new ParameterCollection();
        public TotalCollection Totals { get; } = new TotalCollection();
        public ConnectionCollection Connections { get; } = new ConnectionCollection();
        public SystemVariables SystemVariables { get; } = new SystemVariables();

        public DataSourceBase FindDataComponent(string alias)
        {
            return DataSources.OfType<DataSourceBase>().FirstOrDefault(d => d.Alias == alias || d.Name == alias);
        }
    }
}
