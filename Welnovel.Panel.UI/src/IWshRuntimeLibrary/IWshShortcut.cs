/*
 * Declares a COM interface for a Windows Script Host shortcut object, covering its full name,
 * arguments, icon location, target path, working directory and Save. Because it is marked
 * ComImport with a fixed Guid, the runtime maps each member onto the native interface by
 * declaration order, so member order must follow the native layout. The DispId values carry the
 * same members for late-bound dispatch calls.
 */
namespace IWshRuntimeLibrary
{
    /// <summary>Type library for Windows Script Host Object Model.</summary>
    [System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    [System.Reflection.DefaultMember("FullName")]
    public interface IWshShortcut
    {
        /// <summary>
        /// DispId 0 marks the default member, matching the DefaultMember attribute on the
        /// interface; the value is read-only and marshalled as a BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispId(0)]
        string FullName { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), 
          System.Runtime.InteropServices.DispId(0)] [return: System.Runtime.InteropServices.MarshalAs(
          System.Runtime.InteropServices.UnmanagedType.BStr)] get; }

        /// <summary>
        /// Getter and setter are both implemented by the runtime through the COM object, and
        /// strings cross the boundary as BSTRs in both directions.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1000)]
        string Arguments { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), 
          System.Runtime.InteropServices.DispId(1000)] [return: System.Runtime.InteropServices.MarshalAs(
          System.Runtime.InteropServices.UnmanagedType.BStr)] get; [System.Runtime.CompilerServices.MethodImpl(
          System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(1000)] [param:
          System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] set; }

        /// <summary>
        /// Placeholder that reserves interface slots so later members keep their native positions;
        /// removing or moving it would shift every following call onto the wrong slot.
        /// </summary>
        void _VtblGap1_4();

        [System.Runtime.InteropServices.DispId(1003)]
        string IconLocation { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), 
          System.Runtime.InteropServices.DispId(1003)] [return: System.Runtime.InteropServices.MarshalAs(
          System.Runtime.InteropServices.UnmanagedType.BStr)] get; [System.Runtime.CompilerServices.MethodImpl(
          System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(1003)] [param:
          System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] set; }

        /// <summary>
        /// Another slot placeholder keeping TargetPath aligned with the native layout.
        /// </summary>
        void _VtblGap2_1();

        [System.Runtime.InteropServices.DispId(1005)]
        string TargetPath { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), 
          System.Runtime.InteropServices.DispId(1005)] [return: System.Runtime.InteropServices.MarshalAs(
          System.Runtime.InteropServices.UnmanagedType.BStr)] get; [System.Runtime.CompilerServices.MethodImpl(
          System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(1005)] [param:
          System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] set; }

        /// <summary>
        /// Keeps WorkingDirectory at its native slot.
        /// </summary>
        void _VtblGap3_2();

        /// <summary>
        /// Same get/set BSTR marshalling as the other string properties.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1007)]
        string WorkingDirectory { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), 
          System.Runtime.InteropServices.DispId(1007)] [return: System.Runtime.InteropServices.MarshalAs(
          System.Runtime.InteropServices.UnmanagedType.BStr)] get; [System.Runtime.CompilerServices.MethodImpl(
          System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(1007)] [param:
          System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] set; }


        /// <summary>
        /// Reserves the slots before Save so that Save lands on its native position.
        /// </summary>
        void _VtblGap4_1();

        /// <summary>
        /// Writes the shortcut using the values set on the properties above, so it is called after
        /// those setters.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), 
            System.Runtime.InteropServices.DispId(2001)]
        void Save();
    }

}
