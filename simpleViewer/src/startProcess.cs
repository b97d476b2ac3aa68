using System;
using System.Diagnostics;

namespace simpleViewer
{
    class startProcess
    {
        private IntPtr Hwnd;
        private IntPtr  Hwnd2;
        private ProcessStartInfo startInfo;
        private Process processHandle;

        public startProcess(string exeName, string arguments, bool waitForExit = false)
        {
            startInfo = new ProcessStartInfo(exeName);
            startInfo.Arguments = arguments;
            startInfo.WindowStyle = ProcessWindowStyle.Minimized;
            processHandle = Process.Start(startInfo);
            // Hwnd receives the process handle here, not a window handle; getHWND returns this
            // value.
            Hwnd = processHandle.Handle;
            // Waiting blocks the constructor until the started program exits.
            if (waitForExit)
                processHandle.WaitForExit();
        }

        public void closeProcess()
        {
            if (processHandle != null)
            {
                try
                {
                    // CloseMainWindow only asks the program to close its window; Close then
                    // releases this component's resources without ending the process. Failures
                    // from either are swallowed.
                    processHandle.CloseMainWindow();
                    processHandle.Close();

                }
                catch (Exception)
                {
                }
            }
        }

		public void killProcess()
        {
            // Kill ends the process at once, with no chance to save.
            processHandle.Kill();
        }

        public IntPtr getHWND()
        {
            return Hwnd;
        }
    }
}
