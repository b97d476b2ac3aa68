using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace sortvectorentities
{
    /// <summary>
    /// Shares text through a fixed-size file mapped from beside the entry assembly; every read and
    /// write maps the whole file afresh.
    /// </summary>
    public class MMF
    {
        private string mmapFile;
        private int mmfSize;               // measured in bytes
        private readonly string path;
        public MMF(string dataName,int mmfsize)
        {
            path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            mmfSize = mmfsize;
            mmapFile = Path.Combine(path, dataName);
            FileInfo fi = new FileInfo(mmapFile);
            // The file is recreated only when it is missing or shorter than the requested size; a
            // larger existing file is kept as it is.
            if (!File.Exists(mmapFile))
            {
                createMemoryMappedFile(mmapFile);
            }
            else if(mmfSize>fi.Length)
            {
                File.Delete(mmapFile);
                createMemoryMappedFile(mmapFile);
            }
        }

        private void createMemoryMappedFile(string path)
        {
            using (FileStream fs = File.Create(path))
            {
                // SetLength fixes the file size, because a mapping made from the file has the
                // file's length as its capacity.
                fs.SetLength(mmfSize);
                fs.Seek(-1, SeekOrigin.End);
                fs.WriteByte(255);
            }
        }

        public MMF()
        {
            path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            mmapFile = Path.Combine(path, "mmap.dat");
            // When the file already exists, mmfSize is left at zero and the existing file's length
            // sets the mapping size.
            if (!File.Exists(mmapFile))
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(Path.Combine(path, "init.xml"));

                // read the memory-mapped file size in megabytes
                XmlNode node = xmldoc.DocumentElement.SelectSingleNode("/Configuration/UI/mmf");
                // The configured value is in megabytes, so 4 becomes 4194304 bytes.
                mmfSize = int.Parse(node.InnerText) * 1024 * 1024;
                createMemoryMappedFile(mmapFile);
            }
        }

        public MMF(int mmfsize)
        {
            path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            mmapFile = Path.Combine(path, "mmap.dat");
            if (!File.Exists(mmapFile))
            {
                // The argument is in megabytes, so 2 gives 2097152 bytes.
                mmfSize = 1048576 * mmfsize;
                using (FileStream fs = File.Create(mmapFile))
                {
                    fs.SetLength(mmfSize);
                    fs.Seek(-1, SeekOrigin.End);
                    fs.WriteByte(255);
                }
            }
        }



        public string readMMF(int length)
        {
            // from https://docs.microsoft.com/en-us/dotnet/standard/io/memory-mapped-files
            using (var mmfRead = MemoryMappedFile.CreateFromFile(mmapFile))
            {
                using (MemoryMappedViewStream stream = mmfRead.CreateViewStream())
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    using (var reader = new BinaryReader(stream))
                    {
                        var bValue = new byte[length];
                        try
                        {
                            // ReadBytes returns fewer bytes than asked for when the view ends
                            // early, so the string can be shorter than length.
                            bValue = reader.ReadBytes(length);
                            return Encoding.UTF8.GetString(bValue);
                        }
                        catch
                        {
                            return null;
                        }
                    }
                }
            }
        }

        public void writeMMF(StringBuilder sbValue)
        {
            string sValue = sbValue.ToString();
            using (var mmfWrite = MemoryMappedFile.CreateFromFile(mmapFile))
            {
                using (MemoryMappedViewStream stream = mmfWrite.CreateViewStream())
                {
                    using (var writer = new BinaryWriter(stream))
                    {
                        // BinaryWriter puts a length prefix in front of the string, so the bytes
                        // at offset 0 are not plain UTF-8 text.
                        writer.Write(sValue);
                    }
                }
            }


        }

        public void writeMMF(char[] value)
        {
            Console.WriteLine(value);
            using (var mmfWrite = MemoryMappedFile.CreateFromFile(mmapFile))
            {
                using (MemoryMappedViewStream stream = mmfWrite.CreateViewStream())
                {
                    using (var writer = new BinaryWriter(stream))
                    {
                        // A char array is written as UTF-8 with no length prefix; bytes beyond it
                        // keep their old contents.
                        writer.Write(value);
                    }
                }
            }

        }




        public void clearMMF(int length=0)
        {
            using (var mmfRead = MemoryMappedFile.CreateFromFile(mmapFile))
            {
                // Zero means the whole file, so the full file length is cleared.
                if (length == 0)
                {
                    FileInfo fileInfo = new FileInfo(mmapFile);
                    length =(int) fileInfo.Length;
                }
                using (MemoryMappedViewStream stream = mmfRead.CreateViewStream())
                {
                    // using variable-length serialized data
                    // from https://docs.microsoft.com/en-us/dotnet/standard/io/memory-mapped-files
                    using (var writer = new BinaryWriter(stream))
                    {
                        writer.BaseStream.Seek(0, SeekOrigin.Begin);
                        // The zero buffer has the same length as the cleared span, so a large file
                        // means an equally large allocation.
                        writer.BaseStream.Write(new byte[length], 0, length);
                        writer.BaseStream.Seek(0, SeekOrigin.Begin);
                    }
                }
            }
        }
    }
}
