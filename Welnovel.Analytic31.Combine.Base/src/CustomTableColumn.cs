namespace Welnovel.Analytic31.Combine.Base
{
    /// <summary>
    /// Столбец настраиваемой таблицы отчета: параметр пика (Key), его заголовок, формат
    /// округления и признак вывода.
    /// </summary>
    public class CustomTableColumn
    {
        public string Key { get; set; }

        public string Name { get; set; }

        public string Round { get; set; }

        public bool IsDisplay { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
