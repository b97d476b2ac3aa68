using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Runtime.InteropServices;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using dllProxy.Properties;

namespace dllProxy
{
    public class MainForm : Form
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr LoadLibrary(string dllToLoad);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetProcAddress(IntPtr hModule, String procedureName);

        [DllImport("kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// Each delegate must match the native export's Cdecl signature exactly, or the stack is
        /// corrupted on return.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool buildEntitiesDelegate(StringBuilder pathName);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr returnEntityDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr cleanUpDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool getNextEntityDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr returnScaleDeltaDelegate(double left, double top, double right, double bottom);
        private IContainer components = null;

        public MainForm(string[] args)
        {
            IntPtr ptrDllHandle;

            // args[0] is resolved against the current directory, not the executable's folder.
            string dllPath = args[0];
            string workingDirectory = Directory.GetCurrentDirectory();
            string file_path = Path.Combine(workingDirectory, dllPath);
            ptrDllHandle = LoadLibrary(file_path);
            if (ptrDllHandle == IntPtr.Zero)
            {
                Console.WriteLine($"Library failed to load: {Marshal.GetLastWin32Error()}");
                return;
            }

            IntPtr ptr_BuildEntities = GetProcAddress(ptrDllHandle, "buildEntities");
            if (ptr_BuildEntities == IntPtr.Zero)
            {
                FreeLibrary(ptrDllHandle);
                return;
            }
            buildEntitiesDelegate buildEntities = (buildEntitiesDelegate)Marshal.GetDelegateForFunctionPointer(ptr_BuildEntities, typeof(buildEntitiesDelegate));

            IntPtr ptr_ReturnEntity = GetProcAddress(ptrDllHandle, "returnEntity");
            returnEntityDelegate returnEntity = (returnEntityDelegate)Marshal.GetDelegateForFunctionPointer(ptr_ReturnEntity, typeof(returnEntityDelegate));

            IntPtr ptr_GetNextEntity = GetProcAddress(ptrDllHandle, "getNextEntity");
            getNextEntityDelegate getNextEntity = (getNextEntityDelegate)Marshal.GetDelegateForFunctionPointer(ptr_GetNextEntity, typeof(getNextEntityDelegate));

            IntPtr ptr_ReturnScaleDelta = GetProcAddress(ptrDllHandle, "returnScaleDelta");
            returnScaleDeltaDelegate returnScaleDelta = (returnScaleDeltaDelegate)Marshal.GetDelegateForFunctionPointer(ptr_ReturnScaleDelta, typeof(returnScaleDeltaDelegate));

            IntPtr ptr_CleanUp = GetProcAddress(ptrDllHandle, "cleanUp");
            cleanUpDelegate CleanUp = (cleanUpDelegate)Marshal.GetDelegateForFunctionPointer(ptr_CleanUp, typeof(cleanUpDelegate));


            // Each pass is one request: connect, read until the sender closes, act, then reconnect
            // to send the reply.
            while (true)
            {
                Console.WriteLine("Initialized...");
                String pipeName = "__dll_proxy_pipe";
                string data = "";
                // Written relative to the current directory so the peer can find the pipe name.
                File.WriteAllText("namedpipe.dat", pipeName);
                Console.WriteLine(pipeName);
                NamedPipeClientStream pipe = new NamedPipeClientStream(pipeName);
                pipe.Connect();
                byte[] buffer = new byte[1024];
                while (true)
                {

                    // Only the last chunk is kept; a request over 1024 bytes, or split across
                    // reads, loses its earlier part.
                    int bytesRead = pipe.Read(buffer, 0, buffer.Length);
                    if (bytesRead == 0) // No more data
                        break;

                    // Convert byte array to string (for .NET strings)
                    data = Encoding.Unicode.GetString(buffer, 0, bytesRead);
                }
                
                string fpath=null;
                // Checked before the other commands, so any message containing "quit" ends the
                // process.
                if (data.Contains("quit"))
                {
                    Console.WriteLine("quitting............");
                    FreeLibrary(ptrDllHandle);
                    // The peer closed its end to mark the end of the request, so the reply goes
                    // over a fresh connection, as the datacreated replies do.
                    pipe.Close();
                    pipe = new NamedPipeClientStream(pipeName);
                    pipe.Connect();
                    // The byte count is chars times 2 because Encoding.Unicode is UTF-16.
                    pipe.Write(Encoding.Unicode.GetBytes(" quitting"), 0, " quitting".Length * 2);
                    pipe.Close();
                    return;
                }
                if (data.Contains("filepath"))
                {
                    // Expected form: "filepath <path>,<left>,<top>,<right>,<bottom>"; a space in
                    // the path splits it and the request is dropped.
                    string[] fields = data.Split(' ');
                    if (fields.Length < 2)
                    {
                        pipe.Close();
                        continue;
                    }
                    string datapath = fields[1];
                    Console.WriteLine(datapath);
                    // Splitting at the first comma only keeps the four deltas together as the
                    // second part.
                    string[] addressinfo = datapath.Split(new[] { ',' }, 2);
                    double[] scaleValues;
                    if (addressinfo.Length < 2 || !tryParseDeltas(addressinfo[1], out scaleValues))
                    {
                        pipe.Close();
                        continue;
                    }
                    fpath = addressinfo[0];
                    Console.WriteLine(fpath);
                    if (!File.Exists(fpath))
                    {
                        pipe.Close();
                        continue;
                    }
                    FileInfo info = new FileInfo(fpath);
                    long fsize = info.Length;
                    // Sizes the mapped file from the input file's length; a file over int.MaxValue
                    // bytes throws here.
                    MMF mmf = new MMF("mmap.dat", checked((int)fsize));

                    if (fpath != string.Empty)
                    {
                        StringBuilder entityData = new StringBuilder();
                        bool result = buildEntities(new StringBuilder(fpath));

                        if (result)
                        {
                            Console.WriteLine("result is true");
                            // returnEntity is read before getNextEntity is called, so the first
                            // entity is taken without advancing.
                            do
                            {
                                entityData.Append(Marshal.PtrToStringAnsi(returnEntity()));

                            } while (getNextEntity());



                        }
                        else
                        {
                            // A failed build ends the whole process with the library still loaded.
                            return;
                        }
                        string deltadata = Marshal.PtrToStringAnsi(returnScaleDelta(scaleValues[0], scaleValues[1], scaleValues[2], scaleValues[3]));
                        string deltadatasize = deltadata.Length.ToString();
                        // Layout: "<delta length> <delta> <entity length> <entities>"; the lengths
                        // are char counts, not bytes.
                        StringBuilder final = new StringBuilder(deltadatasize + " " + deltadata + " " + entityData.Length.ToString() + " " + entityData);
                            mmf.writeMMF(final);
                        pipe.Close();
                        // The reply goes over a fresh connection because the peer closed its end
                        // to mark the end of the request.
                        pipe = new NamedPipeClientStream(pipeName);
                        pipe.Connect();
                        try
                        {
                            pipe.Write(Encoding.Unicode.GetBytes(" datacreated"), 0, " datacreated".Length * 2);
                        }
                        catch
                        {
                        }
                        pipe.Close();
                        Console.WriteLine("closing geometry");
                        // Runs after the reply is sent, so native state from this file lasts until
                        // then.
                        CleanUp();

                    }

                }
                else if (data.Contains("paneldimensions"))
                {
                    string[] fields = data.Split(' ');
                    double[] panelValues;
                    if (fields.Length < 2 || !tryParseDeltas(fields[1], out panelValues))
                    {
                        pipe.Close();
                        continue;
                    }
                    string deltadata = Marshal.PtrToStringAnsi(returnScaleDelta(panelValues[0], panelValues[1], panelValues[2], panelValues[3]));
                    string deltadatasize = deltadata.Length.ToString();
                    // The size comes from the delta length alone, smaller than the written text
                    // with its prefix and count, so writing relies on the file already being
                    // larger.
                    MMF mmf = new MMF("mmap.dat", deltadata.Length);
                    string final = deltadatasize + " " + deltadata;
                    Console.WriteLine(final);
                    mmf.writeMMF(new StringBuilder(final));
                    pipe.Close();
                    pipe = new NamedPipeClientStream(pipeName);
                    pipe.Connect();
                    pipe.Write(Encoding.Unicode.GetBytes(" datacreated"), 0, " datacreated".Length * 2);
                    pipe.Close();
                }
            }
        }
        /// <summary>
        /// Needs at least four comma-separated numbers; extra parts are ignored and parsing follows
        /// the current culture.
        /// </summary>
        private static bool tryParseDeltas(string text, out double[] values)
        {
            values = new double[4];
            string[] parts = text.Split(',');
            if (parts.Length < 4)
                return false;
            for (int i = 0; i < 4; i++)
            {
                if (!Double.TryParse(parts[i], out values[i]))
                    return false;
            }
            return true;
        }
        public static string generateRandomAlphanumericString(int length = 15)
        {
            var random = new Random();
            var result = new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length)
                .Select(s => s[random.Next(s.Length)]).ToArray());

            return result;
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
        }
    }
}
