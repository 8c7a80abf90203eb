/*
 * Collects up to ten samples of recognition processing time and letter height, then logs their
 * minimum, average and maximum once. Add stores samples until the list holds NumberOfEntries. The
 * first Add after that runs DoCalculation and sets Wrote. Restart empties the list but leaves
 * Wrote set, so after the first report further calls to Add only discard samples.
 */
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.LicensePlateAndContainerRecognition
{
    public class LPRAnalyseObject
    {
        public int ProcessingTime;
        public int Slope;
        public int Slant;
        public int LetterHeight;

        public LPRAnalyseObject(long time, int letterHeight)
        {
            // The long time value is narrowed to int for storage.
            ProcessingTime = (int)time;
            LetterHeight = letterHeight;
        }
    }

    public class LPRAnalyser
    {
        public const int NumberOfEntries = 10;
        private ILogger _log = LoggerFactory.GetLogger(typeof(LPRAnalyser));
        public List<LPRAnalyseObject> MyList = new List<LPRAnalyseObject>();

        public bool Wrote = false;

        public void Restart()
        {
            MyList.Clear();
        }

        public void Add(LPRAnalyseObject o)
        {
            // The sample arriving when the list is already full is not stored; it only triggers
            // the report.
            if (MyList.Count < NumberOfEntries)
            {
                MyList.Add(o);
            }
            else
            {
                if (!Wrote)
                {
                    Wrote = true;
                    // Called only when the list holds ten entries, so the divisions below never
                    // see a count of zero.
                    DoCalculation();
                }
            }

        }

        private void DoCalculation()
        {
            int letterHeightSum = 0;
            int letterHeightMin = int.MaxValue;
            // Starts at 0, so the maximum is correct as long as heights are not negative.
            int letterheightMax = 0;

            int processingTimeSum = 0;
            int processingTimeMin = int.MaxValue;
            int processingTimeMax = 0;

            foreach (var lprAnalyseObject in MyList)
            {
                letterHeightSum = letterHeightSum + lprAnalyseObject.LetterHeight;
                processingTimeSum = processingTimeSum + lprAnalyseObject.ProcessingTime;

                letterHeightMin = System.Math.Min(letterHeightMin, lprAnalyseObject.LetterHeight);
                letterheightMax = System.Math.Max(letterheightMax, lprAnalyseObject.LetterHeight);

                processingTimeMin = System.Math.Min(processingTimeMin, lprAnalyseObject.ProcessingTime);
                processingTimeMax = System.Math.Max(processingTimeMax, lprAnalyseObject.ProcessingTime);
            }

            // Integer division truncates. For example, processing times summing to 145 over 10
            // samples give an average of 14.
            int processingTimeAverage = processingTimeSum / MyList.Count;
            int letterHeightAverage = letterHeightSum / MyList.Count;

            _log.Info("LPRAnalyzer", "***************************");
            _log.Info("LPRAnalyzer", $"ProcessingTime Min Av. Max in ms: {processingTimeMin} {processingTimeAverage} {processingTimeMax}");
            _log.Info("LPRAnalyzer", $"Letterheight   Min Av. Max in px: {letterHeightMin} {letterHeightAverage} {letterheightMax}");
            _log.Info("LPRAnalyzer", "***************************");
        }
    }
}
