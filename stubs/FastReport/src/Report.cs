// Stand-in for FastReport .NET's Report: it keeps the template (.frx, read into the object tree) and the
// data registered in it. Prepare collects that data page by page; Show/Print/Design open no window;
// the exports (FastReport.Export.*) write a file holding the prepared data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FastReport.Data;
using FastReport.Design;
using FastReport.Export;
using FastReport.Utils;

namespace FastReport
{
    public class PrintSettings
    {
        public bool ShowDialog { get; set; } = true;
        public string Printer { get; set; }
        public short Copies { get; set; } = 1;
    }

    public class ReportInfo
    {
        public string Name { get; set; }
        public string Author { get; set; }
        public string Description { get; set; }
    }

    public class PreviewControl : UserControl { }

    public enum ReportOperation
    {
        None,
        Running,
        Printing,
        Exporting,
    }

    public class Report : Base, IDisposable, IParent
    {
        private readonly PageCollection _pages;

        public Report()
        {
            _pages = new PageCollection(this);
            Dictionary = new Dictionary();
        }

        public bool AutoFillDataSet { get; set; } = true;
        public ReportOperation Operation { get; private set; }

        public bool CanContain(Base child) { return child is PageBase; }
        public void GetChildObjects(ObjectCollection list) { foreach (Base child in ChildObjects) list.Add(child); }
        public void AddChild(Base child) { child.SetParent(this); }
        public void RemoveChild(Base child) { if (child.Parent == this) child.SetParent(null); }

        public string FileName { get; set; }
        public string ScriptText { get; set; } = "";
        public string[] ReferencedAssemblies { get; set; } = { "System.dll", "System.Drawing.dll", "System.Windows.Forms.dll", "System.Data.dll", "System.Xml.dll" };
        public Dictionary Dictionary { get; set; }
        public ParameterCollection Parameters { get { return Dictionary.Parameters; } }
        public PageCollection Pages
        {
            get
            {
                _pages.Sync(ChildObjects.OfType<PageBase>().Cast<Base>());
                return _pages;
            }
        }
        public PrintSettings PrintSettings { get; } = new PrintSettings();
        public ReportInfo ReportInfo { get; } = new ReportInfo();
        public PreviewControl Preview { get; set; }
        public Designer Designer { get; set; }
        public bool IsPrepared { get; private set; }

        /// <summary>Text of the prepared report: its name, parameters and the rows of every data source.</summary>
        public string PreparedText { get; private set; }

        #region Template

        public void Load(Stream stream)
        {
            var doc = new Utils.XmlDocument();
            doc.Load(stream);
            Load(doc.Root);
        }

        public void Load(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
                Load(stream);
            FileName = fileName;
        }

