/*
 * Measures and draws a TagSTDATA structure through native calls in drawstr.dll. Each public method
 * takes the device context's HDC, copies the structure into unmanaged memory, calls the native
 * routine, and releases the memory and HDC in finally. FindStructSize reads a Box back to get the
 * size, and CreateStructPicture draws at the caller's width and height. Both methods report
 * failure as a zero size.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
namespace Welnovel.Analytic31.NIST.Classes
{
    public class DrawThrowDll
    {
        /// <summary>
        /// Sequential layout with Pack = 1 keeps the four ints in declared order, so the native
        /// side sees a 16-byte block.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Box
        {
            public int xhigh;
            public int xlow;
            public int yhigh;
            public int ylow;
        }
        [DllImport("drawstr.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CreateStructPicture(IntPtr hDC, IntPtr stPtr);

        [DllImport("drawstr.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DrawTheStructure(IntPtr stPtr, IntPtr hDC, int xbeg, int ybeg, int width_pix, int height_pix);

        [DllImport("drawstr.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int FindStructSizeOuter(IntPtr hDC, IntPtr stPtr, IntPtr boxPtr);

        public void FindStructSize(IDeviceContext graphics, TagSTDATA tagStdata, out int width, out int height)
        {
            IntPtr ip = IntPtr.Zero;
            IntPtr ipBox = IntPtr.Zero;
            IntPtr ipGraphics = IntPtr.Zero;
            try
            {
                ipGraphics = graphics.GetHdc();
                ip = Marshal.AllocCoTaskMem(Marshal.SizeOf(tagStdata));
                // The false argument skips freeing old contents, because the newly allocated block
                // holds no earlier structure.
                Marshal.StructureToPtr(tagStdata, ip, false);

                Box box = new Box();
                ipBox = Marshal.AllocCoTaskMem(Marshal.SizeOf(box));
                Marshal.StructureToPtr(box, ipBox, false);
                FindStructSizeOuter(ipGraphics, ip, ipBox);
                // The Box is copied back from unmanaged memory after the native call, so any
                // extents written there become visible.
                box = (Box)Marshal.PtrToStructure(ipBox, typeof(Box));

                // Size is high minus low on each axis, so xlow 10 and xhigh 110 give a width of
                // 100.
                width = box.xhigh - box.xlow;
                height = box.yhigh - box.ylow;
            }
            catch (Exception)
            {
                // Any exception, including one from GetHdc or marshalling, gives zero size, and
                // the out parameters are assigned on every path.
                width = 0; height = 0;
            }
            finally
            {
                // A zero pointer means the block was never allocated, so only allocated blocks are
                // freed.
                if (ip != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(ip);
                }
                if (ipBox != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(ipBox);
                }
                // ReleaseHdc runs only when GetHdc succeeded, so each acquire has exactly one
                // release.
                if (ipGraphics != IntPtr.Zero)
                {
                    graphics.ReleaseHdc();
                }
            }
        }

        public void CreateStructPicture(IDeviceContext graphics, TagSTDATA tagStdata, ref int width, ref int height)
        {
            IntPtr ipGraphics = IntPtr.Zero;
            IntPtr ip = IntPtr.Zero;
            try
            {
                ipGraphics = graphics.GetHdc();
                ip = Marshal.AllocCoTaskMem(Marshal.SizeOf(tagStdata));
                Marshal.StructureToPtr(tagStdata, ip, false);
                // Drawing starts at 0,0, and a nonzero native return is treated like an exception:
                // it resets the size to zero.
                if (DrawThrowDll.DrawTheStructure(ip, ipGraphics, 0, 0, width, height) != 0)
                {
                    width = 0; height = 0;
                }
            }
            catch (Exception)
            {
                width = 0; height = 0;
            }
            finally
            {
                if (ip != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(ip);
                }
                if (ipGraphics != IntPtr.Zero)
                {
                    graphics.ReleaseHdc();
                }
            }

        }


    }
}
