/*
 * Returns the value of a key:value command-line argument: the text after the first colon of the
 * first argument containing the key (ignoring case), or an empty string if none does.
 */
using System;

namespace WindowsFormsApplication1
{
    public class CommandLineParser
    {

        string[] myArgs;

        public CommandLineParser(string[] args)
        {
            myArgs = args;
        }

        public string GetValue(string key)
        {
            string value = "";
            for (int i = 0; i < myArgs.Length; i++)
            {
                int j = myArgs[i].ToLower().IndexOf(key.ToLower());
                if (j >= 0)
                {
                    // With no colon, IndexOf gives -1, so Substring(0) returns the whole argument.
                    j = myArgs[i].IndexOf(':');
                    value = myArgs[i].Substring(j + 1);
                    break;
                }

            }

            return value;
        }

    }
}
