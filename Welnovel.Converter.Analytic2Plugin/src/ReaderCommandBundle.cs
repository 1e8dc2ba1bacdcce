/*
 * Groups a Firebird command, its data reader and the object that owns them.
 */
using FirebirdSql.Data.FirebirdClient;

namespace Welnovel.Converter.Analytic2Plugin
{
    public class ReaderCommandBundle
    {
        public FbCommand Command { get; set; }
        public FbDataReader Reader { get; set; }
        public object Owner { get; set; }
    }
}
