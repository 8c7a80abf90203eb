/*
 * Drives a cmAnpr plate reader: it finds installed, licensed engines by walking the gxProperty
 * tree, builds the engine and a reusable gxImage in InitLPR, applies settings to that engine, and
 * runs recognition on raw image bytes. InitLPR must run before SetKeyValue or SetGapToSpace,
 * because both use _anpr directly; DoRecon calls it on first use through LprIsInit. When
 * _isPreProcessing is set, a second engine must find a plate before the main engine is asked.
 * Every recognition call returns an LPObject, falling back to default text, zero confidence and an
 * undefined country on failure.
 */
namespace SolneDor.VersatileApplicationBase.LicensePlateAndContainerRecognition
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;

    using cm;

    using gallera;


    using SolneDor.Base;

    public class SolneDorArh
    {
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(SolneDorArh));

        /// <summary>
        /// Used only to tag log lines, so several instances can be told apart.
        /// </summary>
        private readonly int _instanceNumber = -1;

        /// <summary>
        /// Collects timing and character data for each successful read; InitLPR restarts it.
        /// </summary>
        private readonly LPRAnalyser _analyzer = new LPRAnalyser();
        /// <summary>
        /// FindEngines returns this list itself, so each call clears the list a previous caller
        /// still holds.
        /// </summary>
        private readonly List<string> _engines = new List<string>();

        private bool _isPreProcessing;
        public bool LprIsInit;

        private cm.cmAnpr _anpr;
        private cm.cmAnpr _anprPre;
        private gallera.gxImage _image;

        /// <summary>
        /// Caches the last gap-to-space values sent to the engine. SetGapToSpace calls the engine
        /// only when new values differ from these.
        /// </summary>
        private bool _gapToSpace = true;
        private string _gapToSpaceNumber = string.Empty;

        /// <summary>
        /// Decides which country mapping DoRecon applies to the engine's type code.
        /// </summary>
        private ArhVersion _arhVersion = new ArhVersion("");

        public SolneDorArh(int number)
        {
            this._instanceNumber = number;
        }

        /// <summary>
        /// Each entry's key is a property name, and its value is a string parsed as an int. Empty
        /// values are skipped. A failing entry (a non-numeric or non-string value, or no engine
        /// yet) only logs a warning, so the remaining entries are still tried. A null table ends in
        /// the outer catch.
        /// </summary>
        public void SetKeyValue(Hashtable expertValues)
        {
            try
            {
                foreach (DictionaryEntry de in expertValues)
                {
                    try
                    {
                        if (!de.Value.Equals(string.Empty))
                        {
                            // Success is logged only when the engine reports that it accepted the
                            // property.
                            if (this._anpr.SetProperty((string)de.Key, int.Parse((string)de.Value)))
                            {
                                this._log.Info("", "Set " + (string)de.Key + " to " + (string)de.Value);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        this._log.Warn("", "Setting Expert Values failed once: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                this._log.Error("", "Setting Expert Values failed:" + ex.Message);
            }
        }

        public void SetGapToSpace(bool value, string number)
        {
            try
            {
                // Example: with cached (true, "2"), a call with (true, "2") does nothing, while a
                // call with (false, "2") sends "0".
                if (this._gapToSpace != value || this._gapToSpaceNumber != number)
                {
                    // The cache is updated before the engine call, so if that call throws,
                    // repeating the same values will not retry it.
                    this._gapToSpace = value;
                    this._gapToSpaceNumber = number;

                    if (this._gapToSpace)
                    {
                        this._log.Info("", "Set gap to space to " + number);
                        this._anpr.SetProperty("gaptospace", number);
                    }
                    else
                    {
                        this._log.Info("", "Set gap to space to 0.");
                        this._anpr.SetProperty("gaptospace", "0");
                    }
                }
            }
            catch (gxException ex)
            {
                this._log.Error("", "gxException occurred in Set Gap to Space: " + ex.Message);
            }
            catch (Exception ex)
            {
                this._log.Error("", "Set Gap to Space failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Get the name of all installed LPR Engine.
        /// </summary>
        /// <returns>List of engine names.</returns>
        public List<string> FindEngines()
        {
            // On an exception, the engines found so far are kept and returned.
            try
            {
                this._engines.Clear();
                gxProperty gp = new gxProperty();
                this.FindEngines(gp, "/", 0);
            }
            catch (Exception ex)
            {
                this._log.Error("", "Find Engines failed because of: " + ex.Message);
            }

            return this._engines;
        }

        /// <summary>
        /// Walks property paths from "/" (level 0) down one level of children; a grandchild path is
        /// level 2 and returns at once. Names starting with cmanpr- become engine entries, and any
        /// other name is descended into as path + name + "/".
        /// </summary>
        private void FindEngines(gxProperty prop, string path, int level)
        {
            if (level > 1)
            {
                return;
            }

            string[] properties = prop.GetProperties(path);
            if (properties == null)
            {
                return;
            }

            foreach (string current in properties)
            {
                if (current.StartsWith("cmanpr-"))
                {
                    // The path check ignores case, so engines listed under any path that contains
                    // anpr or camera are not offered.
                    if (!path.ToLower().Contains("anpr") && !path.ToLower().Contains("camera"))
                    {
                        // The leading slash is cut off: name cmanpr-a under "/eu/" gives
                        // "cmanpr-a:eu/", and at the root it gives "cmanpr-a:".
                        string engine = current + ":" + path.Substring(1, path.Length - 1);
                        if (this.CheckLicenseForEngine(engine))
                        {
                            this._engines.Add(engine);
                            this._log.Info("FindEngines", "Licensed engine found: " + engine + ".");
                        }
                        else
                        {
                            this._log.Warn("FindEngines", "Engine " + engine + " is not licensed and won't be available.");
                        }
                    }
                }
                else
                {
                    this.FindEngines(prop, path + current + "/", level + 1);
                }
            }
        }

        /// <summary>
        /// Check the license for a given engine.
        /// </summary>
        /// <param name="engineName">Name of the engine to check.</param>
        /// <returns>True, if a license could be found.</returns>
        private bool CheckLicenseForEngine(string engineName)
        {
            // A fresh engine object is created for each check, separate from _anpr.
            cmAnpr pruefer = new cmAnpr();
            return pruefer.CheckLicenses4Engine(engineName, 0);
        }

        /// <summary>
        /// Initial set and startup of the desired engine.
        /// </summary>
        /// <param name="engine">Name of the required LPR Engine.</param>
        public void InitLPR(string engine)
        {
            this._analyzer.Restart();

            // With preprocessing off, a named engine is written to the default/cmanpr property
            // before the engine object is created below. The names "default" and empty leave that
            // property unchanged.
            if (!this._isPreProcessing)
            {
                if (!engine.Equals("default") && !engine.Equals(""))
                {
                    try
                    {
                        gxProperty gp = new gxProperty();
                        gp.SetProperty("default/cmanpr", engine);
                    }
                    catch (gxException ex)
                    {
                        this._log.Error("InitLPR", string.Format("{0}: gxException occurred in Set engine Property: {1}", this._instanceNumber, ex.Message));
                    }
                    catch (Exception ex)
                    {
                        this._log.Error("InitLPR", string.Format("{0}: Set engine Property failed: {1}", this._instanceNumber, ex.Message));
                    }
                }
            }

            // The gap settings are saved here because the cache is reset once a new engine exists;
            // SetGapToSpace below then sees a change and sends them. Example: saved (true, "2")
            // differs from the reset (false, "") and is sent, while saved (false, "") matches the
            // reset and sends nothing.
            bool gapToSpace = this._gapToSpace;
            string gapToSpaceNumber = this._gapToSpaceNumber;
            try
            {
                // If construction throws, _anpr keeps its previous value and the cache is not
                // reset, so the re-apply below finds no change and skips the engine.
                this._anpr = this._isPreProcessing ? new cmAnpr("cmanpr-7.2.7.108:general/") : new cmAnpr();
                this._gapToSpace = false;
                this._gapToSpaceNumber = string.Empty;
            }
            catch (gxException ex)
            {
                this._log.Error("selectEngine", ex.Message);
            }

            try
            {
                if (this._isPreProcessing)
                {
                    this._anprPre = new cmAnpr("cmanpr-7.2.7.108:general/");
                }
            }
            catch (gxException ex)
            {
                this._log.Error("selectPreEngine", ex.Message);
                // Turning preprocessing off here makes DoRecon skip the second engine.
                this._isPreProcessing = false;
            }

            this._image = new gxImage();

            try
            {
                this.SetGapToSpace(gapToSpace, gapToSpaceNumber);
            }
            catch (gxException ex)
            {
                this._log.Error("", string.Format("{0}: gxException occurred in Set Gap to Space: {1}", this._instanceNumber, ex.Message));
            }
            catch (Exception ex)
            {
                this._log.Error("", string.Format("{0}: Set Gap to Space failed: {1}", this._instanceNumber, ex.Message));
            }

            try
            {
                this._arhVersion = new ArhVersion(this._anpr.GetProperty("datafile"));
                this._log.Info("InitLPr", string.Format("{0}: Now using following LPR engine: {1}", this._instanceNumber, this._arhVersion.GetEngineString()));

                if (this._isPreProcessing)
                {
                    // With preprocessing on, _arhVersion ends up taken from the preprocessing
                    // engine, and DoRecon uses that for the country mapping.
                    this._arhVersion = new ArhVersion(this._anprPre.GetProperty("datafile"));
                    this._log.Info("InitLPr", string.Format("{0}: Preprocessing engine: {1}", this._instanceNumber, this._arhVersion.GetEngineString()));
                }
            }
            catch (gxException ex)
            {
                this._log.Error("showEngine", ex.Message);
            }
            catch (Exception ex)
            {
                this._log.Error("showEngine", ex.Message);
            }

            // Set even when steps above failed, so DoRecon does not try again. A missing engine
            // then shows up in each recognition as a caught error and the default result.
            this.LprIsInit = true;
        }

        /// <summary>
        /// Wraps the bytes in a stream and always treats them as new media, so w and h decide how
        /// the image is loaded.
        /// </summary>
        public LPObject DoRecon(byte[] img, string engine, int w, int h, long mtime)
        {
            MemoryStream ms = new MemoryStream(img);
            return this.DoRecon(ms, mtime, engine, true, w, h);
        }

        private LPObject DoRecon(MemoryStream ms, long mtime, string engine, bool newMedia, int w, int h)
        {
            LPObject o;
            // These defaults are what the caller gets back for any failure: this text, confidence
            // 0 and an undefined country, stamped with mtime.
            string text = "no plate found anyway";
            int confidence = 0;
            int type = 0;
            gxPG4 boundingbox = new gxPG4();
            bool gotBoundingBox = false;
            CountryCode country = CountryCode.Undefined;

            try
            {
                // Start time for the analyzer's duration, which therefore also includes first-use
                // initialisation, image loading and preprocessing.
                DateTime start = DateTime.Now;

                if (!this.LprIsInit)
                {
                    this.InitLPR(engine);
                }

                try
                {
                    // Both w and h must be 0 or more for the image to be created with those
                    // dimensions before loading. A -1 in either selects the other load call.
                    if (newMedia && w > -1 && h > -1)
                    {
                        this._image.Create(7, w, h, (w * 3));
                        this._image.LoadFromMem(ms.ToArray(), -1);
                    }
                    else
                    {
                        this._image.LoadFromMem(ms.ToArray(), 0);
                    }
                }
                catch (gxException ex)
                {
                    this._log.Error("DoRecon", string.Format("{0}: gxException occurred in LoadFromMem: {1}", this._instanceNumber, ex.Message));
                    // A load failure returns at once, so neither engine is run.
                    return new LPObject(text, confidence, mtime, country);
                }
                catch (Exception ex)
                {
                    this._log.Error("DoRecon", string.Format("{0}: LoadFromMem: {1}", this._instanceNumber, ex.Message));
                    return new LPObject(text, confidence, mtime, country);
                }

                if (this._isPreProcessing)
                {
                    try
                    {
                        // The preprocessing engine acts as a gate: if it finds nothing, or throws,
                        // the default result is returned without calling the main engine.
                        if (!this._anprPre.FindFirst(this._image))
                        {
                            o = new LPObject(text, confidence, mtime, country);
                            return o;
                        }
                    }
                    catch
                    {
                        o = new LPObject(text, confidence, mtime, country);
                        return o;
                    }
                }

                try
                {
                    if (this._anpr.FindFirst(this._image))
                    {
                        // Each value is read in its own try, so one failing getter leaves only its
                        // own default while the others are still filled.
                        try
                        {
                            text = this._anpr.GetText();
                        }
                        catch (gxException ex)
                        {
                            this._log.Error("DoRecon", string.Format("{0}: gxException occurred in GetText: {1}", this._instanceNumber, ex.Message));
                        }
                        catch (Exception ex)
                        {
                            this._log.Error("DoRecon", string.Format("{0}: GetText: {1}", this._instanceNumber, ex.Message));
                        }

                        try
                        {
                            confidence = (int)this._anpr.GetConfidence();
                        }
                        catch (gxException ex)
                        {
                            this._log.Error("DoRecon", string.Format("{0}: gxException occurred in GetConfidence: {1}", this._instanceNumber, ex.Message));
                        }
                        catch (Exception ex)
                        {
                            this._log.Error("DoRecon", string.Format("{0}: GetConfidence: {1}", this._instanceNumber, ex.Message));
                        }

                        try
                        {
                            type = this._anpr.GetType();
                        }
                        catch (gxException ex)
                        {
                            this._log.Error("DoRecon", string.Format("{0}: gxException occurred in GetType: {1}", this._instanceNumber, ex.Message));
                        }
                        catch (Exception ex)
                        {
                            this._log.Error("DoRecon", string.Format("{0}: GetType: {1}", this._instanceNumber, ex.Message));
                        }

                        try
                        {
                            boundingbox = this._anpr.GetFrame();
                            // Set only after GetFrame returns, so a failed call adds no corner
                            // points.
                            gotBoundingBox = true;
                        }
                        catch (gxException ex)
                        {
                            this._log.Error("DoRecon", string.Format("{0}: gxException occurred in GetType: {1}", this._instanceNumber, ex.Message));
                        }
                        catch (Exception ex)
                        {
                            this._log.Error("DoRecon", string.Format("{0}: GetType: {1}", this._instanceNumber, ex.Message));
                        }

                        try
                        {
                            // Records the milliseconds since start and the absolute y difference
                            // between corners 2 and 3 of the first character's frame. A failure
                            // here is logged and does not affect the result.
                            this._analyzer.Add(new LPRAnalyseObject((long)((TimeSpan)(DateTime.Now - start)).TotalMilliseconds, Math.Abs(this._anpr.GetCharacter(0).frame.y2 - this._anpr.GetCharacter(0).frame.y3)));
                        }
                        catch
                        {
                            this._log.Error("DoRecon", "adding to analyzer failed");
                        }

                        // evaluate type.
                        country = this._arhVersion.IsNewArhVersion() ? CountryCodeUtils.GetCountryCodeFromNewArh(type) : CountryCodeUtils.GetCountryCodeFromArh(type);
                    }
                }
                catch (gxException ex)
                {
                    this._log.Error("DoRecon", string.Format("{0}: gxException occurred in FindFirst: {1}", this._instanceNumber, ex.Message));
                }
                catch (Exception ex)
                {
                    this._log.Error("DoRecon", string.Format("{0}: FindFirst: {1}", this._instanceNumber, ex.Message));
                }
            }
            catch (Exception ex)
            {
                // Catches what escapes the inner handlers, such as an exception from InitLPR. The
                // result is then built from whatever was set before the exception.
                this._log.Error("DoRecon", string.Format("{0}: DoRecon general Error: {1}", this._instanceNumber, ex.Message));
            }

            o = new LPObject(text, confidence, mtime, country);
            // Corners are added in the order the frame gives them, x1/y1 through x4/y4.
            if (gotBoundingBox)
            {
                o.BoundingBox.Add(new Point(boundingbox.x1, boundingbox.y1));
                o.BoundingBox.Add(new Point(boundingbox.x2, boundingbox.y2));
                o.BoundingBox.Add(new Point(boundingbox.x3, boundingbox.y3));
                o.BoundingBox.Add(new Point(boundingbox.x4, boundingbox.y4));
            }

            return o;
        }
    }
}
