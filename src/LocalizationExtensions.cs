/*
 * Turns CSV localization rows into the standard text format, a '#key' line followed by its text
 * for each data row, and passes the result to the Localization.
 */
using System.Text;
using Fungus;
using Ideafixxxer.CsvParser;
using UnityEngine;

public static class LocalizationExtensions {

  public static void SetStandardCsv(this Localization loc, string csvData)
  {
    var parser = new CsvParser();
    string[][] data = parser.Parse(csvData);

    if (data.Length <= 1)
    {
      Debug.Log("No data rows in file");
      return;
    }
    
    // The key comes from the first column and the text from the third; the header row is skipped.
    var textColumnIdx = 2;

    var sb = new StringBuilder();
    for (var rowNum = 1; rowNum < data.Length; rowNum++) // skip header
    {
      sb.AppendFormat("#{0}\n{1}\n\n", data[rowNum][0], data[rowNum][textColumnIdx]);
    }

    loc.SetStandardText(sb.ToString());
  }
}
