/*
 * Two-value mode enum, declared inside the WPF imaging namespace.
 */
namespace System.Windows.Media.Imaging
{
    public enum ReadWriteMode
    {
        ReadOnly = 0,
        ReadWrite = 1
    }
}
