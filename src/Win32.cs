using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace Emzi0767.MassMediaResizer6
{
    internal static class Win32
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(out POINT point);

        /// <summary>
        /// Deletes a GDI object, such as a bitmap handle from <see cref="System.Drawing.Bitmap.GetHbitmap()"/>.
        /// </summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Gets the cursor's position on the screen, in pixels.
        /// </summary>
        public static Point GetMousePosition()
        {
            GetCursorPos(out var point);
            return new Point(point.X, point.Y);
        }
    }
}
