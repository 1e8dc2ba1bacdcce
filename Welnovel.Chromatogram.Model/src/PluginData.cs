using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>Данные, передаваемые процессам обработки: пакет хроматограмм, очередь процессов, шаблоны и таблицы отчёта</summary>
    public class PluginData
    {
        private readonly ObservableCollection<ReportTemplate> _reportTemplates = new ObservableCollection<ReportTemplate>();

        /// <summary>The list of processing plugins that failed to load, one a line, in the program folder (read by Analytic31View).</summary>
        public static string FailedPluginsFile
        {
            get { return System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "FailedPlugins.txt"); }
        }

        /// <summary>Обрабатываемый пакет хроматограмм</summary>
        public ChromatogramPackage Package { get; set; } = new ChromatogramPackage();

        /// <summary>Очередь процессов обработки</summary>
        public IList<Process> Processes { get; set; } = new Processes();

        /// <summary>Процесс, выбранный пользователем</summary>
        public Process SelectedProcess { get; set; }

        /// <summary>Шаблоны отчётов, добавленные процессами</summary>
        public ObservableCollection<ReportTemplate> ReportTemplates { get { return _reportTemplates; } }

        /// <summary>Папка пользовательских шаблонов отчётов</summary>
        public string ReportTemplatesPath { get; set; }

        /// <summary>Объекты для отчётов по имени таблицы</summary>
        public ObjectTables ObjectTables { get; } = new ObjectTables();

        /// <summary>Матричные таблицы для отчётов по имени</summary>
        public IDictionary<string, MatrixTable> MatrixTables { get; } = new Dictionary<string, MatrixTable>();

        /// <summary>Сведения, которыми обмениваются процессы и программа во время расчёта</summary>
        public IDictionary<string, object> CalculationInfo { get; } = new Dictionary<string, object>();

        /// <summary>Программа, запустившая обработку</summary>
        public Program Program { get; set; }

        /// <summary>Данные масс-спектрометра (IMSData)</summary>
        public object MSDData { get; set; }

        /// <summary>Настройки проекта программы</summary>
        public object ProjectSettings { get; set; }

        /// <summary>Поля паспорта</summary>
        public object PassportFields { get; set; }

        /// <summary>Последняя хроматограмма группы (null: запуск не из группы)</summary>
        public bool? IsLastInGroup { get; set; }

        /// <summary>Программа связана с панелью управления прибором</summary>
        public bool IsConnectedToPanel { get; set; }

        /// <summary>Поверхностная копия: коллекции и пакет общие с оригиналом</summary>
        public new PluginData MemberwiseClone()
        {
            return (PluginData)base.MemberwiseClone();
        }
    }

    /// <summary>Объекты отчёта по имени; отсутствующее имя даёт null</summary>
    public class ObjectTables : Dictionary<string, object>
    {
        public new object this[string key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }
    }

    /// <summary>Матричная таблица отчёта</summary>
    public class MatrixTable
    {
        /// <summary>Ячейки таблицы</summary>
        public List<object> Cells { get; } = new List<object>();
    }

    /// <summary>Шаблон отчёта, который процесс предлагает программе</summary>
    public class ReportTemplate
    {
        public ReportTemplate(string name, byte[] template)
        {
            Name = name;
            Template = template;
        }

        /// <summary>Имя шаблона</summary>
        public string Name { get; private set; }

        /// <summary>Содержимое шаблона</summary>
        public byte[] Template { get; private set; }

        /// <summary>Настройки отчёта по умолчанию</summary>
        public string DefaultSettings { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
