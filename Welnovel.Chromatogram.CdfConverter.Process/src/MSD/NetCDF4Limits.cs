namespace Welnovel.Chromatogram.CdfConverter.Process.MSD {
    /// <summary>
    /// Upper limits on the counts and name length that a netCDF-4 file allows.
    /// </summary>
    public enum NetCDF4Limits {
        /// <summary>
        /// Max dimensions.
        /// </summary>
        NC_MAX_DIMS = 1024,

        /// <summary>
        /// Max attributes.
        /// </summary>
        NC_MAX_ATTRS = 8192,

        /// <summary>
        /// Max variables.
        /// </summary>
        NC_MAX_VARS = 8192,

        /// <summary>
        /// Max name.
        /// </summary>
        NC_MAX_NAME = 256,

        /// <summary>
        /// Max dimensions in 1 var.
        /// </summary>
        NC_MAX_VAR_DIMS = 1024
    }
}
