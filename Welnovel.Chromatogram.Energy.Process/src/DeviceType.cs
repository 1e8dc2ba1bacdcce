namespace Welnovel.Chromatogram.Energy.Process
{
    /// <summary>
    /// Type of the equipment a transformer passport describes: the code of column
    /// VoltageClass.Transformer of the transformer database (GetDataBase reads it as a number).
    /// </summary>
    public enum DeviceType
    {
    }
}
