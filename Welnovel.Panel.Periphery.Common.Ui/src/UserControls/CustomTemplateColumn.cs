namespace Welnovel.Panel.Periphery.Common.Ui.UserControls
{
    /// <summary>
    /// Extension for Template column with new type of property
    /// </summary>
    public class CustomTemplateColumn : System.Windows.Controls.DataGridTemplateColumn, IPassportColumn
    {
        /// <summary>
        /// Type of column
        /// </summary>
        public ColumnType ColumnType { get; set; }
    }
}
