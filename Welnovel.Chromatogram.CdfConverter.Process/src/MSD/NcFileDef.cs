namespace Welnovel.Chromatogram.CdfConverter.Process.MSD
{
    /// <summary>
    /// Definitions of the netCDF file format used when variables are declared.
    /// </summary>
    public static class NcFileDef
    {
        /// <summary>
        /// netCDF external data types (nc_type), as the numbers the library takes.
        /// </summary>
        public static class NumberTypes
        {
            public const int NC_BYTE = 1;
            public const int NC_CHAR = 2;
            public const int NC_SHORT = 3;
            public const int NC_INT = 4;
            public const int NC_FLOAT = 5;
            public const int NC_DOUBLE = 6;
        }
    }
}
