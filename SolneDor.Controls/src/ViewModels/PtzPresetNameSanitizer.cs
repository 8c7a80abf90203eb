/*
 * Escapes and unescapes the five XML special characters in name strings; null or empty input gives
 * an empty string in both directions.
 */
using System;

namespace SolneDor.Controls.ViewModels
{
    internal class PtzPresetNameSanitizer
    {
        internal string Desanitize(string sanitized)
        {
            if (string.IsNullOrEmpty(sanitized))
                return string.Empty;
                
            // &amp; is decoded last so that text like "&amp;lt;" becomes "&lt;" rather than "<".
            return sanitized.Replace("&lt;", "<")
                          .Replace("&gt;", ">")
                          .Replace("&quot;", "\"")
                          .Replace("&apos;", "'")
                          .Replace("&amp;", "&");
        }

        internal string Sanitize(string name)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;

            // Don't sanitize already sanitized content
            if (name.Contains("&amp;") || name.Contains("&lt;") || 
                name.Contains("&gt;") || name.Contains("&quot;") || 
                name.Contains("&apos;"))
            {
                // A single entity leaves the whole string unchanged, so "a<b &amp; c" is returned
                // with its < still unescaped.
                return name;
            }

            // & is replaced first, so the ampersands of entities added by later replacements are
            // not escaped again.
            return name.Replace("&", "&amp;")
                      .Replace("<", "&lt;")
                      .Replace(">", "&gt;")
                      .Replace("\"", "&quot;")
                      .Replace("'", "&apos;");
        }
    }
}
