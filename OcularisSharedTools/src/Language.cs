/*
 * Pairs a language's display name with a path name. Both fields are public and set by the
 * constructor.
 */
namespace OcularisSharedTools
{
    public class Language
    {
        public string m_strName = string.Empty;
        public string m_strPathName = string.Empty;

        public Language(string strLanguageName, string strPathName)
        {
            m_strName = strLanguageName;
            m_strPathName = strPathName;
        }
    }
}
