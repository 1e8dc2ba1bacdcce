namespace IWshRuntimeLibrary
{
    /// <summary>Windows Script Host shell object (CLSID 72C24DD5-D70A-438B-8A42-98424B88AFB8).</summary>
    [System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("41904400-BE18-11D3-A28B-00104BD35090")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface WshShell
    {
        /// <summary>Creates or opens a shortcut (.lnk) file; it is written by IWshShortcut.Save.</summary>
        [System.Runtime.InteropServices.DispId(1002)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        object CreateShortcut([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string PathLink);
    }
}
