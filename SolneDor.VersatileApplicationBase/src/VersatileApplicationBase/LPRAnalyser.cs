/*
 * Collects up to ten LPRAnalyseObject samples and, once the list is full, logs a single summary of
 * the minimum, average and maximum processing time and letter height.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.VersatileApplicationBase
{
    public class LPRAnalyser
    {
        public const int NumberOfEntries = 10;

        private Base.Logger Log = Base.LoggerFactory.GetLogger(typeof(LPRAnalyser));

        public List<LPRAnalyseObject> MyList = new List<LPRAnalyseObject>();
        public bool Wrote;

        public void Restart()
        {
            MyList.Clear();
        }

        public void Add(LPRAnalyseObject o)
        {
            // Samples past the tenth are not stored; the first one that arrives with the list full
            // triggers the calculation, and Wrote stops later arrivals from repeating it.
            if (MyList.Count < NumberOfEntries)
            {
                MyList.Add(o);
            }
            else
            {
                if (!Wrote)
                {
                    Wrote = true;
                    DoCalculation();
                }
            }
        }

        private void DoCalculation()
        {
            int sum = 0;
            int sum2 = 0;
            // Minimums start at int.MaxValue and maximums at 0 so the first sample replaces both.
            int lowestLH = int.MaxValue;
            int highestLH = 0;

            int sumPT = 0;
            int avPT = 0;
            
            int lowestPT = int.MaxValue;
            int highestPT = 0;

            foreach (LPRAnalyseObject o in MyList)
            {
                sum += o.LetterHeight;
                sumPT += o.ProcessingTime;

                lowestLH = Math.Min(lowestLH, o.LetterHeight);
                highestLH = Math.Max(highestLH, o.LetterHeight);

                lowestPT = Math.Min(lowestPT, o.ProcessingTime);
                highestPT = Math.Max(highestPT, o.ProcessingTime);
            }

            // Averages use integer division and truncate: letter heights summing to 205 over 10
            // entries give 20. When reached through Add the list holds 10 entries, so the divisor
            // is not zero.
            avPT = sumPT / MyList.Count;

            sum2 = sum / MyList.Count;

            Log.Info("LPRAnalyzer", "***************************");
            Log.Info("LPRAnalyzer", string.Format("ProcessingTime Min Av. Max in ms: {0} {1} {2}", lowestPT, avPT, highestPT));
            Log.Info("LPRAnalyzer", string.Format("Letterheight   Min Av. Max in px: {0} {1} {2}", lowestLH, sum2, highestLH));
            Log.Info("LPRAnalyzer", "***************************");

        }
    }
}
