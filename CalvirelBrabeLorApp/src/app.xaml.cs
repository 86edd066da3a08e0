/*
 * Application class that keeps one running copy of the program. OnStartup ends a new copy early
 * when another copy of the same executable has no main window yet. Otherwise the Startup event
 * reaches Application_StartUp, which either opens MainWindow or shuts down and brings the other
 * copy's window to the front through user32 calls. Unhandled dispatcher exceptions are logged,
 * shown in MessageBoxWindow and marked handled so the process keeps running.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Calvirel.BrabeLor.Utils;
using Trace = Calvirel.BrabeLor.Utils.Trace;

namespace Calvirel.BrabeLor
{
	/// <summary>
	/// Interaction logic for app.xaml
	/// </summary>
	public partial class App : Application
	{
		/// <summary>
		/// Win32 ShowWindow command that restores a minimized window.
		/// </summary>
		private const int SW_RESTORE = 9;

        [DllImport("user32.dll")]
        private static extern int ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern int SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int IsIconic(IntPtr hWnd);

        private IntPtr GetCurrentInstanceWindowHandle()
        {
            IntPtr hWnd = IntPtr.Zero;
            Process process = Process.GetCurrentProcess();
            // Same-named processes are also checked by executable path, so an unrelated program
            // with the same name is ignored; the current process is skipped by Id.
            Process[] processes = Process.GetProcessesByName(process.ProcessName);

            foreach (Process p in processes)
            {
                Trace.Information($"ProcessID is {p.Id} ;  processMainWindowHandle is {p.MainWindowHandle} ;");
                // get the window handle
                if (p.Id != process.Id)
                {
                    if (p.MainModule.FileName == process.MainModule.FileName)
                    {
                        // The first match wins; its MainWindowHandle can still be zero if that
                        // copy has not shown a window yet, and the caller then treats that as no
                        // other copy.
                        hWnd = p.MainWindowHandle;
                        break;
                    }
                }
            }
            return hWnd;
        }

        /// <summary>
        /// OnStartup events.
        /// </summary>
        /// <param name="e">Event argument.</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Another copy of this program that has no main window yet ends startup here, before
            // base.OnStartup raises the Startup event. A copy with a window is left to
            // Application_StartUp, which brings that window forward.
            Process currentProcess = Process.GetCurrentProcess();
            Process[] processList = Process.GetProcesses();
            foreach (Process p in processList)
            {
                if (p.Id != currentProcess.Id)
                {
                    if (p.ProcessName == currentProcess.ProcessName && p.MainWindowHandle == IntPtr.Zero
                        && p.MainModule.FileName == currentProcess.MainModule.FileName)
                    {
                        Current.Shutdown();
                        Trace.Warning(currentProcess.ProcessName + " Has been ShutDown!!");
                        return;
                    }
                }
            }
            base.OnStartup(e);
        }

        /// <summary>
        /// Update for startup event.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">Event arguments</param>
        private void Application_StartUp(object sender, StartupEventArgs e)
		{
			Trace.Information("Application startup.");

            var hWnd = GetCurrentInstanceWindowHandle();

            if (hWnd == IntPtr.Zero)
            {
                // Shown before SetForegroundWindow because WindowInteropHelper.Handle is zero
                // until the window has been created.
                MainWindow window = new MainWindow();
                window.Show();
                SetForegroundWindow(new WindowInteropHelper(window).Handle);
            }
            else {
                Trace.Information("An instance already running, quit.");
                Application.Current.Shutdown();
                // IsIconic returns nonzero for a minimized window; only then is the window
                // restored before being brought forward.
                if (IsIconic(hWnd) != 0)
                {
                    ShowWindow(hWnd, SW_RESTORE);
                }
                SetForegroundWindow(hWnd);
            }
        }

		void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
            // Exceptions from code run through reflection or Dispatcher.Invoke arrive wrapped in
            // TargetInvocationException; an inner ApplicationException is treated as a message for
            // the user.
            if (e.Exception is TargetInvocationException) {                
                TargetInvocationException tex = e.Exception as TargetInvocationException;

                if (tex.InnerException is ApplicationException)
                {
                    ApplicationException aex = tex.InnerException as ApplicationException;
                    Trace.UnexpectedError(aex);
                    // The user sees the inner exception's own message instead of the generic error
                    // text.
                    MessageBoxWindow.Show(this.MainWindow, aex.Message);
                    e.Handled = true;
                    return;
                }
            }

            
			MessageBoxWindow.Show(this.MainWindow, Calvirel.BrabeLor.Properties.Resources.MSG_UnexpectedError);
			Trace.UnexpectedError(e.Exception);
			// Marking the exception handled stops WPF from ending the application.
			e.Handled = true;
		}
	}
}
