using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using ComIDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace Calvirel.BrabeLor.CustomerControls
{
    /// <summary>
    /// Passes the drag events of the program's drop targets on to the shell's drag-image manager,
    /// which draws the drag image and its feedback over the window. The shell wants the cursor in
    /// screen coordinates; the callers' points are relative to their own elements, so the cursor
    /// position is read from the system instead. WPF's drag data is a COM data object.
    /// </summary>
    public static class DropTargetHelper
    {
        private static IDropTargetHelper s_helper;

        private static IDropTargetHelper Helper
        {
            get
            {
                if (s_helper == null)
                {
                    s_helper = (IDropTargetHelper)new DragDropHelper();
                }
                return s_helper;
            }
        }

        public static void DragEnter(Window window, IDataObject data, Point cursor, DragDropEffects effect)
        {
            POINT pt = GetCursor();
            Helper.DragEnter(new WindowInteropHelper(window).Handle, (ComIDataObject)data, ref pt, (int)effect);
        }

        public static void DragOver(Point cursor, DragDropEffects effect)
        {
            POINT pt = GetCursor();
            Helper.DragOver(ref pt, (int)effect);
        }

        public static void DragLeave(IDataObject data)
        {
            DragLeave();
        }

        public static void DragLeave()
        {
            Helper.DragLeave();
        }

        public static void Drop(IDataObject data, Point cursor, DragDropEffects effect)
        {
            POINT pt = GetCursor();
            Helper.Drop((ComIDataObject)data, ref pt, (int)effect);
        }

        private static POINT GetCursor()
        {
            POINT pt;
            GetCursorPos(out pt);
            return pt;
        }

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out POINT pt);

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        /// <summary>
        /// CLSID_DragDropHelper.
        /// </summary>
        [ComImport, Guid("4657278A-411B-11D2-839A-00C04FD918D0")]
        private class DragDropHelper
        {
        }

        [ComImport, Guid("4657278B-411B-11D2-839A-00C04FD918D0"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IDropTargetHelper
        {
            void DragEnter(IntPtr hwndTarget, ComIDataObject dataObject, ref POINT pt, int effect);

            void DragLeave();

            void DragOver(ref POINT pt, int effect);

            void Drop(ComIDataObject dataObject, ref POINT pt, int effect);

            void Show(bool show);
        }
    }
}
