using System;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using System.Text;
using System.Threading;

namespace OcularisSharedTools
{
    /// <summary>
    /// Reads the login tokens that another process shares in a named memory-mapped file. The file
    /// holds UTF-8 text, one "guid&amp;token" entry a line, ended by a NUL; the named mutex guards
    /// each read.
    /// </summary>
    public class MMFUtils
    {
        private readonly string _mmfName;
        private readonly string _mutexName;
        private MemoryMappedFile _mmf;
        private Mutex _mutex;

        public MMFUtils(string mmfName, string mutexName)
        {
            _mmfName = mmfName;
            _mutexName = mutexName;
        }

        /// <summary>
        /// False when no process has created the file.
        /// </summary>
        public bool OpenMemoryMapFile()
        {
            try
            {
                _mmf = MemoryMappedFile.OpenExisting(_mmfName, MemoryMappedFileRights.Read);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void CreateMutex()
        {
            _mutex = new Mutex(false, _mutexName);
        }

        public List<string> GetCurrentEntries()
        {
            List<string> entries = new List<string>();
            if (_mmf == null)
            {
                return entries;
            }
            if (_mutex != null)
            {
                _mutex.WaitOne();
            }
            try
            {
                using (MemoryMappedViewStream view = _mmf.CreateViewStream(0, 0, MemoryMappedFileAccess.Read))
                {
                    byte[] data = new byte[view.Length];
                    int length = view.Read(data, 0, data.Length);
                    string text = Encoding.UTF8.GetString(data, 0, length);
                    int end = text.IndexOf('\0');
                    if (end >= 0)
                    {
                        text = text.Substring(0, end);
                    }
                    foreach (string line in text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        entries.Add(line);
                    }
                }
            }
            finally
            {
                if (_mutex != null)
                {
                    _mutex.ReleaseMutex();
                }
            }
            return entries;
        }

        public void Destroy()
        {
            if (_mmf != null)
            {
                _mmf.Dispose();
                _mmf = null;
            }
            if (_mutex != null)
            {
                _mutex.Dispose();
                _mutex = null;
            }
        }
    }
}
