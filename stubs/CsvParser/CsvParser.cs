// Stand-in for the Ideafixxxer CsvParser: hands on to .NET's
// Microsoft.VisualBasic.FileIO.TextFieldParser.
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualBasic.FileIO;

namespace Ideafixxxer.CsvParser
{
    /// <summary>
    /// Splits comma-separated text into rows of fields; quoted fields may hold commas, quotes and
    /// line breaks.
    /// </summary>
    public class CsvParser
    {
        public string[][] Parse(string csvData)
        {
            var rows = new List<string[]>();
            using (var parser = new TextFieldParser(new StringReader(csvData)))
            {
                parser.SetDelimiters(",");
                parser.HasFieldsEnclosedInQuotes = true;
                parser.TrimWhiteSpace = false;
                while (!parser.EndOfData)
                {
                    rows.Add(parser.ReadFields());
                }
            }
            return rows.ToArray();
        }
    }
}
