namespace Welnovel.Periphery.AS2M
{
    /// <summary>
    /// Программа, скомпилированная для автосамплера, и имя метода или пробоподготовки, из которой
    /// она получена.
    /// </summary>
    public class CompileResult
    {
        public CompileResult(byte[] ar, string name)
        {
            Ar = ar;
            Name = name;
        }

        public byte[] Ar { get; private set; }

        public string Name { get; private set; }
    }
}
