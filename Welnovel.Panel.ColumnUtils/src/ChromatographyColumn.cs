/*
 * Defines the column record that is serialized to removable-drive XML files, with a column type
 * enum whose display names come from resources.
 */
using System.ComponentModel;
using Welnovel.Panel.ColumnUtils.Helpers;

namespace Welnovel.Panel.ColumnUtils
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum CfgColumnType
    {
        Packed = 0,

        Capillary = 1
    }

    public class ChromatographyColumn
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// On loading, this value in every record is replaced by the smallest value among the
        /// loaded files.
        /// </summary>
        public double THRMaxTemp { get; set; }
        public CfgColumnType ColumnType { get; set; }
        public double ColumnLength { get; set; }
        public double ColumnDiameter { get; set; }
    }
}
