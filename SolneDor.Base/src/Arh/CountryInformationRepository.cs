/*
 * Reads an embedded CSV resource and yields one CountryInformation per non-empty line; because
 * Load is an iterator, the resource is read only on first enumeration, so a missing resource
 * throws there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace SolneDor.Base.Arh;

public class CountryInformationRepository
{
    private const string RESOURCE_NAME = "SolneDor.Base.Arh.CountryCodeInfo.csv";

    public IEnumerable<CountryInformation> Load()
    {
        string text;
        using (var stream = Assembly.GetAssembly(GetType()).GetManifestResourceStream(RESOURCE_NAME))
        {
            if (stream == null)
            {
                throw new InvalidOperationException($"Cannot read resource {RESOURCE_NAME}");
            }

            using (var reader = new StreamReader(stream))
            {
                text = reader.ReadToEnd();
            }
        }

        // Splitting on each newline character with RemoveEmptyEntries keeps CR-LF line ends from
        // producing empty lines.
        foreach (var line in text.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
        {
            yield return Parse(line);
        }
    }

    private CountryInformation Parse(string line)
    {
        // Columns are CountryCode member, abbreviation, Arh code, new Arh code; a missing column
        // or unparsable value throws.
        var split = line.Split(',');

        var code = (CountryCode)Enum.Parse(typeof(CountryCode), split[0]);
        var abbreviation = split[1].Trim();
        var arh = int.Parse(split[2]);
        var newArh = int.Parse(split[3]);

        return new CountryInformation(code, abbreviation, arh, newArh);
    }
}
