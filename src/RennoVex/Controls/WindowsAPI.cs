/*
 * Wraps two user32 functions, SendMessage, used here to toggle a window's redraw flag, and
 * ShowScrollBar. SuspendRedraw and ResumeRedraw belong together as a pair around a batch of
 * changes to a control.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace RennoVex.Controls
{
    public static class WindowsAPI
    {
        #region Constants

        public const int GWL_STYLE = (-16);
        public const int WS_VSCROLL = 0x00200000;
        private const int setRedraw = 11;

        #endregion

        #region Imported Functions

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr handle, int windowsMessage, bool parameter1, int parameter2);

        [DllImport("user32.dll")]
        public static extern bool ShowScrollBar(IntPtr handle, int bar, bool show);

        #endregion

        #region Public Methods

        public static int SuspendRedraw(IntPtr handle)
        {
            return WindowsAPI.SendMessage(handle, setRedraw, false, 0);
        }

        /// <summary>
        /// This only turns drawing back on; Windows does not repaint on this message, so the caller
        /// usually invalidates the control afterwards.
        /// </summary>
        public static int ResumeRedraw(IntPtr handle)
        {
            return WindowsAPI.SendMessage(handle, setRedraw, true, 0);
        }

        #endregion
    }
}
