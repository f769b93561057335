using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.DesignScript.Runtime;
using Autodesk.DesignScript.Geometry;
using Autodesk.Revit.DB;
using Orchid.Internals;
using System.Globalization;
using System.IO;

#if DYNREVIT
using RevitServices.Persistence;
#endif

namespace Orchid.Common
{
    public class Data
    {
        private Data()
        {
        }

        public static IList ExportCSV(string filePath, [DefaultArgument("\",\"")] string delimiter, [DefaultArgument("null")]Global.Culture culture, object[][] data)
        {
            string path = Directory.FromPath(filePath) + ".csv";

            CultureInfo cult = null;

            if (culture == null)
            {
                cult = new CultureInfo(Global.Culture.Current.Name, false);
            }
            else { cult = culture.WrappedType; }


            double number;

            object value;


            using (StreamWriter sw = new StreamWriter(path))
            {
                foreach (var row in data)
                {
                    int item = 0;

                    foreach (var col in row)
                    {
                        if (double.TryParse(col?.ToString(), NumberStyles.Any, cult, out number)) { value = number; } else { value = col; }
                        string text = value?.ToString();
                        if (text != null && (text.Contains(delimiter) || text.IndexOfAny(new[] { '"', '\r', '\n' }) >= 0))
                        {
                            value = "\"" + text.Replace("\"", "\"\"") + "\"";
                        }

                        sw.Write(value);

                        if (++item < row.Length) { sw.Write(delimiter); }
                    }

                    sw.WriteLine();
                }
            }


            return data;
        }

        public static IList ImportCSV(string filePath, [DefaultArgument("\",\"")] string delimiter,[DefaultArgument("null")]Global.Culture culture)
        {
            string path = Directory.FromPath(filePath) + ".csv";

            double number;

            List<object[]> data = new List<object[]>();

            int maxLength = 0;

            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                CultureInfo cult = null;

                if (culture == null)
                {
                    cult = new CultureInfo(Global.Culture.Current.Name, false);
                }
                else { cult = culture.WrappedType; }

                using (StreamReader stream = new StreamReader(fs))
                    while (!stream.EndOfStream)
                    {
                        var line = ReadCsvRow(stream, delimiter[0]);

                        int index = 0;
                        object[] row = new object[line.Length];
                        foreach (var col in line)
                        {
                            try
                            {
                                if (string.IsNullOrEmpty(col) || string.IsNullOrWhiteSpace(col))
                                {
                                    row[index] = null;

                                }
                                else if (double.TryParse(col, NumberStyles.Any, cult, out number))
                                {
                                    row[index] = number;

                                }
                                else
                                {
                                    row[index] = col;
                                }
                            }
                            catch (Exception)
                            {
                                row[index] = col;
                            }

                            index++;
                        }

                        maxLength = System.Math.Max(maxLength, row.Length);

                        data.Add(row);

                    }
            }

            for (int i = 0; i < data.Count(); i++)
            {
                int numColumns = data[i].Count();
                
                if (numColumns < maxLength)
                {
                    // Create a new array with the required size
                    object[] newRow = new object[maxLength];

                    // Copy the existing elements into the new array
                    Array.Copy(data[i], newRow, numColumns);

                    // Fill the remaining elements with nulls
                    for (int j = numColumns; j < maxLength; j++)
                    {
                        newRow[j] = null;
                    }

                    // Assign the new array back to the original list
                    data[i] = newRow;
                }
            }

            return data;

        }

        private static string[] ReadCsvRow(StreamReader stream, char delimiter)
        {
            List<string> fields = new List<string>();
            System.Text.StringBuilder field = new System.Text.StringBuilder();
            string line = stream.ReadLine();
            bool quoted = false;
            int i = 0;
            while (true)
            {
                if (i >= line.Length)
                {
                    if (quoted && !stream.EndOfStream) { field.Append('\n'); line = stream.ReadLine(); i = 0; continue; }
                    break;
                }
                char c = line[i];
                if (quoted)
                {
                    if (c == '"')
                    {
                        if (i + 1 < line.Length && line[i + 1] == '"') { field.Append('"'); i++; }
                        else { quoted = false; }
                    }
                    else { field.Append(c); }
                }
                else if (c == '"' && field.Length == 0) { quoted = true; }
                else if (c == delimiter) { fields.Add(field.ToString()); field.Clear(); }
                else { field.Append(c); }
                i++;
            }
            fields.Add(field.ToString());
            return fields.ToArray();
        }
    }
}
