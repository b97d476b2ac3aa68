using System;
using System.IO;
using System.Text;
using System.IO.MemoryMappedFiles;
using System.Reflection;
using System.Xml;
using dllProxy.Properties;

namespace dllProxy
{
    /// <summary>
    /// Wraps a memory-mapped file kept beside the entry assembly, which this process fills and
    /// another process reads after the completion message on the pipe.
    /// </summary>
    public class MMF
    {
        private string mmapFile;
        private int mmfSize;
        private readonly string path;
        /// <summary>
        /// Grows the file only: an existing file at least mmfsize bytes long is kept as is, so
        /// leftover bytes from an earlier, longer write can remain past the new data.
        /// </summary>
        public MMF(string dataName,int mmfsize)
        {
            string path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            mmfSize = mmfsize; 
            mmapFile = Path.Combine(path, dataName);            
            FileInfo fileInfo = new FileInfo(mmapFile);
            Console.WriteLine(path + dataName + " path dataname " + mmfsize.ToString() + " " + (fileInfo.Exists ? fileInfo.Length : 0).ToString());
            if (!File.Exists(mmapFile))
            {
                createMemoryMappedFile(mmapFile);
                return;
            }
            if (mmfSize > fileInfo.Length)
            {
                File.Delete(mmapFile);
                createMemoryMappedFile(mmapFile);
            }

        }
        /// <summary>
        /// Writing the final byte makes the file really occupy mmfSize bytes; CreateFromFile with
        /// no capacity maps the whole file, so its length bounds every later write.
        /// </summary>
        private void createMemoryMappedFile(string path)
        {
            using (FileStream fs = System.IO.File.Create(path))
            {
                fs.SetLength(mmfSize);
                fs.Seek(-1, SeekOrigin.End);
                fs.WriteByte(0xFF);
            }

        }
        /// <summary>
        /// Builds the file only when it is missing; the size comes from init.xml in megabytes, e.g.
        /// 8 gives 8388608 bytes, and checked arithmetic throws rather than wrapping past int
        /// range.
        /// </summary>
        public MMF()
        {
            path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            mmapFile = Path.Combine(path, "mmap.dat");
            if (!File.Exists(mmapFile))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(Path.Combine(path,"init.xml"));
                XmlNode node = doc.DocumentElement.SelectSingleNode("/Configuration/UI/mmf");
                mmfSize = checked(Int32.Parse(node.InnerText)*1024*1024);
                createMemoryMappedFile(mmapFile);

            }
        }
        /// <summary>
        /// mmfsize is in megabytes here, unlike the two-argument constructor, which takes bytes.
        /// </summary>
        public MMF(int mmfsize)
        {
            path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            mmapFile = Path.Combine(path, "mmap.dat");
            
            if (!File.Exists(mmapFile))
            {
                mmfSize = checked(1024 * 1024 * mmfsize);
                using (FileStream fs = System.IO.File.Create(mmapFile))
                {
                    fs.SetLength(mmfSize);
                    fs.Seek(-1, SeekOrigin.End);
                    fs.WriteByte(0xFF);
                }

            }

        }
        /// <summary>
        /// Reads raw bytes from offset 0 as UTF-8; it does not skip the length prefix that
        /// BinaryWriter puts before a string.
        /// </summary>
        public string readMMF(int length)
        {           

            using (MemoryMappedFile memoryMappedFile = MemoryMappedFile.CreateFromFile(mmapFile))
            {
                using (MemoryMappedViewStream stream = memoryMappedFile.CreateViewStream())
                {                    
                    stream.Seek(0, SeekOrigin.Begin);
                    using (BinaryReader reader = new BinaryReader(stream))
                    {
                        byte[] buffer = new byte[length];
                        try
                        {
                            buffer = reader.ReadBytes(length);
                            return Encoding.UTF8.GetString(buffer);
                        }
                        catch
                        {
                            return null;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// BinaryWriter.Write(string) writes a 7-bit-encoded byte count and then UTF-8 bytes at
        /// offset 0, so a reader must decode that prefix first.
        /// </summary>
        public void writeMMF(StringBuilder sbValue)
        {
            string strValue = sbValue.ToString();             
            using (MemoryMappedFile memoryMappedFile = MemoryMappedFile.CreateFromFile(mmapFile))
            {

                using (MemoryMappedViewStream stream = memoryMappedFile.CreateViewStream())
                {
                    using (BinaryWriter writer = new BinaryWriter(stream))
                    {
                        writer.Write(strValue);
                    }
                }
            }
        }
        /// <summary>
        /// Writes the chars as UTF-8 with no length prefix, unlike the StringBuilder overload.
        /// </summary>
        public void writeMMF(char[] value)
        {
            using (MemoryMappedFile memoryMappedFile = MemoryMappedFile.CreateFromFile(mmapFile))
            {
                using (MemoryMappedViewStream stream = memoryMappedFile.CreateViewStream())
                {
                    using (BinaryWriter writer = new BinaryWriter(stream))
                    {
                        writer.Write(value);
                    }
                }
            }
        }
        /// <summary>
        /// Zeroes the first length bytes; length above the view size throws.
        /// </summary>
        public void clearMMF(int length)
        {
            using (MemoryMappedFile memoryMappedFile = MemoryMappedFile.CreateFromFile(mmapFile))
            {
                using (MemoryMappedViewStream stream = memoryMappedFile.CreateViewStream())
                {
                    using (BinaryWriter writer = new BinaryWriter(stream))
                    {
                        writer.BaseStream.Seek(0, SeekOrigin.Begin);
                        byte[] buffer = new byte[length];
                        writer.BaseStream.Write(buffer, 0, length);
                        writer.BaseStream.Seek(0, SeekOrigin.Begin);
                    }
                }
            }
        }
    }
}
