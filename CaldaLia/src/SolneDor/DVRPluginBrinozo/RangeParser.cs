using SolneDor.DVRPluginAPI;
using SolneDor.DVRPluginBase;
using System;
using System.Collections.Generic;

namespace SolneDor.DVRPluginBrinozo
{
    public class RangeParser
    {
        public static string LogRanges(Dictionary<int, List<DVRRange>> RangesOfCameras)
        {
            string result = "";

            // Assumes keys run contiguously from 0 to Count-1, as GenerateRangesFromBitmasks
            // produces; a missing key throws.
            for (int i = 0; i < RangesOfCameras.Count; i++)
            {
                foreach (DVRRange range in RangesOfCameras[i])
                {
                    DateTime begin = TimeConverter.LongToDateTime(range.Start);
                    result += "CamID: " + i + " Start: " + range.Start + " " + TimeConverter.DateTimeToStringWithMillisec(TimeConverter.LongToDateTime(range.Start)) + " Stop: " + range.Stop + " " + TimeConverter.DateTimeToStringWithMillisec(TimeConverter.LongToDateTime(range.Stop)) + "\r\n";
                }
            }
            return result;
        }


        /// <summary>
        /// Builds one range list per camera from per-minute recording bitmasks; bit i of each mask
        /// is camera i. Any existing entries for those keys are replaced. Example: start 1000,
        /// masks 1,1,0 gives camera 0 one range 1000000 to 1119999.
        /// </summary>
        public static void GenerateRangesFromBitmasks(int numberOfChannels, ulong[] standardRecs, long startTimestamp, ref Dictionary<int, List<DVRRange>> RangesOfCameras)
        {
            // Dictionary for ranges of all cameras
            for (int i = 0; i < numberOfChannels; ++i)
            {
                RangesOfCameras[i] = new List<DVRRange>();
            }

            // Generate a list of ranges for every camera
            foreach (ulong standardRec in standardRecs) // All intervals
            {
                for (int i = 0; i < numberOfChannels; ++i) // Go through every cam for actual interval
                {
                    var camList = RangesOfCameras[i]; // Ranges of actual cam form all cams dict
                    // The shift is on a 64-bit value, so channels 0 to 63 each test their own bit.
                    if ((standardRec & (1UL << i)) != 0)
                    {
                        if (camList.Count == 0) // First range entry
                        {
                            DVRRange newRange = new DVRRange();
                            // Timestamps here are seconds; ranges are stored in milliseconds.
                            newRange.Start = startTimestamp * 1000;
                            camList.Add(newRange); // Start new range
                        }
                        else
                        {
                            DVRRange lastRange2 = camList[camList.Count - 1];
                            // Relies on a new DVRRange having Stop equal to -1; a range with both
                            // ends set is closed, so a recorded minute opens a new one.
                            if ((lastRange2.Start != -1) && (lastRange2.Stop != -1))
                            {
                                DVRRange newRange = new DVRRange();
                                newRange.Start = startTimestamp * 1000;
                                camList.Add(newRange); // Camera was off in the last range so start a new one
                            }
                        }
                    }
                    else
                    {
                        if (camList.Count != 0)
                        {
                            var lastRange = camList[camList.Count - 1];
                            if ((lastRange.Start != -1) && (lastRange.Stop == -1))
                            {
                                // Closes the open range one millisecond before this unrecorded
                                // minute begins.
                                lastRange.Stop = (startTimestamp * 1000) - 1; // Stop of range is this missing interval
                            }
                        }
                    }

                }

                // Add next intervall to timestamp
                startTimestamp = startTimestamp + 60;
            }

            // Correct all stops that were not set
            for (int i = 0; i < numberOfChannels; ++i) // Go through every cam
            {
                var camList = RangesOfCameras[i]; // Ranges of actual cam form all cams dict
                if (camList.Count != 0)
                {
                    var lastRange = camList[camList.Count - 1];
                    if (lastRange.Stop == -1)
                    {
                        // After the loop startTimestamp is the end of the last interval, so a
                        // camera still recording at the end is closed there.
                        lastRange.Stop = (startTimestamp * 1000) - 1; // Stop of range is the end of the last interval
                    }
                }
            }
        }
    }
}
