// Stand-in for the NuGet package Csv, which NuGet does not serve here. Only the member that frmApp
// calls, CsvWriter.WriteToText; the writing is handed on to CsvHelper: a header line, then the rows,
// fields quoted where they hold the separator, a quote or a line break.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CsvHelper.Configuration;

namespace Csv
{
    public static class CsvWriter
    {
        public static string WriteToText(string[] _headers, IEnumerable<string[]> _rows, char _separator)
        {
            using (var writer = new StringWriter())
            {
                using (var csv = new CsvHelper.CsvWriter(writer, new CsvConfiguration(CultureInfo.InvariantCulture) { Delimiter = _separator.ToString() }))
                {
                    foreach (var sHeader in _headers) csv.WriteField(sHeader);
                    csv.NextRecord();

                    foreach (var row in _rows)
                    {
                        foreach (var sField in row) csv.WriteField(sField);
                        csv.NextRecord();
                    }
                }
                return writer.ToString();
            }
        }
    }
}
