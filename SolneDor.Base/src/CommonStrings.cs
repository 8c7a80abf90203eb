using log4net;
using SolneDor.TextResources;
using System;

namespace SolneDor.Base
{
    public static class CommonStrings
    {
        /// <summary>
        /// Formatiert zwei Strings so, dass sie durch eine Leerzeile getrennt sind
        /// </summary>
        /// <param name="str1">Der erste Satz</param>
        /// <param name="str2">Der zweite Satz</param>
        /// <returns>Die formatierten Strings, falls str2 nicht null oder leer ist; ansonsten str1</returns>
        public static string FormatStrings(string str1, string str2) 
        {
            // Only null and "" count as missing; a whitespace-only str2 is still appended.
            if (str2 == null || string.Empty.Equals(str2))
            {
                return str1;
            }
            // Two line breaks leave one empty line between the texts, e.g. "A\r\n\r\nB" on
            // Windows.
            return str1 + Environment.NewLine + Environment.NewLine + str2;
        }

        /// <summary>
        /// Formatiert die übergebenen Daten so, dass es als Fehlermeldung in der UI verwendet werden kann
        /// </summary>
        /// <param name="msg">Die Hauptmeldung</param>
        /// <param name="error">Der Fehler, nach dem die Meldung angehängt wird</param>
        /// <param name="desc">Die Zusatzangaben, die hinter der Fehlermeldung stehen</param>
        /// <returns>Das formatierte Ergebnis</returns>
        public static string FormatError(string msg, Error error, string desc)
        {
            string message;

            // A null or empty message falls back to the localized default text.
            if (msg == null || string.Empty.Equals(msg))
            {
                message = Resource1.ErrorMessage_Default;
            }
            else
            {
                message = msg;
            }

            if (error != null)
            {
                // The error is appended through its string conversion.
                message = message + Environment.NewLine + Environment.NewLine + error;
            }

            // Each part that is present is separated from the previous one by an empty line.
            if (desc != null && !string.Empty.Equals(desc))
            {
                message = message + Environment.NewLine + Environment.NewLine + desc;
            }

            return message;
        }

        /// <summary>
        /// Erstellt eine allgemeine Fehlermeldung, die angibt, dass das Eingabefeld
        /// frei gelassen wurde und damit keine gütlige Eingabe möglich ist
        /// </summary>
        /// <param name="fieldname">Der (lokalisierte) Name des Eingabefelds</param>
        /// <returns>Die formatierte Nachricht</returns>
        public static string GetInputEmptyMessage(string fieldname)
        {
            // The resource text takes the field name as {0}; the other messages also use {1} and,
            // for ranges, {2}. A placeholder index beyond the supplied values makes string.Format
            // throw FormatException.
            return string.Format(Resource1.Common_Empty, fieldname);
        }

        /// <summary>
        /// Erstellt eine allgemeine Fehlermeldung, die angibt, dass der eingegebene Wert
        /// für dieses Feld nicht gültig ist
        /// </summary>
        /// <param name="fieldname">Der (lokalisierte) Name des Eingabefelds</param>
        /// <returns>Die formatierte Nachricht</returns>
        public static string GetInputNotValidMessage(string fieldname)
        {
            return string.Format(Resource1.Common_InvalidEntry, fieldname);
        }

        /// <summary>
        /// Erstellt eine allgemeine Fehlermeldung, die angibt, dass der eingegebene Wert
        /// eine gültige Zahl sein muss
        /// </summary>
        /// <param name="fieldname">Der (lokalisierte) Name des Eingabefelds</param>
        /// <param name="inputvalue">Der (nicht valide) Eingabewert</param>
        /// <returns>Die formatierte Nachricht</returns>
        public static string GetInputNotANumberMessage(string fieldname, string inputvalue)
        {
            return string.Format(Resource1.Common_NotANumber, fieldname, inputvalue);
        }

        /// <summary>
        /// Erstellt eine allgemeine Fehlermeldung, die angibt, dass der eingegebene Wert
        /// nicht in einem gültigen Bereich liegt
        /// </summary>
        /// <param name="fieldname">Der (lokalisierte) Name des Eingabefelds</param>
        /// <param name="min">Der niedrigste erlaubte Wert</param>
        /// <param name="max">Der höchste erlaubte Wert</param>
        /// <returns></returns>
        public static string GetInputNotInRangeMessage(string fieldname, int min, int max)
        {
            return string.Format(Resource1.Common_InvalidRange, fieldname, min, max);
        }

        /// <summary>
        /// Erstellt eine allgemeine Fehlermeldung, die angibt, dass der eingegebene Wert
        /// nicht in einem gültigen Bereich liegt (hier angenommen: 0 - max)
        /// </summary>
        /// <param name="fieldname">Der (lokalisierte) Name des Eingabefelds</param>
        /// <param name="max">Der höchste erlaubte Wert</param>
        /// <returns></returns>
        public static string GetInputNotInRangeMessage(string fieldname, int max)
        {
            // The lower bound is fixed at 0, e.g. ("Port", 65535) reports the range 0 to 65535.
            return GetInputNotInRangeMessage(fieldname, 0, max);
        }

        /// <summary>
        /// Erstellt eine allgemeine Fehlermeldung, die angibt, dass der eingegebene Port nicht gültig ist
        /// </summary>
        /// <param name="fieldname">Der (lokalisierte) Name des Eingabefelds</param>
        /// <param name="inputvalue">Der (nicht gültige) Port</param>
        /// <returns></returns>
        public static string GetInputNoValidPortMessage(string fieldname, string inputvalue)
        {
            return string.Format(Resource1.Common_NotAValidPort, fieldname, inputvalue);
        }
    }
}
