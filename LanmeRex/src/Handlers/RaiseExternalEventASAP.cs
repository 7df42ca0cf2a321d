/*
 * Uses Win32 calls to switch the foreground window to Revit's main window and then straight back,
 * so focus ends on whichever window was in front before.
 */
using Autodesk.Revit.UI;
using System;
using System.Runtime.InteropServices;

namespace LanmeRex.Handlers
{
    internal class RaiseExternalEventASAP
    {
        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        public static void RaiseExternalEvent(UIApplication uIApplication)
        {
            // Captured before anything changes, since after the next call the foreground window is
            // Revit's.
            IntPtr foregroundWindow = GetForegroundWindow();
            SetForegroundWindow(uIApplication.MainWindowHandle);
            SetForegroundWindow(foregroundWindow);
        }
    }
}
