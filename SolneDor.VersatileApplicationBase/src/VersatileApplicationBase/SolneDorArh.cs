/*
 * Wraps a licence plate recognition engine (cm.cmAnpr) and a reusable image buffer
 * (gallera.gxImage) for one numbered instance, which prefixes its log messages. InitLPR picks the
 * engine through the "default/cmanpr" property, builds the engine and image, applies the
 * gap-to-space setting and records the engine's datafile. GetLP and DoRecon call InitLPR on first
 * use and then reuse the same engine and image on every later call. DoRecon loads image bytes, can
 * first check them with a second engine, and copies the text, confidence, plate type and frame
 * into an LPObject. The plate type is mapped to a CountryCode with the new or old table, depending
 * on the engine version that IsNewArh reads from the datafile string. Most failures are logged and
 * turned into a default result instead of being thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using SolneDor.Base;
using System.IO;
using System.Diagnostics;
using System.Runtime.Serialization.Json;
using System.Reflection;
using SolneDor.Media;

namespace SolneDor.VersatileApplicationBase
{
    public class SolneDorArh
    {
        /// <summary>
        /// Stays -1 until the constructor stores the caller's number; it is only used as a prefix
        /// in log messages.
        /// </summary>
        private int instanceNumber = -1;

        /// <summary>
        /// When true, InitLPR builds both engines from fixed engine strings and DoRecon runs
        /// AnprPre before the main engine; InitLPR resets it to false if AnprPre cannot be created.
        /// </summary>
        private bool IsPreProcessing = false;
        /// <summary>
        /// Set by InitLPR even when engine creation failed, so GetLP and DoRecon do not call
        /// InitLPR again afterwards.
        /// </summary>
        public bool LprIsInit = false;
        public bool CcrIsInit = false;

        /// <summary>
        /// Main engine, replaced on each successful InitLPR; if construction throws, the previous
        /// value (possibly null) stays in place.
        /// </summary>
        public cm.cmAnpr Anpr;
        public cm.cmAnpr AnprPre;
        private Logger Log = LoggerFactory.GetLogger(typeof(SolneDorArh));

        /// <summary>
        /// Restarted by every InitLPR and fed one sample per recognised plate by DoRecon.
        /// </summary>
        private LPRAnalyser Analyzer = new LPRAnalyser();

        /// <summary>
        /// Starts as true; InitLPR, GetLP and SetGapToSpace push it to the engine as the
        /// "gaptospace" property "1" or "0".
        /// </summary>
        public bool GapToSpace = true;

        /// <summary>
        /// Created by InitLPR and reused by every GetLP and DoRecon call on this instance.
        /// </summary>
        public gallera.gxImage Image;

        /// <summary>
        /// Holds the datafile of the last engine read in InitLPR, which is AnprPre's when
        /// preprocessing is on; IsNewArh checks it to choose the country table.
        /// </summary>
        private string EngineString = "";
        /// <summary>
        /// Filled by FindEngines, which clears it first and returns this same list object.
        /// </summary>
        public List<string> Engines = new List<string>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="number">The instance number for logging.</param>
        public SolneDorArh(int number)
        {
            this.instanceNumber = number;
        }

        /// <summary>
        /// Sets the expert Values from the Media Library
        /// </summary>
        /// <param name="expertValues">Hashtable with values from the library</param>
        public void SetKeyValue(Hashtable expertValues)
        {
            // An empty or null table does nothing; a null table makes the foreach throw and lands
            // in the outer catch.
            try
            {
                foreach (DictionaryEntry entry in expertValues)
                {
                    try
                    {
                        // Entries whose value is an empty string are skipped, so they leave the
                        // engine property unchanged.
                        if (!entry.Value.Equals(string.Empty))
                        {
                            // Each value must be a string holding a decimal integer; a non-string
                            // key or value, a null value, text like "abc", or a null Anpr throws
                            // here and only this entry is skipped. Success is logged only when
                            // SetProperty returns true.
                            if (Anpr.SetProperty((string)entry.Key, Int32.Parse((string)entry.Value)))
                            {
                                Log.Info("", string.Format("Set {0} to {1}", (string)entry.Key, (string)entry.Value));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Warn("", string.Format("Setting Expert Values failed once: {0}", ex.Message));
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only for failures outside the per-entry handling, such as a null table.
                Log.Error("", string.Format("Setting Expert Values failed:{0}", ex.Message));
            }
        }

        /// <summary>
        /// Adjust gap to space property of the ARH processing
        /// </summary>
        /// <param name="value">true: License plate contains spaces.</param>
        public void SetGapToSpace(bool value)
        {
            try
            {
                // The engine is only touched when the value changes, so calling again with the
                // current value sends nothing.
                if (GapToSpace != value)
                {
                    // The flag is updated before the engine call, so if SetProperty throws the new
                    // value is still kept and later applied by InitLPR and GetLP.
                    GapToSpace = value;
                    if (GapToSpace)
                    {
                        Log.Info("", "Set gap to space to 1.");
                        Anpr.SetProperty("gaptospace", "1");
                    }
                    else
                    {
                        Log.Info("", "Set gap to space to 0.");
                        Anpr.SetProperty("gaptospace", "0");
                    }
                }
            }
            catch (gallera.gxException e)
            {
                Log.Error("", "gxException occurred in Set Gap to Space: " + e.Message);
            }
            catch (Exception ex)
            {
                Log.Error("", "Set Gap to Space failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Retrieves all engines installed on this system.
        /// </summary>
        /// <returns>List of engine names</returns>
        public List<string> FindEngines()
        {
            try
            {
                // Clearing first keeps engines from an earlier call out of the result; if the walk
                // throws part way, the entries found so far are returned.
                Engines.Clear();
                gallera.gxProperty Prop = new gallera.gxProperty();
                // The walk starts at the property root "/" with level 0.
                FindEngines(Prop, "/", 0);
            }
            catch (Exception ex)
            {
                Log.Error("", "Find Engines failed because of: " + ex.Message);
            }
            // Returns the shared Engines field, so later calls to FindEngines change the list a
            // caller already holds.
            return Engines;
        }

        /// <summary>
        /// Finds all engine files in a path.
        /// </summary>
        /// <param name="prop"></param>
        /// <param name="path"></param>
        /// <param name="level"></param>
        private void FindEngines(gallera.gxProperty prop, string path, int level)
        {
            // Only the root (level 0) and its direct children (level 1) are listed; a call at
            // level 2 returns at once.
            if (level > 1)
            {
                return;
            }
            // A null children array ends this branch.
            string[] children = prop.GetProperties(path);
            if (children == null)
            {
                return;
            }
            for (int i = 0; i < children.Length; i++)
            {
                // Children whose names start with "cmanpr-" are engine entries and are not walked
                // into; every other child is treated as a folder to search.
                if (children[i].StartsWith("cmanpr-"))
                {
                    // Engines under a path whose lower-case form contains "anpr" or "camera" are
                    // left out; the root path "/" contains neither.
                    if (!path.ToLower().Contains("anpr") && !path.ToLower().Contains("camera"))
                    {
                        // The entry is "engine:path" with the leading slash dropped and the
                        // trailing slash kept; for example, child "cmanpr-x" under "/latin/" gives
                        // "cmanpr-x:latin/", and at the root it gives "cmanpr-x:".
                        Engines.Add(string.Format("{0}:{1}", children[i], path.Substring(1, path.Length - 1)));
                    }
                }
                else
                {
                    // Each folder name gets a trailing slash, so "latin" under "/" is searched as
                    // "/latin/" at level 1.
                    FindEngines(prop, string.Format("{0}{1}/", path, children[i]), level + 1);
                }
            }
        }

        /// <summary>
        /// Returns detailed information about the properties of a config entry in the registry.
        /// </summary>
        /// <param name="Property"></param>
        /// <returns></returns>
        public string[] GetAllProperties(string Property)
        {
            gallera.gxProperty Prop = new gallera.gxProperty();
            return Prop.GetAllProperties(Property);
        }

        /// <summary>
        /// Returns the full name of the current engine.
        /// </summary>
        /// <returns></returns>
        public string GetDefaultEngine()
        {
            gallera.gxProperty Prop = new gallera.gxProperty();
            // Reads the same "default/cmanpr" property that InitLPR(string) writes when a specific
            // engine is requested.
            return Prop.GetProperty("default/cmanpr").ToString();
        }

        /// <summary>
        /// Initialize the LPR processing
        /// </summary>
        public string InitLPR()
        {
            // "default" keeps the current "default/cmanpr" setting unchanged.
            return this.InitLPR("default");
        }

        /// <summary>
        /// Initialize the LPR processing
        /// </summary>
        public string InitLPR(string Engine)
        {
            // The analyser is reset on each initialisation, so its samples only cover the current
            // engine.
            Analyzer.Restart();
            string retVal = "";
            // The requested engine is stored only when preprocessing is off and the name is
            // neither "default" nor empty. A null name throws out of this method here, because
            // this check is outside any try.
            if (!IsPreProcessing && !Engine.Equals("default") && !Engine.Equals(""))
            {
                try
                {
                    gallera.gxProperty Prop = new gallera.gxProperty();
                    // The property is written before cm.cmAnpr is constructed below; a failed
                    // write is logged and construction still goes ahead.
                    Prop.SetProperty("default/cmanpr", Engine);
                }
                catch (gallera.gxException e1)
                {
                    Log.Error("InitLPR", string.Format("{0}: gxException occurred in Set Engine Property: {1}", this.instanceNumber, e1.Message));
                }
                catch (Exception ex)
                {
                    Log.Error("InitLPR", string.Format("{0}: Set Engine Property failed: {1}", this.instanceNumber, ex.Message));
                }
            }
            try
            {
                // The preprocessing path passes a fixed engine string to the constructor;
                // otherwise the parameterless constructor is used.
                if (IsPreProcessing)
                    Anpr = new cm.cmAnpr("cmanpr-7.2.8.39:latin");
                else
                    Anpr = new cm.cmAnpr();
            }
            catch (gallera.gxException e)
            {
                Log.Error("selectEngine", e.Message);
            }

            try
            {
                // If the preprocessing engine cannot be created, preprocessing is switched off so
                // DoRecon skips the AnprPre step.
                if (IsPreProcessing)
                    AnprPre = new cm.cmAnpr("cmanpr-7.2.7.108:default");
            }
            catch (gallera.gxException e)
            {
                Log.Error("selectPreEngine", e.Message);
                IsPreProcessing = false;
            }

            // A new image is created on every initialisation and replaces the previous one.
            Image = new gallera.gxImage();

            try
            {
                // Applies the stored flag, because a new engine does not carry a value set on the
                // previous one.
                if (GapToSpace)
                {
                    Anpr.SetProperty("gaptospace", "1");
                }
                else
                {
                    Anpr.SetProperty("gaptospace", "0");
                }
            }
            catch (gallera.gxException e)
            {
                Log.Error("", string.Format("{0}: gxException occurred in Set Gap to Space: {1}", this.instanceNumber, e.Message));
            }
            catch (Exception ex)
            {
                Log.Error("", string.Format("{0}: Set Gap to Space failed: {1}", this.instanceNumber, ex.Message));
            }

            try
            {
                // The main engine's datafile is the return value; it stays "" if reading it
                // throws.
                EngineString = Anpr.GetProperty("datafile").ToString();
                Log.Info("InitLPr", string.Format("{0}: Now using following LPR engine: {1}", this.instanceNumber, EngineString));
                retVal = EngineString;

                // With preprocessing on, EngineString is overwritten with AnprPre's datafile, so
                // IsNewArh in DoRecon then checks that string.
                if (IsPreProcessing)
                {
                    EngineString = AnprPre.GetProperty("datafile").ToString();
                    Log.Info("InitLPr", string.Format("{0}: Preprocessing engine: {1}", this.instanceNumber, EngineString));
                }
                
            }
            catch (gallera.gxException e)
            {
                Log.Error("showEngine", e.Message.ToString());
            }
            catch (Exception ex)
            {
                Log.Error("showEngine", ex.Message);
            }
            // Set even if some steps above failed and were only logged.
            LprIsInit = true;
            return retVal;
        }

        /// <summary>
        /// Initialize the CCR processing
        /// </summary>
        public void InitCCR()
        {

        }

        /// <summary>
        /// Retrieves a recognized license plate from an image.
        /// </summary>
        /// <param name="imagePath">Path to the image</param>
        /// <returns>string with the license plate.</returns>
        public string GetLP(string imagePath)
        {
            string LP = "no plate found";
            try
            {
                // The first call initialises with the "default" engine; later calls reuse the
                // existing engine and image.
                if (!LprIsInit)
                {
                    this.InitLPR();
                }
                Image.Load(imagePath);
                // The flag is applied again on every call, so a change made directly to GapToSpace
                // takes effect here as well.
                if (GapToSpace)
                {
                    Anpr.SetProperty("gaptospace", "1");
                }
                else
                {
                    Anpr.SetProperty("gaptospace", "0");
                }
                if (Anpr.FindFirst(Image))
                {
                    // A found plate is returned with a "Result: " prefix; any exception is logged
                    // at debug level and the default text is returned.
                    LP = "Result: " + Anpr.GetText();
                }
                else
                {
                    Log.Debug("GetLP", "No plate found");
                }
            }
            catch (gallera.gxException e)
            {
                Log.Debug("GetLP", "Exception occurred: {0}", e.Message);
            }
            catch (Exception ex)
            {
                Log.Debug("GetLP", "Exception occurred: {0}", ex.Message);
            }

            return LP;
        }

        /// <summary>
        /// Retrieves a recognized container code from an image.
        /// </summary>
        /// <param name="imagePath">Path to the image</param>
        /// <returns>string with the container code.</returns>
        public string GetCC(string imagePath)
        {
            string CC = "no container code found";

            return CC;
        }

        /// <summary>
        /// Retrieves the license plate object with all attributes
        /// </summary>
        /// <param name="img">encoded image from simulation (png)</param>
        /// <param name="engine">Name of the Engine to process image with</param>
        /// <param name="w">Width of the image</param>
        /// <param name="h">Height of the image</param>
        /// <param name="mtime">Milliseconds since midnight 1.1.1970</param>
        /// <returns></returns>
        public LPObject DoRecon(byte[] img, string engine, int w, int h, long mtime)
        {
            // The stream wraps the given bytes; this overload always passes NewMedia as true, so a
            // call with w and h of 0 or more uses the sized load path.
            MemoryStream ms = new MemoryStream(img);
            return this.DoRecon(ms, mtime, engine, true, w, h);
        }

        /// <summary>
        /// Retrieves a LPObject with all the information of recognized plate.
        /// </summary>
        /// <param name="ms">Memorystream of the image</param>
        /// <param name="mtime"></param>
        /// <returns><see cref="LPObject"/> with all the information.</returns>
        public LPObject DoRecon(MemoryStream ms, long mtime)
        {
            // Passing -1 for width and height selects the plain LoadFromMem path, whatever
            // NewMedia is.
            return this.DoRecon(ms, mtime, "default", false, -1, -1);
        }

        /// <summary>
        /// Retrieves a LPObject with all the information of recognized plate.
        /// </summary>
        /// <param name="ms">Memorystream of the image</param>
        /// <param name="mtime"></param>
        /// <param name="engine">string to specify the <see cref="cm.cmAnpr.cmAnpr(string)">LPR engine</see></param>
        /// <returns><see cref="LPObject"/> with all the information.</returns>
        public LPObject DoRecon(MemoryStream ms, long mtime, string engine)
        {
            return this.DoRecon(ms, mtime, engine, false, -1, -1);
        }

        /// <summary>
        /// Retrieves a LPObject with all the information of recognized plate.
        /// </summary>
        /// <param name="ms">Memorystream of the image</param>
        /// <param name="mtime"></param>
        /// <param name="engine">string to specify the <see cref="cm.cmAnpr.cmAnpr(string)">LPR engine</see></param>
        /// <param name="NewMedia">HACK to determine use simulated or old streams</param>
        /// <param name="w">width form the image meta data</param>
        /// <param name="h">height form the image meta data</param>
        /// <returns><see cref="LPObject"/> with all the information.</returns>
        public LPObject DoRecon(MemoryStream ms, long mtime, string engine, bool NewMedia, int w, int h)
        {
            // The default values below are returned for every failure, so callers tell "no plate"
            // apart from a result only by the text and a confidence of 0.
            LPObject LP = null;
            string LPnumber = "no plate found anyway";
            int confidence = 0;
            int country = 0;
            gallera.gxPG4 posn = new gallera.gxPG4();
            bool anotherTry = false;
            CountryCode countryCode = CountryCode.CountryCodeNA;
            try
            {
                DateTime Start = DateTime.Now;
                // The engine argument only matters on the first call; once LprIsInit is true, the
                // existing engine is used whatever name is passed.
                if (!LprIsInit)
                {
                    this.InitLPR(engine);
                }
                DateTime AfterInit = DateTime.Now;
                TimeSpan initTime = AfterInit - Start;

                try
                {
                    // The sized path needs NewMedia plus both sizes at least 0; for example, w=640
                    // gives a row length of 640*3 = 1920 bytes.
                    if (NewMedia && w > -1 && h > -1)
                    {
                        Image.Create(7, w, h, (w * 3)); //Creates image with 3 bytes per pixel only for new media thats why no stride in create
                        Image.LoadFromMem(ms.ToArray(), -1); //None Flip Option to specify that the image is turned around 180°
                    }
                    else
                    {
                        Image.LoadFromMem(ms.ToArray(), 0);
                    }
                }
                catch (gallera.gxException e)
                {
                    Log.Error("DoRecon", string.Format("{0}: gxException occurred in LoadFromMem: {1}", instanceNumber, e.Message));
                    // A load failure returns the default result at once, with no bounding box and
                    // no analyser sample.
                    return new LPObject(LPnumber, confidence, mtime, countryCode);
                }
                catch (Exception ex)
                {
                    Log.Error("DoRecon", string.Format("{0}: LoadFromMem: {1}", instanceNumber, ex.Message));
                    return new LPObject(LPnumber, confidence, mtime, countryCode);
                }

                DateTime LPLoaded = DateTime.Now;
                TimeSpan loadingTime = LPLoaded - AfterInit;
                DateTime NowBeforeSearch = System.DateTime.Now;
                TimeSpan checkingTimePre = TimeSpan.MinValue;
                TimeSpan checkingTimePost = TimeSpan.MinValue;

                if (IsPreProcessing)
                {
                    try
                    {
                        // With preprocessing on, the main engine runs only if AnprPre finds a
                        // plate; a miss or any exception returns the default result.
                        if (!AnprPre.FindFirst(Image))
                        {
                            LP = new LPObject(LPnumber, confidence, mtime, countryCode);
                            return LP;
                        }
                    }
                    catch
                    {
                        LP = new LPObject(LPnumber, confidence, mtime, countryCode);
                        return LP;
                    }
                }

                DateTime PreSearchFinished = System.DateTime.Now;
                checkingTimePre = PreSearchFinished - NowBeforeSearch;
                try
                {
                    // When FindFirst finds nothing, no exception occurs and the defaults remain:
                    // the default text, confidence 0 and CountryCodeNA.
                    if (Anpr.FindFirst(Image))
                    {
                        DateTime SearchFinished = System.DateTime.Now;
                        checkingTimePost = SearchFinished - NowBeforeSearch;
                        try
                        {
                            // Each attribute is read in its own try, so one failing read leaves
                            // only that value at its default and the rest are still filled.
                            LPnumber = Anpr.GetText();
                        }
                        catch (gallera.gxException e)
                        {
                            Log.Error("DoRecon", string.Format("{0}: gxException occurred in GetText: {1}", instanceNumber, e.Message));
                        }
                        catch (Exception ex)
                        {
                            Log.Error("DoRecon", string.Format("{0}: GetText: {1}", instanceNumber, ex.Message));
                        }
                        try
                        {
                            confidence = Anpr.GetConfidence();
                        }
                        catch (gallera.gxException e)
                        {
                            Log.Error("DoRecon", string.Format("{0}: gxException occurred in GetConfidence: {1}", instanceNumber, e.Message));
                        }
                        catch (Exception ex)
                        {
                            Log.Error("DoRecon", string.Format("{0}: GetConfidence: {1}", instanceNumber, ex.Message));
                        }
                        try
                        {
                            // The raw plate type from the engine is kept as a number and only
                            // turned into a CountryCode below.
                            country = Anpr.GetType();
                        }
                        catch (gallera.gxException e)
                        {
                            Log.Error("DoRecon", string.Format("{0}: gxException occurred in GetType: {1}", instanceNumber, e.Message));
                        }
                        catch (Exception ex)
                        {
                            Log.Error("DoRecon", string.Format("{0}: GetType: {1}", instanceNumber, ex.Message));
                        }
                        try
                        {
                            // The flag is set only after GetFrame returns, so the bounding box is
                            // added only when a frame was actually read.
                            posn = Anpr.GetFrame();
                            anotherTry = true;
                        }
                        catch (gallera.gxException e)
                        {
                            Log.Error("DoRecon", string.Format("{0}: gxException occurred in GetType: {1}", instanceNumber, e.Message));
                        }
                        catch (Exception ex)
                        {
                            Log.Error("DoRecon", string.Format("{0}: GetType: {1}", instanceNumber, ex.Message));
                        }
                        try
                        {
                            // The sample is the elapsed milliseconds since Start plus the absolute
                            // difference of y2 and y3 in the first character's frame; if any part
                            // throws, the sample is dropped without logging.
                            Analyzer.Add(new LPRAnalyseObject((long)(DateTime.Now - Start).TotalMilliseconds,
                                Math.Abs(Anpr.GetCharacter(0).frame.y2 - Anpr.GetCharacter(0).frame.y3)));
                        }
                        catch
                        {
                        }
                        // The same numeric type is mapped with the new table for engine major
                        // version 8 and above, and with the old table otherwise.
                        if (IsNewArh(EngineString))
                        {
                            countryCode = CountryCodeUtils.GetCountryCodeFromNewArh(country);
                        }
                        else
                        {
                            countryCode = CountryCodeUtils.GetCountryCodeFromArh(country);
                        }
                    }
                }
                catch (gallera.gxException e)
                {
                    Log.Error("DoRecon", string.Format("{0}: gxException occurred in FindFirst: {1}", instanceNumber, e.Message));
                }
                catch (Exception ex)
                {
                    Log.Error("DoRecon", string.Format("{0}: FindFirst: {1}", instanceNumber, ex.Message));
                }

                DateTime After = System.DateTime.Now;
                TimeSpan coreTime = After - Start;
                TimeSpan ARHcoreTime = After - NowBeforeSearch;

            }
            catch (Exception e)
            {
                Log.Error("DoRecon", string.Format("{0}: DoRecon general Error: {1}", instanceNumber, e.Message));
            }
            // Every path that does not return early reaches this line, including the general
            // catch, so the result is built from whatever values were set.
            LP = new LPObject(LPnumber, confidence, mtime, countryCode);
            if (anotherTry)
            {
                // The four corners are added in gxPG4 order, from point 1 to point 4.
                LP.BoundingBox.Add(new Point(posn.x1, posn.y1));
                LP.BoundingBox.Add(new Point(posn.x2, posn.y2));
                LP.BoundingBox.Add(new Point(posn.x3, posn.y3));
                LP.BoundingBox.Add(new Point(posn.x4, posn.y4));
            }

            return LP;
        }

        private bool IsNewArh(string engine)
        {
            try
            {
                // The major version is read from the first run of digits after "cmanpr-" (or from
                // the start of the text), and 8 or above counts as new. A null string throws and is
                // reported as false.
                int start = engine.IndexOf("cmanpr-", StringComparison.Ordinal);
                start = start < 0 ? 0 : start + "cmanpr-".Length;
                while (start < engine.Length && !char.IsDigit(engine[start]))
                    start++;
                int end = start;
                while (end < engine.Length && char.IsDigit(engine[end]))
                    end++;
                int major;
                // An empty string or one with no digits gives end equal to start and returns
                // false; a digit run too long for an int fails TryParse and also returns false.
                if (end > start && int.TryParse(engine.Substring(start, end - start), out major) && major >= 8)
                {
                    return true;
                }
            }
            catch
            {
                Log.Warn("IsNewArh", "Can't determine if the engine is Version 8 or higher");
                return false;
            }
            return false;
        }

        /// <summary>
        /// Retrieves a LPObject with all the information of recognized plate.
        /// </summary>
        /// <param name="ms">Memorystream of the image</param>
        /// <param name="mtime"></param>
        /// <returns><see cref="LPObject"/> with all the information.</returns>
        public LPObject DoCCRReconHACK(MemoryStream ms, long mtime)
        {
            // The stream is not read; the result always has the default text, confidence 0 and
            // CountryCodeNA.
            this.InitCCR();
            LPObject LP = null;
            string LPnumber = "no plate found anyway";
            int confidence = 0;
            
            try
            {
                Log.Debug("", string.Format("Found [{0}]", LPnumber));
            }
            catch (Exception e)
            {
                Log.Error("", "doccr: " + e.Message);
            }
           
            LP = new LPObject(LPnumber, confidence, mtime, CountryCode.CountryCodeNA);
            return LP;
        }
    }
}
