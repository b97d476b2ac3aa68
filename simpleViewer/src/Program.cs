using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace simpleViewer
{
    static class Program
    {
        /// <summary>
        /// Started from the folder that holds the helper exes, the reader library and resources/.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The helpers' numbers in mmap.dat come with a point whatever the user's culture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Application.Run(new Form1());
        }
    }
}