        public void LoadFromString(string text)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(text)))
                Load(stream);
        }

        private void Load(XmlItem root)
        {
            foreach (Base child in ChildObjects.OfType<Base>().ToList())
                child.SetParent(null);
            Dictionary = new Dictionary();
            OtherItems.Clear();
            IsPrepared = false;
            Read(root);
            ScriptText = root.Items.FirstOrDefault(i => i.Name == "ScriptText")?.Value ?? ScriptText;
            ReportInfo.Name = root.GetProp("ReportInfo.Name");
            var dictionary = root.Items.FirstOrDefault(i => i.Name == "Dictionary");
            if (dictionary == null) return;
            foreach (var item in dictionary.Items)
            {
                // Nested parameters and each parameter's DataType are not read here, unlike
                // FastReport, which restores both from the .frx.
                if (item.Name == "Parameter")
                    Parameters.Add(new Parameter(item.GetProp("Name")) { Expression = item.GetProp("Expression") });
                else if (item.Name == "Total")
                    Dictionary.Totals.Add(new Total { Name = item.GetProp("Name"), Expression = item.GetProp("Expression"), EvaluateCondition = item.GetProp("EvaluateCondition") });
                else if (item.Name.EndsWith("DataSource"))
                    Dictionary.DataSources.Add(new BusinessObjectDataSource
                    {
                        Name = item.GetProp("Name"),
                        Alias = string.IsNullOrEmpty(item.GetProp("Alias")) ? item.GetProp("ReferenceName") : item.GetProp("Alias"),
                        Enabled = item.GetProp("Enabled") != "false",
                    });
            }
            foreach (var total in Dictionary.Totals.OfType<Total>())
            {
                var evaluator = dictionary.Items.First(i => i.Name == "Total" && i.GetProp("Name") == total.Name).GetProp("Evaluator");
                total.Evaluator = AllObjects.OfType<DataBand>().FirstOrDefault(b => b.Name == evaluator);
            }
        }

        /// <summary>The script and the dictionary are written back as they now stand.</summary>
        internal override void BeforeWrite()
        {
            var script = OtherItems.FirstOrDefault(i => i.Name == "ScriptText");
            if (script == null)
            {
                script = new XmlItem { Name = "ScriptText" };
                OtherItems.Insert(0, script);
            }
            script.Value = ScriptText;
            var dictionary = OtherItems.FirstOrDefault(i => i.Name == "Dictionary");
            if (dictionary == null)
            {
                dictionary = new XmlItem { Name = "Dictionary" };
                OtherItems.Insert(1, dictionary);
            }
            dictionary.Items.Clear();
            foreach (var source in Dictionary.DataSources.OfType<DataSourceBase>())
            {
                var item = dictionary.Add();
                item.Name = "BusinessObjectDataSource";
                item.SetProp("Name", source.Name);
                item.SetProp("ReferenceName", source.Alias);
                if (!source.Enabled) item.SetProp("Enabled", "false");
            }
            foreach (var total in Dictionary.Totals.OfType<Total>())
            {
                var item = dictionary.Add();
                item.Name = "Total";
                item.SetProp("Name", total.Name);
                if (total.Expression != null) item.SetProp("Expression", total.Expression);
                if (total.EvaluateCondition != null) item.SetProp("EvaluateCondition", total.EvaluateCondition);
                if (total.Evaluator != null) item.SetProp("Evaluator", total.Evaluator.Name);
            }
            foreach (var parameter in Parameters.OfType<Parameter>())
            {
                var item = dictionary.Add();
                item.Name = "Parameter";
                item.SetProp("Name", parameter.Name);
                if (parameter.Expression != null) item.SetProp("Expression", parameter.Expression);
            }
        }

        public void Save(Stream stream)
        {
            var doc = new Utils.XmlDocument();
            Write(doc.Root);
            doc.Save(stream);
        }

        public void Save(string fileName)
        {
            using (var stream = File.Create(fileName))
                Save(stream);
            FileName = fileName;
        }

        public string SaveToString()
        {
            using (var stream = new MemoryStream())
            {
                Save(stream);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        #endregion

        #region Data

        /// <summary>
        /// flags and maxNestingLevel are ignored and no columns are built. FastReport builds the
        /// columns from the object's properties, down to maxNestingLevel.
        /// </summary>
        public void RegisterData(IEnumerable data, string name, BOConverterFlags flags, int maxNestingLevel)
        {
            var source = Dictionary.FindDataComponent(name);
            if (source == null)
            {
                source = new BusinessObjectDataSource { Name = name, Alias = name };
                Dictionary.DataSources.Add(source);
            }
            source.Reference = data;
            source.Enabled = true;
            source.Init();
        }

        public void RegisterData(IEnumerable data, string name)
        {
            RegisterData(data, name, BOConverterFlags.AllowFields, 1);
        }

        public void RegisterData(System.Data.DataSet data, string name)
        {
            foreach (System.Data.DataTable table in data.Tables)
                RegisterData(table.Rows, table.TableName);
        }

        public DataSourceBase GetDataSource(string alias)
        {
            return Dictionary.FindDataComponent(alias);
        }

        public void SetParameterValue(string complexName, object value)
        {
            var parameter = FindParameter(complexName);
            if (parameter == null)
            {
                parameter = new Parameter(complexName);
                Parameters.Add(parameter);
            }
            parameter.Value = value;
        }

        public object GetParameterValue(string complexName)
        {
            return FindParameter(complexName)?.Value;
        }

        private Parameter FindParameter(string complexName)
        {
            ParameterCollection parameters = Parameters;
            Parameter parameter = null;
            foreach (var name in complexName.Split('.'))
            {
                parameter = parameters.FindByName(name);
                if (parameter == null) return null;
                parameters = parameter.Parameters;
            }
            return parameter;
        }

        /// <summary>
        /// Plain evaluation: a parameter name gives its value, "[Source.Member]" or "Source.Member" the member
        /// of the data source's current row; anything else is returned as it stands.
        /// </summary>
        public object Calc(string expression)
        {
            if (string.IsNullOrEmpty(expression)) return null;
            var text = expression.Trim().TrimStart('[').TrimEnd(']');
            var parameter = FindParameter(text);
            if (parameter != null) return parameter.Value;
            var parts = text.Split('.');
            var source = GetDataSource(parts[0]);
            if (source == null) return expression;
            object value = source.CurrentRow;
            foreach (var member in parts.Skip(1))
            {
                if (value == null) break;
                var property = value.GetType().GetProperty(member);
                value = property != null ? property.GetValue(value, null) : null;
            }
            return value;
        }

        #endregion

        #region Run

        /// <summary>
        /// The script is never compiled or run, no bands are rendered, and this always returns
        /// true. FastReport's Prepare compiles ScriptText and can return false.
        /// </summary>
        public bool Prepare()
        {
            Operation = ReportOperation.Running;
            var text = new StringBuilder();
            text.AppendLine(string.IsNullOrEmpty(ReportInfo.Name) ? (Path.GetFileNameWithoutExtension(FileName) ?? Name) : ReportInfo.Name);
            foreach (var parameter in Parameters.OfType<Parameter>().Where(p => p.Value != null))
                text.AppendLine(parameter.Name + ": " + parameter.Value);
            foreach (var source in Dictionary.DataSources.OfType<DataSourceBase>().Where(d => d.Enabled))
            {
                source.Init();
                text.AppendLine("[" + source.Alias + "]");
                foreach (var row in source.Rows)
                    text.AppendLine(RowText(row));
            }
            foreach (var textObject in AllObjects.OfType<TextObject>().Where(t => t.Visible && !string.IsNullOrEmpty(t.Text)))
                text.AppendLine(textObject.Text);
            PreparedText = text.ToString();
            IsPrepared = true;
            Operation = ReportOperation.None;
            return true;
        }

        private static string RowText(object row)
        {
            if (row == null) return "";
            if (row is System.Data.DataRow dataRow) return string.Join("\t", dataRow.ItemArray);
            var type = row.GetType();
            if (type.IsPrimitive || row is string || row is decimal || row is DateTime) return row.ToString();
            var values = new List<string>();
            foreach (var property in type.GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && (p.PropertyType.IsPrimitive || p.PropertyType == typeof(string) || p.PropertyType == typeof(DateTime) || p.PropertyType.IsEnum)))
            {
                object value;
                try { value = property.GetValue(row, null); }
                catch (Exception) { continue; }
                values.Add(property.Name + "=" + value);
            }
            return string.Join("\t", values);
        }

        /// <summary>The preview window of the real renderer; here the report is prepared and nothing is shown.</summary>
        public void Show(bool modal = true)
        {
            if (!IsPrepared) Prepare();
        }

        /// <summary>
        /// Only prepares, and PrintSettings is ignored. FastReport's Print sends the pages to a
        /// printer and can show a print dialog first.
        /// </summary>
        public void Print()
        {
            if (!IsPrepared) Prepare();
        }

        /// <summary>The designer of the real renderer; here nothing opens and the template stays as it is.</summary>
        public bool Design(bool modal = true)
        {
            return false;
        }

        public void Export(ExportBase export, Stream stream)
        {
            if (!IsPrepared) Prepare();
            export.Export(this, stream);
        }

        public void Export(ExportBase export, string fileName)
        {
            using (var stream = File.Create(fileName))
                Export(export, stream);
        }

        #endregion
    }
}
