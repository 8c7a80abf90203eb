/*
 * Saves rule-break frames as JPEG files at Root + "images" \ yyyyMMdd \ rule name \ HHmmssfff.jpg,
 * and removes old ones. Root is joined to "images" without a separator, so a Root of C:\va\ gives
 * C:\va\images. InitCleanDir starts an hourly timer and runs one cleanup at once. Each cleanup
 * runs at most once per calendar day: for every listed rule it deletes that rule's folder inside
 * day folders old enough, then removes day folders left with no subfolders.
 */
using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Timers;

namespace SolneDor.VersatileApplicationBase.VaCommon
{
    public class VaFileWriter
    {
        private ILogger _log = LoggerFactory.GetLogger(typeof(VaFileWriter));
        public String Root = "";
        /// <summary>
        /// A value of 0 makes CleanDir return without deleting anything.
        /// </summary>
        private int _deleteAfterDays = 5;
        public List<string> RuleNames = new List<string>();
        public bool DeletionInitialized = false;
        public Timer DeletionTimer;
        /// <summary>
        /// The early start value lets the first CleanDir run proceed and suppresses its "Previous
        /// Deletion" line.
        /// </summary>
        public DateTime LastDeletion = new DateTime(1990, 1, 1);

        private String _levelOne = "images";

        public void AddRulenameForDeletion(string rulename)
        {
            // Duplicate names are ignored, so each rule folder is visited once per run.
            if (!RuleNames.Contains(rulename))
                RuleNames.Add(rulename);
        }

        public void InitCleanDir(int deleteafterdays, List<string> rulenames)
        {
            DeletionInitialized = true;
            _deleteAfterDays = deleteafterdays;
            // The caller's list is kept by reference and replaces any names added earlier through
            // AddRulenameForDeletion.
            RuleNames = rulenames;
            // Only the first call creates the timer and runs an immediate cleanup; later calls
            // just update the day count and the names.
            if (DeletionTimer == null)
            {
                // Hourly tick. Combined with the once-per-day check in CleanDir, deletion happens
                // on the first tick after the date changes.
                DeletionTimer = new Timer { Interval = 1000 * 60 * 60 };
                DeletionTimer.Elapsed += DeletionTimer_Elapsed;
                DeletionTimer.Enabled = true;
                DeletionTimer.Start();
                CleanDir();
            }
        }


        protected void DeletionTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            CleanDir();
        }

        public void LogMe(String s)
        {
            _log.Info("","Automatic file deletion: " + s);
        }

        private void CleanDir()
        {
            if (_deleteAfterDays == 0)
                return;
            try
            {
                // Compares calendar dates, so after a run, later ticks on the same day do nothing.
                if (LastDeletion.Date < DateTime.Now.Date)
                {
                    LogMe("Starting Deletion of all exported images older than " + _deleteAfterDays.ToString() + " days."); 
                    foreach (String dir in RuleNames)
                    {
                        DeleteOlder(_deleteAfterDays, dir);
                    }

                    if (!LastDeletion.Equals(new DateTime(1990, 1, 1)))
                        LogMe("Previous Deletion: " + LastDeletion.ToString());
                    LastDeletion = DateTime.Now;
                    LogMe("Last Deletion: " + LastDeletion.ToString());
                }
            }
            catch (Exception e)
            {
                // An exception stops the run before LastDeletion is updated, so the next hourly
                // tick tries again.
                _log.Error("","Deleting exported images failed: " + e.Message);
            }
        }

        public void DeleteOlder(int days, string name)
        {
            string[] directories = GetLevelTwoDirs();
            if (directories != null)
                foreach (string folder in directories)
                {
                    //Check if it is older then input param
                    LogMe("Found: " + folder);
                    // Example: with days 5 on the 10th, folders created on the 5th or earlier
                    // qualify. The test uses each folder's creation time, not its yyyyMMdd name.
                    if (DateTime.Now.Date - new TimeSpan(days, 0, 0, 0) >= Directory.GetCreationTime(folder).Date)
                    {
                        try
                        {
                            if (Directory.Exists(folder + "\\" + name))
                            {
                                Directory.Delete(folder + "\\" + name, true);
                                LogMe("Delete: " + folder + "\\" + name);
                            }
                        }
                        catch (Exception e)
                        {
                            LogMe("failed: " + e.Message);
                        }
                        
                    }

                    if (Directory.GetDirectories(folder).Length == 0)// this condition fits only for old versions, because the level 2 folder (rule folder) isn't deleted before.
                    {
                        try
                        {
                            // Loose files are removed first because Directory.Delete without the
                            // recursive flag needs an empty directory.
                            foreach(string file in Directory.GetFiles(folder))
                            {
                                File.Delete(file);
                            }
                            Directory.Delete(folder);
                            LogMe("Remove " + folder + " because it is empty now.");
                        }
                        catch (Exception e)
                        {
                            LogMe(e.Message);
                        }
                    }
                }
        }

        public string[] GetLevelTwoDirs()
        {
            try
            {
                return Directory.GetDirectories(Root + _levelOne);
            }
            catch
            {
                // Null, for example when the images folder does not exist yet, makes DeleteOlder
                // skip everything.
                return null;
            }
        }

        public void CheckRoot()
        {
            if (!Directory.Exists(Root + this._levelOne))
                Directory.CreateDirectory(Root + this._levelOne);
            var currentDir = new DirectoryInfo(Root + _levelOne);
            var directories = currentDir.GetDirectories();
        }

        /// <summary>
        /// Each folder level is created as needed before saving. The file name has millisecond
        /// resolution, so two frames for one rule in the same millisecond map to the same path.
        /// </summary>
        public void Write(string ruleName, Image frame)
        {
            CheckRoot();
            var dName = CreateDName();
            dName = CreateDirectory(dName);
            dName = CreateSubDirectory(dName, ruleName);
            frame.Save(dName + "\\" + CreateFName() + ".jpg", ImageFormat.Jpeg);
        }


        private String CreateSubDirectory(String path, String name)
        {
            String returnString = path + "\\" + name;

            if (!Directory.Exists(returnString))
                Directory.CreateDirectory(returnString);

            return returnString;
        }

        private String CreateDirectory(String name)
        {
            String returnString = Root + _levelOne + "\\" + name;

            if (!Directory.Exists(returnString))
                Directory.CreateDirectory(returnString);

            return returnString;
        }

        private String CreateDName()
        {
            // The day folder uses local time, which is also the clock CleanDir compares against.
            return DateTime.Now.ToString("yyyyMMdd");
        }

        private String CreateFName()
        {
            return DateTime.Now.ToString("HHmmssfff");
        }
    }
}
