using System;
using System.IO;
using System.Text;

namespace Yaulw.File
{
    /// <summary>
    /// Writes text lines to one file; an empty name takes the running program's name and an
    /// empty folder the system's temp folder.
    /// </summary>
    public class FileWriter
    {
        private bool _bAppend = true;

        public string FileNameNPath { get; private set; }

        public FileWriter(string FileName, string FileType, string DirectoryPath, bool bAppend)
        {
            if (String.IsNullOrEmpty(FileName))
                FileName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
            if (String.IsNullOrEmpty(DirectoryPath))
                DirectoryPath = Path.GetTempPath();

            FileNameNPath = Path.Combine(DirectoryPath, FileName + "." + FileType);
            _bAppend = bAppend;
        }

        public void DeleteFile()
        {
            if (System.IO.File.Exists(FileNameNPath))
                System.IO.File.Delete(FileNameNPath);
        }

        /// <summary>
        /// Writes the line in UTF-8 without a byte order mark, so cmd.exe reads a bat file's
        /// first line as it is.
        /// </summary>
        public void WriteLineUTF8(string line)
        {
            using (StreamWriter writer = new StreamWriter(FileNameNPath, _bAppend, new UTF8Encoding(false)))
                writer.WriteLine(line);
        }
    }
}
