/*
 * Turns a semicolon-separated text file into PeopleStatsDataSet records. Init stores the path, and
 * GetData then reads every line as ticks;gender;age. GetData returns null when Init has not
 * accepted a path, or when reading the file or parsing any line fails.
 */
using System;
using SolneDor.Base;
using System.Collections.Generic;
using System.IO;

namespace SolneDor.Controls
{
    public class PeopleStatsCsvParser : IPeopleStatsParser
    {
        private bool InitDone = false;

        public string PathToFile { get; protected set; }

        public void Init(string path)
        {
            // An empty path is rejected and leaves the parser uninitialised; a null path is
            // accepted, and the read in GetData then fails and yields null.
            if (path != string.Empty && path != "")
            {
                PathToFile = path;
                InitDone = true;
            }
        }

        public ICollection<PeopleStatsDataSet> GetData()
        {
            if (InitDone)
            {
                List<PeopleStatsDataSet> data = new List<PeopleStatsDataSet>();
                try
                {
                    foreach (string line in File.ReadAllLines(PathToFile))
                    {
                        string[] splitted = line.Split(';');
                        PeopleStatsDataSet item = new PeopleStatsDataSet();
                        item.TimeAsTicks = long.Parse(splitted[0]);

                        // Gender is matched ignoring case; any other text leaves Type at its
                        // default value.
                        if (splitted[1].ToLower().Equals("male"))
                        {
                            item.Type = TrackingDataTargetClassificationSubtypeHuman.Male;
                        }
                        else if (splitted[1].ToLower().Equals("female"))
                        {
                            item.Type = TrackingDataTargetClassificationSubtypeHuman.Female;
                        }
                        item.Age = double.Parse(splitted[2]);
                        data.Add(item);
                    }
                }
                catch
                {
                    // Any failure, such as a line with fewer than three fields or a non-numeric
                    // value, discards all rows parsed so far.
                    return null;
                }
                return data;
            }
            return null;
        }
    }
}
