/*
 * Appends trace messages, each prefixed with the local time, to one file, and keeps that file
 * under a size limit. Before every write the size is checked, and an oversized file is renamed to
 * a ".old" copy. WriteLine adds a newline and routes through Write.
 */
using System.Diagnostics;
using System;
using System.IO;


namespace MiteTec.Utility.Tracing
{
    public class MiteTecTraceFileListener : TraceListener
    {
        private string _fileName;
        private int _fileSizeKb;

        // Constructors ---------------------------------------------
        public MiteTecTraceFileListener(string fileName, int fileSizeKb)
        {
            _fileName = fileName;
            _fileSizeKb = fileSizeKb;
        }

        private FileStream OpenFile()
        {
            return new FileStream(_fileName, FileMode.Append, FileAccess.Write, FileShare.Write);
        }

        private void CheckAndReset()
        {
            FileInfo fInfo = new FileInfo(_fileName);
            // Multiplying by 1024L makes the product a long, so large limits don't overflow int.
            // For example, 500 gives 512000 bytes, and a 512001-byte file is rotated.
            if (fInfo.Exists && fInfo.Length > _fileSizeKb * 1024L)
            {
                string oldFileName = string.Format("{0}.old", _fileName);
                if (File.Exists(oldFileName))
                {
                    // File.Move throws if the target exists, so the previous copy is removed
                    // first; only one older generation is kept.
                    File.Delete(oldFileName);
                }
                File.Move(_fileName, oldFileName);
            }
        }

        private void CloseFile(FileStream fileStream)
        {
            if (fileStream != null) 
            { 
                fileStream.Flush();
                fileStream.Close(); 
                fileStream.Dispose(); 
                fileStream = null;
            }
        }

        public override void Write(string message)
        {
            CheckAndReset();
            // Append mode creates a new file when rotation has just moved the old one away.
            using (StreamWriter w = new StreamWriter(_fileName, true))
            {
                w.Write(string.Format("{0} {1}", DateTime.Now.ToString(), message));
                w.Flush();
                w.Close();
            }
        }

        public override void WriteLine(string message)
        {
            Write(string.Format("{0}{1}", message, Environment.NewLine));
        }
    }
}
