/*
 * Exposes the static lookup through a COM-visible interface, so callers holding an ITranslator
 * reach the same shared word list.
 */
using System.Linq;
using System.Runtime.InteropServices;

namespace OcularisSharedTools
{
    [ComVisible(true)]
    public interface ITranslator
    {
        string Lookup(string english);
    }

    [ComVisible(true)]
    public class TranslatorWrapper : ITranslator
    {
        public string Lookup(string english)
        {
            return Translator.Lookup(english);
        }
    }

}
