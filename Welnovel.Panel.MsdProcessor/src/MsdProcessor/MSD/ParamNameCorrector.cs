namespace Welnovel.Panel.MsdProcessor.MSD
{
    internal static class ParamNameCorrector
    {
        /// <summary>
        /// Makes a param id of a dotted property path such as "Segment.Gain": the driver reads a
        /// dot in a param id as the start of a reference param (see RefParamInfos), so each dot
        /// becomes an underscore.
        /// </summary>
        public static string CorrectName(string name)
        {
            return name.Replace('.', '_');
        }
    }
}
