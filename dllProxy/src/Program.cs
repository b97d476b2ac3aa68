namespace dllProxy
{
    static class Program
    {
        /// <summary>
        /// args[0] is the reader library. MainForm's constructor is the request loop and returns on
        /// quit or failure, which ends the process.
        /// </summary>
        static void Main(string[] args)
        {
            new MainForm(args);
        }
    }
}
