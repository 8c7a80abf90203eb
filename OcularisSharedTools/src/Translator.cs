/*
 * Translates English interface text into a chosen language using a word list read from a file, and
 * builds language-specific paths for translation files and web pages. Initialize reads
 * settings.xml from the common application-data folder and takes the translation file path from
 * the setup/translationpath node. It then fills two parallel lists in which a sanitized English
 * key and its translation share the same index. Lookup sanitizes its input the same way, loads the
 * lists on first use, and falls back to the input when no entry matches. The path helpers all go
 * through GetLanguageID, which maps a native language name to a folder name.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace OcularisSharedTools
{
    public class Translator
    {
        /// <summary>Lookup through an instance, for callers that hold a translator.</summary>
        public static readonly ITranslator Instance = new TranslatorWrapper();

        /// <summary>
        /// Set on the first Initialize call even when loading fails, so later unforced calls do not
        /// retry.
        /// </summary>
        private static bool m_bInitializationAttempted = false;
        /// <summary>
        /// Guards Lookup, including the lazy first load it can trigger.
        /// </summary>
        private static object thisLock = new Object();
        /// <summary>
        /// Sanitized English keys, where index i matches Translation[i]. This stays null until
        /// Initialize runs, which is how Lookup knows it must load.
        /// </summary>
        private static ArrayList Dictionary;
        private static ArrayList Translation;
        /// <summary>
        /// Pairs of native display name and folder name, rebuilt each time Initialize reloads.
        /// </summary>
        public static ArrayList Languages;

        /// <summary>
        /// Normalizes text so that file keys and lookup input compare equal. The characters . ! ? -
        /// and tabs become spaces, space runs are shortened, the ends are trimmed and letters are
        /// lowercased. For example, "Hello-World!" becomes "Hello World " and then "hello world".
        /// </summary>
        private static void SanitizeString(ref string p_String)
        {
            p_String = p_String.Replace('.', ' ');
            p_String = p_String.Replace('!', ' ');
            p_String = p_String.Replace('?', ' ');
            p_String = p_String.Replace('-', ' ');
            p_String = p_String.Replace('\t', ' ');
            p_String = p_String.Replace("    ", " ");
            p_String = p_String.Replace("   ", " ");
            p_String = p_String.Replace("  ", " ");
            p_String = p_String.Replace(" ", " ");
            p_String = p_String.Trim();
            p_String = p_String.ToLowerInvariant();
        }

        public static void Initialize(bool p_Force = false)
        {
            try
            {
                // With p_Force false this body runs once per process, while a forced call discards
                // both lists and reloads from disk.
                if (p_Force || !m_bInitializationAttempted)
                {
                    m_bInitializationAttempted = true;
                    Dictionary = new ArrayList();
                    Translation = new ArrayList();
                    InitLanguages();

                    XmlDocument xDoc = null;     //Live xml doc

                    string TransFile = string.Empty;

                    String appDataPath = System.Environment.GetFolderPath(
                                              Environment.SpecialFolder.CommonApplicationData);

                    appDataPath += "/ZaldaLia/OcularisClient/settings.xml";
                    if (!File.Exists(appDataPath))
                    {
                        // Without a settings file both lists stay empty, so Lookup returns its
                        // input unchanged.
                        return;
                    }
                    xDoc = new XmlDocument();
                    xDoc.XmlResolver = null;
                    xDoc.Load(appDataPath);
                    string pathname = "./setup/translationpath";
                    // load translation file path
                    XmlNode node = xDoc.SelectSingleNode(pathname);
                    if (node != null)
                    {
                        TransFile = node.Attributes["path"].Value;
                    }

                    // A missing or empty path skips loading and leaves the lists empty.
                    if (File.Exists(TransFile))
                    {
                        FileStream fs = new FileStream(TransFile, FileMode.Open, FileAccess.Read);
                        StreamReader sr = new StreamReader(fs);

                        // Each line is expected as English|translation, and only the first '|'
                        // splits it, so any later ones stay in the translation.
                        string line = sr.ReadLine();
                        while (line != null)
                        {
                            if (line.Length > 0)
                            {
                                int Seperator = line.IndexOf("|");
                                if (Seperator < 0)
                                {
                                    // There's no seperator, this is a badly formatted line. Skip.
                                    Trace.WriteLine(line + "does not have a seperator.");
                                    line = sr.ReadLine();
                                    continue;
                                }
                                string Word = line.Substring(0, Seperator);
                                SanitizeString(ref Word);

                                if (line.Length >= line.IndexOf("|") + 1)
                                {
                                    string TranslatedWord = line.Substring(line.IndexOf("|") + 1, line.Length - line.IndexOf("|") - 1);
                                    // Only one leading space is removed, so "Open| Abrir" stores
                                    // "Abrir".
                                    if (TranslatedWord.StartsWith(" "))
                                        TranslatedWord = TranslatedWord.Remove(0, 1);

                                    // The key and the translation are added together to keep the
                                    // lists aligned. A blank translation is still stored so that
                                    // Lookup can fall back. With duplicate keys IndexOf finds the
                                    // earliest line.
                                    Dictionary.Add(Word);
                                    if (TranslatedWord.Equals(""))
                                    {
                                        Trace.WriteLine("The word \"" + Word + "\", does not have a translation.");
                                    }

                                    Translation.Add(TranslatedWord);
                                }
                                else
                                {
                                    Trace.WriteLine("Not enough data for the translation of \"" + Word + "\"");
                                }
                            }
                            line = sr.ReadLine();
                        }
                        sr.Close();
                    }
                }
            }
            catch (Exception E)
            {
                // Any error ends loading, and entries read before it stay in the lists.
                Console.WriteLine("Translator: " + E.Message);
            }
        }

        public static string Lookup(string strInputWord)
        {
            lock (thisLock)
            {
                if (Dictionary == null)
                {
                    // Initialize assigns both lists before any file access, so Dictionary is
                    // non-null afterwards even if no file is found.
                    Initialize(false);
                }
                // The unsanitized input is the default result, so an unmatched "Save File." comes
                // back exactly as given.
                string strReturn = strInputWord;
                int index = -1;
                SanitizeString(ref strInputWord);

                if (Dictionary != null)
                {
                    index = Dictionary.IndexOf(strInputWord);
                    if (index != -1)
                    {
                        strReturn = (string)(Translation[index]);
                        strReturn = strReturn.Trim();
                        // A blank translation returns the sanitized key instead, so "Save File."
                        // gives "save file".
                        if (strReturn.Length == 0)
                            strReturn = strInputWord;
                    }
                }
                return strReturn;
            }
        }

        private static void InitLanguages()
        {
            Languages = new ArrayList();

            // Entries keep this order in Languages, and the second value names the folder used by
            // the path helpers below.
            Languages.Add(new Language("English", "English"));
            Languages.Add(new Language("Español", "Spanish"));
            Languages.Add(new Language("Français", "French"));
            Languages.Add(new Language("Italiano", "Italian"));
            Languages.Add(new Language("Português", "Portuguese"));
            Languages.Add(new Language("العربية", "Arabic"));
            Languages.Add(new Language("Nederlands", "Dutch"));
            Languages.Add(new Language("Suomalainen", "Finnish"));
            Languages.Add(new Language("Deutsch", "German"));
            Languages.Add(new Language("Pусский", "Russian"));
            Languages.Add(new Language("Svenska", "Swedish"));
            Languages.Add(new Language("한국어", "Korean"));
            Languages.Add(new Language("עברית", "Hebrew"));
            Languages.Add(new Language("中国", "Chinese"));
        }

        /// <summary>
        /// Matches the displayed native name exactly (case-sensitive) and returns the folder name;
        /// unknown names give "English", and the language list is built here if Initialize has
        /// not run yet.
        /// </summary>
        public static string GetLanguageID(string languageName)
        {
            if (Languages == null)
                InitLanguages();
            foreach (Language L in Languages)
            {
                if (L.m_strName.Equals(languageName))
                {
                    return L.m_strPathName;
                }
            }

            return "English";
        }

        public static string GetTranslationPath(String strBasePath, String strSelectedLanguage)
        {
            // No separator is added after strBasePath, so it must end with one: ("C:\App\",
            // "Français") gives C:\App\translation\French\Translation.txt.
            return strBasePath + "translation\\" + GetLanguageID(strSelectedLanguage) + "\\Translation.txt";
        }

        public static string GetSimpleTablePath(String strSelectedLanguage)
        {
            // Relative backslash path; for example "Deutsch" gives
            // EventTable\German\simpleTable.html.
            return   "EventTable\\" + GetLanguageID(strSelectedLanguage) + "\\simpleTable.html";
        }

        public static string GetSimpleTableNoMapPath(String strSelectedLanguage)
        {
            return  "EventTable\\" + GetLanguageID(strSelectedLanguage) + "\\simpleTable.html";
        }

        public static string GetHandledAlertsPath(String strSelectedLanguage)
        {
            // These service paths use forward slashes and a leading slash, unlike the relative
            // paths above, and an unknown name lands in the English folder.
            return "/OcularisService/Events/" + GetLanguageID(strSelectedLanguage) + "/Events.html";
        }

        public static string GetBookmarkPath(String strSelectedLanguage)
        {
            return "/OcularisService/Bookmarks/" + GetLanguageID(strSelectedLanguage) + "/Bookmarks.html";
        }

        public static string GetHandledEventsPath(String strSelectedLanguage)
        {
            return "/ocularisservice/HandleEvent/" + GetLanguageID(strSelectedLanguage) + "/submithandledevent.aspx";
        }
    }
}
