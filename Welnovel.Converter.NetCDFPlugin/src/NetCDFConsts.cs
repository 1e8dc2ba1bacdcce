/*
 * Plugin constants: project type id, .cdf file mask and plugin id.
 */
using System;

namespace Welnovel.Converter.NetCDFPlugin
{
    public static class NetCDFConsts
    {
        public const Int32 PROJECT_TYPE_ID = -1;
        public const String EXT = "*.cdf";

        public const string ID = "NetCDF";
    }
}
