using System.Runtime.InteropServices;
using System;
namespace Noise.Controls {
  /// <summary>Provides access to the Windows API.</summary>
  public static class WindowsAPI {
    /// <summary>
    /// WM_SETREDRAW: a false first parameter stops the window repainting, true allows it again.
    /// </summary>
    private const int WM_SETREDRAW = 0x0b;
    /// <summary>Sends a message to the message handling procedure of the specified window.</summary>
    /// <param name="handle">Handle of the window to which to send the message.</param>
    /// <param name="windowsMessage">Message to send.</param>
    /// <param name="parameter1">First parameter of the message.</param>
    /// <param name="parameter2">Second parameter of the message.</param>
    [DllImport("user32.dll",EntryPoint="SendMessage")]
    public static extern int SendMessage(IntPtr handle,int windowsMessage,bool parameter1,int parameter2);

    /// <summary>Stops the redrawing of the specified window.</summary>
    /// <param name="handle">Window handle.</param>
    public static int SuspendRedraw(IntPtr handle) {
      // Pair every call with ResumeRedraw, or the window stays frozen.
      return SendMessage(handle,WM_SETREDRAW,false,0);
    }

    /// <summary>Resumes the redrawing of the specified window stopped by <see cref="SuspendRedraw"/>.</summary>
    /// <param name="handle">Window handle.</param>
    public static int ResumeRedraw(IntPtr handle) {
      // Re-enabling redraw does not repaint by itself; invalidate the window to show changes made
      // while suspended.
      return SendMessage(handle,WM_SETREDRAW,true,0);
    }
  }
}
