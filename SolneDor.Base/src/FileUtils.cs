namespace SolneDor.Base
{
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Collection of file utils.
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        /// Create file path with sanitized file string and returns full path with file extension suffix.
        /// </summary>
        /// <param name="fileNameSeparator">File name separator token, e.g. . or -</param>
        /// <param name="folderPath">Folder path of the file</param>
        /// <param name="extension">File extension</param>
        /// <param name="fileNameSubstrings">File name substrings, which will be joined by name separator</param>
        /// <returns>Sanitized path of user specific file, with file extension suffix</returns>
        public static string CreateFullPath(string fileNameSeparator, string folderPath, string extension, params string[] fileNameSubstrings)
        {
            // Sanitizing runs after the join, so a separator such as "/" or ":" is itself replaced
            // and cannot add a directory level.
            string sanitizedFileName = SanitizeFile(string.Join(fileNameSeparator, fileNameSubstrings));

            return FileUtils.AddFileExtension(Path.Combine(folderPath, sanitizedFileName), extension);
        }


        /// <summary>
        /// Adds a file extension to a path.
        /// </summary>
        /// <param name="path">The path to add the file extension to.</param>
        /// <param name="extension">The file extension to add.</param>
        /// <returns>The file path with the given extension.</returns>
        private static string AddFileExtension(string path, string extension)
        {
            string result;

            // Only the file name is sanitized, so a dot inside it counts as an extension here and
            // the new one is appended instead of replacing it, e.g. "a.b" with "txt" gives
            // "a.b.txt".
            if (Path.HasExtension(path))
            {
                // An extension given with its dot, such as ".txt", is appended as is; without one
                // a dot is inserted.
                if (Path.HasExtension(extension))
                {
                    result = path + extension;
                }
                else
                {
                    result = path + "." + extension;
                }
            }
            else
            {
                // With no existing extension, ChangeExtension adds the dot when needed, so "txt"
                // and ".txt" both give "name.txt".
                result = Path.ChangeExtension(path, extension);
            }

            return result;
        }


        /// <summary>
        /// Combines two or more path elements to a path.
        /// </summary>
        /// <param name="subPaths">An array containing the parts of the path.</param>
        /// <returns>The combined path.</returns>
        public static string CombinePath(params string[] subPaths)
        {
            // Any exception from Path.Combine, such as invalid characters or a null part, yields
            // an empty string rather than propagating.
            try
            {
                if (subPaths == null || subPaths.Length == 0)
                {
                    return string.Empty;
                }

                string formPath = subPaths[0];

                for (int i = 1; i < subPaths.Length; i++)
                {
                    formPath = Path.Combine(formPath, subPaths[i]);
                }

                return formPath;
            }
            catch
            {
                return string.Empty;
            }
        }


        public static string SanitizePath(string path)
        {
            try
            {
                // Only Check if path contains invalid characters. Otherwise Nothing will change in path!
                Path.IsPathRooted(path);
            }
            catch (System.Exception)
            {
                // Do Nothing here continue with path it could be relative!
            }

            // Separators and drive colons are replaced too, so the result is a single name
            // segment, not a usable multi-level path.
            string sanitized = path.Replace('"', '\''); // " << I'am Comment Syntax END

            // Not allowed Characters (eliminate morons)
            sanitized = sanitized.Replace('<', '(');
            sanitized = sanitized.Replace('>', ')');
            sanitized = sanitized.Replace('/', '-');
            sanitized = sanitized.Replace('\\', '-');
            sanitized = sanitized.Replace(':', '_');
            sanitized = sanitized.Replace('*', '_');
            sanitized = sanitized.Replace('?', '_');
            sanitized = sanitized.Replace('|', '_');

            // Attention only a Partly check of the invalid path characters.
            // Works only for the most common file-systems (Ntfs, Fat)!
            // Surely not working for networks paths!!!
            foreach (char invalid in Path.GetInvalidPathChars())
            {
                sanitized = sanitized.Replace(invalid, '_');
            }

            return sanitized;
        }


        /// <summary>
        /// Remove invalid file path characters from a specified file name.
        /// </summary>
        /// <param name="file">source file name</param>
        /// <returns>display file name.</returns>
        public static string SanitizeFile(this string file)
        {
            string sanitized = file.Replace('"', '\'');

            // Not allowed Characters (eliminate morons)
            sanitized = sanitized.Replace('<', '(');
            sanitized = sanitized.Replace('>', ')');
            sanitized = sanitized.Replace('/', '-');
            sanitized = sanitized.Replace('\\', '-');
            sanitized = sanitized.Replace(':', '_');
            sanitized = sanitized.Replace('*', '_');
            sanitized = sanitized.Replace('?', '_');
            sanitized = sanitized.Replace('|', '_');
            // Catches what the explicit list misses, e.g. control characters, using the platform's
            // file-name rules.
            foreach (char invalid in Path.GetInvalidFileNameChars())
            {
                sanitized = sanitized.Replace(invalid, '_');
            }

            return sanitized;
        }

        /// <summary>
        /// Reads the content of file.
        /// </summary>
        /// <param name="fullname">The fullname.</param>
        /// <returns>File content array.</returns>
        public static byte[] ReadFile(string fullname)
        {
            byte[] file;

            try
            {
                // Only a missing file or folder gives an empty array; access, sharing and other IO
                // errors still throw.
                file = File.ReadAllBytes(fullname);
            }
            catch (DirectoryNotFoundException)
            {
                file = new byte[0];
            }
            catch (FileNotFoundException)
            {
                file = new byte[0];
            }

            return file;
        }


        /// <summary>
        /// A worksheet name that the spreadsheet accepts: without the characters : \ / ? * [ ]
        /// and at most 31 characters long.
        /// </summary>
        public static string FilterWorksheetName(string inputName)
        {
            string filteredName = Regex.Replace(inputName ?? string.Empty, @"[:\\/?*\[\]]", "");
            return filteredName.Length > 31 ? filteredName.Substring(0, 31) : filteredName;
        }

        public static string FilterExcelFileName(string inputName)
        {
            // Keeps only ASCII letters, digits and hyphens; dots are removed too, so any extension
            // is lost and an all-symbol name becomes empty.
            string filteredName = Regex.Replace(inputName, "[^a-zA-Z0-9\\-]", "");

            return filteredName;
        }
    }
}
