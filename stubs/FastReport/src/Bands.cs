// Stand-in for FastReport .NET's bands and pages (only the members the project calls).
using System.Linq;
using FastReport.Data;
using FastReport.Utils;

namespace FastReport
{
    public class Sort
    {
        public Sort() { }
        public Sort(string expression, bool descending = false) { Expression = expression; Descending = descending; }
        public string Expression { get; set; }
        public bool Descending { get; set; }
    }

    public class SortCollection : System.Collections.ObjectModel.Collection<Sort> { }

    public class BandBase : BreakableComponent, IParent
    {
        public bool StartNewPage { get; set; }
        public bool FirstRowStartsNewPage { get; set; }
        public ReportComponentCollection Objects
        {
            get
            {
                var objects = new ReportComponentCollection(this);
                objects.Sync(ChildObjects.OfType<ReportComponentBase>().Where(o => !(o is BandBase)));
                return objects;
            }
        }
        public ChildBand Child { get { return ChildObjects.OfType<ChildBand>().FirstOrDefault(); } }

        public override void Serialize(FRWriter writer)
        {
            base.Serialize(writer);
            if (StartNewPage) writer.WriteBool("StartNewPage", true);
            if (FirstRowStartsNewPage) writer.WriteBool("FirstRowStartsNewPage", true);
        }

        public override void Deserialize(FRReader reader)
        {
            base.Deserialize(reader);
            StartNewPage = reader.ReadBool("StartNewPage");
            FirstRowStartsNewPage = reader.ReadBool("FirstRowStartsNewPage");
        }

        public override void Assign(Base source)
        {
            base.Assign(source);
            if (source is BandBase b) { StartNewPage = b.StartNewPage; FirstRowStartsNewPage = b.FirstRowStartsNewPage; }
        }
    }

    public class ChildBand : BandBase { }
    public class DataHeaderBand : BandBase { }
    public class DataFooterBand : BandBase { }
    public class GroupFooterBand : BandBase { }
    public class PageHeaderBand : BandBase { }
    public class PageFooterBand : BandBase { }
    public class ReportTitleBand : BandBase { }
    public class ReportSummaryBand : BandBase { }
    public class ColumnHeaderBand : BandBase { }
    public class ColumnFooterBand : BandBase { }
    public class OverlayBand : BandBase { }

    public class DataBand : BandBase
    {
        private DataSourceBase _dataSource;

        public DataSourceBase DataSource
        {
            get
            {
                if (_dataSource == null && Report != null && !string.IsNullOrEmpty(GetProp("DataSource")))
                    _dataSource = Report.GetDataSource(GetProp("DataSource"));
                return _dataSource;
            }
            set
            {
                _dataSource = value;
                SetProp("DataSource", value != null ? value.Alias : null);
            }
        }

        public string Filter
        {
            get { return GetProp("Filter") ?? ""; }
            set { SetProp("Filter", value); }
        }

        public DataHeaderBand Header { get { return ChildObjects.OfType<DataHeaderBand>().FirstOrDefault(); } }
        public DataFooterBand Footer { get { return ChildObjects.OfType<DataFooterBand>().FirstOrDefault(); } }
        public float Indent { get; set; } = 37.8f;
        public DataBandColumns Columns { get; } = new DataBandColumns();
        public SortCollection Sort { get; } = new SortCollection();
        public BandCollection Bands
        {
            get
            {
                var bands = new BandCollection(this);
                bands.Sync(ChildObjects.OfType<DataBand>());
                return bands;
            }
        }
    }

    public class GroupHeaderBand : BandBase
    {
        public string Condition
        {
            get { return GetProp("Condition") ?? ""; }
            set { SetProp("Condition", value); }
        }

        public DataHeaderBand Header { get { return ChildObjects.OfType<DataHeaderBand>().FirstOrDefault(); } }
        public DataFooterBand Footer { get { return ChildObjects.OfType<DataFooterBand>().FirstOrDefault(); } }
        public DataBand Data { get { return ChildObjects.OfType<DataBand>().FirstOrDefault(); } }
        public GroupHeaderBand NestedGroup { get { return ChildObjects.OfType<GroupHeaderBand>().FirstOrDefault(); } }
        public GroupFooterBand GroupFooter { get { return ChildObjects.OfType<GroupFooterBand>().FirstOrDefault(); } }
    }

    public class PageBase : ComponentBase, IParent { }

    public class DataBandColumns
    {
        public int Count { get; set; } = 1;
        public float Width { get; set; }
    }

    public class ReportPage : PageBase
    {
        public SubreportObject Subreport { get; set; }
        public bool BackPage { get; set; }
        public bool Landscape
        {
            get { return GetProp("Landscape") == "true"; }
            // Here it only stores the flag, whereas FastReport's setter also swaps the paper width
            // and height.
            set { SetProp("Landscape", value ? "true" : null); }
        }

        public BandCollection Bands
        {
            get
            {
                var bands = new BandCollection(this);
                bands.Sync(ChildObjects.OfType<BandBase>());
                return bands;
            }
        }

        public ReportTitleBand ReportTitle { get { return ChildObjects.OfType<ReportTitleBand>().FirstOrDefault(); } }
        public PageHeaderBand PageHeader { get { return ChildObjects.OfType<PageHeaderBand>().FirstOrDefault(); } }
        public PageFooterBand PageFooter { get { return ChildObjects.OfType<PageFooterBand>().FirstOrDefault(); } }
        public ReportSummaryBand ReportSummary { get { return ChildObjects.OfType<ReportSummaryBand>().FirstOrDefault(); } }
    }

    public class SubreportObject : ReportComponentBase
    {
        private ReportPage _reportPage;

        public ReportPage ReportPage
        {
            get
            {
                if (_reportPage == null && Report != null && !string.IsNullOrEmpty(GetProp("ReportPage")))
                    _reportPage = Report.Pages.OfType<ReportPage>().FirstOrDefault(p => p.Name == GetProp("ReportPage"));
                return _reportPage;
            }
            set
            {
                _reportPage = value;
                SetProp("ReportPage", value != null ? value.Name : null);
            }
        }
    }
}
