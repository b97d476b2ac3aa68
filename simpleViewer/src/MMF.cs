using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Reflection;
using System.Text;
using System.Xml;


namespace simpleViewer
{

    public class MMF
    {
        private string mmapFile;
        private int mmfSize;
        private readonly string path;


        /// <summary>
        /// mmfsize is a size in bytes here, while the other sized constructor takes megabytes.
        /// </summary>
        public MMF(string dataName, int mmfsize)
        {
            string path = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            mmfSize = mmfsize;
            mmapFile = Path.Combine(path, dataName);

            System.IO.FileInfo fi = new System.IO.FileInfo(mmapFile);
            if (!File.Exists(mmapFile))
            {
                createMemoryMappedFile(mmapFile);
            }
            else
            if (mmfSize > fi.Length)
            {
                File.Delete(mmapFile);
                createMemoryMappedFile(mmapFile);
                
            }
        }

        private void createMemoryMappedFile(string path)
        {
            try
            {
                using (FileStream fs = File.Create(path))
                {
                    fs.SetLength(mmfSize);
                    // Set the "position" to the last byte (length - 1).
                    fs.Seek(-1, SeekOrigin.End);
                    // Writing the last byte makes the file actually reach its full length on disk
                    // before it is mapped.
                    fs.WriteByte(0xFF);
                }
            }
            catch (Exception er)
            {
                // On failure only the message is printed, so the constructor still finishes and
                // later mapping calls will fail.
                Console.WriteLine(er.Message);
            }
        }    //initialize mmap

       /// <summary>
       /// When mmap.dat already exists, mmfSize stays 0 and the file keeps its current size.
       /// </summary>
       public MMF()
        {
            path = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            mmapFile = Path.Combine(path, "mmap.dat");
            Console.WriteLine(mmapFile + " <-------------------");
            if (!File.Exists(mmapFile))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(Path.Combine(path, "init.xml"));
                var node = doc.DocumentElement.SelectSingleNode("/Configuration/UI/mmf");
                // The setting is in megabytes, e.g. 4 gives 4 * 1024 * 1024 = 4194304 bytes;
                // values above 2047 throw OverflowException.
                mmfSize = checked(int.Parse(node.InnerText) * 1024 * 1024);
                createMemoryMappedFile(mmapFile);               
            }
            
        }     //initialize mmap

        public MMF(int mmfsize)
        {
            path = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            mmapFile = Path.Combine(path, "mmap.dat");
            if (!File.Exists(mmapFile))
            {
                // For example, 16 gives 16777216 bytes; values above 2047 throw OverflowException.
                mmfSize = checked(1048576 * mmfsize); 
                using (FileStream fs = File.Create(mmapFile))
                {
                    fs.SetLength(mmfSize);
                    // Set the "position" to the last byte (length - 1).
                    fs.Seek(-1, SeekOrigin.End);
                    fs.WriteByte(0xFF);
                }
            }
        }     //initialize mmap

        public string readMMF(int length)
        {
            // With no capacity given, the whole file is mapped, so the file must exist and must
            // not be empty.
            using (var mmf = MemoryMappedFile.CreateFromFile(mmapFile))
            {
                using (var mmfStream = mmf.CreateViewStream())
                {
                    using (var br = new BinaryReader(mmfStream))
                    {
                        byte[] stringByte = new byte[length];
                        try
                        {
                            // ReadBytes returns fewer bytes only at the end of the view; unused
                            // zero bytes decode as NUL characters in the result.
                            stringByte = br.ReadBytes(length);
                            return Encoding.UTF8.GetString(stringByte);
                           
                        }
                        catch
                        {
                            return null;
                        }
                    }
                }
            }
        }     //read from mmap

        /// <summary>
        /// Reads the string that writeMMF(StringBuilder) wrote, its length prefix decoded, so the
        /// bytes left past it from an earlier, longer write are not read.
        /// </summary>
        public string readMMFString()
        {
            using (var mmf = MemoryMappedFile.CreateFromFile(mmapFile))
            using (var mmfStream = mmf.CreateViewStream())
            using (var br = new BinaryReader(mmfStream))
                return br.ReadString();
        }

        public void writeMMF(StringBuilder sbValue)
        {
            string writeString = sbValue.ToString();
            using (var mmf = MemoryMappedFile.CreateFromFile(mmapFile))
            {
                using (var mmfStream = mmf.CreateViewStream())
                {
                    using (var writer = new BinaryWriter(mmfStream))
                    {
                        // BinaryWriter puts a variable-length size prefix before the UTF-8 bytes,
                        // so readMMF returns those prefix bytes as leading characters.
                        writer.Write(writeString);
                    }
                }
            }
        }     //write to mmap

        public void writeMMF(char[] value)
        {
            using (var mmf = MemoryMappedFile.CreateFromFile(mmapFile))
            {
                using (var mmfStream = mmf.CreateViewStream())
                {
                    using (var writer = new BinaryWriter(mmfStream))
                    {
                        // The characters are written as UTF-8 with no size prefix, starting at
                        // offset 0.
                        writer.Write(value);
                    }
                }
            }
        }     //write to mmap

        public void clearMMF(int length = 0)
        {
            using (var mmf = MemoryMappedFile.CreateFromFile(mmapFile))
            {
                // A length of 0 means the whole file; any other length must fit inside the mapped
                // view.
                if (length == 0)
                {
                    FileInfo fileInfo = new FileInfo(mmapFile);
                    length = checked((int)fileInfo.Length);
                }
                using (var mmfStream = mmf.CreateViewStream())
                {
                    using (var writer = new BinaryWriter(mmfStream))
                    {
                        writer.BaseStream.Seek(0, SeekOrigin.Begin);
                        writer.BaseStream.Write(new byte[length], 0, length);
                        // This returns the stream to the start after the zero bytes are written.
                        writer.BaseStream.Seek(0, SeekOrigin.Begin);
                    }
                }
            }
        }        //zero out mmap
    }
}
