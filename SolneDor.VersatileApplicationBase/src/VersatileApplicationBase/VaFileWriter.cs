using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Timers;
using SolneDor.Base;
using SolneDor.Media;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Saves rule snapshots as Root + "images\&lt;yyyyMMdd&gt;\&lt;rule&gt;\&lt;HHmmssfff&gt;.jpg"
    /// and removes day folders older than DeleteAfterDays.
    /// </summary>
    public class VaFileWriter
    {
        #region Fields

        private Logger Log = LoggerFactory.GetLogger(typeof(VaFileWriter));

        #endregion

        #region Constructor, Destructor

        public VaFileWriter()
        {
        }

        #endregion

        #region Other

        /// <summary>
        /// Root is joined to "images" with no separator, so it must end with a path separator.
        /// </summary>
        public string Root = "";
        public List<string> RuleNames = new List<string>();

        public DateTime LastDeletion = new DateTime(1990, 1, 1);
        public bool DeletionInitialized = false;
        public Timer DeletionTimer;

        private string Name = "";
        private int DeleteAfterDays = 5;
        private string LevelOne = "images";

        public void AddRulenameForDeletion(string rulename)
        {
            if (!RuleNames.Contains(rulename))
            {
                RuleNames.Add(rulename);
            }
        }

        /// <summary>
        /// The given list replaces RuleNames, so it is shared with the caller. The timer and the
        /// first cleanup start only on the first call; later calls only update the settings.
        /// </summary>
        public void InitCleanDir(int deleteafterdays, List<String> Rulenames)
        {
            DeletionInitialized = true;
            DeleteAfterDays = deleteafterdays;
            RuleNames = Rulenames;
            if (DeletionTimer == null)
            {
                DeletionTimer = new Timer(3600 * 1000); // one hour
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

        public void LogMe(string s)
        {
            Log.Info("", "Automatic file deletion: " + s);
        }

        private void CleanDir()
        {
            // A value of 0 turns deletion off. Cleanup runs at most once per calendar day, even
            // though the timer fires every hour.
            if (DeleteAfterDays == 0) return;
            try
            {
                if (LastDeletion.Date < DateTime.Now.Date)
                {
                    LogMe("Starting Deletion of all exported images older than " + DeleteAfterDays + " days.");

                    foreach (string rn in RuleNames)
                    {
                        DeleteOlder(DeleteAfterDays, rn);
                    }
                    // 1990-01-01 is the value that means no deletion has happened yet.
                    if (!LastDeletion.Equals(new DateTime(1990, 1, 1)))
                    {
                        LogMe("Previous Deletion: " + LastDeletion.ToString());
                    }

                    LastDeletion = DateTime.Now;
                    LogMe("Last Deletion: " + LastDeletion.ToString());
                }
            }
            catch (Exception e)
            {
                Log.Error("", "Deleting exported images failed: " + e.Message);
            }
        }

        /// <summary>
        /// Deletes a rule's folder when its day folder's creation date is at least the given number
        /// of days old. Example: with days=5 on the 10th, a day folder created on the 5th or
        /// earlier qualifies. After that, any day folder without subfolders has its files removed
        /// and is deleted itself.
        /// </summary>
        public void DeleteOlder(int days, string name)
        {
            string[] dirs = GetLevelTwoDirs();

            if (dirs != null)
            {
                foreach (String MdirName in dirs)
                {
                    LogMe("Found: " + MdirName);
                    // The folder's creation time is used, not the date in its name, so copied or
                    // recreated folders count from the time they were created.
                    if (System.DateTime.Now.Date - new System.TimeSpan(days, 0, 0, 0, 0) >= Directory.GetCreationTime(MdirName).Date)
                    {
                        try
                        {
                            if (Directory.Exists(MdirName + "\\" + name))
                            {
                                Directory.Delete(MdirName + "\\" + name, true);
                                LogMe("Delete: " + MdirName + "\\" + name);
                            }

                        }
                        catch (Exception e)
                        {
                            LogMe("failed: " + e.Message);
                        }
                    }

                    if (System.IO.Directory.GetDirectories(MdirName).Length == 0)
                    {
                        try
                        {
                            foreach (String file in System.IO.Directory.GetFiles(MdirName))
                            {
                                System.IO.File.Delete(file);
                            }

                            System.IO.Directory.Delete(MdirName);
                            LogMe("Remove " + MdirName + " because it is empty now.");
                        }
                        catch (Exception e)
                        {
                            LogMe(e.Message);
                        }
                    }
                }
            }
        }

        public string[] GetLevelTwoDirs()
        {
            try
            {
                // Returns null if the folder is missing or unreadable, and DeleteOlder then does
                // nothing.
                return Directory.GetDirectories(Root + LevelOne);
            }
            catch
            {
                return null;
            }
        }

        public void CheckRoot()
        {
            if (!Directory.Exists(Root + LevelOne))
            {
                Directory.CreateDirectory(Root + LevelOne);
            }

            DirectoryInfo di = new DirectoryInfo(Root + LevelOne);

            DirectoryInfo[] dirs = di.GetDirectories();
        }

        #endregion

        #region Image Writing

        /// <summary>
        /// Creates the Directory for all images that belong to the same daymounth,
        /// then creates a Subdirectory for all images that belong to the same rule
        /// and writes the image inside it, named by the hour of creation.
        /// jpg format is used to save.
        /// </summary>
        /// <param name="CamName"></param>
        /// <param name="frame"></param>
        [Obsolete]
        public void Write(string CamName, byte[] frame)
        {
            System.Drawing.Image img = ImageProcessing.ConvertBgrbyteArrayToImage(frame, false, 640, 480);
            Write(CamName, img);
        }

        /// <summary>
        /// The file name only has millisecond resolution, so two images for the same rule in the
        /// same millisecond overwrite each other. Name is set here but not read in this class.
        /// </summary>
        public void Write(string RuleName, System.Drawing.Image frame)
        {
            Name = RuleName;

            string fName = "";

            CheckRoot();

            //Creates directory
            fName = CreateDName();
            fName = CreateDirectory(fName);

            //Creates Subdirectory
            fName = CreateSubDirectory(fName, RuleName);

            //Creates File
            frame.Save(fName + "\\" + CreateFName() + ".jpg", ImageFormat.Jpeg);
        }

        /// <summary>
        /// Creates a Subdirectory if it does not exist
        /// </summary>
        /// <param name="path">The path to the directory holding the Subdirectory.</param>
        /// <param name="name">The name of subdirecotry which is to be created.</param>
        /// <returns>returns the path/name of subdirectory</returns>
        private string CreateSubDirectory(string path, string name)
        {
            string cams = path + "\\" + name;
            if (!Directory.Exists(cams))
            {
                Directory.CreateDirectory(cams);
            }
            return cams;
        }

        /// <summary>
        /// Creates the Directory in the Root direcotry with provided name
        /// if it does not already exist.
        /// </summary>
        /// <param name="name"> The name of the directory which is to be created.</param>
        /// <returns>returns the path/name of the directory</returns>
        private string CreateDirectory(string name)
        {
            string path = Root + LevelOne + "\\" + name;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        /// <summary>
        /// Obtains the current date, so that the name for directories
        /// can be created.
        /// </summary>
        /// <returns>Directory name consisting of year, month and day.</returns>
        private string CreateDName()
        {
            return DateTime.Now.ToString("yyyyMMdd");
        }

        /// <summary>
        /// Obtains the current time, so that the name for files
        /// can be created.
        /// </summary>
        /// <returns>File name consisting of hours, minutes, seconds and milliseconds.</returns>
        private string CreateFName()
        {
            return DateTime.Now.ToString("HHmmssfff");
        }

        #endregion
    }
}
