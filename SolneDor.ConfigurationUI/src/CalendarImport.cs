using System;
using System.Collections.Generic;
using System.IO;

namespace SolneDor.ConfigurationUI
{
    public class CalendarImport
    {
        /// <summary>
        /// A date line has exactly two comma-separated parts, and only the second, parsed with the
        /// current culture, is used; e.g. "Mon,2024-01-01".
        /// </summary>
        private bool TryImportLine(string line, out DateTime date)
        {
            date = DateTime.MinValue;

            var dayAndDate = line.Split(',');
            if (dayAndDate.Length != 2)
            {
                return false;
            }

            return DateTime.TryParse(dayAndDate[1], out date);
        }

        /// <summary>
        /// Returns a list of all available schemes in the import file.
        /// </summary>
        /// <param name="filename">The import file</param>
        /// <returns></returns>
        public List<string> Parse(string filename)
        {
            var schemes = new List<string>();
            var lines = File.ReadAllLines(filename);
            foreach (var line in lines)
            {
                // Scheme headers are whole lines starting with "[", returned including the
                // brackets and any trailing text.
                if(line.StartsWith("["))
                {
                    schemes.Add(line);
                }
            }
            return schemes;    
        }

        /// <summary>
        /// Imports the scheme with the given name from the given filename and returns the list of dates.
        /// </summary>
        /// <param name="filename">The import file</param>
        /// <param name="schemes">The selected scheme</param>
        /// <returns></returns>
        public List<DateTime> Import(string filename, List<string> schemes)
        {
            var dates = new List<DateTime>();
            var readLines = false;
            var lines = File.ReadAllLines(filename);
            
            foreach (var line in lines)
            {
                if (line.StartsWith("["))
                {
                    // Each header turns reading on or off, so dates are collected only under
                    // headers in the selected list; lines before the first header are ignored.
                    readLines = schemes.Contains(line);
                }
                else if (readLines && TryImportLine(line, out DateTime date))
                {
                    dates.Add(date);
                }
            }

            return dates;
        }
    }
}
