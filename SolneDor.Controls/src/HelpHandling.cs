/*
 * Maps numeric help anchor ids to help pages on disk. On the first lookup, Init finds a help
 * folder for the current culture under a "Manual" directory, falling back to en-us. It reads
 * References.txt into a flat list of ids and relative links, then walks every .htm/.html file
 * below that folder. Files and "<a name=...>" anchors that match a link go into a full index of
 * absolute paths or entry-page fragment URLs. Lookups that miss use the id -1 entry, then the
 * entry page itself. A version.txt in the help folder supplies a major.minor pair that is checked
 * against the product version.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

using SolneDor.Base;

namespace SolneDor.Controls
{
    public class HelpHandling
    {
        /// <summary>
        /// Parent of the language folder; BuildFlatIndex looks here for References.txt when the
        /// language folder has none.
        /// </summary>
        private string _helpBaseDir = string.Empty;
        /// <summary>
        /// Culture folder chosen by FindHelpDirectory, e.g. Manual/&lt;culture name&gt;; stays
        /// empty when no usable folder exists.
        /// </summary>
        private string _helpLanguageDir = string.Empty;
        /// <summary>
        /// Absolute path of the entry page (default, index or recorder-named .html/.htm) in the
        /// chosen folder; empty if none was found.
        /// </summary>
        private string _helpIndexFile = string.Empty;

        /// <summary>
        /// Set only after a help folder was found, so while none exists every lookup runs Init
        /// again.
        /// </summary>
        private bool _initialized;

        /// <summary>
        /// Pairs of anchor id and relative link exactly as read from References.txt, plus the id -1
        /// splash-screen entry.
        /// </summary>
        private List<Tuple<int, string>> _flatIndex = new List<Tuple<int, string>>();
        /// <summary>
        /// Pairs of anchor id and resolved target, built only for links whose file or anchor
        /// actually exists on disk; one id can appear more than once, and lookups take the first.
        /// </summary>
        private List<Tuple<int, string>> _fullIndex = new List<Tuple<int, string>>();

        /// <summary>
        /// Null until GetVersion reads exactly one version.txt, which makes IsVersionUptodate
        /// return false.
        /// </summary>
        private Tuple<int, int> _version;

        public bool TryGetHelpFileForAnchor(string anchor, out string fileName)
        {
            // An empty result means no help folder or entry page was found, since
            // GetDefaultHelpFile then returns the empty index path.
            fileName = GetHelpFileForAnchor(anchor);
            return !string.IsNullOrWhiteSpace(fileName);
        }

        public string GetHelpFileForAnchor(string anchor)
        {
            // A non-numeric anchor becomes -1, which resolves to the splash-screen entry when it
            // was indexed.
            if (!int.TryParse(anchor, out int anchorId))
            {
                anchorId = -1;
            }

            if (!_initialized)
            {
                Init();
            }

            // First match wins; entries come in walk order, a folder's own files before its
            // subfolders.
            var pair = _fullIndex.Find(t => t.Item1 == anchorId);

            if (pair != null)
            {
                return pair.Item2;
            }

            return GetDefaultHelpFile();
        }

        public bool IsVersionUptodate()
        {
            // Only the first two elements of the product version (major, minor) are compared.
            var productVersions = ProductInfo.GetCurrentProductVersion();

            // Init is not triggered here, so before any lookup _version is still null and the
            // result is false.
            return IsVersionUptodate(new Tuple<int, int>(productVersions[0], productVersions[1]), _version);
        }

        /// <summary>
        /// The help content counts as current when its version is at least the product version.
        /// Example: product (11,2) with help (11,1) gives false, while help (12,0) or (11,2) gives
        /// true.
        /// </summary>
        private bool IsVersionUptodate(Tuple<int, int> expectedVersion, Tuple<int, int> actualVersion)
        {
            if (expectedVersion == null || actualVersion == null)
            {
                return false;
            }

            if (expectedVersion.Item1 > actualVersion.Item1) //major
            {
                return false;
            }
            else if (expectedVersion.Item1 < actualVersion.Item1)
            {
                return true;
            }
            else
            {
                if (expectedVersion.Item2 > actualVersion.Item2) //minor
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The id -1 entry is added only when the splash page was found during the walk; otherwise
        /// the entry page is used, or an empty string if none exists.
        /// </summary>
        private string GetDefaultHelpFile()
        {
            var pair = _fullIndex.Find(t => t.Item1 == -1);
            if (pair != null)
            {
                return pair.Item2;
            }

            return _helpIndexFile;
        }

        /// <summary>
        /// Order matters: the flat index must exist before the walk in BuildFullIndex matches files
        /// against it.
        /// </summary>
        private void Init()
        {
            _helpLanguageDir = FindHelpDirectory();

            if (string.IsNullOrWhiteSpace(_helpLanguageDir))
            {
                return;
            }

            // FindHelpDirectory only returns folders it enumerated, so Exists normally holds and
            // the parent is set.
            var di = new DirectoryInfo(_helpLanguageDir);
            if (di.Exists)
            {
                _helpBaseDir = di.Parent.FullName;
            }

            BuildFlatIndex();

            BuildFullIndex();

            GetVersion();

            _initialized = true;
        }

        private void GetVersion()
        {
            var di = new DirectoryInfo(_helpLanguageDir);

            // An exact file name, so at most one match is expected; when none is found the version
            // remains null.
            var versionFiles = di.GetFiles("version.txt");

            if (versionFiles.Length == 1)
            {
                _version = GetVersionFromFile(versionFiles[0].FullName);
            }
        }

        /// <summary>
        /// Takes the third '_'-separated part and reads its first two characters as single digits.
        /// Example: "a_b_26_c" gives parts[2] = "26", which becomes (2,6). Fewer than four parts, a
        /// part shorter than two characters or a non-digit gives (0,0).
        /// </summary>
        private Tuple<int, int> GetVersionFromFilename(string fileName)
        {
            var retVal = new Tuple<int, int>(0, 0);

            if (!string.IsNullOrWhiteSpace(fileName))
            {
                var parts = fileName.Split('_');

                if (parts.Length > 3)
                {
                    var versionPart = parts[2]; //eg. (11)(00) or (26)(12)

                    if (versionPart.Length > 1)
                    {
                        if (int.TryParse(versionPart[0].ToString() ?? "", out int major))
                        {
                            if (int.TryParse(versionPart[1].ToString() ?? "", out int minor))
                            {
                                retVal = new Tuple<int, int>(major, minor);
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Reads only the first line as "major.minor". Example: "11.2" gives (11,2). A bare "11"
        /// fails the minor parse and gives (0,0), as does an empty or missing line.
        /// </summary>
        public Tuple<int, int> GetVersionFromFile(string fileName)
        {
            var retVal = new Tuple<int, int>(0, 0);

            if (!string.IsNullOrWhiteSpace(fileName))
            {
                string version = "";
                try
                {
                    StreamReader sr = new StreamReader(fileName);
                    version = sr.ReadLine();
                    sr.Close();
                }
                catch (IOException)
                {
                }


                if (!string.IsNullOrWhiteSpace(version))
                {
                    var parts = version.Split('.');

                    if (int.TryParse(parts[0] ?? "", out int major))
                    {
                        if (int.TryParse(parts.Length > 1 ? parts[1] : "", out int minor))
                        {
                            retVal = new Tuple<int, int>(major, minor);
                        }
                    }
                }
            }

            return retVal;
        }

        private void BuildFlatIndex()
        {
            // A "Content" subfolder marks the newer layout, whose pages live under Content/ and
            // not desktop_cayuga/.
            if (Directory.Exists(Path.Combine(_helpLanguageDir, "Content")))
            {
                // The id -1 entry goes first, so it exists even without References.txt.
                _flatIndex.Add(new Tuple<int, string>(-1, "Content/_Splashscreen.htm"));
            }
            else
            {
                _flatIndex.Add(new Tuple<int, string>(-1, "desktop_cayuga/_Splashscreen"));
            }

            var di = new DirectoryInfo(_helpLanguageDir);
            if (di.Exists)
            {
                // A References.txt in the language folder takes precedence over the shared one in
                // the parent.
                FileInfo fi = new FileInfo(Path.Combine(_helpLanguageDir, "References.txt"));
                if (!fi.Exists)
                {
                    fi = new FileInfo(Path.Combine(_helpBaseDir, "References.txt"));
                }

                if (fi.Exists)
                {
                    // Each line is tab-separated: link, then numeric id; extra columns are
                    // ignored.
                    foreach (string line in File.ReadAllLines(fi.FullName, Encoding.Default))
                    {
                        var parts = line.Split('\t');
                        // Lines with one column or a non-integer id, such as headers or blank
                        // lines, are skipped.
                        if (parts.Length >= 2 && int.TryParse(parts[1], out int anchorID))
                        {
                            string link = parts[0];
                            if (Directory.Exists(Path.Combine(_helpLanguageDir, "Content")))
                            {
                                // Example: "desktop_cayuga/Technik/A.htm<TAB>1200" is stored as
                                // (1200, "Content/Technik/A.htm") in the newer layout.
                                link = link.Replace("desktop_cayuga/", "Content/");
                            }

                            _flatIndex.Add(new Tuple<int, string>(anchorID, link));
                        }
                    }
                }
            }
        }

        private void BuildFullIndex()
        {
            var di = new DirectoryInfo(_helpLanguageDir);
            if (di.Exists)
            {
                // The layout flag is computed once here and passed down so every recursion level
                // builds paths the same way.
                bool newHelpStructure = Directory.Exists(Path.Combine(di.FullName, "Content"));
                SearchAnchorFilesInDirectory(di, newHelpStructure);
            }
        }

        /// <summary>
        /// Recursive depth-first walk. Each help page can add one entry for the page itself and one
        /// per named anchor whose link appears in the flat index.
        /// </summary>
        private void SearchAnchorFilesInDirectory(DirectoryInfo di, bool newStructure)
        {
            FileInfo[] fis = di.GetFiles();

            foreach (FileInfo fi in fis)
            {
                if (string.Equals(fi.Extension, ".htm", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(fi.Extension, ".html", StringComparison.OrdinalIgnoreCase))
                {
                    // Strips the language folder and its separator to get a path comparable with
                    // the References.txt links.
                    string current = fi.FullName.Substring(_helpLanguageDir.Length + 1); //eg. desktop_cayuga/Technik/SDK4.0/Flash_3_3_004_17.htm

                    current = current.Replace("\\", "/");

                    // The whole relative path must equal a link, ignoring case; links carrying a
                    // "#anchor" never match here.
                    var pair = _flatIndex.Find(t => string.Equals(t.Item2, current, StringComparison.OrdinalIgnoreCase));
                    if (pair != null)
                    {
                        string path = string.Empty;
                        // In the newer layout, targets are expressed as entry-page fragments,
                        // which need an entry page; otherwise the absolute file path is used.
                        if (newStructure && !string.IsNullOrEmpty(_helpIndexFile))
                        {
                            // The relative path here starts below Content and keeps the file
                            // system's separators, unlike the slash-normalized current.
                            string cleanFilename = fi.FullName.Substring(Path.Combine(_helpLanguageDir, "Content").Length + 1);

                            path = _helpIndexFile + "#" + cleanFilename;
                        }
                        else
                        {
                            path = fi.FullName;
                        }

                        _fullIndex.Add(new Tuple<int, string>(pair.Item1, path));
                    }

                    foreach (string anchor in SearchAnchorsInAnchorFile(fi))
                    {
                        // Anchor links are matched only by file name plus "#anchor", not by
                        // folder, so a same-named page in another folder can claim the same link.
                        pair = _flatIndex.Find(t => t.Item2.EndsWith(fi.Name + "#" + anchor, StringComparison.OrdinalIgnoreCase));
                        if (pair != null)
                        {
                            string path = string.Empty;
                            if (newStructure && !string.IsNullOrEmpty(_helpIndexFile))
                            {
                                string cleanFilename = fi.FullName.Substring(Path.Combine(_helpLanguageDir, "Content").Length + 1);

                                // Example: entry page ".../en/default.html", file Content/X/A.htm
                                // and anchor "s1" give ".../en/default.html#X/A.htm#s1" (with the
                                // file system's separators).
                                path = _helpIndexFile + "#" + cleanFilename + "#" + anchor;
                            }
                            else
                            {
                                path = fi.FullName + "#" + anchor;
                            }

                            _fullIndex.Add(new Tuple<int, string>(pair.Item1, path));
                        }
                    }
                }
            }

            foreach (DirectoryInfo child in di.GetDirectories())
            {
                SearchAnchorFilesInDirectory(child, newStructure);
            }
        }

        /// <summary>
        /// Collects the distinct names from &lt;a name="..."&gt; tags, restricted to letters,
        /// digits, '-' and '_', in the order they first appear in the file.
        /// </summary>
        private List<string> SearchAnchorsInAnchorFile(FileInfo fi)
        {
            List<string> anchors = new List<string>();

            if (fi.Exists)
            {
                // Read as UTF-8 line by line, so a tag split across two lines is not found.
                string[] content = File.ReadAllLines(fi.FullName, Encoding.UTF8);

                Regex anchorRegex = new Regex("<a name=\"([a-zA-Z0-9\\-_]+)\"", RegexOptions.IgnoreCase);
                for (int i = 0; i < content.Length; i++)
                {
                    string line = content[i];
                    for (Match m = anchorRegex.Match(line); m.Success; m = m.NextMatch())
                    {
                        string anchor = m.Groups[1].Value; // get first matched group.
                        if (!anchors.Contains(anchor) &&
                            !anchor.StartsWith("MiniTOCBookMark")) //special bookmark anchors - should be ignored
                        {
                            anchors.Add(anchor);
                        }
                    }
                }
            }

            return anchors;
        }

        private string FindHelpDirectory()
        {
            // The parent of the startup directory is tried first; the installation directory is
            // tried only if that search finds nothing.
            string helpDirectory = FindHelpDirectory(Path.Combine(EnvironmentUtils.GetStartupDirectory(), ".."));
            if (string.IsNullOrEmpty(helpDirectory))
            {
                helpDirectory = FindHelpDirectory(EnvironmentUtils.GetInstallationDirectory());
            }

            return helpDirectory;
        }

        /// <summary>
        /// Returns the culture folder under baseDirectory/Manual when it holds an entry page, else
        /// the en-us folder when it does, else an empty string. As a side effect it sets
        /// _helpIndexFile.
        /// </summary>
        private string FindHelpDirectory(string baseDirectory)
        {
            if (string.IsNullOrWhiteSpace(baseDirectory))
            {
                return string.Empty;
            }

            DirectoryInfo di = new DirectoryInfo(Path.Combine(baseDirectory, "Manual"));
            if (!di.Exists)
            {
                return string.Empty;
            }

            bool found = false;
            bool neutralFound = false;

            // Culture folder names come from LocalizationHelper, so the folder names must follow
            // its naming.
            string cultureDirName = LocalizationHelper.GetCultureSubDirectoryName(Thread.CurrentThread.CurrentCulture);
            string languageNeutralName = LocalizationHelper.GetCultureSubDirectoryName(new CultureInfo("en-us"));

            string culture_path_default = string.Empty;
            string culture_dir = string.Empty;
            string neutral_path_default = string.Empty;
            string neutral_dir = string.Empty;

            foreach (DirectoryInfo child in di.GetDirectories())
            {
                // Culture names are compared ignoring case, but the en-us name below is compared
                // with exact case.
                if (child.Name.Equals(cultureDirName, StringComparison.InvariantCultureIgnoreCase))
                {
                    //default.html
                    culture_path_default = Path.Combine(child.FullName, "default.html");
                    culture_dir = child.FullName;

                    if (File.Exists(culture_path_default))
                    {
                        _helpIndexFile = culture_path_default;
                        found = true;
                    }
                    else
                    {
                        //default.htm
                        culture_path_default = Path.Combine(child.FullName, "default.htm");
                        culture_dir = child.FullName;

                        if (File.Exists(culture_path_default))
                        {
                            _helpIndexFile = culture_path_default;
                            found = true;
                        }
                        else
                        {
                            //index.html
                            culture_path_default = Path.Combine(child.FullName, "index.html");
                            culture_dir = child.FullName;

                            if (File.Exists(culture_path_default))
                            {
                                _helpIndexFile = culture_path_default;
                                found = true;
                            }
                            else
                            {
                                //index.htm
                                culture_path_default = Path.Combine(child.FullName, "index.htm");
                                culture_dir = child.FullName;

                                if (File.Exists(culture_path_default))
                                {
                                    _helpIndexFile = culture_path_default;
                                    found = true;
                                }
                                else
                                {
                                    //OcularisRecorder.html
                                    culture_path_default = Path.Combine(child.FullName, "OcularisRecorder.html");
                                    culture_dir = child.FullName;

                                    if (File.Exists(culture_path_default))
                                    {
                                        _helpIndexFile = culture_path_default;
                                        found = true;
                                    }
                                    else
                                    {
                                        //OcularisRecorder.htm
                                        culture_path_default = Path.Combine(child.FullName, "OcularisRecorder.htm");
                                        culture_dir = child.FullName;

                                        if (File.Exists(culture_path_default))
                                        {
                                            _helpIndexFile = culture_path_default;
                                            found = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // When the current culture is en-us, this folder also matches the culture branch
                // above, and both branches find the same page.
                if (child.Name.Equals(languageNeutralName))
                {
                    //default.html
                    neutral_path_default = Path.Combine(child.FullName, "default.html");
                    neutral_dir = child.FullName;

                    if (File.Exists(neutral_path_default))
                    {
                        neutralFound = true;
                    }
                    else
                    {
                        //default.htm
                        neutral_path_default = Path.Combine(child.FullName, "default.htm");
                        neutral_dir = child.FullName;

                        if (File.Exists(neutral_path_default))
                        {
                            neutralFound = true;
                        }
                        else
                        {
                            //index.html
                            neutral_path_default = Path.Combine(child.FullName, "index.html");
                            neutral_dir = child.FullName;

                            if (File.Exists(neutral_path_default))
                            {
                                neutralFound = true;
                            }
                            else
                            {
                                //index.htm
                                neutral_path_default = Path.Combine(child.FullName, "index.htm");
                                neutral_dir = child.FullName;

                                if (File.Exists(neutral_path_default))
                                {
                                    neutralFound = true;
                                }
                                else
                                {
                                    //OcularisRecorder.html
                                    neutral_path_default = Path.Combine(child.FullName, "OcularisRecorder.html");
                                    neutral_dir = child.FullName;

                                    if (File.Exists(neutral_path_default))
                                    {
                                        neutralFound = true;
                                    }
                                    else
                                    {
                                        //OcularisRecorder.htm
                                        neutral_path_default = Path.Combine(child.FullName, "OcularisRecorder.htm");
                                        neutral_dir = child.FullName;

                                        if (File.Exists(neutral_path_default))
                                        {
                                            neutralFound = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // A culture folder with no entry page is not used, so the search falls back to en-us.
            if (found)
            {
                return culture_dir;
            }

            if (neutralFound)
            {
                // The en-us entry page is recorded only here, so a found culture page is never
                // overwritten.
                _helpIndexFile = neutral_path_default;
                return neutral_dir;
            }

            return string.Empty;
        }
    }
}
