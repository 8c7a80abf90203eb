/*
 * Holds the figures gathered during one export and renders them as a multi-line summary: the
 * requested region, the span of timestamps actually covered, three duration values, frame counts
 * and the runtime with its speedup.
 */
using System;
using SolneDor.Base;

namespace SolneDor.Media
{
    public struct AviExportReport
    {
        public long Start;
        public long Stop;
        public long LastPos;
        public long FirstPos;
        public long DurationEst;
        public long DurationDB;
        public long DurationDS;
        public int ExportedFrames;
        public int FrameDiff;
        public int Timespampslookedupahead;
        public TimeSpan Runtime;
        public double Speedup;

        /// <summary>
        /// Share of the requested region covered by exported timestamps: Start 0, Stop 10000,
        /// FirstPos 1000 and LastPos 6000 give 5000 / 10000 * 100 = 50. When Stop equals Start this
        /// is a double division by zero, which yields infinity or NaN instead of throwing.
        /// </summary>
        public double Percent
        {
            get
            {
                long TimeSpan = Stop - Start;
                return (LastPos - FirstPos) / (double)TimeSpan * 100;
            }
        }

        public override string ToString()
        {
            string report = "";

            report += "Export Region: ";
            report += TimeConversion.LongToDateTime(Start).ToString("hh:mm:ss.ffff") + " - ";
            report += TimeConversion.LongToDateTime(Stop).ToString("hh:mm:ss.ffff") + "\n\r";

            report += "Timestamps: ";
            report += TimeConversion.LongToDateTime(FirstPos).ToString("hh:mm:ss.ffff") + " - ";
            report += TimeConversion.LongToDateTime(LastPos).ToString("hh:mm:ss.ffff") + "\n\r";
            
            // Durations are divided by 1000 and rounded to three decimals for the seconds column,
            // so a DurationEst of 12345 prints as 12.345.
            report += "Duration (Est/DB/Avi) (in sec): " + Math.Round((float)DurationEst / 1000d, 3) + " / ";
            report += Math.Round((float)DurationDB / 1000d, 3) + " / ";
            report += Math.Round((float)DurationDS / 1000d, 3) + "\n\r";
 
            report += ExportedFrames + " Frames"+" (" + FrameDiff + " Frames missing)\n\r";

            report += "Runningtime: " + Math.Round(Runtime.TotalMinutes, 2) + "min" + " (x " + Math.Round(Speedup, 2) + ")\n\r";
            return report;
        }
    }
}
