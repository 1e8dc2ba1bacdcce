namespace Welnovel.ReportHelper
{
    /// <summary>
    /// A picture of a subsection, kept as base64 PNG; Width and Height are the size it is shown at.
    /// </summary>
    public class ReportImage
    {
        public string Name { get; set; }

        /// <summary>
        /// Caption of the group of pictures the picture belongs to.
        /// </summary>
        public string Group { get; set; }
        public string Base64 { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
