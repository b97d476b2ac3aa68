using System;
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
            Application.Run(new Form1());
        }
    }
}
