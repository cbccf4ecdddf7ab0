/*
 * Wraps a WPF window's native handle as a Windows Forms IWin32Window, so WinForms calls that take
 * an owner window can use the WPF main window.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using Application = System.Windows.Application;

namespace Obnevio.QuickFields.ScanningModule
{
    // Convert WPF Window to a Win32 window
    internal class Win32WindowWrapper : System.Windows.Forms.IWin32Window
    {
        public Win32WindowWrapper(Window window)
        {
            WindowInteropHelper wih = new WindowInteropHelper(window);
            // The handle is read once here; a window without a native handle yet gives
            // IntPtr.Zero, which is not refreshed.
            Handle = wih.Handle;
        }
        public IntPtr Handle { get; private set; }

        public static System.Windows.Forms.IWin32Window GetApplicationWindow()
        {
            return new Win32WindowWrapper(Application.Current.MainWindow);
        }
    }
}
