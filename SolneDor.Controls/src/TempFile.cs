/*
 * Creates an empty, uniquely named temporary file on construction and removes it when the object
 * is finalized.
 */
using System.IO;

namespace SolneDor.Controls
{
    public class TempFile
    {
        private string _fileNameProperty;

        public string FileName
        {
            get
            {
                return _fileNameProperty;
            }

            private set
            {
                _fileNameProperty = value;
            }
        }

        public TempFile()
        {
            this.FileName = Path.GetTempFileName();
            FileInfo file = new FileInfo(this.FileName);
            file.Attributes = FileAttributes.Temporary;
        }

        /// <summary>
        /// Deletion waits for garbage collection, so the file can outlive the last reference for an
        /// unpredictable time.
        /// </summary>
        ~TempFile()
        {
            if(File.Exists(this.FileName))
            {
                File.Delete(this.FileName);
            }
        }
    }
}
