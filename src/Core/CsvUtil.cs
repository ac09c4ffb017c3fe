using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Fern.Core
{
    /// <summary>
    /// CSV reading for the embedded CSV-backed databases this component ships with.
    /// </summary>
    internal static class CsvUtil
    {
        /// <summary>
        /// Reads an embedded CSV resource whose path ends with <paramref name="resourceSuffix"/>
        /// into a list of header-named dictionaries, one per data row.
        ///
        /// The first row is the header; skipRows is the number of rows after the header
        /// that are skipped before the data rows are read.
        /// </summary>
        public static List<Dictionary<string, string>> ReadEmbeddedCsvAsDictionaries(string resourceSuffix, int skipRows = 0)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var resourceName = assembly.GetManifestResourceNames()
                .FirstOrDefault(n => n.EndsWith(resourceSuffix, StringComparison.OrdinalIgnoreCase));
            if (resourceName == null)
                throw new FileNotFoundException($"Could not find an embedded resource ending in \"{resourceSuffix}\". Check that the CSV is included in the project with Build Action = Embedded Resource.");

            var results = new List<Dictionary<string, string>>();
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            using (var reader = new StreamReader(stream))
            {
                // Read the header row, then skip the requested rows.
                var firstLine = reader.ReadLine();
                // An empty resource yields an empty list, so a lookup against it finds nothing.
                if (firstLine == null) return results;
                var headers = ParseCsvLine(firstLine);
                // Skipped rows are read as raw lines, so a quoted field that spans lines would
                // misalign them.
                for (int i = 0; i < skipRows && !reader.EndOfStream; i++)
                    reader.ReadLine();

                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Blank lines are dropped, so they never become all-empty rows.
                    if (string.IsNullOrWhiteSpace(line)) continue;
                    var values = ParseCsvLine(line);
                    var dict = new Dictionary<string, string>();
                    for (int i = 0; i < headers.Length; i++)
                    {
                        // Short rows pad the missing columns with empty strings. Extra fields past
                        // the header count are dropped. A repeated header name keeps the later
                        // column's value.
                        dict[headers[i]] = i < values.Length ? values[i] : string.Empty;
                    }
                    results.Add(dict);
                }
            }
            return results;
        }

        /// <summary>
        /// Splits a single line of CSV into fields, honouring double-quoted fields (which may
        /// contain commas, or escaped quotes as "").
        /// </summary>
        public static string[] ParseCsvLine(string line)
        {
            var fields = new List<string>();
            var sb = new StringBuilder();
            bool inQuotes = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (inQuotes)
                {
                    // Inside quotes, a doubled quote stands for one literal quote. Any other quote
                    // closes the field.
                    if (c == '"')
                    {
                        if (i + 1 < line.Length && line[i + 1] == '"')
                        {
                            sb.Append('"');
                            i++; // skip the escaped quote
                        }
                        else
                        {
                            inQuotes = false;
                        }
                    }
                    else
                    {
                        sb.Append(c);
                    }
                }
                else
                {
                    // A quote outside quotes reopens quoting anywhere in a field, and the quote
                    // characters themselves are never kept.
                    if (c == '"')
                    {
                        inQuotes = true;
                    }
                    else if (c == ',')
                    {
                        fields.Add(sb.ToString());
                        sb.Clear();
                    }
                    else
                    {
                        sb.Append(c);
                    }
                }
            }
            // The last field is always added, so "a," gives two fields and an empty line gives one
            // empty field.
            fields.Add(sb.ToString());
            return fields.ToArray();
        }
    }
}
